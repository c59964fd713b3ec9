/*
 * Checks the stored account against a separate server endpoint and replaces the local account name
 * and UID with the values in the reply. GenerateData skips base.GenerateData and sends only the
 * code, the name, and the UID under the token key.
 */
using UnityEngine;
using System.Collections;

public class KPacketVerification : KNetPacket
{
	public KPacketVerification (System.Action<int, string> callback)
		: base(callback)
	{
	}
	
	// FIN
	public override int GetCode ()
	{
		return 11001;
	}
	
	// override server
	public override string GetConnectURL ()
	{
		return "http://api.gameserver.example/planb.php";
	}
	
	// set packet data
	public override void GenerateData ()
	{
		_dataTable[codeKey] = GetCode();
		_dataTable[accNameKey] = KUser.accountName;
		_dataTable[accTokenKey] = KGameState.UID;
	}
	
	// get handing call back data
	public override bool HandlingData (Hashtable data)
	{
		if (base.HandlingData(data)) {
			
			KUser.accountName = (string)data[accNameKey];
			KGameState.UID = (string)data[accTokenKey];
			
			SuccessCallBack();
			return true;
		}
		return false;
	}
}
