// Stand-in for the Unity engine's Debug log: lines go to the host's output (members src calls only).
namespace UnityEngine
{
	public static class Debug
	{
		private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Host.Out.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Host.Out.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Host.Out.WriteLine("Error: " + Text(message)); }
	}
}
