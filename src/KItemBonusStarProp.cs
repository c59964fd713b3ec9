/*
 * After the base collection and a camera effect, sets the star bonus duration to the
 * "PurchasingBonusStar" item's first property value, or 0 when missing. It then starts the star
 * bonus, shows the duration in the widget and counts one bonus star. Without a KFuncBonusStar
 * instance, everything after the camera effect is skipped.
 */
using UnityEngine;

public class KItemBonusStarProp : KItemCollectable
{
	public override void Collected()
	{
		base.Collected();
        (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getBonusStarFx");
		if(KFuncBonusStar.Instance)
		{
			float bonusDurationAmount = 0.0f;
			KPurchasingItem itemBonusStar = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingBonusStar");
			if(itemBonusStar != null)
			{
				KPurchasingItem.ItemPropInfo[] propInfoArray = itemBonusStar.GetCurrentPropInfo();
				bonusDurationAmount = (propInfoArray.Length > 0) ? propInfoArray[0].propValue : 0f;
			}
			
			// Assigned before startStarBonus is called.
			KFuncBonusStar.Instance.bonusDuration_Star = bonusDurationAmount;
			KFuncBonusStar.Instance.startStarBonus();
		
			if(KGameLWidget.Instance) {
				KGameLWidget.Instance.CollectItem(CollectType.BonusStar, bonusDurationAmount);
			}
			
            KGameManager.Instance.AddObjectNum(KGameManager.bonusStarKey, 1);
		}
	}
}
