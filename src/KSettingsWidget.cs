/*
 * A settings panel that binds sound and music toggles, a three-way quality choice and an account
 * or support row, writing each change to KSoundManager or KQuality and saving through KGameState.
 * OnEnable caches the child objects. Open then creates a KBottomWidget bar, loads the current
 * values and attaches click handlers, and OpenCompleted adds the bar's return and about handlers.
 * Close closes the bar and detaches those, and OnDisable removes the toggle callbacks.
 */
using UnityEngine;

public class KSettingsWidget : KNGUIWidget
{
	public static KSettingsWidget instance;
	private UIToggle _soundToggle;
	private UIToggle _musicToggle;
	private KNGUILabel _lowTitle;
	private GameObject _lowSelected;
	private GameObject _lowUnselected;
	private GameObject _midUnselected;
	private KNGUILabel _midTitle;
	private GameObject _midSelected;
	private GameObject _highUnselected;
	private KNGUILabel _highTitle;
	private GameObject _highSelected;
	private UILabel _stateLabel;
	private UILabel _stateLabel1;
	private UILabel _stateLabel2;
	private GameObject _loginButton;
	private GameObject _kefuButton;
	private UILabel _loginLabel;
	private UILabel _versonLabel;
	private KBottomWidget _bw;
	private int unselectedLS = 27;
	private int selectedLS = 9;

	public override void Open()
	{
		// The bottom bar is set up with only its about and feedback controls turned on; if
		// creation gives null, the rest of Open still runs.
		_bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;
		if (_bw != null)
		{
			_bw.startButton.SetActive(false);
			_bw.aboutButton.SetActive(true);
			_bw.aboutTitle.SetActive(true);
			_bw.feedbackButton.SetActive(true);
			_bw.feedbackTitle.SetActive(true);
		}
		if (_soundToggle != null)
		{
			// The value is set before the onChange callback is added, so loading the stored
			// setting doesn't run SoundChange.
			_soundToggle.value = KSoundManager.AudioEnable;
			EventDelegate.Add(_soundToggle.onChange, new EventDelegate.Callback(this.SoundChange));
		}
		if (_musicToggle != null)
		{
			_musicToggle.value = KSoundManager.MusicEnable;
			EventDelegate.Add(_musicToggle.onChange, new EventDelegate.Callback(this.MusicChange));
		}
		base.Open();
		_versonLabel.text = "版本号：V" + KConfig.Instance.versionName;
		// The quality buttons are matched to the stored deviceLevel by calling a select handler
		// directly with a null button, which also saves once; a level other than 0, 1 or 2 leaves
		// all three buttons as they were.
		switch (KQuality.Instance.deviceLevel)
		{
			case 0: SelectLow(null); break;
			case 1: SelectMid(null); break;
			case 2: SelectHigh(null); break;
		}
		// Handlers go only on the unselected objects; the chosen level's unselected object is
		// hidden, so just the other two levels can be clicked.
		UIEventListener.Get(_lowUnselected).onClick += new UIEventListener.VoidDelegate(SelectLow);
		UIEventListener.Get(_midUnselected).onClick += new UIEventListener.VoidDelegate(SelectMid);
		UIEventListener.Get(_highUnselected).onClick += new UIEventListener.VoidDelegate(SelectHigh);
		// In the online setup the row shows the login state, and the login button either changes
		// account or registers; otherwise it becomes a support-phone row with the login controls
		// hidden and the phone button wired.
		if (KConfig.Instance.solution == KConfig.Solution.Online)
		{
			if (KUser.accountBind)			       
			{
				_stateLabel.text = "已登录";
				_loginLabel.text = "更换账号";
			}
			else
			{
				_stateLabel.text = "注册永久保留存档";
				_loginLabel.text = "立即注册";
			}
		}
		else
		{
			_stateLabel.text = "客服电话 000-55501234";
			_stateLabel2.text = "__________________";
			_stateLabel1.text = "( 工作时间:工作日10:00-17:00 )";
			UIEventListener.Get(_kefuButton).onClick += new UIEventListener.VoidDelegate(this.ClickPhone);
			_loginLabel.gameObject.SetActive(false);
			_loginButton.SetActive(false);
		}
		UIEventListener.Get(_loginButton).onClick += new UIEventListener.VoidDelegate(ClickLogin);
	}

	private void ClickPhone(GameObject button)
	{
		KPlatform.Instance.CallPhone("00055501234");
	}

	/// <summary>
	/// The return and about handlers are detached under the same bottom-bar check that
	/// OpenCompleted used to attach them.
	/// </summary>
	public override void Close()
	{
		if (_bw != null)
		{
			_bw.Close();
			UIEventListener.Get(_kefuButton).onClick -= new UIEventListener.VoidDelegate(this.ClickPhone);
			UIEventListener.Get(_bw.returnButton).onClick -= new UIEventListener.VoidDelegate(ClickReturn);
			UIEventListener.Get(_bw.aboutButton).onClick -= new UIEventListener.VoidDelegate(ClickAbout);
		}
		base.Close();
	}

	public override void OpenCompleted()
	{
		base.OpenCompleted();
		if (_bw != null)
		{
			UIEventListener.Get(_bw.returnButton).onClick += new UIEventListener.VoidDelegate(ClickReturn);
			UIEventListener.Get(_bw.aboutButton).onClick += new UIEventListener.VoidDelegate(ClickAbout);
		}
	}

