/*
 * Score pickup. It adds score, runs the base collection and adds optional life. It then plays a
 * camera effect or bumps a pickup counter, depending on the item type. Soccer items also raise the
 * static SoccerCollectEvent. Types without a case, such as Normal and the mini game collections,
 * add only score and life.
 */
using UnityEngine;

public class KItemScoreItem : KItemCollectable {

	
	public float score = 10f;
	public float hpAdding = 0f;
	
	public enum ScoreItemType
	{
		ScoreItem_Normal,
		ScoreItem_BigStar,
		ScoreItem_Apple,
		ScoreItem_Orange,
		ScoreItem_MiniGameCollection1,
		ScoreItem_MiniGameCollection2,
		ScoreItem_MiniGameCollection3,
		ScoreItem_MiniGameCollection4,
		ScoreItem_Soccer,
		ScoreItem_Kiwi,
		ScoreItem_loquat,
		ScoreItem_waxberry,
		ScoreItem_SmallStar,
	};
	
	public ScoreItemType typeOfScoreItem;
	
	/// <summary>
	/// Raised after the soccer counter is incremented, and carries no item.
	/// </summary>
	public static event System.Action SoccerCollectEvent;
	
	public override void Collected()
	{
		// Score is added before base.Collected, which may despawn or destroy the object.
		KGameManager.Instance.AddScore (score);
		base.Collected ();
		
		if(hpAdding>0)
		{
			KIGameMode.Instance.AddLife(hpAdding);
		}
		
		switch(typeOfScoreItem)
		{
			
			
			case ScoreItemType.ScoreItem_BigStar:
				(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getColorStarFx");
				break;
			// Apple, orange, kiwi, loquat and waxberry each count under their own key.
			case ScoreItemType.ScoreItem_Apple:
				KGameManager.Instance.AddObjectNum(KGameManager.appleKey, 1);
				break;
				
		case ScoreItemType.ScoreItem_Soccer:
				KGameManager.Instance.AddObjectNum(KGameManager.soccerKey, 1);
				
				if(SoccerCollectEvent != null)
					SoccerCollectEvent();
				break;
			
			case ScoreItemType.ScoreItem_Orange:
				KGameManager.Instance.AddObjectNum(KGameManager.orangeKey, 1);
				break;
			
			case ScoreItemType.ScoreItem_Kiwi:
				KGameManager.Instance.AddObjectNum(KGameManager.kiwiKey, 1);
				break;
			
			case ScoreItemType.ScoreItem_loquat:
				KGameManager.Instance.AddObjectNum(KGameManager.loquatKey, 1);
				break;
			
			case ScoreItemType.ScoreItem_waxberry:
				KGameManager.Instance.AddObjectNum(KGameManager.waxberryKey, 1);
				break;
			
			case ScoreItemType.ScoreItem_SmallStar:
				(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getSmallColorStarFx_50");
				break;
			
			default:
				break;
		}
	}
}
