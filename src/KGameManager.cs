/*
 * Runs one game session as a singleton. Update moves the state from None through Init and Title
 * into Playing. On every state change the gameState setter applies Unity's time scale, the input
 * flag and the audio pause, then raises StateChangedEvent. AddDist turns distance into score and
 * steps through distance-triggered time-scale entries. FixedUpdate compares the difficulty
 * distance against stage thresholds loaded from KGameTempData to apply hit loss, start bonus
 * tracks and raise DifficultyLevelChangedEvent. The Caculate methods fold purchased items, level
 * bonuses, activity and online values into multipliers for score, coin and experience.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public sealed class KGameManager : MonoBehaviour
{
	/// <summary>
	/// Bit masks built in Start from the named layers, one bit per layer; they stay 0 until Start
	/// runs.
	/// </summary>
	public static LayerMask layerMaskTerr = 0;
	public static LayerMask layerMaskTerrHidden = 0;
	public static LayerMask layerMaskTerrExtra = 0;
	public static LayerMask layerMaskClick = 0;

	//评测用 true 不创建新的模式 false 创建模式
	public bool hideRewardLevel = false;

	/// <summary>
	/// Set in Awake; the static Caculate methods and the online values are read back through it.
	/// </summary>
	public static KGameManager Instance;

	public enum Level
	{
		Level0 = 0,
		Level1,
		Level2,
	}
	
	public enum State
	{
		None = 0,
		Init,
		Title,
		Playing,
		Paused,
		Stoped,
		Finished,
	}

	// Configs
	#region Configs
	public float startDelay;
	//倒计时
	public int timeLeft = 30;
	public float finishDelay = 1;
	public AudioClip gameMusicClip;
	public KPlayer player;

	//position offset for x
	public float xOffset = 1.0f;

	/// <summary>
	/// Per-name counters used by ReadOjbectNum and AddObjectNum; a name is added with 0 the first
	/// time it is read.
	/// </summary>
	private System.Collections.Generic.Dictionary<string,float> _ObjectCountDict =new System.Collections.Generic.Dictionary<string, float>();
	public static readonly string starKey = "Star";
	public static readonly string hitAwayKey = "HitAway";
	public static readonly string nearMissKey = "NearMiss";
	public static readonly string magnetKey = "Magnet";
	public static readonly string giantKey="Giant";
	public static readonly string speedupKey="Speedup";
	
	public static readonly string bonusStarKey="bonusStar";
	public static readonly string healthPotionKey = "HealthPotion";
	public static readonly string bigHealthPotionKey = "BigHealthPotion";
	public static readonly string flyHealthPotionKey = "FlyHealthPotion";
	public static readonly string flyBigHealthPotionKey = "FlyBigHealthPotion";
	
	public static readonly string bonusTimeKey = "BonusTime";
	
	public static readonly string startSprintKey="StartSprint";
	public static readonly string endSprintKey="EndSprint";
	public static readonly string hpUpperKey = "HpUpper";
	
	public static readonly string bigCoinKey = "BigCoin";

	//水果
	public static readonly string appleKey = "Apple";
	public static readonly string soccerKey = "Soccer";
	public static readonly string orangeKey = "Orange";
	public static readonly string kiwiKey = "Kiwi";
	public static readonly string loquatKey = "loquat";
	public static readonly string waxberryKey = "waxberry";


	public static readonly string airPlaneKey = "AirPlane";
	public static readonly string carrotKey = "Carrot";

	public static readonly string treasureBoxKey = "TreasureBox";

	public static readonly string whiteChicken= "whiteChicken";
	public static readonly string blueChicken = "blueChicken";
	public static readonly string goldChicken = "goldChicken";
	#endregion

	/// <summary>
	/// Raised with the new stage index after a threshold is crossed or the stage is lowered or
	/// reset; -1 means every stage has been passed.
	/// </summary>
	public static event System.Action<int> DifficultyLevelChangedEvent;

	///
	///等级配置
	///
	#region Difficulty Settings
	private int _currentDifficultyIndex = 0;
	/// <summary>
	/// Difficulty distance at which the current stage ends, read from the stage's "distance" entry.
	/// </summary>
	private int _nextDifficultyDistance = 0;
	/// <summary>
	/// Hit loss given to the player item when the current stage's threshold is reached.
	/// </summary>
	private int _nextDifficultyHitLoss = 0;
	/// <summary>
	/// Distance counted toward difficulty stages; AddDist grows it only while dis2ScaleAble is
	/// true, and decreaseDifficultyLevel and resetDifficultyDist set it directly.
	/// </summary>
	private float _difficultyDist = 0.0f;
	/// <summary>
	/// Progress through the current stage, clamped to 0..1. With the stage starting at 500, ending
	/// at 1000 and the distance at 750, it gives (750-500)/(1000-500) = 0.5. When the distance
	/// equals the threshold exactly, the division is skipped and the result is 0.
	/// </summary>
	public float difficultyDistanceRatio
	{
		get{
			float result = 0.0f;
			if(_nextDifficultyDistance - _difficultyDist != 0.0f)
			{
				result = (_difficultyDist - _currentStartDifficultyDist) / (_nextDifficultyDistance - _currentStartDifficultyDist);
			}
			result = Mathf.Min(Mathf.Max(result, 0.0f), 1.0f);

			return result;
		}
	}
	/// <summary>
	/// Difficulty distance at which the current stage began; it takes the crossed threshold when a
	/// stage is passed.
	/// </summary>
	private float _currentStartDifficultyDist = 0.0f;
	
	
	private float 	_upgradeRewardForiOS = 0.0f;
	public float upgradeRewardForiOS
	{
		get{
			return _upgradeRewardForiOS;
		}
		set{
			_upgradeRewardForiOS = value;
		}
	}
	
	private float	_scoreAdditionForPlayerLevel = 0;
	public float scoreAdditionForPlayerLevel
	{
		get{
			return _scoreAdditionForPlayerLevel;
		}
	}
	
	private float	_scoreAdditionForUserLevel = 0;
	public float scoreAdditionForUserLevel
	{
		get{
			return _scoreAdditionForUserLevel;
		}
	}
	#endregion

	// 在线参数
	public int extraCoin;
	public int extraScore;
	public float scoreByPersent;
	public float coinByPersent;

	private float _gameCoin=0;
	private float _gameDist=0;
	private float _gameScore=0;
	private float _gameExp=0;

	/// <summary>
	/// Base time scale applied on every state change except Paused, unless bullet time is running
	/// or a fixed scale is set.
	/// </summary>
	public float _gameTimeScale=1;

	/// <summary>
	/// -1 means no fixed scale; any other value replaces _gameTimeScale whenever the state is
	/// reapplied.
	/// </summary>
	public float _fiexdTimeScale =-1;
	public float distenceToScore = 1.0f;

	//天空盒
	public string defaultSkyTexture = "m_sky_01";

	[System.Serializable]
	public class DisAndScale {
		public float distence;
		public float timeScale;
	}
	/// <summary>
	/// Only the current entry is checked, so entries need ascending distances. OnEnable reads
	/// element 0, so the array must not be empty. Start replaces it with the online
	/// "game_difficulty" data when that parses.
	/// </summary>
	public 	DisAndScale[] dis2ScaleConfig;//distence and time scale

	/// <summary>
	/// The next entry to reach, its index, and (dis2ScaleConfigLength) the last valid index. Once
	/// disAndScaleI passes that index, no more entries apply.
	/// </summary>
	DisAndScale disAndScale;
	int disAndScaleI;
	public bool dis2ScaleAble = true;
	/// <summary>
	/// Fade state written by SetTimeScale and played out by UpdateTimeScale.
	/// </summary>
	float _timeScaleTarget;
	float _timeScaleFadeTimer;
	float _timeScaleFadeDuration;
	int _timeScaleFadeType;
	bool _inputEnable;
	/// <summary>
	/// Time.time when the state last changed; the Title state waits startDelay seconds from here.
	/// </summary>
	float _stateTime;

	/// <summary>
	/// One Hashtable per difficulty stage, holding int "distance" and "hitLoss" entries, loaded in
	/// Start for the current level.
	/// </summary>
	private ArrayList _difficultyArray = new ArrayList();
	private Level _gameLevel;
	private State _gameState;
	public bool addDisAble =true;
	
	public Vector3 _startPosition = Vector3.zero;

	//浮空宠物
	private float 	_petScoreCombo = 1.0f;
	public float 	petScoreCombo
	{
		get{
			return _petScoreCombo;
		}
		set{
			_petScoreCombo = value;
		}
	}
	/// <summary>
	/// Seconds left on the pet multiplier. FixedUpdate counts it down and resets the multiplier to
	/// 1 at 0. A value written through petScoreCombo without a running duration therefore lasts
	/// only until the next FixedUpdate.
	/// </summary>
	private float	_petScoreDuration = 0;
	private bool	_petScoreComboOn = false;
	/// <summary>
	/// The multiplier scales every AddScore call for lastDuration seconds of fixed steps.
	/// </summary>
	public void StartPetScoreCombo(float lastDuration,float comboValue)
	{
		_petScoreDuration = lastDuration;
		_petScoreComboOn = true;
		_petScoreCombo = comboValue;
	}

	public bool gamePlaying
	{
		get{
			return _gameState == State.Playing;
		}
		// Any assignment, true or false, switches the state to Playing.
		private set{
			gameState = State.Playing;
		}
	}
	
	public bool gamePaused
	{
		get{
			return _gameState == State.Paused;
		}
		// Only moves between Playing and Paused; from any other state the assignment does nothing,
		// so PauseGame cannot pause a stopped or finished game.
		private set{
			if(value){
				if(_gameState == State.Playing){
					gameState = State.Paused;
				}
			}
			else{
				if(_gameState == State.Paused){
					gameState = State.Playing;
				}
			}
		}
	}
	
	public bool gameStoped
	{
		get{
			return _gameState == State.Stoped;
		}
		// Assigning false does nothing; the state leaves Stoped only through another setter.
		private set{
			if(value){
				gameState = State.Stoped;
			}
		}
	}

	public bool gameFinished
	{
		get{
			return _gameState == State.Finished;
		}
		private set{
			if(value){
				gameState = State.Finished;
			}
		}
	}

	/// <summary>
	/// Compares enum order, so Paused, Stoped and Finished also count as started.
	/// </summary>
	public bool gameStarted
	{
		get{
			return (int)_gameState >= (int)State.Playing;
		}
	}

	public bool inputEnable
	{
		get{
			return _inputEnable;
		}
		set{
			_inputEnable = value;
		}
	}

	public int gameCoin
	{
		get{
			return (int)_gameCoin;
		}
	}
	public int gameDist
	{
		get{
			return (int)_gameDist;
		}
	}
	public int gamePlayers
	{
		get{
			return 1;
		}
	}
	public int gameScore
	{
		get{
			return (int)_gameScore;
		}
	}
	public int gameExp
	{
		get{
			return (int)_gameExp;
		}
	}

	/// <summary>
	/// The getter returns the base game scale, but the setter writes Unity's Time.timeScale
	/// directly. The bullet-time tween and UpdateTimeScale drive the real speed through this
	/// setter.
	/// </summary>
	public float timeScale
	{
		get{
			return _gameTimeScale;
		}
		set{
			Time.timeScale = value;
		}
	}

	/// <summary>
	/// Ends any bullet time first, then assigns gameState to itself so its setter reapplies the
	/// scale. This also raises StateChangedEvent again with the unchanged state.
	/// </summary>
	public float gameTimeScale
	{
		get{
			return _gameTimeScale;
		}
		set{
			KillBulletTime();
			_gameTimeScale = value;
			gameState = gameState;//refresh time scale
		}
	}

	public float fiexdTimeScale
	{
		get{
			return _fiexdTimeScale;
		}
		set{
			KillBulletTime();
			_fiexdTimeScale = value;
			gameState = gameState;//refresh time scale
		}
	}

	Tweener tweenerBulletTime = null;

	/// <summary>
	/// Sets Unity's scale to the base scale, then tweens the timeScale property down to slowMin
	/// and, through the two-loop yoyo, back again. The gameState setter pauses and resumes this
	/// tween with the Paused state.
	/// </summary>
	public void BulletTime(float duration,float slowMin)
	{

		KillBulletTime();

		timeScale = _gameTimeScale;
		tweenerBulletTime = HOTween.To(this,duration,new TweenParms().Prop("timeScale",slowMin)
		                               .Loops(2, LoopType.Yoyo).OnComplete(OnBulletTimeComplete));
		
	}
	
	/// <summary>
	/// Completes a running tween so the new scale takes over instead of the tween.
	/// </summary>
	public void KillBulletTime()
	{		
		if (tweenerBulletTime != null)
			tweenerBulletTime.Complete();
	}
	
	/// <summary>
	/// Clearing the reference lets the gameState setter fall back to the fixed or base scale
	/// instead of resuming the tween.
	/// </summary>
	public void OnBulletTimeComplete()
	{
		tweenerBulletTime = null;
	}

	public Level gameLevel
	{
		get{
			return _gameLevel;
		}
		set{
		}
	}
	
	/// <summary>
	/// Every change records the time, enables input only for Playing and pauses audio only for
	/// Paused. Paused sets the scale to 0 and pauses bullet time. Any other state resumes bullet
	/// time if present, else applies the fixed scale when it is not -1, else the base scale.
	/// Listeners get the state as an int.
	/// </summary>
	public State gameState
	{
		get{
			return _gameState;
		}
		private set{
			_gameState = value;
			_stateTime = Time.time;
			
			inputEnable = value == State.Playing;
			
			if(_gameState == State.Paused)
			{
				if(tweenerBulletTime!=null)
					tweenerBulletTime.Pause();
				timeScale = 0;
			}else
			{
				if(tweenerBulletTime!=null)
					tweenerBulletTime.Play();
				else
				{
					if(_fiexdTimeScale != -1)
					{
						timeScale = _fiexdTimeScale;
					}else{
						timeScale = _gameTimeScale;
					}
				}
			}
			AudioListener.pause = (value == State.Paused);
			
			if(StateChangedEvent != null)
			{
				StateChangedEvent(((int)value));
			}
			
		}
	}
	public static  event System.Action<int>  StateChangedEvent;
	///others

	public void AddObjectNum(string itemName, float itemNum)
	{
		// The counter changes only when this read returns 0 or more, so a null or empty name is
		// ignored. The read truncates, so a stored 2.5 plus 1 becomes 3.
		float i = ReadOjbectNum(itemName);
		if(i >= 0)
		{
			i += itemNum;
			_ObjectCountDict[itemName] = i;
		}
	}

	/// <summary>
	/// Returns -1 for a null or empty name. Reading a missing name adds it with 0, and stored
	/// fractions are truncated.
	/// </summary>
	public int ReadOjbectNum(string itemName)
	{
		if(System.String.IsNullOrEmpty(itemName))
		{
			return -1;
		}

		float i = 0;
		if(_ObjectCountDict.ContainsKey(itemName))
		{
			_ObjectCountDict.TryGetValue(itemName, out i);
		}else{
			_ObjectCountDict.Add(itemName, 0);
		}
		return (int)i;
	}
	float distenceForScore;
	int distenceAdd;
	//移动计分
	public static float deltaDist =0;
	/// <summary>
	/// Rewrites _gameScore as the truncated score times (1 + TotalScoreAddition()), so 200 with an
	/// addition of 0.5 becomes 300. Calling it twice applies the multiplier twice.
	/// </summary>
	public float GameScoreCaculate()
	{
		float scoreMult = TotalScoreAddition();
		float result = gameScore * (1+scoreMult);
		_gameScore = result;
		return result;
	}


	//计算额外加多少成绩
	public float TotalScoreAddition()
	{
		// Sums the super box level when it is a score type, the loaded level's scoreBonus, the
		// player's score addition (kept in _scoreAdditionForPlayerLevel) and the online
		// scoreByPersent. The result is added to 1 as a multiplier.
		float value = KUser.userLevel;
		int userLvInt = (int) value;

		float Addition = 0;
		float superBoxIncLevel = KPurchasingItemManager.Instance.CheckEffectiveOfProp("superBox");
		if(superBoxIncLevel > 0)
		{
			//如果玩家使用的超级盲盒是加积分类的那么成绩会变高
			KPurchasingSuperBox.superBoxEffectType propType = KPurchasingItemManager.Instance.CheckSuperBoxType();
			if(propType == KPurchasingSuperBox.superBoxEffectType.ScoreIncrease 
			   || propType == KPurchasingSuperBox.superBoxEffectType.ScoreIncrease_Small)
			{
				Addition = superBoxIncLevel;
			}
		}

		//计算玩家关卡价值放到这边
		if(KLevelManager.Instance.loadLevel != null)
		{
				//难度评分加入
				Addition += KLevelManager.Instance.loadLevel.scoreBonus;
		}

		_scoreAdditionForPlayerLevel = KPurchasingItemManager.Instance.PlayerScoreAdditionalValue(KPlayer.Instance.playerName);

		Addition += _scoreAdditionForPlayerLevel;

		// 在线参数
		Addition += KGameManager.Instance.scoreByPersent;

		return Addition;

	}
	//算额外计算多少经验
	public float ExtraExpCaculate()
	{
		// Sums the super box level for experience types, extraExpWithPet when
		// KFuncSkillDataHandler exists, and the online "Activity_MultipleExp" value.
		float Addition = 0;
		float superBoxIncLevel = KPurchasingItemManager.Instance.CheckEffectiveOfProp("superBox");
		if(superBoxIncLevel > 0){
			//如果玩家使用的超级盲盒是加经验类的那么经验会变高
			KPurchasingSuperBox.superBoxEffectType propType = KPurchasingItemManager.Instance.CheckSuperBoxType();
			if(propType == KPurchasingSuperBox.superBoxEffectType.ExpIncrease 
			   || propType == KPurchasingSuperBox.superBoxEffectType.ExpIncrease_Small)
			{
				Addition = superBoxIncLevel;
			}
		}
		if(KFuncSkillDataHandler.Instance != null)
		{
			Addition += KFuncSkillDataHandler.Instance.extraExpWithPet;
		}

		float multipleExpWith_Activity = KUtils.ToFloat(KConfig.Instance.GetOnlineConfig("Activity_MultipleExp"));

		Addition += multipleExpWith_Activity;

		return Addition;
	}
	//计算信心值都是基于成绩的
	public float GameExpCaculate()
	{
		//信心值计算方式：所有关卡的分 / 100
		//把所有关卡的分相加 / 100 所得到的就是本次游戏记录中获得的信心值
		float scoreResult = (this._gameScore);
		
		// Experience is the stored score / 100 × (1 + extra), so 3000 points with 0.2 extra give
		// 36. It reads _gameScore, so running GameScoreCaculate first includes the score bonus.
		float Addition = ExtraExpCaculate();
		
		float result = (scoreResult / 100 ) * (1+Addition);
		_gameExp = result;
		
		return result;
	}

	#region Coin

	/// <summary>
	/// Sums the super box level for coin types, the player's coin addition, the online
	/// "Activity_MultipleCoin" value and coinByPersent.
	/// </summary>
	public float ExtraCoinCaculate()
	{
		float Addition = 0;
		
		float superBoxIncLevel = KPurchasingItemManager.Instance.CheckEffectiveOfProp("superBox");
		if(superBoxIncLevel > 0){
			//如果玩家使用的超级盲盒是加金币类的那么金币会变多
			KPurchasingSuperBox.superBoxEffectType propType = KPurchasingItemManager.Instance.CheckSuperBoxType();
			if(propType == KPurchasingSuperBox.superBoxEffectType.CoinIncrease 
			   || propType == KPurchasingSuperBox.superBoxEffectType.CoinIncrease_Small)
			{
				Addition = superBoxIncLevel;
			}
		}

		Addition +=KPurchasingItemManager.Instance.PlayerCoinAdditionalValue(KPlayer.Instance.playerName);
		
		//计算活动加成
		float multipleCoinWith_Activity = KUtils.ToFloat(KConfig.Instance.GetOnlineConfig("Activity_MultipleCoin"));
		
		Addition += multipleCoinWith_Activity;

		//在线参数
		Addition += KGameManager.Instance.coinByPersent;
		return Addition;
		
	}
	//计算总共金币
	public float GameCoinCaculate()
	{
		// 100 coins with an addition of 0.3 give 130, doubled to 260 when
		// KUser.selectPlayerIsFull. The coin count is truncated first, and each call multiplies
		// the stored value again.
		float Addition = ExtraCoinCaculate();
		
		float result = (this.gameCoin) * (1+Addition);

		if (KUser.selectPlayerIsFull)
			result *= 2;
		_gameCoin = result;
		return result;
	}
	#endregion

	/// <summary>
	/// Truncates experience to whole units before adding it to the user level; GameExpCaculate also
	/// overwrites _gameExp.
	/// </summary>
	public float CaculateAndSetUserLevel()
	{
		//游戏中获得的
		int levelNumInt= (int) GameExpCaculate();
		KUser.AddUserLevel(levelNumInt);

		return KUser.userLevel;
	}
	//计算要到下一级需要多少EXP  
	public float ExpToLevelUp(int levelNum){
		float expNeedForNextBuild= (float)((float)(levelNum+1) * (float)(levelNum+1) * (float)(levelNum+1) *0.045 + 120 * (levelNum+1-1));
		return expNeedForNextBuild;
	}

	public void AddCoin(int coin)
	{
		_gameCoin += coin;
	}
	/// <summary>
	/// Acts only while addDisAble. Score distance builds until it reaches 10; then its whole part
	/// becomes score and the fraction carries over. For example, 9.7 plus 0.6 gives 10.3, adds 10 ×
	/// distenceToScore and keeps 0.3.
	/// </summary>
	public void AddDist(float dist)
	{
		if(addDisAble)
		{

			deltaDist = dist;
			distenceForScore+=dist;
			if(distenceForScore>=10)
			{
				distenceAdd = Mathf.FloorToInt(distenceForScore);
				AddScore((int)(distenceToScore * distenceAdd),1, string.Empty);
				distenceForScore-=distenceAdd;
			}
			

			_gameDist += dist;
			// Time-scale steps and difficulty distance advance only while dis2ScaleAble. At most
			// one entry applies per call, and stepping past dis2ScaleConfigLength ends the checks.
			if(dis2ScaleAble)
			{
				_difficultyDist += dist;
				if(disAndScaleI <= dis2ScaleConfigLength && _gameDist >= disAndScale.distence){
					gameTimeScale = disAndScale.timeScale;
					disAndScaleI++;
					if(disAndScaleI <= dis2ScaleConfigLength){
						disAndScale = dis2ScaleConfig[disAndScaleI];
					}


				}
			}
			}
		}


	/// <summary>
	/// Every point is multiplied by combo and by the current pet multiplier.
	/// </summary>
	public void AddScore(float points, float combo = 1f, string styleDescription = "")
	{

		_gameScore += (points * combo * _petScoreCombo); //加分
	
	}


	public void PlayGameMusic()
	{
		KBGMPlayManager.Instance.StopBGMusic ();
		KBGMPlayManager.Instance.PlayBGMusic ("BGM01");
	}

	#region TimeScale
	/// <summary>
	/// UpdateTimeScale plays the fade out while Playing. Type 0 holds the target, 1 and 4 ease from
	/// 1 toward it, and 2 waits out the duration, then eases from the target back to 1.
	/// </summary>
	public void SetTimeScale(float timeScale, float duration, int type)
	{
		_timeScaleTarget = timeScale;
		_timeScaleFadeTimer = duration;
		_timeScaleFadeDuration = duration;
		_timeScaleFadeType = type;
	}
	#endregion

	#region GameControl
	public void StartGame()
	{
		StartGame(Vector3.zero);
	}
	/// <summary>
	/// Needs a loaded level in KLevelManager. "level 101" and "level 102" get their own modes and
	/// any other name gets the relay mode. The mode starts before the state turns Playing.
	/// </summary>
	public void StartGame(Vector3 startPosition)
	{
		KIMove.offset = 3.9f;
		switch(KLevelManager.Instance.loadLevel.levelName)
		{
		case "level 101":
			KIGameMode.Instance = new KGameModeQinZi();
			break;
		case "level 102":
			KIGameMode.Instance = new KGameModeCar();

			break;
		default:
			KIGameMode.Instance = new KGameModeRelay();
			break;
		}
		KIGameMode.Instance.setEnable(true);
		KIGameMode.Instance.startMode();
		gamePlaying = true;
		_startPosition = startPosition;
	}
	/// <summary>
	/// Pausing stops music. Resuming restores the mini-game track, else the current track, else
	/// BGM01.
	/// </summary>
	public void PauseGame()
	{
		gamePaused = !gamePaused;

		if(gamePaused)
		{
			KSoundManager.StopMusic();
			KSoundManager.StopInterlude();
		}
		else if(KMiniGameManager.Instance != null && KMiniGameManager.Instance.isInMiniGame)
		{
			KBGMPlayManager.Instance.PlayBGMusic("miniGame");
		}
		else if(KBGMPlayManager.Instance != null && !KUtils.IsNullOrEmpty(KBGMPlayManager.Instance.currentMusicName))
		{
			KBGMPlayManager.Instance.PlayBGMusic(KBGMPlayManager.Instance.currentMusicName);
		}
		else
		{
			KBGMPlayManager.Instance.PlayBGMusic("BGM01");
		}
	}
	public void FinishGame()
	{
		gameFinished = true;
	}
	public void FinishGame(bool success)
	{
		gameFinished = true;
	}
	/// <summary>
	/// Sets Playing from any state, not only from Paused.
	/// </summary>
	public void ContinueGame()
	{	
		gamePlaying = true;
	}
	public void StopGame()
	{
		gameStoped = true;
	}
	/// <summary>
	/// Sets the Finished state, as FinishGame does.
	/// </summary>
	public void RetryGame()
	{
		gameFinished = true;
	}
	#endregion

	private void EnableWorld()
	{
	}
	
	private void DisableWorld()
	{
	}

	private void SpawnBoss()
	{
	}
	
	

	
	/// <summary>
	/// Does nothing when no player prefab is assigned.
	/// </summary>
	private void SpawnPlayer(Vector3 position)
	{
		if (player)
		{
			KPlayer.Instance = Instantiate(player, position, Quaternion.identity) as KPlayer;
		}
	}
	
	//distence score add UI
	private void UpdateDistScore()
	{

	}
	
	//hit effect
	private void UpdateTimeScale()
	{
		// Runs once per Update while Playing and lowers the timer by a fixed 0.04 per frame,
		// whatever the frame time. For type 1, duration 0.2 and target 0.5, the first frame gives
		// Lerp(1, 0.5, 0.2) = 0.9; once the timer is spent, the scale snaps to 1. A duration of 0
		// means no fade. Writes go straight to Time.timeScale, bypassing _gameTimeScale.
		if(_timeScaleFadeDuration > 0.0f)
		{

			if(_timeScaleFadeTimer > 0.0f)
			{
				_timeScaleFadeTimer -= 0.04f;
				if(_timeScaleFadeTimer <= 0.0f)
					_timeScaleFadeTimer = 0.0f;
							
				if(_timeScaleFadeType == 0)
				{
					timeScale = _timeScaleTarget;
				}
				else if(_timeScaleFadeType == 1)
				{
					timeScale = Mathf.Lerp(1, _timeScaleTarget, 1.0f - _timeScaleFadeTimer / _timeScaleFadeDuration);
				}
				else if(_timeScaleFadeType == 4)
				{
					timeScale = Mathf.Lerp(1, _timeScaleTarget, 1.0f - _timeScaleFadeTimer / _timeScaleFadeDuration);
				}
			}
			else
			{
				// Type 2 keeps counting below zero and climbs from the target back to 1 over a
				// second duration.
				if(_timeScaleFadeType == 2)
				{
					_timeScaleFadeTimer -= 0.04f;
					if(_timeScaleFadeTimer <= -_timeScaleFadeDuration)
					{
						timeScale = 1.0f;
						_timeScaleFadeDuration = 0.0f;
					}
					else
					{
						timeScale = Mathf.Lerp(_timeScaleTarget, 1.0f, -_timeScaleFadeTimer / _timeScaleFadeDuration);
					}
				}
				else
				{
					timeScale = 1;
					_timeScaleFadeDuration = 0.0f;
				}
			}

		}
	}
	
	/// <summary>
	/// Sets the singleton in Awake so it is ready before other scripts' Start methods run.
	/// </summary>
	void Awake()
	{
		Instance = this;

		new KGameSource ();
	}

	int dis2ScaleConfigLength;
	/// <summary>
	/// Runs after OnEnable, so the online config and carried-over values replace what OnEnable
	/// reset.
	/// </summary>
	void Start()
	{

			layerMaskTerr = 1 << LayerMask.NameToLayer("Terr");
			layerMaskTerrHidden = 1 << LayerMask.NameToLayer ("TerrHidden");
			layerMaskTerrExtra = 1 << LayerMask.NameToLayer ("TerrExtra");
			layerMaskClick = 1 << LayerMask.NameToLayer ("click");

		SetGameDifficulty ();

		EnableWorld();
		
		//如果是赛道切换而而且已经有记录值那么使用已经记录的积分距离金额
		if(KGameTempData.Instance != null && KGameTempData.Instance.directlySwitchLevel)
		{
			// On a direct track switch, coin, distance and score carry over, and the difficulty
			// distance starts at the carried distance.
			_gameCoin = KGameTempData.Instance.coin;
			_gameDist = KGameTempData.Instance.distance;
			_difficultyDist = _gameDist;
			_gameScore = KGameTempData.Instance.score;
		}
		
		if(KGameTempData.Instance != null)
		{
			// "level 1" is used when there is no level manager.
			string currentLevelName = "level 1";
			if(KLevelManager.Instance != null)
			{
				currentLevelName = KLevelManager.Instance.loadLevelName;
			}
			_difficultyArray = KGameTempData.Instance.difficultyChangesArrayForLevel(currentLevelName);
		}

		// Starts at stage 0 and loads its threshold.
		_currentDifficultyIndex  = 0;
		getNextDifficultyValue();
	}
	string gameDifficulty;
	bool usedGameDifficultyOnLine= false;
	/// <summary>
	/// Reads "game_difficulty" as comma-separated distance and scale pairs; "100,1.2,300,1.5" gives
	/// two entries with last index 1. An odd item count keeps the serialized config. Distances must
	/// be integer strings or Convert.ToInt32 throws, and scales parse with the invariant culture.
	/// </summary>
	void SetGameDifficulty()
	{
		if (KConfig.Instance == null)return;
		gameDifficulty = KConfig.Instance.GetOnlineConfig ("game_difficulty");

		if( gameDifficulty != null && gameDifficulty!= string.Empty)
		{
			string[] configString = gameDifficulty.Split(new char[]{','});
			//检查配置表
			if(configString.Length % 2 != 0)
				return;
			DisAndScale[] dsc = new DisAndScale[configString.Length/2];
			DisAndScale d;
			int j = 0;
			for(int i = 0;i < configString.Length;i+=2)
			{
				d = new DisAndScale();
				d.distence = System.Convert.ToInt32 (configString[i]);
				d.timeScale = System.Convert.ToSingle (configString[i+1], System.Globalization.CultureInfo.InvariantCulture);
				dsc[j] = d;
				j++;
			}
			dis2ScaleConfig = dsc;
			dis2ScaleConfigLength = dis2ScaleConfig.Length-1;
			disAndScaleI = 0;
			disAndScale = dis2ScaleConfig[disAndScaleI];
			usedGameDifficultyOnLine = true;

		}
	}
	/// <summary>
	/// Resets the session on every enable.
	/// </summary>
	void OnEnable()
	{

		_gameTimeScale = 1;

		disAndScaleI = 0;
		dis2ScaleConfigLength = dis2ScaleConfig.Length-1;
		disAndScale = dis2ScaleConfig[disAndScaleI];
		
		_gameCoin = 0;
		_gameDist = 0;
		_gameScore = 0;
		_gameTimeScale = 1;
		_timeScaleTarget = 1;
		_timeScaleFadeTimer = -1;

		_gameState = State.None;

		timeScale = 1;
		
		_petScoreCombo = (1.0f);
		_petScoreComboOn = (false);
		//reset reward value
		_upgradeRewardForiOS = 0;
		_scoreAdditionForPlayerLevel = 0;
		_scoreAdditionForUserLevel = 0;
		_difficultyDist = 0.0f;
		_currentStartDifficultyDist = 0.0f;

		//是否使用对应的多重跳动机制

		if(KPurchasingItemManager.Instance != null)
		{
			//在初始化完成后设置玩家对应的多种跳跃能力
			KCharacterPropertyItem playerItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(KUser.selectPlayer) as KCharacterPropertyItem;
			// Grants double jump to the selected character once its item level reaches
			// multipleJumpLevel.
			if(playerItem != null){
				
				//设置可以多重跳动
				if(playerItem.currentItemLevel >= playerItem.multipleJumpLevel)
				{
					playerItem.UnlockMultiJump(2);
				}
			}


		}
	}
	/// <summary>
	/// Restores normal speed so a disabled manager does not leave time paused or slowed.
	/// </summary>
	void OnDisable()
	{
		timeScale = 1;

		DisableWorld();
	}

	//FixedUpdate called at some framerete uesd by physic engine etc.
	void FixedUpdate()
	{
		// The game mode gets physics steps only while Playing; the pet countdown and difficulty
		// checks run in every state.
		if(_gameState == State.Playing)
		{	
			KIGameMode.Instance.FixedUpdate();
		}

		
		if(_petScoreComboOn)
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step.
			_petScoreDuration -= Time.deltaTime;
		}
		
		if(_petScoreDuration <= 0)
		{
			_petScoreCombo = 1;
		}

		// On crossing a threshold, stages 0 and 3 start a bonus track unless hideRewardLevel is
		// set. The stage's hit loss goes to the player item and the index advances; past the last
		// stage it becomes -1, stopping checks. With no stages, the threshold stays 0, so the
		// first step fires stage 0 and sets -1.
		if(_difficultyDist >= _nextDifficultyDistance && _currentDifficultyIndex>=0)
		{
			int tempIndex = -1;
			if(_currentDifficultyIndex == -1)
			{
				tempIndex = _difficultyArray.Count;
			}else{
				tempIndex = _currentDifficultyIndex;
			}

			//用来切换赛道的菜单
			if(tempIndex == 0 || tempIndex ==3 || tempIndex == _difficultyArray.Count)
			{
				//测试模式下屏蔽这个对应的赛道
				if(!hideRewardLevel)
					KTerrain.Instance.BeginBounsGame(tempIndex);		
			}

			KCharacterPropertyItem playerItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(KPlayer.Instance.playerName) as KCharacterPropertyItem;
			if(playerItem != null){

				playerItem.SetHitLoss(_nextDifficultyHitLoss);
			}

			_currentDifficultyIndex++;

			if(_currentDifficultyIndex >=_difficultyArray.Count)
			{
				_currentDifficultyIndex = -1;
			}else{
				_currentStartDifficultyDist = _nextDifficultyDistance;
				getNextDifficultyValue();
			}
			
			if(DifficultyLevelChangedEvent != null)
			{
				DifficultyLevelChangedEvent(_currentDifficultyIndex);
			}
		}
	}

	void OnDrawGizmos()
	{
	}

	static Dictionary<string,int> fc;
	// Update is called once per frame
	void Update ()
	{
		// None and Init each last one frame; Title waits startDelay seconds from entering it
		// before StartGame.
		switch(_gameState)
		{
		case State.None:
		{
			gameState = State.Init;
			break;
		}
		case State.Init:
		{
				gameState = State.Title;
				PlayGameMusic();
			break;
		}
		case State.Title:
		{
			if(Time.time - _stateTime > startDelay)
			{
				StartGame();
			}
			break;
		}
		case State.Playing:
		{
			UpdateDistScore();
			UpdateTimeScale();
			break;
		}
		case State.Paused:
		{
			break;
		}
		case State.Stoped:
		{
			break;
		}
		case State.Finished:
		{
			break;
		}
		}
	}

	/// <summary>
	/// Going to the background pauses a running game unless the mode reports game over.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(_gameState == State.Playing && !KIGameMode.Instance.isGameOver)
		{
			gamePaused = true;
		}
	}

	void OnApplicationFocus(bool focus)
	{
		if ((_gameState == State.Playing)&& !KIGameMode.Instance.isGameOver)
		{
			// Both handlers require Playing, so regaining focus never resumes a paused game; this
			// line only pauses.
			gamePaused = !focus;
		}
	}
	

	/// <summary>
	/// Leaves the values unchanged past the last stage. Entries must be boxed ints, since the
	/// unboxing cast throws on any other type.
	/// </summary>
	void getNextDifficultyValue()
	{
		//该难度key包含 distance hitloss 
		if(_currentDifficultyIndex >= _difficultyArray.Count)
			return;
		Hashtable currentLevel = _difficultyArray[_currentDifficultyIndex] as Hashtable;
		if(currentLevel != null)
		{
			//难度切换切换界面的key是distance
			_nextDifficultyDistance = (int)currentLevel["distance"];
			_nextDifficultyHitLoss = (int)currentLevel["hitLoss"];
		}
	}

	/// <summary>
	/// Returns to stage 0 with its threshold and the character's initial hit loss, then raises the
	/// event with 0.
	/// </summary>
	public void resetDifficultyDist()
	{
		_difficultyDist = 0.0f;
		_currentStartDifficultyDist = 0.0f;
		_currentDifficultyIndex = 0;
		getNextDifficultyValue();

		//set playerCharacter HL
		KCharacterPropertyItem playerItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(KPlayer.Instance.playerName) as KCharacterPropertyItem;
		if(playerItem != null){
			
			playerItem.SetHitLoss(playerItem.init_hpHitLossRatio);
		}
		
		if(DifficultyLevelChangedEvent != null)
		{
			DifficultyLevelChangedEvent(_currentDifficultyIndex);
		}
	}

	/// <summary>
	/// Steps back minusLevelInt stages, counting from the last stage once all are passed (-1).
	/// Otherwise the index drops one more, and that stage's threshold becomes both distance and
	/// stage start. From index 4 minus 2 it goes to 2, then 1; the next FixedUpdate sees the
	/// distance at stage 1's threshold and moves the index to 2.
	/// </summary>
	public void decreaseDifficultyLevel(int minusLevelInt)
	{

		if(_currentDifficultyIndex >= 0){
			_currentDifficultyIndex = Mathf.Max(0, _currentDifficultyIndex - minusLevelInt);
		}else{
			_currentDifficultyIndex = Mathf.Max(0, _difficultyArray.Count - minusLevelInt - 1);
		}

		if(_currentDifficultyIndex == 0)
		{
			resetDifficultyDist();
		}
		else
		{
			_currentDifficultyIndex -- ;
			getNextDifficultyValue();
			
			_difficultyDist = _nextDifficultyDistance;
			_currentStartDifficultyDist = _difficultyDist;
			
			//set playerCharacter HL
			KCharacterPropertyItem playerItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(KPlayer.Instance.playerName) as KCharacterPropertyItem;
			if(playerItem != null){
				
				playerItem.SetHitLoss(_nextDifficultyHitLoss);
			}
		}
		if(DifficultyLevelChangedEvent != null)
		{
			DifficultyLevelChangedEvent(_currentDifficultyIndex);
		}
	}
}
