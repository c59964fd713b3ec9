/*
 * Main UI controller. OnEnable registers this as the shared Instance, finds bg under anchorC and,
 * for the androidYidong version, sets both sound flags from the platform's music setting.
 */
using UnityEngine;

/// <summary>
/// OnEnable also runs in the editor because of this attribute.
/// </summary>
[ExecuteInEditMode]
public class KMainUIController : KNGUIController {
	[HideInInspector]
	public GameObject bg;
	public static bool showIndex = true;

	public override void OnEnable ()
	{
		base.OnEnable ();
		
		Instance = this;
		
		bg = anchorC.Find("bg").gameObject;
		
		KConfig.versionEnum _version = KConfig.Instance.version;
		
		switch (_version) {
		case KConfig.versionEnum.androidYidong:
			KSoundManager.AudioEnable = KPlatform.Instance.IsMusicEnabled();
			KSoundManager.MusicEnable = KSoundManager.AudioEnable;
			break;
		default:
			break;
		}
		
	}
	
	void Start()
	{
		// Setting showIndex to false skips the index widget for one Start only, because the flag
		// is reset to true afterwards.
		if (showIndex)
		{
			KNGUIController.Instance.CreateWidget("KIndexWidget", false, true);
		}
		showIndex = true;
	}
}
