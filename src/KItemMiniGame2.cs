/*
 * Pickup that starts Flight after the base collection, lasting for the first property value of the
 * PurchasingMiniGame2 item, or 0 if it has none.
 */
using UnityEngine;

public class KItemMiniGame2 : KItemCollectable
{
	public override void OnEnable()
	{
		base.OnEnable();
		
		collectItemType = CollectType.miniGame2;
	}
	
	public override void Collected()
	{
		base.Collected ();
		
		KPurchasingItem thePurchasingItem = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingMiniGame2");
		
		if(thePurchasingItem != null)
		{
			KPurchasingItem.ItemPropInfo[] infos = thePurchasingItem.GetCurrentPropInfo();
			float lastingTime = infos.Length >0 ? infos[0].propValue : 0;
			
			KIGameMode.Instance.Flight(lastingTime);
		}
		else
		{
			// Without that purchasing item, it falls back to 15 seconds of bonus time instead of
			// flight.
			KIGameMode.Instance.BonusTime(15f);

		}
		
	}
}
