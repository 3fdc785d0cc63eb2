/*
 * Sets the shared screen furniture for a given menu panel: the background texture, logos,
 * character sprites, arrows, speech bubble text and the help, options and back buttons. Callers
 * pass an eMenuPanel to SetGuiConstants, which applies one fixed layout and records in targetPanel
 * the panel name that the back or options button will later pass to mainPanelManager.BringIn. Only
 * one of the back and options buttons is shown at a time, because showing either hides the other,
 * and both rewrite targetPanel. The button handlers do nothing while IsButtonDeactivateOn is set.
 * In any PopupManager state other than NORMAL, the options and back handlers show help text
 * instead of navigating.
 */
using UnityEngine;
using System;
//===============================================================================
//===============================================================================
	public class GuiConstantsPanel : MonoBehaviour
	{
		#region kEvents
	public delegate void	GuiConstantsEventHandler();
	/// <summary>
	/// While any handler is subscribed, OnBackEvent invokes it instead of bringing in targetPanel,
	/// so subscribers replace the default back navigation.
	/// </summary>
	public static event GuiConstantsEventHandler BackBtnTriggered;
		#endregion

		#region kEnums
	/// <summary>
	/// Passed to SetGuiConstants; NULL and PROFILE have no case there and fall to default, so only
	/// the shared reset at the top of that method is applied.
	/// </summary>
	public enum eMenuPanel : int
	{
		NULL,
		
		MAIN_MENU,
		DRAWINGS,
		MY_DRAWINGS,
		COMMUNITY_DRAWINGS,
		STORIES,
		MY_STORIES,
		STORY_EDITOR,
		COMMUNITY_STORIES,
		COMMUNITY_SEARCH_DRAWINGS,
		COMMUNITY_SEARCH_STORIES,
		OPTIONS,
		PROFILE,
		REGISTER,
		LOGIN,
		TUTORIALS,
		CREDITS,
		
		VIEWING_GALLERY
	}
		#endregion
		
		#region kConstants
	/// <summary>
	/// Assigned in OnEnable, so it refers to whichever instance was enabled most recently.
	/// </summary>
	public static GuiConstantsPanel instance;
		#endregion
		
		#region kTomGatesSprites
	/// <summary>
	/// Chooses which entries of tomGateSprites ShowTomGates shows; NULL hides them all, and several
	/// values map to the same sprite-name fragment.
	/// </summary>
	enum eTomGatesSprite : int
	{
		NULL,
		
		TOM_MAIN_MENU,
		TOM_DRAWINGS,
		TOM_MY_DRAWINGS,
		TOM_COMMUNITY_DRAWINGS,
		TOM_STORIES,
		TOM_MY_STORIES,
		TOM_COMMUNITY_STORIES,
		TOM_COMMUNITY_SEARCH,
		TOM_OPTIONS,
		TOM_PROFILE,
		TOM_REGISTER,
		TOM_LOGIN,
		TOM_TUTORIALS,
		TOM_CREDITS
	}
		#endregion
		
		#region kComponents
	public UIPanelManager mainPanelManager;
	public SimpleSprite background;
	public SimpleSprite foreground;
	public PackedSprite logoLarge;
	public PackedSprite logoCornerUpper;
	public PackedSprite logoCornerLower;
	public PackedSprite logoCornerLowerExit;
	public UIStateToggleBtn btnHelp;
	public UIButton btnOptions;
	public UIButton btnBack;
	public PackedSprite speechBubble01;
	public PackedSprite speechBubble02;
	public SpriteText lblSpeechBubble;
	/// <summary>
	/// Matched by GameObject name substring in ShowTomGates, so a sprite is only ever shown if its
	/// name contains one of the fragments listed there, such as "MainMenu" or "Options".
	/// </summary>
	public PackedSprite[] tomGateSprites;
	public PackedSprite arrow01;
	public PackedSprite arrow02;
	public PackedSprite arrow03;
	/// <summary>
	/// Background textures picked per panel in SetGuiConstants: bg01 for the main menu and gallery
	/// view, bg02 for the drawing panels, and bg04 for stories, options and account panels.
	/// </summary>
	public Texture2D bg01;
	public Texture2D bg02;
	public Texture2D bg03;
	public Texture2D bg04;
		#endregion
		
		#region kMembers
		/// <summary>
		/// Panel name that OnBackEvent or OnOptionsEvent brings in; ShowBackButton stores its
		/// argument, ShowOptionsButton stores "Options", HideBackButton clears it, and an empty
		/// value makes the default back path navigate nowhere.
		/// </summary>
		private string targetPanel = string.Empty;
		/// <summary>
		/// When true, OnHelpEvent, OnOptionsEvent and OnBackEvent return immediately.
		/// </summary>
		private bool isButtonDeactivateOn = false;
		
		// position for lblSpeechBubble
		private Vector3 posLblSpeechBubble01 = Vector3.zero;
		/// <summary>
		/// Both are filled in Awake; the 01 position is used with speechBubble01 layouts and the 02
		/// position with speechBubble02 layouts.
		/// </summary>
		private Vector3 posLblSpeechBubble02 = Vector3.zero;
		#endregion

		#region kProperties
	/// <summary>
	/// Write-only, so other code can switch button handling off and on but cannot read the current
	/// state here.
	/// </summary>
	public bool IsButtonDeactivateOn
	{
		set
		{
			isButtonDeactivateOn = value;
		}
	}
		#endregion
		
		#region kPublicInterfaces
	public void SetUserName(string name, bool isLoggedIn)
	{
	}
	
	/// <summary>
	/// The help button is shown and the label is unhidden at size 18 before the switch, so a size
	/// override from the previous call (24 on MAIN_MENU, 16 on MY_STORIES) never carries over. Each
	/// case then sets every logo, the sprites, arrows, one corner button, the bubble and the label
	/// text and position.
	/// </summary>
	public void SetGuiConstants(eMenuPanel menuPanel)
	{
		// Always show the help button except in certain menu panel(s)
		ShowHelpButton();
		
		lblSpeechBubble.Hide(false);
		lblSpeechBubble.SetCharacterSize(18);
		
		switch(menuPanel)
		{
			case eMenuPanel.MAIN_MENU:
				background.SetTexture(bg01);
				foreground.Hide(false);
				logoLarge.Hide(false);
				logoCornerUpper.Hide(true);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(false);
				ShowTomGates(eTomGatesSprite.TOM_MAIN_MENU);
				ShowArrows(true, true, true);
				// ShowOptionsButton hides the back button and sets targetPanel to "Options", so
				// the main menu is the only layout here whose corner button leads forward rather
				// than back.
				ShowOptionsButton();
				speechBubble01.Hide(false);
				speechBubble02.Hide(true);
				lblSpeechBubble.SetCharacterSize(24);
				// The stored name is used only when the registration flag equals 1 and the name
				// key exists and is non-empty, giving "Hi there, <name>!"; a missing flag, a flag
				// other than 1, a missing key or an empty name all give "Hi there!".
				if(PlayerPrefs.HasKey("ProfileRegistrationOK") && PlayerPrefs.GetInt("ProfileRegistrationOK") == 1 )
				{
					if(PlayerPrefs.HasKey("ProfileName"))
					{
						if(PlayerPrefs.GetString("ProfileName") != string.Empty)
							lblSpeechBubble.Text = "Hi there, " + PlayerPrefs.GetString("ProfileName") + "!";
						else
							lblSpeechBubble.Text = "Hi there!";
					}
					else
						lblSpeechBubble.Text = "Hi there!";
				}
				else
				{
					lblSpeechBubble.Text = "Hi there!";
				}
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble01;
				Dbug.log("{0}", posLblSpeechBubble01);
				break;
				
			case eMenuPanel.DRAWINGS:
				background.SetTexture(bg02);
				foreground.Hide(false);
				logoLarge.Hide(false);
				logoCornerUpper.Hide(true);
				logoCornerLower.Hide(false);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_DRAWINGS);
				ShowArrows(true, true, true);
				// The back target is a panel name string for mainPanelManager.BringIn, not an
				// eMenuPanel value; DRAWINGS returns to "MainMenu", while MY_DRAWINGS below
				// returns to "Pictures".
				ShowBackButton("MainMenu");
				speechBubble01.Hide(false);
				speechBubble02.Hide(true);
				lblSpeechBubble.Text = "Would you like to have a go at colouring in my excellent doodles?";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble01;
				break;
				
			case eMenuPanel.MY_DRAWINGS:
				background.SetTexture(bg02);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_DRAWINGS);
				ShowArrows(false, false, false);
				ShowBackButton("Pictures");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "Here's all the excellent drawings you've done so far";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			case eMenuPanel.COMMUNITY_DRAWINGS:
				background.SetTexture(bg02);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_DRAWINGS);
				ShowArrows(false, false, false);
				ShowBackButton("Pictures");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "Take a look through everyone's doodles.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			case eMenuPanel.COMMUNITY_SEARCH_DRAWINGS:
				background.SetTexture(bg02);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_COMMUNITY_SEARCH);
				ShowArrows(false, false, false);
				ShowBackButton("CommunityGallery");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "You can search for everyone's drawings and stories on this page.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			case eMenuPanel.STORIES:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(false);
				logoCornerUpper.Hide(true);
				logoCornerLower.Hide(false);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_STORIES);
				ShowArrows(true, true, true);
				ShowBackButton("MainMenu");
				speechBubble01.Hide(false);
				speechBubble02.Hide(true);
				lblSpeechBubble.Text = "Hey there! Have you looked at everyone's brilliant stories?";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble01;
				break;
				
			case eMenuPanel.MY_STORIES:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_STORIES);
				ShowArrows(false, false, false);
				ShowBackButton("Stories");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "You can upload your genius stories along with everyone else's by clicking the Upload button.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				// Set after the text so this longer message uses 16 instead of the default 18; the
				// next call resets it.
				lblSpeechBubble.SetCharacterSize(16);
				break;
				
			case eMenuPanel.STORY_EDITOR:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_STORIES);
				ShowArrows(false, false, false);
				ShowBackButton("StoryGallery");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "You can preview your page using the play button.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			case eMenuPanel.COMMUNITY_STORIES:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_STORIES);
				ShowArrows(false, false, false);
				ShowBackButton("Stories");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "You can view a story by pressing the 'Read' button.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			case eMenuPanel.COMMUNITY_SEARCH_STORIES:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_COMMUNITY_SEARCH);
				ShowArrows(false, false, false);
				ShowBackButton("CommunityGallery");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "You can search for everyone's drawings and stories on this page.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			case eMenuPanel.OPTIONS:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(false);
				logoCornerUpper.Hide(true);
				logoCornerLower.Hide(false);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_OPTIONS);
				ShowArrows(true, true, true);
				ShowBackButton("MainMenu");
				speechBubble01.Hide(false);
				speechBubble02.Hide(true);
				lblSpeechBubble.Text = "There are lots of great tips 'n tricks below.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble01;
				break;
				
			case eMenuPanel.REGISTER:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(false);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_DRAWINGS);
				ShowArrows(false, false, false);
				ShowBackButton("MainMenu");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "Just enter your details below and click the Register button.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			case eMenuPanel.LOGIN:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(false);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_DRAWINGS);
				ShowArrows(false, false, false);
				ShowBackButton("MainMenu");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "Here are your profile details.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			case eMenuPanel.CREDITS:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_DRAWINGS);
				ShowArrows(false, false, false);
				ShowBackButton("Options");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "Here are the amazing people who helped me make my doodle app.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			// Hides the furniture, the help button and the label. HideBackButton also clears
			// targetPanel, and this case does not change the options button.
			case eMenuPanel.VIEWING_GALLERY:
				background.SetTexture(bg01);
				foreground.Hide(true);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(true);
				logoCornerLower.Hide(true);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.NULL);
				ShowArrows(false, false, false);
				HideBackButton();
				HideHelpButton();
				speechBubble01.Hide(true);
				speechBubble02.Hide(true);
				lblSpeechBubble.Hide(true);
				break;
				
			case eMenuPanel.TUTORIALS:
				background.SetTexture(bg04);
				foreground.Hide(false);
				logoLarge.Hide(true);
				logoCornerUpper.Hide(false);
				logoCornerLower.Hide(false);
				logoCornerLowerExit.Hide(true);
				ShowTomGates(eTomGatesSprite.TOM_MY_DRAWINGS);
				ShowArrows(false, false, false);
				ShowBackButton("Options");
				speechBubble01.Hide(true);
				speechBubble02.Hide(false);
				lblSpeechBubble.Text = "Get tips 'n tricks on how to make drawings and stories here.";
				lblSpeechBubble.transform.localPosition = posLblSpeechBubble02;
				break;
				
			// NULL and PROFILE reach here, leaving the previous layout in place apart from the
			// shared reset above the switch.
			default:
				break;
		}
	}
	
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so any non-zero ProfileLoginOK counts as
	/// logged in and a missing key counts as logged out; GetString likewise yields an empty name
	/// when the key is absent.
	/// </summary>
	public void ResetUserStatus()
	{
		string nickname = string.Empty;
		bool isLogin = false;
		nickname = PlayerPrefs.GetString("ProfileName");
		if(PlayerPrefs.GetInt("ProfileLoginOK") != 0)
			isLogin = true;
		SetUserName(nickname, isLogin);
	}

	/// <summary>
	/// Affects only the label text, not the speechBubble01 or speechBubble02 sprites behind it.
	/// </summary>
	public void DisplayUserStatus(bool isVisible)
	{
		if(isVisible)
			lblSpeechBubble.Hide(false);
		else
			lblSpeechBubble.Hide(true);
	}
	
	/// <summary>
	/// Hides the options button first so the two are never visible together; the null check lets
	/// btnBack be unassigned, but targetPanel is still updated.
	/// </summary>
	public void ShowBackButton(string target)
	{
		HideOptionsButton();
		if(null != btnBack)
		{
			btnBack.Hide(false);
			btnBack.enabled = true;
		}
		targetPanel = target;
	}
	
	public void HideBackButton()
	{
		if(null != btnBack)
		{
			btnBack.Hide(true);
			btnBack.enabled = false;
			// On hide the button is also moved to a fixed world position, the same point
			// HideOptionsButton uses for btnOptions.
			btnBack.transform.position = new Vector3(-400.0f, 255.0f, 0.0f);
		}
		targetPanel = string.Empty;
	}
	
	/// <summary>
	/// Calls HideBackButton, which clears targetPanel, and then sets it to "Options", so the order
	/// of these two steps matters.
	/// </summary>
	public void ShowOptionsButton()
	{
		HideBackButton();
		if(null != btnOptions)
		{
			btnOptions.Hide(false);
			btnOptions.enabled = true;
		}
		targetPanel = "Options";
	}
	
	public void HideOptionsButton()
	{
		if(null != btnOptions)
		{
			btnOptions.Hide(true);
			btnOptions.enabled = false;
			btnOptions.transform.position = new Vector3(-400.0f, 255.0f, 0.0f);
		}
	}
	
	public void ShowHelpButton()
	{
		if(null != btnHelp)
		{
			btnHelp.Hide(false);
			btnHelp.enabled = true;
		}
	}
	
	public void HideHelpButton()
	{
		if(null != btnHelp)
		{
			btnHelp.Hide(true);
			btnHelp.enabled = false;
			// The help button is moved to its own fixed position, different from the one used for
			// the back and options buttons.
			btnHelp.transform.position = new Vector3(-245.0f, 250.0f, 0.0f);
		}
	}
		#endregion
		
		#region kEventHandlers
		// =============================================================
		// Event Handlers
		// =============================================================
	void Awake()
	{
		// Assigned in Awake, which runs before OnEnable and therefore before any SetGuiConstants
		// call that copies them into the label's localPosition.
		posLblSpeechBubble01 = new Vector3(252, 308, 0);
		posLblSpeechBubble02 = new Vector3(-120, 315, 0);
	}
	
	void OnEnable()
	{
		// Unlike ShowBackButton and ShowOptionsButton, these lines have no null checks, so
		// btnOptions and btnBack must be assigned. Both start hidden and disabled until
		// SetGuiConstants picks one.
		instance = this;
		btnOptions.Text = "Options";
		btnBack.Text = "Back";
		btnBack.Hide(true);
		btnBack.enabled = false;
		btnOptions.Hide(true);
		btnOptions.enabled = false;
	}
	
	void Start()
	{
	}
	
	/// <summary>
	/// Always forwards to PopupManager. The intro message is shown only while
	/// HelpStateNeverActivated reads 0 (including when the key is missing), and then the key is set
	/// to 1 so later clicks skip it.
	/// </summary>
	void OnHelpEvent()
	{
		if(isButtonDeactivateOn)
			return;
		
		PopupManager.instance.OnHelpEvent();
		if(PlayerPrefs.GetInt("HelpStateNeverActivated") == 0)
		{
			PopupManager.instance.ShowHelpOk(null, TextManager.GetText("HELP_GUICONSTANTS_INTRO_HELP_MESSAGE"), 28.0f);
			PlayerPrefs.SetInt("HelpStateNeverActivated", 1);
		}
	}
	
	void OnOptionsEvent()
	{
		if(isButtonDeactivateOn)
			return;
		
		// In the NORMAL state this navigates to targetPanel, which is "Options" while this button
		// is visible; in any other state it shows an explanation of the button instead.
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			mainPanelManager.BringIn(targetPanel);
		}
		else
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_GUICONSTANTS_OPTIONS_MENU"));
		}
	}
	
	void OnBackEvent()
	{
		if(isButtonDeactivateOn)
			return;
		
		// In the NORMAL state, a subscribed BackBtnTriggered handler takes priority. Otherwise the
		// preference is cleared and targetPanel is brought in, but only if it is non-empty and
		// mainPanelManager is assigned.
		if(PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			if(null != BackBtnTriggered)
			{
				BackBtnTriggered();
			}
			else
			{
				PlayerPrefs.SetString("DisplayThisMenuPanel", string.Empty);
				if(string.Empty != targetPanel)
				{
					if(null != mainPanelManager)
						mainPanelManager.BringIn(targetPanel);
					else
						Dbug.log("GuiConstantsPanel->OnBackEvent: mainPanelManager == NULL");
				}
			}
			// Runs after both branches, so DisplayThisMenuPanel is also cleared when a
			// BackBtnTriggered subscriber handled the click.
			PlayerPrefs.SetString("DisplayThisMenuPanel", string.Empty);
		}
		else
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_GUICONSTANTS_PREVIOUS_MENU"));
		}
	}
		#endregion
		
		#region kPrivateInterfaces
	/// <summary>
	/// NULL hides every sprite and returns early. Any other value maps to a name fragment, and
	/// every sprite whose name contains it is shown while the rest are hidden. For example,
	/// TOM_CREDITS and TOM_OPTIONS both map to "Options", and TOM_COMMUNITY_SEARCH maps to
	/// "CommStories".
	/// </summary>
	void ShowTomGates(eTomGatesSprite tomType)
	{
		// Hide all Tom gates
		if(eTomGatesSprite.NULL == tomType)
		{
			foreach(PackedSprite spr in tomGateSprites)
			{
				spr.Hide(true);
			}
			return;
		}
		
		// WARNING: This is a dangerous string compare. 
		// If the PackedSprite is renamed, this code will have problems.
		string strContains = string.Empty;
		switch(tomType)
		{
			case eTomGatesSprite.TOM_MAIN_MENU:
				strContains = "MainMenu";
				break;
				
			case eTomGatesSprite.TOM_DRAWINGS:
				strContains = "Pictures";
				break;
				
			case eTomGatesSprite.TOM_STORIES:
				strContains = "Tales";
				break;
				
			case eTomGatesSprite.TOM_OPTIONS:
			case eTomGatesSprite.TOM_PROFILE:
			case eTomGatesSprite.TOM_REGISTER:
			case eTomGatesSprite.TOM_LOGIN:
			case eTomGatesSprite.TOM_TUTORIALS:
			case eTomGatesSprite.TOM_CREDITS:
				strContains = "Options";
				break;
				
			case eTomGatesSprite.TOM_MY_DRAWINGS:
				strContains = "MyDrawings";
				break;
				
			case eTomGatesSprite.TOM_COMMUNITY_DRAWINGS:
				strContains = "CommDrawings";
				break;
				
			case eTomGatesSprite.TOM_MY_STORIES:
				strContains = "MyStories";
				break;
				
			case eTomGatesSprite.TOM_COMMUNITY_STORIES:
			case eTomGatesSprite.TOM_COMMUNITY_SEARCH:
				strContains = "CommStories";
				break;
		}
		
		// WARNING: fragile string compare here
		foreach(PackedSprite spr in tomGateSprites)
		{
			if(spr.transform.name.Contains(strContains))
				spr.Hide(false);
			else
				spr.Hide(true);
		}
	}
	
	/// <summary>
	/// Each flag controls one arrow independently, though every call in SetGuiConstants passes all
	/// true or all false.
	/// </summary>
	void ShowArrows(bool show1stArrow, bool show2ndArrow, bool show3rdArrow)
	{
		if(show1stArrow)
			arrow01.Hide(false);
		else
			arrow01.Hide(true);
		
		if(show2ndArrow)
			arrow02.Hide(false);
		else
			arrow02.Hide(true);
		
		if(show3rdArrow)
			arrow03.Hide(false);
		else
			arrow03.Hide(true);
	}
		#endregion
}
//===============================================================================
// EOF
//===============================================================================
