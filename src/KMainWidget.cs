/*
 * Runs the main menu screen: a sliding row of player character models that the user browses with
 * arrow buttons, unlocks or upgrades, plus buttons that lead to the other screens. OnEnable caches
 * the child widgets and Open then builds the top and bottom bars, the character models and one
 * position dot per character. OpenCompleted shows guide arrows and chance-based promotional popups
 * and wires up click handlers. After each switch, ChangeCompleted refreshes the labels and button
 * states for the character at _currIndex. Update polls score and life every frame and plays a pet
 * sound at random intervals, and Close tears the screen down before another widget opens.
 */
using System;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class KMainWidget : KNGUIWidget
{
	/// <summary>
	/// Points to the most recently enabled main widget; OnEnable assigns it.
	/// </summary>
	public static KMainWidget Instance;
	private UILabel _lifeLabel;
	private GameObject _lifeButton;
	private UILabel _rankLabel;
	private GameObject _rankButton;
	private UILabel _bestScoreLabel;
	private GameObject _rewardButton;
	private UILabel _nameLabel;
	private GameObject _leftButton;
	private GameObject _rightButton;
	private GameObject _characterButton;
	private GameObject _characterTitle;
	private GameObject _petButton;
	private GameObject _petTitle;
	private GameObject _itemButton;
	private GameObject _unLockButton;
	private GameObject _unLockBtnLabel;
	private GameObject _zuheTexture;
	private KNGUIPriceBg _priceBg;
	private UILabel _priceLabel;
	private UILabel _unlockLabel;
	private GameObject _itemTitle;
	private UILabel _worldLabel;
	private GameObject _lock;
	private KTopWidget _tw;
	private KBottomWidget _bw;
	private GameObject fx;
	private UILabel _info1Level;
	private UILabel _info1Skill;
	private GameObject _zuheSkill;
	private UILabel _zuheInfol;
	private UILabel _zuheLabel;
	private UISprite _lifeSprite;
	private UILabel _unlockAbLabel;
	private GameObject _giftButton;
	private GameObject _giftFX;
	private GameObject giftFX;
	private UISprite _nameBg;
	private GameObject _routeButton;
	private GameObject _routeFx;
	private UISprite _rarity;
	private GameObject _lockSprite;
	private UILabel _lockLabel;
	private GameObject _playerCollider;
	private GameObject _petCollider;
	private UILabel _upGradeTapLabel;
	private UISprite _upGradeTap;
	private GameObject _freePackButton;
	private GameObject _freePackFx;
	/// <summary>
	/// Upgrade levels left for the current character; ChangeCompleted computes it before SetActive,
	/// which reads it to decide whether the upgrade tap shows.
	/// </summary>
	private int _toUpLevel;
	public KSelectDialogWidget selectDialogWidget;

	/// <summary>
	/// -1 serves as "not yet shown" so that the first Update always writes the labels, because any
	/// real value from KUser differs from it.
	/// </summary>
	private int _life = -1;
	private int _bestScore = -1;

	/// <summary>
	/// Static counter that outlives this widget; once it exceeds 2, PlayerInit switches the
	/// selection to the first locked character and resets it to 0.
	/// </summary>
	public static int playTime = 0;
	/// <summary>
	/// Set while the slide tween runs, so Left and Right ignore clicks until ChangeCompleted clears
	/// it; without it, tweens could overlap and the anchor would drift off the grid.
	/// </summary>
	private bool _changing = false;
	public bool isOpenMain = false;

	// 角色切换
	private int _currIndex;
	private KShopPlayer[] _playerArr;
	private Transform[] _playerTrans;
	private Transform _playerAnchor;
	private Transform _petTran;
	private int _worldRank;
	/// <summary>
	/// _soundTime1 holds the time of the last pet sound and _durationTime the wait before the next
	/// one; PlayCatSound replaces the initial 2 seconds with 5, 6 or 7.
	/// </summary>
	private float _soundTime1 = 0;
	private float _soundTime2 = 0;
	private float _durationTime = 2.0f;
	private string currPet;
	/// <summary>
	/// Static record of the PlayTime value at which gift 0 last opened, so it opens at most once
	/// per PlayTime value, even if the screen reopens.
	/// </summary>
	private static int _gift1Flag = 0;

	private KSelectPointItem[] points;

	//关于弹出框
	private static bool _mmPackageShown = false;
	private static bool _firstBuyShown = false;

	/// <summary>
	/// Builds the screen. The bottom bar must exist before StartInit because the activity notice
	/// writes into its labels. PlayerInit must run before CreatePoints and SelectPoint because both
	/// read _playerArr, and SelectPoint also needs the points array that CreatePoints fills.
	/// </summary>
	public override void Open()
	{
        if (KUser.gameEntered && !KUser.gameGuided)
        {
            //第一次进主界面
            KUser.gameGuided = true;
        }
        KSoundManager.PlayMusic("Sounds/BGM/prepare03", false);

        _tw = KNGUIController.Instance.CreateWidget("KTopWidget", false, true) as KTopWidget;
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;
		if (_bw != null)
		{
			_bw.returnButton.SetActive(true);
			_bw.parentBg.SetActive(true);
			_bw.returnBg.SetActive(true);
			_bw.startBg.SetActive(true);
			_bw.settingsButton.SetActive(false);
			_bw.parentCButton.SetActive(true);
			StartInit();
			_bw.ShowButtonFX(_bw.startButton.transform);
		}

		// isOpenMain is true only while base.Open runs and is reset right after it.
		isOpenMain = true;
		base.Open();

        //设置路线
        _routeFx = TransformUtils.Instantiate(_giftFX, _routeButton.transform);
        KNGUIUtils.RefreshRQByWidget(_routeButton.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, _routeFx);

        //设置路线奖励感叹号
        for (int i = 0; i < KMissionManager.Instance.GetMileage().Length; i++)
        {
            if (KMissionManager.Instance.GetMileage()[i].targetMile <= KGameTempData.Instance.totalDistance && KMissionManager.Instance.GetMileage()[i].done && !KMissionManager.Instance.GetMileage()[i].rewarded)
            {
                KNGUIUtils.AddExclamationMark(_routeButton, 35, 30);
                break;
            }
        }

		_giftButton.SetActive(true);
		giftFX = TransformUtils.Instantiate(_giftFX, _giftButton.transform);
		KNGUIUtils.RefreshRQByWidget(_giftButton.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, giftFX);

		isOpenMain = false;

		Quaternion q = _leftButton.transform.localRotation;
		q.y = 180;
		_leftButton.transform.localRotation = q;

		PlayerInit();
		CreatePoints();
		SelectPoint(_currIndex);

		// GetMyIndex is zero-based, so index 0 displays as rank 1.
		_rankLabel.text = "排名:" + (KLeaderboard.Instance.GetMyIndex() + 1);
		_rankButton.GetComponent<UISprite>().spriteName = KLeaderboard.GetLevelIcon(KLeaderboard.Instance.myLevel);
		var tex = _rankButton.transform.Find("Sprite").GetComponent<UITexture>();
		KNGUIUtils.SetTexture(ref tex, KLeaderboard.GetTitleIcon(KLeaderboard.Instance.myLevel));
		_upGradeTap.transform.parent = this._characterButton.transform;

		// The loaded prefab is replaced by its instance in the same field, so Close destroys the
		// instance.
		fx = Resources.Load(KNGUIUtils.FXPath + "mainFX") as GameObject;
		fx = TransformUtils.Instantiate(fx, KNGUIController.Instance.anchorC);

		//init sound time
		_soundTime1 = Time.time;

		KPlatform.Instance.CheckVideoAvailable();
	}

	/// <summary>
	/// Runs after opening. It may add a forced guide, and flag records whether one was added; when
	/// no guide is up, it rolls the promotional popups. Finally it registers every click handler.
	/// </summary>
	public override void OpenCompleted()
	{
		base.OpenCompleted();

		var flag = false;

		// Step 1 of the main quest points the user at one target screen, if one is set, and moves
		// to step 2; with no target, the step is reset to 0.
		if (KNGUIConfigs.MainQuestStep == 1)
		{
			var guideAchWidget = KNGUIUtils.GetAchWidget2();
			if (!KUtils.IsNullOrEmpty(guideAchWidget))
			{
				if (guideAchWidget.Equals("KCharacterDetailWidget"))
				{
					KNGUIUtils.AddForceGuide(_characterTitle, _characterButton, 90, 30, ClickCharacter);
					flag = true;
				}
				else if (guideAchWidget.Equals("KPetWidget"))
				{
					KNGUIUtils.AddForceGuide(_petTitle, _petButton, 75, 25, ClickPet);
					flag = true;
				}
				else if (guideAchWidget.Equals("KEconomyWidget"))
				{
					KNGUIUtils.AddForceGuide(_itemTitle, _itemButton, 75, 25, ClickItem);
					flag = true;
				}

				KNGUIConfigs.MainQuestStep = 2;
			}
			else
			{
				KNGUIConfigs.MainQuestStep = 0;
			}
		}

		var newMission = KNGUIUtils.GetCurrMission();
		// A finished mission with id below 3 forces a guide onto the reward button. Otherwise, a
		// plain exclamation mark shows when any daily or achievement reward is unclaimed.
		if (newMission != null && newMission.id < 3 && newMission.done)
		{
			KNGUIUtils.AddForceGuide(_rewardButton, _rewardButton, 35, 30, ClickReward);
			flag = true;
		}
		else if (KMissionManager.Instance.HasDailyUnReward() || KMissionManager.Instance.HasAchievementUnReward())
		{
			KNGUIUtils.AddExclamationMark(_rewardButton, 35, 30);
		}

		// The rank button is marked when the user has no leaderboard name yet or when cups can be
		// collected.
		if (KUtils.IsNullOrEmpty(KLeaderboard.Instance.myName) || KNGUIConfigs.canGetCups)
		{
			KNGUIUtils.AddExclamationMark(_rankButton, 35, 30);
		}

		// 首次进入游戏不弹打折礼包
		var firstPlay = true;

		firstPlay = false;

		// Popups are skipped while a forced guide is up, so they do not cover the guide target.
		if (!flag)
		{
			if (firstPlay)
			{
				//首次游戏运气礼包
				var playerPackageRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("playerPackageRateIOS"));
				var playerPackageGiftProduct = KShop.Instance.GetProductByID(552);
				var random = UnityEngine.Random.Range(0, 100);
				if (random < playerPackageRate && !KNGUIConfigs.playerPackage)
				{
					KNGUIController.Instance.CreateWidget("KZuiyouhuiItem", false, true);
				}

				//弹出首次购买界面
				if (!KUser.hasFirstBuy && KConfig.Instance.GetOnlineConfig("openFirstBuy") == "true")
				{
					KNGUIController.Instance.OpenFirstBuyDialog();
				}


			}
			//不是第一次游戏弹出打折礼包
			else
			{
				// Each online rate is read as a percent: Random.Range(0, 100) returns 0 to 99, so
				// a rate of 30 passes for 30 of the 100 values, 0 never passes and 100 or more
				// always passes.
				var vipBag = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("vipBag"));
				var random1 = UnityEngine.Random.Range(0, 100);
				if (random1 < vipBag)
				{
					KNGUIController.Instance.OpenGift(4);
				}

				var petsUnlock = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("petsUnlock"));
				var random2 = UnityEngine.Random.Range(0, 100);
				// The pet offer also requires at least one locked pet and that the user has not
				// bought all pets.
				if (random2  < petsUnlock && PetsLock() && !KNGUIConfigs.hasBuyAllPets)
				{
					// 弹出宠物相关的优惠礼包
					var gift = KNGUIController.Instance.CreateWidget("KFavourableWidget", false, true)as KFavourableWidget;
				}

				var greedyGift = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("miaosha"));
				// With miaosha above 0, outside the androidDianxin version and at a new PlayTime
				// value: gift 0 always opens when PlayTime is exactly 4, and opens by chance at 5
				// or more; PlayTime 4 then 6 opens at 4 and may open at 6.
				if (_gift1Flag != KNGUIConfigs.PlayTime && KConfig.Instance.version != KConfig.versionEnum.androidDianxin && greedyGift > 0)
				{
					if (KNGUIConfigs.PlayTime == 4)
					{
						KNGUIController.Instance.OpenGift(0);
						_gift1Flag = KNGUIConfigs.PlayTime;
					}
					else if (KNGUIConfigs.PlayTime > 4 && UnityEngine.Random.Range(0, 100) < greedyGift)
					{
						KNGUIController.Instance.OpenGift(0);
						_gift1Flag = KNGUIConfigs.PlayTime;
					}
				}

				var playerPackageRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("playerPackageRate"));
				var childPackageRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("childPackageRate"));
				var monthPackageRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("monthPackageRate"));
				var playerPackageGiftProduct = KShop.Instance.GetProductByID(552);

				//扭出几率再弹出界面
				var playerPackageGiftProductRate = UnityEngine.Random.Range(0, 100);
				var childPackageRandom = UnityEngine.Random.Range(0, 100);
				var monthPackageRandom = UnityEngine.Random.Range(0, 100);
				if (playerPackageGiftProductRate < playerPackageRate && !KNGUIConfigs.playerPackage)
				{
					KNGUIController.Instance.CreateWidget("KZuiyouhuiItem", false, true);
				}
				if (childPackageRandom < childPackageRate && !KNGUIConfigs.childrenPackage)
				{
					KNGUIController.Instance.CreateWidget("KQuanjiesuoItem", false, true);
				}
				// The month package depends on product 552 having a currentCount of 0 or less, not
				// on a config flag.
				if (monthPackageRandom < monthPackageRate && playerPackageGiftProduct.currentCount <= 0)
				{
					KNGUIController.Instance.CreateWidget("KMonthPackageItem", false, true);
				}

				if (!KUser.hasFirstBuy && KConfig.Instance.GetOnlineConfig("openFirstBuy") == "true")
				{
					// When KUser.firstBuy is 1, the first-buy dialog opens on every opening;
					// otherwise the static flag limits it to once per process.
					if (KUser.firstBuy == 1)
					{
						KNGUIController.Instance.OpenFirstBuyDialog();
						_firstBuyShown = true;
					}
					else if (!_firstBuyShown)
					{
						KNGUIController.Instance.OpenFirstBuyDialog();
						_firstBuyShown = true;
					}
				}

				if (KConfig.Instance.version == KConfig.versionEnum.android_mobileMM &&
					!KNGUIConfigs.hasShowMMFreePackage &&
					KConfig.Instance.GetOnlineConfig("mmFreeGiftPackage") == "true" &&
					!_mmPackageShown)
				{
					KNGUIController.Instance.CreateWidget("KMMFreeGiftWidget", false, true);
					_mmPackageShown = true;
				}
			}


		}
		// Every fifth play, for example PlayTime 5 or 10, triggers the review prompt and resets
		// the counter; 0 is excluded so that a fresh counter does not trigger it.
		if (KNGUIConfigs.PlayTime != 0 && KNGUIConfigs.PlayTime % (5) == 0)
		{
			KPlatform.Instance.Review();
			KNGUIConfigs.PlayTime = 0;
		}
		// Handlers are added with +=, so each opening adds a new subscription; Close removes the
		// bottom-bar, unlock, collider and free pack ones.
		UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
		UIEventListener.Get(_bw.parentCButton).onClick += ClickParentC;
		UIEventListener.Get(_bw.startButton).onClick += ClickStart;
		UIEventListener.Get(_bw.buyButton).onClick += ClickBuy;
		UIEventListener.Get(_unLockButton).onClick += ClickBuy;
		UIEventListener.Get(_lifeButton).onClick += ClickLife;
		UIEventListener.Get(_rankButton).onClick += ClickRank;
		UIEventListener.Get(_rewardButton).onClick += ClickReward;
		UIEventListener.Get(_leftButton).onClick += ClickLeft;
		UIEventListener.Get(_rightButton).onClick += ClickRight;
		UIEventListener.Get(_characterButton).onClick += ClickCharacter;
		UIEventListener.Get(_petButton).onClick += ClickPet;
		UIEventListener.Get(_itemButton).onClick += ClickItem;
		UIEventListener.Get(_giftButton).onClick += ClickGift;
		UIEventListener.Get(_routeButton).onClick += ClickRoute;

		// The colliders sit over the character and pet models, so tapping a model acts like the
		// matching button.
		_playerCollider = transform.Find("playerCollider").gameObject;
		_petCollider = transform.Find("petCollider").gameObject;
		UIEventListener.Get(_playerCollider).onClick += ClickCharacter;
		UIEventListener.Get(_petCollider).onClick += ClickPetCollider;
		UIEventListener.Get(_freePackButton).onClick += ClickFreePack;
	}

	/// <summary>
	/// Closes the bars, removes handlers, then destroys the pet model, the player anchor from
	/// PlayerInit and the main effect before the base close; every navigation handler calls this
	/// before creating the next widget.
	/// </summary>
	public override void Close()
	{
		_tw.Close();
		_bw.Close();
		UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;
		UIEventListener.Get(_bw.parentCButton).onClick -= ClickParentC;
		UIEventListener.Get(_bw.startButton).onClick -= ClickStart;
		UIEventListener.Get(_bw.buyButton).onClick -= ClickBuy;
		UIEventListener.Get(_unLockButton).onClick -= ClickBuy;

		UIEventListener.Get(_playerCollider).onClick -= ClickCharacter;
		UIEventListener.Get(_petCollider).onClick -= ClickPetCollider;
		UIEventListener.Get(_freePackButton).onClick -= ClickFreePack;

		if (_petTran != null)
		{
			GameObject.Destroy(_petTran.gameObject);
		}

		GameObject.Destroy((_playerAnchor.gameObject));

		GameObject.Destroy(fx);

		base.Close();
	}

	void StartInit()
	{
		ShowActivityNotice();
	}



	/// <summary>
	/// Returns true as soon as any pet in the shop is locked, and false for an empty list.
	/// </summary>
	private bool PetsLock()
	{
		var pets = KShop.Instance.GetPets();
		for (var i = 0; i < pets.Length; i++)
		{
			if (pets[i].itemLocked)
			{
				 return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks one activity notice for the bottom bar. The label is hidden only when endlessLife is
	/// at least 600 and both multipliers are 0. Otherwise the checks run in order: endlessLife from
	/// 1 to 599, then 0, then double coin, then double exp. For example, endlessLife 300 with coin
	/// 1 shows only the recovery notice, and a negative endlessLife with no multipliers shows the
	/// label with empty text.
	/// </summary>
	private void ShowActivityNotice()
	{
		var endLessLife = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("endlessLife"));
		var isMultipleExpRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("Activity_MultipleExp"));
		var isMultipleCoinRate = KUtils.ToInt(KConfig.Instance.GetOnlineConfig("Activity_MultipleCoin"));

		var notice = string.Empty;

		if (endLessLife >= 600 && isMultipleExpRate == 0 && isMultipleCoinRate == 0)
		{
			_bw.labelBg.SetActive(false);
			_bw.addLabel.gameObject.SetActive(false);
		}
		else
		{
			_bw.labelBg.SetActive(true);
			_bw.addLabel.gameObject.SetActive(true);
			if (endLessLife < 600 && endLessLife > 0)
			{
				notice = "体力恢复速度翻倍";
			}
			else if(endLessLife == 0)
			{
				notice = "玩游戏不消耗体力";
			}
			else if (isMultipleCoinRate == 1)
			{
				notice = "玩游戏得双倍银币";
			}
			else if (isMultipleExpRate == 1)
			{
				notice = "玩游戏得双倍经验";
			}
		}

		_bw.addLabel.text = notice;
	}

	private void ClickLife(GameObject button)
	{
		KNGUIController.OpenLife();
	}

	private void ClickGift(GameObject button)
	{
		KNGUIController.OpenGem();
	}

	/// <summary>
	/// Closes this screen first so that its models and effects are destroyed before the route
	/// screen is built.
	/// </summary>
	private void ClickRoute(GameObject button)
	{
		Close();
		KNGUIController.Instance.CreateWidget("KRouteWidget", false, true);
	}

	/// <summary>
	/// A user with no leaderboard name gets the naming dialog and stays on this screen; only a
	/// named user leaves for the ranking list.
	/// </summary>
	private void ClickRank(GameObject button)
	{
		if (KUtils.IsNullOrEmpty(KLeaderboard.Instance.myName))
		{
			KNGUIController.Instance.OpenLadderDialog("进入天梯前给自己取一个名字吧", "确认创建");
		}
		else
		{
			Close();
			KNGUIController.Instance.CreateWidget("KRankingListWidget", false, true);
		}
	}

	private void ClickReward(GameObject button)
	{
		Close();
		KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "reward") as AudioClip);
		KNGUIController.Instance.CreateWidget("KRewardWidget", false, true);
	}

	/// <summary>
	/// The left arrow calls Right, which moves to the previous character by decreasing _currIndex;
	/// the right arrow calls Left, which moves to the next one.
	/// </summary>
	private void ClickLeft(GameObject button)
	{
		Right();
	}

	private void ClickRight(GameObject button)
	{
		Left();
	}

	/// <summary>
	/// An unlocked character opens its detail screen through the static currPlayer; a locked one
	/// offers to buy it through buyCurrentPlayer. The analytics event fires in both cases.
	/// </summary>
	private void ClickCharacter(GameObject button)
	{
		var player = _playerArr[_currIndex];

		if (!player.itemLocked)
		{
			Close();
			KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "/mainButton");
			KCharacterDetailWidget.currPlayer = _playerArr[_currIndex];
			KNGUIController.Instance.CreateWidget("KCharacterDetailWidget", false, true);
		}
		else
		{
			KNGUIController.Instance.OpenSelectDialog("角色尚未解锁，是否解锁该角色？", buyCurrentPlayer);
		}

		KPlatform.Instance.OpenUiEvent("characterDetail_" + player.itemName);
	}

	private void ClickPet(GameObject button)
	{
		Close();
		KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "/mainButton");
		KNGUIController.Instance.CreateWidget("KPetWidget", false, true);
	}

	/// <summary>
	/// Does nothing when no pet is selected, since there is then no pet model to open details for.
	/// </summary>
	private void ClickPetCollider(GameObject button)
	{
		if (!KUtils.IsNullOrEmpty(currPet))
		{
			Close();
			KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "/mainButton");
			KPetDetailWidget.currPet = KShop.Instance.GetPet(currPet);
			KNGUIController.Instance.CreateWidget("KPetDetailWidget", false, true);
		}
	}

	private void ClickItem(GameObject button)
	{
		KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "/mainButton");
		KNGUIController.OpenItemUpgrade();
	}

	private void ClickSettings(GameObject button)
	{
		Close();
		KNGUIController.Instance.CreateWidget("KSettingsWidget", false, true);
	}

	private void ClickParentC(GameObject button)
	{
		KNGUIController.Instance.OpenDialog("即将开放，敬请期待！", null, "知道了");
	}

	private void ClickFreePack(GameObject button)
	{
		Close();
		KPlatform.Instance.ClickEvent("KLimitedRewardWidget");
		KNGUIController.Instance.CreateWidget("KLimitedRewardWidget", false, true);
	}

	/// <summary>
	/// Starting a run needs an unlocked character; it reports the selected player id to the network
	/// layer before the map screen opens.
	/// </summary>
	private void ClickStart(GameObject button)
	{
		
		var player = _playerArr[_currIndex];

		if (player.itemLocked)
		{
			KNGUIController.Instance.OpenSelectDialog("角色尚未解锁，是否解锁该角色？", buyCurrentPlayer);
		}
		else
		{
			Close();
			KSoundManager.PlayAudio(KNGUIUtils.UISoundPath +"UIShake");
			KUINetwork.Select(KPacketSelect.SelectType.Player, _playerArr[_currIndex].id);
			KNGUIController.Instance.CreateWidget("KMapWidget", false, true);
		}
	}

	public override void ClickReturn(GameObject button)
	{
		Close();
		KNGUIController.Instance.CreateWidget("KIndexWidget", true, true);
	}

	#region

	/// <summary>
	/// Loads the shop players, picks the starting index from KUser.selectPlayer and lays the models
	/// out in a row under a new anchor, with the current one at playerPos. For example, with
	/// _currIndex 2 and playerOffset 300, player 0 sits 600 to the left and player 4 sits 600 to
	/// the right. If no name matches, _currIndex keeps its previous value.
	/// </summary>
	private void PlayerInit()
	{
        new KGameSource();

		_playerArr = KShop.Instance.GetPlayers();
		if(playTime > 2)
		{
			foreach(var p in _playerArr)
			{
				if(p.itemLocked)
				{
					KUser.selectPlayer = p.itemName;
					playTime = 0;
					break;
				}
			}
		}

		var iName = KUser.selectPlayer;
		currPet = KUser.selectPet;

		if (_playerArr != null && _playerArr.Length > 0)
		{
			// The loop does not break, so with duplicate names the last match wins.
			for (var i = 0; i < _playerArr.Length; i++)
			{
				if (_playerArr[i].itemName.Equals(iName))
				{
					_currIndex = i;
				}

			}
			_playerTrans = new Transform[_playerArr.Length];

			_playerAnchor = KNGUIUtils.CreateTransform(middle, string.Empty, false);


			for (int i = 0; i < _playerTrans.Length; i++)
			{
				var shopPlayer = KPlayerManager.Instance.GetPlayerModelWithAdvance(_playerArr[i].itemName,  -1);
				var t = shopPlayer.transform;
				var pos = KMainWidgetCfg.Instance.playerPos + new Vector3((i - (float)_currIndex) * KMainWidgetCfg.Instance.playerOffset, 0, 0);
				_playerTrans[i] = KNGUIUtils.ChangeTransform(t, pos, KMainWidgetCfg.Instance.rot, KMainWidgetCfg.Instance.pScale, _playerAnchor);

			}
		}

		// The pet model is parented to middle and not to the anchor, so it stays in place while
		// characters slide.
		if (!KUtils.IsNullOrEmpty(currPet))
		{
			_petTran = KNGUIUtils.CreateModel(KPetManager.Instance.GetPetModel(currPet), KMainWidgetCfg.Instance.petPos, KMainWidgetCfg.Instance.rot, KMainWidgetCfg.Instance.pScale, middle);
		}

		// Called once here to fill the labels for the starting character, which a slide would
		// otherwise do.
		ChangeCompleted();
	}

    /// <summary>
    /// Moves to the next character. It needs a non-empty list, no slide in progress and a current
    /// index below the last. It updates the dots at once, then tweens the anchor one playerOffset
    /// to the left, so the new current model lands on playerPos, and calls ChangeCompleted when the
    /// tween ends.
    /// </summary>
    void Left()
	{
		if (_playerArr != null && _playerArr.Length > 0 && !_changing && _currIndex < _playerArr.Length - 1)
		{
			_currIndex++;
			SelectPoint(_currIndex);

			_changing = true;

			TweenParms parms = new TweenParms();
			parms.Prop("localPosition", _playerAnchor.localPosition - new Vector3(KMainWidgetCfg.Instance.playerOffset, 0, 0));
			parms.OnComplete(ChangeCompleted);

			HOTween.To(_playerAnchor, KMainWidgetCfg.Instance.changeDuration, parms);
		}
	}

	/// <summary>
	/// Mirror of Left: moves to the previous character, only when the index is above 0, sliding the
	/// anchor one offset to the right.
	/// </summary>
	void Right()
	{
		if (_playerArr != null && _playerArr.Length > 0 && !_changing && _currIndex > 0)
		{
			_currIndex--;
			SelectPoint(_currIndex);

			_changing = true;

			TweenParms parms = new TweenParms();
			parms.Prop("localPosition", _playerAnchor.localPosition + new Vector3(KMainWidgetCfg.Instance.playerOffset, 0, 0));
			parms.OnComplete(ChangeCompleted);

			HOTween.To(_playerAnchor, KMainWidgetCfg.Instance.changeDuration, parms);
		}
	}

	// 修改锁定按钮和技能文字的位置
	bool CheckPlayerLock(string playerName)
	{
		var f = false;
		var p = _priceBg.transform.localPosition;
		var p2 = _priceLabel.transform.localPosition;
		if (playerName.Equals("Player_09") 
			|| playerName.Equals("Player_10") 
			|| playerName.Equals("Player_02") 
			|| playerName.Equals("Player_04") 
			|| playerName.Equals("Player_06") 
			|| playerName.Equals("Player_08") 
			|| playerName.Equals("Player_12") 
			|| playerName.Equals("Player_13")
			)
		{
			p.x = 185;
			p2.x = 195;
			f = true;
		}
		else
		{
			p.x = 200;
			p2.x = 210;
		}

		_priceBg.transform.localPosition = p;
		_priceLabel.transform.localPosition = p2;

		return f;
	}

	/// <summary>
	/// For a locked character, shows the combo skill panel and price. The listed names from
	/// CheckPlayerLock get blank unlock texts, while the others show the mission progress in
	/// brackets and the coin-unlock description. The combo texture shows only when the pet and
	/// player relationship text is not empty.
	/// </summary>
	void ChangeZuHe()
	{
		var currentPlayer = _playerArr[_currIndex];
		var f = CheckPlayerLock(currentPlayer.itemName);
		if(currentPlayer.itemLocked)
		{
			_zuheSkill.SetActive(true);

			_zuheInfol.gameObject.SetActive(!f);
			_zuheLabel.gameObject.SetActive(true);

			_priceBg.SetMoneyType(currentPlayer.currMoneyType);
			_priceLabel.text = currentPlayer.packPrice.ToString();

			if(f)
			{
				_unlockAbLabel.text = string.Empty;
				_zuheInfol.text = string.Empty;
				_unlockLabel.gameObject.SetActive(false);
			}
			else
			{
				_unlockAbLabel.text = "["+KMissionManager.Instance.currentNumForPlayerUnlock(currentPlayer.itemName)+"]";
				_zuheInfol.text = currentPlayer.coinUnlockDescription;
				_unlockLabel.gameObject.SetActive(true);
			}


		}
		else
		{
			_zuheSkill.SetActive(false);

			_zuheInfol.gameObject.SetActive(false);
			_zuheLabel.gameObject.SetActive(false);
			_unlockAbLabel.text = string.Empty;
			_priceLabel.text = string.Empty;
		}

		var str = KPurchasingItemManager.Instance.RelationshipDescriptionForPetAndPlayer(currPet, _playerArr[_currIndex].itemName);

		if (!str.Equals(string.Empty))
		{
			_zuheTexture.SetActive(true);
		}
		else
		{
			_zuheTexture.SetActive(false);
		}
	}

	/// <summary>
	/// Refreshes everything for _currIndex after a slide, at startup and after a purchase. Only an
	/// unlocked character becomes KUser.selectPlayer, so browsing locked ones leaves the saved
	/// selection unchanged.
	/// </summary>
	void ChangeCompleted()
	{
		KAnimationEffectConfig.Instance.StartAnimationByName("buttonClick", _nameBg.gameObject.transform);

		_changing = false;
		var iShopPlayer = _playerArr[_currIndex];
		var purchasingPlayer = KPurchasingItemManager.Instance.GetPurchasingItemByName(iShopPlayer.itemName) as KCharacterPropertyItem;
		if (!iShopPlayer.itemLocked)
		{
			KUser.selectPlayer = iShopPlayer.itemName;
		}

		_nameLabel.text = iShopPlayer.itemDisplayName;
		_info1Level.text = "LV." + iShopPlayer.currLevel;

		_info1Skill.text = iShopPlayer.itemDescription;
		if(purchasingPlayer.canEvolutionNow())
		{
			//进阶
			_characterTitle.GetComponent<UILabel>().text = "角色进阶";
		}
		else
		{
			//升级
			_characterTitle.GetComponent<UILabel>().text = "升级角色";
		}

		// For example, an upper level of 30 with the current level at 25 gives 5 on the upgrade
		// tap; 0 or less hides the tap in SetActive.
		_toUpLevel = purchasingPlayer.currentUpperLevel() - iShopPlayer.currLevel;
		_upGradeTapLabel.text = _toUpLevel.ToString();
		KAnimationEffectConfig.Instance.StartAnimationByName("buttonClick", _upGradeTap.gameObject.transform);
		KNGUIUtils.SetRarity(ref _rarity, iShopPlayer.rarityDescription);
		if (_playerArr != null && _playerArr.Length > 0)
		{
			_leftButton.SetActive(true);
			_rightButton.SetActive(true);

			// Index 0 hides the left arrow and the last index hides the right. A one-character
			// list matches the first test, so the length check below also hides the right arrow.
			if (_currIndex == 0)
			{
				_leftButton.SetActive(false);
			}
			else if (_currIndex == _playerArr.Length - 1)
			{
				_rightButton.SetActive(false);
			}

			if (_playerArr.Length == 1)
			{
				_leftButton.SetActive(false);
				_rightButton.SetActive(false);
			}

			// Locked characters swap the upgrade buttons for the unlock controls and the price.
			if (iShopPlayer.itemLocked)
			{
				SetActive(true);
				_priceBg.gameObject.SetActive(true);
			}
			else
			{
				SetActive(false);
				_priceBg.gameObject.SetActive(false);
				_priceLabel.text = string.Empty;
			}
		}

		ChangeZuHe();

		upGradeEffect(purchasingPlayer);
        
        //更换“解锁”动效调用方法
        unLockEffect();

		KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "voice/" + iShopPlayer.itemName) as AudioClip);
	}

    /// <summary>
    /// Kills running tweens and resets the scale to 1 first, so repeated calls do not stack pulse
    /// loops. The unlock button then pulses for Player_10 and Player_09, or when a mission can
    /// unlock the character or the coins cover packPrice.
    /// </summary>
    void unLockEffect()
    {
        HOTween.Kill(_unLockButton.gameObject.transform);
        HOTween.Kill(_unLockBtnLabel.gameObject.transform);

        _unLockButton.transform.localScale = new Vector3(1f, 1f, 1f);
        _unLockBtnLabel.transform.localScale = new Vector3(1f, 1f, 1f);

        if (_playerArr[_currIndex].itemLocked) 
		{
			if(_playerArr[_currIndex].itemName.Equals("Player_10") || _playerArr[_currIndex].itemName.Equals("Player_09"))
			{
				KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", _unLockButton.gameObject.transform);
				KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", _unLockBtnLabel.gameObject.transform);
			}
			else if (KMissionManager.Instance.CanBeUnlockByCoinForPlayer(_playerArr[_currIndex].itemName)
				|| KGameState.Coin >= _playerArr[_currIndex].packPrice) //钱能买 || 任务可解锁
			{
				KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", _unLockButton.gameObject.transform);
				KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", _unLockBtnLabel.gameObject.transform);
			}		
		}


    }

	/// <summary>
	/// Same reset as unLockEffect; the upgrade button pulses only for an unlocked character below
	/// level 30.
	/// </summary>
	void upGradeEffect(KCharacterPropertyItem item)
	{
		HOTween.Kill(_characterButton.gameObject.transform);
		HOTween.Kill(_characterTitle.gameObject.transform);

		_characterButton.transform.localScale = new Vector3(1f, 1f, 1f);
		_characterTitle.transform.localScale = new Vector3(1f, 1f, 1f);

		if (!_playerArr[_currIndex].itemLocked && _playerArr[_currIndex].currLevel < 30)
		{
			KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", _characterButton.gameObject.transform);
			KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", _characterTitle.gameObject.transform);
		}
	}

	/// <summary>
	/// For an unlocked current character, hides the lock sprite and clears its label.
	/// </summary>
	void LockRefresh()
	{
		if (_playerArr != null && _playerArr.Length > 0)
		{
			if (_playerArr[_currIndex].itemLocked)
			{
				var player = _playerArr[_currIndex];
			}
			else
			{
				_lockSprite.SetActive(false);
				_lockLabel.text = string.Empty;
			}

		}
	}

	/// <summary>
	/// true gives locked mode, showing the unlock controls and hiding the pet, item and upgrade
	/// buttons; false does the opposite. The upgrade tap is then hidden if _toUpLevel is 0 or less,
	/// so it must be computed before this call.
	/// </summary>
	void SetActive(bool flag)
	{
		_petButton.SetActive(!flag);
		_petTitle.SetActive(!flag);
		_itemButton.SetActive(!flag);
		_itemTitle.SetActive(!flag);

		_characterButton.SetActive(!flag);
		_characterTitle.SetActive(!flag);
		_upGradeTap.gameObject.SetActive(!flag);

		_unLockButton.SetActive(flag);
		_unLockBtnLabel.SetActive(flag);
		_unlockLabel.gameObject.SetActive(flag);

		if (_upGradeTap.gameObject.activeSelf && _toUpLevel <= 0)
		{
			_upGradeTap.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The callback is subscribed before Buy so that the result cannot arrive unobserved;
	/// BuyCallback removes it.
	/// </summary>
	void ClickBuy(GameObject button)
	{
		KUINetwork.Callback += BuyCallback;
		KUINetwork.Buy(KPacketBuy.BuyType.Player, _playerArr[_currIndex]);
	}

	/// <summary>
	/// Confirm handler of the unlock dialog: it clears the controller's dialog reference, then
	/// starts the same purchase as ClickBuy.
	/// </summary>
	void buyCurrentPlayer()
	{
		if(KNGUIController.Instance.selectDialogWidget != null)
		{
			KNGUIController.Instance.selectDialogWidget = null;
		}

		KUINetwork.Callback += BuyCallback;
		KUINetwork.Buy(KPacketBuy.BuyType.Player, _playerArr[_currIndex]);
	}

	/// <summary>
	/// Unsubscribes first, so each purchase is handled once whether it succeeded or failed. On
	/// success, it selects the character, plays the unlock effects and sound, and refreshes the
	/// screen for the now unlocked entry.
	/// </summary>
	void BuyCallback(bool result)
	{
		KUINetwork.Callback -= BuyCallback;

		if (result)
		{
			KUser.selectPlayer = _playerArr[_currIndex].itemName;

			var goUnlockFx = Resources.Load(KNGUIUtils.FXPath + "unlockFx") as GameObject;
			var goUnlockFx2 = Resources.Load(KNGUIUtils.FXPath + "unlockFx2") as GameObject;
			var unlockFx = TransformUtils.Instantiate(goUnlockFx, transform);
			var unlockFx2 = TransformUtils.Instantiate(goUnlockFx2, transform);
			// The first effect sits at the centre character position; the second is moved 1000
			// units toward the camera on z, and both are drawn in front of the item title's render
			// queue.
			unlockFx.transform.localPosition = KMainWidgetCfg.Instance.playerPos;
			unlockFx2.transform.localPosition += new Vector3(0, 0, -1000);

			KNGUIUtils.RefreshRQByWidget(_itemTitle.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, unlockFx);
			KNGUIUtils.RefreshRQByWidget(_itemTitle.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, unlockFx2);

			KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "unlock") as AudioClip);

			LockRefresh();
			ChangeCompleted();
		}
	}
	/// <summary>
	/// Sets the next interval to 5, 6 or 7 seconds, since the integer Random.Range excludes its
	/// maximum, then plays the sound for the selected pet. Pets not listed play one of four meow
	/// clips chosen from 0 to 3, and Pet_08, Pet_04 and Pet_13 stay silent.
	/// </summary>
	private void PlayCatSound()
	{
		int random = UnityEngine.Random.Range(5, 8);
		this._durationTime = random;
		if (KUser.selectPet == "Pet_09")
		{
			//发出足球碰撞的声音
			KGameSource.Instance.PlaySound("football");
		}
		else if (KUser.selectPet == "Pet_10")
		{
			//发出狮子叫声
			KGameSource.Instance.PlaySound("lion");
		}
		else if (KUser.selectPet == "Pet_11")
		{
			//大白鹅
			KGameSource.Instance.PlaySound("goose");
		}
		else if (KUser.selectPet == "Pet_12")
		{
			//发出狗叫的声音
			KGameSource.Instance.PlaySound("dog");
		}
		else if (KUser.selectPet == "Pet_14")
		{
			KGameSource.Instance.PlaySound("leaf");
		}
		else if (KUser.selectPet == "Pet_15")
		{
			KGameSource.Instance.PlaySound("skillDeer");
		}
		else if (KUser.selectPet == "Pet_16")
		{
			KGameSource.Instance.PlaySound("baozi");
		}
		else if (KUser.selectPet == "Pet_17" || KUser.selectPet == "Pet_18" || KUser.selectPet == "Pet_19")
		{
			KGameSource.Instance.PlaySound("skillYang");
		}
		else if (KUser.selectPet == "Pet_20")
		{
			KGameSource.Instance.PlaySound("skillNianShou");
		}
		else if (!KUser.selectPet.Equals("Pet_08") && !KUser.selectPet.Equals("Pet_04") && !KUser.selectPet.Equals("Pet_13"))
		//08、04、13宠物不叫
		{
			int num = UnityEngine.Random.Range(0, 4);
			switch (num)
			{
				case 0:
					KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "cat_miao01") as AudioClip);
					break;
				case 1:
					KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "cat_miao02") as AudioClip);
					break;
				case 2:
					KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "cat_miao03") as AudioClip);
					break;
				case 3:
					KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "cat_miao04") as AudioClip);
					break;
			}

		}
	}

	#endregion

	/// <summary>
	/// Builds one dot per character once, spaced evenly between the configured start and end x. For
	/// example, 5 characters from x -100 to 100 give an offset of 50 and dots at -100, -50, 0, 50
	/// and 100. A single character sits at the start.
	/// </summary>
	void CreatePoints()
	{
		// A points array left from an earlier opening is kept, so the dots are not built twice.
		if (points != null || _playerArr.Length == 0) return;
		points = new KSelectPointItem[_playerArr.Length];
		var p1 = KMainWidgetCfg.Instance.pointStartPos;
		var p2 = KMainWidgetCfg.Instance.pointEndPos;

		float offset = 0;
		if(_playerArr.Length <= 2)
		{
			offset = (p2.x - p1.x) /_playerArr.Length;
		}
		
		if (_playerArr.Length > 1)
		{
			offset = (p2.x - p1.x) / (_playerArr.Length - 1);
		}
		for (var i = 0; i < _playerArr.Length; i++)
		{
			var p = new Vector3();
			p = KMainWidgetCfg.Instance.pointStartPos;
			var item = KNGUIController.Instance.CreateWidget("KSelectPointItem", false, true) as KSelectPointItem;
			item.transform.parent = transform;
			item.transform.localScale = new Vector3(1, 1, 1);
			p.x = p.x + i * offset;
			item.transform.localPosition = p;
			points[i] = item;
		}
	}

	/// <summary>
	/// Highlights the dot at index and marks each dot locked or unlocked from the matching
	/// character, so dots and _playerArr must have the same length.
	/// </summary>
	void SelectPoint(int index)
	{
		if (points.Length == 0 || _playerArr.Length == 0) return;
		for (var i = 0; i < points.Length; i++)
		{
			points[i].SetSelect(i == index);

			points[i].SetUnLock(!_playerArr[i].itemLocked);
		}
	}

	/// <summary>
	/// Caches every child widget and effect prefab that Open, OpenCompleted and the handlers rely
	/// on, looking them up by id or by path, and records this widget as Instance.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		_lifeLabel = GetGOById("lifeLabel").GetComponent<UILabel>();
		_lifeButton = GetGOById("lifeButton");
		_rankLabel = GetGOById("rankLabel").GetComponent<UILabel>();
		_rankButton = GetGOById("rankButton");
		_bestScoreLabel = GetGOById("bestScoreLabel").GetComponent<UILabel>();
		_rewardButton = GetGOById("rewardButton");
		_nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
		_leftButton = GetGOById("leftButton");
		_rightButton = GetGOById("rightButton");
		_characterButton = GetGOById("characterButton");
		_characterTitle = GetGOById("characterTitle");
		_petButton = GetGOById("petButton");
		_petTitle = GetGOById("petTitle");
		_itemButton = GetGOById("itemButton");
		_itemTitle = GetGOById("itemTitle");
		_worldLabel = GetGOById("worldLabel").GetComponent<UILabel>();
		_lock = transform.Find("lock").gameObject;
		_info1Level = GetGOById("info1Level").GetComponent<UILabel>();
		_info1Skill = GetGOById("info1Skill").GetComponent<UILabel>();
		_zuheSkill = transform.Find("zuheSkill").gameObject;
		_zuheInfol = GetGOById("zuheInfoLabel").GetComponent<UILabel>();
		_zuheLabel = GetGOById("zuheLabel").GetComponent<UILabel>();
		_lifeSprite = transform.Find("lifeBg/life").GetComponent<UISprite>();

		_giftButton = GetGOById("giftButton");
		_nameBg = transform.Find("infoBg").GetComponent<UISprite>();

		_giftFX = Resources.Load(KNGUIUtils.FXPath + "gift_beautifulFX") as GameObject;
		_routeButton = GetGOById("routeButton");

		_rarity = transform.Find("infoBg/rarity").GetComponent<UISprite>();

		_lockSprite = transform.Find("LockSprite").gameObject;
		_lockLabel = GetGOById("lockLabel").GetComponent<UILabel>();
		_unLockButton = GetGOById("unLockButton");
		_unLockBtnLabel = GetGOById("unlockBtnLabel");
		_unlockLabel = GetGOById("unlockLabel").GetComponent<UILabel>();
		_priceBg = GetGOById("priceBg").GetComponent<KNGUIPriceBg>();
		_priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();
		_unlockAbLabel = GetGOById("unlockAbLabel").GetComponent<UILabel>();
		_zuheTexture = transform.Find("zuheTexture").gameObject;
		_upGradeTapLabel = GetGOById("upGradeTapLabel").GetComponent<UILabel>();
		_upGradeTap = transform.Find("upGradeTap").GetComponent<UISprite>();

		_freePackButton = GetGOById("freePackButton");

		Instance = this;
	}

	private void OnFingerEvent(FingerEvent data)
	{
		print(data + "====date");
	}

	/// <summary>
	/// Polls user data each frame and updates labels only when a value changes, apart from the
	/// countdown shown at zero life.
	/// </summary>
	void Update()
	{
		if (Application.isPlaying)
		{
			if (_bestScore != KUser.monthScore)
			{
				_bestScore = KUser.monthScore;
				_bestScoreLabel.text = _bestScore.ToString();

				// The world rank falls by 10 per score point and is clamped to at least 1: a score
				// of 1000 gives 10342675, and a score of 2000000 would go negative and show 1.
				_worldRank = 10352675 - _bestScore * 10;
				if (_worldRank <= 0)
				{
					_worldRank = 1;
				}

				KUser.ranking = _worldRank;
				_worldLabel.text = "全球排名:" + _worldRank.ToString();
			}

			// Positive life shows as "+n". At 0 the label shows the KLife text every frame, and
			// _life is set to 0 so that a later refill to a positive value refreshes the label
			// again.
			if (_life != KUser.gameLife && KUser.gameLife > 0)
			{
				_life = KUser.gameLife;
				_lifeLabel.text = "+" + _life;
				_lifeSprite.GetComponent<UISprite>().spriteName = "65";
			}

			if (KUser.gameLife == 0)
			{
				_life = 0;
				_lifeSprite.spriteName = "117";
				_lifeLabel.text = KLife.Instance.ToString();
			}

			_soundTime2 = Time.time;
			// Plays a pet sound once the elapsed time since the last one passes _durationTime,
			// restarting the timer each time.
			if (!currPet.Equals(string.Empty) && _soundTime2 - _soundTime1 > _durationTime)
			{
				_soundTime1 = Time.time;//_soundTime1一次被赋值
				PlayCatSound();//播放宠物提示音
			}
		}
	}
}
