/*
 * Shop item named PurchasingStar that buys its first level whenever it loads at level zero.
 */
using UnityEngine;

public class KPurchasingStar : KPurchasingItem
{
	void Awake() {
		itemName = "PurchasingStar";
	}
	
	public override void Load()
	{
		base.Load ();
		if(currentItemLevel == 0)
		{
			BuyLevel();
		}
    }
}
