/*
 * One-button gift dialog. The handler is attached in OpenCompleted and removed in Close. getGift
 * marks the package as shown, adds 28888 coins, calls Buy(3) on products 300 and 301, and then
 * closes.
 */
using UnityEngine;

public class KMMFreeGiftWidget : KNGUIWidget 
{
	private GameObject _getButton;
	
	public override void Open()
	{
		base.Open();
	}
	
	public override void OpenCompleted(){
		base.OpenCompleted();
		UIEventListener.Get(_getButton).onClick += getGift;
	}
	
	private void getGift(GameObject button)
	{
		KPlatform.Instance.OpenGiftPackEvent("MMFreePackDialog");
		// The flag is set before the rewards are given.
		KNGUIConfigs.hasShowMMFreePackage = true;
		KGameState.Coin += 28888;
		KShopProduct product1 = KShop.Instance.GetProductByID(300);
		KShopProduct product2 = KShop.Instance.GetProductByID(301);
		product1.Buy(3);
		product2.Buy(3);
		Close();		
	}
	
	public override void Close()
	{
		base.Close();
		UIEventListener.Get(_getButton).onClick -= getGift;
	}
	
	public override void OnEnable()
	{
		base.OnEnable ();
		_getButton = GetGOById("getButton");
	}
}
