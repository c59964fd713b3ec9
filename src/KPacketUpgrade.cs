/*
 * Asks the server to upgrade a pet, player or prop, then applies the level and balances from the
 * reply. Each kind has a plain code and a Full code; both send the same id field and are handled
 * the same way, differing only in the code sent. Init supplies the id, but the id in the reply
 * decides which shop entry is updated.
 */
using UnityEngine;
using System.Collections;

public class KPacketUpgrade : KNetPacket
{
	// upgrade type
	public enum UpgradeType: int {
		Pet				= 30002,
		PetFull			= 30003,
		Player			= 30004,
		PlayerFull		= 30005,
		Prop			= 30000,
		PropFull		= 30001
	}

	// upgrade id
	private int _upgradeID;
	
	// upgrade type
	private UpgradeType _upgradeType;

	// Gogo and call back
	public KPacketUpgrade (UpgradeType upgradeType, System.Action<int, string> callback) 
		: base(callback)
	{
		_upgradeType = upgradeType;
	}

	// Packet Pack
	public void Init (int id) {
		_upgradeID = id;
	}
	
	// set packet data
	public override void GenerateData ()
	{
		base.GenerateData ();
		// Sets the request code to the upgrade type; for example, Player sends 30004 under
		// codeKey.
		_dataTable[codeKey] = (int)_upgradeType;
		if(_upgradeType == UpgradeType.Pet || _upgradeType == UpgradeType.PetFull) {
			_dataTable["pet_id"] = _upgradeID;
		}else if(_upgradeType == UpgradeType.Player || _upgradeType == UpgradeType.PlayerFull) {
			_dataTable["actor_id"] = _upgradeID;
		}else if(_upgradeType == UpgradeType.Prop || _upgradeType == UpgradeType.PropFull) {
			_dataTable[propIDKey] = _upgradeID;
		}
	}
	
	// handing data
	public override bool HandlingData (Hashtable data)
	{
		if (base.HandlingData(data)) {
			if(_upgradeType == UpgradeType.Pet || _upgradeType == UpgradeType.PetFull) {
				// Id and level both come from the reply, and the casts throw if either is missing.
				int pID = (int)data["pet_id"];
				int plv = (int)data[levelKey];
				KShopPet pshop = KShop.Instance.GetPet(pID);
				pshop.LoadLevel(plv);
				// Balances are overwritten with the server's totals when present, not reduced by a
				// cost.
				if(data.ContainsKey(coinKey)) {
					KGameState.Coin = (int)data[coinKey];
				}
				if(data.ContainsKey(gemKey)) {
					KGameState.Stone = (int)data[gemKey];
				}
			}else if(_upgradeType == UpgradeType.Player || _upgradeType == UpgradeType.PlayerFull) {
				int pID = (int)data["actor_id"];
				int plv = (int)data[levelKey];
				KShopPlayer pshop = KShop.Instance.GetPlayer(pID);
				pshop.LoadLevel(plv);
				if(data.ContainsKey(coinKey)) {
					KGameState.Coin = (int)data[coinKey];
				}
				if(data.ContainsKey(gemKey)) {
					KGameState.Stone = (int)data[gemKey];
				}
			}else if(_upgradeType == UpgradeType.Prop || _upgradeType == UpgradeType.PropFull) {
				int pID = (int)data[propIDKey];
				int plv = (int)data[levelKey];
				KShopProp pshop = KShop.Instance.GetProp(pID);
				pshop.LoadLevel(plv);
				if(data.ContainsKey(coinKey)) {
					KGameState.Coin = (int)data[coinKey];
				}
				if(data.ContainsKey(gemKey)) {
					KGameState.Stone = (int)data[gemKey];
				}
			}
			Callback(0, "true");
			return true;
		}
		return false;
	}
}
