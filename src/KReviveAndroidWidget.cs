/*
 * Shows the revive offer after a run on Android. Open loads the revive products, computes a
 * percentile message from the run score, shows a discount badge when the online config, purchase
 * type and relive count allow it, and displays the count of the product with ID 555. OpenCompleted
 * wires the buttons and runs a once-per-session forced guide on the super revive button. Paid
 * revives go through KUINetwork.Buy with a callback that unsubscribes itself, and every successful
 * revive closes this widget, adds 3000 coins and calls ReviveByUI.
 */
using UnityEngine;

public class KReviveAndroidWidget : KNGUIWidget {

    private GameObject _upgradeButton;
    private GameObject _superReviveButton;
    private GameObject _goonButton;
    private GameObject _returnButton;
	private KShopProduct _revive;
	private KShopProduct _superRevive;

    private UILabel _beyondLabel;
    private GameObject _superLabel;
    /// <summary>
    /// Static, so the forced guide appears at most once while the process runs, across every
    /// instance.
    /// </summary>
    public static bool reviveGuide;

    private GameObject _saleTexture;
    private UILabel _saleLabel;

    private int _gameScore;
    private int _highScore;
    private string _rateString;
    private int _reviveNum;
    private UISprite _reviveBg;
    private UILabel _reviveNumLabel;
    private KShopProduct _freeRevive;

    private KShopProduct _reviveSale_1;
    private KShopProduct _reviveSale_5;
	// Use this for initialization
	public override void Open () {
        base.Open();
        _revive = KShop.Instance.GetProduct("revive");
        _superRevive = KShop.Instance.GetProduct("reviveSuper");
        _reviveSale_1 = KShop.Instance.GetProduct("reviveSale_1");
        _reviveSale_5 = KShop.Instance.GetProduct("reviveSale_5");
        KNGUIUtils.AddExclamationMark(_upgradeButton, 100, 30);
        _gameScore = KGameManager.Instance.gameScore;
        _highScore = KUser.highScore;
        
        // The badge needs the config string exactly "true", a purchase type other than Other and
        // Tele, and reliveCount 0 or 1; count 0 shows the first label, count 1 the second.
        // ClickRevive repeats this test to pick the product.
        if (KConfig.Instance.GetOnlineConfig("reviveSaleAndroid").Equals("true")
            && KPlatform.Instance.GetPurchaseType() != KPlatform.PurchaseType.Other
            && KPlatform.Instance.GetPurchaseType() != KPlatform.PurchaseType.Tele
            && KUser.reliveCount < 2 && KUser.reliveCount >= 0) {
            _saleTexture.SetActive(true);
            if (KUser.reliveCount == 0) {
                _saleLabel.text = "1折";
            } else {
                _saleLabel.text = "5折";
            }
        }
        
        // The percentage is (log base 36 of (score / 60000 + 1) + 0.4) × 100, truncated: score 0
        // gives 40, score 60000 gives about 59, and from about 300000 the result reaches 90, where
        // it is capped.
        int _rateNum = (int)(((Mathf.Log(_gameScore / 60000f + 1, 36)) + 0.4) * 100);
        if (_rateNum > 90) {
            _rateNum = 90;
        }
        // A positive gap means the run ended below the stored high score, so the message names the
        // missing points.
        int _resetScore = _highScore - _gameScore;
        
        _rateString = KNGUIUtils.RGB2RichText(_rateNum.ToString() + "%", 250, 31, 8);
        if (_resetScore > 0) {
            _beyondLabel.text = "你已经超越了全国" + _rateString + "的玩家，距离你的最高纪录还差" + _resetScore + "分";
        }else {
            _beyondLabel.text = "你已经超越了全国" + _rateString + "的玩家，加油吧，少年!";
        }

        _freeRevive = KShop.Instance.GetProductByID(555);
        // The count is read once here, and ClickSuperRevive decides from this cached value.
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
        UIEventListener.Get(_upgradeButton).onClick += new UIEventListener.VoidDelegate(ClickUpgrade);
        UIEventListener.Get(_superReviveButton).onClick += new UIEventListener.VoidDelegate(ClickSuperRevive);
        UIEventListener.Get(_goonButton).onClick += new UIEventListener.VoidDelegate(ClickRevive);
        UIEventListener.Get(_returnButton).onClick += new UIEventListener.VoidDelegate(ClickCancel);
        // The guide's callback is ReviveSuperSucc, so completing it revives without any purchase.
        if (!KUser.gameGuided && !reviveGuide) {
            KNGUIUtils.AddForceGuide(_superLabel, _superReviveButton, 75, 60, ReviveSuperSucc);
            KNGUIController.Instance.OpenGameGuide("点击超级复活就能原地满血复活，还能获得全程磁铁、省心起跑和3000银币，本次复活免费哦", true, false);
            reviveGuide = true;
        }
    }

