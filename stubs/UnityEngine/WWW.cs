// Stand-in of the Unity engine (4.x API): WWW posts a WWWForm over real HTTP (urlencoded) through a shared
// HttpClient that follows the machine's proxy setting. Not the engine itself.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public sealed class WWW
	{
		// Made again whenever HttpClient.DefaultProxy (http_proxy, or one a test sets) has changed since.
		static HttpClient client;
		static IWebProxy clientProxy;
		static readonly object clientLock = new object();
		volatile bool done;
		string body = "", failure;

		public WWW(string url, WWWForm form)
		{
			lock (clientLock)
				if (client == null || clientProxy != HttpClient.DefaultProxy)
				{
					clientProxy = HttpClient.DefaultProxy;
					client = new HttpClient(new HttpClientHandler { Proxy = clientProxy, UseProxy = true });
				}
			FormUrlEncodedContent content = new FormUrlEncodedContent(form.fields.ToArray());
			HttpClient c = client;
			Task.Run(() => Send(c, url, content));
		}

		async Task Send(HttpClient client, string url, HttpContent content)
		{
			try
			{
				using (HttpResponseMessage response = await client.PostAsync(url, content))
				{
					if (response.IsSuccessStatusCode) body = await response.Content.ReadAsStringAsync();
					else failure = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public string text { get { return done && failure == null ? body : ""; } }
	}
}
