/*
 * Keyed trigger: on entry, key picks one action on the game mode, camera, movement or player,
 * using value1, value2 and bool1 as arguments. The object then deactivates itself. Only
 * fixCameraMinY and the drift keys leave it active; fixCameraMinY keeps the camera floor at this
 * object's height until the exit handler resets it.
 */
using UnityEngine;

public class KTrigger : MonoBehaviour {
	public string key;
	public float value1;
	public float value2;
	
	public bool bool1;
	

	void OnTriggerEnter(Collider col)
	{
		if(col.GetComponent<KMovingForward>() != null)
		{
			return;
		}
		
		// Reset on every entry so that only the fixCameraMinY and drift cases keep the object active.
		needUpdate = false;
		switch(key)
		{
		case "SpeedUp":
			KIGameMode.Instance.SpeedUpOnly(value1);
			break;	
			
		case "CameraAnimYoyo":
			KGameCamera.Instance.PlayAnimation("yoyo", value1, value2, bool1);
			break;
		case "CameraAnimNone":
			KGameCamera.Instance.PlayAnimation("none", value1, value2,bool1);
			break;
		case "CameraAnimRound":
			// The round animation ignores bool1 and always passes false.
			KGameCamera.Instance.PlayAnimation("round", value1, value2, false);
			break;
				
		case "ControleAble":
			// bool1 true allows control; false pauses it.
			KIMove.pauseCtrl = !bool1;
			Debug.Log("pauseCtrl"+KIMove.pauseCtrl);
			break;
		case "UpWay":
			KPlayerController.upWay = bool1;
			break;
		case "biggerDisable":
			KIGameMode.Instance.biggerDisable = bool1;
			break;
		case "speedUpDisable":
			KIGameMode.Instance.speedUpDisable = bool1;
			break;	
		case "moveWave":
			KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Wave, true);
			break;	
		case "moveWave2":
			KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Wave2, true);
			break;	
		case "moveRun":
			KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Run, true);
			break;	
		case "moveCao":
			KPlayer.Instance.kPlayerController.ChangeMoveMode(KPlayerController.MoveType.Cao, true);
			break;
			
		case "fixCameraMinY":
			_transform = transform;
			// The camera floor is set to this trigger's world y.
			KGameCamera.Instance.groundY2 = _transform.position.y;
			//need to stay on;
			needUpdate = true;
			break;

		case "startDriftL":
		case "startDriftR":
		case "endDrift":
			needUpdate = true;
			break;

		case "exitMiniGameGlod":
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.MiniGame_Gold);
			break;	
		case "winGame":
			KIGameMode.Instance.WinGame();
			break;	
		case "wayWidth":
			// wayWidth writes value1 straight into the static KIMove.offset.
			KIMove.offset = value1;
			break;			
		}
		
		
		// Unknown keys also reach this point and only deactivate the object.
		if (!needUpdate) {
			gameObject.SetActive(false);	
		}		
	}
	
	Transform _transform;
	bool needUpdate = false;
	
	void OnTriggerStay(Collider col){
		if(col.GetComponent<KMovingForward>() != null)
		{
			return;
		}
		
		switch(key)
		{
		case "fixCameraMinY":
			KGameCamera.Instance.groundY2 = _transform.position.y;
			break;
		case "startDriftL":
			KIMove.Instance.StartDrift(false);
			break;
		case "startDriftR":
			KIMove.Instance.StartDrift(true);
			break;
		}
	}
	
	void OnTriggerExit(Collider col){
		if(col.GetComponent<KMovingForward>() != null)
		{
			return;
		}
		
		switch(key)
		{
		case "fixCameraMinY":
			// Leaving resets groundY2 to -9999 and deactivates the object that entry left active.
			KGameCamera.Instance.groundY2 = -9999f;
			gameObject.SetActive(false);	
			
			break;
			
		case "endDrift":
			KIMove.Instance.EndDrift();
			break;
		}
	}
}
