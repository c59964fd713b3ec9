/*
 * Shows the player's ladder credits against four cup thresholds read from config, marks each
 * reached cup as claimable or claimed, and grants cup rewards through the shop. Open must run the
 * config reads in order, because getBoughtCfg looks up icons and names by the award IDs that
 * getCfgInfos fills; only then does initLadderInfo draw the bar and labels. Claim state is kept in
 * the KNGUIConfigs flags Cup1Got to Cup4Got. The claim and reset handlers change those flags and
 * redraw by calling initLadderInfo again. A bottom bar showing only the return button is created
 * in Open and closed in Close.
 */
using UnityEngine;

public class KLadderInfoWidget : KNGUIWidget
{
    /// <summary>
    /// Set to the most recently enabled instance in OnEnable.
    /// </summary>
    public static KLadderInfoWidget Instance;
    private KNGUILabel[] _cupLabel;
    private UISprite[] _Icons;
    private UILabel[] _IconsLabel;
    private UILabel creditsNowLabel;
    private UILabel creditsNeededLabel;
    private UISlider _ladderBar;
    private GameObject _gotButton;
    private GameObject _resetButton;
    private UILabel _resetButtonLabel;
    private int _creditsNowNum;
    private bool _canGet1 = false;
    private bool _canGet2 = false;
    private bool _canGet3 = false;
    private bool _canGet4 = false;
    private KBottomWidget _bw;
    /// <summary>
    /// Index, from 0 to 3, of the threshold band the credits fall in; set by caculateSection and
    /// used to fill the bar.
    /// </summary>
    private int sectionI;

    /// <summary>
    /// Per-cup data, where indices 0 to 3 stand for cups 1 to 4; filled by getCfgInfos and
    /// getBoughtCfg.
    /// </summary>
    private int[] _awardID = new int[4];
    private int[] _awardCount = new int[4];
    private int[] _creditsNeedNum = new int[4];
    private string[] _itemsIcon = new string[4];
    private string[] _itemsDisplayName = new string[4];

    public override void Open()
    {
        base.Open();
        getCfgInfos();
        getBoughtCfg();
        initLadderInfo();
        initIcons();
        UIEventListener.Get(_gotButton).onClick += ClickGot;
        _gotButton.AddComponent<UIDragScrollView>();
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;
        if (_bw != null)
        {
            _bw.startButton.SetActive(false);
            UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
        }
    }

    private void initIcons()
    {
        for (int i = 0; i < 4; i++)
        {
            KNGUIUtils.SetIcon(ref _Icons[i], _itemsIcon[i], true);
            _IconsLabel[i].text = "x" + _awardCount[i];
        }
    }

    /// <summary>
    /// Moves the current and needed credit labels onto cup label i, hides that cup label and shows
    /// cup i-1 again. The needed label shows "/" followed by cup i's threshold. Calling it for 0
    /// and then for 1, 2 or 3 leaves the counter on the first cup not yet claimed.
    /// </summary>
    private void changeLabel(int i)
    {
        if ((i - 1) >= 0)
        {
            _cupLabel[i - 1].gameObject.SetActive(true);
        }
        creditsNeededLabel.text = "/" + _creditsNeedNum[i];
        creditsNowLabel.transform.localPosition = _cupLabel[i].transform.localPosition;
        creditsNeededLabel.transform.localPosition = _cupLabel[i].transform.localPosition;
        _cupLabel[i].gameObject.SetActive(false);
    }

    /// <summary>
    /// With thresholds 100, 200, 300 and 400, 50 credits gives 0, 150 gives 1, 250 gives 2, and 350
    /// or anything from 400 up gives 3. The bands rely on the thresholds rising.
    /// </summary>
    private void caculateSection()
    {
        if (_creditsNowNum<_creditsNeedNum[0])
        {
            sectionI = 0;
        }
        else
        {
            for (int i = 1; i < 4; i++)
            {
                if (_creditsNowNum>=_creditsNeedNum[i-1]&&_creditsNowNum<_creditsNeedNum[i])
                {
                    sectionI = i;
                }
                if (_creditsNowNum >=_creditsNeedNum[3])
                {
                    sectionI = 3;
                }
            }
        }
    }

