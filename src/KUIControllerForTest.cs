//这个是用来在游戏场景弹出面板的 ，以及销毁面板的。
public class KUIControllerForTest : KNGUIController {

	#region override

	/// <summary>
	/// Only registers itself as the global controller; the base OnEnable is not called.
	/// </summary>
	public override void OnEnable() {
		KNGUIController.Instance = this;
	}

	// Use this for initialization
	void Start () {
	}
	#endregion
}
