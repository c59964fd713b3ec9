/*
 * Lists the shop's eggs as KEggItem rows, sends the purchase when one is chosen, and runs a
 * cooldown on the first egg. Open builds one row per egg from KShop. Row 0 is gated by a cooldown
 * measured from KNGUIConfigs.eggTime and the "egg1Interval" config, and row 1 gets a super counter
 * and an idle effect. ClickStake reads the egg index from the button name and buys. StakeCallback
 * then fills the statics SelectEgg and Select for KEggResultWidget, stamps eggTime for egg 0, and
 * opens KopenEggWidget. Update shows the remaining cooldown and restores row 0's buy controls
 * through refreshTimeCount once it reaches zero.
 */
using UnityEngine;
using System;

public class KEggWidget : KNGUIWidget {
	
	/// <summary>
	/// Set only after a successful purchase, and read later by KEggResultWidget.
	/// </summary>
	public static KShopEgg SelectEgg;
	
	/// <summary>
	/// Index of the last clicked egg, parsed from the button's name.
	/// </summary>
	public static int Select;
	
	private Transform _grid;
	
	private KTopWidget _tw;
	
	private KBottomWidget _bw;
	
	private KShopEgg[] eggArr;
	private KEggItem[] itemArr;
	
	/// <summary>
	/// Holds row 0 only while its cooldown is running. Update and refreshTimeCount do nothing while
	/// it is null.
	/// </summary>
	private KEggItem ei1;

	/// <summary>
	/// Cooldown length in seconds, applied with AddSeconds in Update.
	/// </summary>
	int coolTime; 
	int coolHour,coolMinute,coolSecond;

	string minutePad, secondPad;
	
	public KEggWidget() {
		
	}
	
	public override void Open() {
		
		_tw = KNGUIController.Instance.CreateWidget("KTopWidget", false, true) as KTopWidget;
		_bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;
		
		// Read fresh from the online config on every Open.
		coolTime = (int)KUtils.ToInt(KConfig.Instance.GetOnlineConfig("egg1Interval"));
		if(_bw) {
			_bw.startButton.SetActive(false);
		}
		
		eggArr = KShop.Instance.GetEggs();
		if(eggArr != null && eggArr.Length > 0) {
			itemArr = new KEggItem[eggArr.Length];
			for(int i = 0; i < eggArr.Length; i++) {
				KEggItem itemWidget = KNGUIController.Instance.CreateWidget("KEggItem", false, true) as KEggItem;
				itemWidget.transform.parent = _grid;
				
				itemWidget.titleLabel.text = eggArr[i].itemDisplayName;
				// Naming the button with its index lets ClickStake recover which egg was clicked.
				itemWidget.stakeButton.name = i.ToString();
				itemWidget.contentLabel.text = eggArr[i].itemDescription;
				itemWidget.priceLabelBg.SetMoneyType(eggArr[i].currMoneyType);
				itemWidget.priceLabel.text = eggArr[i].currentPrice.ToString();
				KNGUIUtils.SetIcon(ref itemWidget.icon, eggArr[i].iconName, true);
				
				if(i == 0) {
					itemWidget.superTexture.SetActive(false);
					itemWidget.superEggLabel.text = string.Empty;

					// While the cooldown has not passed, the row's buy controls are hidden and the
					// countdown labels are shown instead.
					if(!KNGUIUtils.CheckSecond(KNGUIConfigs.eggTime, coolTime, false)) { //判断时间
						ei1 = itemWidget;	//Get egg 1
						itemWidget.stakeButton.SetActive(false);
						itemWidget.stakeTitle.gameObject.SetActive(false);
						itemWidget.priceLabel.gameObject.SetActive(false);
						itemWidget.priceLabelBg.gameObject.SetActive(false);
						ei1.intervalLabel.gameObject.SetActive(true);
						ei1.intervalInfoLabel.gameObject.SetActive(true);
					}
					
				}
				
				if(i == 1) {
					itemWidget.superTexture.SetActive(true);
					// Uses the same 6 minus "egg_bd" counter as the result screen.
					itemWidget.superEggLabel.text = (6 - KGameState.GetInt("egg_bd", 1)).ToString();
					GameObject tmpObj = Resources.Load(KNGUIUtils.FXPath + "dan02IdleFX") as GameObject;
					
					// The loaded effect prefab is instantiated under the egg icon and placed in
					// front of it in render order.
					tmpObj = TransformUtils.Instantiate(tmpObj, itemWidget.icon.transform) as GameObject;
					KNGUIUtils.RefreshRQByWidget(itemWidget.icon, RenderQueueModifier.RenderType.FRONT, tmpObj);
				}
				itemArr[i] = itemWidget;
			}
			
			// Repositioning runs once, after every row has been parented to the grid.
			_grid.GetComponent<UIGrid>().Reposition();
		}
		
		base.Open();
	}
	
