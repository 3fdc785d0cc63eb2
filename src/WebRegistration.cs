using UnityEngine;

/// <summary>
/// The legacy front end's registration page: takes a user name, email and password, registers
/// them with the community server, and sets bPageComplete when the user leaves the page.
/// </summary>
public class WebRegistration : MonoBehaviour
{
	#region member data
	public bool			bPageComplete = false;	// When true, exit this page

	private string		userName = string.Empty;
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
				message = "Registered " + userName + ".";
			}
			else if (request.text == "FALSE#1")
			{
				message = "That user name is taken.";
			}
			else if (request.text == "FALSE#2")
			{
				message = "That email is not valid.";
			}
			else
			{
				message = "That email is already registered.";
			}
			Debug.Log("REGISTRATION: " + message);
			request = null;
		}
	}

	void OnGUI()
	{
		GUI.BeginGroup(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 150, 400, 300));
		GUI.Box(new Rect(0, 0, 400, 300), "Register");
		GUI.Label(new Rect(20, 40, 100, 20), "User name");
		userName = GUI.TextField(new Rect(130, 40, 250, 20), userName);
		GUI.Label(new Rect(20, 70, 100, 20), "Email");
		email = GUI.TextField(new Rect(130, 70, 250, 20), email);
		GUI.Label(new Rect(20, 100, 100, 20), "Password");
		password = GUI.PasswordField(new Rect(130, 100, 250, 20), password, '*');
		GUI.Label(new Rect(20, 140, 360, 20), message);

		GUI.enabled = (null == request);
		if (GUI.Button(new Rect(60, 240, 120, 30), "Register"))
		{
			string url = ServerInfo.instance.ServerURL + "ig_register.php?username=" + WWW.EscapeURL(userName) + "&password=" + WWW.EscapeURL(password) + "&email=" + WWW.EscapeURL(email);
			request = new WWW(url);
			message = "Registering...";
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
