// Stand-in for UnityEngine.WWW: a real HTTP GET (or POST of form data) made in the background. A host
// named in GAME_HOSTS ("name=host:port,...") is sent to that host:port instead; only those and the
// loopback are reached, any other host answers an error. Reading isDone (or the result) waits for the
// answer, so a coroutine that yields a WWW resumes with it on the next frame whatever the network does.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string requestUrl;
		readonly Task request;
		byte[] result = new byte[0];
		string failure;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, byte[] postData)
		{
			requestUrl = url;
			request = Task.Run(() => Send(url, postData));
		}

		public string url { get { return requestUrl; } }
		public bool isDone { get { request.Wait(); return true; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { request.Wait(); return failure; } }
		public byte[] bytes { get { request.Wait(); return result; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public void Dispose() { }

		async Task Send(string url, byte[] postData)
		{
			try
			{
				Uri uri = Route(new Uri(url));
				if (uri == null)
				{
					failure = "Couldn't resolve host name";
					return;
				}
				HttpResponseMessage response;
				if (postData != null)
				{
					var content = new ByteArrayContent(postData);
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					response = await client.PostAsync(uri, content);
				}
				else
					response = await client.GetAsync(uri);
				result = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode)
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				failure = e.InnerException?.Message ?? e.Message;
			}
		}

		// The address the request goes to: a GAME_HOSTS entry for the host, the loopback as is, else none.
		static Uri Route(Uri uri)
		{
			string hosts = Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "";
			foreach (string entry in hosts.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = entry.Split('=', 2);
				if (pair.Length == 2 && string.Equals(pair[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
					return new UriBuilder(uri) { Scheme = "http", Host = pair[1].Trim().Split(':')[0], Port = pair[1].Contains(':') ? int.Parse(pair[1].Split(':')[1]) : 80 }.Uri;
			}
			return uri.IsLoopback ? uri : null;
		}
	}
}
