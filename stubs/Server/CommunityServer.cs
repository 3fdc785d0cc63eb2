// Stand-in replacement of the app's community server: .NET's own HTTP server (Kestrel) on loopback, reached as the app's proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

/// <summary>
/// Serves the community requests on 127.0.0.1. Requests come as from a client of a proxy (absolute
/// targets such as "GET http://doodle.example/ws/doodle/ig_login.php?... HTTP/1.1") or plain paths;
/// the host is ignored and the last path part names the request (userfiles/... are the stored files).
/// Port 0 picks a free port; Port tells which after Start. A restart (Stop, then Start) keeps the
/// port and reads the data folder again.
/// </summary>
public class CommunityServer
{
	#region member data
	private readonly string m_DataDir;
	private readonly int m_RequestedPort;
	private WebApplication m_App;
	private CommunityStore m_Store;
	#endregion

	#region construction and properties
	public CommunityServer(string dataDir, int port)
	{
		m_DataDir = Path.GetFullPath(string.IsNullOrEmpty(dataDir) ? "server-data" : dataDir);
		m_RequestedPort = port;
	}

	/// <summary>The port listened on (the requested one, or the picked one for port 0) once started.</summary>
	public int Port { get; private set; }

	/// <summary>The data folder (absolute): data.json and userfiles/.</summary>
	public string DataDir { get { return m_DataDir; } }
	#endregion

	#region start and stop
	public void Start()
	{
		if (m_App != null)
		{
			return;
		}
		m_Store = new CommunityStore(m_DataDir);
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, Port > 0 ? Port : m_RequestedPort));
		m_App = builder.Build();
		m_App.Run(Handle);
		m_App.StartAsync().Wait();
		Port = new Uri(m_App.Urls.First()).Port;
	}

	public void Stop()
	{
		if (m_App == null)
		{
			return;
		}
		m_App.StopAsync().Wait();
		m_App.DisposeAsync().AsTask().Wait();
		m_App = null;
	}
	#endregion

	#region routing
	private async Task Handle(HttpContext context)
	{
		HttpRequest request = context.Request;
		try
		{
			string path = request.Path.Value;
			int files = path.IndexOf("/userfiles/", StringComparison.Ordinal);
			if (files >= 0)
			{
				string contentType;
				byte[] bytes = m_Store.GetUserFile(path.Substring(files + "/userfiles/".Length), out contentType);
				await (bytes == null ? Text(context, 404, "Not Found") : Reply(context, 200, contentType, bytes));
				return;
			}

			// The multipart fields by name (first one wins): the uploads' file data.
			Dictionary<string, byte[]> fields = new Dictionary<string, byte[]>(StringComparer.Ordinal);
			if (request.HasFormContentType)
			{
				foreach (IFormFile file in (await request.ReadFormAsync()).Files)
				{
					if (!fields.ContainsKey(file.Name))
					{
						MemoryStream data = new MemoryStream();
						await file.CopyToAsync(data);
						fields[file.Name] = data.ToArray();
					}
				}
			}
			string script = path.Substring(path.LastIndexOf('/') + 1);
			string answer = m_Store.Answer(script, new RequestArgs(request.QueryString.Value.TrimStart('?'), fields));
			await (answer == null ? Text(context, 404, "Not Found") : Text(context, 200, answer));
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("community server: " + request.Method + " " + request.Path + ": " + e);
			await Text(context, 500, "Internal Server Error");
		}
	}
	#endregion

	#region writing replies
	private static Task Reply(HttpContext context, int status, string contentType, byte[] body)
	{
		context.Response.StatusCode = status;
		context.Response.ContentType = contentType;
		context.Response.ContentLength = body.Length;
		return context.Response.Body.WriteAsync(body, 0, body.Length);
	}

	/// <summary>Plain UTF-8 text, no byte order mark, exactly the given characters.</summary>
	private static Task Text(HttpContext context, int status, string text)
	{
		return Reply(context, status, "text/plain; charset=utf-8", new UTF8Encoding(false).GetBytes(text));
	}
	#endregion
}

/// <summary>
/// The query of a request (raw values, first of each name) and the fields of its multipart body.
/// Values are read raw, form-decoded ('+' is a space, %XX as UTF-8) or only %XX-decoded.
/// </summary>
internal class RequestArgs
{
	#region member data
	private readonly Dictionary<string, string> m_Raw = new Dictionary<string, string>(StringComparer.Ordinal);
	private readonly Dictionary<string, byte[]> m_Fields;
	#endregion

	#region construction
	public RequestArgs(string query, Dictionary<string, byte[]> fields)
	{
		foreach (string pair in query.Split('&'))
		{
			if (pair.Length == 0)
			{
				continue;
			}
			int equals = pair.IndexOf('=');
			string name = equals < 0 ? pair : pair.Substring(0, equals);
			string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
			name = WebUtility.UrlDecode(name);
			if (!m_Raw.ContainsKey(name))
			{
				m_Raw[name] = value;
			}
		}
		m_Fields = fields;
	}
	#endregion

	#region access
	public bool Has(string name)
	{
		return m_Raw.ContainsKey(name);
	}

	/// <summary>The value as sent (still escaped), "" when missing.</summary>
	public string Raw(string name)
	{
		string value;
		return m_Raw.TryGetValue(name, out value) ? value : string.Empty;
	}

	/// <summary>Form-decoded: what WWW.EscapeURL escaped.</summary>
	public string Form(string name)
	{
		return WebUtility.UrlDecode(Raw(name));
	}

	/// <summary>Only %XX decoded ('+' stays): for values the app sends unescaped.</summary>
	public string Percent(string name)
	{
		return PercentDecode(Raw(name));
	}

	public int Int(string name, int fallback)
	{
		int value;
		return int.TryParse(Raw(name), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : fallback;
	}

	/// <summary>A multipart field's bytes, or null.</summary>
	public byte[] Field(string name)
	{
		byte[] data;
		return m_Fields.TryGetValue(name, out data) ? data : null;
	}

	public static string PercentDecode(string text)
	{
		try
		{
			return Uri.UnescapeDataString(text);
		}
		catch (UriFormatException)
		{
			return text;
		}
	}
	#endregion
}
