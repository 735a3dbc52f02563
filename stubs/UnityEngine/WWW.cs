// Stand-in of UnityEngine.WWW and WWWForm (Unity engine): real HTTP through HttpClient (so http_proxy applies), file:// reads the file; see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly MultipartFormDataContent m_Content = new MultipartFormDataContent();
		public void AddField(string fieldName, string value) { m_Content.Add(new StringContent(value ?? ""), fieldName); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, fieldName, "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			var part = new ByteArrayContent(contents ?? new byte[0]);
			part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
			m_Content.Add(part, fieldName, fileName);
		}
	}

	public class WWW : IDisposable
	{
		static HttpClient s_Client;
		static string s_Proxy;

		// HttpClient reads http_proxy once a process: a changed setting gets a new client.
		static HttpClient Client()
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			if (s_Client == null || proxy != s_Proxy)
			{
				var handler = new HttpClientHandler();
				if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new System.Net.WebProxy(proxy);
				s_Client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
				s_Proxy = proxy;
			}
			return s_Client;
		}

		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			var client = Client();
			m_Task = Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("file://"))
					{
						m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
						return;
					}
					var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.m_Content);
					m_Bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e) { m_Error = e.GetBaseException().Message; }
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		/// <summary>
		/// Progress is only 0 or 1 in this stub, unlike Unity, which reports fractions while a
		/// download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public Texture2D texture { get { return new Texture2D(100, 100) { name = Path.GetFileNameWithoutExtension(url) }; } }
		/// <summary>
		/// Does nothing here, whereas Unity's Dispose aborts a download still running.
		/// </summary>
		public void Dispose() { }
	}
}
