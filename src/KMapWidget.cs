/*
 * Builds the level-selection map. On Open it creates the top and bottom bars, keeps only the level
 * manager's levels numbered below 100, and fills the scroll grid with one item per level. The
 * final level is shown in the scene's fixed lock item rather than a grid entry. Item buttons are
 * renamed to their level name, so the click handlers can find the level from the clicked object.
 * Selecting stores the chosen name in the level manager's loadLevelName before the start button
 * opens the item widget. Unlocking buys product 1104 over the network; on success it unlocks the
 * level at the remembered index, reselects it and plays an effect on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KMapWidget : KNGUIWidget
{
    public static KMapWidget instance;
    private UIScrollView _normalMapScrollView;
    private UIGrid _nomalMapGrid;

    private KTopWidget _tw;
    private KBottomWidget _bw;

    private KLevel[] _levels;

    /// <summary>
    /// Last level kept by InitMap; it is always drawn with _lockItem instead of a spawned grid
    /// item.
    /// </summary>
    private KLevel _lockLevel;

    /// <summary>
    /// Shop product 1104. It supplies the price shown on every locked item and is the purchase sent
    /// by ClickUnLock.
    /// </summary>
    private KShopProduct _unLockLevel;

    /// <summary>
    /// Parallel to _levels: entry i shows _levels[i], and the last entry is _lockItem.
    /// </summary>
    private KSelectMapLevelItem[] _mapLevelItems;
    private KSelectMapLevelItem _lockItem;

    private GameObject _addFx;
    private GameObject _playFx;

    private int _currentSelect = -1;//当前选关的游戏地图地址
    /// <summary>
    /// Index into _mapLevelItems of the item whose unlock was last clicked. It is -1 until then,
    /// and it keeps an earlier value if no item name matches the clicked button.
    /// </summary>
    private int _currentBuyIndex = -1;

    #region 基类方法
    public override void Open()
    {
        _tw = KNGUIController.Instance.CreateWidget("KTopWidget", false) as KTopWidget;
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false) as KBottomWidget;
        base.Open();
		_unLockLevel = KShop.Instance.GetProductByID(1104);
        // Relies on OnEnable having already found _nomalMapGrid and _lockItem.
        CreateNormalMapLevelItems(_nomalMapGrid.transform);
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();

        // The last item is _lockItem, which is not parented to the grid, so it is moved to its own
        // parent's origin.
        _mapLevelItems[_mapLevelItems.Length - 1].transform.localPosition = new Vector3(0, 0, 0);
        // These bottom-bar handlers are removed again in Close.
        UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
        UIEventListener.Get(_bw.startButton).onClick += ClickStart;
    }

    #endregion

    #region 自定义方法

    private void InitMap()
    {
        List<KLevel> temp = new List<KLevel>();
        for (int i = 0; i < KLevelManager.Instance.levels.Length; i++)
        {
            // Substring(6) drops the first six characters. For "level 12" it parses 12, so the
            // level is kept; for "level 100" it parses 100, so the level is left out.
            if(KUtils.ToInt(KLevelManager.Instance.levels[i].levelName.Substring(6)) < 100)
            {
                temp.Add(KLevelManager.Instance.levels[i]);
            }
        }

        // The last kept level, in manager order, becomes the lock level.
        _lockLevel = temp[temp.Count - 1];

        _levels = temp.ToArray();
    }
	
    private void CreateNormalMapLevelItems(Transform grid)
    {
        // Removes items from an earlier Open before rebuilding.
        KNGUIUtils.DestroyChildren(grid);
		if (KLevelManager.Instance)
        {
			InitMap();
			if (_levels.Length == 0 || _levels == null)
                return;
            _mapLevelItems = new KSelectMapLevelItem[_levels.Length];

            for (int i = 0; i < _levels.Length; i++)
            {
                // The final level reuses the scene's _lockItem instead of spawning a grid item,
                // and it is initialised with InitMapItem(true).
                if (i == _levels.Length - 1)
                {
                    _mapLevelItems[i] = _lockItem;

                    KNGUIUtils.SetTexture(ref _lockItem.levelMapTexture, _lockLevel.iconName);
                    _lockItem.levelMapTexture.MakePixelPerfect();

                    _lockItem.InitMapItem(true);
                    _lockItem.SetLock(!_lockLevel.unLocked, _lockLevel.description, _lockLevel.degreeOfDifficulty, _lockLevel.scoreBonus);

                    // Price text is filled only for a locked level, and every locked level shows
                    // the same product 1104 price.
                    if (!_lockLevel.unLocked)
                    {
                        _lockItem.priceBg.SetMoneyType(_unLockLevel.currMoneyType);
                        _lockItem.priceLabel.text = _unLockLevel.currentPrice.ToString();
                    }
                    _lockItem.levelNameLabel.text = _lockLevel.displayName;
                    // The object is named by index, while both buttons are named with the level
                    // name so ClickSelect and ClickUnLock can read the level from the clicked
                    // object.
                    _lockItem.transform.name = i.ToString();
                    _lockItem.unSelectButton.name = _lockLevel.levelName;
                    _lockItem.buyLockButton.name = _lockLevel.levelName;

                    UIEventListener.Get(_lockItem.unSelectButton).onClick += ClickSelect;
                    UIEventListener.Get(_lockItem.buyLockButton).onClick += ClickUnLock;
                }
                else
                {
                    KSelectMapLevelItem item = KNGUIController.Instance.CreateWidget("KSelectMapLevelItem") as KSelectMapLevelItem;
                    _mapLevelItems[i] = item;
                    KNGUIUtils.SetTexture(ref item.levelMapTexture, _levels[i].iconName);
                    item.levelMapTexture.MakePixelPerfect();

                    item.InitMapItem(false);

                    item.SetLock(!_levels[i].unLocked, _levels[i].description, _levels[i].degreeOfDifficulty, _levels[i].scoreBonus);
                    if (!_levels[i].unLocked)
                    {
                        item.priceBg.SetMoneyType(_unLockLevel.currMoneyType);
                        item.priceLabel.text = _unLockLevel.currentPrice.ToString();
                    }

                    item.levelNameLabel.text = _levels[i].displayName;
                    item.transform.name = i.ToString();

                    // Only spawned items are parented to the grid. Drag forwarding is added to
                    // their buttons so that dragging on a button still scrolls the view.
                    item.transform.parent = grid;

                    item.unSelectButton.name = _levels[i].levelName;
                    item.buyLockButton.name = _levels[i].levelName;

                    item.unSelectButton.AddComponent<UIDragScrollView>();
                    item.selectedButton.AddComponent<UIDragScrollView>();
                    item.buyLockButton.AddComponent<UIDragScrollView>();
                    UIEventListener.Get(item.unSelectButton).onClick += ClickSelect;
                    UIEventListener.Get(item.buyLockButton).onClick += ClickUnLock;
                }
             }
             // A stored name of nine or more characters, such as "level 100", falls back to "level
             // 1"; a shorter name such as "level 12" is reselected.
             Select(KLevelManager.Instance.loadLevelName.Length >= 9 ? "level 1": KLevelManager.Instance.loadLevelName);
        }
    }
    #endregion

    #region HIDE_LUA

    /// <summary>
    /// Removes the bottom-bar handlers added in OpenCompleted, then closes both bars and the
    /// widget.
    /// </summary>
    public override void Close()
    {
        UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;
        UIEventListener.Get(_bw.startButton).onClick -= ClickStart;
        _bw.Close();
        _tw.Close();
        base.Close();
    }

    #region 初始化地图按钮

    private void CreateOtherMapLevelItems(Transform grid)
    {
    }
    #endregion

    private void ClickStart(GameObject button)//开始游戏的按钮响应
    {
        // The map closes first and the item widget opens next; the level to load was already
        // stored by Select.
        Close();
        KNGUIController.Instance.CreateWidget("KItemWidget", false);
        KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "UIShake");
    }

    private void ClickSelect(GameObject button)
    {
       string levelName = button.name.ToString();
       if (levelName == string.Empty)
       {
           Select(KLevelManager.Instance.loadLevelName);
       }
       Select(levelName);
    }

    private void ClickUnLock(GameObject button)
    {
        // Finds the item whose buy button carries the clicked button's level name and stores its
        // index for BuyCallback.
        if (_mapLevelItems != null && _mapLevelItems.Length > 0)
        {
            for (int i = 0; i < _mapLevelItems.Length; ++i)
            {
                if (_mapLevelItems[i].buyLockButton.name.ToString() == button.name.ToString())
                {
                    _currentBuyIndex = i;
                    break;
                }
            }
        }
        // The callback is added just before the purchase and removed again at the start of
        // BuyCallback.
        KUINetwork.Callback += BuyCallback;
        KUINetwork.Buy(KPacketBuy.BuyType.Revive, _unLockLevel);
    }

    /// <summary>
    /// Selects by level name. Each unlocked item is set selected or unselected by comparing its
    /// unselect button name, while locked items keep their state. The name is stored as the level
    /// to load even when no unlocked item matches.
    /// </summary>
    private void Select(string levelName)
    {
        if (_mapLevelItems != null && _mapLevelItems.Length > 0)
        {
            for (int i = 0; i < _mapLevelItems.Length; ++i)
            {
                
                if (_levels[i].unLocked)
                {
                     if (_mapLevelItems[i].unSelectButton.name.Equals(levelName))
                    {
                        _mapLevelItems[i].Select(true);
                        _currentSelect = i;
                    }
                     else
                     {
                         _mapLevelItems[i].Select(false);
                     }
                }
            }
            KLevelManager.Instance.loadLevelName = levelName;
        }
    }

    private void Refresh()
    {
        RefreshNormalMap(_currentBuyIndex);
    }

    private void RefreshNormalMap(int index)
    {
        // An index of -1 means no unlock click has matched an item, so nothing changes.
        if (_mapLevelItems != null && _mapLevelItems.Length > 0 && index != -1)
        {
            if (_levels.Length > 0)
            {
                // Unlocks the level data, redraws that item's lock state from it, and then selects
                // the newly unlocked level.
                _levels[index].UnlockLevel();

                _mapLevelItems[index].SetLock(!_levels[index].unLocked, _levels[index].description, _levels[index].degreeOfDifficulty, _levels[index].scoreBonus);
                Select(_levels[index].levelName);
            }
        }

    }

    private void RefreshOtherMap(int index)
    {

    }

    /// <summary>
    /// Spawns the loaded effect under the given transform and moves its render order in front of
    /// that transform's widget.
    /// </summary>
    private GameObject PlayFx(Transform transform)
    {
        GameObject fx = null;
        fx = TransformUtils.Instantiate(_addFx, transform) as GameObject;

        KNGUIUtils.RefreshRQByWidget(transform.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, fx);
        return fx;
    }

    private void BuyCallback(bool result)
    {
        KUINetwork.Callback -= BuyCallback;
        if (result)
        {
            // On success, unlocks the level at _currentBuyIndex and places the effect on that
            // item's selected button.
            Refresh();
            if (_playFx != null)
            {
                _playFx = null;
            }
            _playFx = PlayFx(_mapLevelItems[_currentBuyIndex].selectedButton.transform);
        }
    }

    #endregion


    public override void OnEnable()
    {
        base.OnEnable();
        // Scene references are looked up each time the widget is enabled; Open uses the grid and
        // the lock item found here.
        _normalMapScrollView = transform.Find("ScrollView").GetComponent<UIScrollView>();
        _nomalMapGrid = transform.Find("ScrollView/Grid").GetComponent<UIGrid>();
        _lockItem = transform.Find("lockLevel/KSelectMapLevelItem").GetComponent<KSelectMapLevelItem>();

        _addFx = Resources.Load(KNGUIUtils.FXPath + "daojv_levelUpFX") as GameObject;
    }

}
