/*
 * Giant potion pickup. On collection it reads the first current property value of the
 * PurchasingGiantPotion item as the duration for KIGameMode.Bigger and counts a giant pickup. It
 * then runs the base collection, plays a voice and plays a camera effect chosen by player name.
 */
using UnityEngine;

public class KItemGiantLiquid : KItemCollectable 
{
	
	public override void OnEnable()
	{
		base.OnEnable();
		collectItemType = CollectType.GiantLiquid;
	}
	
	public override void Collected()
	{
		KPurchasingItem thePurchasingItem = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingGiantPotion");

		if(thePurchasingItem != null)
		{
			print ("theItem level = " + thePurchasingItem.currentItemLevel);
			KPurchasingItem.ItemPropInfo[] infos = thePurchasingItem.GetCurrentPropInfo();
			// An empty property list gives a duration of 0.
			float lastingTime = infos.Length >0 ? infos[0].propValue : 0;
			
			KIGameMode.Instance.Bigger(lastingTime);
		
			KGameManager.Instance.AddObjectNum(KGameManager.giantKey, 1);
		}
		
		base.Collected();

		KBGMPlayManager.Instance.PlayVoiceByString("eatGiantPotion");
		string effectString="becomeGiaintFx";
		switch(KPlayer.Instance.playerName)
		{	
			case "Player_01":
			case "Player_03":
			case "Player_05":
			case "Player_07":
			case "Player_09":
			case "Player_10":
			case "Player_11":
				
				effectString="giaintFx_Dad";
				break;
			
			case "Player_02":
			case "Player_04":
			case "Player_06":
			case "Player_08":
			case "Player_12":
			case "Player_13":
				
				effectString="giaintFx_Kid";
				break;
				
			// Other player names keep becomeGiaintFx. The chosen effect is stopped and played
			// again so that it restarts.
			default:
				break;
		}
		
		(KNGUIController.Instance as KTestLevelUIController).StopCameraFx(effectString);
		(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx(effectString);
	}
	
}
