/*
 * Shop item named PurchasingSpeedUp on Awake, with no extra loading.
 */
using UnityEngine;

public class KPurchasingSpeedUp : KPurchasingItem
{
	void Awake() {
		itemName = "PurchasingSpeedUp";
	}
	
	public override void Load()
	{
		base.Load ();
	}
}
