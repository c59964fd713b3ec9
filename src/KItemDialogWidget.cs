/*
 * Shows what the player got: a title line and one to three items, each an icon with a label
 * ("x5"). Written like KDialogWidget: controls are bound on enable and the OK handler is attached
 * on Open. Slots past count are hidden. OK closes the dialog, then ClickOkAction subscribers run
 * once and are cleared.
 */
using System;
using UnityEngine;

public class KItemDialogWidget : KNGUIWidget
{
	public event Action ClickOkAction;
	private UILabel _contentLabel;
	private GameObject _okButton;
	private GameObject[] _items = new GameObject[3];
	private UISprite[] _icons = new UISprite[3];
	private UILabel[] _nameLabels = new UILabel[3];

	public override void Open()
	{
		UIEventListener.Get(_okButton).onClick += ClickOk;

		base.Open();
	}

	public void Open(string content, int count, string icon1, string name1, string icon2 = "", string name2 = "", string icon3 = "", string name3 = "")
	{
		Open();
		_contentLabel.text = content;

		string[] icons = new string[] { icon1, icon2, icon3 };
		string[] names = new string[] { name1, name2, name3 };
		for (int i = 0; i < _items.Length; i++)
		{
			_items[i].SetActive(i < count);
			if (i < count)
			{
				KNGUIUtils.SetIcon(ref _icons[i], icons[i], true);
				_nameLabels[i].text = names[i];
			}
		}
	}

	void ClickOk(GameObject button)
	{
		Close();

		if (ClickOkAction != null)
		{
			ClickOkAction();
			ClickOkAction = null;
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();

		_contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
		_okButton = GetGOById("okButton");
		for (int i = 0; i < _items.Length; i++)
		{
			_items[i] = GetGOById("item" + (i + 1));
			_icons[i] = GetGOById("icon" + (i + 1)).GetComponent<UISprite>();
			_nameLabels[i] = GetGOById("nameLabel" + (i + 1)).GetComponent<UILabel>();
		}
	}
}
