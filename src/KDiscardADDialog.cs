/*
 * Offers a purchase that turns off ads, with a checkbox bound to KNGUIConfigs.isDisCardAd. Open
 * loads the checkbox from the setting. It also fills the description from the product and wires
 * the buy and cancel buttons. Every checkbox change is written back and saved through KGameState.
 */
using UnityEngine;

public class KDiscardADDialog : KNGUIWidget
{
    public static KDiscardADDialog Instance;

	private GameObject _goButton;
	private GameObject _cancelButton;
	
	private UILabel _topLabel;
	
	private UIToggle _toggle;
	
	private KShopProduct adCloser;

    public override void Open()
    {
        base.Open();
		
		// Without a toggle, the setting is neither shown nor editable, but the rest of the dialog
		// still works.
		if(_toggle != null)
		{
			_toggle.value = KNGUIConfigs.isDisCardAd;
			EventDelegate.Add(_toggle.onChange, changeAdToggle);
			
		}
		adCloser = KShop.Instance.GetProductByID(1004);
		
		_topLabel.text = adCloser.itemDescription;
		
		UIEventListener.Get(_goButton).onClick += ClickBuy;
		UIEventListener.Get(_cancelButton).onClick += ClickCancel;
    }
	
	/// <summary>
	/// Saves on every change, so the setting persists even if the dialog is cancelled.
	/// </summary>
	private void changeAdToggle()
	{
		KNGUIConfigs.isDisCardAd = _toggle.value;
		KGameState.Save();
	}

    void ClickBuy(GameObject button)
    {
		KUINetwork.Buy(KPacketBuy.BuyType.Prop, adCloser);
    }
	
	void ClickCancel(GameObject button)
	{
		Close();
	}

	public override void OnEnable ()
	{
		base.OnEnable ();
		
		_goButton = GetGOById("buyButton");
		_cancelButton = GetGOById("cancelButton");
		
		_topLabel = GetGOById("adTopLabel").GetComponent<UILabel>();
		
		_toggle = transform.Find("toggle").GetComponent<UIToggle>();
	}
}
