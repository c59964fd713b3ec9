/*
 * Runs a tabbed shop screen. Tab 0 lists upgradeable props from KShop, tab 1 life packs, tab 2
 * coin packs and tab 3 gift packs, each built as child widgets in one of two scroll grids.
 * OnEnable looks up the scene objects, Open subscribes to tab changes and creates the top and
 * bottom bars, and TabChanged rebuilds the grid for the chosen tab. ClickBuy reads the row index
 * from the pressed button's name and routes the press to an upgrade, a video ad, a gift view or a
 * network purchase. BuyCallback then handles the result and calls Refresh to redraw the current
 * tab and the pack buttons.
 */
using UnityEngine;

public class KEconomyWidget : KNGUIWidget
{
	/// <summary>
	/// Assigned to this in OnEnable; nothing in this class resets it.
	/// </summary>
	public static KEconomyWidget Instance;

	/// <summary>
	/// Replaced in OnEnable by the component found under the id tabGroup, so a value set in the
	/// inspector does not survive enabling.
	/// </summary>
	public KNGUITabGroup tabGroup;

	/// <summary>
	/// _scrollView and _grid serve tabs 0, 2 and 3; _scrollView1 and _grid1 are used only by tab 1.
	/// </summary>
	UIScrollView _scrollView;
	
	UIScrollView _scrollView1;
	
	UIGrid _grid;
	
	UIGrid _grid1;

	GameObject _lifeBg;

	UILabel _lifeCountLabel;
	
	KTopWidget _tw;
	
	KBottomWidget _bw;

    UISprite _lifeSprite;
	
	UILabel _leftLivesLabel;
	
	UILabel _leftLivesNumLabel;

	/// <summary>
	/// Prefab loaded in OnEnable and instantiated for both the life-count effect and the
	/// level-label effect.
	/// </summary>
	GameObject _levelUpFx;
	
	/// <summary>
	/// Last effect instance made by RefreshUpgradeItems; setLife below is the last one made by
	/// playLifeFx, which TabChanged hides when tab 1 is reopened.
	/// </summary>
	GameObject levelIpFx;
	
	GameObject setLife;
	
	GameObject _packPlayerButton;

	GameObject _packChildrenButton;

	GameObject _packMonthButton;
	
	KShopProp[] _items;
	
	/// <summary>
	/// Packs of the last economy tab built; _economyItems runs parallel to it and holds null for
	/// each pack that was skipped.
	/// </summary>
	KShopPack[] _currShopPacks;
	
	KEconomyItem[] _economyItems;
	
	KItemUpgradeItem[] _itemUpgradeItems;
	
	/// <summary>
	/// Life count last shown, compared in Update to detect a change.
	/// </summary>
	int _currLife;
	
	/// <summary>
	/// Row of the last pressed buy button, parsed from its name in ClickBuy and reused by
	/// RefreshUpgradeItems for the effect.
	/// </summary>
	int index;

	public override void Open ()
	{
		// _items must hold the props before TabChanged case 0 runs, because CreateUpgradeItems
		// reads it.
		_items = KShop.Instance.GetProps ();
       
		// Unsubscribed in OnDisable.
		tabGroup.TabChanged += TabChanged;
		// The fourth tab's label is set in code to the gift-pack text, then RefreshLabels redraws
		// the labels.
		tabGroup.tabs [3].text = "礼包";
		tabGroup.RefreshLabels ();

		base.Open ();
		
		// Both bars are stored so Close can close them together with this widget.
		_tw = KNGUIController.Instance.CreateWidget ("KTopWidget", false, true) as KTopWidget;
		_bw = KNGUIController.Instance.CreateWidget ("KBottomWidget", false, true) as KBottomWidget;
		if (_bw != null) {
			_bw.startButton.SetActive(false);
			UIEventListener.Get (_bw.returnButton).onClick += ClickReturn;
		}
		
		showPlayerPack();
	}
	
