/*
 * Runs the results screen shown after a run ends. Open records the run's totals, ends the game
 * mode, opens a bottom bar and hides the result parts. OpenCompleted then lets Update drive the
 * reveal: each frame Update calls ActiveOrder, which shows the parts stage by stage, while
 * ScoreUpdate and CoinUpdate count labels up over time. All stages share _nowTime as a stage clock
 * that each stage resets when it fires, and flags set by one stage gate the next, so the stages
 * run in a fixed order. The end button cuts most waits to zero, and the last step enables the
 * share, return and navigation buttons.
 */
using System;
using System.Linq;
using UnityEngine;

public class KGameEndWidget : KNGUIWidget
{

    public static KGameEndWidget Instance;
    private string texturePath = "Textures/UI/texture/";
    /// <summary>
    /// Leaderboard index below which ActiveOrder opens the ranking widget; with 50, indices 0 to 49
    /// qualify.
    /// </summary>
    public static int tempRanking = 50;
    /// <summary>
    /// Player level before the run, with the fraction as progress into that level;
    /// KGameGuideWidgetB writes it from KUser.userLevel. For 2.6, Open derives level 2 and progress
    /// 0.6.
    /// </summary>
    public static float tempLevel = 1;
    public static int currentDistance;
    /// <summary>
    /// Mirrors the score currently shown while ScoreUpdate counts up.
    /// </summary>
    public int gameScore;

    private UILabel _scoreLabel;
    private UILabel _coinLabel;
    private UILabel _starLabel;
    private UILabel _awardTitle;
    private UILabel _awardContent;
    private UILabel _characterLabel;
    private UILabel _petLabel;
    private UISlider _levelProgressBar;
    private UILabel _expLevelLabel;
    private UILabel _expCoinLabel;
    private UILabel _levelNum;
    private UILabel _levelDisplayName;
    private UILabel _levelPercentLabel;
    private UILabel _passLabel;
    private UILabel _expPlayerLevelTitle;
    private UILabel _expPlayerLevelLabel;

    private UITexture _doubleCoin;

    private UISprite _ladderSprite;
    private UILabel _ladderLabel;

    private GameObject _characterButton;
    private GameObject _petButton;
    private GameObject _endButton;
    private GameObject _endLabel;
    private GameObject _highestLabel;
    private GameObject _awardBg;
    private GameObject _scoreBg;
    private GameObject _labelBg;
    private GameObject _labelBg2;
    private GameObject _awardCoinSprite;
    private GameObject _awardLevelSprite;
    private GameObject _awardScoreSprite;

    private KNGUIWidget _rankingW;

    /// <summary>
    /// Wait between the later reveal stages; clickEnd sets it and the count durations to zero.
    /// </summary>
    private float activeDurationTime = 0.8f;
    /// <summary>
    /// Wait before the first stage; clickEnd leaves it unchanged, so the score background still
    /// appears after this delay.
    /// </summary>
    private float _scoreBgActiveDurationTime = 0.35f;
    private float _updateScoreTime = 1f;
    private float _updateLevelTime = 1f;
    private float _updateCoinTime = 1f;

    /// <summary>
    /// Level shown on the bar, advanced one at a time toward l, the floor of the level after the
    /// run.
    /// </summary>
    private int tempL;
    private float _nowLevel;
    private float _tempHighScore;
    private int l;
    private float _nowProgress;
    private float _progress;
    private float _lastTime;
    private int tempScore;
    /// <summary>
    /// Stage clock for ActiveOrder: each stage measures its wait from here and resets it when it
    /// fires.
    /// </summary>
    private float _nowTime;
    private float _scoreStartTime;

    private bool _scoreUpdateflag;
    private bool _flag1;
    private bool _flag2;
    private bool _flag3;
    private bool _flag4;
    private bool _buttonClickFlag;
    /// <summary>
    /// Set once the last step has run; Update then stops calling ActiveOrder.
    /// </summary>
    private bool _activeFlag;
    private bool _firstFlag;
    private bool _isUpdateLevel;
    private bool _finishLevelProBar; //等级框更新完成
    private bool _scoreUpdate;
    private bool _expUpdate;
    private bool _expFinal;
    private bool _expF;
    private bool _alreadyGameOut;
    private bool _isEnd;
    private bool _isSet;

