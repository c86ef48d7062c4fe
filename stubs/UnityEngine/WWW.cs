// Stand-in for UnityEngine.WWW (Unity 3): a real HTTP GET, made when the object is created. Every request goes to
// EngineHost.WWWHost ("host:port", env MONSTERBALL_WWW_HOST) instead of the URL's own host; unset, to 127.0.0.1
// with the URL's port, so nothing leaves this machine.
using System;
using System.Net.Http;

namespace UnityEngine
{
	public sealed class WWW
	{
		private static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

		private string body;
		private string failure;

		public WWW(string url)
		{
			try
			{
				UriBuilder target = new UriBuilder(url);
				string host = EngineHost.WWWHost;
				if (string.IsNullOrEmpty(host))
				{
					target.Host = "127.0.0.1";
				}
				else
				{
					string[] hp = host.Split(':');
					target.Host = hp[0];
					if (hp.Length > 1)
					{
						target.Port = int.Parse(hp[1]);
					}
				}
				HttpResponseMessage response = client.GetAsync(target.Uri).GetAwaiter().GetResult();
				body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode)
				{
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				body = "";
				failure = e.GetBaseException().Message;
			}
		}

		public bool isDone { get { return true; } }
		public string data { get { return body; } }
		public string text { get { return body; } }
		public string error { get { return failure; } }
	}
}
