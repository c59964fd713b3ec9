/*
 * Keeps upgradeable props in a static list while they are enabled, so props can be found by item
 * name. PropUsed converts the found object to bool through Unity's object test, and FindUsedProp
 * returns the prop or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class KShopProp : KShopUpgradeProduct {

	static List<KShopProp> _GlobalProps = new List<KShopProp> ();
	public static bool PropUsed (string propName) {
		return _GlobalProps.Find (delegate (KShopProp p) {
			return p.itemName == propName;
		});
	}

	public static KShopProp FindUsedProp (string propName) {
		return _GlobalProps.Find (delegate (KShopProp p) {
			return p.itemName == propName;
		});
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		_GlobalProps.Add (this);
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
		_GlobalProps.Remove (this);
	}


}
