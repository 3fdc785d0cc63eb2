/*
 * Drives the profile screen: it logs a user in against the server, asks for and carries out
 * profile deletion, and requests a password reminder. Each button handler starts its job by
 * setting one flag (isLoggingIn, isProfileToBeDeleted or isEmailReminderActive) and a request
 * object. Update then polls whichever flag comes first in its else-if order, every frame, until
 * the job finishes. At that point it shows a popup and clears the flag. Confirmation popups report
 * back through the IPopupPanel callbacks, which read currentAction to learn what was being
 * confirmed, and login state is kept in PlayerPrefs keys such as ProfileLoginOK and
 * ProfileRegistrationOK.
 */
#define DEBUG_LEVEL_ERROR
using UnityEngine; 

using System;
using System.Text;

using FSLevelSharingTypes;

public class LoginPanel : GUIBasePanel, IPopupPanel
{
	//
	#region " ===== PRIVATE DATA MEMBERS & ENUMS ===== "

	private enum eUserAction
	{
		/// <summary>
		/// NULL means no popup is waiting on an answer; the other values record which request
		/// raised the popup now open.
		/// </summary>
		NULL = 0,
		LOGGING_IN,
		DELETING,
		NO_INTERNET
	}
	//
	
	#endregion
	//
	
	
	//
	#region " ===== { PUBLIC DATA MEMBERS } ===== "
	public SpriteText 		lblMessage;

	public SpriteText 		lblName;
	public SpriteText 		lblEmail;
	public SpriteText 		lblPassword;

	public SpriteText 		lblUserName;
	public SpriteText 		lblUserEmail;
	public SpriteText 		lblUserPassword;
	//
	public UIButton 		btnForgotPassword;
	public UIButton 		btnRegister;
	public UIButton 		btnLogin;
	public UIButton 		btnDelete;
	
	public SpriteText 		lblInstructions;
	#endregion
	//
	
	
	//
	#region " ===== PRIVATE DATA MEMBERS ===== "
	
	private eUserAction 	currentAction;
	
	/// <summary>
	/// Request object for the delete job: created when the user confirms deletion, polled by
	/// Update, and set back to null once the reply arrives.
	/// </summary>
	private FSItemList 		deleteProfileManager;
	/// <summary>
	/// Request object for the password reminder; it is only used while isEmailReminderActive is
	/// true.
	/// </summary>
	private FSItemList		emailReminderManager;
	
	/// <summary>
	/// Update checks isLoggingIn, then isLoadingLevelList, then isProfileToBeDeleted, then
	/// isEmailReminderActive, and polls only the first one set, so at most one job advances per
	/// frame.
	/// </summary>
	private bool 			isProfileToBeDeleted;
	private bool 			isEmailReminderActive;
	
	private bool 			isLoadingLevelList;
	//
	private	string 			serverURL;
	//
	private WWW 			curWebRequest;
	//
	private bool 			isLoggingIn; 
	/// <summary>
	/// Copy of ProfileLoginOK == 1, reread by CheckIfUserIsLoggedIn each time the panel is enabled.
	/// </summary>
	private bool 			isLoggedIn; 
	#endregion
	//


	//
	#region " ===== { POPUP EVENTS } ===== "
	public void OnPopupOkEvent() {
		// Confirming a delete starts the server request at once and hands polling to the delete
		// branch of Update; confirming the no-internet notice clears the stored login.
		switch(currentAction) {
		case eUserAction.DELETING:
			deleteProfileManager = new FSItemList();
			deleteProfileManager.StartDeletingProfile();
			isLoadingLevelList = false;
			isProfileToBeDeleted = true;
			break;
		case eUserAction.LOGGING_IN:
			break;
		case eUserAction.NO_INTERNET:
			PlayerPrefs.SetInt("ProfileLoginOK", 0);
			break;
		}
		currentAction = eUserAction.NULL;
	}
	//
	public void OnPopupNoEvent() {
	}
	//
	public void OnPopupCancelEvent() {
		// Cancelling clears the delete flag and the pending action, so the handlers accept input
		// again.
		isProfileToBeDeleted = false;
		currentAction = eUserAction.NULL;
	}
	#endregion
	//


