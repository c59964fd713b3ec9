/*
 * Holds the controls of one day's tile in the daily sign-in panel. OnEnable looks up every child
 * and overwrites the public fields, so values assigned beforehand are replaced. SetState then
 * switches the tile to its completed look.
 */
using UnityEngine;

public class KDailyBonusItem : KNGUIWidget
{
	public UILabel nameLabel;
	public UILabel contentLabel;
	public UILabel psLabel;
	public UISprite bg;
	public UISprite icon;
	public UISprite completeBg;

	public UILabel priceLabel;
	public UISprite priceSprite;
	public UILabel buttonTitle;
	public GameObject buyDailyButton;

	/// <summary>
	/// Only a true argument changes anything. False leaves the tile as it is, so this call cannot
	/// revert a completed tile.
	/// </summary>
	public void SetState(bool complete){
		if (complete){
			buyDailyButton.SetActive(false);
			buttonTitle.text = string.Empty;
			priceLabel.text = string.Empty;
			completeBg.gameObject.SetActive(true);
		}
	}
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		
		nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
		contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
		psLabel = GetGOById("psLabel").GetComponent<UILabel>();
		
		bg = transform.Find("bg").GetComponent<UISprite>();
		icon = transform.Find("centerBg/iconBg/icon").GetComponent<UISprite>();
		completeBg = transform.Find("completeBg").GetComponent<UISprite>();
		buyDailyButton = transform.Find("centerBg/buyButton").gameObject;
		priceLabel = GetGOById("buyTitle").GetComponent<UILabel>();
		priceSprite = transform.Find("centerBg/buyButton/priceBg").GetComponent<UISprite>();
		buttonTitle = GetGOById("ButtonTitle").GetComponent<UILabel>();
	}
}
