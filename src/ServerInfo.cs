using UnityEngine;

/// <summary>
/// The community server's base address, the same base that FSItemList uses.
/// </summary>
public class ServerInfo : MonoBehaviour
{
	#region member data
	public static ServerInfo instance = null;

	public string ServerURL = "http://doodle.example/ws/doodle/";
	#endregion

	#region Unity messages
	void Awake() {
		instance = this;
	}
	#endregion
}
