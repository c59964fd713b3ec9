/*
 * Holds the labels, button objects, price background, sprites and texture of one item row, looking
 * each up in OnEnable by id or child path so other code can fill them in.
 */
using UnityEngine;


public class KEggItem : KNGUIWidget
{
	
	public UILabel titleLabel;
	
	public UILabel contentLabel;
	
	public GameObject stakeButton;

	public GameObject stakeTitle;
	
	public KNGUIPriceBg priceLabelBg;
	
	public UILabel priceLabel;
	
	public UILabel intervalLabel;
	
	public UILabel intervalInfoLabel;
	
	public GameObject superTexture;

	public UILabel superEggLabel;

	public UISprite bg;

	public UISprite icon;
	
	public UITexture count1;
	
	/// <summary>
	/// Every public field is reassigned here, so inspector values are replaced each time the widget
	/// is enabled. A missing child path makes transform.Find return null, and the access that
	/// follows throws.
	/// </summary>
	public override void OnEnable ()
	{
		base.OnEnable();
		
		titleLabel = GetGOById ("titleLabel").GetComponent<UILabel>();

		contentLabel = GetGOById ("contentLabel").GetComponent<UILabel>();
		
		stakeButton = GetGOById ("stakeButton");
		
		stakeTitle = GetGOById ("stakeTitle");
		
		priceLabelBg = GetGOById ("priceLabelBg").GetComponent<KNGUIPriceBg>();
		
		priceLabel = GetGOById ("priceLabel").GetComponent<UILabel>();
		
		intervalLabel = GetGOById ("intervalLabel").GetComponent<UILabel>();
		
		intervalInfoLabel = GetGOById ("intervalInfoLabel").GetComponent<UILabel>();
		
		superTexture     = transform.Find ("bg/superTexture").gameObject;
		superEggLabel    = GetGOById ("superEggLabel").GetComponent<UILabel>();

        bg    = transform.Find("bg").GetComponent<UISprite>();

        icon  = transform.Find("bg/iconBg/icon").GetComponent<UISprite>();
		
		count1 = transform.Find("count1").GetComponent<UITexture>();
	}	
}
