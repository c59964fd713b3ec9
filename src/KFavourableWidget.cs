/*
 * Offers the fourth gift pack from KShop for purchase. The handlers are added in OpenCompleted and
 * removed in Close. A successful buy closes the widget and shows a confirmation dialog.
 */
using UnityEngine;

public class KFavourableWidget : KNGUIWidget {
	private GameObject _buyButton;
	private KShopPack _petUnlock;
	private UILabel _buttonLabel;
	
	public GameObject shield;
	public GameObject closeButton;
	
	public KFavourableWidget() {}
	
	public override void Open () {
		base.Open();
	}
	
	public override void OpenCompleted() {
		base.OpenCompleted();
		// Index 3, so the shop must return at least four gift packs.
		_petUnlock = KShop.Instance.GetGiftPacks()[3];
		UIEventListener.Get(_buyButton).onClick += ClickBuy;
		UIEventListener.Get(closeButton).onClick += ClickClose;
	}
	
	public override void Close()
	{
		base.Close();
		UIEventListener.Get(_buyButton).onClick -= ClickBuy;
		UIEventListener.Get(closeButton).onClick -= ClickClose;
	}
	
	private void ClickBuy(GameObject button) {
		UnityEngine.MonoBehaviour.print("buyButton");
		// BuyCallBack unsubscribes itself when the reply arrives, whatever the result.
		KUINetwork.Callback += BuyCallBack;
		KUINetwork.Buy(KPacketBuy.BuyType.Prop, _petUnlock);
	}
	
	private void ClickClose(GameObject button) {
		Close();
	}
	
	private void BuyCallBack(bool result) {
		KUINetwork.Callback -= BuyCallBack;
		if(result) {
			Close();
			KNGUIController.Instance.OpenDialog("所有宠物全解锁礼包购买成功", null, "知道了", false, 0);
		}
	}
	
	public override void OnEnable() {
		base.OnEnable();
		
		_buyButton = GetGOById("buyButton");
		
		_buttonLabel = GetGOById("buttonLabel").GetComponent<UILabel>();
		
		shield = transform.Find("shield").gameObject;
		closeButton = transform.Find("CloseButton").gameObject;
	}
}