	public override void OpenCompleted ()
	{
		base.OpenCompleted ();
		
		// Guide step: when MainQuestStep is 2, an achievement id of 4 puts a forced guide on the
		// first upgrade row's buy button and moves to step 3, and any other id resets the step to
		// 0. This reads _itemUpgradeItems[0], so tab 0's rows must already exist.
		if (KNGUIConfigs.MainQuestStep == 2)
		{
			if (KNGUIUtils.GetAchID() != 4) {
				KNGUIConfigs.MainQuestStep = 0;
			} else {
				KItemUpgradeItem i = _itemUpgradeItems[0];
				KNGUIUtils.AddForceGuide(i.buyLabel.gameObject, i.buyButton, 60f, 30f, ClickBuy);
				KNGUIConfigs.MainQuestStep = 3;
			}
		}
		// Each pack button opens its own widget; the player and children buttons also report a
		// gift-pack event.
		UIEventListener.Get (_packPlayerButton).onClick += openPlayerPack;
		UIEventListener.Get (_packChildrenButton).onClick += openChildrenPack;
		UIEventListener.Get (_packMonthButton).onClick += OpenMonthPack;
	}

	void openChildrenPack (GameObject button)
	{
		KPlatform.Instance.OpenGiftPackEvent ("chilerenPackItem");
		KNGUIController.Instance.CreateWidget ("KQuanjiesuoItem", false, true);
	}

	void openPlayerPack (GameObject button)
	{
		KPlatform.Instance.OpenGiftPackEvent ("playersPackItem");
		KNGUIController.Instance.CreateWidget ("KZuiyouhuiItem", false, true);
	}
	void OpenMonthPack (GameObject button){
		KNGUIController.Instance.CreateWidget ("KMonthPackageItem", false, true);
	}
	/// <summary>
	/// Closes the bars created in Open before closing itself.
	/// </summary>
	public override void Close ()
	{
		_tw.Close ();
		_bw.Close ();
		
		base.Close ();
	}

