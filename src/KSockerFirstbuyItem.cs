/*
 * When its button is clicked with the first-charge flag at 1, the widget buys three fixed
 * products, shows them in a three-item dialog and sets the flag to 2 so the grant cannot repeat;
 * otherwise it shows a notice. OnEnable must run before Open, which subscribes to the button
 * OnEnable finds.
 */
using UnityEngine;


public class KSockerFirstbuyItem : KNGUIWidget
{
		private GameObject _gotButton;
		private string[] _itemsIcon;
		private string[] _itemsDisplayName;

		public KSockerFirstbuyItem ()
		{

		}

		public override void Open ()
		{
				base.Open ();
				UIEventListener.Get (_gotButton).onClick += this.ClickGot;
				_gotButton.AddComponent<UIDragScrollView> ();
		}

		void ClickGot (GameObject button)
		{
				if (KUser.firstCharge==1) {
						KShop.Instance.BuyProductByID (-1, 18888);
						KShop.Instance.BuyProductByID (205, 1);
						KShop.Instance.BuyProductByID (-3, 3);

						// Element 0 of each lookup fills an icon slot and element 1 a name slot,
						// in the same order as the purchases.
						_itemsIcon [0] = KNGUIUtils.GetINandDNByProductID (205)[0];
						_itemsIcon [1] = KNGUIUtils.GetINandDNByProductID (-3)[0];
						_itemsIcon [2] = KNGUIUtils.GetINandDNByProductID (-1)[0];

						_itemsDisplayName [0] = KNGUIUtils.GetINandDNByProductID (205)[1] + "x1";
						_itemsDisplayName [1] = KNGUIUtils.GetINandDNByProductID (-3)[1] + "x3";
						_itemsDisplayName [2] = KNGUIUtils.GetINandDNByProductID (-1)[1] + "x18888";

						KNGUIController.Instance.OpenItemDialog(clickOK,3,_itemsIcon[0],_itemsDisplayName[0],_itemsIcon[1],_itemsDisplayName[1],_itemsIcon[2],_itemsDisplayName[2]);
						KUser.firstCharge = 2;
				} else {
						KNGUIController.Instance.OpenDialog ("您还不满足领取条件", null, "知道了", false);
				}



		}

		void clickOK ()
		{
			// Runs when the item dialog is confirmed.
			KEventWidget.Instance.Refresh ();
		}

		public override void OnEnable ()
		{
				base.OnEnable ();
				_gotButton = GetGOById ("gotButton");
				_itemsIcon = new string[3];
				_itemsDisplayName = new string[3];
		}
}
