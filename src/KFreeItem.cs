/*
 * One row of the free list with an icon, name, content text and a get button, which the caller
 * fills through the public fields. OnEnable finds the parts, and Open makes the button pass drags
 * to the scroll view.
 */
using UnityEngine;

public class KFreeItem : KNGUIWidget {
    public UISprite bg;
    public GameObject getButton;
    public UISprite icon;
    public UILabel nameLabel;
    public UILabel getTitle;
    public UILabel contentLabel;
	
	public GameObject firstStone; //首次奖励文本提示
	
    public KFreeItem() { }

    public override void Open() {
        base.Open();

        // Adds a drag component so that swipes starting on the button still scroll the list.
        getButton.AddComponent<UIDragScrollView>();
    }

    public override void OnEnable() {
        base.OnEnable();

        icon = transform.Find("bg/icon").GetComponent<UISprite>();
        nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
        getButton = GetGOById("getButton");
        getTitle = GetGOById("getTitle").GetComponent<UILabel>();
        contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
        bg = transform.Find("bg").GetComponent<UISprite>();
		
		// The first-reward hint sits under the icon, and the caller decides whether it is shown.
		firstStone = transform.Find("bg/icon/firstStone").gameObject; //首次奖励文本提示
    }
}