	private void SoundChange()
	{
		KSoundManager.AudioEnable = _soundToggle.value;
		KGameState.Save();
	}

	private void MusicChange()
	{
		KSoundManager.MusicEnable = _musicToggle.value;
		KGameState.Save();
	}

	/// <summary>
	/// Each Select method gives its own level the selected object and the selectedLS label style,
	/// and gives the other two the unselected object and unselectedLS, then stores the level (0
	/// low, 1 mid, 2 high) and saves.
	/// </summary>
	private void SelectLow(GameObject button)
	{
		_lowSelected.SetActive(true);
		_lowUnselected.SetActive(false);
		_lowTitle.styleIndex = this.selectedLS;
		_lowTitle.Refresh();
		_midSelected.SetActive(false);
		_midUnselected.SetActive(true);
		_midTitle.styleIndex = this.unselectedLS;
		_midTitle.Refresh();
		_highSelected.SetActive(false);
		_highUnselected.SetActive(true);
		_highTitle.styleIndex = this.unselectedLS;
		_highTitle.Refresh();
		KQuality.Instance.deviceLevel = 0;
		KGameState.Save();
	}

	private void SelectMid(GameObject button)
	{
		_lowSelected.SetActive(false);
		_lowUnselected.SetActive(true);
		_lowTitle.styleIndex = this.unselectedLS;
		_lowTitle.Refresh();
		_midSelected.SetActive(true);
		_midUnselected.SetActive(false);
		_midTitle.styleIndex = this.selectedLS;
		_midTitle.Refresh();
		_highSelected.SetActive(false);
		_highUnselected.SetActive(true);
		_highTitle.styleIndex = this.unselectedLS;
		_highTitle.Refresh();
		KQuality.Instance.deviceLevel = 1;
		KGameState.Save();
	}

	private void SelectHigh(GameObject button)
	{
		_lowSelected.SetActive(false);
		_lowUnselected.SetActive(true);
		_lowTitle.styleIndex = this.unselectedLS;
		_lowTitle.Refresh();
		_midSelected.SetActive(false);
		_midUnselected.SetActive(true);
		_midTitle.styleIndex = this.unselectedLS;
		_midTitle.Refresh();
		_highSelected.SetActive(true);
		_highUnselected.SetActive(false);
		_highTitle.styleIndex = this.selectedLS;
		_highTitle.Refresh();
		KQuality.Instance.deviceLevel = 2;
		KGameState.Save();
	}

	/// <summary>
	/// Closes the panel first, then either logs out a bound account or opens the registration
	/// widget.
	/// </summary>
	private void ClickLogin(GameObject button)
	{
		if (KUser.accountBind)
		{
			Close();
			KUINetwork.Logout();
		}
		else
		{
			Close();
			KNGUIController.Instance.CreateWidget("KRegisterWidget", false, true);
		}
	}

	/// <summary>
	/// Closes this panel before opening the about widget in its place.
	/// </summary>
	private void ClickAbout(GameObject button)
	{
		Close();
		KNGUIController.Instance.CreateWidget("KAboutWidget", false, true);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		this._soundToggle = base.GetGOById("soundToggle").GetComponent<UIToggle>();
		this._musicToggle = base.GetGOById("musicToggle").GetComponent<UIToggle>();
		this._lowUnselected = base.GetGOById("lowUnselected");
		this._lowTitle = base.GetGOById("lowTitle").GetComponent<KNGUILabel>();
		this._lowSelected = base.GetGOById("lowSelected");
		this._midUnselected = base.GetGOById("midUnselected");
		this._midSelected = base.GetGOById("midSelected");
		this._midTitle = base.GetGOById("midTitle").GetComponent<KNGUILabel>();
		this._highUnselected = base.GetGOById("highUnselected");
		this._highTitle = base.GetGOById("highTitle").GetComponent<KNGUILabel>();
		this._highSelected = base.GetGOById("highSelected");
		this._stateLabel = base.GetGOById("stateLabel").GetComponent<UILabel>();
		this._loginButton = base.GetGOById("loginButton");
		this._loginLabel = base.GetGOById("loginLabel").GetComponent<UILabel>();
		this._stateLabel1 = base.GetGOById("stateLabel1").GetComponent<UILabel>();
		_versonLabel = base.GetGOById("versonLabel").GetComponent<UILabel>();
		_stateLabel2 = base.GetGOById("stateLabel2").GetComponent<UILabel>();
		this._kefuButton = base.transform.Find("bg/phoneButton").gameObject;
	}

	private void Awake()
	{
		// The static field points at the last instance whose Awake ran.
		KSettingsWidget.instance = this;
	}

	/// <summary>
	/// Removes the toggle callbacks that Open added, under the same null checks.
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();
		if (this._soundToggle != null)
		{
			EventDelegate.Remove(this._soundToggle.onChange, new EventDelegate.Callback(this.SoundChange));
		}
		if (this._musicToggle != null)
		{
			EventDelegate.Remove(this._musicToggle.onChange, new EventDelegate.Callback(this.MusicChange));
		}
	}
}
