// Stand-in replacement of the app's community server: a small HTTP/1.1 server on loopback, reached as the app's proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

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
	private const int MAX_LINE = 64 * 1024;
	private const int MAX_HEADERS = 200;
	private const int MAX_BODY = 64 * 1024 * 1024;
	private const int IDLE_TIMEOUT_MS = 120 * 1000;

	private readonly string m_DataDir;
	private readonly int m_RequestedPort;
	private readonly object m_ClientsLock = new object();
	private readonly HashSet<TcpClient> m_Clients = new HashSet<TcpClient>();
	private TcpListener m_Listener;
	private Thread m_AcceptThread;
	private CommunityStore m_Store;
	private volatile bool m_Running;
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

	/// <summary>The address listened on, once started.</summary>
	public IPEndPoint EndPoint { get; private set; }
	#endregion

	#region start and stop
	public void Start()
	{
		if (m_Running)
		{
			return;
		}
		m_Store = new CommunityStore(m_DataDir);
		m_Listener = new TcpListener(IPAddress.Loopback, Port > 0 ? Port : m_RequestedPort);
		m_Listener.Start();
		EndPoint = (IPEndPoint)m_Listener.LocalEndpoint;
		Port = EndPoint.Port;
		m_Running = true;
		m_AcceptThread = new Thread(AcceptLoop);
		m_AcceptThread.IsBackground = true;
		m_AcceptThread.Name = "CommunityServer accept";
		m_AcceptThread.Start();
	}

	public void Stop()
	{
		if (!m_Running)
		{
			return;
		}
		m_Running = false;
		m_Listener.Stop();
		lock (m_ClientsLock)
		{
			foreach (TcpClient client in m_Clients)
			{
				client.Close();
			}
			m_Clients.Clear();
		}
		m_AcceptThread.Join();
	}
	#endregion

	#region connections
	private void AcceptLoop()
	{
		while (m_Running)
		{
			TcpClient client;
			try
			{
				client = m_Listener.AcceptTcpClient();
			}
			catch (SocketException)
			{
				break;
			}
			catch (ObjectDisposedException)
			{
				break;
			}
			lock (m_ClientsLock)
			{
				if (!m_Running)
				{
					client.Close();
					break;
				}
				m_Clients.Add(client);
			}
			Thread thread = new Thread(() => Serve(client));
			thread.IsBackground = true;
			thread.Name = "CommunityServer connection";
			thread.Start();
		}
	}

	/// <summary>Answers the requests of one connection, keeping it open while both sides want that.</summary>
	private void Serve(TcpClient client)
	{
		try
		{
			client.NoDelay = true;
			client.ReceiveTimeout = IDLE_TIMEOUT_MS;
			NetworkStream stream = client.GetStream();
			ByteReader reader = new ByteReader(stream);
			while (m_Running)
			{
				HttpRequest request = ReadRequest(reader, stream);
				if (request == null)
				{
					break;
				}
				HttpReply reply = request.Bad ? HttpReply.Text(400, "Bad Request") : Handle(request);
				bool keepAlive = !request.Bad && request.KeepAlive;
				WriteReply(stream, reply, keepAlive, request.Method == "HEAD");
				if (!keepAlive)
				{
					break;
				}
			}
		}
		catch (IOException)
		{
		}
		catch (SocketException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
		finally
		{
			lock (m_ClientsLock)
			{
				m_Clients.Remove(client);
			}
			client.Close();
		}
	}
	#endregion

	#region routing
	private HttpReply Handle(HttpRequest request)
	{
		if (request.Method != "GET" && request.Method != "POST" && request.Method != "HEAD")
		{
			return HttpReply.Text(405, "Method Not Allowed");
		}
		try
		{
			string path = request.Path;
			int files = path.IndexOf("/userfiles/", StringComparison.Ordinal);
			if (files >= 0)
			{
				string fileName = Uri.UnescapeDataString(path.Substring(files + "/userfiles/".Length));
				string contentType;
				byte[] bytes = m_Store.GetUserFile(fileName, out contentType);
				if (bytes == null)
				{
					return HttpReply.Text(404, "Not Found");
				}
				return new HttpReply(200, contentType, bytes);
			}

			string script = path.Substring(path.LastIndexOf('/') + 1);
			RequestArgs args = new RequestArgs(request.Query, ParseMultipart(request.Header("Content-Type"), request.Body));
			string answer = m_Store.Answer(script, args);
			if (answer == null)
			{
				return HttpReply.Text(404, "Not Found");
			}
			return HttpReply.Text(200, answer);
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("community server: " + request.Method + " " + request.Path + ": " + e);
			return HttpReply.Text(500, "Internal Server Error");
		}
	}
	#endregion

	#region reading requests
	/// <summary>Reads one request; null at the end of the connection before a request starts.</summary>
	private static HttpRequest ReadRequest(ByteReader reader, Stream stream)
	{
		string line = reader.ReadLine(MAX_LINE);
		while (line != null && line.Length == 0)
		{
			line = reader.ReadLine(MAX_LINE);
		}
		if (line == null)
		{
			return null;
		}

		HttpRequest request = new HttpRequest();
		string[] parts = line.Split(' ');
		if (parts.Length != 3 || !parts[2].StartsWith("HTTP/1.", StringComparison.Ordinal))
		{
			request.Bad = true;
			return request;
		}
		request.Method = parts[0].ToUpperInvariant();
		request.Version = parts[2];

		for (int count = 0; ; count++)
		{
			string header = reader.ReadLine(MAX_LINE);
			if (header == null)
			{
				return null;
			}
			if (header.Length == 0)
			{
				break;
			}
			int colon = header.IndexOf(':');
			if (colon <= 0 || count >= MAX_HEADERS)
			{
				request.Bad = true;
				return request;
			}
			string name = header.Substring(0, colon).Trim();
			string value = header.Substring(colon + 1).Trim();
			string before;
			request.Headers[name] = request.Headers.TryGetValue(name, out before) ? before + ", " + value : value;
		}

		// Absolute form (as a proxy gets it) or origin form; the host is not looked at.
		string target = parts[1];
		if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
		{
			int slash = target.IndexOf('/', target.IndexOf("://", StringComparison.Ordinal) + 3);
			target = slash < 0 ? "/" : target.Substring(slash);
		}
		else if (!target.StartsWith("/", StringComparison.Ordinal))
		{
			request.Bad = true;
			return request;
		}
		int hash = target.IndexOf('#');
		if (hash >= 0)
		{
			target = target.Substring(0, hash);
		}
		int question = target.IndexOf('?');
		request.Path = question < 0 ? target : target.Substring(0, question);
		request.Query = question < 0 ? string.Empty : target.Substring(question + 1);

		// Keep-alive: the HTTP/1.1 default unless a side says close; HTTP/1.0 only when asked.
		string connection = (request.Header("Connection") + "," + request.Header("Proxy-Connection")).ToLowerInvariant();
		if (request.Version == "HTTP/1.0")
		{
			request.KeepAlive = connection.Contains("keep-alive");
		}
		else
		{
			request.KeepAlive = !connection.Contains("close");
		}

		if (request.Header("Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
		{
			byte[] proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
			stream.Write(proceed, 0, proceed.Length);
		}

		if (request.Header("Transfer-Encoding").ToLowerInvariant().Contains("chunked"))
		{
			request.Body = ReadChunked(reader);
			if (request.Body == null)
			{
				request.Bad = true;
			}
		}
		else if (request.Header("Content-Length").Length > 0)
		{
			int length;
			if (!int.TryParse(request.Header("Content-Length"), out length) || length < 0 || length > MAX_BODY)
			{
				request.Bad = true;
				return request;
			}
			request.Body = reader.ReadExact(length);
			if (request.Body == null)
			{
				return null;
			}
		}
		return request;
	}

	private static byte[] ReadChunked(ByteReader reader)
	{
		MemoryStream body = new MemoryStream();
		while (true)
		{
			string sizeLine = reader.ReadLine(MAX_LINE);
			if (sizeLine == null)
			{
				return null;
			}
			int semicolon = sizeLine.IndexOf(';');
			if (semicolon >= 0)
			{
				sizeLine = sizeLine.Substring(0, semicolon);
			}
			int size;
			if (!int.TryParse(sizeLine.Trim(), System.Globalization.NumberStyles.HexNumber, null, out size) || size < 0 || body.Length + size > MAX_BODY)
			{
				return null;
			}
			if (size == 0)
			{
				break;
			}
			byte[] chunk = reader.ReadExact(size);
			if (chunk == null || reader.ReadLine(MAX_LINE) == null)
			{
				return null;
			}
			body.Write(chunk, 0, chunk.Length);
		}
		string trailer;
		do
		{
			trailer = reader.ReadLine(MAX_LINE);
		}
		while (trailer != null && trailer.Length > 0);
		return body.ToArray();
	}

	/// <summary>The fields of a multipart/form-data body by name (first one wins); empty for other bodies.</summary>
	private static Dictionary<string, byte[]> ParseMultipart(string contentType, byte[] body)
	{
		Dictionary<string, byte[]> fields = new Dictionary<string, byte[]>(StringComparer.Ordinal);
		if (body == null || !contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
		{
			return fields;
		}
		Match boundaryMatch = Regex.Match(contentType, "(?i)boundary\\s*=\\s*(?:\"([^\"]*)\"|([^;\\s]+))");
		if (!boundaryMatch.Success)
		{
			return fields;
		}
		string boundary = boundaryMatch.Groups[1].Success ? boundaryMatch.Groups[1].Value : boundaryMatch.Groups[2].Value;
		byte[] delimiter = Encoding.Latin1.GetBytes("--" + boundary);
		byte[] nextDelimiter = Encoding.Latin1.GetBytes("\r\n--" + boundary);
		byte[] lineEnd = { 13, 10 };
		byte[] headersEnd = { 13, 10, 13, 10 };

		int pos = IndexOf(body, delimiter, 0);
		while (pos >= 0)
		{
			pos += delimiter.Length;
			if (pos + 1 < body.Length && body[pos] == '-' && body[pos + 1] == '-')
			{
				break;
			}
			int headStart = IndexOf(body, lineEnd, pos);
			if (headStart < 0)
			{
				break;
			}
			headStart += 2;
			string headers;
			int dataStart;
			if (IndexOf(body, lineEnd, headStart) == headStart)
			{
				headers = string.Empty;
				dataStart = headStart + 2;
			}
			else
			{
				int headEnd = IndexOf(body, headersEnd, headStart);
				if (headEnd < 0)
				{
					break;
				}
				headers = Encoding.UTF8.GetString(body, headStart, headEnd - headStart);
				dataStart = headEnd + 4;
			}
			int dataEnd = IndexOf(body, nextDelimiter, dataStart);
			if (dataEnd < 0)
			{
				break;
			}
			Match nameMatch = Regex.Match(headers, "(?im)^content-disposition:.*?(?:;|:)\\s*name\\s*=\\s*(?:\"([^\"]*)\"|([^;\\s]*))");
			if (nameMatch.Success)
			{
				string name = nameMatch.Groups[1].Success ? nameMatch.Groups[1].Value : nameMatch.Groups[2].Value;
				if (!fields.ContainsKey(name))
				{
					byte[] data = new byte[dataEnd - dataStart];
					Buffer.BlockCopy(body, dataStart, data, 0, data.Length);
					fields[name] = data;
				}
			}
			pos = dataEnd + 2;
		}
		return fields;
	}

	private static int IndexOf(byte[] data, byte[] pattern, int start)
	{
		if (start > data.Length)
		{
			return -1;
		}
		int found = new ReadOnlySpan<byte>(data, start, data.Length - start).IndexOf(pattern);
		return found < 0 ? -1 : start + found;
	}
	#endregion

	#region writing replies
	private static void WriteReply(Stream stream, HttpReply reply, bool keepAlive, bool headOnly)
	{
		StringBuilder head = new StringBuilder();
		head.Append("HTTP/1.1 ").Append(reply.Status).Append(' ').Append(ReasonPhrase(reply.Status)).Append("\r\n");
		head.Append("Content-Type: ").Append(reply.ContentType).Append("\r\n");
		head.Append("Content-Length: ").Append(reply.Body.Length).Append("\r\n");
		head.Append("Connection: ").Append(keepAlive ? "keep-alive" : "close").Append("\r\n");
		head.Append("\r\n");
		byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
		byte[] all = new byte[headBytes.Length + (headOnly ? 0 : reply.Body.Length)];
		Buffer.BlockCopy(headBytes, 0, all, 0, headBytes.Length);
		if (!headOnly)
		{
			Buffer.BlockCopy(reply.Body, 0, all, headBytes.Length, reply.Body.Length);
		}
		stream.Write(all, 0, all.Length);
		stream.Flush();
	}

	private static string ReasonPhrase(int status)
	{
		switch (status)
		{
			case 200: return "OK";
			case 400: return "Bad Request";
			case 404: return "Not Found";
			case 405: return "Method Not Allowed";
			default: return "Internal Server Error";
		}
	}
	#endregion

	#region helper types
	private class HttpRequest
	{
		public string Method = string.Empty;
		public string Version = string.Empty;
		public string Path = "/";
		public string Query = string.Empty;
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body;
		public bool KeepAlive;
		public bool Bad;

		public string Header(string name)
		{
			string value;
			return Headers.TryGetValue(name, out value) ? value : string.Empty;
		}
	}

	private class HttpReply
	{
		public readonly int Status;
		public readonly string ContentType;
		public readonly byte[] Body;

		public HttpReply(int status, string contentType, byte[] body)
		{
			Status = status;
			ContentType = contentType;
			Body = body;
		}

		/// <summary>Plain UTF-8 text, no byte order mark, exactly the given characters.</summary>
		public static HttpReply Text(int status, string text)
		{
			return new HttpReply(status, "text/plain; charset=utf-8", new UTF8Encoding(false).GetBytes(text));
		}
	}

	/// <summary>Buffered reads of lines and byte runs from the connection.</summary>
	private class ByteReader
	{
		private readonly Stream m_Stream;
		private readonly byte[] m_Buffer = new byte[16 * 1024];
		private int m_Pos;
		private int m_Len;

		public ByteReader(Stream stream)
		{
			m_Stream = stream;
		}

		private bool Fill()
		{
			m_Pos = 0;
			m_Len = m_Stream.Read(m_Buffer, 0, m_Buffer.Length);
			return m_Len > 0;
		}

		/// <summary>A line without its CR LF; null at the end of the stream (or past maxLength).</summary>
		public string ReadLine(int maxLength)
		{
			StringBuilder line = new StringBuilder();
			while (true)
			{
				if (m_Pos >= m_Len && !Fill())
				{
					return null;
				}
				byte b = m_Buffer[m_Pos++];
				if (b == '\n')
				{
					if (line.Length > 0 && line[line.Length - 1] == '\r')
					{
						line.Length--;
					}
					return line.ToString();
				}
				if (line.Length >= maxLength)
				{
					return null;
				}
				line.Append((char)b);
			}
		}

		/// <summary>Exactly count bytes; null if the stream ends first.</summary>
		public byte[] ReadExact(int count)
		{
			byte[] data = new byte[count];
			int done = 0;
			while (done < count)
			{
				if (m_Pos >= m_Len && !Fill())
				{
					return null;
				}
				int take = Math.Min(count - done, m_Len - m_Pos);
				Buffer.BlockCopy(m_Buffer, m_Pos, data, done, take);
				m_Pos += take;
				done += take;
			}
			return data;
		}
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
