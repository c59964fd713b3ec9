/*
 * Builds the weekly sign-in panel from KDailySign. Open creates seven day tiles, marks the signed
 * days and picks today's tile. It wires the main button either to sign in (ClickGet) or to leave
 * (ClickGo). RefreshBar draws the progress bar and the 3/5/7-day milestone reward. The network
 * callbacks then open a result dialog. When the day just reached is a milestone, that dialog
 * chains to a second dialog showing the milestone reward that RefreshAddReward prepared.
 */
using UnityEngine;

public class KDailyBonusWidget : KNGUIWidget
{
	/// <summary>
	/// Indexed by day, 0 to 6. Each tile's buy button is named with the same index.
	/// </summary>
	private KDailyBonusItem[] _daliyItems = new KDailyBonusItem[7];
	private GameObject _getButton;
	private UIGrid _grid;
	private UIGrid _grid1;
	
	private KDailySign.Award _currAward;
	
	/// <summary>
	/// Day index of the pending purchase, set in ClickBuy and read back in BuyCallback.
	/// </summary>
	private int _currBuy = -1;
	
	/// <summary>
	/// Today's reward icon and amount text, captured in Open for the sign-in result dialog.
	/// </summary>
	private string content = string.Empty;
	private string iconName = string.Empty;
	
	private string buyIconName = string.Empty;
	private string buyContent = string.Empty;
	
	private int _currAllDays;
	private UILabel _getAddRewardLabel;
	private UISlider _bar;
	private KDailySign.Award award;
	
	private UILabel _buttonTitle;
	
	private Transform _completeTexture;
	
	/// <summary>
	/// Filled by RefreshAddReward. They are never cleared, so a slot the current milestone lacks
	/// keeps its earlier value.
	/// </summary>
	private string addRewardIcon1 = string.Empty;
	private string addRewardIcon2 = string.Empty;
	private string addRewardIcon3 = string.Empty;
	
	private string addRewardContent1 = string.Empty;
	private string addRewardContent2 = string.Empty;
	private string addRewardContent3 = string.Empty;
	
	private KShopProduct _completeProduct;
	
	private Transform[] _addReward = new Transform[3];
	private Transform[] _addRewardLabel = new Transform[3];
	private UISprite[] _addRewardSprite = new UISprite[3];
	private UILabel[] _addRewardNumLabel = new UILabel[3];
	/// <summary>
	/// Base positions of the three milestone markers, captured in Open. RefreshBar offsets from
	/// these rather than from the current positions, so repeated refreshes do not accumulate.
	/// </summary>
	private Vector3[] _localPosition = new Vector3[3];
        
	private GameObject _addRewardButton1;
	private GameObject _addRewardButton2;
	private GameObject _addRewardButton3;
	
