/*
 * Shows one pet's detail page: its 3D model, rarity, level bar, current and next ability text, and
 * the character it pairs with, with buttons to upgrade, buy the full level, or go get the pet.
 * OnEnable resolves every child control, Open builds the model and the pairing panel, and Refresh
 * picks one of three layouts (locked, maxed, upgradable) from currPet. Upgrade and buy-full
 * requests go through KUINetwork, and NetCallback plays effects, redraws, and may award a one-time
 * level coupon at levels 5, 10 and 15. currPet is static and must be set before the widget opens,
 * as KPetHandbookWidget.ClickPet does.
 */
using UnityEngine;

public class KPetDetailWidget : KNGUIWidget
{
    /// <summary>
    /// Pet shown by the page; being static, the caller can set it before this widget instance
    /// exists, and every method here reads it.
    /// </summary>
    public static KShopPet currPet;
    UILabel _currLAbiLabel;
    UILabel _nextLAbiLabel;
    UILabel _nameLabel;
    UILabel _upgradeLabel;
    UILabel _currLLabel;
    UILabel _maxLLabel;
    UILabel _comboLabel;
    UILabel _basicLabel;
    UILabel _currLLabel1;
    UILabel _nextLLabel;
    UILabel _iconAbiLabel;
    UILabel _iconNameLabel;
    UILabel _nextLevelAbiLabel;
    UILabel _currLevelAbiLabel;
    UILabel _maxLevelLabel;
    UILabel _notGetAbiDisLabel;
    UILabel _notGetAbiLabel;
    UILabel _notGetLabel;
    UILabel _nextLevelNoticeLabel;
    UISprite _icon;
    UISlider _petAbiBar;
    UISlider _petLevelBar;
    UILabel _petCurrLevelLabel;
    GameObject _nextGetSprite;
    GameObject _notGetSprite;
    GameObject _getSprite;
    GameObject _upgradeButton;
    GameObject _buyFullTexture;
    UILabel _buyFullAbiLabel;
    UILabel _priceLabel;
    UILabel _lineageLabel;
    KNGUIPriceBg _priceLabelBg;
    Transform _t;
    Transform _modelAnchor;
    UISprite _treasureIcon;
    UISprite _characterIcon;
    UITexture _petS;
    KTopWidget _tw;
    KBottomWidget _bw;
    bool _unLock;
    UISprite _levelIcon;

    string playerName = string.Empty;
    string playerDisplayName = string.Empty;
    /// <summary>
    /// Message text for the level coupon dialog, built in NetCallback.
    /// </summary>
    string zalroniaGift;
    /// <summary>
    /// Coupon amount that chargeZalroniaConpon sets for the level just reached; NetCallback then
    /// reads it into the dialog message.
    /// </summary>
    int _zalroniaMoney;

