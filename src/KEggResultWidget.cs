/*
 * Shows the outcome of an egg draw held in KEggWidget.SelectEgg and lets the player draw the same
 * egg again. Open creates a bottom bar, shows the egg's price, plays a sound, adjusts the buy
 * controls by egg name, and then calls Refresh. Refresh fills either the pet panel or the middle
 * item slot. For a pet, Refresh stamps _showTime, and Update waits half a second before calling
 * ShowPetUp once to reveal the max-level, level-up or new badge. ClickBuy sends a repeat purchase,
 * and StakeCallback closes this widget and opens KopenEggWidget on success.
 */
using UnityEngine;
using System;

public class KEggResultWidget : KNGUIWidget {
	//Label
	private UILabel _titleLabel;			//标题
	private UILabel _lineageLabel;			//品阶
	private UILabel _nameLabel;				//物品名称
	private UILabel _contentLabel;			//内容
	
	
	private GameObject _buyButton;			//购买按钮
	private UILabel _buyTitle;				//购买按钮标题
	private KNGUIPriceBg _priceBg;			//价格背景
	private UILabel _priceLabel;			//价格Label
	
	private UILabel _itemNameLabel1;
	private UILabel _itemNameLabel2;
	private UILabel _itemNameLabel3;
	private UILabel _levelInfoLabel;
	private UILabel _lvInfoLabel;			//等级信息

	//Sprite
	private UISprite _petIcon;				//宠物Logo
	/// <summary>
	/// Slots 1 and 3 are found in OnEnable, but Refresh keeps their backgrounds hidden.
	/// </summary>
	private UISprite _itemIcon1;			//物品Logo
	private UISprite _itemIcon2;			//物品Logo
	private UISprite _itemIcon3;			//物品Logo
	private UISprite _maxIcon;            //满级
	
	//Texture
	private GameObject _petBg;
	private GameObject _itemBg1;
	private GameObject _itemBg2;
	private GameObject _itemBg3;
	/// <summary>
	/// Badge shown beside the counter in _superBuyNumLabel.
	/// </summary>
	private GameObject _superTexture;       //SuperBuyNumBg;
	private UILabel _superBuyNumLabel;


	private KBottomWidget _bw;
	
	private UITexture _upTexture;		//升级箭头
	private UISprite _levelIcon;
	
	private UISprite _new;				//宠物new
	private UILabel _newPet;				//宠物new
	
	/// <summary>
	/// Time.time at which Refresh showed a pet; Update measures its half-second delay from here.
	/// </summary>
	private float _showTime;
	/// <summary>
	/// Set by ShowPetUp so that Update triggers it only once.
	/// </summary>
	private bool _hasShow;
	
	
	private KShopPet _pet;
	
	public KEggResultWidget() {
	}
	
	public override void Open() {
		
		// The bottom bar belongs to this widget and is closed together with it in Close. Its start
		// button is hidden and a pet share option is shown.
		_bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;
		if(_bw != null) {
			_bw.startButton.SetActive(false);
			_bw.ShowShare(KShareWidget.shareType.pet);
		}
		
		base.Open();
		
		// Price and currency come from the selected egg, so the button shows the cost of drawing
		// it again.
		_priceBg.SetMoneyType(KEggWidget.SelectEgg.currMoneyType);
		_priceLabel.text = KEggWidget.SelectEgg.currentPrice.ToString();
		
		KSoundManager.PlayInterlude(Resources.Load(KNGUIUtils.UISoundPath + "LotterySuccess_Music") as AudioClip, false);
		
		// For "egg 1" the buy button, its title and the super badge are all hidden, and the
		// counter text is cleared.
		if(KEggWidget.SelectEgg.itemName.Equals("egg 1")) {
			_buyButton.SetActive(false);
			_buyTitle.gameObject.SetActive(false);
			_superTexture.SetActive(false);
			_superBuyNumLabel.text = string.Empty;
		}
		if(KEggWidget.SelectEgg.itemName.Equals("egg 2")) {
			// The counter is 6 minus the stored "egg_bd" value, which defaults to 1. For example,
			// a stored 2 displays 4.
			_superBuyNumLabel.text = (6 - KGameState.GetInt("egg_bd", 1)).ToString();
			_superTexture.SetActive(true);
		}
		
		Refresh();
	}
	
