/*
 * Runs star and coin bonus timers and an object-changing timer, counting each down in FixedUpdate.
 * Starting a bonus sets its flag and duration and raises its static event; expiry clears the flag,
 * zeroes the timer and raises the same event, so listeners read isStarBonusOn or isCoinBonusOn to
 * tell start from end. The last instance to wake is exposed through the static reference.
 */
using UnityEngine;

public class KFuncBonusStar : KFunc {

	#region Delegates
	public static event System.Action<KFuncBonusStar> BonusStarEvent;
	public static event System.Action<KFuncBonusStar> BonusCoinEvent;
	#endregion

	#region Singleton Reference
	public static KFuncBonusStar Instance;
	#endregion

	#region Public Variables
	public GameObject detectingObject;
	public GameObject detectTransformObject;

	#endregion

	#region Private Variables - backing fields
	bool _isStarBonusOn;
	float _bonusDuration_Star;

	bool _isCoinBonusOn;		// startCoinBonus()
	float _bonusDuration_Coin;	// startCoinBonus()

	bool _isObjectTransformingNow;
	float _objectChangingDuration;
	#endregion

	#region KFuncBonusStar Properties
	public bool isStarBonusOn {
		get{
			return _isStarBonusOn;
		}
		set{
			_isStarBonusOn = value;
		}
	}
	public float bonusDuration_Star {
		get{
			return _bonusDuration_Star;
		}
		set{
			_bonusDuration_Star = value;
		}
	}


	public bool isCoinBonusOn {
		get{
			return _isCoinBonusOn;
		}
		set{
			_isCoinBonusOn = value;
		}
	}
	public float bonusDuration_Coin {
		get{
			return _bonusDuration_Coin;
		}
		set{
			_bonusDuration_Coin = value;
		}
	}

	public bool isObjectTransformingNow {
		get {
			return _isObjectTransformingNow;
		}
	}
	#endregion

	#region Combo Settings
	public float comboValue_Star = 10;
	public float comboDuration_Star = 10;

	public float comboValue_Coin = 5;
	public float comboDuration_Coin = 10;
	#endregion

	void Awake(){
		KFuncBonusStar.Instance = this;

		// make no target selected when initialize
		detectingObject = null;
		detectTransformObject = null;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void FixedUpdate () {
		// The end event fires only once because the flag is cleared with it; afterwards the timer
		// stops one step below zero.
		if(_bonusDuration_Star >= 0){
			_bonusDuration_Star -= Time.deltaTime;
		}
		if(_bonusDuration_Star < 0 && _isStarBonusOn){
			_bonusDuration_Star = 0;
			_isStarBonusOn = false;
			if(BonusStarEvent != null){
				BonusStarEvent(this);
			}
		}

		if(_bonusDuration_Coin >= 0){
			_bonusDuration_Coin -= Time.deltaTime;
		}
		if(_bonusDuration_Coin < 0 && _isCoinBonusOn){
			_bonusDuration_Coin = 0;
			_isCoinBonusOn = false;
			if(BonusCoinEvent != null){
				BonusCoinEvent(this);
			}
		}

		if(_objectChangingDuration >= 0){
			_objectChangingDuration -= Time.deltaTime;
		}
		if(_objectChangingDuration < 0 && _isObjectTransformingNow){
			_objectChangingDuration = 0;
			_isObjectTransformingNow = false;
		}
	}

	public void startStarBonus() {
		// A running star bonus keeps its remaining time rather than restarting; only a timer at or
		// below zero is reset to comboDuration_Star, e.g. 3 s left stays 3 s.
		_bonusDuration_Star = (_bonusDuration_Star <= 0) ? comboDuration_Star : _bonusDuration_Star;
		_isStarBonusOn = true;
		if(BonusStarEvent != null){
			BonusStarEvent(this);
		}
	}

	public void startCoinBonus() {
		// Unlike the star bonus, the coin timer always restarts at comboDuration_Coin.
		_bonusDuration_Coin = comboDuration_Coin;
		_isCoinBonusOn = true;
		if(BonusCoinEvent != null){
			BonusCoinEvent(this);
		}
	}


	/// <summary>
	/// Only sets a countdown and the isObjectTransformingNow flag; no event is raised when it
	/// expires.
	/// </summary>
	public void startObjectChanging(float duration){
		_objectChangingDuration = duration;
		_isObjectTransformingNow = true;

	}


}
