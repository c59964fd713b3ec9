/*
 * Shop item that names itself PurchasingMagnet on Awake and loads as normal.
 */
using UnityEngine;

public class KPurchasingMagnet : KPurchasingItem
{
	void Awake() {
		itemName = "PurchasingMagnet";
	}
	
	public override void Load()
	{
		base.Load ();
	}
}
