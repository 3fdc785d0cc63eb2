using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
		// A new run is a new process: the scripts' static events start with no handlers.
		foreach (System.Type type in typeof(Scenes).Assembly.GetTypes())
		{
			if ("UnityEngine" == type.Namespace) continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (typeof(System.Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly) field.SetValue(null, null);
			}
		}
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

	/// <summary>The commands in order: each part a command or a list of them.</summary>
	public static string[] Seq(params object[] parts)
	{
		List<string> commands = new List<string>();
		foreach (object part in parts)
		{
			if (part is string)
			{
				commands.Add((string)part);
			}
			else
			{
				commands.AddRange((IEnumerable<string>)part);
			}
		}
		return commands.ToArray();
	}
}
