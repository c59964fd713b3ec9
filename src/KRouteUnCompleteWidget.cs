/*
 * Shows a dialog for an unfinished route mission, with its name, up to four reward slots, the
 * target distance and the current progress. When Init gets target true, a complete button lets the
 * player buy a shop product that finishes the mission; a successful purchase closes the dialog and
 * refreshes KRouteWidget. Init relies on the references cached in OnEnable, so it must be called
 * after the widget is enabled.
 */
using UnityEngine;

public class KRouteUnCompleteWidget : KNGUIWidget
{
    public static KRouteUnCompleteWidget Instance;

    GameObject _completeButton;

    GameObject _closeButton;
    UISprite _priceSprite;
    UILabel _priceLabel;
    UILabel _completeButtonTitle;

    UILabel[] _rewardNum = new UILabel[4];
    UISprite[] _rewardSprite = new UISprite[4];

    UISprite[] _completeSprite = new UISprite[2];
    UILabel[] _missionCompleteLabel = new UILabel[2];

    UILabel _missionName;

    KShopProduct _completeProduct;

    KMission _currentMission;

    public override void Open()
    {
        base.Open();
    }

    /// <summary>
    /// Returns without any change for a null mission. The reward arrays hold four slots, so a
    /// mission's bonus lists must have at most four entries.
    /// </summary>
    public void Init(KMission mission, bool target)
    {
        if (mission == null)
        {
            return;
        }

        _currentMission = mission;
        _missionName.text = mission.missionName;

        for (int i = 0; i < mission.bonusDescriptions.Length; i++)
        {
            _rewardNum[i].text = mission.bonusDescriptions[i];
        }

        for (int i = 0; i < mission.bonusIconNames.Length; i++)
        {
            KNGUIUtils.SetIcon(ref _rewardSprite[i], mission.bonusIconNames[i], true);
        }

        // Unused slots are hidden from the end, together with their background parent. For
        // example, two bonuses give count 2, which hides slots 3 and 2 and leaves 0 and 1 visible.
        int count = _rewardNum.Length - mission.bonusDescriptions.Length;
        for (int j = 0; j < count; j++)
        {
            _rewardNum[3 - j].gameObject.SetActive(false);
            _rewardSprite[3 - j].gameObject.SetActive(false);
            _rewardSprite[3 - j].transform.parent.gameObject.SetActive(false);
        }

        _completeButton.SetActive(target);
        _completeButtonTitle.text = target ? "完成" : string.Empty;
        _missionCompleteLabel[0].text = "累计奔跑达" + mission.targetMile + "米";

        // Only the target case loads the product, so _completeProduct is set exactly when the
        // complete button is active.
        if(target)
        {
            _completeProduct = KShop.Instance.GetProductByID(5503);
            _priceLabel.text = _completeProduct.currentPrice.ToString();
            KNGUIUtils.SetPriceSprite(ref _priceSprite, _completeProduct.currMoneyType);

            KNGUIUtils.SetSprite(ref _completeSprite[0], "16", true, KNGUIUtils.Instance.globalAtlas);
        }
        else
        {
            _priceLabel.text = string.Empty;

            for (int i = 0; i < _completeSprite.Length; i++)
            {
                KNGUIUtils.SetSprite(ref _completeSprite[i], "271", false, KNGUIUtils.Instance.globalAtlas);
            }
        }

        CheckMission(mission);
    }

    void CheckMission(KMission mission)
    {
        // Builds progress as "(current/max)" with full-width parentheses and the current value
        // coloured RGB 255, 51, 21.
        string addInfo = "（" + KNGUIUtils.RGB2RichText(mission.currValue.ToString(), 255, 51, 21)
            + "/" + mission.maxValue.ToString() + "）";

        // For "distance_best" missions, the second check sprite is hidden and only the progress is
        // shown; other categories prefix it with the mission description.
        if (mission.category.Equals("distance_best"))
        {
            _completeSprite[1].gameObject.SetActive(false);
            _missionCompleteLabel[1].text = addInfo;
        }
        else
        {
            _missionCompleteLabel[1].text = mission.description + addInfo;
        }
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();

        UIEventListener.Get(_closeButton).onClick += CloseWidget;
        UIEventListener.Get(_completeButton).onClick += ClickComplete;
    }

    void ClickComplete(GameObject button)
    {
        // Subscribed per tap and removed by CompleteCallback when the purchase reply arrives.
        KUINetwork.Callback += CompleteCallback;
        KUINetwork.Buy(KPacketBuy.BuyType.Prop, _completeProduct);
    }

    void CompleteCallback(bool result)
    {
        KUINetwork.Callback -= CompleteCallback;

        if (result)
        {
            // On success the dialog closes, and KRouteWidget refreshes only if an instance exists.
            this.Close();

            if (KRouteWidget.Instance)
            {
                KRouteWidget.Instance.Refresh();
            }
        }
    }

    void CloseWidget(GameObject button)
    {
        this.Close();
    }

    public override void Close()
    {
        // Unhooks the buttons before base.Close, mirroring the hooks added in OpenCompleted.
        UIEventListener.Get(_closeButton).onClick -= CloseWidget;
        UIEventListener.Get(_completeButton).onClick -= ClickComplete;

        base.Close();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Reward labels are found by ids reward1 to reward4, and icons by the matching rewardBg
        // paths; Init then hides the unused ones.
        for (int i = 0; i < _rewardNum.Length; i++)
        {
            _rewardNum[i] = GetGOById("reward" + (i + 1)).GetComponent<UILabel>();
            _rewardSprite[i] = transform.Find("bg/bg/bg/bottomBg/rewardBg" + (i + 1) + "/rewardIcon").GetComponent<UISprite>();
        }

        _completeButton = transform.Find("bg/bg/bg/completeButton").gameObject;
        _priceSprite = transform.Find("bg/bg/bg/completeButton/priceBg").GetComponent<UISprite>();
        _priceLabel = GetGOById("completeButtonTitle").GetComponent<UILabel>();
        _completeButtonTitle = GetGOById("ButtonTitle").GetComponent<UILabel>();

        _completeSprite[0] = transform.Find("bg/bg/bg/topBg/one").GetComponent<UISprite>();
        _completeSprite[1] = transform.Find("bg/bg/bg/topBg/two").GetComponent<UISprite>();
        _missionCompleteLabel[0] = GetGOById("topone").GetComponent<UILabel>();
        _missionCompleteLabel[1] = GetGOById("toptwo").GetComponent<UILabel>();
        _missionName = GetGOById("titileLabel").GetComponent<UILabel>();

        _closeButton = transform.Find("bg/bg/bg/closeButton").gameObject;
    }
}
