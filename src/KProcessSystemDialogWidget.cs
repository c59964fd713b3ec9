/*
 * Shows a milestone's rewards and lets the player claim or share it. InitReward loads the mission
 * at the given index from the mileage list, reads its reward icon names, descriptions and name,
 * then calls SetReward. SetReward fills the four fixed reward slots in order and hides unused
 * slots from the end. The claim button sends a reward request with the mission id and closes; the
 * share button stores the mission name in KNGUIConfigs and opens the share widget. Click handlers
 * added in OpenCompleted are removed in Close.
 */
using UnityEngine;

public class KProcessSystemDialogWidget : KNGUIWidget
{
    /// <summary>
    /// There are four fixed slots; more than four rewards would index past these arrays.
    /// </summary>
    private UISprite[] _rewardIconSprites = new UISprite[4];
    private UILabel[] _rewardCountLabels = new UILabel[4];
    private GameObject[] _rewardItems = new GameObject[4];
    private UILabel _rewardNum1;
    private UILabel _rewardNum2;
    private UILabel _rewardNum3;
    private UILabel _rewardNum4;
    private GameObject _rewardBg1;
    private GameObject _rewardBg2;
    private GameObject _rewardBg3;
    private GameObject _rewardBg4;
    private GameObject _getButton;
    private UISprite _rewardIcon1;
    private UISprite _rewardIcon2;
    private UISprite _rewardIcon3;
    private UISprite _rewardIcon4;
    /// <summary>
    /// 领取的成就对象
    /// </summary>
    public KMission currentMission;
    private GameObject _shareButton;
    private UILabel _achievementName;
    /// <summary>
    /// Filled from bonusDescriptions; its length sets how many slots are filled.
    /// </summary>
    private string[] _missionRewardCount;
    private string[] _missionRewardIconsName;
    private KShareWidget.shareType _shareType;

    public override void Open()
    {
        base.Open();
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        UIEventListener.Get(this._getButton).onClick += this.ClickGetReward;
        UIEventListener.Get(this._shareButton).onClick += this.ClickShare;
    }

    private void ClickShare(GameObject button)
    {
        this._shareType = KShareWidget.shareType.mission;


        // The share name is set before the share widget is created and opened.
        KNGUIConfigs.missionShareName = this.currentMission.missionName;

        KShareWidget _share = KNGUIController.Instance.CreateWidget("KShareWidget", false, false) as KShareWidget;


        if (_share != null)
        {
            _share.Open(this._shareType);
        }
    }

    private void SetReward(int count)
    {
        // The arrays are rebuilt from the slot fields on every call, because OnEnable only caches
        // the fields.
        this._rewardItems[0] = _rewardBg1;
        this._rewardItems[1] = _rewardBg2;
        this._rewardItems[2] = _rewardBg3;
        this._rewardItems[3] = _rewardBg4;
        this._rewardCountLabels[0] = _rewardNum1;
        this._rewardCountLabels[1] = _rewardNum2;
        this._rewardCountLabels[2] = _rewardNum3;
        this._rewardCountLabels[3] = _rewardNum4;
        this._rewardIconSprites[0] = _rewardIcon1;
        this._rewardIconSprites[1] = _rewardIcon2;
        this._rewardIconSprites[2] = _rewardIcon3;
        this._rewardIconSprites[3] = _rewardIcon4;

        // Icon names use the same index i, so there must be at least as many names as
        // descriptions.
        for(int i=0; i<_missionRewardCount.Length; i++)
        {
            //根据现有数据有几个reward，显示几个item
            this._rewardCountLabels[i].text = _missionRewardCount[i];
            KNGUIUtils.SetIcon(ref this._rewardIconSprites[i], this._missionRewardIconsName[i], false);
        }
        
        // Example: 3 rewards give count 1, so only slot 3 is hidden; 1 reward gives count 3,
        // hiding slots 3, 2 and 1.
        for (int i = 0; i < count; i++)
        {
            // 会从少数增加到4
            this._rewardItems[3-i].SetActive(false);
            // 改为items显示隐藏
            this._rewardCountLabels[3-i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 初始化界面上的reward信息.
    /// </summary>
    /// <param name="missionIndex">Mission index.</param>
    public void InitReward(int missionIndex)
    {
        // missionIndex indexes the mileage list directly.
        this.currentMission = KMissionManager.Instance.GetMileage()[missionIndex];
        if(null == currentMission)
        {
            MonoBehaviour.print("this mission is null=================(KProcessSystemDialogWidget)");
        }

        
        _missionRewardIconsName = currentMission.bonusIconNames;
        if(null == _missionRewardIconsName || _missionRewardIconsName.Length == 0)
        {
            MonoBehaviour.print("this mission reward icon is null==================(KProcessSystemDialogWidget)");
        }
        _missionRewardCount = currentMission.bonusDescriptions;
        if(null == _missionRewardCount || _missionRewardCount.Length == 0)
        {
            MonoBehaviour.print("this mission reward count is null=================(KProcessSystemDialogWidget)");
        }
        _achievementName.text = currentMission.missionName;
        
        
        // Passes the number of unused slots, which is 4 minus the reward count.
        this.SetReward(4 - this._missionRewardCount.Length);
    }

    /// <summary>
    /// 点击了领取里程碑的按钮.
    /// </summary>
    /// <param name="button">Button.</param>
    private void ClickGetReward(GameObject button)
    {
        // Without a loaded mission, the click is ignored and the dialog stays open.
        if(null == this.currentMission){
            return;
        }
        KUINetwork.Reward(KPacketReward.RewardType.Mile, this.currentMission.id);
        this.Close();
    }

    public override void Close()
    {
        // These removals pair with the subscriptions added in OpenCompleted.
        UIEventListener.Get(this._getButton).onClick -= this.ClickGetReward;
        UIEventListener.Get(this._shareButton).onClick -= this.ClickShare;
        base.Close();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        this._rewardBg1 = transform.Find("bg/bg/bg/centerSprite/rewardBg1").gameObject;
        this._rewardBg2 = transform.Find("bg/bg/bg/centerSprite/rewardBg2").gameObject;
        this._rewardBg3 = transform.Find("bg/bg/bg/centerSprite/rewardBg3").gameObject;
        this._rewardBg4 = transform.Find("bg/bg/bg/centerSprite/rewardBg4").gameObject;
        this._rewardIcon1 = transform.Find("bg/bg/bg/centerSprite/rewardBg1/rewardIcon").GetComponent<UISprite>();
        this._rewardIcon2 = transform.Find("bg/bg/bg/centerSprite/rewardBg2/rewardIcon").GetComponent<UISprite>();
        this._rewardIcon3 = transform.Find("bg/bg/bg/centerSprite/rewardBg3/rewardIcon").GetComponent<UISprite>();
        this._rewardIcon4 = transform.Find("bg/bg/bg/centerSprite/rewardBg4/rewardIcon").GetComponent<UISprite>();
        this._rewardNum1 = GetGOById("rewardNum1").GetComponent<UILabel>();
        this._rewardNum2 = GetGOById("rewardNum2").GetComponent<UILabel>();
        this._rewardNum3 = GetGOById("rewardNum3").GetComponent<UILabel>();
        this._rewardNum4 = GetGOById("rewardNum4").GetComponent<UILabel>();
        this._getButton = GetGOById("getButton");
        this._achievementName = GetGOById("achievementNameLabel").GetComponent<UILabel>();
        this._shareButton = GetGOById("shareButton");
    }
}
