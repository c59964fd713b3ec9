/*
 * The title screen, opened when the main scene starts and on return from KMainWidget. Opening it
 * logs in (KUINetwork.Login), which fetches the notice text with the rest. The start
 * button goes on the way KNoticeWidget does: a new notice is shown first, then the daily bonus,
 * or the main screen once today is signed. The notice button shows the notice with clickNotice
 * set, so its confirm returns here through KNGUIController.Return.
 */
using UnityEngine;

public class KIndexWidget : KNGUIWidget
{
	public static bool clickNotice = false;

	private GameObject _startButton;
	private GameObject _noticeButton;

	public override void Open()
	{
		base.Open();
		KUINetwork.Login();

		UIEventListener.Get(_startButton).onClick += ClickStart;
		UIEventListener.Get(_noticeButton).onClick += ClickNotice;
	}

	private void ClickStart(GameObject button)
	{
		clickNotice = false;
		Close();
		if (KNGUIConfigs.hasNewNoticeText)
		{
			KNGUIController.Instance.CreateWidget("KNoticeWidget", false);
		}
		else if (KDailySign.Instance.weekStatus[KDailySign.Instance.currDay])
		{
			KNGUIController.Instance.CreateWidget("KMainWidget", true);
		}
		else
		{
			KNGUIController.Instance.CreateWidget("KDailyBonusWidget", false);
		}
	}

	private void ClickNotice(GameObject button)
	{
		clickNotice = true;
		Close();
		KNGUIController.Instance.CreateWidget("KNoticeWidget", false);
	}

	public override void OnEnable()
	{
		base.OnEnable();

		_startButton = GetGOById("startButton");
		_noticeButton = GetGOById("noticeButton");
	}
}
