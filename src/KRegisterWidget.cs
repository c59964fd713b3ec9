/*
 * Registers an account. Open creates a bottom bar for the return button and wires the register
 * button. ClickRegister validates the three inputs and sends the request, and RegisterCallback
 * shows a success dialog whose confirmation closes this screen and opens the main widget. The
 * inputs come from OnEnable and must be set before Open.
 */
using UnityEngine;

public class KRegisterWidget : KNGUIWidget {

    private UIInput _username;
    private UIInput _password;
    private UIInput _confirm;
    private GameObject _registerButton;
    private KBottomWidget _bw;

	// Use this for initialization
	public override void Open () {
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget") as KBottomWidget;
        if (_bw != null) {
            _bw.startButton.SetActive(false);
            UIEventListener.Get(_bw.returnButton).onClick += new UIEventListener.VoidDelegate(ClickReturn);
        }
        UIEventListener.Get(_registerButton).onClick += new UIEventListener.VoidDelegate(ClickRegister);
        base.Open();
	}

    public override void Close() {
        _bw.Close();
        base.Close();
    }

    void ClickRegister(GameObject button) {
        // Values are trimmed only for the emptiness check; the password match below compares
        // untrimmed text, so "abc " and "abc" differ.
        if (_username.value.Trim().Equals(string.Empty) || _password.value.Trim().Equals(string.Empty) || _confirm.value.Trim().Equals(string.Empty)) {
            KNGUIController.Instance.OpenDialog("输入内容不能为空", null, "知道了");
            return;
        }
        if (_password.value.Equals(_confirm.value)) {
            // Subscribing before Register keeps the reply from being missed; the handler removes
            // itself on the first reply, and a false result shows nothing here.
            KUINetwork.Callback += RegisterCallback;
            KUINetwork.Register(_username.value, _password.value);
        }else {
            KNGUIController.Instance.OpenDialog("两次输入的密码不相同，请检查后再试", null, "知道了");
        }
    }

    void RegisterCallback(bool result) {
        KUINetwork.Callback -= RegisterCallback;
        if (result) {
            KNGUIController.Instance.OpenDialog("恭喜您，注册成功", CloseDialog, "知道了");
        }
    }

    void CloseDialog() {
        Close();
        KNGUIController.Instance.CreateWidget("KMainWidget", true);
    }

    public override void OnEnable() {
        base.OnEnable();
        _username = GetGOById("usernameInput").GetComponent<UIInput>();
        _password = GetGOById("passwordInput").GetComponent<UIInput>();
        _confirm = GetGOById("confirmInput").GetComponent<UIInput>();
        _registerButton = GetGOById("registerButton");
    }
}
