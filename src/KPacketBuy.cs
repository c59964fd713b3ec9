/*
 * Online request that buys a product (code 20000 and up, by BuyType). The caller constructs it
 * with a type and callback, calls Init with the product id and count, and queues it. Once the base
 * handling accepts the reply, the coin and gem balances the server sends are taken, the product is
 * given through KShop.BuyProductByID, and the callback gets code 0.
 */
using UnityEngine;
using System.Collections;

public class KPacketBuy : KNetPacket
{
	// buy type, 20000 - 29999
	public enum BuyType : int
	{
		Prop			= 20000,
		Revive			= 20001,
		Player			= 20002,
		DrawPet			= 20003,
		DrawPetSuper	= 20004
	}

	private BuyType _buyType;
	private int _buyID;
	private int _buyCount;

	public KPacketBuy(BuyType buyType, System.Action<int, string> callback)
		: base(callback)
	{
		_buyType = buyType;
	}

	public void Init(int id, int count)
	{
		_buyID = id;
		_buyCount = count;
	}

	public override int GetCode()
	{
		return (int)_buyType;
	}

	public override void GenerateData()
	{
		base.GenerateData();
		if (_buyType == BuyType.Player)
		{
			_dataTable["actor_id"] = _buyID;
		}
		else
		{
			_dataTable[propIDKey] = _buyID;
		}
		_dataTable[numberKey] = _buyCount;
	}

	public override bool HandlingData(Hashtable data)
	{
		if (base.HandlingData(data))
		{
			if (data.ContainsKey(coinKey))
			{
				KGameState.Coin = (int)data[coinKey];
			}
			if (data.ContainsKey(gemKey))
			{
				KGameState.Stone = (int)data[gemKey];
			}
			if (KShop.Instance)
			{
				KShop.Instance.BuyProductByID(_buyID, _buyCount);
			}
			Callback(0, "true");
			return true;
		}
		return false;
	}
}
