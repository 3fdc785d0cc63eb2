// Stand-in replacement of the app's community server: the console entry point (runs it until killed).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Reads the port (--port N, else env SERVER_PORT, else 8077) and the data folder (--data DIR, else
/// env SERVER_DATA, else ./server-data), starts the server and waits for Ctrl+C or SIGTERM.
/// </summary>
internal static class ServerProgram
{
	#region settings
	private const int DEFAULT_PORT = 8077;
	private const string DEFAULT_DATA = "server-data";
	#endregion

	#region entry point
	private static int Main(string[] args)
	{
		string portText = Environment.GetEnvironmentVariable("SERVER_PORT");
		string dataDir = Environment.GetEnvironmentVariable("SERVER_DATA");

		for (int i = 0; i < args.Length; i++)
		{
			string arg = args[i];
			if (arg == "--port" && i + 1 < args.Length)
			{
				portText = args[++i];
			}
			else if (arg.StartsWith("--port="))
			{
				portText = arg.Substring(7);
			}
			else if (arg == "--data" && i + 1 < args.Length)
			{
				dataDir = args[++i];
			}
			else if (arg.StartsWith("--data="))
			{
				dataDir = arg.Substring(7);
			}
			else
			{
				Console.Error.WriteLine("usage: Server [--port N] [--data DIR]   (or env SERVER_PORT, SERVER_DATA)");
				return 2;
			}
		}

		int port = DEFAULT_PORT;
		if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port < 0 || port > 65535))
		{
			Console.Error.WriteLine("bad port: " + portText);
			return 2;
		}
		if (string.IsNullOrEmpty(dataDir))
		{
			dataDir = DEFAULT_DATA;
		}

		CommunityServer server = new CommunityServer(dataDir, port);
		server.Start();
		Console.WriteLine("Community server listening on 127.0.0.1:" + server.Port + " (data: " + server.DataDir + ")");

		ManualResetEventSlim stopped = new ManualResetEventSlim(false);
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
		using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stopped.Set(); }))
		{
			stopped.Wait();
		}
		server.Stop();
		return 0;
	}
	#endregion
}
