/*
 * Tracks collected soccer balls against four thresholds read from KSockerItemCfg, showing the
 * count, a progress bar, and a status label and grey icon for each goal. Rewards are claimed
 * through KShop. Open reads the config, draws the state and wires the claim button, and each claim
 * dialog calls initSockers again to redraw. The claimed flags live in KNGUIConfigs, while the
 * _canGet fields cache whether each goal is reached and not yet claimed.
 */
using UnityEngine;

public class KSockerItem : KNGUIWidget
{
    /// <summary>
    /// 已收集个数
    /// </summary>
	private UILabel _sockerNum;

    /// <summary>
    /// 4个灰色图标
    /// </summary>
	private UISprite[] _sockersGrey;

	private KNGUILabel[] _sockerBarLabel;

	private UILabel _sockerNeededNum;

    /// <summary>
    /// 进度条
    /// </summary>
    private UISlider _sockerBar;

    /// <summary>
    /// 领取按钮
    /// </summary>
	private GameObject _gotButton;

    /// <summary>
    /// 当前收集个数
    /// </summary>
	private int _sockerNowNum;

	/// <summary>
	/// The _canGet1 to _canGet4 fields are written only by initSockers and only for reached goals;
	/// an unreached goal keeps its previous value.
	/// </summary>
	private bool _canGet1;

	private bool _canGet2;

	private bool _canGet3;

	private bool _canGet4;

	/// <summary>
	/// Per-goal arrays indexed 0 to 3, filled by getCfgInfos (ID, count, threshold) and
	/// getBoughtCfg (icon, display name).
	/// </summary>
	private int[] _awardID = new int[4];

	private int[] _awardCount = new int[4];

	private int[] _footballNum = new int[4];

	private string[] _itemsIcon = new string[4];

	private string[] _itemsDisplayName = new string[4];

    public KSockerItem()
    {
    }

    public override void Open()
    {
        base.Open();
        this.getCfgInfos();
        this.initSockers();
        UIEventListener.Get(this._gotButton).onClick += new UIEventListener.VoidDelegate(this.ClickGot);
        this._gotButton.AddComponent<UIDragScrollView>();
    }

    private void initSockers()
    {
        this._sockerNowNum = KMissionManager.Instance.soccerAcquiredNum;
        this._sockerNum.text = this._sockerNowNum.ToString();
        // The bar fills toward 120 balls whatever the thresholds, truncated to two decimals: 50
        // balls gives floor(41.67) / 100 = 0.41.
        this._sockerBar.value = Mathf.Floor((float)this._sockerNowNum / 120f * 100f) / 100f;
        for (int i = 0; i < 4; i++)
        {
            this._sockerBarLabel[i].label.text = "未完成";
            this._sockerBarLabel[i].styleIndex = 53;
            this._sockerBarLabel[i].Refresh();
        }
        // Goals are checked in order, and the method returns at the first one not reached, so
        // later icons stay grey and later labels keep the incomplete text. A reached goal loses
        // its grey icon and is marked claimed or unclaimed from its KNGUIConfigs flag. The
        // needed-count text moves to the next threshold only once a goal is claimed.
        if (this._sockerNowNum < this._footballNum[0])
        {
            return;
        }
        this._sockersGrey[0].gameObject.SetActive(false);
        if (KNGUIConfigs.Socker1Got)
        {
            this.changeBarLabel2(0);
            this._canGet1 = false;
            this._sockerNeededNum.text = "/" + this._footballNum[1].ToString();
        }
        else
        {
            this.changeBarLabel1(0);
            this._canGet1 = true;
        }
        if (this._sockerNowNum < this._footballNum[1])
        {
            return;
        }
        this._sockersGrey[1].gameObject.SetActive(false);
        if (KNGUIConfigs.Socker2Got)
        {
            this.changeBarLabel2(1);
            this._canGet2 = false;
            this._sockerNeededNum.text = "/" + this._footballNum[2].ToString();
        }
        else
        {
            this.changeBarLabel1(1);
            this._canGet2 = true;
        }
        if (this._sockerNowNum < this._footballNum[2])
        {
            return;
        }
        this._sockersGrey[2].gameObject.SetActive(false);
        if (KNGUIConfigs.Socker3Got)
        {
            this.changeBarLabel2(2);
            this._canGet3 = false;
            this._sockerNeededNum.text = "/" + this._footballNum[3].ToString();
        }
        else
        {
            this.changeBarLabel1(2);
            this._canGet3 = true;
        }
        if (this._sockerNowNum < this._footballNum[3])
        {
            return;
        }
        this._sockersGrey[3].gameObject.SetActive(false);
        if (KNGUIConfigs.Socker4Got)
        {
            this.changeBarLabel2(3);
            this._canGet4 = false;
        }
        else
        {
            this.changeBarLabel1(3);
            this._canGet4 = true;
        }
    }

