using UnityEngine;

/// <summary>
/// The legacy front end's login page: logs in to the community server with an email and password,
/// keeps the profile in PlayerPrefs, and sets bPageComplete when the user leaves the page.
/// </summary>
public class WebLogin : MonoBehaviour
{
	#region member data
	public bool			bPageComplete = false;	// When true, exit this page

	private string		email = string.Empty;
	private string		password = string.Empty;
	private string		message = string.Empty;
	private WWW			request = null;
	#endregion

	#region Unity messages
	void Update()
	{
		if (null != request && request.isDone)
		{
			if (null != request.error)
			{
				message = "Could not reach the community.";
			}
			else if (request.text.StartsWith("TRUE#"))
			{
				string userName = request.text.Substring(5);
				PlayerPrefs.SetString("ProfileName", userName);
				PlayerPrefs.SetString("ProfileEmail", email);
				PlayerPrefs.SetString("ProfilePassword", password);
				PlayerPrefs.SetInt("ProfileLoginOK", 1);
				message = "Logged in as " + userName + ".";
			}
			else if (request.text == "FALSE#2")
			{
				message = "Wrong password.";
			}
			else
			{
				message = "No profile with that email.";
			}
			Debug.Log("LOGIN: " + message);
			request = null;
		}
	}

	void OnGUI()
	{
		GUI.BeginGroup(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 150, 400, 300));
		GUI.Box(new Rect(0, 0, 400, 300), "Login");
		GUI.Label(new Rect(20, 40, 100, 20), "Email");
		email = GUI.TextField(new Rect(130, 40, 250, 20), email);
		GUI.Label(new Rect(20, 70, 100, 20), "Password");
		password = GUI.PasswordField(new Rect(130, 70, 250, 20), password, '*');
		GUI.Label(new Rect(20, 110, 360, 20), message);

		GUI.enabled = (null == request);
		if (GUI.Button(new Rect(60, 240, 120, 30), "Login"))
		{
			string url = ServerInfo.instance.ServerURL + "ig_login_returnusername.php?&password=" + WWW.EscapeURL(password) + "&username=" + WWW.EscapeURL(email);
			request = new WWW(url);
			message = "Logging in...";
		}
		GUI.enabled = true;
		if (GUI.Button(new Rect(220, 240, 120, 30), "Back"))
		{
			bPageComplete = true;
		}
		GUI.EndGroup();
	}
	#endregion
}