	public override void Close() {
		// Closes the bottom bar created in Open before closing this widget.
		_bw.Close();	
		base.Close();
	}
	
	public override void OpenCompleted() {
		base.OpenCompleted();
		// ClickBuy is removed while a purchase is pending and added back in StakeCallback.
		UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
		UIEventListener.Get(_buyButton).onClick += ClickBuy;
	}
	
	public override void ClickReturn(GameObject button) {
		Close();
		base.ClickReturn(button);
	}
	
	private void Refresh() {
		// Only the middle item slot or the pet panel is ever made visible.
		_itemBg1.SetActive(false);
		_itemBg3.SetActive(false);

		if(KEggWidget.SelectEgg.openPet != null) {
			_pet = KEggWidget.SelectEgg.openPet;
			_titleLabel.text = "获得了一只新宠物";
			_lvInfoLabel.text = _pet.currLevelString;
			
			// A pet result hides the item slot and shows the pet panel instead.
			_itemBg2.SetActive(false);
			_petBg.SetActive(true);
			
			_lineageLabel.text = _pet.rarityDescription;
			KNGUIUtils.SetRarity(ref _levelIcon, _pet.rarityDescription);
			
			_nameLabel.text = _pet.itemDisplayName;
			_contentLabel.text = _pet.itemDescription;
			_itemNameLabel2.text = string.Empty;
			
			// All level badges start hidden, and ShowPetUp reveals the fitting one after the
			// delay.
			_maxIcon.gameObject.SetActive(false);
			
			_upTexture.gameObject.SetActive(false);
			_new.gameObject.SetActive(false);
			
			// Starting the timer here means Update, which also needs _pet set, can fire ShowPetUp.
			_showTime = Time.time;
			
			KNGUIUtils.SetIcon(ref _petIcon, _pet.iconName, true);
		} else {
			// For items, only the first entry of openDescriptions and openIconNames is shown.
			_titleLabel.text = "获得了以下物品";
			_itemBg2.SetActive(true);
			_petBg.SetActive(false);
			_lineageLabel.text = string.Empty;
			_nameLabel.text = string.Empty;
			_contentLabel.text = string.Empty;
			_itemNameLabel2.text = KEggWidget.SelectEgg.openDescriptions[0];
			
			KNGUIUtils.SetIcon(ref _itemIcon2, KEggWidget.SelectEgg.openIconNames[0], true);
		}
	}
	
	private void ShowPetUp() {
		//宠物上升
		if(_pet.currLevel == _pet.maxLevel) {
			_maxIcon.gameObject.SetActive(true);
			_upTexture.gameObject.SetActive(true);
			//升级Label
			_levelInfoLabel.text = "等级已满";
			// At max level the label and arrow are placed at fixed coordinates rather than
			// animated.
			_levelInfoLabel.gameObject.transform.localPosition = new Vector3(140.0f, -10f, 0.0f);
			_upTexture.gameObject.transform.localPosition = new Vector3(140.0f, -62f, 0.0f);
		} else {
			if(_pet.currLevel != 1) {
				_levelInfoLabel.text = "等级提升";
				
				_upTexture.gameObject.SetActive(true);
				// moveUp is started on both the transform and the UIWidget of the arrow and of the
				// label.
				KAnimationEffectConfig.Instance.StartAnimationByName("moveUp", _upTexture.gameObject.transform);
				KAnimationEffectConfig.Instance.StartAnimationByName("moveUp", _upTexture.GetComponent<UIWidget>());
				KAnimationEffectConfig.Instance.StartAnimationByName("moveUp", _levelInfoLabel.gameObject.transform);
				KAnimationEffectConfig.Instance.StartAnimationByName("moveUp", _levelInfoLabel.GetComponent<UIWidget>());
			} else {
				_new.gameObject.SetActive(true);
				_newPet.gameObject.SetActive(true);
				_newPet.text = "新";
			}
		}
		// Set in every branch, so Update never repeats the reveal.
		_hasShow = true;
	}
	