    private bool _gameOverFx;
    private bool _isShowGameOverFx;
    private bool _levelUpFx;
    private bool _isShowLevelUPFx;
    private bool _isShowDoubleCoin;

    private float _showDoubleCoinTime;
    private float _doubleCoinStartTime;
    private int _tempCoin;
    private bool _coinUpdateFlag;
    private bool _isSetCoinStartTime;

    private float stoneNum;
    private float expCa;
    private float expCo;

    /// <summary>
    /// Leaderboard score before the run, subtracted in getLadderScore.
    /// </summary>
    private int _tempLadderScore;

    private KBottomWidget _bw;

    private GameObject _diffBg;
    private UITexture _diffStar;

    private GameObject _fx1;
    private GameObject _fx2;

    private GameObject _propFx1;
    private GameObject _propFx2;

    private void Start()
    {
        _fx1 = Resources.Load(KNGUIUtils.FXPath + "gameOver_showFX") as GameObject;
        _fx2 = Resources.Load(KNGUIUtils.FXPath + "gameOver_levelUpFX") as GameObject;
        Instance = this;
    }

    public override void Open()
    {
        // These values are captured before the game is ended so that later stages can compare
        // against them: the ladder score for getLadderScore, and the old high score for the
        // new-record check in ActiveOrder.
        _tempLadderScore = KLeaderboard.Instance.myScore;
        currentDistance = KGameManager.Instance.gameDist;
        _tempHighScore = KUser.highScore;
        expCa = KGameManager.Instance.ExtraExpCaculate();
        expCo = KGameManager.Instance.ExtraCoinCaculate();
        // Coin and score totals are computed here, before any label reads gameCoin or gameScore.
        KGameManager.Instance.GameCoinCaculate();
        KGameManager.Instance.GameScoreCaculate();

        (KNGUIController.Instance as KTestLevelUIController).bg.SetActive(true);

        KNGUIConfigs.PlayTime++;

        KIGameMode.Instance.ExitGame();

        // The bottom bar's start and return buttons stay hidden until ActiveOrder's last step
        // shows return; Close also closes this bar.
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget") as KBottomWidget;

        if (_bw != null)
        {
            _bw.startButton.gameObject.SetActive(false);
            _bw.returnButton.gameObject.SetActive(false);
        }
        
        base.Open();

        // Starts the stage clock that ActiveOrder's first stage measures from.
        _nowTime = Time.time;

        // These parts start hidden and ActiveOrder reveals them in order.
        _scoreBg.SetActive(false);
        _highestLabel.SetActive(false);
        _scoreLabel.gameObject.SetActive(false);
        _coinLabel.gameObject.SetActive(false);


        if (KConfig.Instance.version == KConfig.versionEnum.ios || KConfig.Instance.version == KConfig.versionEnum.ios91 || KConfig.Instance.version == KConfig.versionEnum.android_wandoujia)
        {
            KShopProduct product = KShop.Instance.GetProductByID(1004);
            if (product.canBuy)
            {
                int rate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("youmi_plaque_rate"));

                // A rate of zero turns the ad off and also keeps the modulo from dividing by zero;
                // with rate 3, the ad shows when the play count is 3, 6, 9 and so on.
                if (rate != 0)
                {
                    if (KNGUIConfigs.PlayTime != 0 && KNGUIConfigs.PlayTime % rate == 0)
                    {
                        KPlatform.Instance.MainPlaqueAD();
                    }
                }
            }

        }
        
            // Fractional level after the run; for example, 3.4 means level 3 with 40% progress.
            _nowLevel = KGameManager.Instance.CaculateAndSetUserLevel();
            
