/*
 * Sends the game-server requests one at a time, in the order they were added. Each packet fills
 * its data, which is posted through WWW to the packet's server; the reply is read with KJson and
 * handed to the packet's HandlingData. A request with no server, a network error or a reply that
 * is not a JSON object fails with code -1 (see KNetPacket.SendFailed).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KNetProcessor : MonoBehaviour
{
	public static KNetProcessor Instance;

	private Queue<KNetPacket> _commands = new Queue<KNetPacket>();
	private bool _sending = false;

	public void AddCommand(KNetPacket packet)
	{
		_commands.Enqueue(packet);
		if (!_sending)
		{
			_sending = true;
			StartCoroutine(SendCommands());
		}
	}

	private IEnumerator SendCommands()
	{
		while (_commands.Count > 0)
		{
			KNetPacket packet = _commands.Dequeue();
			packet.GenerateData();

			string url = packet.GetConnectURL();
			if (string.IsNullOrEmpty(url))
			{
				packet.SendFailed("no server");
				continue;
			}

			WWW www = new WWW(url, packet.GetPostData());
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				packet.SendFailed(www.error);
				continue;
			}
			Hashtable data = KJson.Deserialize(www.text) as Hashtable;
			if (data == null)
			{
				packet.SendFailed("bad reply: " + www.text);
				continue;
			}
			packet.HandlingData(data);
		}
		_sending = false;
	}

	void Awake()
	{
		Instance = this;
	}
}
