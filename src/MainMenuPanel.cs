/*
 * Runs the main menu and routes its buttons to other panels. On the first Update after each enable
 * it checks the stored profile: a new user is prompted to register, and a known but logged-out
 * user is logged in quietly. Navigation goes through isNextPanelSet, nextPanel and a delayed
 * GoToPanel call, so one tap moves the menu only once. CheckForNews sets up the news button,
 * retrying until news data is ready, and may also pop up a one-off news flash. Popups report back
 * through the IPopupPanel callbacks, which read currentAction, and login state lives in the same
 * PlayerPrefs keys that the login panel uses.
 */
using UnityEngine; 

public class MainMenuPanel : GUIBasePanel, IPopupPanel
{
	//
	#region " ===== PRIVATE DATA MEMBERS & ENUMS ===== "

	private enum eUserAction
	{
		/// <summary>
		/// Records which popup is open; the popup callbacks switch on it and then reset it to NULL.
		/// </summary>
		NULL = 0,
		LOGIN,
		BUY_CONTENT_PACK,
		TUTORIALS,
		NO_INTERNET,
		QUIT_APP
	}
	//
	#endregion
	//
	
	//
	#region " ===== PUBLIC DATA MEMBERS ===== "
	public UIButton 		btnPaint;
	public UIButton 		btnStory;
	
	public UIButton 		btnNewsFeed;
	
	public GameObject 		pfbBtnNewsFeedNew;
	public GameObject 		pfbBtnNewsFeedOld;
	//
	#endregion
	//


	//
	#region " ===== POPUP EVENTS ===== "
	public void OnPopupOkEvent() {
		switch(currentAction) {
		//
		case eUserAction.TUTORIALS:
			// isNextPanelSet stops a second tap from scheduling another GoToPanel before the first
			// one has run.
			if( false == isNextPanelSet ) {
				isNextPanelSet = true;
				nextPanel = "Tutorials";
				Invoke("GoToPanel", 0.20f);
			}
			break;
		//	
		case eUserAction.LOGIN:
			// Accepting the not-registered prompt marks it as seen, which CheckForNews requires
			// before it shows a news flash, and then opens registration.
			PlayerPrefs.SetInt("MessageNotRegisteredDisplayedOK", 1);
			if( false == isNextPanelSet ) {
				isNextPanelSet = true;
				nextPanel = "Register";
				Invoke("GoToPanel", 0.20f);
			}
			break;
			//
		case eUserAction.NO_INTERNET:
			PlayerPrefs.SetInt("ProfileLoginOK", 0);
			break;
			//
		case eUserAction.QUIT_APP:
			Application.Quit();
			break;
		}
		currentAction = eUserAction.NULL;
	} // end OnPopupOkEvent()
	//
	public void OnPopupNoEvent() {
	} // end OnPopupNoEvent()
	//
	public void OnPopupCancelEvent() {
		// Any cancelled popup turns a FirstTimeUsingApp value of 1 into -1, which lets
		// CheckForNews show news flashes.
		if(PlayerPrefs.GetInt("FirstTimeUsingApp") == 1)
			PlayerPrefs.SetInt("FirstTimeUsingApp",-1);
		
		switch(currentAction) {
		case eUserAction.LOGIN:
			// Declining registration still counts as having seen the prompt.
			PlayerPrefs.SetInt("MessageNotRegisteredDisplayedOK", 1);
			break;
		}
		currentAction = eUserAction.NULL;
	}
	#endregion
	//
	