	private void ClickBuy(GameObject button) {
		// The callback is subscribed before the request, and the click handler is removed so a
		// second tap cannot start another purchase until the reply arrives.
		KUINetwork.Callback += StakeCallback;
		UIEventListener.Get(_buyButton).onClick -= ClickBuy;
		// "egg 1" buys with DrawPet, and every other egg buys with DrawPetSuper.
		if(KEggWidget.SelectEgg.itemName.Equals("egg 1")) {
			//购买蛋
			KUINetwork.Buy(KPacketBuy.BuyType.DrawPet, KEggWidget.SelectEgg);
		} else {
			//购买蛋
			KUINetwork.Buy(KPacketBuy.BuyType.DrawPetSuper, KEggWidget.SelectEgg);
		}
	}
	
	private void StakeCallback(bool result) {
		// Unsubscribing first means each reply is handled once. The buy button is re-armed whether
		// or not the purchase succeeded.
		KUINetwork.Callback -= StakeCallback;
		UIEventListener.Get(_buyButton).onClick += ClickBuy;
		if(result) {
			Close();
			KopenEggWidget tmp = KNGUIController.Instance.CreateWidget("KopenEggWidget", false, false) as KopenEggWidget;
			if(tmp != null) {
				// KEggWidget.Select is the index of the chosen egg, so the result screen opens
				// KopenEggWidget with 1 for the first egg and 2 for the second.
				tmp.Open(KEggWidget.Select + 1);
			}
		}
	}
	
	public override void OnEnable() {
		base.OnEnable();
		
		// Every part is looked up by id or child path. A missing path makes transform.Find return
		// null, and the following call then throws.
		_titleLabel = GetGOById("titleLabel").GetComponent<UILabel>();
		_lineageLabel = GetGOById("lineageLabel").GetComponent<UILabel>();
		_nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
		_contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
		
		
		_buyButton = GetGOById("buyButton");
		_buyTitle = GetGOById("buyTitle").GetComponent<UILabel>();
		_priceBg = GetGOById("priceBg").GetComponent<KNGUIPriceBg>();
		_priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();
		
		_itemNameLabel1 = GetGOById("itemNameLabel1").GetComponent<UILabel>();
		_itemNameLabel2 = GetGOById("itemNameLabel2").GetComponent<UILabel>();
		_itemNameLabel3 = GetGOById("itemNameLabel3").GetComponent<UILabel>();
		_levelInfoLabel = GetGOById("levelInfoLabel").GetComponent<UILabel>();
		_lvInfoLabel = GetGOById("lvInfoLabel").GetComponent<UILabel>();
		
		_petBg = transform.Find("bg/petBg").gameObject;
		_itemBg1 = transform.Find("bg/itemBg1").gameObject;
		_itemBg2 = transform.Find("bg/itemBg2").gameObject;
		_itemBg3 = transform.Find("bg/itemBg3").gameObject;
		
		_itemIcon1 = transform.Find("bg/itemBg1/Sprite/Sprite/icon").GetComponent<UISprite>();
		_itemIcon2 = transform.Find("bg/itemBg2/Sprite/Sprite/icon").GetComponent<UISprite>();
		_itemIcon3 = transform.Find("bg/itemBg3/Sprite/Sprite/icon").GetComponent<UISprite>();
		_petIcon = transform.Find("bg/petBg/icon").GetComponent<UISprite>();
		_maxIcon = transform.Find("bg/petBg/maxSprite").GetComponent<UISprite>();
		_upTexture = transform.Find("bg/petBg/up").GetComponent<UITexture>();
		_levelIcon = transform.Find("bg/petBg/numbg").GetComponent<UISprite>();
		_new = transform.Find("bg/new").GetComponent<UISprite>();
		
		_newPet = GetGOById("petNew").GetComponent<UILabel>();
		_superBuyNumLabel = GetGOById("eggNumLabel").GetComponent<UILabel>();
		_superTexture = transform.Find("bg/SuperTexture").gameObject;
	}

	private void Update() {
		// Fires once, at least 0.5 seconds after Refresh showed a pet. It never fires for item
		// results unless _pet was set earlier.
		if((Time.time - _showTime > 0.5f) && !_hasShow && _pet != null) {
			ShowPetUp();
		}
	}
}
