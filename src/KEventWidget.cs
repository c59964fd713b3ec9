/*
 * Builds the event list. Refresh clears the grid, then adds one child widget for each event
 * enabled by the online config, and finally shows the "no event" title or repositions the grid and
 * scroll view. Open stores the widget in the static Instance so other widgets can call Refresh
 * after their state changes.
 */
using UnityEngine;

public class KEventWidget : KNGUIWidget {
	
	/// <summary>
	/// Set in Open. KFirstbuyItem.ClickGot uses it to rebuild the list after a claim.
	/// </summary>
	public static KEventWidget Instance;
	
	private Transform _grid;
	private UIScrollView _scrollView;
	
	private KBottomWidget _bw;
	
	private GameObject _noEventTitle;
	
	public KEventWidget() {}
	
	public override void Open () {
		Instance = this;
		
		_bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;
		if(_bw != null) {
			_bw.startButton.SetActive(false);
		}
		
		Refresh();
		
		base.Open();
	}
	
	public override void OpenCompleted() {
		base.OpenCompleted();
		
		UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
	}
	
	public override void Close() {
		_bw.Close();
		
		base.Close();
	}
	
	public void Refresh() {
		// Clearing first keeps repeated Refresh calls from stacking duplicate rows.
		KNGUIUtils.DestroyChildren(_grid);
		
		
		// Numeric flags enable their event when the parsed value is above 0.
		if((int)KUtils.ToInt(KConfig.Instance.GetOnlineConfig("redConvertible")) > 0) {
			KNewYearBagWidget bag = KNGUIController.Instance.CreateWidget("KNewYearBagWidget", false, true) as KNewYearBagWidget;
			if(bag) {
				bag.transform.parent = _grid;
				bag.name = "B_bag";
			}
		}
		
		//新年年兽兑换
		if((int)KUtils.ToInt(KConfig.Instance.GetOnlineConfig("monsterNianExchange")) > 0) {
			KMonsterNianWidget MonsterNianItem=KNGUIController.Instance.CreateWidget("KMonsterNianWidget", false, true) as KMonsterNianWidget;
			if(MonsterNianItem) {
				MonsterNianItem.transform.parent = _grid;
				// This row is given the list's scroll view object.
				MonsterNianItem.scrollView = _scrollView.gameObject;
				MonsterNianItem.name = "D_mons";
			}
		}
		
		
		if((int)KUtils.ToInt(KConfig.Instance.GetOnlineConfig("newPetLeaf")) > 0) {
			KNGUIWidget item = KNGUIController.Instance.CreateWidget("KPetLeafItem", false, true);
			if(item != null) {
				KPetLeafItem tmpItem = item as KPetLeafItem;
				// The row's own UIPanel is removed and its shield is hidden. The first-buy row
				// below gets the same treatment.
				UIPanel tmpPanel = tmpItem.GetComponent<UIPanel>();
				if(tmpPanel) Destroy(tmpPanel);
				tmpItem.shield.gameObject.SetActive(false);
				tmpItem.openPet = 1;
				item.name = "C_newpet";
				item.transform.parent = _grid;
			}
		}
		
		string tmpTS = KConfig.Instance.GetOnlineConfig("worldCupTS");
		
		// The row is shown while the date check on "worldCupTS" passes and SockersGot is still
		// false.
		if(KNGUIUtils.CheckDate(KNGUIUtils.GetTimeByUTCTS(tmpTS), 0, true) 
			&& !KNGUIConfigs.SockersGot){
			
			KNGUIWidget firstbuy = KNGUIController.Instance.CreateWidget("KSockerItem", false, true);
			if(firstbuy != null) {
				firstbuy.transform.parent = _grid;
			}

		}
		
		// String flags must equal "true" exactly. The first-buy row also needs KUser.hasFirstBuy
		// to be false, so it disappears after a claim.
		if(!KUser.hasFirstBuy && KConfig.Instance.GetOnlineConfig("openFirstBuy").Equals("true")) { //改成true售卖
			KFirstbuyItem firstbuy = KNGUIController.Instance.CreateWidget("KFirstbuyItem", false, true) as KFirstbuyItem;
			if(firstbuy != null) {
				UIPanel tmpPanel = firstbuy.GetComponent<UIPanel>();
				if(tmpPanel) Destroy(tmpPanel);
				firstbuy.shield.gameObject.SetActive(false);
				firstbuy.transform.parent = _grid;
				// The close button is hidden when the item sits in this list.
				if(firstbuy._closeButton) firstbuy._closeButton.SetActive(false);
			}
		}
		
		if(KConfig.Instance.GetOnlineConfig("zalronia1").Equals("true")){
			UnityEngine.MonoBehaviour.print("************** Enter Zalronia1 ");
			KNGUIWidget zalronia = KNGUIController.Instance.CreateWidget("KZalroniaGiftWidget", false, true);
			if(zalronia != null) {
				zalronia.transform.parent = _grid;
			}
		}
		
		string midAutumnTS = KConfig.Instance.GetOnlineConfig("isOpenMidAutumn");
		if(midAutumnTS.Equals("true")) {
			KNGUIWidget item = KNGUIController.Instance.CreateWidget("KMidAutumnItem", false, true);
			if(item != null) {
				item.transform.parent = _grid;
			}
		}
		
		if(KConfig.Instance.GetOnlineConfig("weixinEgg").Equals("true")) {
			KNGUIWidget item = KNGUIController.Instance.CreateWidget("KWeiXinEggItem", false, true);
			if(item != null) {
				item.transform.parent = _grid;
			}
		}
		
		// An empty grid means no flag enabled an event.
		if(_grid.childCount == 0) {
			_noEventTitle.SetActive(true);
		} else {
			_noEventTitle.SetActive(false);
			_grid.GetComponent<UIGrid>().Reposition();
			_scrollView.ResetPosition();
		}
	}
	
	public override void OnEnable() {
		base.OnEnable();
		
		_grid = GetComponentInChildren<UIGrid>().transform;
		_scrollView = GetComponentInChildren<UIScrollView>();
		_noEventTitle = GetGOById("noEventTitle");
	}
}
