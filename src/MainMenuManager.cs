using UnityEngine;

/// <summary>
/// eAdminState: whether the user may delete any community item.
/// </summary>
public enum eAdminState
{ NotAdmin, Admin };

/// <summary>
/// Menu-wide state shared by the menu panels: the menu panel manager, sound and the current user.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
	#region member data
	public static MainMenuManager instance = null;

	public UIPanelManager	menuPanelManager = null;
	public eAdminState		adminState = eAdminState.NotAdmin;
	#endregion

	#region Unity messages
	void Awake() {
		instance = this;
	}
	#endregion

	#region public methods
	/// <summary>
	/// SoundOn is 1 when on and -1 when off.
	/// </summary>
	public void SetSoundOn(bool isOn) {
		PlayerPrefs.SetInt("SoundOn", isOn ? 1 : -1);
		AudioListener.volume = isOn ? 1.0f : 0.0f;
	}

	/// <summary>
	/// An empty profile email becomes "anonymous", the owner of pictures saved without a profile.
	/// </summary>
	public string GetCurrentUserEmail() {
		string email = PlayerPrefs.GetString("ProfileEmail");
		if (string.Empty == email) {
			email = "anonymous";
		}
		return email;
	}
	#endregion
}
