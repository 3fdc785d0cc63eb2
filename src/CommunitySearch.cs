/*
 * Lets the user pick a community search for pictures or stories, records the chosen search kind
 * and any author name in PlayerPrefs, and then brings in the CommunityGallery panel. Picture or
 * story mode comes from the NextPanelFunction preference, which is read on each enable and on each
 * button tap. Direct searches reach the gallery after a short Invoke delay through the base class
 * GoToPanel. Month and rating searches first open a popup and move on only from OnPopupOkEvent.
 * The isSearchActive flag and the inherited isNextPanelSet flag keep repeated taps from starting
 * more than one search or transition.
 */
using System;
using UnityEngine;
using System.Text;

public class CommunitySearch : GUIBasePanel, IPopupPanel
{
	/// <summary>
	/// The first and last author labels and fields are shown only in story mode when the current
	/// story is chained; the any-author pair is never hidden here.
	/// </summary>
	public SpriteText lblAnyAuthor;
	public SpriteText lblFirstAuthor;
	public SpriteText lblLastAuthor;
	
	/// <summary>
	/// All three fields are cleared each time the panel is enabled again after Start, so a previous
	/// name does not carry over into a new search.
	/// </summary>
	public UITextField txtAnyAuthorSearch;
	public UITextField txtFirstAuthorSearch;
	public UITextField txtLastAuthorSearch;
		
	//Search sent into server has do be done within the popup
	//OK button functions, because the user might choose not
	//to search.  So we have to store the currently chosen search
	//function, and use the server when the user hits 'OK'
	private eUserAction currentAction;
	/// <summary>
	/// Set when a search starts and cleared in OnEnable or when a popup is cancelled, so a second
	/// tap cannot start another search meanwhile.
	/// </summary>
	private bool isSearchActive;
		
	/// <summary>
	/// NULL means no popup search is pending, and OnPopupOkEvent then does nothing except reset the
	/// action.
	/// </summary>
	private enum eUserAction {
		NULL,
		DATE_SEARCH,
		RATINGS_SEARCH
		
	}
	
    #region IPopupPanel Methods
    /// <summary>
    /// Only a pending month or ratings action makes OK move on to the gallery; with any other
    /// action, NULL included, only the reset below runs.
    /// </summary>
    public void OnPopupOkEvent() {
		switch (currentAction) {
	    	case eUserAction.DATE_SEARCH:
	    	case eUserAction.RATINGS_SEARCH:
				panelManager.BringIn("CommunityGallery");
				break;
			default:
				break;
		}
		// isSearchActive stays true after OK, so no further search can start here until OnEnable
		// runs again.
		currentAction = eUserAction.NULL;
	}
    
	public void OnPopupNoEvent() {
	}
    
	/// <summary>
	/// Cancelling clears the pending action and releases isSearchActive, so any search button can
	/// be tapped again.
	/// </summary>
	public void OnPopupCancelEvent() {
		currentAction = eUserAction.NULL;
		isSearchActive = false;
	}
	#endregion
	
