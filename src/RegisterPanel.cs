/*
 * Drives the account form: it validates a user name, email and password, saves them to
 * PlayerPrefs, then runs a chain of server requests that Update polls. A button press first sends
 * a login request. Any reply that does not contain TRUE#, including a network error, triggers a
 * registration request, and a registration reply of exactly TRUE#0 triggers a fresh login. The
 * isLoggingIn and isRegistering flags choose which stage Update polls, and curWebRequest holds the
 * single request in flight. A successful login stores the name the server returns and sets the
 * profile flags, while failures are reported through PopupManager popups that call back into this
 * panel.
 */
using UnityEngine;

public class RegisterPanel : GUIBasePanel, IPopupPanel
{	
	public SpriteText lblMessage;
	
	public SpriteText lblUserName;
	public SpriteText lblEmail;
	public SpriteText lblPassword; 
	
	public EMS_UITextField txtName;
	public EMS_UITextField txtEmail;
	public EMS_UITextField txtPassword;
	
	public UIButton btnRegister;
	public UIButton btnLogin;
	
	public SpriteText lblInstructions;
	/// <summary>
	/// Remembers why the last OK popup was shown; only NO_INTERNET changes anything when
	/// OnPopupOkEvent runs.
	/// </summary>
	private eUserAction currentAction;
	private string serverURL;

	/// <summary>
	/// Shared by both stages: each new stage replaces it, and Update reads it only while one of the
	/// two flags below is set.
	/// </summary>
	private WWW curWebRequest;
	/// <summary>
	/// After Update handles a reply, at most one of these stays true. The login branch may start
	/// registration and then clears isLoggingIn, and the registration branch may start a login and
	/// then clears isRegistering.
	/// </summary>
	private bool isLoggingIn = false;
	private bool isRegistering = false;
	
	enum eUserAction
	{
		NULL,
		NO_INTERNET
	}

		
	#region POPUP DELEGATES
	
	/// <summary>
	/// Called by PopupManager when the user confirms a popup shown with this panel; after a
	/// connectivity failure it marks registration as not completed.
	/// </summary>
	public void OnPopupOkEvent()
	{
		switch(currentAction)
		{
			case eUserAction.NO_INTERNET:
				PlayerPrefs.SetInt("ProfileRegistrationOK", 0);
				break;

		}
	}
	
	public void OnPopupNoEvent()
	{
		// Not used
	}
	
	public void OnPopupCancelEvent()
	{
		// Not used
	}
	
	#endregion POPUP DELEGATES

	
	#region LIFECYCLE AND PAGE SETUP

	void OnDisable()
	{
		// The same flag guards the matching AddInputDelegate calls in OnEnable.
		if( isStartEventComplete )
		{
			// Remove Input Control Event Listeners
			txtName.RemoveInputDelegate(OnUserNameSelectedEvent);
			txtEmail.RemoveInputDelegate(OnEmailSelectedEvent);
			txtPassword.RemoveInputDelegate(OnPasswordSelectedEvent);

		}
	}
	
