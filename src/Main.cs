using UnityEngine;

/// <summary>
/// The program's start: registers the scenes and the prefab table with the host, then hands it the
/// first scene, "StartApp", and the typed commands from standard input.
/// </summary>
public static class Program
{
	#region start
	public static void Main(string[] args)
	{
		Scenes.Register();
		Host.Run("StartApp", System.Console.In);
	}
	#endregion
}