    private void getCfgInfos()
    {
        for (int i = 0; i < 4; i++)
        {
            this._awardID[i] = KSockerItemCfg.Instance.goals[i].awardID;
            this._awardCount[i] = KSockerItemCfg.Instance.goals[i].awardCount;
            this._footballNum[i] = KSockerItemCfg.Instance.goals[i].footballNum;
        }
    }

    /// <summary>
    /// Marks goal i as reached but unclaimed; changeBarLabel2 marks it claimed, each with its own
    /// style index.
    /// </summary>
    private void changeBarLabel1(int i)
    {
        _sockerBarLabel[i].styleIndex = 62;
        _sockerBarLabel[i].label.text = "未领取";
        _sockerBarLabel[i].Refresh();
    }

    private void changeBarLabel2(int i)
    {
        _sockerBarLabel[i].styleIndex = 61;
        _sockerBarLabel[i].label.text = "已达成";
        _sockerBarLabel[i].Refresh();
    }

    private void getBoughtCfg()
    {
        for (int i = 0; i < 4; i++)
        {
            // Element 0 of the lookup is used as the icon and element 1 as the display name.
            this._itemsIcon[i] = KNGUIUtils.GetINandDNByProductID(this._awardID[i])[0];
            this._itemsDisplayName[i] = KNGUIUtils.GetINandDNByProductID(this._awardID[i])[1];
        }
    }

    /// <summary>
    /// Claiming a goal sets its KNGUIConfigs flag but leaves its _canGet flag true. The next goal's
    /// check needs that flag false, so it is blocked in the same click until initSockers runs from
    /// the dialog callback.
    /// </summary>
    private void ClickGot(GameObject button)
    {
        this.getBoughtCfg();
        if (this._canGet1)
        {
            KShop.Instance.BuyProductByID(this._awardID[0], this._awardCount[0]);
            KNGUIConfigs.Socker1Got = true;
            KNGUIController.Instance.OpenItemDialog(new System.Action(this.initSockers), 1, this._itemsIcon[0], this._itemsDisplayName[0] + this._awardCount[0].ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
        }
        if (this._canGet2 && KNGUIConfigs.Socker1Got && !this._canGet1)
        {
            KShop.Instance.BuyProductByID(this._awardID[1], this._awardCount[1]);
            KNGUIConfigs.Socker2Got = true;
            KNGUIController.Instance.OpenItemDialog(new System.Action(this.initSockers), 1, this._itemsIcon[1], this._itemsDisplayName[1] + this._awardCount[1].ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
        }
        if (this._canGet3 && KNGUIConfigs.Socker2Got && !this._canGet2)
        {
            KShop.Instance.BuyProductByID(this._awardID[2], this._awardCount[2]);
            KNGUIConfigs.Socker3Got = true;
            KNGUIController.Instance.OpenItemDialog(new System.Action(this.initSockers), 1, this._itemsIcon[2], this._itemsDisplayName[2] + this._awardCount[2].ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
        }
        if (this._canGet4 && KNGUIConfigs.Socker3Got && !this._canGet3)
        {
            KShop.Instance.BuyProductByID(this._awardID[3], this._awardCount[3]);
            KNGUIConfigs.Socker4Got = true;
            // The fourth reward closes the event widget and opens an egg widget instead of an item
            // dialog, so initSockers isn't re-run for it. The egg widget gets _awardID[3] - 560 +
            // 1, so an ID of 563 passes 4.
            KEventWidget.Instance.Close();
            KopenEggWidget eggWidget = KNGUIController.Instance.CreateWidget("KopenEggWidget", false, false) as KopenEggWidget;
            if (eggWidget != null)
            {
                eggWidget.Open(this._awardID[3] - 560 + 1);
            }
            KNGUIConfigs.SockersGot = true;
            KEventWidget.Instance.Refresh();
        }
        // Shown only when the last initSockers flagged no goal as claimable.
        if (!this._canGet1 && !this._canGet2 && !this._canGet3 && !this._canGet4)
        {
            KNGUIController.Instance.OpenDialog("您还不满足领取条件", null, "知道了", false, 0f);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The arrays are rebuilt on each enable from children suffixed 1 to 4, matching goal
        // indices 0 to 3.
        this._sockersGrey = new UISprite[4];
		this._sockerBarLabel = new KNGUILabel[4];
		this._sockerNum = base.GetGOById("sockerCollect1").GetComponent<UILabel>();
		this._sockerBar = base.transform.Find("bar/sockerBar").GetComponent<UISlider>();
		this._gotButton = base.GetGOById("sockerButton");
		this._sockerNeededNum = base.GetGOById("sockerCollect2").GetComponent<UILabel>();
        for (int i = 0; i < 4; i++)
        {
            string suffix = (i + 1).ToString();
            this._sockersGrey[i] = base.transform.Find("bar/socketMGrey" + suffix).GetComponent<UISprite>();
            this._sockerBarLabel[i] = base.GetGOById("sockerBarLabel" + suffix).GetComponent<KNGUILabel>();
        }
    }
}
