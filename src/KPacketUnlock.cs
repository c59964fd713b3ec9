using UnityEngine;
using System.Collections;

public class KPacketUnlock : KNetPacket
{
	// unlock type
	public enum UnlockType: int {
		Player				= 30006
	}

	private UnlockType _unlockType;

	// Gogo and call back
	public KPacketUnlock (UnlockType unlockType, System.Action<int, string> callback) 
		: base(callback)
	{
		_unlockType = unlockType;
	}

	// Packet Pack
	public void Init (int id) {
	}
	
	// set packet data
	public override void GenerateData ()
	{
		base.GenerateData ();
		_dataTable[codeKey] = (int)_unlockType;
	}
	
	// handing data
	public override bool HandlingData (Hashtable data)
	{
		if (base.HandlingData(data)) {
			SuccessCallBack();
			return true;
		}
		return false;
	}
}
