using UnityEngine;

/// <summary>
/// Helpers shared by the scenes: the documents folder that pictures, stories and recordings are
/// kept in.
/// </summary>
public class SharedScripts : MonoBehaviour
{
	#region member data
	public static SharedScripts instance = null;
	#endregion

	#region Unity messages
	void Awake() {
		instance = this;
	}
	#endregion

	#region public methods
	/// <summary>
	/// The same folder as FSItemList's and PaintBrushSurface's GetDocPath().
	/// </summary>
	public string GetiPhoneDocumentsPath() {
		return Application.persistentDataPath;
	}
	#endregion
}
