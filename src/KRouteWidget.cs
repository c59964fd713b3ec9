/*
 * Shows a vertically scrollable map of mileage missions, laid out in repeated loops, and marks
 * each point as locked, unlocked or done from the player's total distance. Open gathers the UI
 * references and works out how many loops to build from the mission list and the distance. It then
 * builds the points, sizes the map and places the player marker with SetRoute. When the static
 * IsGameEnd flag was set before Open, Update animates the marker from the recorded distance up to
 * the current total, scrolling the map and playing unlock and done effects, and then shows queued
 * rewards. Tapping a point opens a detail dialog once any open dialog has finished its close
 * animation.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// 历程界面控制类，负责整个完成过程
/// </summary>
public class KRouteWidget : KNGUIWidget
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awoken widget.
	/// </summary>
	public static KRouteWidget Instance;
	/// <summary>
	/// One clickable mission node. Its route slider fills from minDistance (this mission's target)
	/// to maxDistance (the next mission's target), and index is the loop number mod 10, used to
	/// pick textures.
	/// </summary>
	public class MissionPoint
	{
		public Transform      point;
		public UISlider       route;
		public int            minDistance;
		public int            maxDistance;
		public int            index;
		public UITexture      texture;
	}
	/// <summary>
	/// Total distance captured when the game-end flag is set; during the end animation Update
	/// advances it each frame toward the current total.
	/// </summary>
	static int  _lastDistance;
	/// <summary>
	/// Write-only property. Setting it to true snapshots the current total into both _lastDistance
	/// and the config's unlockDistance, so SetRoute can tell which points were first passed during
	/// the animation.
	/// </summary>
	public static bool IsGameEnd
	{
		set
		{
			_isGameEnd = value;
			if (value)
			{
                _lastDistance = KGameTempData.Instance.totalDistance;
				//游戏刚结束，更新历程数据，备份已解锁部分
				KRouteWidgetCfg.unlockDistance = _lastDistance;
			}
		}
	}
	static bool  _isGameEnd = false;
	/// <summary>
	/// The map must move more than this many units before CheckMP runs again; it also widens the
	/// range for reactivating hidden points, so they do not flicker at the edge.
	/// </summary>
	private float _checkStep = 20f;
    public  KRouteWidgetCfg cfg;
    MissionPoint[]                   _points;
	ArrayList                        _rewardMissions = new ArrayList();
	ArrayList                        _unlockMissions = new ArrayList();
	/// <summary>
	/// Zero-based index of the last loop built; the point count is (_loopCount + 1) *
	/// cfg.missionPointCount.
	/// </summary>
	int                              _loopCount;
	/// <summary>
	/// Map y computed by SetRoute to follow the marker, clamped between _mapMin and -HalfH.
	/// </summary>
	float                            _currY;
	/// <summary>
	/// Index into both _points and _missions, parsed from the clicked node's name.
	/// </summary>
	int                              _clickedMP;
	Transform                        _map;
	BoxCollider                      _dragCollider;
	/// <summary>
	/// True while the game-end route animation runs; it blocks dragging and drives Update.
	/// </summary>
	bool                             _animFlag;
	float                            _lastCheckY;
	KMission[]                       _missions;
	int                              _distance;
	/// <summary>
	/// Set by a click so that CloseDialogComplete reopens a dialog for the new point after the old
	/// one closes.
	/// </summary>
	bool                             _openDialogFlag;
	KShopProduct                     _completeProduct;
	Transform                        _my;
	/// <summary>
	/// Last user level seen; the integer part is the level and the fraction is experience progress.
	/// </summary>
	float                            _level;
	/// <summary>
	/// Lowest y the map may reach, where its top edge meets the top of the screen.
	/// </summary>
	float                            _mapMin;
    /*UI键名*/
    Transform       _levelBg;
    UILabel         _levelLabel;
    UILabel         _expLabel;
    UISlider        _expPB;
	UILabel			_distanceLabel;
	GameObject      _starButton;
	UILabel			_starLabel;
    GameObject      _returnButton;

    GameObject      _completeBgCloseButton;
    Transform       _completeBg;
    UILabel         _descLabelC;
	UILabel			_contentLabelC;

    Transform       _uncompleteBg;
    UILabel         _descLabelUC;
    UISprite        _icon1;
    UISprite        _icon2;
    UILabel         _countLabel1;
    UILabel         _countLabel2;
    GameObject      _completeButton;
    Transform       _borderL;
    Transform       _borderR;
    Transform       _borderT;
    Transform       _borderB;
    UILabel         _progressLabel;
    UISprite        _priceSprite;
    UILabel         _priceLabel;
    UILabel         _currentdisLabel;
    Transform       _myC;

	/// <summary>
	/// Distance shown in the marker bubble during the animation, capped at
	/// KGameEndWidget.currentDistance.
	/// </summary>
	int             _currDis;

    public override void Open()
    {
        base.Open();

        //获取当前公里
        _distance = KGameTempData.Instance.totalDistance;
        // The current distance is reported to the mission manager before the mileage list is read.
        KMissionManager.Instance.ProcessMileageEvent1(_distance);

        //获取公里列表
        _missions = KMissionManager.Instance.GetMileage();

        cfg = KRouteWidgetCfg.Instance;

		//map底图
		_map = GetGOById("map").transform;

        /*获取UI*/
        _levelBg = GetGOById("levelBg").transform;
        _levelLabel = GetGOById("levelLabel").GetComponent<UILabel>();
        _expLabel = GetGOById("expLabel").GetComponent<UILabel>();
        _expPB = GetGOById("expPB").GetComponent<UISlider>();
		_distanceLabel = GetGOById("distanceLabel").GetComponent<UILabel>();

		_starButton = GetGOById("starButton");
		_starLabel = GetGOById("starLabel").GetComponent<UILabel>();

        _returnButton = GetGOById("returnButton");

        _completeBgCloseButton = GetGOById("closeButton");
        _completeBg = GetGOById("completeBg").transform;
        _descLabelC = GetGOById("descLabelC").GetComponent<UILabel>();
		_contentLabelC = GetGOById("contentLabelC").GetComponent<UILabel>();

        _uncompleteBg = GetGOById("uncompleteBg").transform;
        _descLabelUC = GetGOById("descLabelUC").GetComponent<UILabel>();
        _icon1 = GetGOById("icon1").GetComponent<UISprite>();
        _countLabel1 = GetGOById("countLabel1").GetComponent<UILabel>();
        _icon2 = GetGOById("icon2").GetComponent<UISprite>();
        _countLabel2 = GetGOById("countLabel2").GetComponent<UILabel>();
        _completeButton = GetGOById("completeButton");
        _borderB = GetGOById("borderB").transform;
        _borderL = GetGOById("borderL").transform;
        _borderR = GetGOById("borderR").transform;
        _borderT = GetGOById("borderT").transform;
        _progressLabel = GetGOById("progressLabel").GetComponent<UILabel>();
        _priceSprite = GetGOById("priceSprite").GetComponent<UISprite>();
        _priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();

        // Product priced on the complete button and bought by ClickComplete.
        _completeProduct = KShop.Instance.GetProductByID(5503);

		//输入当前公里
        _distanceLabel.text = _distance + "米";

		// Star counter reads "completed/total".
		_starLabel.text = KMissionManager.Instance.GetCompleteMileageCount().ToString() + "/" + _missions.Length;

        //调整窗口位置
        _levelBg.localPosition = new Vector3(-KNGUIUtils.HalfW + 45, KNGUIUtils.HalfH - 65);
        _starButton.transform.localPosition = new Vector3(KNGUIUtils.HalfW - 107, KNGUIUtils.HalfH - 70);
        _returnButton.transform.localPosition = new Vector3(-KNGUIUtils.HalfW + 75, -KNGUIUtils.HalfH + 70);

        //添加返回事件
        UIEventListener.Get(_returnButton).onClick += ClickReturn;
        UIEventListener.Get(_completeButton).onClick += ClickComplete;


        // Border strips sit one unit outside each screen edge and are stretched to the full screen
        // width or height.
        _borderB.localPosition = new Vector3(0, -KNGUIUtils.HalfH - 1);
        _borderL.localPosition = new Vector3(-KNGUIUtils.HalfW - 1, 0);
        _borderR.localPosition = new Vector3(KNGUIUtils.HalfW + 1, 0);
        _borderT.localPosition = new Vector3(0, KNGUIUtils.HalfH + 1);
        _borderB.GetComponent<UITexture>().width = (int)KNGUIUtils.W;
        _borderT.GetComponent<UITexture>().width = (int)KNGUIUtils.W;
        _borderL.GetComponent<UITexture>().height = (int)KNGUIUtils.H;
        _borderR.GetComponent<UITexture>().height = (int)KNGUIUtils.H;

        _priceLabel.text = _completeProduct.currentPrice.ToString();
        KNGUIUtils.SetPriceSprite(ref _priceSprite, _completeProduct.currMoneyType);

        UIEventListener.Get(_completeBgCloseButton).onClick += CloseCompleteDialog;

        //计算当前处于第几个loop
		_map.localPosition = new Vector3(0f, -KNGUIUtils.HalfH);
        // Each loop covers 16 missions, and the default is the last full loop. Otherwise the first
        // loop j whose last mission (index j*16-1) has a target at or above the distance sets
        // _loopCount to j-1. Example: with 48 missions, if mission 15 is below the distance but
        // mission 31 is not, _loopCount is 1 and two loops are built.
        _loopCount = Mathf.Max(0, _missions.Length / 16 - 1);
        for (int i = _missions.Length / 16, j = 1; j < i; j++)
        {
            if (_missions[j * 16 - 1].targetMile >= _distance)
            {
                _loopCount = j - 1;
                break ;
            }
        }
		// Order matters here: InitMap creates _my and _dragCollider, which SetRoute and the
		// game-end branch use.
		CreateMissionPoint();
        InitMap();
        CheckMP();
		// After a game ends, dragging is disabled and the route starts from the recorded distance
		// so that Update can animate it. Otherwise the route jumps to the current distance and any
		// rewards queued by SetRoute are shown at once.
		if (_isGameEnd)
		{
			KSoundManager.PlayInterlude(Resources.Load(KNGUIUtils.UISoundPath + "routeGo") as AudioClip, true);
			_animFlag = true;
            _dragCollider.enabled = false;
			SetRoute(_lastDistance);
		}
		else
		{
			SetRoute(_distance);
            CheckReward();
		}
    }

    public override void Close()
    {
        // The handlers are removed so that a later Open does not subscribe them twice.
        base.Close();

        //移除返回事件
        UIEventListener.Get(_returnButton).onClick -= ClickReturn;
        UIEventListener.Get(_completeButton).onClick -= ClickComplete;
        UIEventListener.Get(_completeBgCloseButton).onClick -= CloseCompleteDialog;
    }

    /// <summary>
    /// 创建路程点
    /// </summary>
    void CreateMissionPoint()
    {
        // For each loop, walks cfg.points shifted up by loop * loopLength. Decorative points
        // (isUseless) get only a texture. The others become MissionPoints numbered loop *
        // missionPointCount plus the count of mission points seen so far in that loop.
        _points = new MissionPoint[(_loopCount + 1) * cfg.missionPointCount];
        //循环添加路线
        for (int i = 0; i <= _loopCount; i++)
        {
            int normalCount = 0;
            int missionIndex = i % 10;
            // Loops cycle in tens: the tenth loop of each ten uses lock texture 3 and the rest
            // cycle 0, 1, 2. Example: loop 4 gives 1, and loop 19 gives 3.
            int lockIndex = i % 10 == 9 ? 3 : i % 10 % 3;
            for (int j = 0; j < cfg.points.Length; j++)
            {
                KRouteWidgetCfg.Point p = cfg.points[j];
                Transform parent = KNGUIUtils.CreateTransform(_map, string.Empty, false, p.pos.x, p.pos.y + i * cfg.loopLength, 0f);
                // A second transform at the same spot becomes the "lock" overlay child, which
                // UnLockMP later finds by that name.
                Transform child = KNGUIUtils.CreateTransform(_map, string.Empty, false, p.pos.x, p.pos.y + i * cfg.loopLength, 0f);
                UITexture tp = parent.gameObject.AddComponent<UITexture>();
                UITexture l = child.gameObject.AddComponent<UITexture>();
                child.parent = parent;
                child.name = "lock";
                if (cfg.points[j].isUseless)
                {
                    KNGUIUtils.SetTexture(ref tp, p.textureName, true);
                    tp.depth = 1;
                }
                else
                {
                    MissionPoint point = new MissionPoint();
                    int index = i * cfg.missionPointCount + normalCount;
                    // The node is named by its index so that ClickMP can parse it back.
                    parent.name = index.ToString();
                    point.point = parent;
                    tp.depth = 6;
                    point.texture = tp;
                    KNGUIUtils.SetTexture(ref l, cfg.lockMission, true);
                    l.depth = 7;
                    point.minDistance = _missions[index].targetMile;

                    GameObject routePrefab;
                    if (p.isLong)
                    {
                        routePrefab = cfg.longRoutePrefab;
                    }
                    else
                    {
                        routePrefab = cfg.shortRoutePrefab;
                    }
                    point.route = KNGUIUtils.CreateModel(routePrefab, Vector3.zero, new Vector3(0, 0, p.angle), Vector3.one, parent).GetComponent<UISlider>();
                    point.route.foregroundWidget.depth = 3;
                    point.route.backgroundWidget.depth = 2;
                    // maxDistance is the next mission's target; the last mission uses its own
                    // target.
                    if (_missions.Length > index + 1)
                    {
                        point.maxDistance = _missions[index + 1].targetMile;
                    }
                    else
                    {
                        point.maxDistance = _missions[index].targetMile;
                    }

                    Transform labelRoot = KNGUIUtils.CreateTransform(parent, string.Empty, false, cfg.labelOffset.x, cfg.labelOffset.y, 0);
                    //创建信息标签背景
                    UITexture labelBg    = labelRoot.gameObject.AddComponent<UITexture>();
                    labelBg.depth = 4;
                    //创建信息标签
                    KNGUILabel label = KNGUIUtils.CreateModel(cfg.label, Vector3.zero, Vector3.zero, Vector3.one, labelRoot).GetComponent<KNGUILabel>();
                    label.label.depth = 5;
                    label.label.text = _missions[index].missionName;
                    // Points 5 and 10 in the config list use the special label background and
                    // style.
                    if (j == 5 || j == 10)
                    {
                        KNGUIUtils.SetTexture(ref labelBg, cfg.specialLabelBg, true);
                        label.styleIndex = cfg.specialLabelStyle;
                    }
                    else
                    {
                        KNGUIUtils.SetTexture(ref labelBg, cfg.normalLabelBg, true);
                        label.styleIndex = cfg.normalLabelStyle;
                    }
                    label.label.width = labelBg.width;
                    //保存
                    _points[index] = point;
                    point.index = missionIndex;
                    // Each point starts with its locked texture; DoneMP replaces it later.
                    KNGUIUtils.SetTexture(ref point.texture, KRouteWidgetCfg.Instance.SetLockTexture(lockIndex), true);

                    normalCount++;
                }
                // Every node gets a collider sized to its texture, but only mission points receive
                // click handlers.
                BoxCollider bc = parent.gameObject.AddComponent<BoxCollider>();
                bc.size = new Vector3(tp.width, tp.height);
                if (!p.isUseless)
                {
                    UIEventListener.Get(parent.gameObject).onClick += ClickMP;
                }
            }
        }
    }

    /// <summary>
    /// Sizes the map sprite to loopLength * loops + mapCompensation and clips the panel to the
    /// screen. It adds vertical momentum dragging kept inside the panel, and creates the player
    /// marker with a hidden distance bubble above it.
    /// </summary>
    void InitMap()
    {
        UISprite spriteComponent = _map.GetComponent<UISprite>();
        _dragCollider = _map.GetComponent<BoxCollider>();
        UIPanel panel = transform.Find("Panel").GetComponent<UIPanel>();

        spriteComponent.height = cfg.loopLength * (_loopCount + 1) + cfg.mapCompensation;
        spriteComponent.width = (int)KNGUIUtils.W;
        _dragCollider.size = new Vector3(spriteComponent.width, spriteComponent.height);
        Vector4 region = panel.baseClipRegion;
        region.w = KNGUIUtils.H;
        region.z = spriteComponent.width;
        panel.baseClipRegion = region;

        UIDragObject dragComponent = _map.gameObject.AddComponent<UIDragObject>();
        dragComponent.target = _map;
        dragComponent.dragMovement = Vector3.up;
        dragComponent.dragEffect = UIDragObject.DragEffect.Momentum;
        dragComponent.restrictWithinPanel = true;
        dragComponent.panelRegion = transform.Find("Panel").GetComponent<UIPanel>();

        _my = KNGUIUtils.CreateTransform(_map, "my", true, 0, 0, 0);
        UITexture myTexture = _my.gameObject.AddComponent<UITexture>();
        KNGUIUtils.SetTexture(ref myTexture, "266", true);

        _myC = KNGUIUtils.CreateTransform(_my, "distance", true, 0, 60, 0);
        UITexture myCTexture = _myC.gameObject.AddComponent<UITexture>();
        KNGUIUtils.SetTexture(ref myCTexture, "413", true);
        myCTexture.depth = 9;
        myCTexture.pivot = UIWidget.Pivot.Bottom;

        KNGUILabel labelCom = KNGUIUtils.CreateModel(cfg.label, new Vector3(0, 8.5f, 0), Vector3.zero, Vector3.one, _myC)
                                        .GetComponent<KNGUILabel>();
        labelCom.label.depth = 10;
        labelCom.label.width = myCTexture.width - 10;
        labelCom.styleIndex = 97;
        labelCom.label.text = String.Empty;
        _currentdisLabel = labelCom.label;

        _myC.gameObject.SetActive(false);

        myTexture.pivot = UIWidget.Pivot.Bottom;
        myTexture.depth = 8;

		// The map starts at -HalfH and can be dragged down to here. Example: with HalfH 320 and a
		// map height of 2000, _mapMin is -1680.
		_mapMin = KNGUIUtils.HalfH - _map.GetComponent<UISprite>().height;
    }

	/// <summary>
	/// 设置路线状况，公里数小于已跑公里数则全部亮起，大于等于则不亮，等于则部分亮起
	/// </summary>
	/// <param name="distance"></param>
	void SetRoute(int distance)
	{
		for (int i = 0; i < _points.Length; i++)
		{
			int data = distance;
			data -= _points[i].minDistance;
			// Route fill is the fraction of the way from min to max. Example: min 1000, max 2000
			// and distance 1500 give 0.5.
			_points[i].route.value = (float)data / (float)(_points[i].maxDistance - _points[i].minDistance);
			// Points already passed lose their lock. A done point gets its done texture, and if it
			// has not been rewarded or queued, it plays an effect and is queued for CheckReward. A
			// point that is not done and that the animation crosses beyond the snapshot distance
			// plays the unlock effect once.
			if (_points[i].minDistance < distance)
			{
				UnLockMP(i);
				if (_missions[i].done)
				{
					DoneMP(i);
					if (!_rewardMissions.Contains(i) && !_missions[i].rewarded)
					{
						MPFX(i);
						_rewardMissions.Add(i);
					}
				}
				else if (!_unlockMissions.Contains(i))
				{
					if (_isGameEnd && _points[i].minDistance > KRouteWidgetCfg.unlockDistance)
					{
						UnLockFX(i);
						_unlockMissions.Add(i);
					}
				}
			}
			// The first point whose range reaches the distance is the segment the marker is on.
			// The marker is interpolated toward the next point, and the map y is set to bring that
			// spot down toward the first point's level.
			if (_points[i].maxDistance >= distance)
			{
				Vector3 localPos = new Vector3();
				if (i < _points.Length - 1)
				{
					Vector3 start = _points[i].point.localPosition;
					Vector3 end = _points[i + 1].point.localPosition;
					_currY = -(end.y - start.y) * _points[i].route.value - start.y + _points[0].point.localPosition.y;
					localPos.x = start.x + (end.x - start.x) * _points[i].route.value;
                    localPos.y = start.y + (end.y - start.y) * _points[i].route.value;
				}
				else
				{
					_currY = _mapMin;
					localPos = _points[i].point.localPosition;
				}
				// Clamping keeps the map from scrolling past either end.
				if (_currY > -KNGUIUtils.HalfH)
				{
					_currY = -KNGUIUtils.HalfH;
				}
				else if (_currY < _mapMin)
				{
					_currY = _mapMin;
				}
                // Shifts the marker slightly below the route line.
                localPos.y -= 13;
				_my.localPosition = localPos;

                if (_animFlag)
                {
                    if (!_myC.gameObject.activeSelf)
                    {
                        _myC.gameObject.SetActive(true);
                    }
					// The distance bubble is only shown while animating.
					_currentdisLabel.text = _currDis + "米";
                }

				// Only the first matching segment places the marker.
				return;
			}
		}
	}

	/// <summary>
	/// Returning is blocked while the game-end animation is pending.
	/// </summary>
	public override void ClickReturn(GameObject button)
	{
		if (!_isGameEnd)
		{
			base.ClickReturn(button);
		}
	}

    /// <summary>
    /// Clicks are ignored during the animation. If a dialog was open, CloseDialog starts its close
    /// animation and returns true, and OpenDialog then runs from CloseDialogComplete because
    /// _openDialogFlag is set.
    /// </summary>
    public void ClickMP(GameObject button)
    {
        if (!_isGameEnd)
        {
            //记录下当前点击的，避免打开过程中点击了别的
            _clickedMP = KUtils.ToInt(button.name);
            _openDialogFlag = true;
            //关闭对话框，安全的情况下打开
            if (!CloseDialog())
            {
                OpenDialog();
            }
        }
    }

    /// <summary>
    /// Hides points farther than HalfH + checkLimit from the screen centre vertically, and
    /// reactivates hidden ones once they come within that range plus _checkStep. It records the map
    /// y so Update can measure the next movement.
    /// </summary>
    void CheckMP()
    {
        foreach (MissionPoint point in _points)
        {
            if (point.point.gameObject.activeInHierarchy)
            {
                if (Mathf.Abs(point.point.localPosition.y + _map.localPosition.y) > KNGUIUtils.HalfH + cfg.checkLimit)
                {
                    point.point.gameObject.SetActive(false);
                }
            }
            else
            {
                if (Mathf.Abs(point.point.localPosition.y + _map.localPosition.y) <= KNGUIUtils.HalfH + cfg.checkLimit + _checkStep)
                {
                    point.point.gameObject.SetActive(true);
                }
            }
        }

        _lastCheckY = _map.localPosition.y;
    }

    void ClickStar(GameObject button)
    {
        Close();
		KNGUIController.Instance.CreateWidget("KAchievementWidget", false, true);
    }
	/// <summary>
	/// Subscribes before buying; CompleteCallback removes itself on either result.
	/// </summary>
	void ClickComplete(GameObject button)
	{
		KUINetwork.Callback += CompleteCallback;
		KUINetwork.Buy(KPacketBuy.BuyType.Prop, _completeProduct);
	}
    #region dialog
    /// <summary>
    /// A reached and done mission shows the completion dialog with its date. A reached but
    /// unfinished mission opens the controller's route dialog with true, and an unreached mission
    /// opens it with false.
    /// </summary>
    void OpenDialog()
    {
        _openDialogFlag = false;
        if (_missions[_clickedMP].targetMile <= _distance)
        {
            if (_missions[_clickedMP].done)
            {
                OpenCompleteDialog(false);
            }
            else
            {
                KNGUIController.Instance.OpenRouteDialog(_missions[_clickedMP], true);
            }
        }
        else
        {
            KNGUIController.Instance.OpenRouteDialog(_missions[_clickedMP], false);
        }
    }
    /// <summary>
    /// 关闭对话框
    /// </summary>
    /// <returns>返回对话框是否关闭，对话框没开启也表示关闭了</returns>
    bool CloseDialog()
    {
        bool flag = false;
        if (_uncompleteBg.gameObject.activeInHierarchy)
        {
            KAnimationEffect.OnAnimationCompleted += CloseDialogComplete;
            KAnimationEffectConfig.Instance.StartAnimationByName("routeDialogClose", _uncompleteBg);
            flag = true;
        }
        if (_completeBg.gameObject.activeInHierarchy)
        {
            KAnimationEffect.OnAnimationCompleted += CloseDialogComplete;
            KAnimationEffectConfig.Instance.StartAnimationByName("routeDialogClose", _completeBg);
            flag = true;
        }
        return flag;
    }
    /// <summary>
    /// Reacts only to the close animation. It hides both dialogs and resets their scale to one so
    /// the next open starts at full size, then unsubscribes.
    /// </summary>
    void CloseDialogComplete(string name)
    {
        if (name.Equals("routeDialogClose"))
        {
            _uncompleteBg.gameObject.SetActive(false);
            _completeBg.gameObject.SetActive(false);
            _uncompleteBg.localScale = Vector3.one;
            _completeBg.localScale = Vector3.one;
            KAnimationEffect.OnAnimationCompleted -= CloseDialogComplete;
            if (_openDialogFlag)
            {
                OpenDialog();
            }
        }
    }
    void CloseCompleteDialog(GameObject button)
    {
        _completeBg.gameObject.SetActive(false);
    }
    void OpenCompleteDialog(bool beyond)
    {
        KMission m = _missions[_clickedMP];
        MissionPoint p = _points[_clickedMP];
        _completeBg.parent = p.point;
        // The dialog goes below the point when the point is in the upper half of the screen and
        // above it otherwise, which keeps it on screen.
        if (p.point.localPosition.y + _map.localPosition.y > 0)
        {
            _completeBg.localPosition = new Vector3(0, -cfg.dialogCOffset, 0);
        }
        else
        {
            _completeBg.localPosition = new Vector3(0, cfg.dialogCOffset, 0);
        }
		_descLabelC.text = m.description;
		if (beyond)
		{
			_contentLabelC.text = "还未达到相应历程";
		}
		else
		{
			_contentLabelC.text = "达成时间\n" + m.doneDate;
		}
        _completeBg.gameObject.SetActive(true);
        KAnimationEffectConfig.Instance.StartAnimationByName("routeDialogOpen", _completeBg);
    }

    void OpenUnCompleteDialog()
    {
        KMission m = _missions[_clickedMP];
        MissionPoint p = _points[_clickedMP];
        _uncompleteBg.parent = p.point;
        if (p.point.localPosition.y + _map.localPosition.y > 0)
        {
            _uncompleteBg.localPosition = new Vector3(0, -cfg.dialogUCOffset, 0);
        }
        else
        {
            _uncompleteBg.localPosition = new Vector3(0, cfg.dialogUCOffset, 0);
        }
        _descLabelUC.text = m.description;
        float per = (float)m.currValue / (float)m.maxValue;
        if (per > 1)
        {
            per = 0;
        }
        _progressLabel.text = "当前完成：" + m.currValue;
        // Expects at least two bonus icons and descriptions.
        KNGUIUtils.SetIcon(ref _icon1, m.bonusIconNames[0], true);
        KNGUIUtils.SetIcon(ref _icon2, m.bonusIconNames[1], true);
        _countLabel1.text = m.bonusDescriptions[0];
        _countLabel2.text = m.bonusDescriptions[1];

        _uncompleteBg.gameObject.SetActive(true);
        KAnimationEffectConfig.Instance.StartAnimationByName("routeDialogOpen", _uncompleteBg);
    }
    #endregion

	#region refresh
	/// <summary>
	/// Does the same as a successful purchase: marks the clicked mission done, plays its effect,
	/// closes the dialog, shows the reward and updates the star count.
	/// </summary>
	public void Refresh()
	{
		_missions[_clickedMP].done = true;
		DoneMP(_clickedMP);
		MPFX(_clickedMP);
		CloseDialog();
		KNGUIController.Instance.OpenMileMissionRewardDialog(_clickedMP);
		_starLabel.text = KMissionManager.Instance.GetCompleteMileageCount().ToString() + "/" + _missions.Length;
	}
	#endregion

	#region complete
	void CompleteCallback(bool result)
	{
		KUINetwork.Callback -= CompleteCallback;
		if (result)
		{
			_missions[_clickedMP].done = true;
			DoneMP(_clickedMP);
			MPFX(_clickedMP);
			CloseDialog();
			KNGUIController.Instance.OpenMileMissionRewardDialog(_clickedMP);
			_starLabel.text = KMissionManager.Instance.GetCompleteMileageCount().ToString() + "/" + _missions.Length;
		}
	}
	#endregion

    #region MP
    /// <summary>
    /// Hides the lock overlay child created in CreateMissionPoint.
    /// </summary>
    void UnLockMP(int i)
    {
        MissionPoint p = _points[i];
        GameObject lockO = p.point.Find("lock").gameObject;
        if (lockO)
        {
            lockO.SetActive(false);
        }
    }
    void UnLockFX(int i)
    {
        MissionPoint p = _points[i];
        UITexture texture = p.point.GetComponent<UITexture>();
        KNGUIUtils.ShowFX(p.point, "routeMissionUnlockFx", texture, false);
    }
    void DoneMP(int i)
    {
        MissionPoint p = _points[i];
        UITexture texture = p.texture;
        // Picks the done texture from the point's loop index.
        KNGUIUtils.SetTexture(ref texture, KRouteWidgetCfg.Instance.SetUnLockTexure(p.index), true);
    }
    void MPFX(int i)
    {
        MissionPoint p = _points[i];
        UITexture texture = p.point.GetComponent<UITexture>();
        KNGUIUtils.ShowFX(p.point, "routeMissionDoneFx", texture, false);
    }
    /// <summary>
    /// Opens one reward dialog per queued index; the queue is not cleared here.
    /// </summary>
    void CheckReward()
    {
        if (_rewardMissions != null && _rewardMissions.Count > 0)
        {
            foreach (int id in _rewardMissions)
            {
                KNGUIController.Instance.OpenMileMissionRewardDialog(id);
            }
        }
    }

	#endregion
    void Update()
    {
        if (Application.isPlaying)
        {
			//动画效果
			if (_animFlag)
			{
				// The step is routeSpeed * deltaTime truncated to an integer. Example: with a
				// speed of 600 and 0.016 s per frame, each frame adds 9.
				_lastDistance += (int)(cfg.routeSpeed * Time.deltaTime);
				_currDis += (int)(cfg.routeSpeed * Time.deltaTime);
				bool complete = false;
				// On reaching the current total, the animation ends: the music stops, dragging
				// resumes, the game-end flag clears and the queued rewards are shown.
				if (_lastDistance >= KGameTempData.Instance.totalDistance)
				{
					_lastDistance = KGameTempData.Instance.totalDistance;
					complete = true;
                }
                if (_currDis >= KGameEndWidget.currentDistance)
                {
                    _currDis = KGameEndWidget.currentDistance;
                }
				SetRoute(_lastDistance);
				_map.localPosition = new Vector3(0, _currY, 0);
				if (complete)
				{
					KSoundManager.StopInterlude();
					_animFlag = false;
					_dragCollider.enabled = true;
					_isGameEnd = false;
                    CheckReward();
				}
			}

            //检查任务点的位置是否在边缘,坐标大于屏幕高度的一半时隐藏,位置变化时检查
            if (Mathf.Abs(_map.localPosition.y - _lastCheckY) > _checkStep)
            {
                CheckMP();
                CloseDialog();
            }

			//检查等级和经验是否有变化
			if (_level != KUser.userLevel)
			{
				_level = KUser.userLevel;
				// Example: a level of 12.35 shows "12", a bar at 0.35 and "35%".
				int levelInt = Mathf.FloorToInt(_level);
				_levelLabel.text = levelInt.ToString();
				float exp = _level - levelInt;
				_expPB.value = exp;
				_expLabel.text = ((int)(exp * 100)) + "%";
			}
        }
    }

    void Awake()
    {
		Instance = this;
    }
}