	//
	#region " ===== PRIVATE DATA MEMBERS ===== "
	private eUserAction 	currentAction;
	private int 			lastSelectedPack;
	/// <summary>
	/// Cleared in OnDisable, so the first Update after each re-enable runs CheckForCurrentUser
	/// again.
	/// </summary>
	private bool 			isCurrentUserChecked;	
	//
	private WWW 			CurWebRequest;
	//
	private bool 			isLoggingIn; 
	//
	private string			ServerURL = "http://doodle-server.example/ws/doodle/";
	#endregion
	//
	
	
	//
	#region " ===== ENABLE, DISABLE, START, RUN ===== "
	private void OnDisable() {
		if(isStartEventComplete) {
			GuiConstantsPanel.instance.HideOptionsButton();
			isCurrentUserChecked = false;
		}
	}
	//
	protected override void OnEnable() {
		base.OnEnable();
		//
		if(isStartEventComplete) {
			// The first enable comes before Start; on that pass Start runs PostStartSetup itself
			// when the main menu is the panel to show.
			PostStartSetup();
		}
	}
	//
	//
	protected override void Start() {
		
		PopupManager.instance.SetMenuState(eGuiState.NORMAL);
		
		// SoundOn: a missing key turns sound on, a negative value turns it off, and any other
		// value turns it on.
		if(	false == PlayerPrefs.HasKey("SoundOn") ) {
			MainMenuManager.instance.SetSoundOn(true);
		}
		else if( 0 > PlayerPrefs.GetInt("SoundOn") ) {
			MainMenuManager.instance.SetSoundOn(false);		
		}
		else {
			MainMenuManager.instance.SetSoundOn(true);
		}

		string profileName = PlayerPrefs.GetString("ProfileName");
		GuiConstantsPanel.instance.SetUserName( profileName, false );
		
		if(	
			
			string.Empty == PlayerPrefs.GetString( "DisplayThisMenuPanel" ) || 
			string.Empty == PlayerPrefs.GetString( "DisplayThisMenuPanel" ) ||
			"MainMenu" == PlayerPrefs.GetString( "DisplayThisMenuPanel" ) 
		) {
			// Runs when DisplayThisMenuPanel is empty or names the main menu; the key is then
			// emptied, so the same condition holds next time, and the panel fades in over 0.5 s.
			PostStartSetup();
			
			PlayerPrefs.SetString( "DisplayThisMenuPanel", string.Empty );
			//
			panelManager.BringIn("MainMenu");
			TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
		}
		
		base.Start();
	} // end Start()
	//
	private void PostStartSetup() {
		//
		btnNewsFeed.Hide(true);
		//
		// Check that news flash is available
		Invoke( "CheckForNews", 0.5f );
		//
		GuiConstantsPanel.instance.SetGuiConstants( GuiConstantsPanel.eMenuPanel.MAIN_MENU );
		//
		isLoggingIn = false;
	}
	#endregion
	//
	//
	//
	#region " ===== UPDATE ===== "
	void Update() {
		// Runs once per enable, on the first frame after enabling rather than inside OnEnable.
		if( false == isCurrentUserChecked ) {
			CheckForCurrentUser();
		}
		//
		if(isLoggingIn)
		{
			// Auto-login poll: only an exact TRUE# reply logs the user in, and any other text
			// leaves the login state as it was; a network error shows a warning and clears
			// ProfileLoginOK.
			if (CurWebRequest.isDone) {
				Debug.Log("LOGGIN IN - DONE");
				if( CurWebRequest.error != null ) {
					Debug.Log((CurWebRequest.error));
					PopupManager.instance.ShowMessageOk( this, TextManager.GetText("MSG_MAIN_MENU_WARNING_NO_DOODLE_COMM") );
					PlayerPrefs.SetInt("ProfileLoginOK", 0);
				} 
				else {
					string tempString = string.Empty;
					if( CurWebRequest.text == "TRUE#" ) {
						Debug.Log("LOGGIN IN - SUCCESS");
						//
						
						PlayerPrefs.SetInt("ProfileRegistrationOK", 1);
						PlayerPrefs.SetInt("ProfileLoginOK", 1);
						tempString = PlayerPrefs.GetString("ProfileName");
						GuiConstantsPanel.instance.SetUserName( tempString, true );
						
						Debug.Log("LOGGIN IN OK - THUMBNAIL ENABLED");
					}
				}
				//
			 	isLoggingIn = false;  
			}	
		}
	} // end Update()
	#endregion
	//
	#region " ===== USER REGISTRATION + LOGIN CHECKS ===== "
	private void CheckForCurrentUser() {
		// The flag is set first, so Update calls this only once per enable.
		isCurrentUserChecked = true;
		//
		string	profileName = PlayerPrefs.GetString("ProfileName");
		string	userEmail = PlayerPrefs.GetString("ProfileEmail");
		string	userPassword = PlayerPrefs.GetString("ProfilePassword");
		//
		bool isLoggedIn = false;
		if(1 == PlayerPrefs.GetInt("ProfileLoginOK")) {
			isLoggedIn = true;
		}
		//
		GuiConstantsPanel.instance.SetUserName( profileName, isLoggedIn );
		//
		if( string.Empty == profileName ) {
			// No stored name: the register prompt appears only while ProfileAutoLoginAttempted is
			// still 0, and every call sets that key to 1 at its end, so later calls only refresh
			// the header name.
			if(0 == PlayerPrefs.GetInt("ProfileAutoLoginAttempted")) {
				currentAction = eUserAction.LOGIN;
				PopupManager.instance.ShowMessageCancelOk(this, TextManager.GetText("MSG_MAIN_MENU_NOT_YET_REGISTERED"), 24);
			}
		}
		else if(false == isLoggedIn) {
			// Known but logged-out user: with a connection, it logs in with the stored email and
			// password unless a request is running or auto-login was already attempted; without
			// one, it shows a notice, under the same once-only rule.
			if( Application.internetReachability != NetworkReachability.NotReachable ) {
				if(false == isLoggingIn && 0 == PlayerPrefs.GetInt("ProfileAutoLoginAttempted")) {
					string webMessage = 			
						ServerURL +
						"ig_login.php?" +
						"&password=" + WWW.EscapeURL(userPassword) +
						"&username=" + WWW.EscapeURL(userEmail);
					//
				
				
					CurWebRequest = new WWW(webMessage);
				  	isLoggingIn = true;
				}
			}
			else {
				if( 0 == PlayerPrefs.GetInt("ProfileAutoLoginAttempted") ) {
					currentAction = eUserAction.NO_INTERNET;
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET") );
				}
			}
		}
		//
		PlayerPrefs.SetInt("ProfileAutoLoginAttempted", 1);
	}
	#endregion
	
