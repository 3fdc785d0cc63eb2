using System;
using System.IO;
using System.Net.Http;

/// <summary>
/// The community server replacement on loopback, in a fresh data folder, for one test: Proxy is
/// what the program's requests go through; Ask sends a request of its own (to set up accounts and
/// uploads) and returns the reply.
/// </summary>
public class ServerFixture : IDisposable
{
	public readonly CommunityServer Server;
	public readonly string Proxy;

	public ServerFixture()
	{
		Server = new CommunityServer(Directory.CreateTempSubdirectory("server-").FullName, 0);
		Server.Start();
		Proxy = "http://localhost:" + Server.Port;
	}

	/// <summary>GETs the request, or POSTs it with three bytes in the form field upload.</summary>
	public string Ask(string request, string upload = null)
	{
		using HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
		string url = Proxy + "/ws/doodle/" + request;
		if (null == upload)
		{
			return client.GetStringAsync(url).Result;
		}
		MultipartFormDataContent form = new MultipartFormDataContent();
		form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), upload, "upload.jpg");
		return client.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result;
	}

	public void Dispose()
	{
		Server.Stop();
	}
}
