/*
 * Builds a scrolling list of free reward items and handles what happens when one is claimed.
 * CreateLimitedRewardItems reads online config and collects packs into _freePacks. It adds at most
 * one app-install pack, the first unclaimed match in app_list, and its stone count goes into
 * _rewardCount. A free stone pack and a free coin pack are each added when their online flag is
 * "true". It then creates one KFreeItem per pack into _freeItems, a parallel array, and calls
 * Refresh to fill them in. ClickGet dispatches on the button name, which was set from the pack's
 * itemName. OnEnable must find _rewardGrid before Open builds the list.
 */
using UnityEngine;
using System;
public class KLimitedRewardWidget : KNGUIWidget 
{
	public static KLimitedRewardWidget instance;
	private UIScrollView _rewardScrollView;
	private UIGrid _rewardGrid;
	
	private KTopWidget _tw;
	private KBottomWidget _bw;

	private KShopPack[] _freePacks;
	private  KFreeItem[] _freeItems;
	private string[] _appId;
	private string _currentId;
	private int _rewardCount;
	private bool _hasVideos;

    public override void Open()
	{
		base.Open();
		instance = this;
		_tw = KNGUIController.Instance.CreateWidget("KTopWidget",false,true) as KTopWidget;
		_bw = KNGUIController.Instance.CreateWidget("KBottomWidget",false,true) as KBottomWidget;
		_bw.startButton.SetActive(false);

		CreateLimitedRewardItems(_rewardGrid.transform);
	}
	public override void Close() {
		UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;


		_bw.Close();
		_tw.Close();
		base.Close();
	}

	public override void OpenCompleted() {
		base.OpenCompleted();
		UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;

	}
	private void CreateLimitedRewardItems(Transform grid)
	{
		KNGUIUtils.DestroyChildren(grid);

		System.Collections.Generic.List<KShopPack> problist = new System.Collections.Generic.List<KShopPack>();

		// Each app_list entry is a comma-separated pair of a code and a count, e.g. "YNJ,30" gives
		// code YNJ and sets _rewardCount to 30.
		_appId = KConfig.Instance.SpliteConfigOnlineParameters(KConfig.Instance.GetOnlineConfig("app_list").ToString());
		if (_appId != null && _appId.Length > 0) 
		{
			for(int i = 0; i < _appId.Length; i++)
			{
				string[] appItem = _appId[i].Split(new char[]{',',});

				// Each branch breaks out of the loop, so at most one app pack is listed and the
				// single _rewardCount always belongs to it; claimed codes are skipped by their
				// flag.
				if(appItem[0].Equals ("BM") && !KNGUIConfigs.hasGotDadMovieReward)
				{
					KShopPack tempDad = KShop.Instance.GetProductByID (5262) as KShopPack;
					problist.Add (tempDad);
					_rewardCount = KUtils.ToInt (appItem[1]);
					break;
				}
				if(appItem[0].Equals ("BD") && !KNGUIConfigs.hasGotBuDingGongYuanReward){
					KShopPack temp2 = KShop.Instance.GetProductByID (5263) as KShopPack;
					problist.Add (temp2);
					_rewardCount = KUtils.ToInt (appItem[1]);
					break;
				}
				if(appItem[0].Equals ("YNJ") && !KNGUIConfigs.hasGotGradeReward){
						KShopPack temp3 = KShop.Instance.GetProductByID (5261) as KShopPack;
						problist.Add (temp3);
						_rewardCount = KUtils.ToInt (appItem[1]);
						break;
				}
			}
		}
		// The online value must equal the exact string "true" for the pack to be added.
		if(KConfig.Instance.GetOnlineConfig("freeStonePackIOS").ToString().Equals ("true")){
			KShopPack temp4 = KShop.Instance.GetProductByID (526) as KShopPack;
			problist.Add (temp4);
		}
		
		if(KConfig.Instance.GetOnlineConfig("freeCoinPackIOS").ToString().Equals ("true")){
			KShopPack temp5 = KShop.Instance.GetProductByID (504) as KShopPack;
			problist.Add (temp5);
		}

		_freePacks = problist.ToArray();
		print (_freePacks.Length);
		if(_freePacks != null && _freePacks.Length != 0)
		{
			// _freeItems[i] is filled from _freePacks[i]; Refresh depends on both arrays sharing
			// indices.
			_freeItems = new KFreeItem[_freePacks.Length];
			for(int i =0;i<_freePacks.Length;i++)
			{
				KFreeItem freeItem = KNGUIController.Instance.CreateWidget("KFreeItem",false,true) as KFreeItem;
				_freeItems[i] = freeItem;
				// The button name carries the pack's itemName, and Refresh and ClickGet identify
				// each item only by this name.
				freeItem.getButton.name = _freePacks[i].itemName;
				// Every rebuild makes new items, and ClickGet is attached to each new button; the
				// old children were destroyed at the start.
				UIEventListener.Get(freeItem.getButton).onClick += ClickGet;
				freeItem.transform.parent = grid;
			}
		}

		Refresh();
	}

