/*
 * Shows the about panel: the button closes it and a label shows the configured version name.
 */
using UnityEngine;

public class KAboutWidget : KNGUIWidget {
	
	private GameObject _button;
	private UILabel tele;
	private UILabel version;
	
	public override void Open ()
	{
		base.Open ();
		UIEventListener.Get (_button).onClick += ClickReturn;
		version.text = "爸爸去哪儿2 v " + KConfig.Instance.versionName;

	}
	
	public override void OnEnable ()
	{
		_button = transform.Find ("Button").gameObject;
		version = transform.Find ("about/version").GetComponent <UILabel>() as UILabel;
		if (KConfig.Instance.version == KConfig.versionEnum.androidDianxin) {
			tele = transform.Find ("about/tele").GetComponent <UILabel>() as UILabel;
			tele.gameObject.SetActive (true);
		}

	}

}
