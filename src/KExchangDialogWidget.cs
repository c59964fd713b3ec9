/*
 * Dialog for redeeming a code. Open(content, title) opens the dialog, sets the button text, and
 * wires the close and exchange buttons. ClickOk rejects blank input with a message, otherwise it
 * sends the code through KUINetwork.CDK. CDKCallback shows the redeemed rewards from KCDKey as
 * name and count pairs.
 */
using UnityEngine;
using System;

public class KExchangDialogWidget : KNGUIWidget {

	private UILabel _buttonTitle;
	
	private UIInput _inputLabel;
	private GameObject _exChangeButton;
	
	private GameObject _closeButton;
	
	public static bool needRetry;
	
	public event Action ClickOkAction;//返回
	
	public KExchangDialogWidget() {}
	
	public override void Open() {
		base.Open();
	}
	
	public void Open(string content, string title) {
		Open();
		_buttonTitle.text = title;

		UIEventListener.Get(_closeButton).onClick += ClickClose;
		UIEventListener.Get(_exChangeButton).onClick += ClickOk;
	}
	
	private void ClickOk(GameObject button) {
		// Blank or whitespace-only input shows a notice and sends nothing.
		if(KUtils.IsNullOrWhiteSpace(_inputLabel.value)) {
			KNGUIController.Instance.OpenDialog("输入内容不能为空", null, "知道了", false, 0);
		} else {
			 
			// The button is disarmed until CDKCallback, so a single code is not sent twice.
			UIEventListener.Get(_exChangeButton).onClick -= ClickOk;
			KUINetwork.Callback += CDKCallback;
			KUINetwork.CDK(_inputLabel.value);
		}
	}
	
	private void CDKCallback(bool result) {
		KUINetwork.Callback -= CDKCallback;
		UIEventListener.Get(_exChangeButton).onClick += ClickOk;
		
		if(result) {
			string[] strings = KCDKey.Instance.redeemTexts;
			// redeemTexts holds name and count pairs. For example, 4 entries give size 2. Sizes
			// outside 1 to 3 open no dialog.
			int size = strings.Length / 2;
			switch(size) {
			case 1:
				// Counts are shown with an "x" prefix, so "5" becomes "x5". Unused slots are
				// passed as empty strings.
				KNGUIController.Instance.OpenItemDialog(null, size, strings[0], "x" + strings[1], 
					string.Empty, string.Empty, string.Empty, string.Empty);
				break;
			case 2:
				KNGUIController.Instance.OpenItemDialog(null, size, strings[0], "x" + strings[1], 
					strings[2], "x" + strings[3], string.Empty, string.Empty);
				break;
			case 3:
				KNGUIController.Instance.OpenItemDialog(null, size, strings[0], "x" + strings[1], 
					strings[2], "x" + strings[3], strings[4], "x" + strings[5]);
				break;
			}
		}
	}
	
	private void ClickClose(GameObject button) {
		Close();
	}
	
	public override void OnEnable() {
		base.OnEnable();
		_buttonTitle = GetGOById("buttonLabel").GetComponent<UILabel>();
		_exChangeButton = GetGOById("exchangButton");
		_closeButton = transform.Find("bg/bg/CloseButton").gameObject;
		_inputLabel = GetGOById("inputLabel").GetComponent<UIInput>();
	}
}