	protected override void OnEnable() 
    {
		base.OnEnable();
        
        // Unity calls OnEnable before Start on the first activation, so this block runs only on
        // later enables, once the base Start has set the flag.
        if (isStartEventComplete)
        {
			txtAnyAuthorSearch.Text = string.Empty;
			txtFirstAuthorSearch.Text = string.Empty;
			txtLastAuthorSearch.Text = string.Empty;
            
			// Leaving the panel and coming back is what releases a search that was started and not
			// cancelled.
			isSearchActive = false;
			
			
			// In picture mode only the any-author search applies, so the first and last author
			// inputs are hidden.
			if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
	            GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.COMMUNITY_SEARCH_DRAWINGS);
				lblFirstAuthor.Hide(true);
				lblLastAuthor.Hide(true);
				txtFirstAuthorSearch.Hide(true);
				txtLastAuthorSearch.Hide(true);
			}
			else {
	            GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.COMMUNITY_SEARCH_STORIES);
				// The chained flag decides the story layout. For example, 0 hides the first and
				// last author inputs, and 1 or any other value shows them.
				if (PlayerPrefs.GetInt("IsCurrentStoryChained") == 0) {
					lblFirstAuthor.Hide(true);
					lblLastAuthor.Hide(true);
					txtFirstAuthorSearch.Hide(true);
					txtLastAuthorSearch.Hide(true);
				}
				else {
					lblFirstAuthor.Hide(false);
					lblLastAuthor.Hide(false);
					txtFirstAuthorSearch.Hide(false);
					txtLastAuthorSearch.Hide(false);
				}
			}
		}
	}
	
	protected override void Start() 
    {
		base.Start();

        return;
	}

	#region Button Events
	/// <summary>
	/// Every button handler follows the same pattern. Outside the NORMAL GUI state a tap shows help
	/// for that button instead of searching.
	/// </summary>
	private void OnAllTimeTop20Event() {

        if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
		    // A search already started blocks this tap until the popup is cancelled or the panel
		    // is enabled again.
		    if (isSearchActive) {
				return;
			}
			
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				return;
			}
			// The flag is set only after the connectivity check passes, so a no-internet message
			// leaves every button usable.
			isSearchActive = true;
			
            if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.ALL_TIME_TOP_20_PICTURES);
			}
			else {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.ALL_TIME_TOP_20_STORIES);
			}
			
			// The flag stays set until GoToPanel runs, so a second tap during the delay cannot
			// queue another transition.
			if(!isNextPanelSet)
			{
				isNextPanelSet = true;
				nextPanel = "CommunityGallery";
				// GoToPanel runs 0.2 seconds later and brings in whatever nextPanel holds at that
				// time.
				Invoke("GoToPanel", .2f);
			}
		}
		else {
			if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_TOP20_PICS_ALLTIME"));
			}
			else {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_TOP20_STORIES_ALLTIME"));
			}
		}
			
	}
	
	private void OnPrevMonthsTop20Event() {

        if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
		    if (isSearchActive) {
				return;
			}
			
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				return;
			}
			isSearchActive = true;
			
			// The action is kept because the gallery is reached only when the user confirms the
			// popup, through OnPopupOkEvent.
			currentAction = eUserAction.DATE_SEARCH;
			PopupManager.instance.ShowSearchPrevMonthPanel(this);
        }
		else {
			if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_TOP20_PICS_IN_A_MONTH"));
			}
			else {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_TOP20_STORIES_IN_A_MONTH"));
			}
		}
 	}

	/// <summary>
	/// This handler mirrors the month search: it opens the ratings popup and leaves the move to the
	/// gallery to OnPopupOkEvent.
	/// </summary>
	private void OnRatedSearchEvent() {

        if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
		    if (isSearchActive) {
				return;
			}
			
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				return;
			}
			isSearchActive = true;
			
			currentAction = eUserAction.RATINGS_SEARCH;
			PopupManager.instance.ShowSearchRatingsPanel(this);
        }
		else {
			if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_PICS_STAR_RATING"));
			}
			else {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_STORIES_STAR_RATING"));
			}
		}
	}

	private void OnThisMonthsTop20Event() {

        if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
		    if (isSearchActive) {
				return;
			}
			
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				return;
			}
			isSearchActive = true;
			
			
            if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.THIS_MONTHS_TOP_20_PICTURES);
			}
			else {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.THIS_MONTHS_TOP_20_STORIES);
			}
			
			if (!isNextPanelSet) 
			{
				isNextPanelSet = true;
				nextPanel = "CommunityGallery";
				Invoke("GoToPanel", .2f);
			}
		}
		else {
			if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_PICS_TOP20_THIS_MONTH"));
			}
			else {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_STORIES_TOP20_THIS_MONTH"));
			}
			
		}

 	}

	/// <summary>
	/// Searches by one author name in either mode. Unlike the top-20 buttons, it has no help
	/// branch, so in any non-NORMAL state a tap does nothing.
	/// </summary>
	private void OnAnyAuthorSearchEvent() {

        if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
		    if (isSearchActive) {
				return;
			}

			if (Application.internetReachability == NetworkReachability.NotReachable) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				return;
			}

			string anyAuthor = txtAnyAuthorSearch.Text;

			// Only an exactly empty field is rejected here. A field of a single space passes this
			// check and is caught by the no-spaces check below.
			if (string.Empty == anyAuthor) {
				if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_DOODLES_VALID_USERNAME"));
				}
				else {
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_TALES_VALID_USERNAME"));
				}
				return;
			}

			if (anyAuthor.Contains(" ")) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_SEARCH_USERNAME_NO_SPACES"));
				return;
			}
			
			
			// The flag is set only after the name passes both checks, so a rejected name leaves
			// the buttons usable for another try.
			isSearchActive = true;

            if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.USER_NAME_PICTURES);
			}
			else {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.USER_NAME_STORIES);
			}

			// The name is stored next to the search kind, so both are in PlayerPrefs before the
			// gallery panel is brought in.
			PlayerPrefs.SetString("CommunitySearchUserName", anyAuthor);

			if (!isNextPanelSet) {
				isNextPanelSet = true;
				nextPanel = "CommunityGallery";
				Invoke("GoToPanel", .2f);
			}
		}
	}

	/// <summary>
	/// Story-only search. The search kind is fixed to FIRST_AUTHOR_STORIES, and the empty-name
	/// message always uses the tales text.
	/// </summary>
	private void OnFirstAuthorSearchEvent() {

        if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
		    if (isSearchActive) {
				return;
			}
			
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				return;
			}
			
			string firstAuthor = txtFirstAuthorSearch.Text;

			if (string.Empty == firstAuthor) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_TALES_VALID_USERNAME"));
				return;
			}
			if (firstAuthor.Contains(" ")) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_SEARCH_USERNAME_NO_SPACES"));
				return;
			}
			
			isSearchActive = true;

			PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.FIRST_AUTHOR_STORIES);
			PlayerPrefs.SetString("CommunitySearchUserName", firstAuthor);

			if (!isNextPanelSet) {
				isNextPanelSet = true;
				nextPanel = "CommunityGallery";
				Invoke("GoToPanel", .2f);
			}
			
		}
 	}

	/// <summary>
	/// Same checks as the first-author search, but it stores LAST_AUTHOR_STORIES as the search
	/// kind.
	/// </summary>
	private void OnLastAuthorSearchEvent() {

        if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
		    if (isSearchActive) {
				return;
			}

			if (Application.internetReachability == NetworkReachability.NotReachable) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				return;
			}
			
			string lastAuthor = txtLastAuthorSearch.Text;

			if (string.Empty == lastAuthor) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_TALES_VALID_USERNAME"));
				return;
			}
			if (lastAuthor.Contains(" ")) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_SEARCH_USERNAME_NO_SPACES"));
				return;
			}
			isSearchActive = true;

			PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.LAST_AUTHOR_STORIES);
			PlayerPrefs.SetString("CommunitySearchUserName", lastAuthor);

			if (!isNextPanelSet) {
				isNextPanelSet = true;
				nextPanel = "CommunityGallery";
				Invoke("GoToPanel", .2f);
			}
		}
 	}

	/// <summary>
	/// Needs no input or popup and goes straight to the gallery with the winners search for the
	/// current mode.
	/// </summary>
	private void OnWinnersSearchEvent() {

        if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL) {
		    if (isSearchActive) {
				return;
			}  

			if (Application.internetReachability == NetworkReachability.NotReachable) {
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_NO_INTERNET"));
				return;
			}

			isSearchActive = true;
			
			
            if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.TOP_20_WINNING_PICTURES);
			}
			else {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.TOP_20_WINNING_STORIES);
			}

			if (!isNextPanelSet) {
				isNextPanelSet = true;
				nextPanel = "CommunityGallery";
				Invoke("GoToPanel", .2f);
			}
		}
		else {
			if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_PICS_WINNERS"));
			}
			else {
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_STORIES_WINNERS"));
			}
		}
 	}
	#endregion
	
	#region private Methods
	private void ForceBackButtonVisible() {
        //Always turns community gallery back to visible, b/c its notdisplayed in any menus
        GuiConstantsPanel.instance.ShowBackButton("CommunityGallery");
	}				
	#endregion	
}