    private void initLadderInfo()
    {
        _creditsNowNum = KLeaderboard.Instance.myScore;
        caculateSection();
        // Each band fills a quarter of the bar: 50 of 100 gives 0.125, and 150 with thresholds 100
        // and 200 gives 0.25 + 0.5 × 0.25 = 0.375. At or above the last threshold the value goes
        // past 1; for example, 450 with thresholds 300 and 400 gives 1.125.
        float percent;
        if (sectionI == 0)
        {
            percent = (float)_creditsNowNum / _creditsNeedNum[0] * 0.250F;
        }
        else
        {
            percent = 0.25F * sectionI + ((float)(_creditsNowNum - _creditsNeedNum[sectionI - 1]) / (float)(_creditsNeedNum[sectionI] - _creditsNeedNum[sectionI - 1])) * 0.250F;
        }
        _ladderBar.value = percent;
        creditsNowLabel.text = _creditsNowNum.ToString();
        // Every cup label is reset to its threshold text in style 34 before the reached cups
        // overwrite it, so a redraw after a claim or reset starts from the same base.
        for (int i = 0; i < 4; i++)
        {
            _cupLabel[i].label.text = _creditsNeedNum[i].ToString();
            _cupLabel[i].styleIndex = 34;
            _cupLabel[i].Refresh();
        }
        changeLabel(0);

        // Each cup is checked only once the previous threshold is reached. A claimed cup shows the
        // achieved style and moves the counter to the next cup; an unclaimed cup shows the
        // unclaimed style and becomes claimable.
        if (_creditsNowNum >= _creditsNeedNum[0])
        {
            if (KNGUIConfigs.Cup1Got)
            {
                changeBarLabel2(0);//已达成
                _canGet1 = false;
                changeLabel(1);
            }
            else
            {
                changeBarLabel1(0);//未领取
                _canGet1 = true;
            }
            if (_creditsNowNum >= _creditsNeedNum[1])
            {
                if (KNGUIConfigs.Cup2Got)
                {
                    changeBarLabel2(1);//已达成
                    _canGet2 = false;
                    changeLabel(2);
                }
                else
                {
                    changeBarLabel1(1);//未领取
                    _canGet2 = true;
                }
                if (_creditsNowNum >= _creditsNeedNum[2])
                {
                    if (KNGUIConfigs.Cup3Got)
                    {
                        changeBarLabel2(2);//已达成
                        _canGet3 = false;
                        changeLabel(3);
                    }
                    else
                    {
                        changeBarLabel1(2);//未领取
                        _canGet3 = true;
                    }
                    if (_creditsNowNum >= _creditsNeedNum[3])
                    {
                        if (KNGUIConfigs.Cup4Got)
                        {
                            changeBarLabel2(3);//已达成
                            _canGet4 = false;
                            // With all four cups claimed, the counter labels are hidden and the
                            // last cup label is shown again.
                            creditsNowLabel.gameObject.SetActive(false);
                            creditsNeededLabel.gameObject.SetActive(false);
                            _cupLabel[3].gameObject.SetActive(true);
                            changeBarLabel2(3);
                        }
                        else
                        {
                            changeBarLabel1(3);//未领取
                            _canGet4 = true;
                        }
                    }
                }
            }
        }

        // Once the reset has been used, the reset button stays hidden.
        if (KNGUIConfigs.ladderRewardReset)
        {
            _resetButton.SetActive(false);
            _resetButtonLabel.gameObject.SetActive(false);
        }
        else
        {
            _resetButton.SetActive(true);
            _resetButtonLabel.gameObject.SetActive(true);
            UIEventListener.Get(_resetButton).onClick += clickReset;
        }
    }

    /// <summary>
    /// Marks cup i as reached but unclaimed, in style 62. canGetCups ends up following whichever
    /// label function ran last, which is the one for the highest cup reached.
    /// </summary>
    private void changeBarLabel1(int i)
    {
        KNGUIConfigs.canGetCups = true;
        _cupLabel[i].styleIndex = 62;
        _cupLabel[i].label.text = "未领取";
        _cupLabel[i].Refresh();
    }

    /// <summary>
    /// Marks cup i as claimed, in style 61, and clears canGetCups.
    /// </summary>
    private void changeBarLabel2(int i)
    {
        KNGUIConfigs.canGetCups = false;
        _cupLabel[i].styleIndex = 61;
        _cupLabel[i].label.text = "已达成";
        _cupLabel[i].Refresh();
    }

    private void getCfgInfos()
    {
        for (int i = 0; i < 4; i++)
        {
            // Reads the first four entries of cupsForAndroid.
            _awardID[i] = KLadderInfoCfg.Instance.cupsForAndroid[i].awardID;
            _awardCount[i] = KLadderInfoCfg.Instance.cupsForAndroid[i].awardCount;
            _creditsNeedNum[i] = KLadderInfoCfg.Instance.cupsForAndroid[i].ladderCredits;
        }
    }

