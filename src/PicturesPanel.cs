/*
 * Menu panel with three routes: start a new drawing in the paint scene, open the local drawing
 * gallery, or open the community gallery. Each button checks the popup manager's GUI state first;
 * in NORMAL it acts, and otherwise it shows the matching help text. Setup runs from Start when
 * this panel was named as the one to return to, and again on each later enable.
 */
using UnityEngine;

public class PicturesPanel : GUIBasePanel, IPopupPanel
{
	public PopupMessagePanel popupMsgOkPanel;
	public UIButton btnNewPicture;
	public UIButton btnGalleryPictures;
	public UIButton btnCommunityPictures;
	
	// ==============================
	//   PUBLIC FUNCTIONS
	// ==============================
	
	// IPopupPanel events
	public void OnPopupOkEvent()
	{
	}

	public void OnPopupNoEvent()
	{
	}

	public void OnPopupCancelEvent()
	{
	}
	
	public void OnNewPictureEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			// DisplayThisMenuPanel is set so that Start brings this panel back in when the user
			// returns from the paint scene.
			PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.EDIT_NEW_PICTURE);
			PlayerPrefs.SetString("DisplayThisMenuPanel", "Pictures");
			PlayerPrefs.SetString("LoadingSceneTarget", "PaintApp");
			Application.LoadLevel("Loading");
		}
		else
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PICTURES_CREATE_NEW_PIC"));
		}
	}
	
	public void OnGoToGalleryPicturesEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			if (isNextPanelSet == false)
			{
				isNextPanelSet = true;
				nextPanel = "PictureGallery";
				Invoke ("GoToPanel", 0.2f);
			}
		}
		else
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PICTURES_VIEW_PIC"));
		}
	}
	
	public void OnGoToCommunityPicturesEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			// The community gallery needs a network connection; without one, only a warning popup
			// is shown.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				// These two stored values are left for the community gallery panel to read.
				PlayerPrefs.SetString("NextPanelFunction", "CommunityPicturesGallery");
				PlayerPrefs.SetInt("CurrentCommunitySearch",(int)eCommunitySearch.VIEW_ALL_PICTURES);
				
				// Go to Panel
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "CommunityGallery";
					Invoke("GoToPanel", 0.2f);
				}
			}
			else
			{
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_MAIN_MENU_WARNING_NO_DOODLE_COMM"));
			}
		}
		else
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PICTURES_VIEW_COMMUNITY_PICS"));
		}
	}
	
	//========================================
	//	PROTECTED FUNCTIONS
	//========================================
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if (isStartEventComplete == true)
		{
			PostStartSetup();
		}
	}
	
	protected override void Start()
	{
		if (PlayerPrefs.GetString("DisplayThisMenuPanel") == "Pictures")
		{
			// Setup was never called in this instance.
			PostStartSetup();			
			
			panelManager.BringIn("Pictures");
			TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
		}
		
		base.Start();
	}
	
	private void PostStartSetup ()
	{
		GuiConstantsPanel.instance.ShowBackButton("MainMenu");
		GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.DRAWINGS);
		PlayerPrefs.SetString("MainMenuMode", "Pictures");
		GuiConstantsPanel.instance.ResetUserStatus();
		
		// Clears the rating-popup flag whenever this panel is set up.
		if (PlayerPrefs.GetInt("ShowITunesAppRatingPopup") == 1)
		{
			PlayerPrefs.SetInt("ShowITunesAppRatingPopup", 0);
		}
	}
}
