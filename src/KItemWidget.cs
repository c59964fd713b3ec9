/*
 * Shows the pre-level item shop. Open builds one row for each item the loaded level lets the
 * player bring, then Refresh sets the count badges and SuperBox plays the box-opening effect.
 * OpenCompleted hooks the start, return and buy buttons; each buy button is named after its row
 * index, so ClickBuy can find its item, and BuyCallback redraws after the purchase reply.
 * ClickStart asks the network to enter the game, and after a successful reply Update closes the
 * widget and starts the level on a timer. Open relies on _grid, _BPanel and _buyFx being cached by
 * OnEnable.
 */
using UnityEngine;

using Holoville.HOTween;

public class KItemWidget : KNGUIWidget
{
    #region Widget interface

    public override void Open()
    {
        // Creates the shared top and bottom bars; Close closes both, so they live only as long as
        // this widget.
        _tw = KNGUIController.Instance.CreateWidget("KTopWidget", false, true) as KTopWidget;
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;
        if (_bw)
        {
            _bw.ShowButtonFX(_bw.startButton.transform);
            _bw.ShowLife();
        }

        // -1 means there is no super box row; BuyCallback compares the bought index with this
        // value, and no row index can equal -1.
        _superBoxIndex = -1;
        _propArr = KLevelManager.Instance.loadLevel.bringItems;
        if (_propArr != null && _propArr.Length > 0)
        {
            _itemArr = new KItemItem[_propArr.Length];
            for (int i = 0; i < _propArr.Length; i++)
            {
                var go = KNGUIController.Instance.CreateWidget("KItemItem", false, true) as KItemItem;
                _itemArr[i] = go;
                go.nameLabel.text = _propArr[i].itemDisplayName;
                go.contentLabel.text = _propArr[i].itemDescription;
                // With a fully upgraded pet, the startSprint row hides its price and buy controls,
                // and its button name is not set to the row index.
                if (KUser.selectPetIsUpgradeFull && _propArr[i].itemName.Equals("startSprint"))
                {
                    go.priceLabel.gameObject.SetActive(false);
                    go.priceBg.gameObject.SetActive(false);
                    go.buyButton.SetActive(false);
                    go.buyTitle.SetActive(false);
                }
                else
                {
                    go.priceLabel.text = _propArr[i].currentPrice.ToString();
                    go.priceBg.SetMoneyType(_propArr[i].currMoneyType);
                    // The name carries the row index, which ClickBuy parses back; for example, the
                    // third row's button is named "2" and selects _propArr[2].
                    go.buyButton.name = i.ToString();
                }
                KNGUIUtils.SetIcon(ref go.icon, _propArr[i].iconName, true);
                // The super box row sits alone in the B panel at its origin, outside the grid, so
                // Reposition does not lay it out.
                if (_propArr[i].itemName.Equals("superBox"))
                {
                    _superBoxIndex = i;
                    go.transform.parent = _BPanel;
                    go.transform.localPosition = Vector3.zero;
                }
                else
                {
                    go.transform.parent = _grid;
                }
            }
            // Lays out the rows that were just parented to the grid.
            _grid.GetComponent<UIGrid>().Reposition();
        }

        // Refresh and SuperBox run after the base Open, once every row exists.
        base.Open();
        Refresh();
        SuperBox();
    }

    public override void Close()
    {
        _tw.Close();
        _bw.Close();
        base.Close();
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
        UIEventListener.Get(_bw.startButton).onClick += ClickStart;
        // _itemArr and _propArr share indices, so the loop also covers the super box and
        // startSprint rows.
        for (int i = 0; _itemArr != null && i < _itemArr.Length; i++)
        {
            // The exclamation mark stays on startSprint until a buy on row 0 sets BuyItem1Guided.
            if (!KNGUIConfigs.BuyItem1Guided && _propArr[i].itemName.Equals("startSprint") && !KUser.selectPetIsUpgradeFull)
            {
                KNGUIUtils.AddExclamationMark(_itemArr[i].buyTitle, 50f, 20f, 0, 0);
            }
            UIEventListener.Get(_itemArr[i].buyButton).onClick += ClickBuy;
        }

        KMission m = KNGUIUtils.GetCurrMission();
        // The forced guide on the start button shows only once, because the flag is set right
        // after the guide is added.
        if (m != null && m.id == 3 && !m.done && !KNGUIConfigs.mission3Guided)
        {
            KNGUIUtils.AddForceGuide(_bw.startButton.GetComponentInChildren<UISprite>().gameObject, _bw.startButton, 120f, 40f, ClickStart);
            KNGUIConfigs.mission3Guided = true;
        }
    }
    #endregion

