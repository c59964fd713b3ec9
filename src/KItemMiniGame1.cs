/*
 * Pickup that starts bonus time after the base collection, lasting for the first property value of
 * the PurchasingMiniGame1 item.
 */
using UnityEngine;

public class KItemMiniGame1 : KItemCollectable
{
	public override void OnEnable()
	{
		base.OnEnable();
		
		collectItemType = CollectType.miniGame1;
	}
	
	public override void Collected()
	{
		base.Collected ();
		
		KPurchasingItem thePurchasingItem = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingMiniGame1");
		
		if(thePurchasingItem != null)
		{
			KPurchasingItem.ItemPropInfo[] infos = thePurchasingItem.GetCurrentPropInfo();
			float lastingTime = infos.Length >0 ? infos[0].propValue : 0;
		
			KIGameMode.Instance.BonusTime(lastingTime);
		}
		else
		{
			// Without that purchasing item, bonus time lasts 15 seconds. An empty property list
			// gives 0.
			KIGameMode.Instance.BonusTime(15f);

		}
		
	}
}
