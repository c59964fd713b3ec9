/*
 * On pickup, starts the pig ride for the first property value of the "PurchasingCarrot" item,
 * falling back to 5 seconds, then runs the base collect logic.
 */
using UnityEngine;

public class KItemCarrot : KItemCollectable 
{
	float _duration = 5.0f;

	public override void Collected()
	{
		KPurchasingItem itemCarrot = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingCarrot");
		if (itemCarrot != null)
		{
			KPurchasingItem.ItemPropInfo[] propInfoArray = itemCarrot.GetCurrentPropInfo();
			if(propInfoArray.Length > 0)
			{
				// Stored in the field, so this value persists on this object over the 5-second
				// default.
				_duration = propInfoArray[0].propValue;
			}
		}
		KIGameMode.Instance.RidePig(_duration);
		base.Collected ();
		
	}
}
