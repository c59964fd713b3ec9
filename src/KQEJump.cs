/*
 * A trigger that, when the player enters, swaps in its own jump start speed, sets a one-off jump
 * speed boost, plays "attack" and starts listening for swipes. The event ends when the swipe
 * matching guideType arrives or when delayDuration runs out after entry. Ending restores the saved
 * jump speed and stops listening. OnEnable resets every flag and the timer, so a re-enabled object
 * can fire again.
 */
using UnityEngine;

public class KQEJump : MonoBehaviour {
	public float jumpStartSpeed = 2.5f;
	public float speedAdd = 10f;
	
	public KFreshmanGuideTrigger.GuideType guideType;
	
	public float delayDuration;
	private float _delayDuration;
	
	void Start () {
		anim = GetComponentInChildren<Animation>();
		if(anim){
			anim.Play("move");
		}
	}
	
	void OnTriggerEnter (Collider col) {
		if(isNotStart){
			// The player's speed is saved before it is overwritten. The isNotStart guard keeps a
			// second entry from saving the already-changed value.
			_jumpStartSpeed = KPlayer.Instance.kPlayerController.jumpStartSpeed;
			KPlayer.Instance.kPlayerController.jumpStartSpeed = jumpStartSpeed;
			KIGameMode.Instance.jumpSpeedAddOnce = speedAdd;
		
			KInputManager2.OnTouchEvent += HandleInput;
			isNotStart = false;
			isTuchAble = true;
			if(anim){
				anim.Play("attack");
			}
		}
	}
	
	void FixedUpdate(){
		if(isNotStart){
			return;
		}
		// The timer runs only after entry. A matching swipe clears isNotAttack, so the timeout
		// does not run EndQE a second time.
		if(isNotAttack){
			_delayDuration -= Time.deltaTime;
			if(_delayDuration <= 0.0f)
			{
				isNotAttack = false;
				isTuchAble = false;
				EndQE();
			}
		}
	}
	
	private bool isNotStart;
	private bool isTuchAble;
	private bool isNotAttack;
	private Animation anim;
	
	void OnEnable(){
		this._delayDuration = this.delayDuration;
		
		isNotStart = true;
		result = true;
		isTuchAble = true;
		isNotAttack = true;
	}
	
	bool result;
	void EndQE()
	{
		KPlayer.Instance.kPlayerController.jumpStartSpeed = _jumpStartSpeed;
		KInputManager2.OnTouchEvent -= HandleInput;
	}
	
	void OnDisable(){
		// Unsubscribing here stops a disabled object from receiving touch events.
		KInputManager2.OnTouchEvent -= HandleInput;
	}
	
	/// <summary>
	/// Maps each swipe guide type to its effect name and returns an empty string for any other
	/// type.
	/// </summary>
	private string GetFxNameByType(KFreshmanGuideTrigger.GuideType theType){
		string result;
		switch (theType) {
			case KFreshmanGuideTrigger.GuideType.DownSwipe:
				result = "swipeDownGuideFx";
				break;
			case KFreshmanGuideTrigger.GuideType.LeftSwipe:
				result = "swipeLeftGuideFx";
				break;
			case KFreshmanGuideTrigger.GuideType.RightSwipe:
				result = "swipeRightGuideFx";
				break;
			case KFreshmanGuideTrigger.GuideType.UpSwipe:
				result = "swipeUpGuideFx";
				break;
			case KFreshmanGuideTrigger.GuideType.Acceleration:
				result = "accelerationWater";
				break;
			default:
				result = string.Empty;
				break;
		}
		return result;
	}
	
	private float _jumpStartSpeed;
	
	void HandleInput(KInputManager2.SwipeDir dir)
	{
		if(isTuchAble){
			// The Acceleration case reads the device tilt only when a touch event arrives, and
			// needs |x| of at least 0.4.
			if((dir == KInputManager2.SwipeDir.Left && guideType == KFreshmanGuideTrigger.GuideType.LeftSwipe)
					|| (dir == KInputManager2.SwipeDir.Right && guideType == KFreshmanGuideTrigger.GuideType.RightSwipe)
					|| (dir == KInputManager2.SwipeDir.Up && guideType == KFreshmanGuideTrigger.GuideType.UpSwipe)
					|| (dir == KInputManager2.SwipeDir.Down && guideType == KFreshmanGuideTrigger.GuideType.DownSwipe)
					|| (Mathf.Abs(Input.acceleration.x) >= 0.4f && guideType == KFreshmanGuideTrigger.GuideType.Acceleration)){
								
				isTuchAble = false;
				isNotAttack = false;
				result = false;
				EndQE();
			}
		}
	}
}
