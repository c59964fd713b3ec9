/*
 * Shop item holding the user-level prop entries; its loading adds nothing beyond the base class.
 */
using UnityEngine;

public class KUserProperty : KPurchasingItem {

    public override void Load()
    {
        base.Load();
    }
	
}