	/// <summary>
	/// Chooses which of the three pack buttons to show. A pack qualifies when its online rate
	/// parses to a positive number and, for the player and children packs, its KNGUIConfigs flag is
	/// false; the month button also needs product 552's currentCount to be 0 or less. With all
	/// three qualifying one is drawn at random, with two qualifying one of those two, otherwise the
	/// last branch decides each button on its own.
	/// </summary>
	void showPlayerPack(){
		int playerRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig ("playerPackageRate"));
		int childRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig ("childPackageRate"));
		int monthRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig ("monthPackageRate"));
		KShopProduct product = KShop.Instance.GetProductByID(552);
		int i = 0;
		if (!KNGUIConfigs.playerPackage && !KNGUIConfigs.childrenPackage && playerRate > 0 && childRate > 0 && monthRate > 0 && product.currentCount <= 0) {
			// Random.Range with int bounds excludes the upper bound, so this yields 1, 2 or 3 with
			// equal chance.
			i = UnityEngine.Random.Range(1,4);
			if(i == 1){
				_packPlayerButton.SetActive(true);
				_packChildrenButton.SetActive(false);
				_packMonthButton.SetActive(false);
			}else if(i == 2){
				_packPlayerButton.SetActive(false);
				_packChildrenButton.SetActive(true);
				_packMonthButton.SetActive(false);
			}else{
				_packPlayerButton.SetActive(false);
				_packChildrenButton.SetActive(false);
				_packMonthButton.SetActive(true);
			}
		}else if (!KNGUIConfigs.playerPackage && !KNGUIConfigs.childrenPackage && playerRate > 0 && childRate > 0) {
			// Yields 1 or 2, choosing between the player and children buttons.
			i = UnityEngine.Random.Range(1,3);
			if(i == 1){
				_packPlayerButton.SetActive(true);
				_packChildrenButton.SetActive(false);
				_packMonthButton.SetActive(false);
			}else{
				_packPlayerButton.SetActive(false);
				_packChildrenButton.SetActive(true);
				_packMonthButton.SetActive(false);
			}
		}else if(!KNGUIConfigs.childrenPackage && childRate > 0 && monthRate > 0 && product.currentCount <= 0){
			i = UnityEngine.Random.Range(1,3);
			if(i == 1){
				_packPlayerButton.SetActive(false);
				_packChildrenButton.SetActive(true);
				_packMonthButton.SetActive(false);
			}else{
				_packPlayerButton.SetActive(false);
				_packChildrenButton.SetActive(false);
				_packMonthButton.SetActive(true);
			}
		}else if(!KNGUIConfigs.playerPackage && playerRate > 0 && monthRate > 0 && product.currentCount <= 0){
			i = UnityEngine.Random.Range(1,3);
			if(i == 1){
				_packPlayerButton.SetActive(false);
				_packChildrenButton.SetActive(false);
				_packMonthButton.SetActive(true);
			}else{
				_packPlayerButton.SetActive(true);
				_packChildrenButton.SetActive(false);
				_packMonthButton.SetActive(false);
			}
		}else{
			if (!KNGUIConfigs.playerPackage && playerRate != 0) {
				_packPlayerButton.SetActive(true);
			} else {
				_packPlayerButton.SetActive(false);
			}
			
			if (!KNGUIConfigs.childrenPackage && childRate != 0) {
				_packChildrenButton.SetActive(true);
			} else {
				_packChildrenButton.SetActive(false);
			}
			
			if (monthRate != 0 && product.currentCount <= 0) {
				_packMonthButton.SetActive(true);
			} else {
				_packMonthButton.SetActive(false);
			}
			
		}
	}

	/// <summary>
	/// Spawns the level-up effect under the life count label and renders it in front of that label;
	/// the instance is kept in setLife.
	/// </summary>
	private void playLifeFx(){
		setLife = TransformUtils.Instantiate (_levelUpFx, _lifeCountLabel.transform);
		KNGUIUtils.RefreshRQByWidget (_lifeCountLabel.GetComponent<UIWidget> (), RenderQueueModifier.RenderType.FRONT, setLife);
	}
	
	/// <summary>
	/// Called from BuyCallback. Tab 0 refetches the props and updates its rows in place, tab 1
	/// shows the new life count with the effect, tabs 2 and 3 redraw the pack rows, and tab 3 also
	/// shows a purchase-success dialog. The pack buttons are chosen again on every call.
	/// </summary>
	public void Refresh ()
	{
		switch (tabGroup.currTab)	{
		case 0:
			_items = KShop.Instance.GetProps ();
			RefreshUpgradeItems ();
			break;
		case 1:
			SetLife(true, KLife.Life);
			playLifeFx();
			RefreshEconomyItems ();
			break;
				
		case 2:
			RefreshEconomyItems ();
			break;
		case 3:
			RefreshEconomyItems ();
			KNGUIController.Instance.OpenDialog("购买成功", null, "知道了", false, 0);
			break;
		}
				showPlayerPack ();
	}
	
	/// <summary>
	/// The index parameter hides the field of the same name, which is left unchanged. Each case
	/// rebuilds its grid, repositions it, scrolls back to the start and plays its own click sound.
	/// The platform then gets the widget name joined with the index, for example the name followed
	/// by 2.
	/// </summary>
	public void TabChanged (int index)
	{
		switch (index){
		case 0:
			_scrollView.gameObject.SetActive (true);
			_scrollView1.gameObject.SetActive (false);
			_leftLivesLabel.gameObject.SetActive(false);
			_lifeCountLabel.gameObject.SetActive(false);
			SetLife(false, 0);
			CreateUpgradeItems(_items, _grid.transform);
			_grid.Reposition ();
			_scrollView.ResetPosition ();
			KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "click01");
			break;
		case 1:
			if(setLife){
				setLife.gameObject.SetActive(false);
			}
			_scrollView.gameObject.SetActive (false);
			_scrollView1.gameObject.SetActive (true);
			_leftLivesLabel.gameObject.SetActive(true);
			SetLife(true, KLife.Life);
			// CreateEconomyItems picks packs from tabGroup.currTab rather than from this index, so
			// it relies on currTab already holding the new tab.
			CreateEconomyItems(_grid1.transform);
			_grid1.Reposition ();
			_scrollView1.ResetPosition ();
			KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "click02");
			break;
				
		case 2:
			_scrollView.gameObject.SetActive (true);
			_scrollView1.gameObject.SetActive (false);
			_leftLivesLabel.gameObject.SetActive(false);
			_lifeCountLabel.gameObject.SetActive(false);
			SetLife(false, 0);
			CreateEconomyItems(_grid.transform);
			_grid.Reposition ();
			_scrollView.ResetPosition ();
			KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "click03");
			break;
				
		case 3:
			_scrollView.gameObject.SetActive (true);
			_scrollView1.gameObject.SetActive (false);
			_leftLivesLabel.gameObject.SetActive(false);
			_lifeCountLabel.gameObject.SetActive(false);
			SetLife(false, 0);
			CreateEconomyItems(_grid.transform);
			_grid.Reposition ();
			_scrollView.ResetPosition ();
			KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "click04");
			break;
		}
		KPlatform.Instance.OpenUiEvent(this.name + index.ToString());
	}

	/// <summary>
	/// With active false only the background is hidden; the label and _currLife stay as they were,
	/// which is why callers hide the label themselves. With active true a count of 3 shows "+3",
	/// and a count of 0 picks a different sprite name from any other count.
	/// </summary>
	void SetLife (bool active, int count)
	{
		_lifeBg.SetActive(active);
		if (active) {
			_lifeCountLabel.gameObject.SetActive(true);
			_lifeCountLabel.text = "+" + count;
			_currLife = count;
			if (_currLife == 0){
				_lifeSprite.spriteName = "117";
			}else{
				_lifeSprite.spriteName = "65";
			}
		}
	}
	
	/// <summary>
	/// Tabs 1 to 3 load their packs; on any other tab the previous array stays. One row is built
	/// per pack, and its button is named by the index so ClickBuy can map a press back to the pack.
	/// Pack 1000 is skipped. Pack 516 is skipped when petsUnlock is not positive or all pets are
	/// bought, and pack 517 when vipBag is not positive. Skipped slots stay null, which keeps the
	/// indexes aligned.
	/// </summary>
	private void CreateEconomyItems (Transform grid)
	{
		switch (tabGroup.currTab)
		{
		case 1:
			_currShopPacks = KShop.Instance.GetLifePacks ();
			break;
					
		case 2:
			_currShopPacks = KShop.Instance.GetCoinPacks ();
			break;
		case 3:
			_currShopPacks = KShop.Instance.GetGiftPacks ();
			break;
		}
				
		// Old rows are destroyed before the new ones are parented to the same grid.
		KNGUIUtils.DestroyChildren (grid);
		
		if (_currShopPacks != null && _currShopPacks.Length != 0) {
			_economyItems = new KEconomyItem[_currShopPacks.Length];
			for (int i = 0; i < _currShopPacks.Length; i++) {
				if (_currShopPacks[i].id == 1000){
					_economyItems[i] = null;
				}else{
					if (_currShopPacks[i].id == 516) {
						if (KUtils.ToInt (KConfig.Instance.GetOnlineConfig ("petsUnlock")) <= 0 || KNGUIConfigs.hasBuyAllPets) {
							_economyItems[i] = null;
							continue;
						}
					}
	                else
	                {
	                    if (_currShopPacks[i].id == 517)
	                    {
	                        if (KUtils.ToInt(KConfig.Instance.GetOnlineConfig("vipBag")) <= 0)
	                        {
	                            _economyItems[i] = null;
	                            continue;
	                        }
	                    }
	                }
					
	                KEconomyItem widget = KNGUIController.Instance.CreateWidget ("KEconomyItem", false, true) as KEconomyItem;
	                _economyItems [i] = widget;
	                widget.buyButton.name = i.ToString();
	                widget.transform.parent = grid;
				}
							
			}
		}
		// Icons, names and prices are filled in by RefreshEconomyItems, which Refresh also uses.
		RefreshEconomyItems();
	}
	
	/// <summary>
	/// Builds one row per prop, with name, level, max level, description, price and icon, and names
	/// each buy button by its index. An unlocked prop gets the upgrade caption. A prop that cannot
	/// upgrade loses its caption, button and price, which overrides that caption. Null or empty
	/// props leave only the cleared grid.
	/// </summary>
	private void CreateUpgradeItems (KShopProp[] props, Transform grid)
	{
		KNGUIUtils.DestroyChildren (grid);
		
		if (props == null || props.Length == 0) {
			return;
		}
		
		_itemUpgradeItems = new KItemUpgradeItem[props.Length];
		for (int i = 0; i < props.Length; i++) {
			
			KItemUpgradeItem widget = KNGUIController.Instance.CreateWidget ("KItemUpgradeItem", false, true) as KItemUpgradeItem;
			_itemUpgradeItems [i] = widget;
            widget.nameLabel.text = props[i].itemDisplayName;
            widget.levelLabel.text = props[i].currLevelString;
            widget.maxLevelLabel.text = props[i].maxLevelString;
            widget.contentLabel.text = props[i].currLevelDescription;
			widget.buyButton.name = i.ToString ();
			widget.priceBg.SetMoneyType (props [i].currMoneyType);
			widget.priceLabel.text = props [i].currLevelPrice.ToString ();
			if (!props[i].itemLocked)
			{
                widget.buyLabel.text = "升级";
			}
					
			if (!props [i].canUpgrade) {
				widget.buyLabel.text = string.Empty;
				widget.buyButton.gameObject.SetActive (false);
				widget.priceBg.gameObject.SetActive (false);
				widget.priceLabel.text = string.Empty;
			}
			KNGUIUtils.SetIcon (ref widget.icon, props[i].iconName, true);
			widget.transform.parent = grid;
		}
	}
	
	/// <summary>
	/// Updates the existing rows in place, so _items must match the rows built earlier in length
	/// and order. On the first row during guide step 3, the mark and hand children under the buy
	/// label are destroyed and the step is reset to 0.
	/// </summary>
	private void RefreshUpgradeItems ()
	{
		for (int i = 0; i < _items.Length; i++) {
			KItemUpgradeItem itemUpgradeItem = _itemUpgradeItems [i];
					
			if (i == 0 && KNGUIUtils.GetAchID() == 4 && KNGUIConfigs.MainQuestStep == 3)
			{
				Transform mark = itemUpgradeItem.buyLabel.transform.Find ("mark");
				Transform hand = itemUpgradeItem.buyLabel.transform.Find ("hand");
						
				if (mark != null) {
					Destroy (mark.gameObject);
					Destroy (hand.gameObject);
					KNGUIConfigs.MainQuestStep = 0;
				}
						
			}
					
            itemUpgradeItem.levelLabel.text = _items[i].currLevelString;
            itemUpgradeItem.maxLevelLabel.text = _items[i].maxLevelString;
			itemUpgradeItem.priceBg.SetMoneyType (_items [i].currMoneyType);
			itemUpgradeItem.priceLabel.text = _items [i].currLevelPrice.ToString ();
            itemUpgradeItem.contentLabel.text = _items[i].currLevelDescription;
					
			if (!_items [i].canUpgrade) {
				itemUpgradeItem.buyLabel.text = string.Empty;
				itemUpgradeItem.buyButton.gameObject.SetActive (false);
				itemUpgradeItem.priceBg.gameObject.SetActive (false);
				itemUpgradeItem.priceLabel.text = string.Empty;
			}
		}

		// Plays the level-up effect on the row whose index ClickBuy stored.
		levelIpFx = TransformUtils.Instantiate (_levelUpFx, _itemUpgradeItems[index].levelLabel.transform);
		KNGUIUtils.RefreshRQByWidget (_itemUpgradeItems[index].levelLabel.GetComponent<UIWidget> (), RenderQueueModifier.RenderType.FRONT, levelIpFx);
	}
	
	/// <summary>
	/// Fills each non-null row from the pack at the same index.
	/// </summary>
	private void RefreshEconomyItems ()
	{

		for (int i = 0; i < _economyItems.Length; i++) {
			if (_economyItems[i] != null){
                KNGUIUtils.SetIcon(ref _economyItems[i].icon, _currShopPacks[i].iconName, true);
				
				// Contains matches substrings, so both stoneFreePack and lifeFreePack take this
				// branch and show no price.
				if (_currShopPacks[i].itemName.Contains("FreePack")){
                    _economyItems[i].priceLabel.gameObject.SetActive(false);
                    _economyItems[i].priceBg.gameObject.SetActive(false);
                    _economyItems[i].buyTitle.text = "免费";
                    // Color takes floats from 0 to 1, so the 0 to 255 channel values are divided
                    // by 255.
                    _economyItems[i].bg.color = new Color(244/255f, 1f, 62/255f);
				}else if(_currShopPacks[i].itemName.Contains("MonthPack")){
					// A month pack with currentCount above 0 shows the claim caption instead of a
					// price.
					if(_currShopPacks[i].currentCount > 0){
						_economyItems[i].priceLabel.gameObject.SetActive(false);
						_economyItems[i].priceBg.gameObject.SetActive(false);
						_economyItems[i].buyTitle.text = "领取";
					}else{
						_economyItems[i].priceLabel.gameObject.SetActive(true);
						_economyItems[i].priceBg.gameObject.SetActive(true);
						_economyItems[i].priceLabel.text = _currShopPacks[i].currentPrice.ToString();
						_economyItems[i].priceBg.SetMoneyType(_currShopPacks[i].currMoneyType);
					}
				}else{
                    _economyItems[i].priceLabel.gameObject.SetActive(true);
                    _economyItems[i].priceBg.gameObject.SetActive(true);
                    _economyItems[i].priceLabel.text = _currShopPacks[i].currentPrice.ToString();
                    _economyItems[i].priceBg.SetMoneyType(_currShopPacks[i].currMoneyType);
				}

				// Until the free stone is taken, this pack shows a fixed name and the firstStone
				// marker.
				if(_currShopPacks[i].itemName.Contains("stoneFreePack")){
					_economyItems[i].firstStone.SetActive(!KNGUIConfigs.hasGotFreeStone);
					if(!KNGUIConfigs.hasGotFreeStone){
						_economyItems[i].nameLabel.text = "50钻石";
					}else{
                        _economyItems[i].nameLabel.text = _currShopPacks[i].itemDisplayName;
					}
				}else{
                    _economyItems[i].nameLabel.text = _currShopPacks[i].itemDisplayName;
				}
                _economyItems[i].contentLabel.text = _currShopPacks[i].itemDescription;
                // On tab 3 the details caption overrides any caption set above.
                if(tabGroup.currTab == 3){
                    _economyItems[i].buyTitle.text = "详情";
                }
            }
		}
	}
	
	/// <summary>
	/// Finishes any running tweens, plays the click animation and stores the row index taken from
	/// the button name. Tab 0 upgrades the prop. On other tabs the pack name decides: the two free
	/// packs start a video ad, a month pack either grants its reward locally or is bought, a gift
	/// pack opens the gift view, and anything else is bought over the network.
	/// </summary>
	public void ClickBuy (GameObject button)
	{	
		Holoville.HOTween.HOTween.Complete();
		KAnimationEffectConfig.Instance.StartAnimationByName ("buttonClick", button.gameObject.transform);
			
		index = KUtils.ToInt(button.name);

		if (tabGroup.currTab == 0) {
			// BuyCallback removes itself when called, so each request adds one handler.
			KUINetwork.Callback += BuyCallback;
			KSoundManager.PlayAudio (Resources.Load (KNGUIUtils.UISoundPath + "upgrade") as AudioClip);
			KUINetwork.Upgrade (KPacketUpgrade.UpgradeType.Prop, _items[index].id);
			KPlatform.Instance.OpenUiEvent ("upGradeItem_" + _items [index].itemName);
					
		} else if (_currShopPacks [index].itemName.Equals ("stoneFreePack")) {
			KPlatform.Instance.VideoAD (0);
			KPlatform.Instance.ClickEvent ("stoneFreePack");
		}else if (_currShopPacks [index].itemName.Equals ("lifeFreePack")) {
			KPlatform.Instance.VideoAD (2);
			KPlatform.Instance.ClickEvent ("lifeFreePack");
		}else if(_currShopPacks[index].itemName.Contains("MonthPack")){
			// When currentCount is above 0, the reward is marked on the pack object and shown in
			// an item dialog; if it was already marked, an already-claimed dialog appears instead.
			if(_currShopPacks [index].currentCount > 0){
				if(_currShopPacks [index].monthRewarded){
					KNGUIController.Instance.OpenDialog ("您今天已经领取过奖励啦", null, "知道了", false, 0);
				}else{
					_currShopPacks [index].monthRewarded = true;
					KNGUIController.Instance.OpenItemDialog (null, 1, _currShopPacks [index].iconName, "x" + _currShopPacks [index].currPackCount,string.Empty,string.Empty,string.Empty,string.Empty);
				}
			}else{
				KUINetwork.Callback += BuyCallback;
				KUINetwork.Buy (KPacketBuy.BuyType.Prop, _currShopPacks[index]);
			}
		}else if (_currShopPacks [index].itemName.Contains ("gift")) {
			// An owned gift pack opens only a cannot-buy-again dialog, except pack 1003.
			if (_currShopPacks[index].currentCount > 0 && _currShopPacks[index].id != 1003){
				KNGUIController.Instance.OpenDialog ("该礼包不能重复购买", null, "知道了", false, 0);
			}else{
				KNGUIController.Instance.OpenGift(index);
			}
		}else{
			KUINetwork.Callback += BuyCallback;
			KUINetwork.Buy (KPacketBuy.BuyType.Prop, _currShopPacks[index]);
		}
	}
	
	/// <summary>
	/// Unsubscribes first so a later request does not call it again. On success it reads the last
	/// bought id. Ids 503 and 521 set the player flag and 502 the children flag, each only while
	/// its flag is unset and its rate is non-zero, and each shows a reward dialog. Id 552 with a
	/// non-zero month rate clears currBuyId, adds 300000 coins and shows a bonus dialog. Refresh
	/// runs after any success.
	/// </summary>
	private void BuyCallback (bool result)
	{	
		KUINetwork.Callback -= BuyCallback;
		if (result) {
			int buyId = KUINetwork.currBuyId;
			int childRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig ("childPackageRate"));
			int playerRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig ("playerPackageRate"));
			int monthRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig ("monthPackageRate"));
            bool isniudan = true;
            isniudan = false;
			
			if (buyId == 503 && !KNGUIConfigs.playerPackage && playerRate != 0 && !isniudan) {
				// Once set, showPlayerPack stops offering the player button, and Refresh below
				// runs it again.
				KNGUIConfigs.playerPackage = true;
				KNGUIController.Instance.OpenDialog ("恭喜你获得了90000银币，并获得了炫酷角色村长、毅哥、黄小磊、威哥、镇宇哥、贝儿、多多、萌羊羊、小费曼、曹格格、姐姐、啾儿", null, "知道了", false, 0);
			} else if (buyId == 521 && !KNGUIConfigs.playerPackage && playerRate != 0){
				KNGUIConfigs.playerPackage = true;
				KNGUIController.Instance.OpenDialog ("恭喜你获得了300钻石，并获得了炫酷角色村长、毅哥、黄小磊、威哥、镇宇哥、贝儿、多多、萌羊羊、小费曼、曹格格、姐姐、啾儿", null, "知道了", false, 0);
			} else if(buyId == 502 && !KNGUIConfigs.childrenPackage && childRate != 0 && !isniudan){
                KNGUIConfigs.childrenPackage = true;
                KNGUIController.Instance.OpenDialog("恭喜你获得了54000银币，并获得了炫酷角色贝儿、多多、萌羊羊、小费曼、姐姐、啾儿", null, "知道了", false, 0);
            }else if( buyId == 552 && monthRate != 0){
				KUINetwork.currBuyId = 0;
				KNGUIController.Instance.OpenDialog("恭喜你额外获得300000银币", null, "知道了", false, 0f);
				KGameState.Coin += 300000;
			}
			Refresh ();
		}
	}

	/// <summary>
	/// Looks up every object the widget uses by id or child path and loads the effect prefab. It
	/// expects children named Scroll View, Scroll View1, lifeBg, lifeBg/lifeSprite, playerPack,
	/// childrenPack and monthPack.
	/// </summary>
	public override void OnEnable ()
	{
		Instance = this;
		
		base.OnEnable ();
		
		tabGroup = GetGOById ("tabGroup").GetComponent<KNGUITabGroup> ();
		_scrollView = transform.Find ("Scroll View").GetComponent<UIScrollView> ();
		_scrollView1 = transform.Find ("Scroll View1").GetComponent<UIScrollView> ();
		// The first UIGrid found below each scroll view becomes that view's grid.
		_grid = _scrollView.gameObject.GetComponentInChildren<UIGrid> ();
		_grid1 = _scrollView1.gameObject.GetComponentInChildren<UIGrid> ();
		
		_lifeBg = transform.Find ("lifeBg").gameObject;
		_leftLivesLabel = GetGOById ("leftLivesLabel").GetComponent<UILabel> ();
		_lifeCountLabel = GetGOById ("lifeCountLabel").GetComponent<UILabel> ();
        _lifeSprite = transform.Find("lifeBg/lifeSprite").GetComponent<UISprite>();
		_levelUpFx = Resources.Load (KNGUIUtils.FXPath + "daojv_levelUpFX") as GameObject;

		_packPlayerButton = transform.Find ("playerPack").gameObject;
		_packChildrenButton = transform.Find ("childrenPack").gameObject;
		_packMonthButton = transform.Find ("monthPack").gameObject;

	}

	/// <summary>
	/// Only on tab 1, redraws the life count whenever KLife.Life differs from the last shown value;
	/// on other tabs _currLife is not updated.
	/// </summary>
	void Update ()
	{
		if (tabGroup.currTab == 1)
		{
			if (KLife.Life != _currLife)
			{
                SetLife(true, KLife.Life);
			}
		}
	}
	
	public override void OnDisable ()
	{
		base.OnDisable ();
		
		// Removes the handler added in Open so it does not stack when the widget opens again.
		tabGroup.TabChanged -= TabChanged;
	}

}
