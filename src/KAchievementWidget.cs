/*
 * Builds a scrollable list with one KAchievementItem per mileage mission, between newly created
 * top and bottom bars whose return button closes the screen. Clicking a row's button stores that
 * row's index, subscribes BuyCallback and starts a purchase. When the purchase succeeds, the
 * widget claims the mission reward, switches the row to completed, updates the completed/total
 * label and opens the reward dialog. Close detaches the return handler and closes both bars before
 * its own base close.
 */
using Holoville.HOTween;
using UnityEngine;

public class KAchievementWidget : KNGUIWidget
{
    public static KAchievementWidget instance;
    private UIScrollView _achievementScrollView;
    private UIGrid _achievementGrid;
    private UILabel _completeRatioLabel;
    private KTopWidget _tw;
    private KBottomWidget _bw;
    private int _currentIndex;
    private KAchievementItem[] _achievements;
    private KMission[] _mileMissions;
    

    public override void Open()
    {
        _tw = KNGUIController.Instance.CreateWidget("KTopWidget") as KTopWidget;
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget") as KBottomWidget;
        if (_bw)
        {
            _bw.startButton.SetActive(false);
        }
        
        base.Open();
        // CreateAchievements parents rows under _achievementGrid, which OnEnable assigns.
        CreateAchievements(_achievementGrid.transform);
    }
    
    public override void OpenCompleted()
    {
        base.OpenCompleted();
        // The return handler is attached only once opening has completed, and Close removes it.
        UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
    }
	
    public override void Close()
    {
        UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;
        _bw.Close();
        _tw.Close();
        base.Close();
    }

    void CreateAchievements(Transform grid)
    {
        // Existing rows are destroyed first, so reopening rebuilds the list from the current
        // mission data.
        KNGUIUtils.DestroyChildren(grid);
        _mileMissions = KMissionManager.Instance.GetMileage();
        _achievements = new KAchievementItem[_mileMissions.Length];
        if (_mileMissions.Length == 0 || _mileMissions == null)
        {
            return;
        }
        for (int i = 0; i < _achievements.Length; i++)
        {
            KAchievementItem achievementItem = KNGUIController.Instance.CreateWidget("KAchievementItem") as KAchievementItem;
            achievementItem.SetState(_mileMissions[i].done);
            // The row index is carried in the button's name and read back by
            // ClickCompleteAchievement with KUtils.ToInt; the third row's button, for example, is
            // named "2".
            achievementItem.completeButton.name = i.ToString();
            achievementItem.achievementName.text = _mileMissions[i].missionName;
            achievementItem.achievementContent.text = _mileMissions[i].description;
            achievementItem.transform.parent = grid;
            _achievements[i] = achievementItem;
            UIEventListener.Get(achievementItem.completeButton).onClick += ClickCompleteAchievement;
        }
        SetCompleteRatio();
    }
    void SetCompleteRatio()
    {
        // With no missions the ratio label keeps whatever text it already had.
        if (_mileMissions.Length == 0 || _mileMissions == null)
        {
            return;
        }
        int completeCount = 0;
        int totalCount = 0;
        for (int i = 0; i < _mileMissions.Length; i++)
        {
            if (_mileMissions[i].done)
            {
                completeCount++;
            }
        }
        totalCount = _mileMissions.Length;
        // With 5 missions of which 2 are done, the label shows the prefix followed by 2/5.
        _completeRatioLabel.text = "已完成:" + completeCount + "/" + totalCount;
    }

    void ClickCompleteAchievement(GameObject button)
    {
        _currentIndex = KUtils.ToInt(button.name);
        // BuyCallback removes itself as its first step, so each click's purchase result is handled
        // once.
        KUINetwork.Callback += BuyCallback;
        KUINetwork.Buy(KPacketBuy.BuyType.Revive,KShop.Instance.GetProductByID(504));
    }

    void RefreshAcievement(int index)
    {
        _achievements[index].ChangeState();
        // After completion the content label switches from the mission description to its
        // progressDescription.
        _achievements[index].achievementContent.text = _mileMissions[index].progressDescription;
        SetCompleteRatio();
    }

    void BuyCallback(bool result)
    {
        KUINetwork.Callback -= BuyCallback;
        if (result)
        {
            // The reward request, the row update and the dialog all use the index stored by the
            // most recent click.
            KUINetwork.Reward(KPacketReward.RewardType.Mile, _mileMissions[_currentIndex].id);
            RefreshAcievement(_currentIndex);
            KNGUIController.Instance.OpenMileMissionRewardDialog(_currentIndex);
        }
    }
    
    public override void OnEnable()
    {
        base.OnEnable();
        _completeRatioLabel = GetGOById("aboutLabel").GetComponent<UILabel>();
        _achievementScrollView = transform.Find("ScrollView").GetComponent<UIScrollView>();
        _achievementGrid = transform.Find("ScrollView/Grid").GetComponent<UIGrid>();
    }

   
}
