/*
 * Runs the end-of-level results screen as a timed sequence. `Open` settles the game and network
 * state, then builds a treasure-box model if any boxes were collected. `OpenCompleted` sets
 * `_alreadyGameOut`, after which `Update` calls `Show` every frame. `Show` steps through stages
 * tracked in `_showFlag`: score count-up, score panel and effect, star rewards, box opening, box
 * effect, box rewards, and finally the return and share controls. `ClickEnd` zeroes the stage
 * delays and sets `_isEnd`, so the remaining stages run on the next frames without their
 * animations.
 */
using UnityEngine;
using Holoville.HOTween;

public class KParentGameEndWidget : KNGUIWidget
{
    /// <summary>
    /// Assigned in `Awake`, so it points at the most recently awakened instance.
    /// </summary>
    public static KParentGameEndWidget Instance;
	/// <summary>
	/// Compared against the level's `completeStarNumber` thresholds in `StarReward`, and is -1
	/// until some other code assigns it.
	/// </summary>
	public static int tempGameData = -1;

    KBottomWidget _bw;
	UILabel _boxNumLabel;
	UILabel _boxOpenNumLabel;
    UILabel _scoreLabel;
    GameObject _endScore;
    GameObject _highScore;
    GameObject _endButton;
    Transform _modelAnchor;
    Transform _fxAnchor;
	Transform _boxBg;
	KGameEndWidgetCfg.Box[] _boxs = null;
	
    GameObject _fx1;
    Animation _boxAnimation;

    GameObject _propFx1;
    GameObject _boxModel;
    GameObject _boxP;
	GameObject _openBoxFx;

    /// <summary>
    /// Three star slots and four box-reward slots, filled in `OnEnable` from children whose names
    /// are numbered from 1.
    /// </summary>
    GameObject[] _starRewards = new GameObject[3];
	GameObject[] _boxRewards = new GameObject[4];

    UISprite[] _starRewardSprite = new UISprite[3];
    Transform[] _starBg = new Transform[3];
    UISprite[] _boxRewardSprite = new UISprite[4];


    UILabel[] _starRewardLabel = new UILabel[3];
    UILabel[] _boxRewardLabel = new UILabel[4];

    Transform[] _stars = new Transform[3];
	/// <summary>
	/// Reward totals per box slot, added up by `GetBoxReward`, where slot = `boxIndex` - 1.
	/// </summary>
	int[] _boxNum = new int[4];
	
    int _completeStars;
    int _currentBoxCount;
	
	bool _alreadyGameOut ;
	float _updateScoreTime;

    /// <summary>
    /// Wait before stars and between the later stages, which `Show`, `GetBox` and `ClickEnd` change
    /// at runtime.
    /// </summary>
    float activeDurationTime = 0.6f;
	float _scoreStartTime = -999;
	float _starAniTime;
	float starUpdateTime;
	float _tempHighScore;
	float _boxAniTime;

    float _nowTime;
	
    int tempScore = 0;

    bool _isEnd = false;
    bool _showDown = false;
    bool _gameOverFx = false;
    bool _scoreUpdateflag = false;
    bool _isShowGameOverFx = false;
    /// <summary>
    /// Stage markers for `Show`, where indices 1 to 8 each mark one finished stage.
    /// </summary>
    bool[] _showFlag = new bool[9];
    #region 基础
    public override void Open()
    {
        // The shared bottom bar starts with both buttons hidden, and stage 8 of `Show` reveals the
        // return button.
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget",false,true) as KBottomWidget;
        if (_bw != null)
        {
            _bw.startButton.gameObject.SetActive(false);
            _bw.returnButton.SetActive(false);
        }
        KGameManager.Instance.GameCoinCaculate();
        KGameManager.Instance.GameScoreCaculate();
        KNGUIConfigs.PlayTime++;
        if (!KNGUIConfigs.hasEndParent)
        {
            KNGUIConfigs.hasEndParent = true;
        }

        KIGameMode.Instance.ExitGame();
        KUINetwork.GameOut();
        base.Open();
        (KNGUIController.Instance as KTestLevelUIController).bg.SetActive(true);

		if(KGameEndWidgetCfg.Instance)
		{
			// The collected box count drives the box configs, the label, and whether a box model
			// exists. Every later box step checks it for zero.
			_currentBoxCount = KGameManager.Instance.ReadOjbectNum(KGameManager.treasureBoxKey);
			_boxs = KGameEndWidgetCfg.Instance.SelectBox(_currentBoxCount);
			_boxNumLabel.text = "x"+_currentBoxCount;
			if(_currentBoxCount>0)
			CreateBox();
		}
			
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        _alreadyGameOut = true;
        // Once this flag is set, `Update` starts driving `Show`.
        UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
        UIEventListener.Get(_endButton).onClick += ClickEnd;
    }