	public void Refresh()
	{
		if(_freeItems == null || _freeItems.Length == 0)
		{
			return;
		}
		for(int i=0;i<_freeItems.Length;i++)
		{
			if(_freeItems[i] != null)
			{
				// Each item is filled from the pack at the same index.
				KNGUIUtils.SetIcon(ref _freeItems[i].icon,_freePacks[i].iconName,true);

				
				_freeItems[i].getTitle.text = "免费";
				// Until hasGotFreeStone is set, the stone pack's label reads 50 stones and its
				// firstStone marker shows; afterwards the pack's display name is used.
				if(_freeItems[i].getButton.name.Equals ("stoneFreePack")){
					_freeItems[i].firstStone.SetActive(!KNGUIConfigs.hasGotFreeStone);
					if(!KNGUIConfigs.hasGotFreeStone){
						_freeItems[i].nameLabel.text = 50 + "钻石";
					}else{
						_freeItems[i].nameLabel.text = _freePacks[i].itemDisplayName;
					}
				}else{
					_freeItems[i].nameLabel.text = _freePacks[i].itemDisplayName;
				}
				// For the app reward items, the label shows _rewardCount instead of the display
				// name.
				if(_freeItems[i].getButton.name.Equals ("freeStoneForGradeOne")){
					_freeItems[i].nameLabel.text = _rewardCount + "钻石";
				}
				if(_freeItems[i].getButton.name.Equals ("freeStoneForDadMovie")){
					_freeItems[i].nameLabel.text = _rewardCount + "钻石";
				}
				if(_freeItems[i].getButton.name.Equals ("freeStoneForBuDing")){
					_freeItems[i].nameLabel.text = _rewardCount + "钻石";
				}
				_freeItems[i].contentLabel.text = _freePacks[i].itemDescription;

				// Dividing by 255 maps the channels into 0–1, giving roughly (0.957, 1, 0.243, 1).
				_freeItems[i].bg.color = new Color(244,255,62,255)/255;

				// When the app is already installed, the caption changes to the claim text; when
				// it is not, an exclamation mark is added instead.
				if(_freeItems[i].getButton.name == "freeStoneForGradeOne")
				{
					if(KPlatform.Instance.CheckAppInstall("WeltavexYiNianJi")){
						_freeItems[i].getTitle.text = "领取";
					}
				}

				if(_freeItems[i].getButton.name == "freeStoneForGradeOne" && !KPlatform.Instance.CheckAppInstall("WeltavexYiNianJi")){
					KNGUIUtils.AddExclamationMark(_freeItems[i].getButton,50,30,0,0);
				}
				
				if(_freeItems[i].getButton.name == "freeStoneForDadMovie")
				{
					if(KPlatform.Instance.CheckAppInstall("WeltavexDad2Movie")){
						_freeItems[i].getTitle.text = "领取";
					}
				}

				if(_freeItems[i].getButton.name == "freeStoneForBuDing")
				{
					if(KPlatform.Instance.CheckAppInstall("kunpobpbuding")){
						_freeItems[i].getTitle.text = "领取";
					}
				}
				
				if(_freeItems[i].getButton.name == "freeStoneForDadMovie" && !KPlatform.Instance.CheckAppInstall("WeltavexDad2Movie")){
					KNGUIUtils.AddExclamationMark(_freeItems[i].getButton,50,30,0,0);
				}
				
				if(_freeItems[i].getButton.name == "freeStoneForBuDing" && !KPlatform.Instance.CheckAppInstall("kunpobpbuding")){
					KNGUIUtils.AddExclamationMark(_freeItems[i].getButton,50,30,0,0);
				}
				// The video packs get a mark only while videos are available (hasVDs) and that
				// video has not been watched.
				if(_freeItems[i].getButton.name == "coinFreePack")
				{
					if(!KNGUIConfigs.hasWatchVDCoin && KNGUIConfigs.hasVDs){
						KNGUIUtils.AddExclamationMark(_freeItems[i].getButton,50,30,0,0);
					}
				}
				if(_freeItems[i].getButton.name == "stoneFreePack")
				{
					if(!KNGUIConfigs.hasWatchVDGem && KNGUIConfigs.hasVDs){
						KNGUIUtils.AddExclamationMark(_freeItems[i].getButton,50,30,0,0);
					}
				}
			}
		}
	}
	public void ClickGet(GameObject button)
	{ 
		// Running tweens are completed first, so the click animation starts from a settled state.
		Holoville.HOTween.HOTween.Complete();
		KAnimationEffectConfig.Instance.StartAnimationByName("buttonClick", button.gameObject.transform);
		if(button.name.ToString().Equals ("stoneFreePack")){
			KPlatform.Instance.VideoAD(0);
			KPlatform.Instance.ClickEvent("stoneFreePack");
		}else if(button.name.ToString().Equals ("coinFreePack")){
			
			KPlatform.Instance.VideoAD(1);
			KPlatform.Instance.ClickEvent("coinFreePack");
		}else if(button.name.ToString().Equals ("freeStoneForGradeOne")){
			// When the app is not installed, the player goes to the store page. When it is
			// installed, the stones are granted.
			if(!KPlatform.Instance.CheckAppInstall("WeltavexYiNianJi")){
				KPlatform.Instance.OpenAppstore("APP_STORE_ID_GRADE_ONE");
				KPlatform.Instance.ClickEvent("freeStoneForGradeOne");
			}else{
				
				KNGUIController.Instance.OpenItemDialog(null,1,"stonePack2", "x" + _rewardCount.ToString(),string.Empty,string.Empty,
				                                        string.Empty,string.Empty);
				// After granting the stones, the claimed flag is set before the rebuild, so
				// CreateLimitedRewardItems skips this code. Reposition then lays out the new
				// children.
				KGameState.Stone += _rewardCount;
				
				KPlatform.Instance.SuccessClickEvent("freeStoneForGradeOneSuccess");
				
				KNGUIConfigs.hasGotGradeReward = true;
				CreateLimitedRewardItems(_rewardGrid.transform);
				_rewardGrid.Reposition ();
			}
		}else if(button.name.ToString().Equals ("freeStoneForDadMovie")){
			if(!KPlatform.Instance.CheckAppInstall("WeltavexDad2Movie")){
				KPlatform.Instance.OpenAppstore("APP_STORE_ID_DAD_MOVIE");
				KPlatform.Instance.ClickEvent("freeStoneForDadMovie");
			}else{
				
				KNGUIController.Instance.OpenItemDialog(null ,1,"stonePack2", "x" + _rewardCount.ToString(),string.Empty,string.Empty,
				                                        string.Empty,string.Empty);
				
				KGameState.Stone += _rewardCount;
				
				KPlatform.Instance.SuccessClickEvent("freeStoneForDadMovieSuccess");
				
				KNGUIConfigs.hasGotDadMovieReward = true;
				CreateLimitedRewardItems(_rewardGrid.transform  );
				_rewardGrid.Reposition();
			}
			
		}else if(button.name.ToString().Equals ("freeStoneForBuDing")){
			if(!KPlatform.Instance.CheckAppInstall("kunpobpbuding")){
				KPlatform.Instance.OpenAppstore("APP_STORE_ID_BUDING");
				KPlatform.Instance.ClickEvent("freeStoneForBuDing");
			}else{
				
				KNGUIController.Instance.OpenItemDialog(null ,1,"stonePack2", "x" + _rewardCount.ToString(),string.Empty,string.Empty,
				                                        string.Empty,string.Empty);
				
				KGameState.Stone += _rewardCount;
				
				KPlatform.Instance.SuccessClickEvent("freeStoneForBuDingSuccess");
				
				KNGUIConfigs.hasGotBuDingGongYuanReward = true;
				CreateLimitedRewardItems(_rewardGrid.transform);
				_rewardGrid.Reposition();
				
			}
		}
	}
	/// <summary>
	/// Handler for KPlatform.CheckVideoEvent; Refresh reads the stored hasVDs flag when it places
	/// marks.
	/// </summary>
	void checkVideo(bool flag){
		KNGUIConfigs.hasVDs = flag;
	}

	public override void OnEnable()
	{
		base.OnEnable ();
		// These lookups run in OnEnable because Open and ClickGet use _rewardGrid.
		_rewardScrollView = transform.Find ("ScrollView").GetComponent<UIScrollView>();
		_rewardGrid = transform.Find ("ScrollView/Grid").GetComponent<UIGrid>();

		// Subscribed here and removed in OnDisable, so the handler is only live while the widget
		// is enabled.
		KPlatform.CheckVideoEvent += checkVideo;
	}

	void OnDisable()
	{
		KPlatform.CheckVideoEvent -= checkVideo;
	}
}