        // With selectPlayerIsFull, the label starts at half the coins, using integer division (201
        // shows 100), and CoinUpdate later counts it up to the full amount.
        if (KUser.selectPlayerIsFull)
        {
            _coinLabel.text = (KGameManager.Instance.gameCoin / 2).ToString();
        }
        else
        {
            _coinLabel.text = KGameManager.Instance.gameCoin.ToString();
        }

        // Example: tempLevel 2.6 and _nowLevel 3.4 give l 3, tempL 2 and _progress 0.6.
        l = Mathf.FloorToInt(_nowLevel);
        tempL = Mathf.FloorToInt(tempLevel);
        _progress = tempLevel - tempL;

        // Callback removes itself after the first network reply.
        KUINetwork.Callback += Callback;
        UIEventListener.Get(_endButton).onClick += clickEnd;

        KUINetwork.GameOut();

        if (KNGUIUtils.GetAchID() == 1)
        {
            _characterButton.SetActive(false);
            _characterLabel.gameObject.SetActive(false);
        }
        if (KUtils.IsNullOrEmpty(KUser.selectPet))
        {
            _petButton.SetActive(false);
            _petLabel.gameObject.SetActive(false);
        }

        KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "voice/Girl_playAgain");
        KSoundManager.PlayMusic(KNGUIUtils.UISoundPath + "gameEnd", false);

        KMissionManager.Instance.ProcessMileEvent(KGameTempData.Instance.totalDistance);
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        // Update does nothing until this flag is set, so the reveal starts only after the open
        // finishes.
        _alreadyGameOut = true;
    }
    private void Callback(bool result)
    {
        KUINetwork.Callback -= Callback;
        if (result)
        {
        }
    }

    private void ClickCharacter(GameObject button)
    {
        Close();
        KNGUIUtils.Instance.JumpToMain("KCharacterDetailWidget");
    }
    private void ClickPet(GameObject button)
    {
        Close();
        KNGUIUtils.Instance.JumpToMain("KPetDetailWidget");
    }
    public override void ClickReturn(GameObject button)
    {
        Close();
        KNGUIUtils.Instance.JumpToMain("KRouteWidget");

    }
    /// <summary>
    /// Counts the score label linearly from 0 to gameScore over _updateScoreTime: with 1000 points,
    /// 0.25 s in shows 250. Once the duration has passed, it shows the total, plays the end sound
    /// and sets _scoreUpdateflag. That flag stops Update from calling it and opens ActiveOrder's
    /// third stage. With a zero duration after clickEnd, the first call goes straight to the total.
    /// </summary>
    private void ScoreUpdate()
    {
        if (Time.time - _scoreStartTime < _updateScoreTime)
        {
            float timeFlag = Time.time - _scoreStartTime;
            tempScore = (int)((timeFlag / _updateScoreTime) * KGameManager.Instance.gameScore);
        }
        else
        {
            tempScore = KGameManager.Instance.gameScore;
            KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "finalAccount_End") as AudioClip);

            _scoreUpdateflag = true;
        }
        _scoreLabel.text = tempScore.ToString();
        gameScore = tempScore;
    }

    /// <summary>
    /// Counts the coin label from half the coins up to the total, starting at _doubleCoinStartTime:
    /// with 200 coins and the default one-second durations, 0.5 s in shows 150. After the coin
    /// duration it shows gameCoin, plays the end sound and sets _coinUpdateFlag so Update stops
    /// calling it.
    /// </summary>
    private void CoinUpdate()
    {
        if (Time.time - _doubleCoinStartTime < _updateCoinTime)
        {
            float timeFlag = Time.time - _doubleCoinStartTime;
            _tempCoin = (int)((timeFlag / _updateScoreTime) * (KGameManager.Instance.gameCoin / 2) + (KGameManager.Instance.gameCoin / 2));
        }
        else
        {
            _tempCoin = KGameManager.Instance.gameCoin;
            KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "finalAccount_End") as AudioClip);
            _coinUpdateFlag = true;
        }
        _coinLabel.text = _tempCoin.ToString();
    }
    /// <summary>
    /// Animates the level bar from the old level to the new one, one level per _updateLevelTime,
    /// and returns at once if the shown level is already above the target. Example with tempLevel
    /// 2.6 and _nowLevel 3.4: the bar fills from 0.6 to 1, tempL becomes 3 and the level-up effect
    /// shows. Then, with l equal to tempL, it fills from 0 to 0.4 and sets _finishLevelProBar.
    /// </summary>
    private void GetLevelData()
    {
        if (l < tempL)
        {
            return;
        }
        else if (l > tempL)
        {
            if (!_expF)
            {                
                _expUpdate = false;
                _expF = true;
            }

            // Records that a level was crossed, so the final partial fill starts from 0 instead of
            // _progress.
            _isUpdateLevel = true;

            if (Time.time - _lastTime < _updateLevelTime)
            {
                float timeFlag = Time.time - _lastTime;
                // Only the first level being filled starts at the old progress; later ones start
                // empty.
                if (!_firstFlag)
                {
                    _levelProgressBar.value = (timeFlag / _updateLevelTime) * (1f - _progress) + _progress;
                    _levelPercentLabel.text = ((int)(_levelProgressBar.value * 100)) + "%";
                }
                else
                {
                    _levelProgressBar.value = (timeFlag / _updateLevelTime) * 1f;
                    _levelPercentLabel.text = ((int)(_levelProgressBar.value * 100)) + "%";
                }
            }
            else
            {
                _levelProgressBar.value = 1;
                if (!_firstFlag)
                {
                    _firstFlag = true;
                }
                _levelPercentLabel.text = _levelProgressBar.value * 100 + "%";
            }

            // Reaching full advances the shown level and restarts the timer, so the next level
            // fills from the start.
            if (_levelProgressBar.value == 1)
            {
                tempL++;
                KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "finalAccount_End") as AudioClip);                
                               
                _expF = false;
                _lastTime = Time.time;

                if (!_isShowLevelUPFx)
                {
                    showLevelUpFx();
                }
                // Sets life to the larger of the current life and MaxLife.
                KLife.Life = Mathf.Max(KLife.Life, KLife.MaxLife);
            }
            _levelNum.text = tempL.ToString();
        }
        else
        {
            if (!_expFinal)
            {                
                _expUpdate = false;
                _expFinal = true;
            }

            // Fraction into the final level; for example, 3.4 - 3 = 0.4.
            _nowProgress = _nowLevel - tempL;

            if (Time.time - _lastTime < _updateLevelTime)
            {
                float timeFlag = Time.time - _lastTime;
                if (_isUpdateLevel)
                {
                    _levelProgressBar.value = (timeFlag / _updateLevelTime) * _nowProgress;
                }
                else
                {
                    _levelProgressBar.value = (timeFlag / _updateLevelTime) * (_nowProgress - _progress) + _progress;
                }

                _levelPercentLabel.text = ((int)(_levelProgressBar.value * 100)) + "%";
            }
            else
            {
                _levelProgressBar.value = _nowProgress;

                _levelPercentLabel.text = (int)(_nowProgress * 100) + "%";
                _levelNum.text = tempL.ToString();
                _finishLevelProBar = true;
            }
        }
    }

    /// <summary>
    /// Called every frame until _activeFlag is set. Each block fires once, guarded by its own flag,
    /// after its wait on the stage clock and after the earlier stage's flag or condition. The order
    /// is: score background; score label with bonus; result and pass labels; coin and bonus
    /// details; the coin count for a full character; and finally the buttons.
    /// </summary>
    private void ActiveOrder()
    {
        if (!_flag1 && Time.time - _nowTime > _scoreBgActiveDurationTime)
        {
            _scoreBg.SetActive(true);
            _endLabel.gameObject.SetActive(false);
            _nowTime = Time.time;
            _flag1 = true;
        }
        // Showing the score label is what makes Update start ScoreUpdate, and _scoreStartTime is
        // its zero point.
        if (!_flag2 && Time.time - _nowTime > activeDurationTime && _scoreBg.activeSelf)
        {
            _scoreLabel.gameObject.SetActive(true);
            _awardBg.SetActive(true);
            _expPlayerLevelTitle.text = "分数加成";
            float playerLevelAd = KGameManager.Instance.TotalScoreAddition();
            if (playerLevelAd < 0)
            {
                playerLevelAd = 0;
            }
            // The bonus is clamped at zero, turned into a percent and cut at the decimal
            // separator, which is '.' or ',' depending on the current culture: 0.125 becomes
            // "+12%".
            _expPlayerLevelLabel.text = "+" + ((playerLevelAd) * 100).ToString().Split('.', ',')[0] + "%";
            _scoreStartTime = Time.time;
            _nowTime = Time.time;
            _flag2 = true;
        }
        // Waits for ScoreUpdate to finish. A high score now above the snapshot from Open means a
        // new record, shown with the highest label; otherwise the end label is shown.
        if (!_flag3 && Time.time - _nowTime > activeDurationTime && _scoreUpdateflag)
        {
            if (_tempHighScore < KUser.highScore)
            {
                _highestLabel.SetActive(true);
                // The effect is created once, under whichever label is shown, and kept hidden;
                // showGameOverFx reveals it once 0.2 s have passed on the stage clock.
                if (!_gameOverFx)
                {
                    _gameOverFx = true;
                    _propFx1 = TransformUtils.Instantiate(_fx1, _highestLabel.transform) as GameObject;
                    KNGUIUtils.RefreshRQByWidget(_highestLabel.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, _propFx1);
                    _propFx1.gameObject.SetActive(false);
                }
                // _isEnd, set by clickEnd, skips the entrance animations.
                if (!_isEnd)
                {
                    KAnimationEffectConfig.Instance.StartAnimationByName("rightToptoCenterHit", _highestLabel.transform);
                }
                _endLabel.SetActive(false);
            }
            else
            {
                _endLabel.SetActive(true);
                if (!_gameOverFx)
                {
                    _gameOverFx = true;
                    _propFx1 = TransformUtils.Instantiate(_fx1, _endLabel.transform) as GameObject;
                    KNGUIUtils.RefreshRQByWidget(_endLabel.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, _propFx1);
                    _propFx1.gameObject.SetActive(false);
                }
                if (!_isEnd)
                {
                    KAnimationEffectConfig.Instance.StartAnimationByName("rightToptoCenterHit", _endLabel.transform);
                }
            }

            int p = (int)((float)tempScore / (float)1248957 * 100f * 4896f);
            _passLabel.text = "已超过全国" + p + "的玩家";

            _passLabel.gameObject.SetActive(true);
            if (!_isEnd)
            {
                KAnimationEffectConfig.Instance.StartAnimationByName("rightToptoCenterHit", _passLabel.transform);
            }

            _nowTime = Time.time;
            _flag3 = true;
        }
        if (_flag3 && Time.time - _nowTime > 0.2f && !_isShowGameOverFx)
        {
            showGameOverFx();
        }
        // In stage four, without a full character it also sets _finishLevelProBar, so the final
        // step can follow at once.
        if (!_flag4 && Time.time - _nowTime > activeDurationTime && _flag3)
        {
            _labelBg.SetActive(true);
            _awardScoreSprite.SetActive(true);
            float s = KLevelManager.Instance.loadLevel.scoreBonus;
            if (s < 0)
            {
                s = 0;
            }
            _awardContent.text = "+" + ((s) * 100).ToString().Split('.', ',')[0] + "%";

            _diffBg.SetActive(true);
            // Star width is 39 per difficulty point, with a minimum of 39: difficulty 2.5 gives
            // 97, and anything below 1 gives 39.
            float scale = KLevelManager.Instance.loadLevel.degreeOfDifficulty >= 1 ? KLevelManager.Instance.loadLevel.degreeOfDifficulty : 1f;
            _diffStar.width = (int)(scale * 39);

            _coinLabel.gameObject.SetActive(true);
            if (KUser.selectPlayerIsFull)
            {
                _doubleCoin.gameObject.SetActive(true);
                KAnimationEffectConfig.Instance.StartAnimationByName("coinHit", _doubleCoin.transform);
                _showDoubleCoinTime = Time.time;
            }

            KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "finalAccount_End") as AudioClip);

            // The coin bonus shows only when it is at least one whole percent; 0.005 gives 0 and
            // stays hidden.
            if (expCo > 0 && (int)(expCo * 100) > 0)
            {
                _awardCoinSprite.SetActive(true);
                _expCoinLabel.text = "+" + ((expCo) * 100).ToString().Split('.', ',')[0] + "%";
            }
            getLadderScore();
            _nowTime = Time.time;
            _lastTime = Time.time;
            _buttonClickFlag = true;

            if (!KUser.selectPlayerIsFull)
            {
                _finishLevelProBar = true;
            }
            _flag4 = true;
        }
        // For a full character, 0.5 s after the double-coin animation starts, the coin count
        // begins and the final step is unblocked; clickEnd does not shorten this delay.
        if (_flag4 && KUser.selectPlayerIsFull && (Time.time - _showDoubleCoinTime > 0.5f) && !_isSetCoinStartTime)
        {
            _doubleCoinStartTime = Time.time;
            _finishLevelProBar = true;
            _isSetCoinStartTime = true;
            _isShowDoubleCoin = true;
        }
        // Final step, which runs once both stage four and the level/coin gate are done.
        if (_buttonClickFlag && _finishLevelProBar)
        {
            int rank = KLeaderboard.Instance.GetMyIndex();
            // Opens the ranking widget only once, when the player's index is below tempRanking.
            if (rank < tempRanking && _rankingW == null)
            {
                _rankingW = KNGUIController.Instance.CreateWidget("KUpdateRankingWidget");
            }
            _bw.ShowShare(KShareWidget.shareType.score);
            _bw.returnButton.gameObject.SetActive(true);
            // _isSet keeps the handlers from being added twice.
            if (!_isSet)
            {
                setClickEvent();
            }
            _activeFlag = true;
            _buttonClickFlag = false;
        }
    }

    /// <summary>
    /// Shows the ladder points gained this run, computed as the current leaderboard score minus the
    /// one saved in Open (1200 now and 1150 before shows 50), together with the icon for the
    /// current ladder level.
    /// </summary>
    private void getLadderScore()
    {
        int score = (KLeaderboard.Instance.myScore - _tempLadderScore);
        string icon = KLeaderboard.GetLevelIcon(KLeaderboard.Instance.myLevel);
        KNGUIUtils.SetSprite(ref _ladderSprite, icon, true, KNGUIUtils.Instance.globalAtlas);
        _ladderSprite.gameObject.SetActive(true);
        _ladderLabel.text = "获得天梯积分：" + score;
    }


    private void setClickEvent()
    {
        UIEventListener.Get(_characterButton).onClick += ClickCharacter;
        UIEventListener.Get(_petButton).onClick += ClickPet;
        UIEventListener.Get(_bw.returnButton).onClick += this.ClickReturn;
        _isSet = true;
    }

    /// <summary>
    /// Skips the waiting: zeroing the stage wait and the count durations makes each remaining stage
    /// fire on a following frame and the counts jump to their totals. The first stage's 0.35 s
    /// wait, the 0.2 s effect delay and the 0.5 s double-coin delay are fixed and still apply.
    /// </summary>
    private void clickEnd(GameObject button)
    {
        activeDurationTime = 0;
        _updateLevelTime = 0;
        _updateScoreTime = 0;
        _updateCoinTime = 0;
        _isEnd = true;
    }

    private void showGameOverFx()
    {
        _propFx1.gameObject.SetActive(true);
        _isShowGameOverFx = true;
    }

    private void showLevelUpFx()
    {
        _propFx2.gameObject.SetActive(true);
        _isShowLevelUPFx = true;
    }

    /// <summary>
    /// Closes the bottom bar created in Open together with this widget.
    /// </summary>
    public override void Close()
    {
        _bw.Close();
        base.Close();
    }

    /// <summary>
    /// Finds the child objects by id or hierarchy path. Find or GetGOById results are dereferenced
    /// directly, so each id and path must exist in the prefab.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        _scoreLabel = GetGOById("scoreLabel").GetComponent<UILabel>();
        _coinLabel = GetGOById("coinLabel").GetComponent<UILabel>();
        _starLabel = GetGOById("starLabel").GetComponent<UILabel>();
        _awardTitle = GetGOById("awardTitle").GetComponent<UILabel>();
        _awardContent = GetGOById("awardContent").GetComponent<UILabel>();
        _characterLabel = GetGOById("characterLabel").GetComponent<UILabel>();
        _petLabel = GetGOById("petLabel").GetComponent<UILabel>();
        _characterButton = GetGOById("characterButton");
        _petButton = GetGOById("petButton");
        _endLabel = transform.Find("center/scoreBg/endLabel").gameObject;
        _highestLabel = transform.Find("center/scoreBg/highestLabel").gameObject;
        _awardBg = transform.Find("center/scoreBg/awardBg").gameObject;
        _scoreBg = transform.Find("center/scoreBg").gameObject;
        _labelBg = transform.Find("center/labelBg").gameObject;
        _labelBg2 = transform.Find("center/labelBg2").gameObject;
        _levelNum = GetGOById("levelNumLabel").GetComponent<UILabel>();
        _levelDisplayName = GetGOById("expTile").GetComponent<UILabel>();
        _levelPercentLabel = GetGOById("expLabel").GetComponent<UILabel>();
        _levelProgressBar = transform.Find("center/ProgressBar").GetComponent<UISlider>();
        _expLevelLabel = GetGOById("expLevelLabel").GetComponent<UILabel>();
        _expCoinLabel = GetGOById("expCoinLabel").GetComponent<UILabel>();
        _awardLevelSprite = transform.Find("center/labelBg2/awardSprite").gameObject;
        _awardCoinSprite = transform.Find("center/labelBg/awardSprite").gameObject;
        _endButton = transform.Find("endButton").gameObject;
        _passLabel = GetGOById("passLabel").GetComponent<UILabel>();
        _doubleCoin = transform.Find("center/doubleCoin").GetComponent<UITexture>();
        _expPlayerLevelTitle = GetGOById("awardChaTitle").GetComponent<UILabel>();
        _expPlayerLevelLabel = GetGOById("awardChaContent").GetComponent<UILabel>();
        _ladderLabel = GetGOById("ladderLabel").GetComponent<UILabel>();
        _ladderSprite = transform.Find("center/LadderClassSprite").GetComponent<UISprite>();
        _awardScoreSprite = transform.Find("center/scoreExpTex").gameObject;

        _diffBg = transform.Find("center/diffLabelBg").gameObject;
        _diffStar = transform.Find("center/diffLabelBg/star").GetComponent<UITexture>();
    }

    /// <summary>
    /// Does nothing until OpenCompleted has run. The score count runs from when stage two shows the
    /// score label until it finishes, and its start sound plays once. ActiveOrder runs until the
    /// last step is done, and the coin count runs after the double-coin stage until it finishes.
    /// </summary>
    private void Update()
    {
        if (_alreadyGameOut)
        {
            if (_scoreLabel.gameObject.activeSelf && !_scoreUpdateflag)
            {
                if (!_scoreUpdate)
                {
                    KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "finalAccount_Score") as AudioClip);
                    _scoreUpdate = true;
                }
                ScoreUpdate();
            }

            if (!_activeFlag)
            {
                ActiveOrder();
            }
            if (_isShowDoubleCoin && !_coinUpdateFlag)
            {
                CoinUpdate();
            }
        }
    }
}
