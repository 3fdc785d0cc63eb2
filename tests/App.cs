using System.IO;
using UnityEngine;

// Runs the program in this process as its start does: the scenes registered, a fresh data folder,
// the typed commands read one a line. The engine stand-in is static, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class App
{
	public readonly string DataPath;
	public string Output = string.Empty;
	public string Proxy = null;

	public App(string dataPath = null)
	{
		DataPath = dataPath ?? Directory.CreateTempSubdirectory("app-").FullName;
	}

	/// <summary>Runs the program from its start on these commands and returns what it printed.</summary>
	public string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		Host.Reset();
		Host.DataPath = DataPath;
		Host.Proxy = Proxy;
		Host.Out = output;
		Scenes.Register();
		Host.Run("StartApp", new StringReader(string.Join("\n", commands)));
		Output = output.ToString();
		return Output;
	}

	/// <summary>What the last `show` printed.</summary>
	public string LastShow()
	{
		return Output.Substring(Output.LastIndexOf("> show"));
	}
}
