/*
 * Options screen: it routes to the profile, tutorials and credits panels and toggles sound; in
 * help mode each button shows its help text instead of acting. The sound button's label holds the
 * toggle state: Start sets it from the SoundOn preference, and OnSetSoundStateEvent flips it
 * together with the sound setting. Panel changes go through isNextPanelSet and a GoToPanel call
 * delayed by 0.2 s, so repeated taps navigate only once.
 */
using UnityEngine; 

using FSLevelSharingTypes;

public class OptionsPanel : GUIBasePanel, IPopupPanel
{
	//
	#region " ===== PUBLIC DATA MEMBERS & ENUMS ===== "
	public UIButton 			btnXSoundOnOff;
	public UIStateToggleBtn 	btnSoundOnOff;
	#endregion
	//
	
	
	//
	#region " ===== { POPUP EVENTS } ===== "
	public void OnPopupOkEvent() {
	}
	//
	public void OnPopupNoEvent() {
	}
	//
	public void OnPopupCancelEvent() {
	}
	#endregion
	//
	#region " ===== PRIVATE DATA MEMBERS ===== "
	private float 				tooltipDelayTime;
	private bool 				ignoreInput;
	private float 				tooltipDelayMax = 0.35f;
	//
	#endregion
	//


	
	#region " ===== ENABLE, DISABLE, START RUN ===== "
	
	protected override void OnEnable()
	{
		// Later enables, after Start, switch the shared header to the options layout and hide the
		// toggle-style sound button.
		base.OnEnable();
		//
		if(isStartEventComplete)
		{
			//
			GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.OPTIONS);
			//
			btnSoundOnOff.Hide(true);
			//
		}
	} // end OnEnable()
	//
	//
	protected override void Start()
	{
		// A negative SoundOn means off, while a missing key reads as 0 and shows Sound On,
		// matching how the main menu applies the same key.
		if( 0 > PlayerPrefs.GetInt("SoundOn") ) {
			btnXSoundOnOff.Text = "Sound Off";
		}
		else {
			btnXSoundOnOff.Text = "Sound On";
		}
		
		base.Start();
	} // end Start()
	#endregion
	//
	#region " ===== { EVENT FUNCTIONS } ===== "
	//
	#region " ===== Profile ===== "
	private void OnProfileEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
			if( false == isNextPanelSet ) {
				isNextPanelSet = true;
				// Users without a registered profile go to registration, and everyone else goes to
				// the login panel.
				if(PlayerPrefs.GetInt("ProfileRegistrationOK") == 0) {
					nextPanel = "Register";
				}
				else {
					nextPanel = "Login";
				}
				Invoke("GoToPanel", 0.20f);
			}
		}
		else {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_OPTIONS_CREATE_PROFILE"));
		}
	} // end OnProfileEvent()
	#endregion
	//
	//
	//
	#region " ===== Achievements ===== "
	private void OnAchievementsEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
			// Offline, only a no-internet popup is shown.
			if( Application.internetReachability == NetworkReachability.NotReachable ) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"), 44);
				return;
			}
		}
		else {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_OPTIONS_ACHIEVEMENTS"));
		}
	} // end OnAchievementsEvent()
	#endregion
	//
	//
	//
	#region " ===== Tutorials ===== "
	private void OnTutorialsEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
			if( false == isNextPanelSet ) {
				isNextPanelSet = true;
				nextPanel = "Tutorials";
				Invoke("GoToPanel", 0.20f);
			}
		}
		else {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_OPTIONS_VIEW_TUTORIALS"));
		}
	} // end OnTutorialsEvent()
	#endregion
	//
	//
	//
	#region " ===== Credits ===== "
	private void OnCreditsEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
			if( false == isNextPanelSet ) {
				isNextPanelSet = true;
				nextPanel = "Credits";
				Invoke("GoToPanel", 0.20f);
			}
		}
		else {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_OPTIONS_VIEW_CREDITS"));
		}
	} // end OnCreditsEvent()
	#endregion
	//
	//
	//
	#region " ===== SoundOn/Off ===== "
	private void OnSetSoundStateEvent() {
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
			// The current label decides the new state, so the label and the sound setting have to
			// start out in agreement, as Start and the main menu arrange from the same preference.
			if(btnXSoundOnOff.Text == "Sound On")
			{
				btnXSoundOnOff.Text = "Sound Off";
				MainMenuManager.instance.SetSoundOn(false);
				//
			}
			else {
				btnXSoundOnOff.Text = "Sound On";
				MainMenuManager.instance.SetSoundOn(true);
			}
		}
		else {
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_OPTIONS_AUDIO_ON_OFF"));
		}
	} // end OnSetSoundStateEvent()
	#endregion
	//
	//
	#endregion
	//
}
