/*
 * Revive prop: each Buy() increments KUser.reliveCount, then makes the normal prop purchase.
 */
using UnityEngine;

public class KShopRevive : KShopProp {

	public override bool Buy () {
		KUser.reliveCount ++;
		return base.Buy ();
	}

}
