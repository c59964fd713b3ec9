using UnityEngine;

public class KPacketUrl : KNetPacket
{	
	// constructor
	public KPacketUrl ()
	{
	}
	
	// specific url
	public void SetUrl(string url) {
	}
}