	public override void Open ()
	{
		base.Open ();
		
		// Must run before RefreshBar, which reads these positions, and after OnEnable has filled
		// _addReward.
		for (int i=0;i<_localPosition.Length;i++){
			_localPosition[i] = _addReward[i].transform.localPosition;
		}

		UIEventListener.Get(_addRewardButton1).onClick += Click3;
		UIEventListener.Get(_addRewardButton2).onClick += Click5;
		UIEventListener.Get(_addRewardButton3).onClick += Click7;
		
		_completeProduct = KShop.Instance.GetProductByID(5504);
		
		RefreshBar();
		
		int count = 0;
		
		for (int i=0;i<7;i++){
			KDailyBonusItem item = KNGUIController.Instance.CreateWidget("KDailyBonusItem",false,true) as KDailyBonusItem;
			item.name = i.ToString();
			
			item.buyDailyButton.name = i.ToString();
			
			_daliyItems[i] = item;
			
			if (item != null){
				KDailySign.Award award = KDailySign.Instance.awards[i];
					
				if (KDailySign.Instance.weekStatus[i]){
					count += 1;
				}
					
				// Only today's tile decides the main button's mode. If today is already signed,
				// the button says "enter game" and goes to the main screen. Otherwise it says
				// "sign in" and requests the reward.
				if (KDailySign.Instance.currDay == i){
					if (KDailySign.Instance.weekStatus[i]){
						_buttonTitle.text = "进入游戏";
						item.bg.gameObject.SetActive(false);
						
						UIEventListener.Get(_getButton).onClick += ClickGo; 
						
					}else{
						_buttonTitle.text = "签到";
						item.bg.gameObject.SetActive(true);
						
						UIEventListener.Get(_getButton).onClick += ClickGet; 
					}
				}
				
				if (KDailySign.Instance.weekStatus[i]){
					item.completeBg.gameObject.SetActive(true);
				}
				
				// Days 0 to 3 go in the first grid and days 4 to 6 in the second.
				if (i <= 3){
					item.transform.parent = _grid.transform;
				}else{
					item.transform.parent = _grid1.transform;
				}
				InitDay(i,item.nameLabel);
				
				// Coin wins over stone, and stone wins over the item. Only the item case shows a
				// fixed amount of x1.
				if (award.coin != 0){
					item.contentLabel.text = "x" + award.coin.ToString();
					KNGUIUtils.SetIcon(ref item.icon,"coinPack3",true);
				}else if (award.stone != 0){
					item.contentLabel.text = "x" + award.stone.ToString();
					KNGUIUtils.SetIcon(ref item.icon,"stonePack2",true);
				}else{
					item.contentLabel.text = "x" + "1";
					KNGUIUtils.SetIcon(ref item.icon,award.shopProp.iconName,true);
				}
				
				// The dialog icon differs from the tile icon for coins: coinPack2 here, coinPack3
				// on the tile.
				if (i == KDailySign.Instance.currDay){
					if (award.coin != 0){
						iconName = "coinPack2";
					}else if (award.stone != 0){
						iconName = "stonePack2";
					}else{
						iconName = award.shopProp.iconName;
					}
					content = item.contentLabel.text;
					_currAward = award;
				}

			}
		}
		
		// The completion texture appears only when Sunday is signed and all seven days counted.
		if (KDailySign.Instance.weekStatus[6]){
			if (count >= 7){
				_completeTexture.gameObject.SetActive(true);
			}
		}
		
		// Reposition is called after all tiles are parented so the grids lay out the new children.
		_grid.Reposition();
		_grid1.Reposition();
	}
	
	private void InitDay(int i,UILabel label){
		// Maps 0 to 6 to the weekday names Monday to Sunday. Any other value leaves the label
		// unchanged.
		switch(i){
		case 0:
			label.text = "周一";
			break;
		case 1:
			label.text = "周二";
			break;
		case 2:
			label.text = "周三";
			break;
		case 3:
			label.text = "周四";
			break;
		case 4:
			label.text = "周五";
			break;
		case 5:
			label.text = "周六";
			break;
		case 6:
			label.text = "周日";
			break;
		}
	}
	
	/// <summary>
	/// Counts the signed days, fills the bar and shows the next milestone reward. With 4 days
	/// signed, the bar is 4/7 ≈ 0.571 and the 5-day tier (addAwards[1]) is shown. Under 3 days
	/// shows the 3-day tier, and 5 or more shows the 7-day tier.
	/// </summary>
	private void RefreshBar(){
		_currAllDays = 0;
		for (int i=0;i<KDailySign.Instance.weekStatus.Length;i++){
			if (KDailySign.Instance.weekStatus[i]){
				_currAllDays += 1;
			}
		}
		
		Vector3 pos1 = _localPosition[0];
		pos1.x += 204;
		_addReward[0].transform.localPosition = pos1;
		
		// Each label takes its marker's new x but keeps its own y.
		pos1.y = _addRewardLabel[0].transform.localPosition.y;
		_addRewardLabel[0].transform.localPosition = pos1;
		
		
		Vector3 pos2 = _localPosition[1];
		pos2.x += 340;
		_addReward[1].transform.localPosition = pos2;
		
		pos2.y = _addRewardLabel[1].transform.localPosition.y;
		_addRewardLabel[1].transform.localPosition = pos2;
		
		
		Vector3 pos3 = _localPosition[2];
		pos3.x += 480;
		_addReward[2].transform.localPosition = pos3;
		
		pos3.y = _addRewardLabel[2].transform.localPosition.y;
		_addRewardLabel[2].transform.localPosition = pos3;

		_bar.value = _currAllDays/7.0f;
		
		int rewardDays = 0;
		
		if (_currAllDays < 3){
			award = KDailySign.Instance.addAwards[0];
			rewardDays = 3;
		}else if (_currAllDays < 5) {
			award = KDailySign.Instance.addAwards[1];
			rewardDays = 5;
		}else{
			award = KDailySign.Instance.addAwards[2];
			rewardDays = 7;
		}
		
		SetReward(award);
		_getAddRewardLabel.text = rewardDays + "天奖励";
	}
	