	// Initialize GUI screen settings
	protected override void OnEnable()
	{
		base.OnEnable();

		// Skipped until the base class sets isStartEventComplete, so an enable that comes before
		// Start leaves the fields and listeners untouched.
		if( isStartEventComplete )
		{
			GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.REGISTER);

			// Add Input Control Event Listeners
			txtName.AddInputDelegate(OnUserNameSelectedEvent);
			txtEmail.AddInputDelegate(OnEmailSelectedEvent);
			txtPassword.AddInputDelegate(OnPasswordSelectedEvent);


			// Each field is cleared and emptied, then DisplayUserData refills all three from
			// PlayerPrefs, so the form reopens showing the last saved entries.
			txtName.Clear(); 
			txtName.Unclip();
			txtName.Text = string.Empty;
			
			txtEmail.Clear();
			txtEmail.Unclip();
			txtEmail.Text = string.Empty;
			
			txtPassword.Clear();
			txtPassword.Unclip();
			txtPassword.Text = string.Empty;		
			
			lblMessage.Text = string.Empty;

			DisplayUserData();

			// Only Register is offered on entry; Login stays hidden.
			btnRegister.Hide(false);
			btnLogin.Hide(true);	
			
			// Resetting both flags stops Update from polling any request left over from an earlier
			// visit.
			isLoggingIn = false;
			isRegistering = false;	
		}
	}

	// Use this for initialization
	protected override void Start () 
	{

		base.Start();
		
		// Cached once; every request URL below appends a script name and escaped query values to
		// this base.
		serverURL = ServerInfo.instance.ServerURL;
		// Label and help texts are filled by DelayedStart a tenth of a second after Start, not
		// right away.
		Invoke("DelayedStart", 0.1f);
	}

	private void DelayedStart()
	{
		lblInstructions.Text = TextManager.GetText("LABEL_REGISTRATION_INSTRUCTIONS");

		txtName.HelpText = TextManager.GetText("HELP_REGISTRATION_ENTER_USER_NAME");
		txtEmail.HelpText = TextManager.GetText("HELP_REGISTRATION_ENTER_EMAIL");
		txtPassword.HelpText = TextManager.GetText("HELP_REGISTRATION_ENTER_PASSWORD");
		
		lblInstructions.Hide(false);
	}

	// Update is called once per frame
	void Update () 
	{
		if (isLoggingIn)
		{
			// Nothing happens until the login request finishes.
			if (curWebRequest.isDone)
			{
				bool hasError = false;
				if (curWebRequest.error != null)
				{
					Dbug.log("Web request error: {0}", curWebRequest.error);
					hasError = true;
				}
				else if (curWebRequest.text.Contains("TRUE#"))
				{
					// A reply containing TRUE# counts as a successful login. The name is
					// everything after the first '#', so TRUE#abc yields abc.
					int trueIndex = curWebRequest.text.IndexOf("#");
					string userName = curWebRequest.text.Substring(trueIndex + 1);
					
					txtName.Text = userName;
					lblMessage.Text = TextManager.GetText("MSG_LOGIN_SUCCESS");
					btnRegister.Hide(true);
					btnLogin.Hide(true);
					
					// Marks profile 0 as current and records both registration and login as done,
					// storing the name the server returned.
					PlayerPrefs.SetInt("CurrentProfile", 0);
					
					PlayerPrefs.SetInt("ProfileRegistrationOK", 1);
					PlayerPrefs.SetInt("ProfileLoginOK", 1);
					PlayerPrefs.SetString("ProfileName", userName);
					
					GuiConstantsPanel.instance.SetUserName(userName, true);
					
					lblInstructions.Hide(true);
				}
				else
				{
					hasError = true;
				}
				
				// Any login failure, whether a transport error or a reply without TRUE#, falls
				// through to registering the entered name, password and email. Update handles that
				// reply in the isRegistering branch from the next frame on.
				if(hasError)
				{
					string strLoginCred = serverURL + "ig_register.php?username=" + WWW.EscapeURL(txtName.text) + "&password=" + WWW.EscapeURL(txtPassword.text) + "&email=" + WWW.EscapeURL(txtEmail.text);
					curWebRequest = new WWW(strLoginCred);
					
					isRegistering = true;
				}
				
				isLoggingIn = false;
				
			}
		}
		else if(isRegistering)
		{
			// Replies are compared as exact strings. Only TRUE#0, FALSE#1 and FALSE#2 get their
			// own handling; any other text, even one with added whitespace, gets the
			// email-unavailable message.
			if (curWebRequest.isDone)
			{
				if (curWebRequest.error != null)
				{
					Dbug.log("Web request error: {0}", curWebRequest.error);
					
					// Tagging the action lets OnPopupOkEvent reset ProfileRegistrationOK once this
					// popup is confirmed.
					currentAction = eUserAction.NO_INTERNET;
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_TOM_GATE_COMMUNITY"));
				}
				else if ("TRUE#0" == curWebRequest.text)
				{
					lblMessage.Text = TextManager.GetText("MSG_REGISTRATION_REG_SUCCESS_LOGIN");
					PlayerPrefs.SetInt("ProfileRegistrationOK", 1);
					btnRegister.Hide(true);
					btnLogin.Hide(true);
					
					GuiConstantsPanel.instance.SetUserName(txtName.Text, false);
					
					// After registering, a login starts with the same password and with the email
					// in the username parameter; the isLoggingIn branch handles its reply.
					string strLoginCred = serverURL + "ig_login_returnusername.php?&password=" + WWW.EscapeURL(txtPassword.text) + "&username=" + WWW.EscapeURL(txtEmail.text);
					curWebRequest = new WWW(strLoginCred);
					
					isLoggingIn = true;
					
				}
				else if("FALSE#1" == curWebRequest.text)
				{
					// A taken name empties only the name field, so the other entries stay for the
					// next try.
					txtName.Text = string.Empty;
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_REGISTRATION_USERNAME_UNAVAILABLE"));
				}
				else if("FALSE#2" == curWebRequest.text)
				{
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_REGISTRATION_EMAIL_INVALID"));
				}
				else
				{
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_REGISTRATION_EMAIL_UNAVAILABLE"));
				}
				// Cleared whatever the reply, so after a failed registration the Register button
				// can start a new attempt.
				isRegistering = false;
			}
		}
	}
	
	#endregion LIFECYCLE AND PAGE SETUP
	
	
	#region BUTTON EVENT HANDLING

	// Go to Login screen when 'To Log In button' is pressed
	void OnGoToLoginEvent()
	{
		// Ignored unless the GUI is in its normal state.
		if( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{
			panelManager.BringIn("Login");
		}
	}
	
	// Select user name field
	private void OnUserNameSelectedEvent( ref POINTER_INFO ptr )
	{
		// In help mode, taps, presses and drags on the field are rewritten to NO_CHANGE. The email
		// and password handlers below do the same.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ||
		   ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ||
		   ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
		
			if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
			{
				ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			}
		}
	}

	// Fires off when 'Enter' key pressed (when entering user name)
	void OnUserNameEnteredEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
		}
	}
	
	// Select email field
	private void OnEmailSelectedEvent( ref POINTER_INFO ptr )
	{	
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ||
		   ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ||
		   ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
			{
				ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			}
		}
	}
	
	// Fires off when 'Enter' key pressed (when entering email)
	void OnEmailEnteredEvent()
	{
		int index = 0;
		// Passes the field's current text back through SetInputText with an index of 0.
		txtEmail.SetInputText(txtEmail.Text, ref index);
	}
	
	// Select password field
	private void OnPasswordSelectedEvent( ref POINTER_INFO ptr )
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ||
		   ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ||
		   ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
			{
				ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			}
		}
	}
	
	// Respond to Register button click
	void OnCheckProfileThenRegisterEvent()
	{
		// In help mode the button shows help text instead of registering.
		if( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_REGISTRATION_ALLOWS_COMM_LOGIN"));
			return;
		}
		else if (isRegistering)
			return;
			
		// All three checks always run, so every invalid field is cleared. Each failing check shows
		// its own popup as well as the summary message below.
		bool isInputValid = true;
		
		if (!CheckName())
		{
			txtName.Text = string.Empty;
			isInputValid = false;
		}
		
		if (!CheckEmail())
		{
			txtEmail.Text = string.Empty;
			isInputValid = false;
		}
		
		if (!CheckPassword())
		{
			txtPassword.Text = string.Empty;
			isInputValid = false;
		}
		
		if (isInputValid)
		{		
			SetName();
			SetEmail();
			SetPassword();

			// Both status flags are reset before any network call, so they return to 1 only when
			// the login handled in Update succeeds. A registration success sets only
			// ProfileRegistrationOK.
			PlayerPrefs.SetInt("ProfileRegistrationOK", 0);
			PlayerPrefs.SetInt("ProfileLoginOK", 0);
			
			GuiConstantsPanel.instance.ResetUserStatus();

			// With no connectivity nothing is sent and both stages stay off.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				currentAction = eUserAction.NO_INTERNET;
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				isRegistering = isLoggingIn = false;
			}
			else
			{
				// The first request is a login that uses the email as username; Update falls back
				// to registration if it fails.
				string strLoginCred = serverURL + "ig_login_returnusername.php?&password=" + WWW.EscapeURL(txtPassword.text) + "&username=" + WWW.EscapeURL(txtEmail.text);
				curWebRequest = new WWW(strLoginCred);
				isLoggingIn = true;
			}
		}
		else
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_REGISTRATION_COMPLETE_INFO"));
		}
	}

	
	/// <summary>
	/// Rejects, in this order: empty text, fewer than 3 characters, any space, any listed
	/// character, then any name the profanity filter changes. For example, ab fails the length
	/// check and a b c fails the space check.
	/// </summary>
	bool CheckName()
	{
		if(txtName.text == string.Empty)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_USERNAME"));
			return false;
		}
		else if(txtName.text.Length < 3)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_SHORT_USERNAME"));
			return false;
		}
		else if(txtName.text.Contains(" "))
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_SPACES"));
			return false;
		}
		else
		{
			string[] specialChars = { "!", "\"", "ยง", "$", "%", "^", "&", "*", "(", ")", "+", "=", ":", ";", ",", "\\", "/", "{", "}", "[", "]", "@", "'", "~", "#", "<", ">", };
			foreach(string curString in specialChars)
			{
				if(txtName.text.Contains(curString))
				{
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_SPECIAL_CHARACTERS"));
					return false;
				}
			}
			
			// Check for profanity filter. If doesn't pass, set text field to filtered text and inform user.
			
			string filteredText = txtName.text;
			// The filter rewrites a copy; if the copy differs, the field shows the filtered text
			// and the name is rejected.
			ProfanityFilter.instance.FilterBadWords(ref filteredText);
			
			if(filteredText != txtName.text)
			{
				txtName.Text = filteredText;
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_PROFANITY_USERNAME"));
				return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Requires at least 3 characters, an '@', no spaces, none of the listed characters and exactly
	/// one '@'. For example, a@b@c passes the earlier checks, but atCount reaches 2, so it is
	/// rejected.
	/// </summary>
	bool CheckEmail()
	{
		if(txtEmail.text == string.Empty)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_EMAIL"));
			return false;
		}
		else if(txtEmail.text.Length < 3)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_EMAIL"));
			return false;
		}
		else if(!txtEmail.text.Contains("@"))
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_EMAIL_NO_AT_SYMBOL"));
			return false;
		}
		else if(txtEmail.text.Contains(" "))
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_SPACES"));
			return false;
		}
		else
		{
			// Unlike the name list, this one leaves out '@', which is counted separately below.
			string[] specialChars = { "!", "\"", "ยง", "$", "%", "^", "&", "*", "(", ")", "+", "=", ":", ";", ",", "\\", "/", "{", "}", "[", "]", "'", "~", "#", "<", ">", };
			foreach(string curString in specialChars)
			{
				if(txtEmail.text.Contains(curString))
				{
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_SPECIAL_CHARACTERS"));
					return false;
				}
			}
			if(txtEmail.text.Contains("@"))
			{
				int atCount = 0;
				foreach(char curChar in txtEmail.text)
				{
					if(curChar == '@')
						atCount++;
				}
				if(atCount > 1)
				{
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_MULTIPLE_'AT'_CHARACTERS"));
					return false;
				}
			}
								    
			return true;
		}
	}

	/// <summary>
	/// Needs 3 or more characters and no spaces; no character list applies, so symbols are
	/// accepted.
	/// </summary>
	bool CheckPassword()
	{
		if(txtPassword.text == string.Empty)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_PASSWORD"));
			return false;
		}
		else if (txtPassword.Text.Length == 0)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_PASSWORD"));
			return false;
		}
		else if(txtPassword.text.Length < 3)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_SHORT_PASSWORD"));
			return false;
		}
		else if(txtPassword.text.Contains(" "))
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TEXTFIELD_NO_SPACES"));
			return false;
		}
		else
		{
			return true;
		}
	}
	
	#endregion BUTTON EVENT HANDLING
		
		
	#region PLAYER PREFS DATA HANDLING	
	
	// Save user entered information in PlayerPrefs
	void SetName()
	{	
		// Stored as entered; DisplayUserData reads the same keys back when the panel is enabled.
		PlayerPrefs.SetString("ProfileName", txtName.text);
	}
	
	void SetEmail()
	{	
		PlayerPrefs.SetString("ProfileEmail", txtEmail.text);
	}
	
	void SetPassword()
	{	
		PlayerPrefs.SetString("ProfilePassword", txtPassword.text);
	}
	
	/// <summary>
	/// PlayerPrefs.GetString returns an empty string for a missing key, so the fields are blank
	/// when nothing has been saved.
	/// </summary>
	void DisplayUserData()
	{
		txtName.Text = PlayerPrefs.GetString("ProfileName");
		txtEmail.Text = PlayerPrefs.GetString("ProfileEmail");
		txtPassword.Text = PlayerPrefs.GetString("ProfilePassword");
		
		lblMessage.Text = string.Empty;
	}
	
	void ClearCurrentProfileData()
	{
		PlayerPrefs.SetString("ProfileName", string.Empty);
	    PlayerPrefs.SetString("ProfileEmail", string.Empty);
		PlayerPrefs.SetString("ProfilePassword", string.Empty);
		PlayerPrefs.SetInt("ProfileRegistrationOK", 0);
		PlayerPrefs.SetInt("ProfileLoginOK", 0);
	}
	
	#endregion PLAYER PREFS DATA HANDLING	
	
}
