/*
 * Profile selection panel with three fixed slots. Each slot's handler first requires the stored
 * EULA acceptance flag and raises the EULA popup if it is missing. It then stores the slot number
 * 0, 1 or 2 as ViewingProfile and goes to Register or Login according to that slot's registration
 * flag. OK on the EULA popup goes straight to Register.
 */
using UnityEngine;

public class ProfilesPanel : GUIBasePanel, IPopupPanel
{
	public PopupMessageEULAPanel popupMsgEULAOkPanel;
	public UIButton btnProfile01;
	public UIButton btnProfile02;
	public UIButton btnProfile03;
	public SpriteText title;
	public SpriteText lblDoodleTalesAccess;
	public SpriteText lblInstructions;
	
	// ==============================
	//   PUBLIC FUNCTIONS
	// ==============================
	
	// IPopupPanel events
	public void OnPopupOkEvent()
	{
		// isNextPanelSet stops a second panel change from being scheduled once one is pending.
		if (isNextPanelSet == false)
		{
			isNextPanelSet = true;
			nextPanel = "Register";
			Invoke("GoToPanel", 0.2f);
		}
	}

	public void OnPopupNoEvent()
	{
	}

	public void OnPopupCancelEvent()
	{
	}
	
	protected override void OnEnable()
	{
		// Button labels are refreshed only after Start has run: each slot gets its default text,
		// which is replaced by the slot's stored name when that is not empty.
		if (isStartEventComplete == true)
		{
			GuiConstantsPanel.instance.ShowBackButton("Options");
			
			btnProfile01.Text = TextManager.GetText("MENU_BTN_PROFILE_1");
			btnProfile02.Text = TextManager.GetText("MENU_BTN_PROFILE_2");
			btnProfile03.Text = TextManager.GetText("MENU_BTN_PROFILE_3");
			
			// Slot one reads ProfileName with no number, while the others read Profile02Name and
			// Profile03Name.
			if(string.Empty != PlayerPrefs.GetString("ProfileName"))
			{
				btnProfile01.Text = PlayerPrefs.GetString("ProfileName");
			}
			if(string.Empty != PlayerPrefs.GetString("Profile02Name"))
			{
				btnProfile02.Text = PlayerPrefs.GetString("Profile02Name");
			}
			if(string.Empty != PlayerPrefs.GetString("Profile03Name"))
			{
				btnProfile03.Text = PlayerPrefs.GetString("Profile03Name");
			}
			GuiConstantsPanel.instance.ResetUserStatus();
		}
	}
	
	//========================================
	//	PROTECTED FUNCTIONS
	//========================================
	protected override void Start()
	{
		// The static labels are set once here; the button texts are set in OnEnable.
		title.Text = TextManager.GetText("MENU_TITLE_PROFILES");
		lblDoodleTalesAccess.Text = TextManager.GetText("MSG_PROFILES_ACCESS_DOODLE_TALES");
		lblInstructions.Text = TextManager.GetText("MSG_PROFILES_INSTRUCTIONS");
		
		base.Start();
	}
	
	void OnSelectProfile01Event()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PROFILES_CREATE_REGISTER_PROFILE"));
		}
		else
		{
			// Check EULA
			if (PlayerPrefs.GetInt("DoodleTalesEULAAccepted") != 1)
			{
				// Any value other than 1 counts as not accepted; the handler stops here and waits
				// for the popup.
				popupMsgEULAOkPanel.OnShowPanelEvent(this, string.Empty);
				return;
			}
			
			// Slot indexes start at zero: this slot is 0, the second is 1 and the third is 2.
			PlayerPrefs.SetInt("ViewingProfile", 0);
			// A registration flag of 0, which includes no stored value, sends the user to
			// Register; any other value sends them to Login.
			if (PlayerPrefs.GetInt("ProfileRegistrationOK") == 0)
			{
				// Go to Panel
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "Register";
					Invoke("GoToPanel", 0.2f);
				}
			}
			else
			{
				// Go to Panel
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "Login";
					Invoke("GoToPanel", 0.2f);
				}
			}
		}
	}
	
	void OnSelectProfile02Event()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PROFILES_CREATE_REGISTER_PROFILE"));
		}
		else
		{
			// Check EULA
			if (PlayerPrefs.GetInt("DoodleTalesEULAAccepted") != 1)
			{
				popupMsgEULAOkPanel.OnShowPanelEvent(this, string.Empty);
				return;
			}
			
			// Same flow as the first slot, with index 1 and the Profile02 keys.
			PlayerPrefs.SetInt("ViewingProfile", 1);
			if (PlayerPrefs.GetInt("Profile02RegistrationOK") == 0)
			{
				// Go to Panel
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "Register";
					Invoke("GoToPanel", 0.2f);
				}
			}
			else
			{
				// Go to Panel
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "Login";
					Invoke("GoToPanel", 0.2f);
				}
			}
		}
	}
	
	void OnSelectProfile03Event()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PROFILES_CREATE_REGISTER_PROFILE"));
		}
		else
		{
			// Check EULA
			if (PlayerPrefs.GetInt("DoodleTalesEULAAccepted") != 1)
			{
				popupMsgEULAOkPanel.OnShowPanelEvent(this, string.Empty);
				return;
			}
			
			// Same flow again, with index 2 and the Profile03 keys.
			PlayerPrefs.SetInt("ViewingProfile", 2);
			if (PlayerPrefs.GetInt("Profile03RegistrationOK") == 0)
			{
				// Go to Panel
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "Register";
					Invoke("GoToPanel", 0.2f);
				}
			}
			else
			{
				// Go to Panel
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "Login";
					Invoke("GoToPanel", 0.2f);
				}
			}
		}
	}
}
