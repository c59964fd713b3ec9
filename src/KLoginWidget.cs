/*
 * Login form. ClickLogin first requires both fields to be non-empty after trimming. It logs in
 * directly if KUser.accountFirst is set; otherwise it asks for confirmation, and ClickOverride
 * performs the same login. LoginCallback removes itself, so each subscription handles one result;
 * on success it closes this widget and opens the main widget.
 */
using UnityEngine;
using System;
public class KLoginWidget : KNGUIWidget 
{
	private UIInput _username;
	private UIInput _password;
	private GameObject _loginButton;
	private GameObject _registerButton;
	private GameObject _sinaButton;
	private KBottomWidget _bw;
	
	public override void Open()
	{

		// The bottom bar is null-checked before its start button is hidden and its return button
		// is wired.
		_bw = KNGUIController.Instance.CreateWidget("KBottomWidget",false,true) as KBottomWidget;
		if(_bw != null)
		{
			_bw.startButton.SetActive(false);
			UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
		}
		
		// The register button is hidden once the account is bound.
		_registerButton.SetActive(!KUser.accountBind);
		
		UIEventListener.Get(_loginButton).onClick += ClickLogin;
		UIEventListener.Get(_registerButton).onClick += ClickRegister;
		UIEventListener.Get(_sinaButton).onClick += ClickSina;
		// base.Open runs after all handlers are attached.
		base.Open();
	}
	
	public override void Close()
	{
		_bw.Close();
		base.Close();
	}
	
	private void ClickLogin(GameObject button)
	{
		if(_username.value.Trim().Equals(string.Empty) || _password.value.Trim().Equals(string.Empty))
		{
			KNGUIController.Instance.OpenDialog("输入内容不能为空",null,"知道了",false,0);
		}
		else if(KUser.accountFirst)
		{
			// The callback is attached before Login, so it is in place whenever the result
			// arrives.
			KUINetwork.Callback += LoginCallback;
			KUINetwork.Login(_username.value,_password.value);
		}
		else
		{
			KNGUIController.Instance.OpenSelectDialog("登录账号会使当前游客账号数据丢失，是否继续登录？",ClickOverride);
		}
	}
	
	private void ClickRegister(GameObject button)
	{
		Close();
		KNGUIController.Instance.CreateWidget("KRegisterWidget",false,true);
	}
	
	private void ClickSina(GameObject button)
	{
		
	}
	
	/// <summary>
	/// Runs when the player confirms the warning in the select dialog.
	/// </summary>
	private void ClickOverride()
	{
		KUINetwork.Callback += LoginCallback;
		KUINetwork.Login(_username.value,_password.value);
	}
	
	private void LoginCallback(bool result)
	{
		
		KUINetwork.Callback -= LoginCallback;
		if(result)
		{
			Close();
			KNGUIController.Instance.CreateWidget("KMainWidget",true,true);
		}
	}
	
	public override void OnEnable(){
		base.OnEnable ();
		_username = GetGOById("usernameInput").GetComponent<UIInput>();
		_password = GetGOById("passwordInput").GetComponent<UIInput>();
		_loginButton = GetGOById("loginButton");
		_registerButton = GetGOById("registerButton");
		_sinaButton = GetGOById("sinaButton");
	}
}