    public override void Open()
    {
        base.Open();
        // The top and bottom bars are separate widgets created here and closed again in Close.
        _tw = KNGUIController.Instance.CreateWidget("KTopWidget") as KTopWidget;
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget") as KBottomWidget;
        if (_bw != null)
        {
            _bw.startButton.SetActive(false);
        }


        // Without a model for this pet name, _t stays unset and no model is shown.
        GameObject go = KPetManager.Instance.GetPetModel(currPet.itemName);
        if (go != null)
        {
            _t = KNGUIUtils.CreateModel(go, Vector3.zero, new Vector3(0, 180, 0), new Vector3(164, 164, 164), _modelAnchor);
            // These two pet models are shown at scale 110 instead of the 164 used for the rest.
            if(currPet.itemName.Equals("Pet_14") || currPet.itemName.Equals("Pet_20")){
                _t.localScale = new Vector3(110,110,110);
            }
        }


        // The result selects the pairing panel: empty hides it, "All_Player" shows a generic
        // all-characters entry with its own description, and any other value is matched by
        // itemName against the "player" shop group.
        playerName = KPurchasingItemManager.Instance.PlayerNameForRelationshipPet(currPet.itemName);
        KShopItem[] needShowArray = KShop.Instance.GetGroupItems("player");
        KShopPlayer[] array = new KShopPlayer[needShowArray.Length];



        if (playerName == string.Empty)
        {

            _icon.gameObject.SetActive(false);
            _iconNameLabel.text = string.Empty;
            _iconAbiLabel.text = string.Empty;
        }
        else if (playerName == "All_Player")
        {
            _icon.gameObject.SetActive(false);
            _iconNameLabel.text = "所有角色";
            string description = KPurchasingItemManager.Instance.RelationshipDescriptionForPetAndPlayer(currPet.itemName, "All_Player");
            _iconAbiLabel.text = description;
        }
        else
        {
            _icon.gameObject.SetActive(true);
            // If no player in the group matches, the icon stays active and the name and ability
            // labels keep their previous text.
            for (int i = 0; i < array.Length; i++)
            {

                array[i] = needShowArray[i] as KShopPlayer;
                if (array[i].itemName == playerName)
                {
                    KNGUIUtils.SetIcon(ref _icon, array[i].iconName, false);

                    _iconNameLabel.text = array[i].itemDisplayName;

                   
                    _iconAbiLabel.text = currPet.relationDescription;
                    break;
                }
            }
        }
        // Drawn here so the page has content before OpenCompleted, which draws it again after
        // wiring the buttons.
        Refresh();

    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        if (_bw != null)
        {
            // Handlers are attached only when the bottom bar exists; the red button starts as
            // ClickStake, and Refresh replaces that handler in the upgradable state.
            UIEventListener.Get(_upgradeButton).onClick += ClickUpgrade;
            UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
            UIEventListener.Get(_bw.redButton).onClick += ClickStake;

        }
        Refresh();
    }