	#region " ===== EVENT FUNCTIONS ===== "
	#region " ===== Paint, Story Buttons ===== "
	/// <summary>
	/// Resets LastContentPackItemIndex to -1 before opening the pictures panel; in help mode it
	/// shows help text instead.
	/// </summary>
	private void OnPaintEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
			PlayerPrefs.SetInt("LastContentPackItemIndex",-1);
			if( false == isNextPanelSet ) {
				isNextPanelSet = true;
				nextPanel = "Pictures";
				Invoke("GoToPanel", 0.20f);
			}
		}
		else {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_MAINMENU_PICTURES"));
		}
	} // end OnPaintEvent()
	//
	private void OnStoriesEvent() {
		// Same pattern as OnPaintEvent, leading to the stories panel.
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
			PlayerPrefs.SetInt("LastContentPackItemIndex",-1);
			if( false == isNextPanelSet ) {
				isNextPanelSet = true;
				nextPanel = "Stories";
				Invoke("GoToPanel", 0.20f);
			}
		}
		else {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_MAINMENU_STORIES"));
		}
	} // end OnStoriesEvent()
	#endregion
	//
	#region " ===== News Flash Buttons ===== "
	
	private void CheckForNews() {
		// Invoked 0.5 s after setup, then again every 1 s while NewsManager reports a status other
		// than 0 or 1; status 1 shows the button, while status 0 or no connection hides it.
		if( Application.internetReachability != NetworkReachability.NotReachable ) {
			// CHECK IF THERE IS NEWS AVAILABLE
			int newsStatus = NewsManager.instance.IsNewsAvailable();
			if( 1 == newsStatus ) {
				// A news version above the stored NewsFeedVersion gets the new-news look;
				// OnNewsFeedEvent stores the version once the user opens the feed.
				if( NewsManager.instance.GetNewsVersion() > PlayerPrefs.GetInt("NewsFeedVersion") ) {
					//
					btnNewsFeed.Copy( pfbBtnNewsFeedNew.GetComponent<UIButton>() );
				}
				else {
					btnNewsFeed.Copy( pfbBtnNewsFeedOld.GetComponent<UIButton>() );
				}
				
				// The callback is set after the Copy, so the button calls this panel's
				// OnNewsFeedEvent whatever the prefab holds.
				btnNewsFeed.scriptWithMethodToInvoke = this;
				btnNewsFeed.methodToInvoke = "OnNewsFeedEvent";
				btnNewsFeed.Hide(false);
				
				PlayerPrefs.SetString( "CompetitionThemePictures", NewsManager.instance.GetThemeDoodles() );
				PlayerPrefs.SetString( "CompetitionThemeStories", NewsManager.instance.GetThemeTales() );
				
				//
				if(	PlayerPrefs.GetInt("FirstTimeUsingApp") != 1 &&
					PlayerPrefs.GetInt("MessageNotRegisteredDisplayedOK") == 1 
				  ) {
					// CHECK FOR NEW SINGLE NEWS FLASH
					if( NewsManager.instance.IsNewsFlashAvailable() ) {
						// The flash version is saved before its text is read, so each version pops
						// up at most once, even when its text is empty.
						if(NewsManager.instance.GetNewsVersion_NewsFlash() >  PlayerPrefs.GetInt("NewsFlashVersion") ) {
							//
						
							PlayerPrefs.SetInt("NewsFlashVersion", NewsManager.instance.GetNewsVersion_NewsFlash() );
							string tempString = NewsManager.instance.GetNewsFlash();
							//
							if( string.Empty != tempString && string.Empty != tempString ) {
								PlayerPrefs.SetString("NewsFlashValue", tempString);
								OnNewsFlashEvent();
							}
						}
					}
				}
			} 
			else if( 0 != newsStatus) {
				Invoke( "CheckForNews", 1.0f );
			}
			else {
				btnNewsFeed.Hide(true);
			}
		}
		else {
			btnNewsFeed.Hide(true);
		}
	} // end CheckForNews()
	//
	private void OnNewsFeedEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
			//
			PlayerPrefs.SetInt("NewsFeedVersion", NewsManager.instance.GetNewsVersion() );
			//
			btnNewsFeed.Copy(pfbBtnNewsFeedOld.GetComponent<UIButton>());
			btnNewsFeed.scriptWithMethodToInvoke = this;
			btnNewsFeed.methodToInvoke = "OnNewsFeedEvent";
			//
			string tempString = NewsManager.instance.GetNews();
			// Opens the URL that NewsManager returns.
			Application.OpenURL( tempString );
		}
		else {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_MAINMENU_NEWS_FEED"));
		}
	}
	//
	private void OnNewsFlashEvent() {
		string tempString = string.Empty + PlayerPrefs.GetString("NewsFlashValue");
		PopupManager.instance.ShowMessageOk(this, tempString, 32);
	}
	#endregion
	//
	//
	//
	//
	#region " ===== Quit Button ===== "
	private void OnQuitAppEvent() {
		// Application.Quit runs only after the user confirms, in OnPopupOkEvent.
		currentAction = eUserAction.QUIT_APP;
		PopupManager.instance.ShowMessageCancelOk(this, "You are about to quit.\nTap the green tick to continue." );
	}
	#endregion
	//
	#endregion
}
