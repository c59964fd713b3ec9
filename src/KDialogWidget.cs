/*
 * Shows a message with a single OK button. Open(content, title) opens the dialog and then fills
 * both labels. While the static needRetry flag is set, OK shows the indicator and resends the
 * network packet instead of closing. ClickOkAction runs after either path and is then cleared, so
 * each subscriber fires at most once.
 */
using System;
using UnityEngine;

public class KDialogWidget : KNGUIWidget
{
	public static bool needRetry = false;
	
	public event Action ClickOkAction;
	private UILabel _buttonTitle;
	private UILabel _contentLabel;
	private GameObject _okButton;
	
	
	public override void Open ()
	{
		UIEventListener.Get(_okButton).onClick += ClickOk;
		
		base.Open ();
	}
	
	public void Open(string content,string title = "知道了")
	{
		Open ();
		_buttonTitle.text = title;
		_contentLabel.text = content;

	}

	void ClickOk (GameObject button)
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
		
	public override void OnEnable ()
	{
		base.OnEnable ();
		
		_buttonTitle = GetGOById("buttonTitle").GetComponent<UILabel>();
		_contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
		
		_okButton = GetGOById("okButton");
	}
	
}