    /// <summary>
    /// Opens character details on top of this widget without closing it.
    /// </summary>
    private void ClickUpgrade(GameObject button) {
        KCharacterDetailWidget.currPlayer = KShop.Instance.GetPlayer(KUser.selectPlayer);
        KNGUIController.Instance.CreateWidget("KCharacterDetailWidget");
    }

    void ClickCancel(GameObject button) {
        Close();
        KNGUIController.Instance.CreateWidget("KGameEndWidget");
    }

    void ClickRevive(GameObject button) {
        // The callback is added before Buy in every branch; ReviveCallback removes it on the first
        // reply, success or not.
        KUINetwork.Callback += ReviveCallback;
        if (KConfig.Instance.GetOnlineConfig("reviveSaleAndroid").Equals("true")) {
            if (KPlatform.Instance.GetPurchaseType() != KPlatform.PurchaseType.Other
                && KPlatform.Instance.GetPurchaseType() != KPlatform.PurchaseType.Tele) {
                if (KUser.reliveCount < 2 && KUser.reliveCount >= 0) {
                    if (KUser.reliveCount == 0) {
                        KUINetwork.Buy(KPacketBuy.BuyType.Revive, _reviveSale_1);
                    }else {
                        KUINetwork.Buy(KPacketBuy.BuyType.Revive, _reviveSale_5);
                    }
                } else {
                    KUINetwork.Buy(KPacketBuy.BuyType.Revive, _revive);
                }
            }else {
                KUINetwork.Buy(KPacketBuy.BuyType.Revive, _revive);
            }
        } else {
            KUINetwork.Buy(KPacketBuy.BuyType.Revive, _revive);
        }
    }

    void ClickSuperRevive(GameObject button) {
        // With stock left, one item is used and the super revive succeeds at once; otherwise the
        // super product is bought and ReviveCallbackSuper finishes it.
        if (_reviveNum > 0) {
            _freeRevive.UseItem();
            ReviveSuperSucc(_superReviveButton);
        } else {
            KUINetwork.Callback += ReviveCallbackSuper;
            KUINetwork.Buy(KPacketBuy.BuyType.Revive, _superRevive);
        }
    }

    void ReviveCallback(bool result) {
        KUINetwork.Callback -= ReviveCallback;
        if (result) {
            Close();
            // A normal revive passes false for both ReviveByUI arguments and still grants 3000
            // coins.
            KIGameMode.Instance.ReviveByUI(false, false);
            KGameManager.Instance.AddCoin(3000);
        }
    }

    void ReviveCallbackSuper(bool result) {
        KUINetwork.Callback -= ReviveCallbackSuper;
        if (result) {
            ReviveSuperSucc(_superReviveButton);
        }
    }

    void ReviveSuperSucc(GameObject button) {
        Close();
        KGameManager.Instance.AddCoin(3000);
        // The super path differs from the normal one only in the true second argument to
        // ReviveByUI.
        KIGameMode.Instance.ReviveByUI(false, true);
    }

    public override void OnEnable() {
        base.OnEnable();
        _upgradeButton = GetGOById("upgradeButton");
        _superReviveButton = GetGOById("superRevive");
        _goonButton = GetGOById("goonButton");
        _returnButton = transform.Find("returnButton").gameObject;
        _beyondLabel = GetGOById("beyondLabel").GetComponent<UILabel>();
        _superLabel = GetGOById("superLabel");
        _reviveBg = GetGOById("reviveNumBg").GetComponent<UISprite>();
        _reviveNumLabel = GetGOById("reviveNumLabel").GetComponent<UILabel>();
        _saleTexture = transform.Find("saleTexture").gameObject;
        _saleLabel = GetGOById("saleLabel").GetComponent<UILabel>();
    }
}
