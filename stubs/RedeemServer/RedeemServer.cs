// Stand-in for the CD-key (redeem) server that KCDKey posts to: it answers "code=<key>" posts on
// the loopback from a small file of keys, one key a line ("KEY coin:N,gem:N,<productId>:N"), each
// used once (the used ones are written to <keys file>.used). The answer is the key's rewards, or
// an error number as KCDKey reads them: 1 empty key, 2 no such key, 3 key already used.
// Started by `dotnet run --project stubs -- <port> [keys file]`; GAME_HOSTS then sends the game's
// redeem host to it (GAME_HOSTS=redeem.example=127.0.0.1:<port>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

public static class RedeemServer
{
	public static int Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		string keys = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "RedeemServer", "keys.txt");
		Start(port, keys);
		Console.WriteLine("redeem server on 127.0.0.1:" + port + " with " + keys);
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		return 0;
	}

	// Listens on the loopback and answers in the background until the listener is stopped.
	public static HttpListener Start(int port, string keys)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new System.Threading.Thread(() =>
		{
			try
			{
				while (listener.IsListening)
				{
					Serve(listener.GetContext(), keys);
				}
			}
			catch (HttpListenerException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static void Serve(HttpListenerContext context, string keys)
	{
		string body;
		using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
		{
			body = reader.ReadToEnd();
		}
		string code = body.Split('&').Select(p => p.Split('=', 2)).Where(p => p[0] == "code")
			.Select(p => WebUtility.UrlDecode(p.Length > 1 ? p[1] : "")).FirstOrDefault() ?? "";
		byte[] answer = Encoding.UTF8.GetBytes(Redeem(code.Trim(), keys));
		context.Response.OutputStream.Write(answer, 0, answer.Length);
		context.Response.Close();
	}

	static readonly object fileLock = new object();

	static string Redeem(string code, string keys)
	{
		if (code.Length == 0)
			return "1";
		lock (fileLock)
		{
			string reward = File.ReadAllLines(keys).Select(l => l.Trim().Split(' ', 2))
				.Where(p => p.Length == 2 && p[0] == code).Select(p => p[1].Trim()).FirstOrDefault();
			if (reward == null)
				return "2";
			string used = keys + ".used";
			if (File.Exists(used) && File.ReadAllLines(used).Contains(code))
				return "3";
			File.AppendAllText(used, code + "\n");
			return reward;
		}
	}
}
