/*
 * Shows the standard revive offer. Open reads the price, the score still needed to pass the player
 * chosen by KBeyondWidget, a percentile message and the count of the product with ID 555.
 * OpenCompleted wires the buttons, may start a once-per-session free forced guide, and switches
 * the button between video and paid looks with ChangeUI. A revive comes from the guide, a watched
 * video reported through KPlatform.ShowVideoEvent, a stocked item or a purchase, and each path
 * closes the widget and calls ReviveByUI(true, false). The video handler is attached in OnEnable
 * and removed in OnDisable, so only an enabled widget reacts.
 */
using UnityEngine;

public class KReviveWidget : KNGUIWidget {

    private GameObject _cancelButton;
    private GameObject _reviveButton;
    private UILabel _priceLabel;
    private UILabel _title1;
    private UILabel _title2;
    private UISprite _playerIcon;
    private UISprite _iconBg;
    private UISprite _gem;
    private UISprite _gemInButton;
    
    private UILabel _beyondLabel;
    private UILabel _freeVideoLabel;
	private KShopProduct _revive;
	private KShopProduct _superRevive;
    private string _title1Info;
    private float _disparityScore;
    private string _iconName;
    private UILabel _reviveLabel;
    private UILabel _cancelLabel;
    private GameObject _rerurnButton;
    private UILabel _returnLabel;
    private int _gameScore;
    private int _highScore;
    private string _rateString;
    private System.Collections.Generic.List<KLeaderboard.UserData> _scores;
    private int _reviveNum;
    private UISprite _reviveBg;
    private UILabel _reviveNumLabel;
    private KShopProduct _freeRevive;

    private UILabel _superReviveLabel;

    /// <summary>
    /// Static, so the free guide runs once per process for all instances.
    /// </summary>
    public static bool reviveGuide;
    private UILabel _reviveCoinLabelAid;

    /// <summary>
    /// Static flag set from hasVDs on each open and cleared after any revive.
    /// </summary>
    public static bool showVideo;
    private bool _isFree;


	// Use this for initialization
	public override void Open () {
        base.Open();
		_revive = KShop.Instance.GetProduct("revive");
		_superRevive = KShop.Instance.GetProduct("reviveSuper");
        _priceLabel.text = "x" + _revive.currentPrice.ToString();
        // KBeyondWidget's static score and icon are read as they stand; a gap of 0 or less hides
        // the title, icon and icon background.
        _disparityScore = KBeyondWidget.BeyondScore;
        _iconName = KBeyondWidget.iconName;
        _title1Info = string.Format("还差{0}分就能超越", _disparityScore);
        _title1.text = _title1Info;

        KNGUIUtils.SetIcon(ref _playerIcon, _iconName, true);
        if (_disparityScore <= 0) {
            _title1.gameObject.SetActive(false);
            _playerIcon.gameObject.SetActive(false);
            _iconBg.gameObject.SetActive(false);
        }

        _gameScore = KGameManager.Instance.gameScore;
        _highScore = KUser.highScore;
        
        // Same percentile rule as the Android screen: truncated (log36(score / 60000 + 1) + 0.4) ×
        // 100, e.g. 40 for score 0 and about 59 for 60000, capped at 90.
        int _rateNum = (int)(((Mathf.Log(_gameScore / 60000f + 1, 36)) + 0.4) * 100);
        
        if (_rateNum > 90) {
            _rateNum = 90;
        }
        int _resetScore = _highScore - _gameScore;
        
        _rateString = KNGUIUtils.RGB2RichText(_rateNum.ToString() + "%", 250, 31, 8);
        if (_resetScore > 0) {
            _beyondLabel.text = "你已经超越了全国" + _rateString + "的玩家，距离你的最高纪录还差" + _resetScore + "分";
        }else {
            _beyondLabel.text = "你已经超越了全国" + _rateString + "的玩家，加油吧，少年!";
        }
        showVideo = KNGUIConfigs.hasVDs;
        // _isFree starts false on every open, and only the guide branch in OpenCompleted sets it.
        _isFree = false;

        

        _freeRevive = KShop.Instance.GetProductByID(555);
        _reviveNum = _freeRevive.currentCount;
        
        
        if (_reviveNum > 0) {
            _reviveBg.gameObject.SetActive(true);
            _reviveNumLabel.text = _reviveNum.ToString();
        }else {
            _reviveBg.gameObject.SetActive(false);
        }
	}

    public override void OpenCompleted() {
        base.OpenCompleted();
        UIEventListener.Get(_cancelButton).onClick += new UIEventListener.VoidDelegate(ClickCancel);
        UIEventListener.Get(_reviveButton).onClick += new UIEventListener.VoidDelegate(ClickRevive);
        if (!KUser.gameGuided && !reviveGuide) {
            // The guide marks this revive as free and passes ReviveSucc as its callback.
            KNGUIUtils.AddForceGuide(_reviveLabel.gameObject, _reviveButton, 70, 30, ReviveSucc);
            _isFree = true;
            KNGUIController.Instance.OpenGameGuide("点击复活就能原地满血复活，还能进入“BONUSTIME”奖励关，本次复活免费哦", true, false);
            reviveGuide = true;
        }
        // ChangeUI runs after the guide check because it reads _isFree.
        ChangeUI(KNGUIConfigs.hasVDs);
        
    }

