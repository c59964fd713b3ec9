/*
 * Holds a friend list entry's labels, HP slider, icons and selected/unselected button and title
 * objects, all looked up again on each enable, after the base enable, either by id or by child
 * path under bg.
 */
using UnityEngine;
using Holoville.HOTween;

public class KFriendItem : KNGUIWidget
{
	public void Open(int index)
	{
        base.Open();
	}
	
	private UILabel _characterLLabel;
	private UILabel _hpLabel;
	private UISlider _hpSlider;

	private GameObject _selectedButtton;
	private GameObject _selectedTitle;
	private GameObject _unselectedButton;
	private GameObject _unselectedTitle;

    private UILabel _nameLabel;
    private UILabel _levelLabel;
	
    private UISprite _characterIcon;
    private UISprite _icon;
    
    public override void OnEnable()
    {
        base.OnEnable();
        _characterLLabel = GetGOById("characterLLabel").GetComponent<UILabel>();
        _hpLabel = GetGOById("hpLabel").GetComponent<UILabel>();
        _hpSlider = GetGOById("hpProgressBar").GetComponent<UISlider>();
        _selectedButtton = GetGOById("selectedButton");
        _selectedTitle = GetGOById("selectedTitle");
        _unselectedButton = GetGOById("unselectedButton");
        _unselectedTitle = GetGOById("unselectedTitle");
        _nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
        _levelLabel = GetGOById("levelLabel").GetComponent<UILabel>();
        // transform.Find returns null for a missing path, so GetComponent on these two lines
        // throws if bg/characterIcon or bg/icon is absent from the prefab.
        _characterIcon = transform.Find("bg/characterIcon").GetComponent<UISprite>();
        _icon = transform.Find("bg/icon").GetComponent<UISprite>();
    }
}
