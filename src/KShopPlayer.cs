/*
 * Presents a character as an upgradeable product with an evolution step from 0 to maxStep, stored
 * under "sk"+id. Each step raises the level cap by 5 and selects how many materials the next
 * evolution needs. When the mission manager reports that the character can be unlocked by coin,
 * the alternate price and money type replace the defaults. Level upgrades also unlock a double
 * jump on the matching purchasing item once its level reaches that item's jump level.
 */
using UnityEngine;

public class KShopPlayer : KShopUpgradeProduct {
	public string abilityDescription;
	public string rarityDescription;
	public string relationDescription;
	public string coinUnlockDescription;
	public int unlockMission;
	
	public int evolutionLV1Materials = 10;
	public int evolutionLV2Materials = 20;
	public int evolutionLV3Materials = 30;
	public int evolutionLV4Materials = 40;
	
	private int _currStep;
	
	private bool _upgradeFull;
	
	/// <summary>
	/// Step 0 returns evolutionLV1Materials (10 by default) and step 3 returns
	/// evolutionLV4Materials (40). Any other step, including 4, returns 0.
	/// </summary>
	public int GetMaterialsByStep(){
		int v = 0;
		
		switch (_currStep) {
		case 0:
			v = evolutionLV1Materials;
			break;
		case 1:
			v = evolutionLV2Materials;
			break;
		case 2:
			v = evolutionLV3Materials;
			break;
		case 3:
			v = evolutionLV4Materials;
			break;
		}
		
		return v;
	}
	
	/// <summary>
	/// Example: a base cap of 30 at step 2 gives 30 + 2 * 5 = 40.
	/// </summary>
	public override int maxLevel {
		get {
			return base.maxLevel + _currStep * 5;
		}
	}
	
	public override float currentPrice {
		get {
			if(KMissionManager.Instance.CanBeUnlockByCoinForPlayer(itemName)){
				return packPrice1;
			}
			return base.currentPrice;
		}
	}
	
	public override KShopProduct.MoneyType currMoneyType {
		get {
			if(KMissionManager.Instance.CanBeUnlockByCoinForPlayer(itemName)){
				return moneyType1;
			}
			return base.currMoneyType;
		}
	}

	public int currStep {
		get {
			return _currStep;
		}
	}
	
	public int maxStep {
		get {
			return 4;
		}
	}
	
	string stepKey {
		get {
			return "sk" + id;
		}
	}
	
	public override bool isUpgradeFull {
		get {
			return _upgradeFull;
		}
	}
	
	/// <summary>
	/// Advances the step, which lifts maxLevel by 5, and persists it at once.
	/// </summary>
	public void UpgradeStep () {
		_currStep ++;
		
		
		Save ();
	}

	public override void Upgrade () {
		base.Upgrade ();
		if (KPurchasingItemManager.Instance != null) {
			KCharacterPropertyItem item = KPurchasingItemManager.Instance.GetPurchasingItemByName (itemName) as KCharacterPropertyItem;
			// UnlockMultiJump(2) runs only when the purchasing item is a KCharacterPropertyItem
			// whose level has reached multipleJumpLevel.
			if(item != null && item.currentItemLevel >= item.multipleJumpLevel) {
				item.UnlockMultiJump(2);
			}
		}
	}

  public override void UpgradeFull ()
	{
		_upgradeFull = true;
		base.UpgradeFull ();
		if (KPurchasingItemManager.Instance != null) {
			KCharacterPropertyItem item = KPurchasingItemManager.Instance.GetPurchasingItemByName (itemName) as KCharacterPropertyItem;
			if(item != null && item.currentItemLevel >= item.multipleJumpLevel) {
				item.UnlockMultiJump(2);
			}
		}
	}

	public override void Load ()
	{
		base.Load ();

		_currStep = KGameState.GetInt (stepKey);

		// Full when "t" was stored, or, at step 0, when the base test (level above 30) holds.
		_upgradeFull = KGameState.GetString (stepKey) == "t" || (_currStep == 0 && base.isUpgradeFull);
	}

	public override void Save ()
	{
		base.Save ();

		KGameState.SetInt (stepKey, _currStep);
		KGameState.SetString (stepKey, _upgradeFull ? "t" : "f");
	}
}
