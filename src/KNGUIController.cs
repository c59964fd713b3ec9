/*
 * Creates and tracks NGUI screens at run time. CreateWidget loads a prefab from Resources,
 * instantiates it under one of nine anchor transforms chosen by the widget's pivot, restores the
 * prefab's position and rotation, and records its name in widgetQueue when the widget has
 * returnFlag set. Return walks that queue backwards by closing currWidget, dropping the last entry
 * and recreating the previous screen by name, using the controller's returnFlag so the name is not
 * queued twice. The dialog helpers wrap CreateWidget and cache several widgets in fields so only
 * one of each is open at a time. OnEnable must run before any CreateWidget call, because it finds
 * or creates the anchors and sets the UIRoot manual height.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// NGUI控制类
/// </summary>
[ExecuteInEditMode]
public class KNGUIController : MonoBehaviour
{
    /// <summary>
    /// Instance
    /// </summary>
    public static KNGUIController Instance = null;

    /// <summary>
    /// Login Callback
    /// </summary>
    public static Action<bool> LoginCallback = null;

    /// <summary>
    /// Register Callback
    /// </summary>
    public static Action<bool> RegisterCallback = null;

    /// <summary>
    /// TL
    /// </summary>
    [HideInInspector]
    public Transform anchorTL;

    /// <summary>
    /// T
    /// </summary>
    [HideInInspector]
    public Transform anchorT;

    /// <summary>
    /// TR
    /// </summary>
    [HideInInspector]
    public Transform anchorTR;

    /// <summary>
    /// L
    /// </summary>
    [HideInInspector]
    public Transform anchorL;

    /// <summary>
    /// C
    /// </summary>
    [HideInInspector]
    public Transform anchorC;

    /// <summary>
    /// R
    /// </summary>
    [HideInInspector]
    public Transform anchorR;

    /// <summary>
    /// BL
    /// </summary>
    [HideInInspector]
    public Transform anchorBL;

    /// <summary>
    /// B
    /// </summary>
    [HideInInspector]
    public Transform anchorB;

    /// <summary>
    /// BR
    /// </summary>
    [HideInInspector]
    public Transform anchorBR;

    /// <summary>
    /// 当前的深度(Z)
    /// </summary>
    public float currZ = 0;

    /// <summary>
    /// 当前的层级
    /// </summary>
    public int currDepth = 0;

    /// <summary>
    /// 返回标志
    /// </summary>
    public bool returnFlag = false;

    /// <summary>
    /// 当前界面组件
    /// </summary>
    public KNGUIWidget currWidget = null;

    /// <summary>
    /// IndicatorWidget
    /// </summary>
    [HideInInspector]
    public KIndicatorWidget indicatorWidget = null;

    /// <summary>
    /// DialogWidget
    /// </summary>
    [HideInInspector]
    public KDialogWidget dialogWidget = null;

    /// <summary>
    /// KSelectDialogWidget
    /// </summary>
    [HideInInspector]
    public KSelectDialogWidget selectDialogWidget = null;

    /// <summary>
    /// ItemDialogWidget
    /// </summary>
    [HideInInspector]
    public KItemDialogWidget itemDialogWidget = null;

    /// <summary>
    /// LadderDialogWidget
    /// </summary>
    [HideInInspector]
    public KLadderDialogWidget ladderDialogWidget = null;

    /// <summary>
    /// FirstbuyItem
    /// </summary>
    [HideInInspector]
    public KFirstbuyItem firstBuyItem = null;

    /// <summary>
    /// petLeafItem
    /// </summary>
    [HideInInspector]
    public KPetLeafItem petLeafItem = null;

    /// <summary>
    /// 界面队列
    /// </summary>
    public ArrayList widgetQueue = new ArrayList();

    /// <summary>
    /// 界面队列数量
    /// </summary>
    public int queueCount = 0;

    /// <summary>
    /// UIRoot
    /// </summary>
    private UIRoot _uiRoot = null;

    /// <summary>
    /// height
    /// </summary>
    private string _height = string.Empty;

    #region 方法

    /// <summary>
    /// 创建Widget
    /// </summary>
    public KNGUIWidget CreateWidget(string widgetName, bool cleanFlag = false, bool autoOpen = true)
    {
        // The class runs in edit mode as well, so this guard makes CreateWidget do nothing and
        // return null outside play mode.
        if (Application.isPlaying)
        {
            // If no GameObject exists at WidgetPath/widgetName, null is returned before any queue
            // or currWidget change.
            GameObject prefab = Resources.Load(KNGUIUtils.WidgetPath + "/" + widgetName) as GameObject;
            if (prefab == null)
            {
                return null;
            }

            //缓存原始的状态
            Transform prefabTransform = prefab.transform;
            // Position and rotation are read from the prefab asset before instantiating, because
            // reparenting below keeps world values and would otherwise move the instance.
            Vector3 originPos = prefabTransform.position;
            Quaternion originRot = prefabTransform.rotation;

            // From here prefabTransform is the new instance, while prefab still refers to the
            // asset, so prefab.name below is the asset name without "(Clone)".
            prefabTransform = (Instantiate(prefab) as GameObject).transform;
            // The prefab root must carry a KNGUIWidget, because its pivot is read on the next
            // line.
            KNGUIWidget widget = prefabTransform.GetComponent<KNGUIWidget>();
            // Each of the nine UIWidget pivot values maps to the anchor of the same name that
            // OnEnable found or created.
            switch (widget.pivot)
            {
                case UIWidget.Pivot.TopLeft:
                    prefabTransform.parent = anchorTL;
                    break;
                case UIWidget.Pivot.Top:
                    prefabTransform.parent = anchorT;
                    break;
                case UIWidget.Pivot.TopRight:
                    prefabTransform.parent = anchorTR;
                    break;
                case UIWidget.Pivot.Left:
                    prefabTransform.parent = anchorL;
                    break;
                case UIWidget.Pivot.Center:
                    prefabTransform.parent = anchorC;
                    break;
                case UIWidget.Pivot.Right:
                    prefabTransform.parent = anchorR;
                    break;
                case UIWidget.Pivot.BottomLeft:
                    prefabTransform.parent = anchorBL;
                    break;
                case UIWidget.Pivot.Bottom:
                    prefabTransform.parent = anchorB;
                    break;
                case UIWidget.Pivot.BottomRight:
                    prefabTransform.parent = anchorBR;
                    break;
            }
            // Assigning parent keeps world scale, so scale is reset to one to match the anchor.
            prefabTransform.localScale = Vector3.one;

            //恢复prefab位置和方向（有时prefab被拖到scene会改变原有位置状态）
            prefabTransform.localPosition = originPos;
            // The prefab's stored world values are used as local offsets from the anchor: a prefab
            // saved at (0, 120, 0) ends up 120 units above its anchor.
            prefabTransform.localRotation = originRot;

            // The history is cleared when cleanFlag is set, or when KMainWidget opens during
            // normal navigation, which makes the main screen the root of the back history;
            // reaching KMainWidget through Return keeps the queue.
            if (cleanFlag || (!returnFlag && prefab.name.Equals("KMainWidget")))
            {
                widgetQueue.Clear();
            }

            // Only widgets with returnFlag set become currWidget and enter the history; other
            // widgets, such as dialogs, leave currWidget unchanged.
            if (widget.returnFlag)
            {
                // During Return the target name is already the last queue entry, so it is not
                // added a second time.
                if (!returnFlag)
                {
                    widgetQueue.Add(prefab.name);
                }
                currWidget = widget;
            }

            // Callers pass autoOpen false when they call a typed Open with content themselves, as
            // the dialog helpers below do.
            if (autoOpen)
            {
                widget.Open();
            }

            if (widget.statistical)
            {
                // Widgets flagged statistical report their requested name to KPlatform each time
                // they are created.
                KPlatform.Instance.OpenUiEvent(widgetName);
            }

            return widget;
        }
        return null;
    }

    /// <summary>
    /// 返回
    /// </summary>
    public void Return()
    {
        //更改成队列形式
        if (widgetQueue.Count > 1)
        {
            // With at least two entries the last one is the current screen. For [KMainWidget,
            // KMapWidget, KEconomyWidget]: the economy widget is closed and removed, leaving
            // [KMainWidget, KMapWidget], then KMapWidget is recreated and, because returnFlag is
            // true, not re-added.
            if (currWidget != null && currWidget.returnFlag)
            {
                // returnFlag is set only when the current widget is in the history, which tells
                // CreateWidget not to queue the target again.
                returnFlag = true;
            }
            if (currWidget != null)
            {
                CloseCurrWidget();
                // The last entry is removed on the assumption that it names currWidget.
                widgetQueue.RemoveAt(widgetQueue.Count - 1);
            }

            string name = (string)widgetQueue[widgetQueue.Count - 1];
            // "(Clone)" is stripped so the name matches the Resources path that CreateWidget
            // loads.
            name = name.Replace("(Clone)", "");
            Type type = Type.GetType(name);
            object widget = CreateWidget(name, false, true);
            // If the prefab could not be loaded, CreateWidget returns null and currWidget becomes
            // null.
            currWidget = (KNGUIWidget)widget;

            // Reset so later ordinary CreateWidget calls record history again.
            returnFlag = false;
            KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "returnEffect");
        }
        else if (KIGameMode.Instance.isInGame)
        {
            // With one entry and no screen behind it, Return only acts in game: it closes the
            // current widget and empties the queue.
            CloseCurrWidget();
            widgetQueue.RemoveAt(widgetQueue.Count - 1);
        }
    }

    /// <summary>
    /// 关闭当前界面
    /// </summary>
    public void CloseCurrWidget()
    {
        // Callers depend on currWidget having been set by an earlier CreateWidget of a returnFlag
        // widget.
        currWidget.Close();
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void ExitGame(bool resultFlag = false)
    {
        // The low-HP effect is removed before any end screen is created.
        KGameTLWidget.Instance.DestroyHPLowFx();
        //在新手关失败
        if (KLevelManager.Instance.loadLevelName.Length < 9)
        {
            // A level name shorter than 9 characters, for example 8, opens the revive widget
            // instead of the end screen.
            CreateWidget("KReviveAndroidWidget", false, true);
        }
        //游戏结束
        else if (resultFlag)
        {
            // Whether resultFlag is true or false, the widget opened here is KParentGameEndWidget.
            CreateWidget("KParentGameEndWidget", false, true);
        }
        else
        {
            CreateWidget("KParentGameEndWidget", false, true);
        }
    }

    /// <summary>
    /// 打开进度指示器
    /// </summary>
    public void OpenIndicator()
    {
        // The cached field keeps one indicator at a time; CheckIndicator closes it and clears the
        // field so the next call creates a new one.
        if (indicatorWidget == null)
        {
            indicatorWidget = CreateWidget("KIndicatorWidget", false, true) as KIndicatorWidget;
        }
    }

    /// <summary>
    /// 检测进度指示器
    /// </summary>
    public void CheckIndicator()
    {
        if (indicatorWidget != null)
        {
            indicatorWidget.Close();
            indicatorWidget = null;
        }
    }

    public void OpenGetGiftDialog(string content, Action clickOkAction = null, string title = "领取", bool needRetry = false)
    {
        // This dialog is not cached in a field, so repeated calls stack separate dialogs.
        KGetGiftDialogWidget kGetGiftDialogWidget = CreateWidget("KGetGiftDialogWidget", false, false) as KGetGiftDialogWidget;
        if (kGetGiftDialogWidget != null)
        {
            // needRetry is a static on the widget type, so each call overwrites the value seen by
            // every instance.
            KGetGiftDialogWidget.needRetry = needRetry;
            kGetGiftDialogWidget.Open(content, title);
            if (clickOkAction != null)
            {
                // The action is added to a newly created instance, so handlers do not pile up
                // across calls.
                kGetGiftDialogWidget.ClickOkAction += clickOkAction;
            }
        }
    }
    public void OpenRouteDialog(KMission mission, bool target)
    {
        KRouteUnCompleteWidget kRouteUnCompleteWidget = CreateWidget("KRouteUnCompleteWidget", false, true) as KRouteUnCompleteWidget;
        if (kRouteUnCompleteWidget)
        {
            // Created with autoOpen true, then filled by Init with the mission and target.
            kRouteUnCompleteWidget.Init(mission, target);
        }
    }

    public void OpenExchangeDialog(string content = "", Action clickOkAction = null, string title = "兑换", bool needRetry = false)
    {
        KExchangDialogWidget kExchangDialogWidget = CreateWidget("KExchangDialogWidget", false, false) as KExchangDialogWidget;
        if (kExchangDialogWidget != null)
        {
            KExchangDialogWidget.needRetry = needRetry;
            kExchangDialogWidget.Open(content, title);
            if (clickOkAction != null)
            {
                kExchangDialogWidget.ClickOkAction += clickOkAction;
            }
        }
    }

    /// <summary>
    /// 打开弹框（一次只能打开一次）
    /// </summary>
    /// <param name="content">内容</param>
    /// <param name="clickOkAction">科按点击事件</param>
    /// <param name="title">科按文字</param>
    /// <param name="needRetry">是否需要二次点击</param>
    public void OpenDialog(string content, Action clickOkAction = null, string title = "知道了", bool needRetry = false, float z = 0)
    {
        // While a dialog is cached, later calls are ignored entirely, including their content and
        // action.
        if (dialogWidget == null)
        {
            // Set before creation; CheckDialog reads this static to decide whether the cached
            // dialog is closed.
            KDialogWidget.needRetry = needRetry;
            dialogWidget = CreateWidget("KDialogWidget", false, false) as KDialogWidget;
            if (dialogWidget != null)
            {
                dialogWidget.Open(content, title);
                if (clickOkAction != null)
                {
                    dialogWidget.ClickOkAction += clickOkAction;
                }
            }
        }
    }

    public void OpenPetLeaf()
    {
        if (petLeafItem == null)
        {
            petLeafItem = CreateWidget("KPetLeafItem", false, true) as KPetLeafItem;
            // dialogOpen runs only when the widget is newly created, not on repeated calls while
            // it is cached.
            petLeafItem.dialogOpen();
        }
    }

    public void OpenBuyAdDialog()
    {
        // Goes through the static Instance rather than this; the result is not cached, so each
        // call creates another widget.
        Instance.CreateWidget("KDiscardADDialog", false, true);
    }

    /// <summary>
    /// 检测弹框（需要二次点击）
    /// </summary>
    public void CheckDialog()
    {
        // Only a dialog opened with needRetry true is closed here; one opened with false stays
        // open and stays cached.
        if (dialogWidget != null && KDialogWidget.needRetry)
        {
            dialogWidget.Close();
            dialogWidget = null;
        }
    }

    public void OpenSelectDialog(string content, Action clickOkAction)
    {
        if (selectDialogWidget == null)
        {
            // Same one-at-a-time caching as OpenDialog, using selectDialogWidget.
            selectDialogWidget = CreateWidget("KSelectDialogWidget", false, false) as KSelectDialogWidget;
            if (selectDialogWidget != null)
            {
                selectDialogWidget.Open(content);
                if (clickOkAction != null)
                {
                    selectDialogWidget.ClickOkAction += clickOkAction;
                }
            }
        }
    }

    /// <summary>
    /// 打开签到弹框
    /// </summary>
    /// <param name="clickOkAction"></param>
    public void OpenDailySignDilog(Action clickOkAction, int count, string icon1, string name1, string icon2 = "", string name2 = "", string icon3 = "", string name3 = "")
    {
        // Unlike the reward and item dialogs, this neither checks nor sets itemDialogWidget, so it
        // opens even when another item dialog is cached.
        KItemDialogWidget kItemDialogWidget = CreateWidget("KItemDialogWidget", false, false) as KItemDialogWidget;
        if (kItemDialogWidget != null)
        {
            kItemDialogWidget.Open("恭喜您获得了", count, icon1, name1, icon2, name2, icon3, name3);

            // The coin sound is loaded from Resources and played on each open.
            KSoundManager.PlayAudio(Resources.Load("Sounds/Effect/bigGoldCoin") as AudioClip);

            if (clickOkAction != null)
            {
                kItemDialogWidget.ClickOkAction += clickOkAction;
            }
        }
    }

    public void OpenRewardDialog(Action clickOkAction, string content, int count, string icon1, string name1, string icon2 = "", string name2 = "", string icon3 = "", string name3 = "")
    {
        // OpenRewardDialog and both OpenItemDialog overloads share itemDialogWidget, so while any
        // of them has a dialog cached the others do nothing until the field is set back to null.
        if (itemDialogWidget == null)
        {
            itemDialogWidget = CreateWidget("KItemDialogWidget", false, false) as KItemDialogWidget;
            if (itemDialogWidget != null)
            {
                itemDialogWidget.Open(content, count, icon1, name1, icon2, name2, icon3, name3);

                KSoundManager.PlayAudio(Resources.Load("Sounds/Effect/bigGoldCoin") as AudioClip);

                if (clickOkAction != null)
                {
                    itemDialogWidget.ClickOkAction += clickOkAction;
                }
            }
        }
    }

    /// <summary>
    /// This overload uses a fixed heading text; the one that takes content is told apart by its
    /// second parameter, a string instead of an int.
    /// </summary>
    public void OpenItemDialog(Action clickOkAction, int count, string icon1, string name1, string icon2 = "", string name2 = "", string icon3 = "", string name3 = "")
    {
        if (itemDialogWidget == null)
        {
            itemDialogWidget = CreateWidget("KItemDialogWidget", false, false) as KItemDialogWidget;
            if (itemDialogWidget != null)
            {
                itemDialogWidget.Open("恭喜您获得了", count, icon1, name1, icon2, name2, icon3, name3);

                KSoundManager.PlayAudio(Resources.Load("Sounds/Effect/bigGoldCoin") as AudioClip);

                if (clickOkAction != null)
                {
                    itemDialogWidget.ClickOkAction += clickOkAction;
                }
            }
        }
    }

    public void OpenBuyDialog(string content, Action clickOkAction = null, string title = "购买", bool needRetry = false,float z = 0)
    {
        // Not cached: each call creates and opens a new buy dialog, then sets its content and
        // title.
        KBuyDialogWidget KBuyDialogWidget = CreateWidget("KBuyDialogWidget", false, true) as KBuyDialogWidget;
        if (KBuyDialogWidget)
        {
            KBuyDialogWidget.Open(content, title);
            if (clickOkAction != null)
            {
                KBuyDialogWidget.ClickOkAction += clickOkAction;
            }
        }
    }

    public void OpenMileMissionRewardDialog(int missionIndex)
    {
        KProcessSystemDialogWidget kProcessSystemDialogWidget = CreateWidget("KProcessSystemDialogWidget", false, true) as KProcessSystemDialogWidget;
        if (kProcessSystemDialogWidget)
        {
            // The mission index is handed to InitReward after the widget opens.
            kProcessSystemDialogWidget.InitReward(missionIndex);
        }
    }

    public void OpenItemDialog(Action clickOkAction, string content, int count, string icon1, string name1, string icon2 = "", string name2 = "", string icon3 = "", string name3 = "")
    {
        if (itemDialogWidget == null)
        {
            itemDialogWidget = CreateWidget("KItemDialogWidget", false, false) as KItemDialogWidget;
            if (itemDialogWidget != null)
            {
                itemDialogWidget.Open(content, count, icon1, name1, icon2, name2, icon3, name3);

                KSoundManager.PlayAudio(Resources.Load("Sounds/Effect/bigGoldCoin") as AudioClip);

                if (clickOkAction != null)
                {
                    itemDialogWidget.ClickOkAction += clickOkAction;
                }
            }
        }
    }

    /// <summary>
    /// 打开天梯弹框
    /// </summary>
    public void OpenLadderDialog(string aboutString = "进入天梯前给自己取一个名字吧", string buttonString = "确认创建")
    {
        if (ladderDialogWidget == null)
        {
            ladderDialogWidget = CreateWidget("KLadderDialogWidget", false, false) as KLadderDialogWidget;
            if (ladderDialogWidget != null)
            {
                // The ladder dialog is created closed and opened with the two texts; repeated
                // calls are ignored while it is cached.
                ladderDialogWidget.Open(aboutString, buttonString);
            }
        }
    }

    /// <summary>
    /// 打开首次购买冲击
    /// </summary>
    public void OpenFirstBuyDialog()
    {
        if (firstBuyItem == null)
        {
            firstBuyItem = CreateWidget("KFirstbuyItem", false, true) as KFirstbuyItem;
        }
    }

    /// <summary>
    /// 打开新手礼包
    /// </summary>
    /// <param name="index"></param>
	public void OpenGift(int index)
    {
        // Index 3 opens KFavourableWidget and passes no index; any other value is passed to
        // KgiftBagWidget.Open.
        if (index == 3)
        {
            KFavourableWidget kFavourableWidget2 = Instance.CreateWidget("KFavourableWidget", false, true) as KFavourableWidget;
        }
        else
        {
            KgiftBagWidget kNewUserSocket = Instance.CreateWidget("KgiftBagWidget", false, false) as KgiftBagWidget;
            if (kNewUserSocket != null)
            {
                kNewUserSocket.Open(index);
            }
        }
    }

    /// <summary>
    /// 打开金币商店
    /// </summary>
    public static void OpenCoin()
    {
        // The static shop entries differ only in tab index: OpenItemUpgrade 0, OpenLife 1,
        // OpenCoin 2, OpenGem 3.
        Instance.OpenEconomy(2);
    }

    /// <summary>
    /// 打开钻石商店
    /// </summary>
    public static void OpenGem()
    {
        Instance.OpenEconomy(3);
    }

    /// <summary>
    /// 打开生命力商店
    /// </summary>
    public static void OpenLife()
    {
        Instance.OpenEconomy(1);
    }

    /// <summary>
    /// 打开道具提升商店
    /// </summary>
    public static void OpenItemUpgrade()
    {
        Instance.OpenEconomy(0);
    }

    public static void OpenNormalMap()
    {
        // The current widget is closed first, so Instance must already have a currWidget.
        Instance.CloseCurrWidget();
        Instance.CreateWidget("KMapWidget", false, true);
    }
    /// <summary>
    /// 打开商业体系
    /// </summary>
    /// <param name="tab"></param>
    private void OpenEconomy(int tab)
    {
        // The name is tested with Contains so "KEconomyWidget(Clone)" matches; if the shop is
        // already showing, only its tab changes, with true as the second ClickTab argument instead
        // of false.
        if (currWidget.name.Contains("KEconomyWidget"))
        {
            (currWidget as KEconomyWidget).tabGroup.ClickTab(tab, true);
        }
        else
        {
            // Otherwise the current screen closes and a new shop opens on the requested tab.
            CloseCurrWidget();
            KEconomyWidget kEconomyWidget = CreateWidget("KEconomyWidget", false, true) as KEconomyWidget;
            if (kEconomyWidget != null)
            {
                kEconomyWidget.tabGroup.ClickTab(tab, false);
            }
        }
    }
    /// <summary>
    /// 打开游戏内引导
    /// </summary>
    /// <param name="content"></param>
    /// <param name="triggerFlag"></param>
    /// <param name="clickAction"></param>
    public void OpenGameGuide(string content, bool triggerFlag = false, bool isTop = false, Action<GameObject> clickAction = null, bool checkBarMark = false, bool healthBarMark = false)
    {
        // isTop chooses the top or bottom guide prefab; both receive the same content, trigger
        // flag and click action.
        if (isTop)
        {
            KGameGuideWidgetT kGameGuideWidgetT = CreateWidget("KGameGuideWidgetT", false, false) as KGameGuideWidgetT;
            if (kGameGuideWidgetT != null)
            {
                kGameGuideWidgetT.Open(content, triggerFlag, clickAction);
            }
        }
        else
        {
            KGameGuideWidgetB kGameGuideWidgetB = CreateWidget("KGameGuideWidgetB", false, false) as KGameGuideWidgetB;
            if (kGameGuideWidgetB != null)
            {
                kGameGuideWidgetB.Open(content, triggerFlag, clickAction);
            }
        }

        // The hand hints are added independently of whether the guide widget was created.
        if (checkBarMark)
        {
            KGameBWidget.Instance.AddHand();
        }

        if (healthBarMark)
        {
            KGameTLWidget.Instance.AddHand();
        }
    }

    /// <summary>
    /// 打开游戏内引导2
    /// </summary>
    /// <param name="content"></param>
    /// <param name="triggerFlag"></param>
    /// <param name="clickAction"></param>
    public void OpenGameGuide2(string content, Vector3 position, bool triggerFlag = false, Action<GameObject> clickAction = null)
    {
        KGameGuideWidgetB kGameGuideWidgetB = CreateWidget("KGameGuideWidgetB", false, false) as KGameGuideWidgetB;
        if (kGameGuideWidgetB != null)
        {
            kGameGuideWidgetB.Open(content, triggerFlag, clickAction);
        }

        // The implicit Unity bool check skips the hand when the instance is null or destroyed.
        if (KGameTWidget.Instance)
        {
            KGameTWidget.Instance.AddHandForEgg(position);
        }
    }

    public static void OpenZalroniaWeb(int type, int money = 1000)
    {
        // Type 1002 sends only the type; every other type also sends money, which defaults to
        // 1000.
        if (type == 1002)
        {
            KPlatform.Instance.OpenWebView("http://dev.webshop.example/index.php?type=" + type);
        }
        else
        {
            KPlatform.Instance.OpenWebView("http://dev.webshop.example/index.php?money=" + money + "&type=" + type);
        }
    }

    #endregion

    #region Mono方法

    public virtual void OnEnable()
    {
        // Each anchor is looked up by child name and created only when missing, so enabling again
        // reuses existing anchors instead of adding duplicates.
        CheckAnchor(ref anchorTL, transform, "AnchorTL", UIAnchor.Side.TopLeft);
        CheckAnchor(ref anchorT, transform, "AnchorT", UIAnchor.Side.Top);
        CheckAnchor(ref anchorTR, transform, "AnchorTR", UIAnchor.Side.TopRight);
        CheckAnchor(ref anchorL, transform, "AnchorL", UIAnchor.Side.Left);
        CheckAnchor(ref anchorC, transform, "AnchorC", UIAnchor.Side.Center);
        CheckAnchor(ref anchorR, transform, "AnchorR", UIAnchor.Side.Right);
        CheckAnchor(ref anchorBL, transform, "AnchorBL", UIAnchor.Side.BottomLeft);
        CheckAnchor(ref anchorB, transform, "AnchorB", UIAnchor.Side.Bottom);
        CheckAnchor(ref anchorBR, transform, "AnchorBR", UIAnchor.Side.BottomRight);

        // A KNGUIUtils.H of 0 means the screen height is used; otherwise H is truncated, so 640.7
        // becomes 640.
        if (KNGUIUtils.H == 0)
        {
            GetComponent<UIRoot>().manualHeight = Screen.height;
        }
        else
        {
            GetComponent<UIRoot>().manualHeight = (int)KNGUIUtils.H;
        }
        
        // The UIRoot and its manual height as text are cached after the height is set, so _height
        // matches the value assigned above.
        _uiRoot = GetComponent<UIRoot>();
        _height = _uiRoot.manualHeight.ToString();
    }

    void OnGUI()
    {
    }

    #endregion


    #region 静态方法

    private static void CheckAnchor(ref Transform obj, Transform parent, string name, UIAnchor.Side side)
    {
        // Transform.Find with a plain name searches direct children only, so an anchor nested
        // deeper is not found and a new one is created.
        obj = parent.Find(name);
        if (obj == null)
        {
            obj = KNGUIUtils.CreateAnchor(parent, side);
        }
    }
    #endregion
}
