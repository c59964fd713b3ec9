/*
 * Pet shop item: an upgradeable product carrying three description strings.
 */
using UnityEngine;

public class KShopPet : KShopUpgradeProduct {
	public string abilityDescription;
	public string rarityDescription;
	public string relationDescription;

	public override void Load ()
	{
		base.Load ();
	}

}