	/// <summary>
	/// Returns true only when the signed count is exactly 3, 5 or 7, so the caller knows this
	/// sign-in just reached a milestone. In that case it also stores that milestone's icons and
	/// amounts for the follow-up dialog.
	/// </summary>
	bool RefreshAddReward(){
		int days = 0;
		KDailySign.Award award = null;
		
		bool result = false;

		for (int i=0;i<KDailySign.Instance.weekStatus.Length;i++){
			if (KDailySign.Instance.weekStatus[i]){
				days += 1;
			}
		}
		
		if (days == 3){
			award = KDailySign.Instance.addAwards[0];
			result = true;
		}
		
		if (days == 5){
			award = KDailySign.Instance.addAwards[1];
			result = true;
		}
		
		if (days == 7){
			award = KDailySign.Instance.addAwards[2];
			result = true;
		}
		
		
		if (award != null){
			if (award.coin != 0){
				addRewardIcon1 = "coinPack2";
				addRewardContent1 = "x" + award.coin;
			}

			// If both coin and stone are set, the stone values overwrite the coin values in slot
			// 1.
			if (award.stone != 0){
				addRewardIcon1 = "stonePack2";
				addRewardContent1 = "x" + award.stone;
			}

			if (award.shopProp){
				addRewardIcon2 = award.shopProp.iconName;
				addRewardContent2 = "x1";
			}
			
			if (award.shopProp1){
				addRewardIcon3 = award.shopProp1.iconName;
				addRewardContent3 = "x1";
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Slot 0 shows coin or stone, with stone winning when both are set. Slot 1 shows shopProp and
	/// slot 2 shows shopProp1. A slot the award lacks keeps its previous icon and text.
	/// </summary>
	void SetReward(KDailySign.Award award){
		if (award.coin != 0){
			KNGUIUtils.SetIcon(ref _addRewardSprite[0],"coinPack3",true);
			_addRewardNumLabel[0].text = "x" + award.coin;
		}
		if (award.stone != 0){
			KNGUIUtils.SetIcon(ref _addRewardSprite[0],"stonePack2",true);
			_addRewardNumLabel[0].text = "x" + award.stone;
		}

		if (award.shopProp){
			KNGUIUtils.SetIcon(ref _addRewardSprite[1],award.shopProp.iconName,true);
			_addRewardNumLabel[1].text = "x1";
		}
		
		if (award.shopProp1){
			KNGUIUtils.SetIcon(ref _addRewardSprite[2],award.shopProp1.iconName,true);
			_addRewardNumLabel[2].text = "x1";
		}
	}
	
	void ClickBuy(GameObject button){
		KUINetwork.Callback += BuyCallback;
		
		// The button was named with its day index in Open, so the index is parsed back from that
		// name.
		_currBuy = KUtils.ToInt(button.name);
		KDailySign.Award award = KDailySign.Instance.awards[_currBuy];
		
		if (award.coin != 0){
			buyIconName = "coinPack2";
		}else if (award.stone != 0){
			buyIconName = "stonePack2";
		}else{
			buyIconName = award.shopProp.iconName;
		}
		buyContent = _daliyItems[_currBuy].contentLabel.text;
		// The same product is bought whichever day was clicked. The day only decides which icon
		// and text the result dialog shows.
		KUINetwork.Buy(KPacketBuy.BuyType.Prop,_completeProduct);
	}
	
	/// <summary>
	/// The callback is one-shot: it unsubscribes first. On success it marks the tile, signs the
	/// day, redraws the bar and opens the result dialog. On failure nothing changes.
	/// </summary>
	void BuyCallback(bool result){
		KUINetwork.Callback -= BuyCallback;
		
		if (result){
			
			_daliyItems[_currBuy].SetState(result);
			
			KDailySign.Instance.Sign(_currBuy);
			
			RefreshBar();
			
			if (RefreshAddReward()){
				// Dialog mode 1 shows the day's reward. At a milestone, its confirm action
				// GetBuyDaily opens the mode-3 milestone dialog.
				KNGUIController.Instance.OpenDailySignDilog(GetBuyDaily,1,buyIconName,buyContent,string.Empty,string.Empty,string.Empty,string.Empty);
			}else{
				KNGUIController.Instance.OpenDailySignDilog(null,1,buyIconName,buyContent,string.Empty,string.Empty,string.Empty,string.Empty);
			}
			
		}
	}
	
	void GetBuyDaily(){
		KNGUIController.Instance.OpenDailySignDilog(null,3,addRewardIcon2,addRewardContent2,addRewardIcon1,addRewardContent1,addRewardIcon3,addRewardContent3);
	}
	
	void ClickGet(GameObject button){
		// Removing before adding keeps repeated clicks from stacking several GetCallback
		// subscriptions.
		KUINetwork.Callback -= GetCallback;
		KUINetwork.Callback += GetCallback;
		KUINetwork.Reward(KPacketReward.RewardType.DaySign,0);
	}
	
	/// <summary>
	/// Click3, Click5 and Click7 preview a milestone tier. The completion texture is shown only if
	/// enough days are signed for that tier.
	/// </summary>
	void Click3(GameObject button){
		award = KDailySign.Instance.addAwards[0];
		SetReward(award);
		_getAddRewardLabel.text = "3天奖励";
		
		_completeTexture.gameObject.SetActive(_currAllDays >= 3);
	}
	
	void Click5(GameObject button){
		award = KDailySign.Instance.addAwards[1];
		SetReward(award);
		_getAddRewardLabel.text = "5天奖励";
		
		_completeTexture.gameObject.SetActive(_currAllDays >= 5);
	}
	
	void Click7(GameObject button){
		award = KDailySign.Instance.addAwards[2];
		SetReward(award);
		_getAddRewardLabel.text = "7天奖励";
		
		_completeTexture.gameObject.SetActive(_currAllDays >= 7);
	}
	
	void ClickAdd(){
		KNGUIController.Instance.OpenDailySignDilog(ClickOk,3,addRewardIcon2,addRewardContent2,addRewardIcon1,addRewardContent1,addRewardIcon3,addRewardContent3);
	}
	
	/// <summary>
	/// On a successful sign-in, shows today's reward. At a milestone, confirming leads through
	/// ClickAdd to the milestone dialog and then to ClickOk. Otherwise confirming goes straight to
	/// ClickOk.
	/// </summary>
	void GetCallback(bool result){
		KUINetwork.Callback -= GetCallback;
		
		if (result){
			
			if (RefreshAddReward()){
				KNGUIController.Instance.OpenDailySignDilog(ClickAdd,1,iconName,content,string.Empty,string.Empty,string.Empty,string.Empty);
			}else{
				KNGUIController.Instance.OpenDailySignDilog(ClickOk,1,iconName,content,string.Empty,string.Empty,string.Empty,string.Empty);
			}
		}
	}
	
	void ClickGo(GameObject button){
		Close();
		KNGUIController.Instance.CreateWidget("KMainWidget",true,true);
	}
	
	/// <summary>
	/// Closes the panel and opens the main widget.
	/// </summary>
	void ClickOk(){
		Close();
		KNGUIController.Instance.CreateWidget("KMainWidget",true,true);
	}   
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		
		_getButton = GetGOById("getButton");
		
		_grid = transform.Find("bg/bottomBg/bg/Grid").GetComponent<UIGrid>();
		_grid1 = transform.Find("bg/bottomBg/bg/Grid1").GetComponent<UIGrid>();
		_bar = transform.Find("bg/topBg/bar").GetComponent<UISlider>();
		_completeTexture = transform.Find("bg/topBg/bg/getTexture");
		_getAddRewardLabel = GetGOById("addRewardLabel").GetComponent<UILabel>();
		
		_addRewardButton1 = transform.Find("bg/topBg/Sprite1").gameObject;
		_addRewardButton2 = transform.Find("bg/topBg/Sprite2").gameObject;
		_addRewardButton3 = transform.Find("bg/topBg/Sprite3").gameObject;
		
		_buttonTitle = GetGOById("getTitle").GetComponent<UILabel>();
		
		// _addReward entries are the same Sprite1 to Sprite3 objects as the three milestone
		// buttons.
		for (int i=0;i<_addReward.Length;i++){
			_addReward[i] = transform.Find("bg/topBg/Sprite" + (i+1));
			_addRewardLabel[i] = GetGOById("reward" + (i+1)).transform;
			_addRewardSprite[i] = transform.Find("bg/topBg/bg/reward" + (i+1) + "/Sprite").GetComponent<UISprite>();
			_addRewardNumLabel[i] = GetGOById("addRewardNum" + (i+1)).GetComponent<UILabel>();
		}
	}
}