    void showGameOverFx()
    {
        _propFx1.gameObject.SetActive(true);
        _isShowGameOverFx = true;
    }

    void ScoreUpdate()//更新分数////////////////
    {

        // Linear count-up: for example, with `_updateScoreTime` 2, 1 second elapsed and a
        // `gameScore` of 1000, the label shows 500.
        if (Time.time - _scoreStartTime < _updateScoreTime)
        {
            float time =Time.time - _scoreStartTime;            
            tempScore = (int)(time / _updateScoreTime * KGameManager.Instance.gameScore);           
        }
        else
        {
            // `Show` only calls this while stage 1 is unset, so the end sound and the final score
            // are applied once.
            KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "finalAccount_End") as AudioClip);
            tempScore = KGameManager.Instance.gameScore;	  
			_scoreUpdateflag = true;
            _showFlag[1] = true;
        }
        _scoreLabel.text = tempScore.ToString();
    }
	
	void Show()
	{
        if (!_showDown)
        {
            if (!_showFlag[1])
            {
                _nowTime = Time.time;
                ScoreUpdate();
            }

            // Stage 2 shows the final score panel and prepares the game-over effect hidden,
            // ordered to render in front of the panel. The fly-in animation is skipped when
            // `_isEnd` is set.
            if (_showFlag[1] && !_showFlag[2])
            {
                _nowTime = Time.time;
                _showFlag[2] = true;
                _endScore.SetActive(true);
                if (!_gameOverFx)
                {
                    _gameOverFx = true;
                    _propFx1 = TransformUtils.Instantiate(_fx1, _endScore.transform);
                    KNGUIUtils.RefreshRQByWidget(_endScore.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, _propFx1);
                    _propFx1.gameObject.SetActive(false);
                    if (!_isEnd)
                    {
                        KAnimationEffectConfig.Instance.StartAnimationByName("rightToptoCenterHit", _endScore.transform);
                    }
                    _highScore.SetActive(false);
                }
            }

            // Stage 3 reveals the effect 0.2 seconds after the panel, a delay `ClickEnd` does not
            // shorten.
            if (_showFlag[2] && Time.time - _nowTime > 0.2f && !_showFlag[3])
            {
                _showFlag[3] = true;
                _nowTime = Time.time;
                if (!_isShowGameOverFx)
                {
                    showGameOverFx();
                }
            }

            if (_showFlag[3] && !_showFlag[4] && Time.time - _nowTime > activeDurationTime)
            {
                _showFlag[4] = true;
                _nowTime = Time.time;
                StarReward();
            }

            // Stage 5 waits for the star tweens, whose length `GetStarRewards` adds to
            // `_starAniTime`, and then lengthens the next delays unless skipped.
            if (_showFlag[4] && !_showFlag[5] && Time.time - _nowTime > _starAniTime)
            {
                _showFlag[5] = true;
                _nowTime = Time.time;
                if (!_isEnd)
                {
                    activeDurationTime = 1.2f;
                    _boxAniTime = 1f;
                }
                GetBox();
            }

            // `_nowTime` is not reset here, so stage 7's delay is also counted from the start of
            // stage 5.
            if (_showFlag[5] && !_showFlag[6] && Time.time - _nowTime > _boxAniTime)
            {
                _showFlag[6] = true;
                ShowBoxFx();
            }

            if (_showFlag[6] && !_showFlag[7] && Time.time - _nowTime > activeDurationTime)
            {
                _showFlag[7] = true;
                _nowTime = Time.time;
                if (!_isEnd && _currentBoxCount > 0)
                {
                    activeDurationTime = 0.8f;
                }
                ShowBoxReward();
            }

            // Stage 8 ends the sequence: `_showDown` stops `Update` from calling `Show`, and the
            // box model is hidden.
            if (_showFlag[7] && !_showFlag[8] && Time.time - _nowTime > activeDurationTime)
            {
                _showFlag[8] = true;
                _showDown = true;
                _bw.returnButton.SetActive(true);
                _bw.ShowShare(KShareWidget.shareType.parent_chicken);
                HideBox();
            }
        }
	}

    /// <summary>
    /// `boxIndex` is 1-based, so a box with `boxIndex` 2 adds its reward to `_boxNum`[1]. Values
    /// outside 1 to 4 add nothing.
    /// </summary>
    void GetBoxReward(int index)
	{
			for (int j = 0; j < _boxNum.Length; j++)
			{
				if (_boxs[index].boxIndex - 1 == j)
				{
					_boxNum[j] += _boxs[index].reward;
				}		
            }
        
	}

    void HideBox()
    {
        if (_currentBoxCount>0)
        _boxP.SetActive(false);
    }
	void ShowBoxReward()
	{
		if (_currentBoxCount > 0)
		{			
			// Assumes `SelectBox` returned at least `_currentBoxCount` entries.
			for (int i = 0; i < _currentBoxCount; i++)
			{
				GetBoxReward(i);
			}
            for (int k = 0; k < _boxRewardLabel.Length; k++)
            {
                _boxRewards[k].SetActive(true);
                _boxRewardLabel[k].text = "x" + _boxNum[k];
            }


            // Without a skip, all four slots and labels fade from alpha 0 to 1 over one second.
            if (!_isEnd)
			{
			    for (int k = 0; k < _boxRewards.Length; k++)
			    {
				    _boxRewards[k].GetComponent<UIWidget>().alpha = 0;
				    _boxRewardLabel[k].GetComponent<UIWidget>().alpha = 0;
				    HOTween.To(_boxRewards[k].GetComponent<UIWidget>(), 1, new TweenParms().Prop("alpha", 1f).Ease(EaseType.Linear));
				    HOTween.To(_boxRewardLabel[k].GetComponent<UIWidget>(), 1, new TweenParms().Prop("alpha", 1f).Ease(EaseType.Linear));
			    }
			}
		}
		
	}

	void GetStarRewards()
	{
		// The `<=` means index 0 is always included, so at least one star shows. For example,
		// `_completeStars` 2 shows three stars, adds 0.75 to `_starAniTime`, and staggers the
		// delays at 0.1, 0.3 and 0.5 seconds.
		for (int i = 0; i <= _completeStars; i++)
		{
			int num = KLevelManager.Instance.loadLevel.starRewards[i].count;			
			
			_stars[i].gameObject.SetActive(true);
            if (!_isEnd)
            {
                _starAniTime += 0.25f;
                // Each star flies in from scale 2 at (236,236), and `StarDown` plays its sound
                // when it lands.
                HOTween.From(_stars[i].transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(2,2,2)).Prop("localPosition", new Vector3(236,236,0)).Delay(0.1f + 0.2f*i).Ease(EaseType.EaseOutBack).OnComplete(StarDown));
            }
         

			_starRewards[i].SetActive(true);
			string matIconName = KNGUIUtils.GetMatIconById(KUtils.ToInt(KLevelManager.Instance.loadLevel.starRewards[i].id));
			// Grants the reward through the shop with the level's count, and the label shows that
			// same count.
			KShop.Instance.BuyProductByID(KUtils.ToInt(KLevelManager.Instance.loadLevel.starRewards[i].id),num );
			KNGUIUtils.SetIcon(ref _starRewardSprite[i],matIconName,true);
			_starRewardLabel[i].text = "x"+num.ToString();
		}
	}

    void StarDown()
    {
        KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "starDwon") as AudioClip);
    }

	void StarReward()
	{
		// Scans from the highest index down for the first threshold at or above `tempGameData`.
		// With thresholds [30,20,10] and a value of 15, index 2 fails and index 1 matches, so two
		// stars show. If none match, the previous `_completeStars` value (0 initially) stays.
		for (int i = KLevelManager.Instance.loadLevel.completeStarNumber.Length - 1; i >= 0; i--)
		{
			if (tempGameData <= KLevelManager.Instance.loadLevel.completeStarNumber[i])
			{
				_completeStars = i;
				break;
			}
		}
		GetStarRewards();

	}
	
	void ShowBoxFx()
	{
		if (!_isEnd  && _currentBoxCount>0)
		{
			GameObject openBox = Resources.Load(KNGUIUtils.FXPath + "ui_openBox") as GameObject;
			_openBoxFx = TransformUtils.Instantiate(openBox, _fxAnchor);
            // The open-box effect is render-ordered against the first star reward sprite.
            KNGUIUtils.RefreshRQByWidget(_starRewardSprite[0].GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, _openBoxFx);

        }
	}
	
	void CreateBox()
	{
		// Places the box model at the model anchor's origin with scale 150, rendered in front of
		// the box background.
		_boxModel = Resources.Load("Prefabs/System/Box/box_1") as GameObject;
		Vector3 rot = new Vector3(0, 0, 0);
		Vector3 scal = new Vector3(150, 150, 150);
		Vector3 pos = new Vector3(0, 0, 0);
		_boxP = KNGUIUtils.CreateModel(_boxModel, pos, rot, scal, _modelAnchor).gameObject;
		KNGUIUtils.RefreshRQByWidget(_boxBg.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, _boxP);
    }

	void GetBox()
	{		
		// With boxes, their materials are granted here, and the "open" animation plays unless
		// skipped.
		if (_currentBoxCount>0)
		{
			if (KGameEndWidgetCfg.Instance)
			{ 
				KGameEndWidgetCfg.Instance.AddEvolutionMaterial(_boxs);
			}
			_boxAnimation = _boxP.GetComponentInChildren<Animation>();
			if (_boxAnimation && !_isEnd)
			{
				_boxAnimation.Play("open");
			}
		}
		else
		{
			// With no boxes, both delays become 0, so stages 6 to 8 follow on successive frames.
			activeDurationTime = 0;
			_boxAniTime = 0f;
		}
	}

	void ClickShare(GameObject button)
	{
        // Replaces this screen with a fresh instance of the same widget.
        Close();
		
        KNGUIController.Instance.CreateWidget("KParentGameEndWidget", false, true);
	}
	
    public override void ClickReturn(GameObject button)
    {
        Close();
        KNGUIUtils.Instance.JumpToMain("KMainWidget");
    }
	
	void ClickEnd(GameObject button)
	{
		// Repeated clicks after the first have no effect.
		if(_isEnd)
		{
			return;
		}

        // Zeroing these delays lets each pending stage fire on the next frame. `_isEnd` also makes
        // the star, box and fade steps skip their animations.
        activeDurationTime = 0f;
        _updateScoreTime = 0f;
        _starAniTime = 0f;

        _isEnd = true;
	}

    public override void Close()
    {
		// The bottom widget is closed and both click handlers are removed before the base close.
		_bw.Close();
        UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;
        UIEventListener.Get(_endButton).onClick -= ClickEnd;
        base.Close();
    }
	#endregion
	#region MonoBehaviour
    void Awake()
    {
		Instance = this;
	}

    public override void OnEnable()
    {
        base.OnEnable();
		_boxNumLabel = GetGOById("boxNum").GetComponent<UILabel>() as UILabel;
        _scoreLabel = GetGOById("scoreLabel").GetComponent<UILabel>() as UILabel;
        _endScore = transform.Find("center/scoreBg/endScore").gameObject;
        _highScore = transform.Find("center/scoreBg/highScore").gameObject;
        _endButton = transform.Find("endButton").gameObject;
        _modelAnchor = transform.Find("center/modelAnchor");
        _fxAnchor = transform.Find("center/fxAnchor");
		_boxBg = transform.Find("center/box");
		_boxOpenNumLabel = GetGOById("boxNumLabel").GetComponent<UILabel>() as UILabel;

		
        // Paths and ids use 1-based numbering, so slot i maps to "reward"+(i+1).
        for (int i = 0; i < _starRewards.Length; i++)
        {
            _starRewards[i] = transform.Find("center/starTexture/reward" + (i+1)).gameObject;       
            _stars[i] = transform.Find("center/scoreBg/star" + (i + 1));
            _starBg[i] = transform.Find("center/scoreBg/star" + (i + 1) + "Bg");
            _starRewardLabel[i] = GetGOById("starNum"+(i+1)).GetComponent<UILabel>() as UILabel;

            _starRewardSprite[i] = transform.Find("center/starTexture/reward" + (i + 1) + "/rewardSprite").GetComponent<UISprite>() as UISprite;
        }

		for (int i = 0; i < _boxRewards.Length; i++)
		{
			_boxRewards[i] = transform.Find("center/boxTexture/reward" + (i + 1)).gameObject;
			_boxRewardLabel[i] = GetGOById("boxNum"+(i+1)).GetComponent<UILabel>() as UILabel;
            _boxRewardSprite[i]= transform.Find("center/boxTexture/reward" + (i + 1) + "/rewardSprite").GetComponent<UISprite>() as UISprite;

        }

    }

    void Update()
    {
		// Runs only after `OpenCompleted` and until stage 8 sets `_showDown`.
		if(_alreadyGameOut && !_showDown)
			Show();
    }

    void Start()
    {
        // The game-over effect prefab, instantiated in stage 2 of `Show`.
        _fx1 = Resources.Load(KNGUIUtils.FXPath + "gameOver_showFX") as GameObject;
    }
	#endregion
}
