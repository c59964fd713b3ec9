/*
 * Online request that selects a pet or player. The caller constructs it with a type and callback,
 * calls Init with the item id, and queues it. GenerateData writes the enum's numeric value as the
 * request code. HandlingData, once the base handling succeeds, stores the chosen item's name in
 * KUser.selectPet or KUser.selectPlayer, then reports success.
 */
using UnityEngine;
using System.Collections;

public class KPacketSelect : KNetPacket
{
	public enum SelectType
	{
		Pet = 30007,
		Player = 30006,
	}
	
	private int _selectID;
	private SelectType _selectType;
	
	public KPacketSelect(SelectType selectType, System.Action<int,string> callback)
	: base(callback)
	{
		_selectType = selectType;
	}
	
	public void Init(int id)
	{
		_selectID = id;
	}
	
	public override void GenerateData ()
	{
		base.GenerateData();
		_dataTable[codeKey] = (int)_selectType;
	}
	
	public override bool HandlingData (Hashtable data)
	{
		if (base.HandlingData (data))
		{
			if(_selectType == SelectType.Pet)
			{
				// An id unknown to KShop leaves the selection unchanged, but the method still
				// returns true.
				KShopPet pet = KShop.Instance.GetPet(_selectID);
				if(pet != null)
				{
					KUser.selectPet = pet.itemName;
				}
			}
			else if(_selectType == SelectType.Player)
			{
				KShopPlayer player = KShop.Instance.GetPlayer(_selectID);
				if(player != null)
				{
					KUser.selectPlayer = player.itemName;
				}
			}
			SuccessCallBack();
			return true;
		}
		return false;
	}
}