    /// <summary>
    /// Claims at most one cup per click, the lowest claimable one. Each later block needs the
    /// previous _canGet flag to be false, and the flags are refreshed only by initLadderInfo when
    /// the item dialog calls it back. With cups 1 and 2 both claimable, a click grants cup 1 only.
    /// </summary>
    private void ClickGot(GameObject button)
    {
        if (_canGet1)
        {
            KShop.Instance.BuyProductByID(_awardID[0], _awardCount[0]);
            KNGUIConfigs.Cup1Got = true;
            KNGUIController.Instance.OpenItemDialog(initLadderInfo, 1, _itemsIcon[0], _itemsDisplayName[0] + _awardCount[0], string.Empty, string.Empty, string.Empty, string.Empty);
        }
        if (_canGet2 && KNGUIConfigs.Cup1Got && !_canGet1)
        {
            KShop.Instance.BuyProductByID(_awardID[1], _awardCount[1]);
            KNGUIConfigs.Cup2Got = true;
            KNGUIController.Instance.OpenItemDialog(initLadderInfo, 1, _itemsIcon[1], _itemsDisplayName[1] + _awardCount[1], string.Empty, string.Empty, string.Empty, string.Empty);
        }
        if (_canGet3 && KNGUIConfigs.Cup2Got && !_canGet2)
        {
            KShop.Instance.BuyProductByID(_awardID[2], _awardCount[2]);
            KNGUIConfigs.Cup3Got = true;
            KNGUIController.Instance.OpenItemDialog(initLadderInfo, 1, _itemsIcon[2], _itemsDisplayName[2] + _awardCount[2], string.Empty, string.Empty, string.Empty, string.Empty);
        }
        // The fourth cup closes this widget and opens the egg widget with a value derived from its
        // award ID, instead of showing the item dialog.
        if (_canGet4 && KNGUIConfigs.Cup3Got && !_canGet3)
        {
            KShop.Instance.BuyProductByID(_awardID[3], _awardCount[3]);
            KNGUIConfigs.Cup4Got = true;
            Close();
            KopenEggWidget go = KNGUIController.Instance.CreateWidget("KopenEggWidget", false, false) as KopenEggWidget;
            if (go != null)
            {
                go.Open(_awardID[3] - 560 + 1);
            }

            KNGUIConfigs.CupsGot = true;
        }
        // The already-claimed message appears only when cup 4 was claimed before this click, and
        // the ineligible message only when no cup is claimable.
        if (KNGUIConfigs.Cup4Got && !_canGet4)
        {
            KNGUIController.Instance.OpenDialog("您本月的奖励已领取完", null, "知道了", false, 0f);
        }
        else if (!_canGet1 && !_canGet2 && !_canGet3 && !_canGet4)
        {
            KNGUIController.Instance.OpenDialog("您还不满足领取条件", null, "知道了", false, 0f);
        }
    }

    private void getBoughtCfg()
    {
        for (int i = 0; i < 4; i++)
        {
            // Index 0 of the lookup is used as the icon name and index 1 as the display name.
            _itemsIcon[i] = KNGUIUtils.GetINandDNByProductID(_awardID[i])[0];
            _itemsDisplayName[i] = KNGUIUtils.GetINandDNByProductID(_awardID[i])[1];
        }
    }

    private void clickReset(GameObject button)
    {
        KNGUIController.Instance.OpenSelectDialog("天梯奖励无法领取的玩家可以通过此按钮重置奖励信息。重置后原天梯积分不清零，玩家可以根据自己的积分领取对应奖励。", resetReward);
    }

    /// <summary>
    /// Clears every claim flag and marks the reset as used, then redraws, so cups whose thresholds
    /// the current credits reach become claimable again.
    /// </summary>
    private void resetReward()
    {
        KNGUIConfigs.Cup1Got = false;
        KNGUIConfigs.Cup2Got = false;
        KNGUIConfigs.Cup3Got = false;
        KNGUIConfigs.Cup4Got = false;
        KNGUIConfigs.CupsGot = false;
        KNGUIConfigs.ladderRewardReset = true;
        initLadderInfo();
    }

    public override void Close()
    {
        _bw.Close();
        base.Close();
    }

    /// <summary>
    /// Child widgets are found by numbered ids and paths 1 to 4 and stored at indices 0 to 3.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        Instance = this;
        _cupLabel = new KNGUILabel[4];
        _Icons = new UISprite[4];
        _IconsLabel = new UILabel[4];
        _ladderBar = transform.Find("sockerBar").GetComponent<UISlider>();
        _gotButton = GetGOById("gotButton");

        _resetButton = GetGOById("resetButton");
        _resetButtonLabel = GetGOById("resetButtonLabel").GetComponent<UILabel>();
        creditsNowLabel = GetGOById("creditsNowLabel").GetComponent<UILabel>();
        creditsNeededLabel = GetGOById("creditsNeededLabel").GetComponent<UILabel>();
        for (int i = 0; i < 4; i++)
        {
            _Icons[i] = transform.Find("barDetail/items/item" + (i + 1)).GetComponent<UISprite>();
            _cupLabel[i] = GetGOById("cupLabel" + (i + 1)).GetComponent<KNGUILabel>();
            _IconsLabel[i] = GetGOById("itemLabel" + (i + 1)).GetComponent<UILabel>();
        }
    }
}
