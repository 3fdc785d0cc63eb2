using UnityEngine;

/// <summary>
/// The scenes of the program, each a short builder in code, and the prefab table, handed to the
/// host by name.
/// </summary>
public static class Scenes
{
	#region registration
	public static void Register()
	{
		Host.Scenes["StartApp"] = BuildStartApp;
		Host.Scenes["Loading"] = BuildLoading;
		Host.Scenes["MainMenu"] = SceneMainMenu.Build;
		Host.Scenes["PaintApp"] = ScenePaintApp.Build;
		Host.Scenes["Frontend"] = SceneFrontend.Build;
		Prefabs.Register();
	}
	#endregion

	#region small scenes
	/// <summary>
	/// StartApp writes the first-run defaults and the per-launch keys, then loads MainMenu.
	/// </summary>
	static void BuildStartApp()
	{
		SceneBuilder.Add<StartApp>("StartApp", null);
	}

	/// <summary>
	/// Loading loads the scene named by LoadingSceneTarget.
	/// </summary>
	static void BuildLoading()
	{
		SceneBuilder.Add<LoadingScene>("Loading", null);
	}
	#endregion
}
