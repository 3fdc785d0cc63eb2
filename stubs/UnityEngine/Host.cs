// Stand-in for the Unity player itself: the host loop that builds scenes, runs frames and reads the typed commands that drive the program.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class Host
	{
		#region Settings
		private static string s_DataPath;
		private static string s_Proxy;
		internal static bool s_Quit;

		// Application.persistentDataPath: env APP_DATA (default ./data), made absolute and created.
		public static string DataPath
		{
			get
			{
				if (s_DataPath == null) DataPath = Environment.GetEnvironmentVariable("APP_DATA");
				return s_DataPath;
			}
			set
			{
				string p = string.IsNullOrEmpty(value) ? "data" : value;
				s_DataPath = Path.GetFullPath(p);
				Directory.CreateDirectory(s_DataPath);
				PlayerPrefs.Reset();
			}
		}

		// The proxy every WWW request goes through: env APP_PROXY (null or empty: direct).
		public static string Proxy
		{
			get
			{
				if (s_Proxy == null) s_Proxy = Environment.GetEnvironmentVariable("APP_PROXY") ?? "";
				return s_Proxy.Length > 0 ? s_Proxy : null;
			}
			set
			{
				s_Proxy = value ?? "";
				WWW.ResetClient();
			}
		}

		public static TextWriter Out = Console.Out;

		// Scene name -> builder; Resources path -> prefab template builder (filled by the program's own code).
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
		// For a path not in Prefabs: a builder of its template, or null (prefabs known by the form of their path).
		public static Func<string, Func<GameObject>> PrefabRule;

		// Command word -> handler (given the arguments after the word).
		public static Dictionary<string, Action<string[]>> Commands = new Dictionary<string, Action<string[]>>(StringComparer.OrdinalIgnoreCase);

		// `show` calls every subscriber.
		public static event Action<TextWriter> Show;

		public static bool QuitRequested { get { return s_Quit; } }

		// Frames run after each command other than frames/wait (more while input, network or a level load is pending).
		public const int SettleFrames = 5;
		#endregion

		#region Commands
		static Host()
		{
			RegisterCommands();
		}

		private static void RegisterCommands()
		{
			Commands["frames"] = a => { float[] n = Numbers("frames N", a, 1); if (n != null) RunFrames((int)n[0]); };
			Commands["wait"] = a => { float[] n = Numbers("wait SECONDS", a, 1); if (n != null) RunFrames((int)Math.Ceiling(n[0] / Time.Step - 1e-3)); };
			Commands["press"] = Press;
			Commands["touch"] = a => { float[] n = Numbers("touch X Y", a, 2); if (n != null) Input.QueueTouch(n[0], n[1]); };
			Commands["drag"] = a => { float[] n = Numbers("drag X1 Y1 X2 Y2", a, 4); if (n != null) Input.QueueDrag(n[0], n[1], n[2], n[3]); };
			Commands["key"] = Key;
			Commands["click"] = a => GUI.QueueClick(string.Join(" ", a));
			Commands["field"] = a =>
			{
				int index;
				if (a.Length < 1 || !int.TryParse(a[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out index)) Out.WriteLine("usage: field INDEX TEXT");
				else GUI.QueueField(index, string.Join(" ", a, 1, a.Length - 1));
			};
			Commands["load"] = a => LoadScene(string.Join(" ", a));
			Commands["show"] = a => { if (Show != null) Show(Out); };
			Show += GUI.PrintShown;
		}

		// The command's numbers, or null (and a usage line) when they are missing or not numbers.
		private static float[] Numbers(string usage, string[] a, int count)
		{
			float[] n = new float[count];
			for (int i = 0; i < count; i++)
			{
				if (i >= a.Length || !float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]))
				{
					Out.WriteLine("usage: " + usage);
					return null;
				}
			}
			return n;
		}

		// `press OBJECT METHOD`: calls METHOD (no arguments) on each component of the first active
		// GameObject named OBJECT (or at that path) that has it.
		private static void Press(string[] a)
		{
			if (a.Length < 2)
			{
				Out.WriteLine("usage: press OBJECT METHOD");
				return;
			}
			string objName = string.Join(" ", a, 0, a.Length - 1);
			string method = a[a.Length - 1];
			List<GameObject> candidates = new List<GameObject>();
			if (objName.IndexOf('/') >= 0)
			{
				GameObject g = GameObject.Find(objName);
				if (g != null) candidates.Add(g);
			}
			else
			{
				foreach (GameObject g in Engine.SceneObjects())
					if (!g.m_Destroyed && g.name == objName && g.activeInHierarchy) candidates.Add(g);
			}
			foreach (GameObject g in candidates)
			{
				bool any = false;
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed || !Engine.HasMethod(mb, method)) continue;
					any = true;
					Engine.CallMessage(mb, method);
				}
				if (any) return;
			}
			Out.WriteLine("press: no active object '" + objName + "' with a method '" + method + "'");
		}

		private static void Key(string[] a)
		{
			KeyCode k;
			if (a.Length == 1 && Enum.TryParse(a[0], true, out k) && k != KeyCode.None) Input.QueueKey(k);
			else Out.WriteLine("usage: key NAME (a KeyCode name: " + string.Join(", ", Enum.GetNames(typeof(KeyCode)), 1, Enum.GetNames(typeof(KeyCode)).Length - 1) + ")");
		}

		// Splits a command line into words; "double quotes" keep spaces inside one word.
		private static string[] Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false, inWord = false;
			foreach (char c in line)
			{
				if (c == '"') { quoted = !quoted; inWord = true; continue; }
				if (!quoted && char.IsWhiteSpace(c))
				{
					if (inWord) { words.Add(cur.ToString()); cur.Clear(); inWord = false; }
					continue;
				}
				cur.Append(c);
				inWord = true;
			}
			if (inWord) words.Add(cur.ToString());
			return words.ToArray();
		}
		#endregion

		#region Running
		// Runs one input line: the command, then (but for frames/wait) the settle frames. Blank lines and # comments are skipped.
		public static void Execute(string line)
		{
			if (line == null) return;
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return;
			Out.WriteLine("> " + line);
			string[] words = Split(line);
			if (words.Length == 0) return;
			string word = words[0];
			string[] args = new string[words.Length - 1];
			Array.Copy(words, 1, args, 0, args.Length);
			Action<string[]> handler;
			if (!Commands.TryGetValue(word, out handler))
			{
				Out.WriteLine("unknown command: " + word);
				return;
			}
			try { handler(args); }
			catch (Exception e) { Engine.LogException(e); }
			if (!word.Equals("frames", StringComparison.OrdinalIgnoreCase) && !word.Equals("wait", StringComparison.OrdinalIgnoreCase))
				Settle();
			if (word.Equals("click", StringComparison.OrdinalIgnoreCase)) GUI.ReportUnusedClick();
		}

		// At least SettleFrames frames; more while queued input, a WWW request or a level load is pending (30 s real time at most).
		public static void Settle()
		{
			Stopwatch sw = Stopwatch.StartNew();
			int remaining = SettleFrames;
			while (remaining > 0 && !s_Quit)
			{
				Frame();
				remaining--;
				if (Input.Busy || Engine.LevelPending || GUI.Pending) remaining = Math.Max(remaining, 2);
				if (WWW.PendingCount > 0)
				{
					remaining = Math.Max(remaining, 3);
					Thread.Sleep(5);
				}
				if (sw.Elapsed.TotalSeconds > 30) break;
			}
		}

		public static void Frame()
		{
			if (s_Quit) return;
			Engine.Frame();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !s_Quit; i++)
			{
				Frame();
				if (WWW.PendingCount > 0) Thread.Sleep(2);
			}
		}

		// Destroys the current scene and builds the named one now.
		public static void LoadScene(string name)
		{
			Engine.LoadLevelNow(name);
		}

		// Loads the first scene, then runs each input line until the input ends or Application.Quit is called.
		public static void Run(string firstScene, TextReader input)
		{
			LoadScene(firstScene);
			Settle();
			string line;
			while (!s_Quit && (line = input.ReadLine()) != null)
				Execute(line);
			Out.Flush();
		}

		// For tests: destroys everything and clears time, input, invokes, coroutines, the engine's statics,
		// the PlayerPrefs cache and the quit flag; settings are read again from APP_DATA / APP_PROXY.
		public static void Reset()
		{
			s_Quit = false;
			Engine.Reset();
			s_Quit = false;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Screen.Reset();
			Resources.Reset();
			RenderTexture.Reset();
			AudioListener.volume = 1f;
			Application.s_LoadedLevelName = "";
			Random.Reset();
			s_DataPath = null;
			s_Proxy = null;
			PlayerPrefs.Reset();
			WWW.ResetClient();
		}
		#endregion
	}
}