	public override void Close() {
		_tw.Close();
		_bw.Close();
		base.Close();
	}
	
	public override void OpenCompleted() {
		base.OpenCompleted();
		
		// In quest step 3 with achievement 7, a finished cooldown adds a forced guide onto egg 0's
		// button and moves to step 4. Otherwise the step is reset to 0.
		if(KNGUIConfigs.MainQuestStep == 3 && KNGUIUtils.GetAchID() == 7) {
			if(KNGUIUtils.CheckSecond(KNGUIConfigs.eggTime, coolTime, false)) {
				KNGUIUtils.AddForceGuide(itemArr[0].stakeTitle, itemArr[0].stakeButton
				                         , 50.0f, 35.0f, ClickStake);
				
				KNGUIConfigs.MainQuestStep = 4;
			} else {
				KNGUIConfigs.MainQuestStep = 0;
			}
		}
		
		UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
		
		foreach(KEggItem item in itemArr) {
			// Every row's button routes to ClickStake, which tells the rows apart by button name.
			UIEventListener.Get(item.stakeButton).onClick += ClickStake;
		}
	}
	
	public void ClickStake(GameObject button) {
		Select = (int)KUtils.ToInt(button.name);
		KUINetwork.Callback += StakeCallback;
		// Index 0 buys with DrawPet and index 1 with DrawPetSuper.
		switch(Select) {
		case 0:
			KUINetwork.Buy(KPacketBuy.BuyType.DrawPet, eggArr[Select]);
			break;
		case 1:
			KUINetwork.Buy(KPacketBuy.BuyType.DrawPetSuper, eggArr[Select]);
			break;
		}
	}
	
	
	private void StakeCallback(bool result) {
		KUINetwork.Callback -= StakeCallback;
		if(result) {
			Close();
			SelectEgg = eggArr[Select];
			if(Select == 0){
				// Only a successful purchase of egg 0 restarts its cooldown.
				KNGUIConfigs.eggTime = System.DateTime.Now;
			}
			
			KopenEggWidget tmp = KNGUIController.Instance.CreateWidget("KopenEggWidget", false, false) as KopenEggWidget;
			if(tmp != null) {
				tmp.Open(Select + 1);
			}
			
		} else {
			
			// A failed purchase during the guided step 4 drops the quest step back to 0.
			if(KNGUIConfigs.MainQuestStep == 4 && KNGUIUtils.GetAchID() == 7) {
				KNGUIConfigs.MainQuestStep = 0;
			}
		}
	}
	
	private void refreshTimeCount() {
		// Undoes the hiding done in Open for row 0 once the countdown ends.
		if(ei1 != null) {
			ei1.stakeButton.SetActive(true);
			ei1.stakeTitle.gameObject.SetActive(true);
			ei1.priceLabel.gameObject.SetActive(true);
			ei1.priceLabelBg.gameObject.SetActive(true);

			ei1.intervalLabel.gameObject.SetActive(false);
			ei1.intervalInfoLabel.gameObject.SetActive(false);
		}
	}
	
	public override void OnEnable() {
		base.OnEnable();
		
		_grid = GetComponentInChildren<UIGrid>().transform;
	}

	private void Update(){

		if(!KNGUIUtils.CheckSecond(KNGUIConfigs.eggTime, coolTime, false) && ei1!=null){
		// Remaining time is eggTime plus coolTime minus now.
		System.TimeSpan diff = KNGUIConfigs.eggTime.AddSeconds(coolTime) - System.DateTime.Now;

		// Single-digit minutes and seconds get a leading zero, while hours do not. For example, 1
		// h 5 m 7 s displays as "1:05:07".
		if(diff.Minutes/10==0){
			minutePad = "0";
		}else{
			minutePad = string.Empty;
		}

		if(diff.Seconds/10==0){
			secondPad = "0";
		}else{
			secondPad = string.Empty;
		}
		
		ei1.intervalLabel.text = diff.Hours + ":" + minutePad + diff.Minutes + ":" + secondPad + diff.Seconds;

		// When no positive hours, minutes or seconds remain, the buy controls come back.
		if(diff.Hours <= 0 && diff.Minutes <= 0 && diff.Seconds <= 0){
			refreshTimeCount();
		}
		}

	}
}
