/*
 * First-purchase row. Until the player has bought, its button buys product 500. Once
 * KUser.firstBuy is 1, or after a successful buy, the button switches to claiming, and the close
 * button is hidden. Claiming grants fixed items, sets KUser.hasFirstBuy, closes the row, and asks
 * KEventWidget to rebuild, which then leaves this row out.
 */
using UnityEngine;

public class KFirstbuyItem : KNGUIWidget {
	
	public static KFirstbuyItem instance;
    private GameObject _gotButton;
    public  UILabel   _gotButtonlabel;
	public  GameObject _closeButton;
	
	public GameObject shield;
	
    public KFirstbuyItem() { }

    public override void Open() {

        base.Open();
		
		UIEventListener.Get(_gotButton).onClick += ClickBuy;
		UIEventListener.Get(_closeButton).onClick += clickClose;
		// Lets drags that start on the button scroll the surrounding list.
		_gotButton.AddComponent<UIDragScrollView>();
		// A firstBuy of 1 swaps the buy handler for the claim handler and relabels the button
		// "领取".
		if(KUser.firstBuy == 1) {
			UIEventListener.Get(_gotButton).onClick -= ClickBuy;
			UIEventListener.Get(_gotButton).onClick += ClickGot;
			_gotButtonlabel.text = "领取";
			if(_closeButton.activeSelf)  {
				_closeButton.SetActive(false);
			}
		}
    }

    private void ClickBuy(GameObject button) {
		KUINetwork.Callback += BuyCallback;
		KUINetwork.Buy(KPacketBuy.BuyType.Prop, KShop.Instance.GetProductByID(500));
    }

    private void ClickGot(GameObject button) {
		// Grants five fixed product ID and amount pairs through BuyProductByID.
		KShop.Instance.BuyProductByID(-1, 10000);
		KShop.Instance.BuyProductByID(205, 1);
		KShop.Instance.BuyProductByID(-3, 5);
		KShop.Instance.BuyProductByID(300, 5);
		KShop.Instance.BuyProductByID(301, 5);
            
		// Setting this before Refresh makes KEventWidget skip the first-buy row.
		KUser.hasFirstBuy = true;
		Close();
		if(KEventWidget.Instance)
			KEventWidget.Instance.Refresh();
    }

	private void BuyCallback(bool result) {
		KUINetwork.Callback -= BuyCallback;
		if(result) {
			// A successful purchase puts the row into the same claim state that Open uses when
			// firstBuy is 1.
			if(_closeButton.activeSelf)  {
				_closeButton.SetActive(false);
			}
			_gotButtonlabel.text = "领取";
			UIEventListener.Get(_gotButton).onClick -= ClickBuy;
			UIEventListener.Get(_gotButton).onClick += ClickGot;
		}
	}

	private void clickClose(GameObject button){
		Close();
	}

    public override void OnEnable() {
        base.OnEnable();
		// The static points at the most recently enabled row.
		instance = this;
		
		shield = transform.Find("shield").gameObject;
        _gotButton = GetGOById("gotButton");
		_closeButton = transform.Find("closeButton").gameObject;
        _gotButtonlabel = GetGOById("gotButtonlabel").GetComponent<UILabel>();
    }
}
