/*
 * Shop item named PurchasingMiniGame1 on Awake, loading with base behaviour only.
 */
using UnityEngine;

public class KPurchasingMiniGame1 : KPurchasingItem
{
	void Awake() {
		itemName = "PurchasingMiniGame1";
	}
	
	public override void Load()
	{
		base.Load ();
	}
}