	#region " ===== { MESSAGE FUNCTIONS } ===== "
	//
	private void ShowMessageDeleteError() {
		isProfileToBeDeleted = false;
		PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_LOGIN_DELETE_ERROR")); 
		currentAction = eUserAction.NULL;
	} // end ShowMessageDeleteError()
	//
	//
	public void ClearMessage() {
		lblMessage.Text = string.Empty;
	} // end ClearMessage()
	//
	#endregion
	//
	
	
	//
	#region " ===== { ENABLE, DISABLE, START RUN } ===== "
	private void OnDisable()
	{
		// Unsubscribes only under the same condition that OnEnable subscribes under, so the
		// back-button handler is added and removed in pairs.
		if(isStartEventComplete)
		{
			GuiConstantsPanel.BackBtnTriggered -= OnExitEvent;
		}
	} // end OnDisable()
	//
	protected override void OnEnable()
	{
		base.OnEnable();
		//
		lblUserName.Text = 	string.Empty;
		// The fields are blanked here and stay blank until DisplayUserData refills them from
		// PlayerPrefs 0.1 s later.
		lblUserEmail.Text = string.Empty;
		lblUserPassword.Text = string.Empty;
		
		lblMessage.Text = 	string.Empty;
		//
		if(isStartEventComplete)
		{
			// Skipped on the first enable, which Unity runs before Start sets
			// isStartEventComplete; every later enable wires the back button and rebuilds the
			// screen.
			GuiConstantsPanel.BackBtnTriggered += OnExitEvent;
			//
			GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.LOGIN);
			//
			btnForgotPassword.Hide(true);
			// Forgot-password and register stay hidden until a login reply reports a wrong
			// password or an unknown email.
			btnRegister.Hide(true);
			//
			CheckIfUserIsLoggedIn();
			//
			if(true == isLoggedIn) {
				// A user who is already logged in is offered only the delete path, so the login
				// button is hidden.
				btnLogin.Hide(true);
				//
				lblInstructions.Text = TextManager.GetText( "LABEL_DELETE_INSTRUCTIONS" );
			}
			else {
				lblInstructions.Text = TextManager.GetText( "LABEL_LOGIN_INSTRUCTIONS" );
			}
			//
			Invoke("DisplayUserData", 0.10f);
		}
		//
		isLoggingIn = false;
	} // end OnEnable()
	//
	protected override void Start()
	{
		// The server address is read once here and reused by every later login request.
		serverURL = ServerInfo.instance.ServerURL;

		// Once this is true, later OnEnable and OnDisable calls take their guarded branches.
		isStartEventComplete = true;
		isProfileToBeDeleted = false;
		isEmailReminderActive = false;
		isLoggingIn = false;
		isLoggedIn = false;
		base.Start();
	} // end Start()

	void DelayedStart() {
		
	} // end DelayedStart()

	#endregion
	//
	
	
	//
	#region " ===== UPDATE ===== "
	private void Update()
	{			
		// Login poll: it waits each frame until the request completes, then handles the reply
		// exactly once and clears isLoggingIn.
		if(true == isLoggingIn) {
			if (curWebRequest.isDone) {
				// A transport error counts as logged out.
				if( curWebRequest.error != null ) {
					Dbug.log("Web request error: {0}", curWebRequest.error);
					// MESSAGE - No current connection to Tom Gate community
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_TOM_GATE_COMMUNITY")); 
					PlayerPrefs.SetInt("ProfileLoginOK", 0);	
				}
				else {
					// Replies: TRUE# followed by the user name means success; FALSE#1 flags the
					// email and FALSE#2 the password; any other text gets a generic error.
					Dbug.log("CurWebRequest.text: {0}", curWebRequest.text);
					//
					if( curWebRequest.text.Contains("TRUE#") ) {
						//test for the # position
						int iCut = curWebRequest.text.IndexOf('#');
						//we need to assign a string variable to the username
						string tempString = curWebRequest.text.Substring(iCut + 1);	
						//we need to adjust usernames in the forms
						lblUserName.Text = tempString; 
						//
						lblMessage.Text = TextManager.GetText("MSG_LOGIN_SUCCESS");
						//
						PlayerPrefs.SetInt("ProfileLoginOK", 1);
						// For the reply TRUE#abc, IndexOf('#') is 4 and Substring(5) yields abc,
						// which is stored as the profile name alongside the email and password
						// currently in the fields.
						PlayerPrefs.SetString("ProfileName", tempString);
						PlayerPrefs.SetString("ProfileEmail", lblUserEmail.Text);
						PlayerPrefs.SetString("ProfilePassword", lblUserPassword.Text);
						// A successful login also marks the profile as registered, which
						// OnDeleteProfileEvent and the options panel both test.
						PlayerPrefs.SetInt("ProfileRegistrationOK", 1);
						//
						GuiConstantsPanel.instance.SetUserName( tempString, true );
					}
					else if( "FALSE#1" == curWebRequest.text ) {
						PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_LOGIN_EMAIL_ERROR"));
						// Unknown email: the register button is offered.
						btnRegister.Hide(false);
					}
					else if( "FALSE#2" == curWebRequest.text ) {
						PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_LOGIN_PASSWORD_ERROR"));
						// Wrong password: the reminder button is offered.
						btnForgotPassword.Hide(false);
					}
					else {
						PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_LOGIN_EMAIL_PASSWORD_ERROR"));						
					}
				}
				//
			 	isLoggingIn = false;  
			}
		}
		else if(isLoadingLevelList) {
			// Same polling pattern as the delete branch; when this load ends, with or without an
			// error, control passes to the delete branch.
			if(null != deleteProfileManager) {
				deleteProfileManager.UpdateLoad();
				if(deleteProfileManager.IsLoadComplete()) {
					if(deleteProfileManager.IsLoadCompleteWithError()) {
						Dbug.log("LevelList load complete with error: {0}", deleteProfileManager.GetLastErrorCode());
					}
					isLoadingLevelList = false;
					isProfileToBeDeleted = true;
				}
			}
		}
		else if(isProfileToBeDeleted) {
			// The delete message is sent: wait for its reply
			deleteProfileManager.UpdateLoad();
			// Runs once the delete reply is in; ProfileNotFound is treated the same as a
			// successful delete.
			if(deleteProfileManager.IsLoadComplete()) {
				Dbug.log("Delete Profile: load complete");
				if(deleteProfileManager.IsLoadCompleteWithError()) {
					Dbug.log("Profile failed to delete with error: {0}", deleteProfileManager.GetLastErrorCode());
					if(deleteProfileManager.GetLastErrorCode() == eFSErrorCode.ProfileNotFound) {
						ExitAfterProfileDelete();
					}
					else {
						// Any other error keeps the user on this panel and shows an error popup.
						isProfileToBeDeleted = false;
						currentAction = eUserAction.NULL;
						
						PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_LOGIN_DELETE_ERROR")); 						
					}
				}
				else {
					ExitAfterProfileDelete();
				}
				// Both outcomes drop the request and the flag, so the next frame polls nothing.
				deleteProfileManager = null;
				isProfileToBeDeleted = false;
			}
		}
		else if(isEmailReminderActive) {
			// Reminder poll: on success it tells the user and hides the button; on error it only
			// logs, so the button stays available for another try.
			emailReminderManager.UpdateLoad();
			if(emailReminderManager.IsLoadComplete()) {
				if(emailReminderManager.IsLoadCompleteWithError()) {
					Dbug.log("Email reminder not sent with error: {0}", emailReminderManager.GetLastErrorCode());
				}
				else {
					// Show popup that reminder has been sent
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_LOGIN_PASSWORD_REMINDER")); 
					btnForgotPassword.Hide(true);
				}
				emailReminderManager = null;
				isEmailReminderActive = false;
			}
		}
	} // end Update()
	//
	#endregion
	//
	//
	//
	//
	//
	//
	#region " ===== { EVENT FUNCTIONS } ===== "
	#region " ===== Back, Next Buttons ===== "
	private void OnExitEvent() {
		// Back is ignored while a login or a delete is still waiting on the server.
		if( true == isLoggingIn ) { return; }
		if( true == isProfileToBeDeleted ) { return; }
		//
		isProfileToBeDeleted = false;
		isLoggingIn = false;
		isLoggedIn = false;
		//
		panelManager.BringIn("MainMenu");
	} // end OnExitEvent()
	#endregion
	//
	//
	#region " ===== Email Text Field ===== " 

	private void OnEmailSelectedEvent(ref POINTER_INFO ptr) {
		// In help mode, press, release and right-press on the field are rewritten to NO_CHANGE
		// through the ref parameter, so the field does not react.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS_RIGHT) {
			if(PopupManager.instance.CurrentGuiState == eGuiState.HELP) {
				ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			}
		}
	}
	
	private void OnEmailEnteredEvent() {
	}

	#endregion
	//
	//
	#region " ===== Password Text Field ===== " 

	private void OnPasswordSelectedEvent(ref POINTER_INFO ptr) {
		// Same help-mode filter as the email field.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS_RIGHT) {
			if(PopupManager.instance.CurrentGuiState == eGuiState.HELP) {
				ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			}
		}
	} // end OnPasswordSelectedEvent()

	#endregion
	//
	//
	//
	#region " ===== Get/Register Profile Event ===== " 
	private void OnRegisterProfileEvent() {
		// In help mode each button shows its help text instead of acting; the handlers below open
		// with the same check.
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP) {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_LOGIN_REGISTER_FIRST"));
			return;
		}
		//
		if( true == isLoggingIn ) { return; }
		if( true == isProfileToBeDeleted ) { return; }
		//
		panelManager.BringIn("Register");
	} // end OnRegisterProfileEvent()
	#endregion
	//
	//
	#region " ===== Delete Profile Event ===== " 
	private void OnDeleteProfileEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP) {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_LOGIN_DELETE_PROFILE"));
			return;
		}
		//
		if( true == isLoggingIn ) { return; }
		// PlayerPrefs.GetInt returns 0 for a missing key, so a device that never registered cannot
		// reach the delete prompt below.
		if( true == isProfileToBeDeleted ) { return; }
		//
		// Only registered users can delete
		if(1 != PlayerPrefs.GetInt("ProfileRegistrationOK")) { return; }
		//
		if( Application.internetReachability == NetworkReachability.NotReachable ) {
			// With no connection the user only sees a notice; confirming it clears ProfileLoginOK
			// in OnPopupOkEvent.
			currentAction = eUserAction.NO_INTERNET;
			
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET") );			
		}
		else {
			// The deletion itself starts only after the user confirms this popup.
			currentAction = eUserAction.DELETING;
			
			PopupManager.instance.ShowMessageCancelOk(this, 
				TextManager.GetText("MSG_LOGIN_DELETE_PROFILE_1_1") + 
				" " + 
				lblUserName.Text + ".\n\n" +
				TextManager.GetText("MSG_LOGIN_DELETE_PROFILE_1_2"),
				26);
		}
	} // end OnDeleteProfileEvent()
	#endregion
	//
	//
	#region " ===== Login, Check and Return Username Profile Event ===== " 
	private void OnCheckAndLoginUserDataEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP) {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_LOGIN_TO_COMMUNITY"));
			return;
		}
		// There is nothing to do if the fields still hold the stored credentials and the user is
		// already logged in.
		if(lblUserEmail.Text == PlayerPrefs.GetString("ProfileEmail") && lblUserPassword.Text == PlayerPrefs.GetString("ProfilePassword") && true == isLoggedIn) { return; }
		if( true == isLoggingIn ) { return; }
		if( true == isProfileToBeDeleted ) { return; }
		//
		bool isOkToLogin = true;
		//
		if( false == CheckEmail() ) {
			isOkToLogin = false;
		}
		//
		if( false == CheckPassword() ) {
			isOkToLogin = false;
		}
		//
		if(true == isOkToLogin) {
			// The stored login is cleared and the header name blanked before the request is sent,
			// so a failed reply leaves the user logged out.
			string tempString = string.Empty;
			//
			PlayerPrefs.SetInt("ProfileLoginOK", 0);
			GuiConstantsPanel.instance.SetUserName( tempString, false );
			//
			if( Application.internetReachability == NetworkReachability.NotReachable ) {
				currentAction = eUserAction.NO_INTERNET;
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET") );
				isLoggingIn = false;
			}
			else {
				// The email is sent in the username parameter, and both values are URL-escaped.
				string webMessage = 	
					serverURL +
					"ig_login_returnusername.php?" +
					"&password=" + WWW.EscapeURL(lblUserPassword.text) +
					"&username=" + WWW.EscapeURL(lblUserEmail.text);
				//
				curWebRequest = new WWW (webMessage);
			  	// The flag is set only after curWebRequest exists, because Update reads the
			  	// request whenever this flag is true.
			  	isLoggingIn = true;
			}
		}
	} // end OnCheckAndLoginUserDataEvent()
	#endregion
	//
	//
	#region " ===== Forgot Password Event ===== " 
	private void OnForgotPasswordEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP) {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_LOGIN_PASSWORD_REMINDER"));
			return;
		}
		//
		if( true == isLoggingIn ) { return; }
		if( true == isProfileToBeDeleted ) { return; }
		//
		if( true == CheckEmail() ) {
			// The reminder goes to whatever email is in the field; Update polls it through
			// isEmailReminderActive.
			emailReminderManager = new FSItemList();
			emailReminderManager.StartPasswordReminder(lblUserEmail.Text);
			isEmailReminderActive = true;
		}
	} // end OnForgotPasswordEvent()
	#endregion
	#endregion
	//
	//
	//
	#region " ===== { PRIVATE FUNCTIONS } ===== "
	//
	private void DisplayUserData() {
		// PlayerPrefs.GetString returns an empty string for a missing key, so a device with no
		// stored profile shows blank fields.
		lblUserName.Text = 		PlayerPrefs.GetString("ProfileName");
		lblUserEmail.Text = 	PlayerPrefs.GetString("ProfileEmail");
		lblUserPassword.Text = 	PlayerPrefs.GetString("ProfilePassword");
		//
		lblMessage.Text = string.Empty;
	} // end DisplayUserData()
	//
	//
	private void CheckIfUserIsLoggedIn() {
		// Any value other than 1, including a missing key, counts as logged out.
		isLoggedIn = false;
		//
		if(1 == PlayerPrefs.GetInt("ProfileLoginOK")) {
			isLoggedIn = true;
		}
	} // end CheckIfUserIsLoggedIn()
	//
	//
	//	
	private bool CheckEmail() {
		return true;
	}
	//
	//
	//
	private bool CheckPassword() {
		return true;
	}
	//
	//
	//
	private void ExitAfterProfileDelete() {
		// Clears both the registration flag and the login flag; the stored name stays and is shown
		// in the header as not logged in.
		PlayerPrefs.SetInt("ProfileRegistrationOK", 0);
		PlayerPrefs.SetInt("ProfileLoginOK", 0);
		//
		GuiConstantsPanel.instance.SetUserName( PlayerPrefs.GetString("ProfileName"), false );
		//
		isLoggingIn = false;
		isLoggedIn = false;
		//
		panelManager.BringIn("MainMenu");
	} // end ExitAfterProfileDelete()
	#endregion
}