    /// <summary>
    /// Draws the whole page from currPet in one of three layouts. A locked pet shows the first
    /// level's ability and a red button to get the pet. A pet that can't upgrade shows the last
    /// level's ability and a full level bar. Otherwise the page shows the current and next
    /// abilities, the price, and the upgrade button. Runs on open and after each successful
    /// upgrade.
    /// </summary>
    void Refresh()
    {
        KNGUIUtils.SetRarity(ref _levelIcon, currPet.rarityDescription);
        _nameLabel.text = currPet.itemDisplayName;
        _currLLabel.text = currPet.currLevelString;
        _basicLabel.text = currPet.itemDescription;
        _currLLabel1.text = "等级信息";

        //宠物是否已解锁
        if (currPet.itemLocked)
        {
            _bw.ShowRedButton("获取宠物");
            _notGetSprite.SetActive(true);
            _getSprite.SetActive(false);
            _currLLabel1.text = string.Empty;
            _petCurrLevelLabel.text = string.Empty;
            _petLevelBar.gameObject.SetActive(false);
            _currLevelAbiLabel.gameObject.SetActive(false);
            _currLAbiLabel.text = string.Empty;
            _nextLevelAbiLabel.gameObject.SetActive(false);
            _nextLevelNoticeLabel.gameObject.SetActive(false);
            _nextLAbiLabel.text = string.Empty;
            _upgradeButton.SetActive(false);
            _upgradeLabel.gameObject.SetActive(false);
            _priceLabelBg.gameObject.SetActive(false);
            _priceLabel.gameObject.SetActive(false);
            _notGetLabel.gameObject.SetActive(true);
            _notGetLabel.text = "未获取";
            _notGetAbiLabel.gameObject.SetActive(true);
            _notGetAbiDisLabel.text = currPet.levelInfos[0].levelDescription;
            // A locked pet fills the ability bar as if it were at level 1, e.g. maxLevel 10 gives
            // 0.1.
            _petAbiBar.value = 1f / (float)currPet.maxLevel;

        }
        else
        {
			_petLevelBar.gameObject.SetActive(true);
            ////宠物满级
             if (!currPet.canUpgrade)
            {
				_bw.HideBuyFullButton();
				// The buy-full banner appears only when this user flag is set.
				if(KUser.selectPetIsUpgradeFull){
					_buyFullTexture.gameObject.SetActive(true);
					_buyFullAbiLabel.text = "每局游戏开局时获得免费的省心起跑效果";
				}
                _notGetSprite.SetActive(true);
                _getSprite.SetActive(false);
                _currLLabel1.text = string.Empty;
               
                
                _petLevelBar.value = 1f;
                _petCurrLevelLabel.text = "等级:"+currPet.maxLevel;
                _currLevelAbiLabel.gameObject.SetActive(false);
                _currLAbiLabel.text = string.Empty;
                _nextLevelAbiLabel.gameObject.SetActive(false);
                _nextLAbiLabel.text = string.Empty;
                _upgradeButton.SetActive(false);
                _upgradeLabel.gameObject.SetActive(false);
                _priceLabelBg.gameObject.SetActive(false);
                _priceLabel.gameObject.SetActive(false);
                _nextLevelNoticeLabel.gameObject.SetActive(false);
                _notGetLabel.text = "宠物等级MAX";
                _notGetAbiLabel.gameObject.SetActive(true);
                _petAbiBar.value = 1f;
                _notGetAbiDisLabel.text = currPet.levelInfos[currPet.levelInfos.Length - 1].levelDescription;

            }
            else
            {
                // The red button is rewired here: clearing onClick drops ClickStake and any
                // earlier ClickBuyFull, so after Open, OpenCompleted and this step the button
                // carries a single ClickBuyFull handler.
                _bw.ShowBuyFullButton("购买后自带省心起跑道具效果");
                _bw.ShowButtonFX(_bw.redButton.transform);
                UIEventListener.Get(_bw.redButton).onClick = null;
                UIEventListener.Get(_bw.redButton).onClick += ClickBuyFull;
                _notGetSprite.SetActive(false);
                _getSprite.SetActive(true);

                // Entry currLevel of levelInfos describes the next level, and the price and its
                // money type come from that entry.
                if (currPet.currLevel < currPet.maxLevel)
                {
                    _currLAbiLabel.text=currPet.levelInfos[currPet.currLevel].levelDescription;
                    KShopUpgradeProduct.LevelInfo temp = currPet.levelInfos[currPet.currLevel];
                    _priceLabelBg.SetMoneyType(temp.moneyType);

                    
                    _nextLAbiLabel.text = currPet.currLevelDescription;
                    _priceLabel.text = currPet.currLevelPrice.ToString();

                }
                
                // Both bars show the fraction of levels reached, e.g. level 3 of 10 gives 0.3.
                _petAbiBar.value = (float)currPet.currLevel / (float)currPet.maxLevel;
                _petLevelBar.value = (float)currPet.currLevel / (float)currPet.maxLevel;
                _petCurrLevelLabel.text = "等级:"+currPet.currLevel;
                _currLevelAbiLabel.gameObject.SetActive(true);
                // These two labels overwrite the values set in the block above, so the current
                // label shows currLevelDescription and the next label shows levelInfos[currLevel].
                _currLAbiLabel.text = currPet.currLevelDescription;
                _nextLevelAbiLabel.gameObject.SetActive(true);
                _nextLAbiLabel.text = currPet.levelInfos[currPet.currLevel].levelDescription;
                _upgradeButton.SetActive(true);
                _nextLevelNoticeLabel.gameObject.SetActive(true);
                _upgradeLabel.gameObject.SetActive(true);
                _priceLabelBg.gameObject.SetActive(true);
                _priceLabel.gameObject.SetActive(true);
                _notGetLabel.text = string.Empty;
                _notGetAbiLabel.gameObject.SetActive(false);
                _notGetAbiDisLabel.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Closes the bars created in Open together with the page.
    /// </summary>
    public override void Close()
    {
        _tw.Close();
        _bw.Close();
        base.Close();
    }

    /// <summary>
    /// Subscribes NetCallback before sending so the reply is handled; NetCallback unsubscribes
    /// itself.
    /// </summary>
    void ClickBuyFull(GameObject button)
    {
        KUINetwork.Callback += NetCallback;
        KUINetwork.Upgrade(KPacketUpgrade.UpgradeType.PetFull, currPet.id);
    }

    void ClickUpgrade(GameObject button)
    {
		// Finishes any running tweens so the click animation starts from a settled state.
		Holoville.HOTween.HOTween.Complete ();
		KAnimationEffectConfig.Instance.StartAnimationByName ("buttonClick", button.gameObject.transform);
        KUINetwork.Callback += NetCallback;
        KUINetwork.Upgrade(KPacketUpgrade.UpgradeType.Pet, currPet.id);
    }


    /// <summary>
    /// Leaves the page and opens the egg widget, which is what the red button does while it is
    /// labelled to get the pet.
    /// </summary>
    void ClickStake(GameObject button)
    {
        Close();
	KNGUIController.Instance.CreateWidget("KEggWidget", false, true);
        
    }


    /// <summary>
    /// Handles the reply to an upgrade or buy-full request, removing itself first so each request
    /// is handled once. On success it plays the level-up effect and sound, redraws the page, then
    /// checks the coupon rule.
    /// </summary>
    void NetCallback(bool result)
    {
        KUINetwork.Callback -= NetCallback;
        if (result)
        {
            object obj = Resources.Load(KNGUIUtils.FXPath + "upgradeLevelFx");
            GameObject go = obj as GameObject;
            GameObject nbj = TransformUtils.Instantiate(go, _modelAnchor) as GameObject;
            // The effect is layered in front of the pet texture so it draws over the model.
            KNGUIUtils.RefreshRQByWidget(_petS.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, nbj);
            KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "upgrade") as AudioClip);
            Refresh();

           

            // The coupon is offered only when the online config "zalronia2" is "true" and the
            // build is none of the four listed Android versions.
            if(KConfig.Instance.GetOnlineConfig("zalronia2").Equals("true") && (KConfig.Instance.version != KConfig.versionEnum.androidDianxin && KConfig.Instance.version != KConfig.versionEnum.androidLiantong &&
                KConfig.Instance.version != KConfig.versionEnum.androidYidong && KConfig.Instance.version != KConfig.versionEnum.android_mobileMM)){
                // Each of levels 5, 10 and 15 pays once, because chargeZalroniaConpon sets its
                // KNGUIConfigs flag, so reaching the same level again shows nothing.
                if((currPet.currLevel == 5 && !KNGUIConfigs.zalroniaCoupon1)  ||  (currPet.currLevel == 10 && !KNGUIConfigs.zalroniaCoupon2)  ||  (currPet.currLevel == 15 && !KNGUIConfigs.zalroniaCoupon3)){

                    chargeZalroniaConpon(currPet.currLevel);
                    
                    // The message reads _zalroniaMoney, so chargeZalroniaConpon has to run first.
                    zalroniaGift = "恭喜你的" + currPet.itemDisplayName + "升级到" + currPet.currLevel + "级，村长在这里奖励你" + _zalroniaMoney + "元苏宁易购券，赶紧下载苏宁易购畅快购物吧~";
                    KNGUIController.Instance.OpenGetGiftDialog(zalroniaGift, OpenZalroNiaWeb, "领取",false);
                }
            }
        }
    }

    /// <summary>
    /// Marks the level's coupon as given and sets its amount: level 5 gives 10, level 10 gives 20,
    /// level 15 gives 30; any other level changes nothing.
    /// </summary>
    void chargeZalroniaConpon(int level){
        switch (level){
            case 5:
                KNGUIConfigs.zalroniaCoupon1 = true;
                _zalroniaMoney = 10;
                break;
            case 10:
                KNGUIConfigs.zalroniaCoupon2 = true;
                _zalroniaMoney = 20;
                break;
            case 15:
                KNGUIConfigs.zalroniaCoupon3 = true;
                _zalroniaMoney = 30;
                break;
        }
         
    }

    void OpenZalroNiaWeb(){
        // The second argument is the current level times 200, e.g. level 10 passes 2000.
        KNGUIController.OpenZalroniaWeb(1001,currPet.currLevel*2*100);
    }


    /// <summary>
    /// Resolves every control by id or child path; Open and Refresh read these fields, so this has
    /// to run before them.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        _currLAbiLabel = GetGOById("currLAbiLabel").GetComponent<UILabel>();
        _nextLAbiLabel = GetGOById("nextLAbiLabel").GetComponent<UILabel>();
        _nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
        _upgradeLabel = GetGOById("upgradeBLabel").GetComponent<UILabel>();
        _currLLabel = GetGOById("currLLabel").GetComponent<UILabel>();
        _maxLLabel = GetGOById("maxLLabel").GetComponent<UILabel>();
        _comboLabel = GetGOById("comboLabel").GetComponent<UILabel>();
        _basicLabel = GetGOById("basicLabel").GetComponent<UILabel>();
        _currLLabel1 = GetGOById("currLLabel1").GetComponent<UILabel>();
        _nextLLabel = GetGOById("nextLLabel").GetComponent<UILabel>();

        _upgradeButton = GetGOById("upgradeButton");
		_priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();
        _lineageLabel = GetGOById("lineageLabel").GetComponent<UILabel>();
        _priceLabelBg = GetGOById("priceLabelBg").GetComponent<KNGUIPriceBg>();
        _iconAbiLabel = GetGOById("iconAbiLabel").GetComponent<UILabel>();
        _iconNameLabel = GetGOById("iconNameLabel").GetComponent<UILabel>();
        _nextLevelAbiLabel = GetGOById("nextLevelAbiLabel").GetComponent<UILabel>();
        _currLevelAbiLabel = GetGOById("currLevelAbiLabel").GetComponent<UILabel>();
        _maxLevelLabel = GetGOById("maxLevelLabel").GetComponent<UILabel>();
        _notGetAbiDisLabel = GetGOById("notGetAbiDisLabel").GetComponent<UILabel>();
        _notGetAbiLabel = GetGOById("notGetAbiLabel").GetComponent<UILabel>();
        _notGetLabel = GetGOById("notGetLabel").GetComponent<UILabel>();
        _nextLevelNoticeLabel = GetGOById("nextLevelTitle").GetComponent<UILabel>();
        _petAbiBar = GetGOById("petAbiBar").GetComponent<UISlider>();
        _petLevelBar = GetGOById("petLevelBar").GetComponent<UISlider>();
        _petCurrLevelLabel = GetGOById("cuLevelLabel").GetComponent<UILabel>();
		_buyFullAbiLabel = GetGOById("buyFullAbiLabel").GetComponent<UILabel>();
        // The model anchor sits under TL, whose UITexture is also kept as _petS for layering the
        // upgrade effect.
        _modelAnchor = transform.Find("TL/modelAnchor");
        _notGetSprite = transform.Find("NoneGetSprite").gameObject;
        _getSprite = transform.Find("B").gameObject;
        _icon = transform.Find("TR2/icon").GetComponent<UISprite>();
        _nextGetSprite = transform.Find("B/nextSprite").gameObject;
        _petS = transform.Find("TL").GetComponent<UITexture>();
        _levelIcon = transform.Find("TL/levelIcon").GetComponent<UISprite>();
		_buyFullTexture = transform.Find("buyFullTexture").gameObject;
    }
}
