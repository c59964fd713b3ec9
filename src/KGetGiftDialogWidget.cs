/*
 * A gift dialog with one button, written like KDialogWidget: it binds its labels and button on
 * enable and attaches the click handler on Open. On OK it closes or, when needRetry is set, shows
 * the indicator and resends the packet instead. ClickOkAction subscribers then run once and are
 * cleared.
 */
using System;
using UnityEngine;

public class KGetGiftDialogWidget : KNGUIWidget
{
	public static bool needRetry = false;

	public event Action ClickOkAction;
	private UILabel _buttonTitle;
	private UILabel _contentLabel;
	private GameObject _okButton;

	public override void Open()
	{
		UIEventListener.Get(_okButton).onClick += ClickOk;

		base.Open();
	}

	public void Open(string content, string title = "领取")
	{
		Open();
		_buttonTitle.text = title;
		_contentLabel.text = content;
	}

	void ClickOk(GameObject button)
	{
		if (needRetry)
		{
			KNGUIController.Instance.OpenIndicator();
			KNetPacket.ResendPacket();
		}
		else
		{
			Close();
		}

		if (ClickOkAction != null)
		{
			ClickOkAction();
			ClickOkAction = null;
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();

		_buttonTitle = GetGOById("buttonTitle").GetComponent<UILabel>();
		_contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();

		_okButton = GetGOById("okButton");
	}
}