    public override void Close() {
        base.Close();
    }

    void ClickCancel(GameObject button) {
        Close();
        KNGUIController.Instance.CreateWidget("KGameEndWidget");
    }

    void ClickRevive(GameObject button) {
        // Order matters: the free guide case first, where this handler starts nothing, then a
        // video when hasVDs is set, then a stocked item, and only then a purchase.
        if (!KUser.gameGuided && _isFree) {
            
        }else if (KNGUIConfigs.hasVDs) {
            // The video result arrives later through ShowVideoEvent and CheckVideoOK, not here.
            KPlatform.Instance.VideoAD(3);
            KPlatform.Instance.ClickEvent("reviveVideo");
        } else if (_reviveNum > 0) {
            _freeRevive.UseItem();
            ReviveSucc(_reviveButton);
        } else {
            KUINetwork.Callback += ReviveCallback;
            KUINetwork.Buy(KPacketBuy.BuyType.Revive, _revive);
        }
    }

    private void ChangeUI(bool flag) {
        // The free guided case keeps the paid look even when videos exist; the video look hides
        // the gem and price and shows the free video text.
        if (!KUser.gameGuided && _isFree) {
            _freeVideoLabel.text = string.Empty;
            KNGUIUtils.SetSprite(ref _gemInButton, "68", false, KNGUIUtils.Instance.globalAtlas);
            _gem.gameObject.SetActive(true);
            _priceLabel.gameObject.SetActive(true);
        }else if (flag) {
            _freeVideoLabel.text = "观看视频，免费复活";
            KNGUIUtils.SetSprite(ref _gemInButton, "249", false, KNGUIUtils.Instance.globalAtlas);
            _gem.gameObject.SetActive(false);
            _priceLabel.gameObject.SetActive(false);
        } else {
            _freeVideoLabel.text = string.Empty;
            KNGUIUtils.SetSprite(ref _gemInButton, "68", false, KNGUIUtils.Instance.globalAtlas);
            _gem.gameObject.SetActive(true);
            _priceLabel.gameObject.SetActive(true);
        }
    }

    void ReviveCallback(bool result) {
        KUINetwork.Callback -= ReviveCallback;
        if (result) {
            ReviveSucc(_reviveButton);
        }
    }

    void ReviveSucc(GameObject button) {
        Close();
        showVideo = false;
        // Video availability is rechecked only when the online config is the exact string "true".
        if (KConfig.Instance.GetOnlineConfig("reviveShowVideoIOS").ToString().Equals("true")) {
            KPlatform.Instance.CheckVideoAvailable();
        }
        KIGameMode.Instance.ReviveByUI(true, false);
    }

    void CheckVideoOK(bool flag) {
        if (flag) {
            Close();
            // In this widget only the video path increments reliveCount; a false flag changes
            // nothing.
            KUser.reliveCount++;
            if (KConfig.Instance.GetOnlineConfig("reviveShowVideoIOS").ToString().Equals("true")) {
                showVideo = false;
                KPlatform.Instance.CheckVideoAvailable();
            }
            KIGameMode.Instance.ReviveByUI(true, false);
        }
    }

    public override void OnEnable() {
        base.OnEnable();
        _cancelButton = GetGOById("cancelButton");
        _reviveButton = GetGOById("reviveButton");
        _reviveLabel = GetGOById("reviveTitle").GetComponent<UILabel>();
        _cancelLabel = GetGOById("cancelTitle").GetComponent<UILabel>();
        _priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();
        _title1 = GetGOById("title1").GetComponent<UILabel>();
        _title2 = GetGOById("title2").GetComponent<UILabel>();
        _returnLabel = GetGOById("returnLabel").GetComponent<UILabel>();
        _playerIcon = transform.Find("playerIcon").GetComponent<UISprite>();
        _iconBg = transform.Find("IconBg").GetComponent<UISprite>();
        _gem = transform.Find("bg/gem").GetComponent<UISprite>();
        _gemInButton = transform.Find("bg/gemInButton").GetComponent<UISprite>();
        _beyondLabel = GetGOById("beyondLabel").GetComponent<UILabel>();
        _reviveBg = GetGOById("reviveNumBg").GetComponent<UISprite>();
        _reviveNumLabel = GetGOById("reviveNumLabel").GetComponent<UILabel>();
        _freeVideoLabel = GetGOById("freeVideoLabel").GetComponent<UILabel>();
        // Pairing this with the removal in OnDisable means a disabled widget never reacts to a
        // video result.
        KPlatform.ShowVideoEvent += CheckVideoOK;
    }

    public override void OnDisable() {
        base.OnDisable();
        KPlatform.ShowVideoEvent -= CheckVideoOK;
    }
}
