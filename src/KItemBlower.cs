/*
 * On pickup, starts blower mode for the first property value of the "PurchasingBlower" item,
 * falling back to 5 seconds, then runs the base collect logic.
 */
using UnityEngine;

public class KItemBlower : KItemCollectable 
{
	float _duration = 5.0f;

	public override void Collected()
	{
		KPurchasingItem itemBlower = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingBlower");
		if (itemBlower != null)
		{
			KPurchasingItem.ItemPropInfo[] propInfoArray = itemBlower.GetCurrentPropInfo();
			if(propInfoArray.Length > 0)
			{
				// Stored in the field, so this value persists on this object over the 5-second
				// default.
				_duration = propInfoArray[0].propValue;
			}
		}
		
		KIGameMode.Instance.Blower(_duration);
		base.Collected ();
		
	}
}
