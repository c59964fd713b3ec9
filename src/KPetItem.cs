/*
 * Represents one entry in a pet list, with its controls exposed as public fields for its owner to
 * fill and with Select switching between the selected and unselected look. OnEnable assigns each
 * field from the widget's children.
 */
using UnityEngine;

public class KPetItem : KNGUIWidget
{
	
	public GameObject			unselectedButton;
	public GameObject			selectedButton;
	public GameObject			selectButton;
	public GameObject			unselectedTitle;
	public GameObject			selectedTitle;
	public UILabel 				nameLabel;
	public UILabel 				levelLabel;
	public UILabel 				maxLevelLabel;
	public UILabel 				abiLabel;
	public GameObject			upgradeButton;
	public UILabel 				lineageLabel;
	public UISprite 			icon;
	public UISprite				levelIcon;



	public override void Open()
	{			
		base.Open();
		// Dragging on either button scrolls the list that contains the entry.
		unselectedButton.AddComponent<UIDragScrollView>();
		upgradeButton.AddComponent<UIDragScrollView>();
	
	}
	
		
	/// <summary>
	/// Shows the selected button and title when flag is true and the unselected pair otherwise, so
	/// exactly one pair is visible.
	/// </summary>
	public void Select(bool flag)
	{
		unselectedButton.SetActive(!flag);
		unselectedTitle.SetActive(!flag);

		selectedButton.SetActive(flag);
		selectedTitle.SetActive(flag);

	}

	public override void OnEnable()
	{
		base.OnEnable();
		unselectedButton   =	GetGOById("unselectedButton");
		selectedButton     =	GetGOById("selectedButton");
		unselectedTitle    =	GetGOById("unselectedTitle");
		selectedTitle      =	GetGOById("selectedTitle");
		nameLabel		=	GetGOById("nameLabel").GetComponent<UILabel>();
		levelLabel	=	GetGOById("levelLabel").GetComponent<UILabel>();
		maxLevelLabel	=	GetGOById("maxLevelLabel").GetComponent<UILabel>();
		abiLabel	=	GetGOById("abiLabel").GetComponent<UILabel>();
		upgradeButton	=	GetGOById("upgradeButton");
		lineageLabel   = 	GetGOById("lineageLabel").GetComponent<UILabel>();
		icon   		   = 	transform.Find("bg/icon").GetComponent<UISprite>();
		levelIcon   		   = 	transform.Find("bg/levelIcon").GetComponent<UISprite>();


		// selectButton is looked up by path rather than by id, unlike the other buttons.
		selectButton = transform.Find("bg/selectButton").gameObject;
	}


}
