// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through one HttpClient (through Host.Proxy when set), polled each frame (members src calls only).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	#region WWW
	public class WWW : IDisposable
	{
		#region Client
		private static HttpClient s_Client;
		private static readonly object s_Lock = new object();
		private static int s_Pending;

		internal static int PendingCount { get { return Volatile.Read(ref s_Pending); } }

		// One client; every request goes through Host.Proxy when it is set, never the machine-wide proxy.
		private static HttpClient Client
		{
			get
			{
				lock (s_Lock)
				{
					if (s_Client == null)
					{
						HttpClientHandler handler = new HttpClientHandler();
						string proxy = Host.Proxy;
						if (proxy != null)
						{
							handler.Proxy = new WebProxy(proxy);
							handler.UseProxy = true;
						}
						else
						{
							handler.UseProxy = false;
						}
						s_Client = new HttpClient(handler);
						s_Client.Timeout = TimeSpan.FromSeconds(30);
					}
					return s_Client;
				}
			}
		}

		internal static void ResetClient()
		{
			lock (s_Lock) { s_Client = null; }
		}
		#endregion

		#region Request
		private readonly string m_Url;
		private volatile bool m_Done;
		private string m_Error;
		private byte[] m_Bytes = new byte[0];
		private CancellationTokenSource m_Cancel = new CancellationTokenSource();

		public WWW(string url) : this(url, null) { }

		// A GET, or a POST of the form; the request starts now and isDone turns true when it ends.
		public WWW(string url, WWWForm form)
		{
			m_Url = url;
			Interlocked.Increment(ref s_Pending);
			Task.Run(() => Fetch(form));
		}

		private async Task Fetch(WWWForm form)
		{
			try
			{
				Uri uri = new Uri(m_Url);
				if (uri.IsFile)
				{
					m_Bytes = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(form != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (form != null) req.Content = form.Content();
				using (HttpResponseMessage resp = await Client.SendAsync(req, m_Cancel.Token))
				{
					m_Bytes = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode)
						m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null) inner = inner.InnerException;
				m_Error = inner.Message;
			}
			finally
			{
				m_Done = true;
				Interlocked.Decrement(ref s_Pending);
			}
		}
		#endregion

		#region Results
		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_Done && m_Error == null) tex.LoadImage(m_Bytes);
		}

		public void Dispose()
		{
			if (!m_Done) m_Cancel.Cancel();
		}
		#endregion

		#region Escaping
		// As form encoding: spaces become '+', other reserved characters %XX (UTF-8).
		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : WebUtility.UrlDecode(s); }
		#endregion
	}
	#endregion

	#region WWWForm
	public class WWWForm
	{
		// The file data src adds, sent as multipart/form-data (each part a file named fieldName.dat).
		private MultipartFormDataContent m_Content = new MultipartFormDataContent();

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			ByteArrayContent part = new ByteArrayContent(contents ?? new byte[0]);
			part.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
			m_Content.Add(part, "\"" + fieldName + "\"", "\"" + fieldName + ".dat\"");
		}

		internal HttpContent Content() { return m_Content; }
	}
	#endregion
}
