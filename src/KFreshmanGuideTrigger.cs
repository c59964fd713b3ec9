/*
 * Tutorial hint zone: on the player's entry it plays an optional sound, then either opens a text
 * guide or plays a swipe or tilt camera effect, pausing the game if asked. In the effect case a
 * countdown of delayDuration starts, and after it HandleInput waits for the matching swipe or tilt
 * before it resumes play, passes the swipe on to movement and destroys the object. A non-empty id
 * caps how often the hint appears, using a counter kept in KGameState.
 */
using UnityEngine;

public class KFreshmanGuideTrigger : MonoBehaviour {
	
	public enum GuideType
	{
		LeftSwipe,
		RightSwipe,
		UpSwipe,
		DownSwipe,
		Touch,
		Acceleration
	}
	
	public GuideType guideType;
	public string tipText = "请输入提示文本";
	public bool isTop;
	public bool pauseGame = true;
	
	public float delayDuration = 1.0f;
	
	bool _startTiming;
	float _delayDuration;
	bool _canRespondToTouch;
	
	public bool checkBarMark = false;
	
	public bool healthBarMark =false;
	
	public AudioClip sound;
	
	public string id = string.Empty;
	
	public int showCount = 1;
	
	// Use this for initialization
	void Start () {
		// With an id, the stored count is checked and raised on Start; with showCount 1 the hint
		// shows once, and later loads destroy it before it subscribes to input.
		if (id != string.Empty)
		{
			if (KGameState.GetInt(id) >= showCount)
			{
				Destroy(gameObject);
				return;
			}
			
			KGameState.SetInt(id, KGameState.GetInt(id) + 1);
		}
		KInputManager2.OnTouchEvent += HandleInput;
		_startTiming = false;
		_delayDuration = delayDuration;
		_canRespondToTouch = false;
	}
	
	void FixedUpdate()
	{
		if (_startTiming)
		{
			// Counts down only after the effect branch sets _startTiming; with delayDuration 1,
			// swipes during the first second are ignored.
			_delayDuration -= Time.deltaTime;
			_canRespondToTouch = _delayDuration < 0.0f;
		}
	}

	void OnDestroy()
	{
		KInputManager2.OnTouchEvent -= HandleInput;
	}

	void OnTriggerEnter(Collider col)
	{
		KMovingForward cof = col.GetComponent<KMovingForward>();
		if(cof != null)
		{
			return;
		}
		// Disabling the collider makes the zone fire only once.
		if (collider.enabled) {
			collider.enabled = false;
			
			if (sound != null)
			{
				KSoundManager.PlayAudio(sound);
			}
			
			// The text branch never starts the countdown, so HandleInput never acts for a text
			// guide.
			if (tipText != string.Empty) {
				KNGUIController.Instance.OpenGameGuide(tipText, pauseGame, isTop,null,checkBarMark,healthBarMark);
			}
			else
			{
				(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx(GetFxNameByType(guideType));
				if (pauseGame) {
					KIGameMode.Instance.PauseGame(true, true);
				}
				_startTiming = true;
			}
		
			
		}
	}
	
	string GetFxNameByType(GuideType theType)
	{
		switch(theType)
		{
		case GuideType.DownSwipe:
			return "swipeDownGuideFx";
		case GuideType.LeftSwipe:
			return "swipeLeftGuideFx";
		case GuideType.RightSwipe:
			return "swipeRightGuideFx";
		case GuideType.UpSwipe:
			return "swipeUpGuideFx";
		case GuideType.Acceleration:
			return "accelerationWater";
		}
		return string.Empty;
	}
	
	void HandleInput(KInputManager2.SwipeDir dir)
	{

		if (_canRespondToTouch)
		{
			// Tilt is read from Input.acceleration only when a swipe event arrives, and needs an
			// absolute x of at least 0.4.
			if (dir == KInputManager2.SwipeDir.Left && guideType == GuideType.LeftSwipe ||
				dir == KInputManager2.SwipeDir.Right && guideType == GuideType.RightSwipe ||
				dir == KInputManager2.SwipeDir.Up && guideType == GuideType.UpSwipe ||
				dir == KInputManager2.SwipeDir.Down && guideType == GuideType.DownSwipe ||
				Mathf.Abs(Input.acceleration.x) >= 0.4f && guideType == GuideType.Acceleration)
			{
				(KNGUIController.Instance as KTestLevelUIController).StopCameraFx(GetFxNameByType(guideType));
				KIGameMode.Instance.PlayGame();
				KIMove.Instance.Ctrl(dir);
				// Unsubscribing before Destroy keeps the static event from calling into a
				// destroyed object.
				KInputManager2.OnTouchEvent -= HandleInput;
				_canRespondToTouch = false;
				Destroy(gameObject);
			}
		}
	}
}
