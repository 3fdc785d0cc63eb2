using UnityEngine;

/// <summary>
/// The Loading scene's script: loads the scene named by PlayerPrefs "LoadingSceneTarget"
/// ("MainMenu" when empty).
/// </summary>
public class LoadingScene : MonoBehaviour
{
	#region Unity messages
	void Start()
	{
		string target = PlayerPrefs.GetString("LoadingSceneTarget");
		if (string.Empty == target)
		{
			target = "MainMenu";
		}
		Debug.Log("Loading: " + target);
		Application.LoadLevel(target);
	}
	#endregion
}
