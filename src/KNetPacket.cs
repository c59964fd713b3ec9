/*
 * Base of the game-server requests (KPacket*). KNetProcessor calls GenerateData to fill
 * _dataTable, posts it form-encoded to GetConnectURL (KConfig.connectUrl unless a packet names its
 * own server) and hands the reply, read with KJson, to HandlingData. The base GenerateData writes
 * the request code and the account; the base HandlingData accepts a reply whose code is 0 and
 * otherwise calls back with the reply's code and message. A subclass reports success itself, with
 * SuccessCallBack or Callback(0, ...). A request that gets no reply calls back -1 and is kept, so
 * that ResendPacket (the retry button of the dialog) can send it again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;

public class KNetPacket
{
	// packet keys
	public const string codeKey = "code";
	public const string accIDKey = "acc_id";
	public const string accNameKey = "acc_name";
	public const string accPswdKey = "acc_pswd";
	public const string accTokenKey = "acc_token";
	public const string gameIDKey = "game_id";
	public const string distKey = "dist";
	public const string scoreKey = "score";
	public const string hiScoreKey = "hi_score";
	public const string levelKey = "level";
	public const string expKey = "exp";
	public const string lifeKey = "life";
	public const string numberKey = "number";
	public const string effectKey = "effect";
	public const string dayKey = "day";
	public const string statusKey = "status";
	public const string awardsKey = "awards";
	public const string coinKey = "coin";
	public const string gemKey = "gem";
	public const string propIDKey = "prop_id";
	public const string msgKey = "msg";

	// the last request that got no reply
	private static KNetPacket _failedPacket;

	protected Hashtable _dataTable = new Hashtable();

	private Action<int, string> _callback;

	public KNetPacket()
	{
	}

	public KNetPacket(Action<int, string> callback)
	{
		_callback = callback;
	}

	// request code
	public virtual int GetCode()
	{
		return 0;
	}

	// server
	public virtual string GetConnectURL()
	{
		if (KConfig.Instance)
		{
			return KConfig.Instance.connectUrl;
		}
		return string.Empty;
	}

	// set packet data
	public virtual void GenerateData()
	{
		_dataTable[codeKey] = GetCode();
		_dataTable[accIDKey] = KUser.accountID;
		_dataTable[accTokenKey] = KUser.accountToken;
	}

	// handing data
	public virtual bool HandlingData(Hashtable data)
	{
		if (data[codeKey] is int && (int)data[codeKey] == 0)
		{
			return true;
		}
		int code = data[codeKey] is int ? (int)data[codeKey] : 1;
		string msg = data[msgKey] as string;
		Callback(code, string.IsNullOrEmpty(msg) ? "未知错误" : msg);
		return false;
	}

	// the packet data as a form post: key=value&key=value
	public byte[] GetPostData()
	{
		StringBuilder builder = new StringBuilder();
		foreach (DictionaryEntry kv in _dataTable)
		{
			if (builder.Length > 0)
			{
				builder.Append('&');
			}
			builder.Append(Uri.EscapeDataString(kv.Key.ToString()));
			builder.Append('=');
			builder.Append(Uri.EscapeDataString(kv.Value == null ? string.Empty : kv.Value.ToString()));
		}
		return Encoding.UTF8.GetBytes(builder.ToString());
	}

	// no reply: call back -1 and keep the packet for ResendPacket
	public void SendFailed(string error)
	{
		_failedPacket = this;
		KLog.Log("Packet " + GetCode() + " failed: " + error);
		Callback(-1, "网络连接失败,请检查网络设置");
	}

	protected void Callback(int code, string msg)
	{
		if (_callback != null)
		{
			_callback(code, msg);
		}
	}

	protected void SuccessCallBack()
	{
		Callback(0, string.Empty);
	}

	public static void ResendPacket()
	{
		KNetPacket packet = _failedPacket;
		_failedPacket = null;
		if (packet != null && KNetProcessor.Instance)
		{
			KNetProcessor.Instance.AddCommand(packet);
		}
	}
}
