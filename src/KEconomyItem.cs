/*
 * Represents one row of the shop list. OnEnable finds the row's child controls and overwrites the
 * public fields. Open sends buy-button clicks to the shared KEconomyWidget.Instance.ClickBuy, so
 * that instance must exist before a row is opened. Open also adds a UIDragScrollView, so dragging
 * that starts on the button still scrolls the list.
 */
using UnityEngine;

public class KEconomyItem : KNGUIWidget
{
	public UISprite bg;
	
	public GameObject buyButton;
	
	public UISprite icon;
	
	public UILabel nameLabel;
	
	public UILabel priceLabel;
	
	public UILabel contentLabel;
	
	public KNGUIPriceBg priceBg;
	
	public UILabel buyTitle;
	
	public GameObject firstStone;

	public override void Open ()
    {
        base.Open();

		// The handler receives the button GameObject, which is how the shared ClickBuy can tell
		// which row was pressed.
		UIEventListener.Get(buyButton).onClick += KEconomyWidget.Instance.ClickBuy;
		buyButton.AddComponent<UIDragScrollView>();
    }
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		
		icon = transform.Find("bg/icon").GetComponent<UISprite>();
		nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
		priceLabel = GetGOById("priceLabel").GetComponent<UILabel>();
		buyButton = GetGOById("buyButton");
		contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
		priceBg = GetGOById("priceBg").GetComponent<KNGUIPriceBg>();
		buyTitle = GetGOById("buyTitle").GetComponent<UILabel>();
		
		bg = transform.Find("bg").GetComponent<UISprite>();
		
		firstStone = transform.Find("bg/icon/firstStone").gameObject;
	}
	
}
