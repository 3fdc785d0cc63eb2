// Stand-in for the Unity engine's Time, Screen and Application: a fixed 1/30 s frame step, a 1024x768 screen, a desktop player (members src calls only).
using System;
using System.IO;

namespace UnityEngine
{
	#region Time
	public static class Time
	{
		public const float Step = 1f / 30f;
		private static int s_Frame;

		internal static void BeginFrame() { s_Frame++; }
		internal static void Reset() { s_Frame = 0; }

		public static int frameCount { get { return s_Frame; } }
		public static float time { get { return s_Frame * Step; } }
		public static float deltaTime { get { return Step; } }
	}
	#endregion

	#region Screen
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }

		public static bool autorotateToPortrait;
		public static bool autorotateToPortraitUpsideDown;
		public static bool autorotateToLandscapeLeft;
		public static bool autorotateToLandscapeRight;

		internal static void Reset()
		{
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = false;
		}
	}
	#endregion

	#region Application
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public static class Application
	{
		internal static string s_LoadedLevelName = "";

		// A desktop player that the code's own platform checks list, so it takes its desktop branches.
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }

		public static string persistentDataPath { get { return Host.DataPath; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); } }

		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		// The scene is built at the end of the frame, after the current one is destroyed.
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }

		public static void Quit() { Host.s_Quit = true; }

		public static void OpenURL(string url) { Host.Out.WriteLine("OpenURL: " + url); }
	}
	#endregion
}
