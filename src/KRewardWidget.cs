/*
 * Shows a reward panel with three tabs: daily missions, achievements, and an event tab that may
 * hold an exchange-code item. Open creates the top and bottom bars, loads both mission lists from
 * KMissionManager, sets the tab exclamation marks, and selects the achievement tab when an
 * achievement reward is waiting. Switching tabs rebuilds the grid rows. Claiming a reward sends a
 * request through KUINetwork, and GetCallback then reloads the lists and shows a dialog of the
 * bonuses. Each row's buttons are named with the task's array index, or "-1" for the extra
 * online-configured daily entry, and ClickGet and ClickGo parse that name back to find the
 * mission.
 */
using UnityEngine;
using System;

public class KRewardWidget : KNGUIWidget
{
    /// <summary>
    /// Assigned in OnEnable, so it points at the most recently enabled panel.
    /// </summary>
    public static KRewardWidget Instance;

    KNGUITabGroup tabGroup;
    UIScrollView _scrollView;
    UIGrid _grid;
    KTopWidget _tw;
    KBottomWidget _bw;

    /// <summary>
    /// Fetched in Open and Refresh; grid row i and _items[i] both stand for index i of these
    /// arrays.
    /// </summary>
    KMission[] _dailyTasks;
    KMission[] _achievementTasks;

    /// <summary>
    /// Created by RefreshMark only when absent, so repeated refreshes never add a second mark to a
    /// tab.
    /// </summary>
    GameObject _dailyMark;
    GameObject _achMark;

    /// <summary>
    /// Rebuilt by CreateRewardItems with the full task count; slots for skipped claimed daily tasks
    /// are left unset.
    /// </summary>
    KRewardItem[] _items;
    /// <summary>
    /// Mission whose claim is in flight; GetCallback reads its bonus arrays, and it is null for the
    /// extra "-1" entry.
    /// </summary>
    KMission _getTask;

    public override void Open()
    {
        _tw = KNGUIController.Instance.CreateWidget("KTopWidget", false, true) as KTopWidget;
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;

        if(_bw != null)
        {
            _bw.startButton.SetActive(false);
        }
        // Unsubscribed again in OnDisable.
        tabGroup.TabChanged += TabChanged;

        base.Open();

        _dailyTasks = KMissionManager.Instance.GetTodayDailys();
        _achievementTasks = KMissionManager.Instance.GetCurrAchievements();

        RefreshMark();

        // The analytics event name is the object's name with the chosen tab index appended, so a
        // name X is reported as X1 for the achievement tab.
        if (KMissionManager.Instance != null && KMissionManager.Instance.HasAchievementUnReward())
        {
            tabGroup.ClickTab(1, false);
            KPlatform.Instance.OpenUiEvent(this.name + 1);
        }
        else
        {
            tabGroup.ClickTab(0, false);
            KPlatform.Instance.OpenUiEvent(this.name + 0);
        }
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();

        // When the guided mission has an id below 3 and is done, a forced guide points at the
        // first row's claim button and routes the tap to ClickGet.
        KMission mission = KNGUIUtils.GetCurrMission();
        if(mission != null)
        {
            if (mission.id < 3 && mission.done)
            {
                KRewardItem item = _items[0];
                KNGUIUtils.AddForceGuide(item.buttonTitle.gameObject, item.getButton,
                                          50, 25, ClickGet);
            }
        }

        // Hooked only once opening completes; Close removes the same handler.
        UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
    }

    /// <summary>
    /// Runs after a successful claim. It reloads both lists and marks, but rebuilds rows only for
    /// the visible mission tab. It then re-adds the forced guide on the first row's go button for
    /// an unfinished guided mission with an id below 3, or for id 3 while mission3Guided is still
    /// false.
    /// </summary>
    void Refresh()
    {
        _dailyTasks = KMissionManager.Instance.GetTodayDailys();
        _achievementTasks = KMissionManager.Instance.GetCurrAchievements();

        RefreshMark();

        switch(tabGroup.currTab)
        {
            case 0:
                CreateRewardItems(_dailyTasks, true, true);
                break;
            case 1:
                CreateRewardItems(_achievementTasks, true, false);
                break;
            case 2:
                break;
        }

        KMission mission = KNGUIUtils.GetCurrMission();
        if(mission != null && !mission.done)
        {
            if(mission.id < 3)
            {
                KRewardItem item = _items[0];
                KNGUIUtils.AddForceGuide(item.buttonTitle.gameObject, item.goButton, 50, 25, ClickGo);
            }
            else if (mission.id == 3 && !KNGUIConfigs.mission3Guided)
            {
                KRewardItem item = _items[0];
                KNGUIUtils.AddForceGuide(item.buttonTitle.gameObject, item.goButton, 50, 25, ClickGo);
            }
        }
    }