    #region private refresh
    private Transform _grid, _BPanel;
    private KTopWidget _tw;
    private KBottomWidget _bw;
    private KShopProp[] _propArr;
    private KItemItem[] _itemArr;
    /// <summary>
    /// Updates the count badge of each row except the super box. A fully upgraded pet's startSprint
    /// row shows a fixed sprite instead of a number, a positive count shows that number, and a
    /// count of zero or less hides the badge. DestroyChildren runs before AddSprite so that
    /// repeated refreshes do not stack sprites.
    /// </summary>
    private void Refresh()
    {
        for (int i = 0; _propArr != null && i < _propArr.Length; i++)
        {
            if (!_propArr[i].itemName.Equals("superBox"))
            {
                if (KUser.selectPetIsUpgradeFull && _propArr[i].itemName.Equals("startSprint"))
                {
                    _itemArr[i].numBg.SetActive(true);
                    _itemArr[i].numLabel.gameObject.SetActive(false);
                    KNGUIUtils.DestroyChildren(_itemArr[i].numBg.transform);
                    KNGUIUtils.AddSprite(_itemArr[i].numBg, KNGUIUtils.Instance.globalAtlas, "145", 0f, 0f, 0, 0);
                }
                else if (_propArr[i].currentCount > 0)
                {
                    _itemArr[i].numBg.SetActive(true);
                    _itemArr[i].numLabel.gameObject.SetActive(true);
                    _itemArr[i].numLabel.text = _propArr[i].currentCount.ToString();
                }
                else
                {
                    _itemArr[i].numBg.SetActive(false);
                    _itemArr[i].numLabel.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Plays the box-opening sound and effect and shows the super box description in the bottom
    /// bar. It does this only when a super box row exists, its item is a KShopSuperBox, and both
    /// currIndex and currentCount are above zero; otherwise nothing changes.
    /// </summary>
    private void SuperBox()
    {
        if (_superBoxIndex < 0) return;
        KShopSuperBox shopSuperBox = _propArr[_superBoxIndex] as KShopSuperBox;
        if (shopSuperBox != null && shopSuperBox.currIndex > 0 && shopSuperBox.currentCount > 0)
        {
            KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "/superBox");
            GameObject prefab = Resources.Load(KNGUIUtils.FXPath + "openBoxFX") as GameObject;
            GameObject superBoxFX = TransformUtils.Instantiate(prefab, _bw.labelBg.transform);
            // The effect's render queue is set in front of the first row's buy button widget.
            KNGUIUtils.RefreshRQByWidget(_itemArr[0].buyButton.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, superBoxFX);
            _bw.labelBg.SetActive(true);
            _bw.addLabel.gameObject.SetActive(true);
            _bw.addLabel.text = KPurchasingItemManager.Instance.CurrentSuperBoxDescription(shopSuperBox.currIndex);
        }
    }
    #endregion

    #region button events
    /// <summary>
    /// Subscribes StartCallback before calling GameIn. It also removes the start and return
    /// handlers, so neither can fire again while the request is pending.
    /// </summary>
    private void ClickStart(GameObject button)
    {
        KAnimationEffectConfig.Instance.StartAnimationByName("buttonClick", button.gameObject.transform);
        KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "UIShake");
        KGameSource.Instance.PlayVoice(KUser.selectPlayer, "go", false);

        KUINetwork.Callback += StartCallback;
        UIEventListener.Get(_bw.startButton).onClick -= ClickStart;
        UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;
        KUINetwork.GameIn();
    }

    /// <summary>
    /// Unsubscribes itself first, so each reply is handled once. On success it records _inGameTS,
    /// which Update uses to time the close and the level start, and it shows a floating
    /// "+requiredLife" copy of the life label with the life-lose animation. On failure it hooks
    /// both buttons again.
    /// </summary>
    void StartCallback(bool result)
    {
        KUINetwork.Callback -= StartCallback;
        if (result)
        {
            KGameEndWidget.tempLevel = KUser.userLevel;
            _inGameTS = Time.time;
            Transform t = KNGUIUtils.CreateModel(_bw.lifeLabel.gameObject, Vector3.zero, Vector3.zero, Vector3.one, _bw.lifeLabel.transform);
            t.parent = _bw.life;
            t.GetComponent<UILabel>().text = "+" + KLevelManager.Instance.loadLevel.requiredLife;
            KAnimationEffectConfig.Instance.StartAnimationByName("lifeLose", _bw.life);
            KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "feeder_Minus") as AudioClip);
        }
        else
        {
            UIEventListener.Get(_bw.startButton).onClick += ClickStart;
            UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
        }
    }

