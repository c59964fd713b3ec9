/*
 * Sends an account name and password for login, registration or binding, and copies the returned
 * account identity into KUser. Init must run before sending, because GenerateData reads the name
 * and password it stores.
 */
using UnityEngine;
using System.Collections;

public class KPacketLogin : KNetPacket
{
	// login type, 10000 - 19999
	public enum LoginType: int {
		Login 		= 10000,		// login
		Register 	= 10001,		// register
		SinaBind 	= 10002			// bind with sina weibo
	}
	
	public const string accIsBindKey = "is_bind";
	private string _accName;
	private string _accPswd;
	
	// login type
	private LoginType _loginType;
	
	// login and call back
	public KPacketLogin (LoginType loginType, System.Action<int, string> callback) 
		: base(callback)
	{
		_loginType = loginType;
	}
	
	// pack login
	public void Init (string accName, string accPswd) {
		_accName = accName;
		_accPswd = accPswd;
	}
	
	// FIN
	public override int GetCode ()
	{
		return (int)_loginType;
	}
	
	// set packet data
	public override void GenerateData ()
	{
		// Builds the table without calling base.GenerateData, so only the code, name and password
		// are sent.
		_dataTable[codeKey] = GetCode();
		_dataTable[accNameKey] = _accName;
		_dataTable[accPswdKey] = _accPswd;
	}
	
	// handing data
	public override bool HandlingData (Hashtable data)
	{
		if (base.HandlingData(data)) {
			// The id cast throws if the reply lacks an int id; the string fields simply become
			// null when absent.
			KUser.accountID = (int)data[accIDKey];
			KUser.accountToken = (string)data[accTokenKey];
			KUser.accountName = (string)data[accNameKey];
			KUser.accountPswd = (string)data[accPswdKey];
			if(_loginType == LoginType.Login) {
				if(data.ContainsKey(accIsBindKey)) {
					// The account counts as bound only when the flag equals 1; without the key,
					// the previous binding state is kept.
					KUser.accountBind = (int)data[accIsBindKey] == 1;
				}
				KUser.accountLogin = true;
			}else if(_loginType == LoginType.Register) {
				// directly to bind
				KUser.accountBind = true;
			}else if(_loginType == LoginType.SinaBind) {
				// Registration and binding both mark the account as bound; only Login marks it as
				// logged in.
				KUser.accountBind = true;
			}
			// call back
			SuccessCallBack();
			return true;
		}
		return false;
	}
}