    void RefreshMark()
    {
        // Each mark follows its own unclaimed-reward check; tab 0 carries the daily mark and tab 1
        // the achievement mark.
        if (KMissionManager.Instance.HasDailyUnReward())
        {
            if (_dailyMark == null)
            {
                _dailyMark = KNGUIUtils.AddExclamationMark(tabGroup.tabs[0].label.gameObject, 75, 35, 0, 0);
            }
        }
        else
        {
            if (_dailyMark != null)
            {
                Destroy(_dailyMark);
            }
        }

        if (KMissionManager.Instance.HasAchievementUnReward())
        {
            if (_achMark == null)
            {
                _achMark = KNGUIUtils.AddExclamationMark(tabGroup.tabs[1].label.gameObject, 75, 35, 0, 0);
            }
        }
        else
        {
            if (_achMark != null)
            {
                Destroy(_achMark);
            }
        }
    }

    public override void Close()
    {
        _tw.Close();
        _bw.Close();

        base.Close();

        // Unhooks the return button after base.Close, through the same _bw reference that
        // OpenCompleted hooked.
        UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;
    }

    /// <summary>
    /// Rebuilds the grid for the chosen tab and plays a different click sound for each tab. Index 2
    /// shows event items instead of missions.
    /// </summary>
    public void TabChanged(int index)
    {
        switch (index)
        {
            case 0:
                CreateRewardItems(_dailyTasks, true, true);
                KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "click02");
                break;
            case 1:
                CreateRewardItems(_achievementTasks, true, false);
                KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "click03");
                break;
            case 2:
                CreateEventItems();
                KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "click04");
                break;
        }

        KPlatform.Instance.OpenUiEvent(this.name + index);
    }

    /// <summary>
    /// Called with showGo true from both mission tabs, and with cleanGot true only for the daily
    /// tab. As a result, claimed daily tasks get no row, while claimed achievements stay listed as
    /// claimed.
    /// </summary>
    void CreateRewardItems(KMission[] tasks, bool showGo, bool cleanGot)
    {
        KNGUIUtils.DestroyChildren(_grid.transform);

        if (tasks != null && tasks.Length > 0)
        {
            _items = new KRewardItem[tasks.Length];
            for(int i = 0; i < tasks.Length; i++)
            {
                if(cleanGot && tasks[i].rewarded)
                {
                    continue;
                }

                _items[i] = CreateItem(i.ToString(),
                                       tasks[i].bonusIconName,
                                       tasks[i].description,
                                       tasks[i].progressDescription,
                                       tasks[i].bonusDescription);
            }

            RefreshItems(tasks, showGo, cleanGot);
        }

        // The extra daily entry is considered only on the daily tab, when the online config
        // "zalronia2" is "true" and the build version is none of the four listed Android editions.
        if (tabGroup.currTab == 0
            && KConfig.Instance.GetOnlineConfig("zalronia2").Equals("true")
            && KConfig.Instance.version != KConfig.versionEnum.androidDianxin
            && KConfig.Instance.version != KConfig.versionEnum.androidLiantong
            && KConfig.Instance.version != KConfig.versionEnum.androidYidong
            && KConfig.Instance.version != KConfig.versionEnum.android_mobileMM)
        {
            // The zalroniaDaily flag works as a latch. While it is false and no daily tasks
            // remain, a roll against "zalronia2Random" decides whether to show the entry or set
            // the flag. The flag clears once daily tasks exist again. For example, with a
            // configured value of 0.3, a roll of 0.25 shows the entry, while a roll of 0.4 sets
            // the flag.
            if (!KNGUIConfigs.zalroniaDaily)
            {
                if (tasks == null || tasks.Length == 0)
                {
                    float random = KUtils.ToFloat(KConfig.Instance.GetOnlineConfig("zalronia2Random"));

                    if (UnityEngine.Random.Range(0f, 1f) <= random)
                    {
                        // Named "-1" so ClickGet can tell it apart from real tasks; it is shown
                        // straight away as claimable.
                        KRewardItem newItem = CreateItem("-1", "giftPack2", "完成所有日常任务", string.Empty, "随机金额的苏宁易购券*1");
                        newItem.goButton.SetActive(false);
                        newItem.getButton.SetActive(true);
                        newItem.buttonTitle.gameObject.SetActive(true);
                    }
                    else
                    {
                        KNGUIConfigs.zalroniaDaily = true;
                    }
                }
            }
            else
            {
                if (tasks != null && tasks.Length > 0)
                {
                    KNGUIConfigs.zalroniaDaily = false;
                }
            }
        }

        // Lays out the newly parented children and scrolls back to the start.
        _grid.Reposition();
        _scrollView.ResetPosition();
    }

    KRewardItem CreateItem(string buttonName, string iconName, string desc, string progress, string bonus)
    {
        // Both buttons get the same name, so a tap on either one resolves to the same task index.
        KRewardItem item = KNGUIController.Instance.CreateWidget("KRewardItem", false, true) as KRewardItem;
        item.getButton.name = buttonName;
        item.goButton.name = buttonName;
        KNGUIUtils.SetIcon(ref item.icon, iconName, true);
        item.contentLabel.text = desc;
        item.progressLabel.text = progress;
        item.rewardLabel.text = bonus;

        item.transform.parent = _grid.transform;

        return item;
    }

    /// <summary>
    /// Sets one of three button states per row. Claimed rows get both buttons hidden, the claimed
    /// caption and the GoLS style. Done but unclaimed rows get the claim button and the GetLS
    /// style. Unfinished rows get the go button when showGo is true, otherwise the whole button
    /// title is hidden.
    /// </summary>
    void RefreshItems(KMission[] tasks, bool showGo, bool cleanGot)
    {
        if(tasks != null && tasks.Length > 0)
        {
            for(int i = 0; i < tasks.Length; i++)
            {
                KRewardItem item = _items[i];

                if(tasks[i].rewarded)
                {
                    if(cleanGot)
                    {
                        continue;
                    }

                    item.goButton.SetActive(false);
                    item.getButton.SetActive(false);
                    item.buttonTitle.label.text = "已领取";
                    item.buttonTitle.styleIndex = KRewardItem.GoLS;
                    item.buttonTitle.Refresh();
                }
                else
                {
                    if(tasks[i].done)
                    {
                        item.goButton.SetActive(false);
                        item.getButton.SetActive(true);
                        item.buttonTitle.label.text = "领取";
                        item.buttonTitle.styleIndex = KRewardItem.GetLS;
                        item.buttonTitle.Refresh();
                    }
                    else
                    {
                        if (showGo)
                        {
                            item.goButton.SetActive(true);
                            item.getButton.SetActive(false);
                            item.buttonTitle.label.text = "前往";
                            item.buttonTitle.styleIndex = KRewardItem.GoLS;
                            item.buttonTitle.Refresh();
                        }
                        else
                        {
                            item.goButton.SetActive(false);
                            item.getButton.SetActive(false);
                            item.buttonTitle.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    void CreateEventItems()
    {
        // The event tab holds only the exchange-code item, and only when the online config
        // "show_exchange_code" is "true"; otherwise the grid stays empty.
        KNGUIUtils.DestroyChildren(_grid.transform);

        if (KConfig.Instance.GetOnlineConfig("show_exchange_code").Equals("true"))
        {
            KNGUIWidget widget = KNGUIController.Instance.CreateWidget("KCDKItem", false, true);
            if (widget != null)
            {
                widget.transform.parent = _grid.transform;
            }
        }

        _grid.Reposition();
        _scrollView.ResetPosition();
    }

    public void ClickGet(GameObject button)
    {
        // Removing before adding keeps exactly one subscription even if the player taps several
        // times before a reply.
        KUINetwork.Callback -= GetCallback;
        KUINetwork.Callback += GetCallback;

        switch (tabGroup.currTab)
        {
            //daily
            case 0:
                // Index -1 is the extra entry. It sets the latch, opens the web page, and calls
                // GetCallback(true) directly without any server request; because _getTask is null,
                // no bonus dialog follows.
                int index = KUtils.ToInt(button.name);
                // zalronia2
                if (index == -1)
                {
                    KNGUIConfigs.zalroniaDaily = true;
                    _getTask = null;
                    KNGUIController.OpenZalroniaWeb(1002, 1000);
                    GetCallback(true);
                }
                // normal Daily
                else
                {
                    _getTask = _dailyTasks[index];
                    KUINetwork.Reward(KPacketReward.RewardType.Daily, _getTask.id);
                }
                break;
            //achievement
            case 1:
                _getTask = _achievementTasks[KUtils.ToInt(button.name)];
                KUINetwork.Reward(KPacketReward.RewardType.Achievement, _getTask.id);
                break;
            //event
            case 2:
                break;
        }
    }

    /// <summary>
    /// On the daily tab, "go" always opens the normal map. On the achievement tab, the task's
    /// "widget1" user data picks the destination. An empty value closes the panel and opens
    /// KMainWidget, two names map to dedicated openers, and any other name closes the panel and
    /// opens that widget. A non-empty "widget2" also sets MainQuestStep to 1.
    /// </summary>
    public void ClickGo(GameObject button)
    {
        switch (tabGroup.currTab)
        {
            case 0:
                KNGUIController.OpenNormalMap();
                break;
            case 1:
                int index = KUtils.ToInt(button.name);
                KMission guideTask = _achievementTasks[index];

                string widget = guideTask.GetUserData("widget1") as string;
                string option = guideTask.GetUserData("widget2") as string;


                if (KUtils.IsNullOrEmpty(widget))
                {
					this.Close();
					KNGUIController.Instance.CreateWidget("KMainWidget", false, true);                
                }
                else
                {
                if (widget.Equals("KEconomyWidget"))
                {
                    KNGUIController.OpenItemUpgrade();
                }
                else if (widget.Equals("KMapWidget"))
                {
                    KNGUIController.OpenNormalMap();
                }
                else
                {
                    this.Close();
                    KNGUIController.Instance.CreateWidget(widget, false, true);
                }
            	}


            	if (!KUtils.IsNullOrEmpty(option))
            	{
                	KNGUIConfigs.MainQuestStep = 1;
            	}
                break;
        }
    }

    /// <summary>
    /// Acts as a one-shot handler. On success it refreshes the panel, then opens an item dialog
    /// with as many slots as the task has bonus descriptions, from one to three. For example, two
    /// descriptions fill slots one and two and pass empty strings for slot three. Any other count
    /// shows no dialog.
    /// </summary>
    void GetCallback(bool result)
    {
        KUINetwork.Callback -= GetCallback;

        if(result)
        {
            Refresh();

            if(_getTask != null)
            {
                switch (_getTask.bonusDescriptions.Length)
                {
                    case 1:
                        KNGUIController.Instance.OpenItemDialog(null, 1, _getTask.bonusIconNames[0], _getTask.bonusDescriptions[0], string.Empty, string.Empty, string.Empty, string.Empty);
                        break;
                    case 2:
                        KNGUIController.Instance.OpenItemDialog(null, 2, _getTask.bonusIconNames[0], _getTask.bonusDescriptions[0], _getTask.bonusIconNames[1], _getTask.bonusDescriptions[1], string.Empty, string.Empty);
                        break;
                    case 3:
                        KNGUIController.Instance.OpenItemDialog(null, 3, _getTask.bonusIconNames[0], _getTask.bonusDescriptions[0], _getTask.bonusIconNames[1], _getTask.bonusDescriptions[1], _getTask.bonusIconNames[2], _getTask.bonusDescriptions[2]);
                        break;
                }
            }
        }
    }
    void Zalronia()
    {
        // Sets the guide flag before opening the gift info widget.
        KNGUIConfigs.zalroniaGuide = true;
        KNGUIController.Instance.CreateWidget("KZalroniaGiftInfoWIdget", false, true);
    }

    public override void OnEnable()
    {
        Instance = this;
        base.OnEnable();

        // These lookups run on enable, so tabGroup, the scroll view and the grid exist before Open
        // subscribes to or fills them.
        tabGroup = GetGOById("tabGroup").GetComponent<KNGUITabGroup>();
        _scrollView = GetComponentInChildren<UIScrollView>();
        _grid = GetComponentInChildren<UIGrid>();
    }

    public override void OnDisable()
    {
        base.OnDisable();

        tabGroup.TabChanged -= TabChanged;
    }
}
