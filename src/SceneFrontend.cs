using UnityEngine;

/// <summary>
/// The legacy "Frontend" scene: the object carrying Frontend (its pages are added to it by name),
/// the "Main Camera" with the ThumbnailRenderer that DisplayPictures hands its list to, ServerInfo
/// for the pages' server address, and PopupManager, whose GUI state the renderer reads.
/// </summary>
public static class SceneFrontend
{
	#region build
	public static void Build()
	{
		SceneBuilder.Begin();

		GameObject mainCamera = SceneBuilder.Make("Main Camera", null);
		mainCamera.tag = "MainCamera";
		SceneBuilder.Shared["m_ThumbCamera"] = mainCamera.AddComponent<Camera>();
		SceneBuilder.AddTo<ThumbnailRenderer>(mainCamera);

		SceneBuilder.Add<ServerInfo>("ServerInfo", null);
		SceneBuilder.Add<PopupManager>("PopupManager", null);
		SceneBuilder.Add<Frontend>("Frontend", null);

		SceneBuilder.Wire();
	}
	#endregion
}