    /// <summary>
    /// Index of the row whose purchase is pending; BuyCallback reads it, so a second buy made
    /// before the reply replaces it.
    /// </summary>
    int _currBuy;
    public void ClickBuy(GameObject button)
    {
        // The button name is parsed as the row index, as set in Open.
        KPlatform.Instance.OpenUiEvent("ClickBuy_" + _propArr[KUtils.ToInt(button.name)].itemName);
        // Finishes all running HOTween tweens at once before starting the click animation.
        HOTween.Complete();
        KAnimationEffectConfig.Instance.StartAnimationByName("buttonClick", button.gameObject.transform);
        _currBuy = KUtils.ToInt(button.name);
        if (!KNGUIConfigs.BuyItem1Guided && _currBuy == 0)
        {
            KNGUIConfigs.BuyItem1Guided = true;
        }
        // BuyCallback is subscribed before Buy so the reply is not missed, and it removes itself
        // when it runs.
        KUINetwork.Callback += BuyCallback;
        KUINetwork.Buy(KPacketBuy.BuyType.Prop, _propArr[_currBuy]);
    }

    public void BuyCallback(bool result)
    {
        KUINetwork.Callback -= BuyCallback;
        if (result)
        {
            // A super box purchase replays the box effect. Any other purchase refreshes the counts
            // and plays the level-up effect on that row's count label.
            if (_currBuy == _superBoxIndex)
            {
                SuperBox();
            }
            else
            {
                Refresh();
                buyFx = TransformUtils.Instantiate(_buyFx, _itemArr[_currBuy].numLabel.transform);
                KNGUIUtils.RefreshRQByWidget(_itemArr[_currBuy].numLabel.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, buyFx);
            }
        }
    }

    #endregion

    public override void OnEnable()
    {
        base.OnEnable();
        // Takes the first UIGrid found among the children as the container for normal rows.
        _grid = base.GetComponentInChildren<UIGrid>().transform;
        _BPanel = transform.Find("B/Panel");
        // Loaded once here and instantiated for each purchase in BuyCallback.
        _buyFx = Resources.Load(KNGUIUtils.FXPath + "daojv_levelUpFX") as GameObject;
    }

    #region change scene
    private GameObject _buyFx;
    private GameObject buyFx;

    private int _superBoxIndex;

    /// <summary>
    /// Time.time of a successful game entry; it stays zero until StartCallback sets it, which keeps
    /// Update idle.
    /// </summary>
    private float _inGameTS;
    private bool _inGame;
    /// <summary>
    /// After entry, the widget closes once more than 1.1 s have passed, and the level starts after
    /// 1.4 s. For an entry at Time.time 10.0, the close happens in the first frame past 11.1 and
    /// StartLevel runs in frames past 11.4. _inGame makes the close happen only once.
    /// </summary>
    void Update()
    {
        if (_inGameTS > 0)
        {
            if (!_inGame && Time.time - _inGameTS > 1.1f)
            {
                _inGame = true;
                Close();
            }
            else if (_inGame && Time.time - _inGameTS > 1.4f)
            {
                KLevelManager.Instance.StartLevel();
            }
        }
    }
    #endregion

}
