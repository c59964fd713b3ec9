/*
 * Drives the top-left in-game display: a health bar and label refreshed every frame from the
 * current player, floating plus or minus labels for health change events, and fly-to-slot
 * animations for bonus-time letters, boxes and red-packet pickups. OnEnable caches child objects
 * and subscribes to game-mode and collectable events, and OnDisable removes those handlers. Open
 * then sets the static Instance, initialises the health display and, on levels whose name has at
 * least nine characters, the box counter. Most pickups create a temporary sprite or label, tween
 * it with HOTween, and on completion remove the oldest entry of a per-kind list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class KGameTLWidget : KNGUIWidget 
{
	/// <summary>
	/// Set in Open, so it refers to whichever widget opened last.
	/// </summary>
	public static KGameTLWidget Instance;
	
	UISprite _lifeSprite;
	Transform _bonusTimeBg;
	GameObject _propFx;
	GameObject _hpLowFx;
	GameObject _hand;
	GameObject _footballBg;
	Transform _football;
	UILabel _bonusTimeLabel;
	UILabel _footballLabel;
	int _footballNum = 0;
	KShopPlayer _player;
	int _initLifeSpriteWidth;
	int _initLife0SpriteWidth;
	int _initLife1SpriteWidth;
	UISprite _footballSprite;
	UILabel _addLifeLabel;
	UILabel _minusLifeLabel;
    UISprite[] lifeSprite;
	/// <summary>
	/// Bonus-time letter sprites in flight, oldest first; bonusTimeFly deactivates and drops index
	/// 0.
	/// </summary>
	List<UISprite> _list = new List<UISprite>();
	/// <summary>
	/// Floating heal labels waiting for their tween to finish, oldest first; AddLifeComplete
	/// destroys index 0.
	/// </summary>
	List<UILabel> _addLabelList = new List<UILabel>();
	List<UILabel> _minusLabelList = new List<UILabel>();
	List<UISprite> _boxList = new List<UISprite>();

	UISlider _hpBar;
    UILabel _hpLabel;
    string _hpMaxString;
    float _hpLife;
    float _currLife;
    float _maxLife;
    int _count;
    GameObject _loseBloodFx;
    KPlayer _currPlayer;
	UILabel _intTimeLabel;
    UILabel _floatTimeLabel;
    GameObject _timeLabel;
    GameObject _clock;
	GameObject _clockBg;

	bool _timeOver = false;

    float _gameTime;

    /// <summary>
    /// Seconds left at or below which the countdown warning applies; AddTime compares the clock
    /// against it.
    /// </summary>
    float _flashTime = 10.1f;
    /// <summary>
    /// Current gap between warning beeps; reset to _soundStartTime when the timer starts or rises
    /// back above _flashTime.
    /// </summary>
    float _sourceTime = .6f;
    float _soundStartTime = .6f;

    bool _playAnimation = false;
    float _nowTime = 0f;

    bool _isPasue = false;

	UISprite _boxSprite;
	UILabel _boxCountLabel;
	/// <summary>
	/// Running box total, raised when a box starts flying so the label already includes it when
	/// that box lands.
	/// </summary>
	int _currentBoxCount;

	KShopProduct _red;
	int _currentRedCount;
	List<UISprite> _redSprite = new List<UISprite>();

	public static event Action TimeOver;

	/* ------------------------------------------------------------ */

	public override void Open()
	{
		base.Open();

		Instance = this;
		// Reparents the letters label under the sliding background so it moves with ShowBonusTime
		// and HideBonusTime.
		_bonusTimeLabel.transform.parent = _bonusTimeBg;

		GameObject fx = Resources.Load(KNGUIUtils.FXPath + "getHPFx") as GameObject;
		LifeInit();
		// The box counter appears only when the loaded level's name has at least nine characters;
		// OnEnable and OnDisable apply the same test to the box event.
		if(KLevelManager.Instance.loadLevel.name.Length >= 9)
		{
			BoxInit();
		}

		// Product whose Buy(1) is called in HongBaoComplete each time a red packet lands.
		_red = KShop.Instance.GetProductByID(507);
	}

	void BoxInit()
	{
		_boxSprite.gameObject.SetActive(true);
		_boxCountLabel.text = "x0";
	}
	
	void LifeInit()
	{
		_player = KShop.Instance.GetPlayer(KUser.selectPlayer) as KShopPlayer;
        _currPlayer = KPlayer.Instance;
        
		// Max HP comes from the player's upgrade level and is then scaled by fractional bonuses,
		// e.g. base 100 with hpUpper 0.2 gives 120.
		float _maxLife = KPurchasingItemManager.Instance.MaxHPDescriptionOfPlayerWithLevel(_player.itemName, _player.currLevel);
		float _hpUpper = KPurchasingItemManager.Instance.CheckEffectiveOfProp("hpUpper");
        if(_hpUpper > 0)
		{
			_maxLife = _maxLife * (1.0f + _hpUpper);
		}
		
        if (KFuncSkillDataHandler.Instance != null)
        {
            _maxLife = _maxLife * (1.0f + KFuncSkillDataHandler.Instance.maxHpIncreaseWithPet);
        }
		
		
        // Any fractional part is rounded up, e.g. 45.2 becomes 46, so the label never shows
        // decimals.
        if (_currLife - (int)_currLife > 0)
        {
			_currLife = (int)_currLife + 1;
        }
        
		if (_maxLife - (int)_maxLife > 0)
		{
			_maxLife = (int)_maxLife + 1;
		}
        
        // Starts full; Update recomputes the ratio from the live player every frame.
        _hpBar.value = 1.0f;
        _hpMaxString = KNGUIUtils.RGB2RichText(_maxLife.ToString(), 255, 144, 0);
		
        _hpLabel.text = _currLife.ToString() + "/" + _hpMaxString;
	}

	public void CollectCharacter(KFuncBonusTime.BonusCharacter character)
	{
		// Spawns the letter at double scale, then over one second shrinks it to half and moves it
		// to (150,-150), where ShowBonusTime parks the background; the upper-case letter is passed
		// on to bonusTimeFly.
		UISprite sprite = KNGUIUtils.CreateSpriteFromPlayer(UIAnchor.Side.TopLeft, transform);
		_list.Add(sprite);
		GameObject fx = Resources.Load(KNGUIUtils.FXPath + "bonusTimeCharacterFx") as GameObject;
		TransformUtils.Instantiate(fx,_bonusTimeLabel.transform);
		KNGUIUtils.SetSprite(ref sprite,character.ToString(),true,KNGUIUtils.Instance.bonusTimeAtlas);
		sprite.transform.localScale = new Vector3(2,2,2);
		
		ShowBonusTime();
		HOTween.To(sprite.transform,1,new TweenParms().Prop("localPosition",new Vector3(150,-150,0)).Prop("localScale",new Vector3(.5f,.5f,.5f)).OnComplete(bonusTimeFly,character.ToString().ToUpper()));
	}

	void ShowBonusTime ()
	{
		// Killing first cancels a pending delayed hide, so rapid pickups keep the panel shown.
		HOTween.Kill(_bonusTimeBg);
		HOTween.To(_bonusTimeBg,.2f,new TweenParms().Prop("localPosition",new Vector3(150,-150,0)));
	}
	
	void HideBonusTime ()
	{
		// Waits two seconds, then slides back out to x = -150.
		HOTween.To(_bonusTimeBg,.5f,new TweenParms().Prop("localPosition",new Vector3(-150,-150,0)).Delay(2));
	}

	void bonusTimeFly (TweenEvent data)
	{
		// Capitalises every occurrence of the collected letter, e.g. B turns "bonustime" into
		// "Bonustime"; once every letter is upper case the text equals BONUSTIME and bonus time
		// begins.
		string s = ((object[])data.parms)[0].ToString();
		string text = _bonusTimeLabel.text;
		text = text.Replace(s.ToLower(),s);
		_bonusTimeLabel.text = text;
		// All letter tweens last one second, so the one finishing is the oldest in _list.
		_list[0].gameObject.SetActive(false);
		_list.Remove(_list[0]);
		HideBonusTime();
		if(text.Equals("BONUSTIME"))
		{
			EnterBonusTime();
		}
	}

	public void EnterBonusTime()
	{	
		// Starts a 15-second bonus phase and resets the label to lower case for the next round of
		// letters.
		KIGameMode.Instance.BonusTime(15f);
		_bonusTimeLabel.text = "bonustime";
	}

	public void DestroyHPLowFx()
	{
	}

	void addLifePlayFx(KIGameMode mode)
	{
	}

	void LifeLow(bool flag)
	{
	}

	public void AddHand()
	{
		// Keeps the created pointer so CheckHand can destroy it later.
		_hand = KNGUIUtils.AddHand(_lifeSprite.gameObject,75,-35,90,113,0);
	}

	public void CheckHand()
	{
		if(_hand != null)
		{
			Destroy(_hand);
		}
	}
	void FootballInit()
	{
		// The soccer counter is shown only while KNGUIConfigs.SockersGot is false, and it starts
		// from the mission manager's acquired count.
		if(!KNGUIConfigs.SockersGot)
		{
			_footballBg.SetActive(true);
			_footballLabel.gameObject.SetActive(true);
			_footballNum = KMissionManager.Instance.soccerAcquiredNum;				
		}
	}

	void CollectFootball()
	{
		_footballSprite = KNGUIUtils.CreateSpriteFromPlayer(UIAnchor.Side.TopLeft, transform);
		KNGUIUtils.SetSprite(ref _footballSprite, "137",true, KNGUIUtils.Instance.globalAtlas);	
        _footballSprite.gameObject.transform.localScale = new Vector3(2, 2, 2);
		
		// The ball flies onto the football background; CollectFootballComplete then increments
		// _footballNum and destroys the sprite.
		HOTween.To(_footballSprite.transform, 1,
		           new TweenParms().Prop("localPosition", _footballBg.transform.localPosition).Prop(
                "localScale",new Vector3(.5f, .5f, .5f)).OnComplete(CollectFootballComplete));
	}
	
	void AddLife(float life) {
		_addLifeLabel = KNGUIUtils.CreateGameObjectFromPlayer(UIAnchor.Side.TopLeft, transform, "addLife", KGameTLWidgetCfg.Instance.addFont).GetComponent<UILabel>();	
		_addLabelList.Add(_addLifeLabel);
		// The cast truncates toward zero, e.g. 3.9 shows "+3".
		_addLifeLabel.text = "+" + ((int)life).ToString();
		Vector3 _lifeVector3 = _addLifeLabel.transform.localPosition;
		_lifeVector3.y += 150;
		// Rises 150 units over 1.5 s while a parallel tween fades it out; only the move tween has
		// a completion callback.
		HOTween.To(_addLifeLabel.transform, 1.5f,
		           new TweenParms().Prop("localPosition", _lifeVector3).Ease(EaseType.EaseOutQuart).OnComplete(AddLifeComplete));
		HOTween.To(_addLifeLabel, 1.5f,
		           new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutQuart));
	}
	
	void MinusLife(float life) {
		_minusLifeLabel = KNGUIUtils.CreateGameObjectFromPlayer(UIAnchor.Side.TopLeft, transform, "minusLife", KGameTLWidgetCfg.Instance.minusFont).GetComponent<UILabel>();
		_minusLabelList.Add(_minusLifeLabel);
		// Negative values keep their own minus sign, e.g. -12.7 shows "-12".
		_minusLifeLabel.text = "" + ((int)life).ToString();
		Vector3 _lifeVector3 = _minusLifeLabel.transform.localPosition;
		_lifeVector3.y += 150;
		HOTween.To(_minusLifeLabel.transform, 1.5f,
		           new TweenParms().Prop("localPosition", _lifeVector3).Ease(EaseType.EaseOutQuart).OnComplete(MinusLifeComplete));
		HOTween.To(_minusLifeLabel, 1.5f,
		           new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutQuart));
	}
    
	private void HPChangeEvent(float life)
	{
		// A zero change produces no label.
		if (life == 0)
		{
			return;
		}
		if (life > 0)
		{
			AddLife(life);
		} else
		{
			MinusLife(life);
		}
	}
	
	void AddLifeComplete()
	{
		// Every label uses the same 1.5 s duration, so completions arrive in creation order and
		// index 0 is the label that just finished.
		if (_addLabelList.Count > 0) {
			Destroy(_addLabelList[0].gameObject);
			_addLabelList.RemoveAt(0);
		}
	}
	
	void MinusLifeComplete()
	{
		if (_minusLabelList.Count > 0) {
			Destroy(_minusLabelList[0].gameObject);
			_minusLabelList.RemoveAt(0);
		}
	}
	
	void CollectFootballComplete()
	{
		++_footballNum;
		Destroy(_footballSprite.gameObject);
	}
	
	private void ShowTime (string time)
    {
        // Splits on either mark because the current culture may format the decimal point as a
        // comma; "{0:00.00}" of 7.5 gives "07.50", which becomes "07" and "50".
        string[] arrayTime = time.Split('.', ',');
        _intTimeLabel.text = arrayTime[0];
        _floatTimeLabel.text = arrayTime[1];
    }

    public void PauseTime (bool pasue = true)
    {
        _isPasue = pasue;
    }
	
	public void TimeStart()
	{
		// Requires the loaded level to be a KLevelChicken; for any other level the as-cast yields
		// null.
		_gameTime = (KLevelManager.Instance.loadLevel as KLevelChicken).time;
		_clock.SetActive(true);
        _timeLabel.SetActive(true);
		_clockBg.SetActive(true);
		_isPasue = false;
        _sourceTime = _soundStartTime;
		_timeLabel.transform.parent = _clock.transform;

		// Re-arms the one-shot time-over state for the new run.
		_timeOver = false;

        ShowTime(string.Format("{0:00.00}", _gameTime));
	}
	
	public void AddTime(float time)
	{
		if (time < 0)
		{
			return;
		}
		_gameTime += time;
		// Caps the clock at KGameManager's timeLeft.
		if (_gameTime >= KGameManager.Instance.timeLeft)
		{
			_gameTime = KGameManager.Instance.timeLeft;
		}
		
		// Once back above the warning threshold, stops the clock tween, restores its scale and
		// resets the beep pacing.
		if (_gameTime > _flashTime) {
			KillHOTween(_clock.transform, true, false, false);
			
			_playAnimation = false;
			_sourceTime = _soundStartTime;
		}
	}

	/// <summary>
	/// Kills every HOTween tween on target, then optionally restores unit scale, zero position or
	/// zero rotation.
	/// </summary>
	void KillHOTween(Transform target, bool scale = false, bool position = false, bool rotition = false)
    {
        HOTween.Kill(target);
        if (scale)
        {
            target.localScale = new Vector3(1f, 1f, 1f);
        }
        if (position)
        {
            target.localPosition = new Vector3(0f, 0f, 0f);
        }
        if (rotition)
        {
            target.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        }
    }

	void AddBox(int count)
	{
		UISprite sprite = KNGUIUtils.CreateSpriteFromPlayer(UIAnchor.Side.TopLeft, transform);
		sprite.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		KNGUIUtils.SetIcon(ref sprite, "box_blue",true);
		_boxList.Add(sprite);
		
		// Counted at launch; BoxComplete writes the total when a sprite lands.
		_currentBoxCount += count;
		HOTween.To(sprite.transform, 1,
		           new TweenParms().Prop("localPosition", _boxSprite.transform.localPosition).Prop(
				"localScale",new Vector3(.5f, .5f, .5f)).OnComplete(BoxComplete));
	}

	void BoxComplete()
	{
		_boxCountLabel.text = "x" + _currentBoxCount.ToString();
		if(_boxList.Count > 0)
		{
			Destroy(_boxList[0].gameObject);
			// Box tweens share one duration, so the first entry is the one that just landed.
			_boxList.Remove(_boxList[0]);
		}
	}

	void AddHongBao(KItemCollectable item)
	{
		// Only pickups named hongBao react; each one flies to the football slot and shrinks to 0.2
		// scale.
		if(item.itemName.Equals("hongBao"))
		{
			UISprite sprite = KNGUIUtils.CreateSpriteFromPlayer(UIAnchor.Side.TopLeft, transform);
			sprite.transform.localScale = new Vector3(2, 2 ,2);
			_redSprite.Add(sprite);
			KNGUIUtils.SetSprite(ref sprite, "redPackets", true, KNGUIUtils.Instance.iconAtlass[0]);
			print(sprite.spriteName);
			
			HOTween.To(sprite.transform, 1,
			           new TweenParms().Prop("localPosition", _football.transform.localPosition).Prop(
					"localScale",new Vector3(.2f, .2f, .2f)).OnComplete(HongBaoComplete));
		}
	}

	void HongBaoComplete()
	{
		// Buys one unit of the product per landed packet; the count is shown on _footballLabel by
		// Update.
		_red.Buy(1);
		++_currentRedCount;
		if(_redSprite.Count > 0)
		{
			Destroy(_redSprite[0].gameObject);
			_redSprite.Remove(_redSprite[0]);
		}
	}
	
	/* ------------------------------------------------------------ */


	public override void OnEnable ()
	{
		base.OnEnable();
		
		// Open and the pickup handlers use these cached references.
		_bonusTimeLabel = GetGOById("bonusTimeLabel").GetComponent<UILabel>();
		_footballLabel = GetGOById("footballLabel").GetComponent<UILabel>();
		_lifeSprite = transform.Find("LifeSprite").GetComponent<UISprite>();
		_footballBg = transform.Find("footballBg").gameObject;
		_football = transform.Find("football");
		_bonusTimeBg = transform.Find("bonesTimeBg");
		
		_hpLabel = GetGOById("hpLabel").GetComponent<UILabel>();
        _hpBar = transform.Find("hpBarInGame").GetComponent<UISlider>();
        _timeLabel = GetGOById("timeLabel");
        _intTimeLabel = GetGOById("intLabel").GetComponent<UILabel>();
        _floatTimeLabel = GetGOById("floatLabel").GetComponent<UILabel>();
        _clock = transform.Find("clock").gameObject;
		_clockBg = transform.Find("Sprite").gameObject;
		_boxSprite = transform.Find("box").GetComponent<UISprite>();
		_boxCountLabel = GetGOById("boxNum").GetComponent<UILabel>();

        // OnDisable removes these same handlers.
        KIGameMode.HPChangeEvent += HPChangeEvent;
		KItemCollectable.CollectedEvent += AddHongBao;
		if(KLevelManager.Instance.loadLevel.name.Length >= 9)
		{
			KIGameMode.GetABoxEvent += AddBox;
		}
	}

    void Update()
    {        
        if (KIGameMode.Instance != null)
        {
			// Reads the live player each frame and clamps current HP to its max.
			_currPlayer = KPlayer.Instance;
			if (_currPlayer != null)
			{
				_currLife = _currPlayer.hpCur;
				if (_currLife > _currPlayer.hpMax)
					_currLife = _currPlayer.hpMax;
			}
			_maxLife = _currPlayer.hpMax;
			
			// Rounds both values up, e.g. hpCur 45.2 with hpMax 120 shows 46/120 and sets the bar
			// to about 0.383.
			if (_currLife - (int)_currLife > 0)
				_currLife = (int)_currLife + 1;
			if (_maxLife - (int)_maxLife > 0)
				_maxLife = (int)_maxLife + 1;
			
			if (_currLife < 0f)
				_currLife = 0f;
			_hpMaxString = KNGUIUtils.RGB2RichText(_maxLife.ToString(), 255, 144, 0);
			_hpLabel.text = _currLife.ToString() + "/" + _hpMaxString;
	        _hpBar.value = _currLife / _maxLife;  
        }
		
		// Shows the number of red packets collected.
		_footballLabel.text = _currentRedCount.ToString();
    }
    public override void OnDisable()
    {
		base.OnDisable();
		KItemCollectable.CollectedEvent -= AddHongBao;
        KIGameMode.HPChangeEvent -= HPChangeEvent;
		// Uses the same level-name test as OnEnable, so the box handler is removed only where it
		// was added.
		if(KLevelManager.Instance.loadLevel.name.Length >= 9)
		{
			KIGameMode.GetABoxEvent -= AddBox;
		}
	}
}
