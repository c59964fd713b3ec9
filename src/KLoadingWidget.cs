/*
 * Loading screen that shows a progress bar with a percent label and two randomly chosen tips.
 * OnEnable binds the labels, Start picks the tips once, and Update copies KLoading's progress
 * every frame.
 */
using UnityEngine;

public class KLoadingWidget : KNGUIWidget {
	public static KLoadingWidget Instance;

	UISlider _loadingBar;
	UILabel _percent;
	UILabel _tipLabel;
	UILabel _zalroniaTipLabel;
	private string[] tips;
	private string[] zalroniaTips;
	public override void Open()
	{
		base.Open ();
		Instance = this;
	}

	void Start()
	{
		rollTip();
	}

	/// <summary>
	/// 设置游戏加载中随机文字
	/// </summary>
	private void rollTip()
	{
		// Both tip arrays are copied from KLoadingCfg before a random index is picked from each.
		int length = KLoadingCfg.Instance.loadTips.Length;
		int zalroniaLength = KLoadingCfg.Instance.zalroniaLoadTips.Length;
		tips = new string[length];
		zalroniaTips = new string[zalroniaLength];
		for(int i = 0; i < length; i++)
		{
			tips[i] = KLoadingCfg.Instance.loadTips[i];
		}

		for(int j = 0; j < zalroniaLength; j++)
		{
			zalroniaTips[j] = KLoadingCfg.Instance.zalroniaLoadTips[j];
		}
		// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
		// length-1.
		int finalContain = UnityEngine.Random.Range(0, length);
		int finalZalroniaContain = UnityEngine.Random.Range(0, zalroniaLength);
		_tipLabel.text = tips[finalContain];
		_zalroniaTipLabel.text = zalroniaTips[finalZalroniaContain];
	}

	// Update is called once per frame
	void Update () 
	{
		if (KLoading.Instance) {
			_loadingBar.value = KLoading.Instance.loadProgress;
			// The percent is truncated, e.g. 0.734 becomes "73".
			_percent.text = ((int)(_loadingBar.value*100)).ToString();
		}
	}
	public override void OnEnable(){
		base.OnEnable ();
		_loadingBar = this.GetGOById("loadingBar").GetComponent<UISlider>();
		_percent = this.GetGOById("loadPercentLabel").GetComponent<UILabel>();
		_tipLabel = this.GetGOById("loadText").GetComponent<UILabel>();
		_zalroniaTipLabel = this.GetGOById("zalroniaLabel").GetComponent<UILabel>();
	}
}
