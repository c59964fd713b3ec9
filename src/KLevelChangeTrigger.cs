/*
 * Level-switch zone: when the player enters, it checks whether the target level can be unlocked or
 * is already unlocked. If so it blinks the camera, breaks the current game, carries score, coin
 * and distance over, and loads that level 0.5 s later.
 */
using UnityEngine;

public class KLevelChangeTrigger : MonoBehaviour {

	public string LevelToTrigger;
	
	void Start()
	{
		
	}
	
	void Update () {
	
	}
	
	void OnEnable()
	{
		// Re-arms the one-shot collider each time the object is enabled.
		if(collider != null)
		{
			collider.enabled = true;
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.GetComponent<KMovingForward>() != null)
		{
			return;
		}
		
		if (collider.enabled) {
			collider.enabled = false;
			
			if (!KUtils.IsNullOrEmpty(LevelToTrigger)) {
				// With LevelToTrigger "3" the key becomes "level 3".
				var realKey = "level " + LevelToTrigger;
				
				bool canBeUnlocked = KMissionManager.Instance.CanThisLevelBeUnlocked(realKey);
				var lvl = KLevelManager.Instance.GetLevelByName(realKey);
				if (lvl != null && lvl.unLocked) {
					canBeUnlocked = true;
				}
				
				if (canBeUnlocked) {
					KGameCamera.Instance.Blink();
					KIGameMode.Instance.BreakGame();
					
					if (KGameTempData.Instance != null) {
						KGameTempData.Instance.score = KGameManager.Instance.gameScore;
						KGameTempData.Instance.coin = KGameManager.Instance.gameCoin;
						KGameTempData.Instance.distance = KGameManager.Instance.gameDist;
						KGameTempData.Instance.directlySwitchLevel = true;
					}
					
					// The 0.5 s Invoke starts loading only after the blink and game break have
					// begun; loadScene rebuilds the same key.
					Invoke("loadScene", 0.5f);
				}
			}
		}
	}
	
	void loadScene()
	{
		if (!KUtils.IsNullOrEmpty(LevelToTrigger)) {
			KIGameMode.skipFeature = true;
			var realKey = "level " + LevelToTrigger;
			KLevelManager.Instance.StartLevel(realKey);
		}
	}
}
