/*
 * Main stories menu. Entering it records Stories as the main menu mode. In the normal GUI state
 * each button writes the PlayerPrefs keys for the next screen and then switches panels; in any
 * other state it shows help text instead. Panel switches use the inherited isNextPanelSet and
 * nextPanel fields and a GoToPanel call delayed by 0.2 seconds, so repeated presses before the
 * switch schedule it only once.
 */
using UnityEngine;


public class StoriesPanel : GUIBasePanel, IPopupPanel 
{
	public UIButton btnNewStory;
	public UIButton btnGalleryStories;
	public UIButton btnCommunityStories;

	#region POPUP DELEGATES
	
	public void OnPopupOkEvent()
	{
		// Not used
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
	
	// Initialize GUI screen settings
	protected override void OnEnable()
	{
		base.OnEnable();

		if( isStartEventComplete )
		{
			GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.STORIES);
			PlayerPrefs.SetString("MainMenuMode", "Stories");
		}
	}

	protected override void Start ()
	{
		base.Start();
	}

	
	#region BUTTON EVENT HANDLING	
	/// <summary>
	/// Marks the story as new, unsaved and unchanged before switching to StoryEditor.
	/// </summary>
	void OnNewStoryEvent()
	{
		if( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{
			PlayerPrefs.SetString("StoryEditorCurStoryType", "new");
			PlayerPrefs.SetString("StoryEditorEntryMode", "newstory");
			PlayerPrefs.SetInt("StoryEditorNewStorySavedToStories", 0);
			PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 0);
			
			if(!isNextPanelSet)
			{
				isNextPanelSet = true;
				nextPanel = "StoryEditor";
				Invoke("GoToPanel", 0.2f);
			}
		}
		else
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORIES_CREATE_NEW_STORY"));
		}
	}
	
	void OnGoToGalleryStoriesEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			// Opens the gallery in editing mode and clears the local-change flag.
			PlayerPrefs.SetString("StoryEditorCurStoryType", "editing");
			PlayerPrefs.SetString("StoryEditorEntryMode", "editstory");
			PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 0);
			
			if(!isNextPanelSet)
			{
				isNextPanelSet = true;
				nextPanel = "StoryGallery";
				Invoke("GoToPanel", 0.2f);
			}
		}
		else
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORIES_VIEW_STORIES"));
		}
	}
	
	void OnGoToCommunityStoriesEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			// Community stories need connectivity; without it a warning popup appears and the
			// panel stays.
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				// Asks the community gallery for its view listing all stories.
				PlayerPrefs.SetString("NextPanelFunction", "CommunityStoriesGallery");
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.VIEW_ALL_STORIES);
				if(!isNextPanelSet)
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
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORIES_VIEW_COMM_STORIES"));
		}
	}
	
	#endregion BUTTON EVENT HANDLING
	
}
