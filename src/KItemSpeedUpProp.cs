/*
 * Speed-up pickup. After the base collection it plays a voice and a camera effect chosen by player
 * name, then starts KIGameMode.SpeedUp for the first property value of the PurchasingSpeedUp item.
 */
using UnityEngine;

public class KItemSpeedUpProp : KItemCollectable 
{
	public string cameraFxName = "getSpeedUpFx";
	public bool isMiniGameProp = false;
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		collectItemType = CollectType.SpeedUp;
	}
	
	public override void Collected()
	{
		base.Collected ();
		
		KBGMPlayManager.Instance.PlayVoiceByString("eatSpeedupProp");
		string effectString="getSpeedUpFx";
		switch(KPlayer.Instance.playerName)
		{	
			case "Player_01":
			case "Player_03":
			case "Player_05":
			case "Player_07":
			case "Player_09":
			case "Player_10":
			case "Player_11":
				
				effectString="getSpeedUpFx_Dad";
				break;
			
			case "Player_02":
			case "Player_04":
			case "Player_06":
			case "Player_08":
			case "Player_12":
			case "Player_13":
				
				effectString="getSpeedUpFx_Kid";
				break;
				
			// Player names not listed keep the plain getSpeedUpFx effect.
			default:
				break;
		}
		
		(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx(effectString);
		KPurchasingItem thePurchasingItem = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingSpeedUp");
		
		// Without the purchasing item, no speed-up starts and the counter is not added. An empty
		// property list gives a duration of 0.
		if(thePurchasingItem != null)
		{
			KPurchasingItem.ItemPropInfo[] infos = thePurchasingItem.GetCurrentPropInfo();
			float lastingTime = infos.Length >0 ? infos[0].propValue : 0;
			
			KIGameMode.Instance.SpeedUp(lastingTime);
			
			KGameManager.Instance.AddObjectNum(KGameManager.speedupKey, 1);
		}

	}
	
}
