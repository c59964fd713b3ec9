/*
 * Magnet pickup. On collection it starts KIGameMode.Magnet with a duration from the
 * PurchasingMagnet item and with its own attract radius. It then plays a voice and a camera effect
 * chosen by player name.
 */
using UnityEngine;

public class KItemMagnet : KItemCollectable 
{
	public float attractRadius = 5f;
	public float attractDuration = 8;
	public bool infinityTime = false;
	
	float _duration;
	
	public override void Collected()
	{
		if(KFuncMagnet.Instance)
		{
			KPurchasingItem thePurchasingItem = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingMagnet");
			
			if(thePurchasingItem != null)
			{
				KPurchasingItem.ItemPropInfo[] infos = thePurchasingItem.GetCurrentPropInfo();
				// Falls back to attractDuration on an empty property list. If the purchasing item
				// is missing, _duration keeps its previous value, which is 0 on first use.
				_duration = infos.Length >0 ? infos[0].propValue : attractDuration;
			}
	
			durationOfParticle = _duration;
			
			KIGameMode.Instance.Magnet(_duration, attractRadius);
		
			KFuncMagnet.Instance.enableInfinityTime = infinityTime;
		}
			
		base.Collected();
		
		KBGMPlayManager.Instance.PlayVoiceByString("eatMagnet");
		string effectString="getMagnetFx";
		switch(KPlayer.Instance.playerName)
		{	
			case "Player_01":
			case "Player_03":
			case "Player_05":
			case "Player_07":
			case "Player_09":
			case "Player_10":
			case "Player_11":
				
				effectString="getMagnetFx_Dad";
				break;
			
			case "Player_02":
			case "Player_04":
			case "Player_06":
			case "Player_08":
			case "Player_12":
			case "Player_13":
				
				effectString="getMagnetFx_Kid";
				break;
				
			default:
				break;
		}
		
		(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx(effectString);
		
		// The magnet counter is added only while KGameLWidget has an instance.
		if(KGameLWidget.Instance){
			KGameManager.Instance.AddObjectNum(KGameManager.magnetKey, 1);
		}
	}
	
}
