/*
 * Runs a story-editing screen where a story is an ordered list of picture pages held in an
 * FSItemList and shown through the ThumbnailGalleryRenderer02 on the main camera. Start or a later
 * OnEnable calls PostStartSetup, which reads StoryEditorEntryMode from PlayerPrefs to create, load
 * or extend the page list; Update then polls the list until it has loaded and hands it to the
 * renderer. Button handlers record a pending eUserAction and open a popup, and the popup callbacks
 * act on that action and reset it. PlayerPrefs carries state across scene loads: CurrentStoryGUID,
 * StoryEditorCurStoryType and StoryEditorCurStoryLocalChangeMade, the last being a changed flag
 * that decides whether leaving asks to save. Saving writes the pages under the story GUID and
 * updates the stories index, and a "Backup" copy of the pages lets a No on exit discard unsaved
 * edits.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryEditorPanel : GUIBasePanel, IPopupPanel
{
	/// <summary>
	/// Records which operation is waiting on a popup, so the shared Ok, No and Cancel callbacks
	/// know what the answer applies to. NULL means nothing is pending.
	/// </summary>
	enum eUserAction
	{
		NULL,
		VIEW_STORY,
		EDIT_PAGE,
		EDIT_NEW_PAGE,
		DUPLICATE_PAGE,
		DELETE_PAGE,
		SAVE,
		SAVE_AND_EXIT,
		SAVE_AND_VIEW,
		STORY_EMPTY_AND_EXIT,
		UPLOAD_STORY
	};
	
	/// <summary>
	/// The new, add and duplicate handlers compare pageList.GetNumItems() against this limit; at 16
	/// pages they show a message and return.
	/// </summary>
	const int MAX_PAGES_PER_STORY = 16;

	/// <summary>
	/// Its text field supplies the story name for the SAVE and SAVE_AND_EXIT actions.
	/// </summary>
	public PopupMessageFieldPanel	popupMsgFieldCancelOkPanel;	
	/// <summary>
	/// Its text field supplies the story name for SAVE_AND_VIEW.
	/// </summary>
	public PopupMessageFieldPanel	popupMsgFieldOkPanel;
	
	public UIButton btnNewPage;
	public UIButton btnAddPage;
	public UIButton btnDeletePage;
	public UIButton btnDuplicate;
	public UIButton btnPlay;
	public UIButton btnSave;
	
	public UIButton btnPrevPage;
	public UIButton btnNextPage;	
	
	public SpriteText lblName;
	
	eUserAction		currentAction;
	
	/// <summary>
	/// Pages of the story being edited. Entry modes and the Backup restore replace this object
	/// outright rather than changing it in place.
	/// </summary>
	FSItemList				pageList;
	
	/// <summary>
	/// Last selected thumbnail index that Update has synced. It is set to -1 after each load so the
	/// first selection the renderer reports counts as a change.
	/// </summary>
	int						currentIndex;
	/// <summary>
	/// Thumbnail page number, mirrored into "CurrentThumbnailPageStoryEditor" so it survives the
	/// trip to the paint and viewer screens.
	/// </summary>
	int						currentPage;

    /// <summary>
    /// While true, Update polls pageList for loading and most button handlers return at once.
    /// </summary>
    bool                    isLoadingPageList;
	
	ThumbnailGalleryRenderer02 thumbnailRenderer;
	
	/// <summary>
	/// Makes sure the renderer receives the list only once per load. PostStartSetup and the
	/// duplicate handler clear it so the next completed load reassigns the list.
	/// </summary>
	bool					thumbnailListSet;
	
	bool					isStoryToBeUploaded;
	
	/// <summary>
	/// GUIDs of pictures created by duplicating pages during this visit. A No on the save-and-exit
	/// prompt deletes them again.
	/// </summary>
	List<string> duplicateGUIDs;
	
	string localStoryName = string.Empty;
	
	/// <summary>
	/// Dispatches on the action that the opening handler set, then resets it to NULL so a later
	/// popup is not misread. Most branches turn thumbnail input back on, because the opening
	/// handler turned it off.
	/// </summary>
	public  void OnPopupOkEvent()
	{
		switch(currentAction)
		{
			// The copy itself is done in OnDuplicatePageEvent; this branch only restores input.
			case eUserAction.DUPLICATE_PAGE:
				thumbnailRenderer.SetInputEnabled(true);
				break;
				
			case eUserAction.DELETE_PAGE:
				// Reads the selection again at confirm time. An invalid index skips the delete,
				// but input is still restored.
				currentIndex = thumbnailRenderer.GetSelectedItem();
				if(pageList.IsItemIndexValid(currentIndex))
				{
					// Removes only the page entry and keeps its files, then saves and marks the
					// story changed.
					pageList.DeleteItemWithoutRemovingFiles(currentIndex);
					SaveLocalStory();
					
					PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 1);
				}
				thumbnailRenderer.SetInputEnabled(true);
				break;
				
			case eUserAction.SAVE:
				// An empty field falls back to "My Story", while the SAVE_AND_EXIT and
				// SAVE_AND_VIEW branches fall back to "My New Story".
				if(string.Empty != popupMsgFieldCancelOkPanel.txtField.Text)
					localStoryName = popupMsgFieldCancelOkPanel.txtField.Text;
				else
					localStoryName = "My Story";
				
				SaveLocalStory();
				SaveLocalStoryToStories();
				// Refreshes the Backup so that a later No on exit restores this saved state
				// instead of the state the editor was entered with.
				pageList.Save_Local_Story("Backup");	// No on leaving goes back to this saved version
				
				// Clears the changed flag. A "new" story becomes "editingCurrent", so a later No
				// on exit restores it from Backup instead of deleting it from the stories index.
				PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 0);
				if(PlayerPrefs.GetString("StoryEditorCurStoryType") == "new")
				{
					PlayerPrefs.SetString("StoryEditorCurStoryType", "editingCurrent");
				}
				
				thumbnailRenderer.SetInputEnabled(true);
				break;
				
			case eUserAction.SAVE_AND_EXIT:
				if(string.Empty != popupMsgFieldCancelOkPanel.txtField.Text)
					localStoryName = popupMsgFieldCancelOkPanel.txtField.Text;
				else
					localStoryName = "My New Story";
				
				SaveLocalStory();
				SaveLocalStoryToStories();
				
				PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 0);					
				
				// The gallery is hidden and locked before the panel switch because the editor is
				// being left.
				thumbnailRenderer.SetInputEnabled(false);
				thumbnailRenderer.SetVisible(false);
	
				// Resets the thumbnail page so the next entry starts on the first page.
				currentPage = 0;
				PlayerPrefs.SetInt("CurrentThumbnailPageStoryEditor", currentPage);				
				
				// The destination depends on how the editor was entered: "new" and
				// "editingCurrent" return to Stories, and any other type returns to StoryGallery.
				// isNextPanelSet stops GoToPanel from being scheduled twice, and it runs 0.2
				// seconds later through Invoke.
				switch(PlayerPrefs.GetString("StoryEditorCurStoryType"))
				{
					case("new"):
					case("editingCurrent"):
						if(false == isNextPanelSet)					
						{
							isNextPanelSet = true;
							nextPanel = "Stories";
							Invoke("GoToPanel", 0.2f);
						}
						break;
						
					default:
						if(false == isNextPanelSet)					
						{
							isNextPanelSet = true;
							nextPanel = "StoryGallery";
							Invoke("GoToPanel", 0.2f);
						}
						break;
				}				
				
				break;
				
			case eUserAction.SAVE_AND_VIEW:
				// SAVE_AND_VIEW was opened on the Ok-only panel, so the name comes from that
				// panel's field.
				if(string.Empty != popupMsgFieldOkPanel.txtField.Text)
					localStoryName = popupMsgFieldOkPanel.txtField.Text;
				else
					localStoryName = "My New Story";
				
				SaveLocalStory();
				SaveLocalStoryToStories();
				
				PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 0);				
				if(PlayerPrefs.GetString("StoryEditorCurStoryType") == "new")
				{
					PlayerPrefs.SetString("StoryEditorCurStoryType", "editingCurrent");
				}
				
				// Input stays off because ViewStory moves on to ViewingGallery.
				thumbnailRenderer.SetInputEnabled(false);
				ViewStory();
				break;

			case eUserAction.UPLOAD_STORY:
				// Starts uploading the selected item. Update then polls pageList until loading
				// reports complete and clears isStoryToBeUploaded.
				pageList.StartUpload_Story(thumbnailRenderer.GetSelectedItem(), false);
				isStoryToBeUploaded = true;
				break;
				
			default:
				thumbnailRenderer.SetInputEnabled(true);
				break;
		}
		currentAction = eUserAction.NULL;
	}
	
	/// <summary>
	/// A No cancels any upload flag and resets the saved thumbnail page. Only SAVE_AND_EXIT does
	/// further work, which discards this visit's unsaved edits before leaving.
	/// </summary>
	public  void OnPopupNoEvent()
	{
		isStoryToBeUploaded = false;

		currentPage = 0;
		PlayerPrefs.SetInt("CurrentThumbnailPageStoryEditor", currentPage);		
		switch(currentAction)
		{
			case eUserAction.SAVE_AND_EXIT:
				thumbnailRenderer.SetInputEnabled(false);
				thumbnailRenderer.SetVisible(false);
			
				// Removes from the user's pictures each picture created by duplication. The index
				// is looked up again by GUID for each one, so deletions do not shift later
				// lookups, and GUIDs that are not found (-1) are skipped.
				if(duplicateGUIDs.Count > 0)
				{
					FSItemList picList = new FSItemList();
					
					picList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail());
					
					for(int i = 0; i < duplicateGUIDs.Count; i++)
					{
						int dupIndex = picList.GetItemIndexByGUID(duplicateGUIDs[i]);
						if(-1 != dupIndex)
						{
							picList.DeleteItem(dupIndex);
						}
					}
					picList.Save_Local_MyPictures();
	
					duplicateGUIDs.Clear();
				}
				
				// A "new" story is removed from the stories index and CurrentStoryGUID is cleared,
				// so nothing still points at the abandoned story.
				switch(PlayerPrefs.GetString("StoryEditorCurStoryType"))
				{
					case("new"):
						FSItemList storiesList = new FSItemList();
								
						storiesList.Load_Local_MyStories(MainMenuManager.instance.GetCurrentUserEmail());
						
						int storiesIndex = storiesList.GetItemIndexByGUID(PlayerPrefs.GetString("CurrentStoryGUID"));
						
						if(storiesIndex != -1)
						{
							storiesList.DeleteItem(storiesIndex);
							storiesList.Save_Local_MyStories();
						}
						
						storiesList = null;
						
						PlayerPrefs.SetString("CurrentStoryGUID", string.Empty);	//Delete Story GUID
						
						if(false == isNextPanelSet)					
						{
							isNextPanelSet = true;
							nextPanel = "Stories";
							Invoke("GoToPanel", 0.2f);
						}
						break;
						
					case("editingCurrent"):
						// The pages are reloaded from the Backup copy and written back under
						// CurrentStoryGUID by SaveLocalStory, which undoes unsaved edits.
						pageList = null;

						pageList = new FSItemList();
						pageList.Load_Local_Story("Backup");
						pageList.SetItemNameByGUID("Backup", localStoryName);
						
						SaveLocalStory();
						SaveLocalStoryToStories();
						
						PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 0);	
						
						if(false == isNextPanelSet)					
						{
							isNextPanelSet = true;
							nextPanel = "Stories";
							Invoke("GoToPanel", 0.2f);
						}
						break;
						
					// Same Backup restore as "editingCurrent", but this branch returns to
					// StoryGallery.
					case("editing"):
						pageList = null;

						pageList = new FSItemList();
						pageList.Load_Local_Story("Backup");
						pageList.SetItemNameByGUID("Backup", localStoryName);
						
						SaveLocalStory();
						SaveLocalStoryToStories();
						
						PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 0);	
						
						if(false == isNextPanelSet)					
						{
							isNextPanelSet = true;
							nextPanel = "StoryGallery";
							Invoke("GoToPanel", 0.2f);
						}
						break;
						
					default:
						//could be viewing
						if(false == isNextPanelSet)					
						{
							isNextPanelSet = true;
							nextPanel = "StoryGallery";
							Invoke("GoToPanel", 0.2f);
						}
						break;
				}
				
				currentAction = eUserAction.NULL;
				
				break;
				
			default:
				currentAction = eUserAction.NULL;
				thumbnailRenderer.SetInputEnabled(true);
				break;
		}		
	}
	
	/// <summary>
	/// Drops the pending action without changing anything and gives input back to the gallery.
	/// </summary>
	public  void OnPopupCancelEvent()
	{
		isStoryToBeUploaded = false;
		currentAction = eUserAction.NULL;
		thumbnailRenderer.SetInputEnabled(true);
	}	
	
	public void DismissThumbnailViewer()
	{
		thumbnailRenderer.SetVisible(false);
	}
	
	/// <summary>
	/// Unsubscribes only after Start has finished, which matches the handlers that PostStartSetup
	/// subscribes. Removal with new delegate instances works because C# delegate equality compares
	/// target and method.
	/// </summary>
	void OnDisable()
	{
		if(isStartEventComplete)
		{
			GuiConstantsPanel.BackBtnTriggered -= new GuiConstantsPanel.GuiConstantsEventHandler(ShowMessageSaveAndExitOk);				
			ThumbnailGalleryRenderer02.ThumbnailsChangedOrder -= new ThumbnailGalleryRenderer02.ThumbnailRendererEventHandler(OnThumbnailsChangedOrder);
			ThumbnailGalleryRenderer02.ThumbnailDoubleTapped -= new ThumbnailGalleryRenderer02.ThumbnailRendererEventHandler(OnThumbnailDoubleTapped);		
		}
	}
	
	/// <summary>
	/// Runs the setup here only once isStartEventComplete is true; before that, Start decides
	/// whether to set up.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if(isStartEventComplete)
		{
			PostStartSetup();
		}		
	}
	
	/// <summary>
	/// duplicateGUIDs and thumbnailRenderer have to exist before PostStartSetup runs, because it
	/// clears the list and calls the renderer.
	/// </summary>
	protected override void Start()
	{		
		duplicateGUIDs = new List<string>();
		
		GameObject mainCameraGO = Camera.main.gameObject;
		if(mainCameraGO)
		{
			thumbnailRenderer = mainCameraGO.GetComponent<ThumbnailGalleryRenderer02>();
			currentIndex = thumbnailRenderer.GetSelectedItem();
			
			// Restores the thumbnail page saved before the editor was last left.
			currentPage = PlayerPrefs.GetInt("CurrentThumbnailPageStoryEditor");
		}
		else
		{
			Debug.Log("Error: Couldn't find main camera");
		}		
		
		// Sets up and fades in only when the previous scene asked for this panel, as EditPage,
		// EditNewPage and ViewStory do before they leave.
		if(PlayerPrefs.GetString("DisplayThisMenuPanel") == "StoryEditor")
		{
			PostStartSetup();
			
			panelManager.BringIn("StoryEditor");
							
			TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
		}	
		
		base.Start();
	}
	
	/// <summary>
	/// Switches which gallery renderers are active, subscribes to the renderer and back-button
	/// events (OnDisable removes them), and builds pageList according to StoryEditorEntryMode. It
	/// ends with isLoadingPageList set, so Update finishes the load.
	/// </summary>
	void PostStartSetup()
	{
		GameObject goCamera = GameObject.Find("CarouselCamera");	// turn off the carousel renderer
		if(goCamera)
			goCamera.GetComponent<ThumbnailRenderer>().enabled = false;
		
		Camera.main.GetComponent<ThumbnailGalleryRenderer>().enabled = true;
		Camera.main.GetComponent<ThumbGalleryRenderMultSelect>().enabled = false;
		
		ThumbnailGalleryRenderer02.ThumbnailsChangedOrder += new ThumbnailGalleryRenderer02.ThumbnailRendererEventHandler(OnThumbnailsChangedOrder);
		ThumbnailGalleryRenderer02.ThumbnailDoubleTapped += new ThumbnailGalleryRenderer02.ThumbnailRendererEventHandler(OnThumbnailDoubleTapped);
		GuiConstantsPanel.BackBtnTriggered += new GuiConstantsPanel.GuiConstantsEventHandler(ShowMessageSaveAndExitOk);
		
		GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.STORY_EDITOR);
		
		lblName.Text = string.Empty;

		duplicateGUIDs.Clear();
		
		thumbnailListSet = false;
		
		thumbnailRenderer.SetInputEnabled(true);
		
		// A new story gets a fresh GUID and an empty list that is marked loaded, since nothing has
		// to be read, and the changed flag is set.
		if(PlayerPrefs.GetString("StoryEditorEntryMode") == "newstory")	// this is a NEW story
		{
			Debug.Log("Edit new story");
			pageList = new FSItemList();
			
			PlayerPrefs.SetString("CurrentStoryGUID", FSItemList.GetRandomGUID()); // this is a new story, so create a GUID for it
			
			localStoryName = "My Story";
			lblName.Text = localStoryName;
			Debug.Log("Create New Story with GUID '"+PlayerPrefs.GetString("CurrentStoryGUID"));
			
			pageList.SetLoadComplete(true);	// no need since it's a new tale
			
			PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 1);
		}
		else if(PlayerPrefs.GetString("StoryEditorEntryMode") == "editstory")	// this is an EXISTING story
		{
			Debug.Log("Edit existing story");
			
			FSItemList storiesList = new FSItemList();
			
			storiesList.Load_Local_MyStories(MainMenuManager.instance.GetCurrentUserEmail());
			// The name comes from the stories index, and a stored value equal to the string "null"
			// is replaced with the default.
			localStoryName = storiesList.GetItemNameByGUID(PlayerPrefs.GetString("CurrentStoryGUID"));
			
			if( "null" == localStoryName)
			{
				localStoryName = "My Story";
			}
			lblName.Text = localStoryName;
			
			storiesList = null;			
			
			pageList = new FSItemList();
			pageList.Load_Local_Story(PlayerPrefs.GetString("CurrentStoryGUID"));		
			
			// The Backup is written only when no unsaved change is recorded. When the editor comes
			// back from the paint scene, EditPage has set the flag to 1, so the Backup from the
			// start of the session is kept.
			if(PlayerPrefs.GetInt("StoryEditorCurStoryLocalChangeMade") == 0)
			{				
				FSItemList backupList = new FSItemList();
				backupList.Load_Local_Story(PlayerPrefs.GetString("CurrentStoryGUID"));
				backupList.Save_Local_Story("Backup");	// save a copy of the story in case user decides to back out
				backupList = null;
			}
		}
		else if(PlayerPrefs.GetString("StoryEditorEntryMode") == "dontaddpage")	// the story gallery was entered, but no page was selected
		{
			Debug.Log("Don't add page with GUID '"+PlayerPrefs.GetString("StoryEditorPageGUID")+"' to Story");
			if( "null" == localStoryName)	// this was getting reset to emtry string somehow
				localStoryName = "My Story";
			lblName.Text = localStoryName;
		}
		else if(PlayerPrefs.GetString("StoryEditorEntryMode") == "addpage")	// a list of page(s) were selected in the page gallery
		{
			if( "null" == localStoryName)	// this was getting reset to emtry string somehow
				localStoryName = "My Story";
			lblName.Text = localStoryName;
			
			// Each selected GUID is appended as a new page in array order, and the story is then
			// saved once.
			string[] pagesGUIDs = PlayerPrefsX.GetStringArray("StoryEditorPageGUIDs");
			
			for(int i=0; i<pagesGUIDs.Length; i++)
			{
				Debug.Log("Adding doodle with GUID '"+pagesGUIDs[i]+"' to tale");
				int index = pageList.AddPicture();
				pageList.GetItem(index).guid = pagesGUIDs[i];
			}
			SaveLocalStory();
			
			PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 1);
		}		
		else if(PlayerPrefs.GetString("StoryEditorEntryMode") == "addnewpage")	// new doodle is being added from the story editor
		{
			Debug.Log("Add new page with GUID '"+PlayerPrefs.GetString("StoryEditorPageGUID")+"' to Story");
			
			FSItemList storiesList = new FSItemList();
			
			storiesList.Load_Local_MyStories(MainMenuManager.instance.GetCurrentUserEmail());
			localStoryName = storiesList.GetItemNameByGUID(PlayerPrefs.GetString("CurrentStoryGUID"));
			
			storiesList = null;			
		
			if( "null" == localStoryName)
			{
				localStoryName = "My Story";
			}
			lblName.Text = localStoryName;
			
			pageList = new FSItemList();
			pageList.Load_Local_Story(PlayerPrefs.GetString("CurrentStoryGUID"));
			
			PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 1);
		}
		
		isLoadingPageList = true;
		isStoryToBeUploaded = false;

		GuiConstantsPanel.instance.ResetUserStatus();
	}

    /// <summary>
    /// Three exclusive modes in priority order: finish loading the page list, wait for an upload,
    /// or otherwise sync the selection into currentIndex and the saved page.
    /// </summary>
    void Update()
	{
	    if(isLoadingPageList)
	    {
			pageList.UpdateLoad();
	        if(pageList.IsLoadComplete())
	        {
				Debug.Log("Story: Load Complete");
			
				if(false == thumbnailListSet)
				{
					thumbnailListSet = true;
					// Clears the selection before the list is assigned, and restores the saved
					// page first, so the renderer opens where the user left off.
					thumbnailRenderer.ResetSelection(); // force selection to refresh
					
					currentPage = PlayerPrefs.GetInt("CurrentThumbnailPageStoryEditor");
					thumbnailRenderer.SelectedPage = currentPage;					
						
					thumbnailRenderer.SetItemList(pageList);
					thumbnailRenderer.SetAllowDragging(true);
					
					thumbnailRenderer.SetVisible(true);
					// -1 makes the last branch copy the renderer's selection on a later frame
					// whenever the two differ.
					currentIndex = -1;
				}
				if(PlayerPrefs.GetInt("ShowITunesAppRatingPopup") == 1)
				{
					PlayerPrefs.SetInt("ShowITunesAppRatingPopup", 0);
				}
	            isLoadingPageList = false;
	        }
			
			if(currentPage == 0)
				btnPrevPage.Hide(true);
			else
				btnPrevPage.Hide(false);
			
			// Integer division sets the last reachable page: with 13 items, 13/6 is 2, so the next
			// button hides from page 2 on.
			if(currentPage >= (pageList.GetNumItems()/6))
				btnNextPage.Hide(true);
			else
				btnNextPage.Hide(false);
	    }
		else if (isStoryToBeUploaded)
		{
			pageList.UpdateLoad();
	        if(pageList.IsLoadComplete())
	        {
				Debug.Log("Story: Upload Complete");
			
				isStoryToBeUploaded = false;
			}
		}
		else if(thumbnailRenderer.GetSelectedItem() != currentIndex)
		{
			currentIndex = thumbnailRenderer.GetSelectedItem();
			currentPage = thumbnailRenderer.SelectedPage;
			PlayerPrefs.SetInt("CurrentThumbnailPageStoryEditor", currentPage);
		}	
	}	
	
	/// <summary>
	/// Ignored while loading or uploading. The page is clamped at GetNumItems()/6; with 7 items the
	/// highest page is 1, and reaching it hides the next button.
	/// </summary>
	void OnNextPageEvent()
	{		
		if((false==isLoadingPageList) && (false==isStoryToBeUploaded))
		{
			btnPrevPage.Hide(false);
			currentPage++;
			if(currentPage >= (pageList.GetNumItems()/6))
			{
				currentPage = (pageList.GetNumItems()/6);
				btnNextPage.Hide(true);
			}

			PlayerPrefs.SetInt("CurrentThumbnailPageStoryEditor", currentPage);		
			
			thumbnailRenderer.SelectedPage = currentPage;
		}
	}
	
	/// <summary>
	/// Clamped at 0, where the previous button hides; the next button is always shown again.
	/// </summary>
	void OnPreviousPageEvent()
	{
		if((false==isLoadingPageList) && (false==isStoryToBeUploaded))
		{		
			btnNextPage.Hide(false);
			currentPage--;
			if(currentPage <= 0)
			{
				currentPage = 0;
				btnPrevPage.Hide(true);
			}

			PlayerPrefs.SetInt("CurrentThumbnailPageStoryEditor", currentPage);	
			thumbnailRenderer.SelectedPage = currentPage;
		}
	}	
	
	/// <summary>
	/// Asks the constants panel to show the back button with an empty string argument.
	/// </summary>
	void ForceBackButtonVisible()
	{
		GuiConstantsPanel.instance.ShowBackButton(string.Empty);	// triple-check the back button is visible
	}
	
	/// <summary>
	/// Back-button handler with three outcomes. An empty story is removed from the stories index
	/// and the editor is left. A story with no recorded change is left directly. Otherwise the user
	/// is asked for a name, and the popup callbacks handle the answer as SAVE_AND_EXIT.
	/// </summary>
	public void ShowMessageSaveAndExitOk()
	{
		if(isLoadingPageList)
			return;
		
		bool showMessage = true;
		
		if(PlayerPrefs.GetInt("StoryEditorCurStoryLocalChangeMade") == 0)
		{
			showMessage = false;
		}		
		
		thumbnailRenderer.SetInputEnabled(false);		
		// Checked before the changed flag, so a story with no pages is always removed from the
		// index, whether or not it has unsaved changes.
		if(0 >= pageList.GetNumItems())
		{
			Debug.Log("STORY_EMPTY_AND_EXIT");
			currentAction = eUserAction.NULL;
			
			// delete temporary story since user did not actually add anything and is bowing out
			FSItemList storiesList = new FSItemList();
							
			storiesList.Load_Local_MyStories(MainMenuManager.instance.GetCurrentUserEmail());
			
			int storiesIndex = storiesList.GetItemIndexByGUID(PlayerPrefs.GetString("CurrentStoryGUID"));
			
			if(storiesIndex != -1)
			{
				storiesList.DeleteItem(storiesIndex);
				storiesList.Save_Local_MyStories();
			}
			
			storiesList = null;						
			
			thumbnailRenderer.SetInputEnabled(false);
			thumbnailRenderer.SetVisible(false);

			currentPage = 0;
			PlayerPrefs.SetInt("CurrentThumbnailPageStoryEditor", currentPage);				
			
			switch(PlayerPrefs.GetString("StoryEditorCurStoryType"))
			{
				case("new"):
					// Only a "new" story also has its GUID cleared.
					PlayerPrefs.SetString("CurrentStoryGUID", string.Empty);	//Delete Story GUID
					if(false == isNextPanelSet)					
					{
						isNextPanelSet = true;
						nextPanel = "Stories";
						Invoke("GoToPanel", 0.2f);
					}
					break;
					
				case("editingCurrent"):
					if(false == isNextPanelSet)					
					{
						isNextPanelSet = true;
						nextPanel = "Stories";
						Invoke("GoToPanel", 0.2f);
					}
					break;
				
				default:
					if(false == isNextPanelSet)					
					{
						isNextPanelSet = true;
						nextPanel = "StoryGallery";
						Invoke("GoToPanel", 0.2f);
					}
					break;
			}			
			
			return;
		}

		if(false == showMessage)
		{			
			thumbnailRenderer.SetInputEnabled(false);
			thumbnailRenderer.SetVisible(false);
				
			currentPage = 0;
			PlayerPrefs.SetInt("CurrentThumbnailPageStoryEditor", currentPage);				
			
			switch(PlayerPrefs.GetString("StoryEditorCurStoryType"))
			{
				case("new"):
				case("editingCurrent"):
					if(false == isNextPanelSet)					
					{
						isNextPanelSet = true;
						nextPanel = "Stories";
						Invoke("GoToPanel", 0.2f);
					}
					break;
				
				default:
					if(false == isNextPanelSet)					
					{
						isNextPanelSet = true;
						nextPanel = "StoryGallery";
						Invoke("GoToPanel", 0.2f);
					}
					break;
			}
			return;
		}
	
		currentAction = eUserAction.SAVE_AND_EXIT;
		
		// A name equal to "null" is shown as an empty field; an Ok then falls back to "My New
		// Story".
		if("null" == localStoryName)
		{
			localStoryName = string.Empty;
		}
			
		PopupManager.instance.ShowMessageFieldCancelOk(this, TextManager.GetText("MSG_STORY_EDITOR_SAVE_STORY"), localStoryName);
	}


	/// <summary>
	/// In help mode the handler shows help text instead. An empty story gets a message, an
	/// unchanged story opens the viewer at once, and a changed story first asks for a name, which
	/// the SAVE_AND_VIEW branch handles.
	/// </summary>
	void OnPlayStoryEvent()
	{
		if(isLoadingPageList)
			return;
		
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORYEDITOR_PLAY_STORY"));
			return;
		}		
		
		thumbnailRenderer.SetInputEnabled(false);		
		if(0 >= pageList.GetNumItems())
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_STORY_EDITOR_ADD_DOODLE_THEN_PLAY"));			
		}
		else
		{
			currentAction = eUserAction.SAVE_AND_VIEW;
		
			if(PlayerPrefs.GetInt("StoryEditorCurStoryLocalChangeMade") == 0)
			{
				thumbnailRenderer.SetInputEnabled(false);			
				ViewStory();
			}
			else
			{
				popupMsgFieldOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_STORY_EDITOR_SAVE_DOODLE_THEN_PLAY"), localStoryName);
			}
		}
		// Input stays off here; the popup callbacks or the panel switch decide what happens next.
		thumbnailRenderer.SetInputEnabled(false);				
	}
	
	/// <summary>
	/// Prompts for a name on the Cancel/Ok panel, and an Ok runs the SAVE branch. An empty story
	/// gets a message instead.
	/// </summary>
	void OnSaveStoryEvent()
	{			
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORYEDITOR_SAVE_STORY"));
			return;
		}		
		thumbnailRenderer.SetInputEnabled(false);		
		if(0 >= pageList.GetNumItems())
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_STORY_EDITOR_NO_DOODLES_IN_STORY"));			
		}
		else
		{			
			currentAction = eUserAction.SAVE;
			popupMsgFieldCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_STORY_EDITOR_OK_SAVE_STORY"), localStoryName);
		}
		thumbnailRenderer.SetInputEnabled(false);
	}

	/// <summary>
	/// Leaves for the paint scene in new-page mode once the help and page-limit checks pass.
	/// </summary>
	void OnNewPageEvent()
	{
		if(isLoadingPageList)
			return;
		
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORYEDITOR_ADD_NEW_PIC"));
			return;
		}		
	
		if(pageList.GetNumItems() >= MAX_PAGES_PER_STORY)
		{
            PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_REACHED_MAX_PAGES_PER_STORY"));
			return;
		}
		
		thumbnailRenderer.SetInputEnabled(false);
		
		EditNewPage();
	}
	
	/// <summary>
	/// Hides the gallery and switches to StoryAddPageGallery once the help and page-limit checks
	/// pass.
	/// </summary>
	void OnAddPageEvent()
	{
		if(isLoadingPageList)
			return;
		
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORYEDITOR_ADD_EXISTING_PIC"));
			return;
		}		
		
		if(pageList.GetNumItems() >= MAX_PAGES_PER_STORY)
		{
            PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_REACHED_MAX_PAGES_PER_STORY"));
			return;
		}

		thumbnailRenderer.SetInputEnabled(false);

		thumbnailRenderer.SetVisible(false);
		if(false == isNextPanelSet)					
		{
			isNextPanelSet = true;
			nextPanel = "StoryAddPageGallery";
			Invoke("GoToPanel", 0.2f);
		}
	}
	
	/// <summary>
	/// Needs a selected thumbnail (index 0 or above). The deletion only happens after Ok, in the
	/// DELETE_PAGE branch.
	/// </summary>
	void OnDeletePageEvent()
	{
		if(isLoadingPageList)
			return;
		
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORYEDITOR_DELETE_PIC"));
			return;
		}		
		
		if(0 > thumbnailRenderer.GetSelectedItem())
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_PIC_GALLERY_NO_DOODLE_SELECTED"));			
		}
		else
		{			
			currentAction = eUserAction.DELETE_PAGE;
			PopupManager.instance.ShowMessageCancelOk(this, TextManager.GetText("MSG_STORY_EDITOR_DELETE_DOODLE"));
		}
		thumbnailRenderer.SetInputEnabled(false);
	}
	
	void OnEditPageEvent()
	{
		if(isLoadingPageList)
			return;
		
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORYEDITOR_EDIT_PIC"));
			return;
		}		
		
		// currentIndex follows the renderer selection through Update. An invalid index makes the
		// tap do nothing.
		if(pageList != null && pageList.IsItemIndexValid(currentIndex))
		{
			thumbnailRenderer.SetInputEnabled(false);
			EditPage();
		}
	}	
	
	/// <summary>
	/// Copies the selected page's files to a new picture GUID, registers that picture in the user's
	/// pictures and as a new page, saves, and then triggers a reload so the renderer shows the
	/// added thumbnail.
	/// </summary>
	void OnDuplicatePageEvent()
	{
		if(isLoadingPageList)
			return;
		
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_STORYEDITOR_DUPLICATE_PIC"));
			return;
		}		
		
		if(pageList.GetNumItems() >= MAX_PAGES_PER_STORY)
		{
            PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_REACHED_MAX_PAGES_PER_STORY"));
			return;
		}
		
		if(0 > thumbnailRenderer.GetSelectedItem())
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_STORY_EDITOR_SELECT_DOODLE_THEN_DUPLICATE"));
			return;
		}

		currentAction = eUserAction.DUPLICATE_PAGE;
		
		// Uses currentIndex, which Update keeps in step with the renderer's selection.
		if(pageList.IsItemIndexValid(currentIndex))
		{
			string duplicateItem = pageList.GetItem(currentIndex).guid;
			
			FSItemList picturesList = new FSItemList();
			picturesList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail());
			
			int newPicIndex = picturesList.AddPicture();
			FSItem newPic = picturesList.GetItem(newPicIndex);
			newPic.author_email = MainMenuManager.instance.GetCurrentUserEmail();
			string newPicGUID = newPic.guid;
			
			// Recorded before the copy, so a No on exit can delete the picture again.
			duplicateGUIDs.Add(newPicGUID);
			
			if(false == pageList.CopyItem(duplicateItem, newPicGUID))
			{
				Debug.Log("Error duplicating files: "+duplicateItem);
				
				// error
				picturesList.DeleteItem(newPicIndex);
				
				return;
			}
			
			Debug.Log("Adding doodle with GUID '"+newPicGUID+"' to tale");
			
			int index = pageList.AddPicture();
			pageList.GetItem(index).guid = newPicGUID;

			picturesList.Save_Local_MyPictures();
			
			// Saving the story also assigns anonymous pictures to the current user, which is why
			// it follows the pictures save.
			SaveLocalStory();
			
			// Clearing both flags makes Update reload and reassign the list on the following
			// frames.
			thumbnailListSet = false;
			isLoadingPageList = true;
		}
	
		// Set even when the index check fails.
		PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 1);
	}	
	
	void OnThumbnailDoubleTapped()
	{
		OnEditPageEvent();
	}
	
	/// <summary>
	/// A reorder has no popup; it only marks the story changed so that leaving will ask to save.
	/// </summary>
	void OnThumbnailsChangedOrder()
	{
		PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 1);
	}	
	
	/// <summary>
	/// Stores the current page and the modes the editor needs on return, so it comes back in
	/// "editstory" mode, and then schedules ViewingGallery.
	/// </summary>
	void ViewStory()
	{
		currentAction = eUserAction.VIEW_STORY;
		
		PlayerPrefs.SetInt("CurrentThumbnailPageStoryEditor", currentPage);		
		
		PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.VIEW_STORY);
		
		PlayerPrefs.SetString("DisplayThisMenuPanel", "StoryEditor");
		PlayerPrefs.SetString("StoryEditorEntryMode", "editstory");
		
		thumbnailRenderer.SetVisible(false);
		if(false == isNextPanelSet)					
		{
			isNextPanelSet = true;
			nextPanel = "ViewingGallery";
			Invoke("GoToPanel", 0.2f);
		}
	}
	
	/// <summary>
	/// Finds the page's picture in the user's pictures to pass on its content pack, marks the story
	/// changed so re-entry keeps the older Backup, and loads the Loading scene with PaintApp as its
	/// target.
	/// </summary>
	void EditPage()
	{
		currentAction = eUserAction.EDIT_PAGE;
			
		FSItem item = pageList.GetItem(currentIndex);
		
		PlayerPrefs.SetString("StoryEditorPageGUID", item.guid);
		
		
		//check to see if sticker pack was used in the page and load the appropriate pack to display
		
		FSItemList pictureList = new FSItemList();
		pictureList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail());
		
		FSItem storyItem = pictureList.GetItemByGUID(item.guid);
		
		Debug.Log("CONTENT PACK: "+storyItem.contentpack);
		       		
		PlayerPrefs.SetString("ActiveContentPackList", storyItem.contentpack);



		PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.EDIT_STORY_PAGE);
	
		PlayerPrefs.SetString("DisplayThisMenuPanel", "StoryEditor");
		PlayerPrefs.SetString("StoryEditorEntryMode", "editstory");	
		
		PlayerPrefs.SetInt("StoryEditorCurStoryLocalChangeMade", 1);	
			
		PlayerPrefs.SetString("LoadingSceneTarget", "PaintApp");
		Application.LoadLevel("Loading");
	}	
	
	/// <summary>
	/// Records "addnewpage" as the entry mode, so PostStartSetup reloads the story from storage
	/// when the editor returns.
	/// </summary>
	void EditNewPage()
	{
		currentAction = eUserAction.EDIT_NEW_PAGE;		
		
		PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.EDIT_NEW_STORY_PAGE);
		
		PlayerPrefs.SetString("DisplayThisMenuPanel", "StoryEditor");
		PlayerPrefs.SetString("StoryEditorEntryMode", "addnewpage");
		
		PlayerPrefs.SetString("LoadingSceneTarget", "PaintApp");
		Application.LoadLevel("Loading");
	}
	
	/// <summary>
	/// Writes the pages under CurrentStoryGUID. When there is at least one page, it copies the
	/// first page's image to the story GUID's image and drops that GUID's cached thumbnail. It then
	/// reassigns pages whose author is "anonymous" to the current user, unless the current user is
	/// also "anonymous".
	/// </summary>
	void SaveLocalStory()
	{
		string	userEmail = MainMenuManager.instance.GetCurrentUserEmail();
		string storyGUID = PlayerPrefs.GetString("CurrentStoryGUID");
		
		pageList.Save_Local_Story(storyGUID);

		if(pageList.GetNumItems() > 0)
		{
			string firstPageGUID = pageList.GetItem(0).guid;
			pageList.CopyFile(firstPageGUID+".jpg", storyGUID+".jpg");
			
			ThumbnailManager.GetInstance().RemoveThumb(storyGUID);
		}
		
		// Update pictures only in order to change the "anonymous" author email address into the current user
		FSItem storyItem = null;
		FSItemList pictureList = new FSItemList();
		pictureList.Load_Local_MyPictures(userEmail);

		for(int i = 0; i < pageList.GetNumItems(); i++)
		{
			string pageItemGuid = pageList.GetItem(i).guid;
			storyItem = pictureList.GetItemByGUID(pageItemGuid);
			if((null != storyItem) && ("anonymous" == storyItem.author_email) && ("anonymous" != userEmail))
			{
				storyItem.author_email = userEmail;
			}
		}

		pictureList.Save_Local_MyPictures();		
	}	
	
	/// <summary>
	/// Updates the stories index entry for CurrentStoryGUID. For a "new" story, the first save adds
	/// the entry and sets StoryEditorNewStorySavedToStories; later saves only update the name and
	/// email, so no second entry is created.
	/// </summary>
	void SaveLocalStoryToStories()
	{
		FSItemList storyList = new FSItemList();
		
		string	userEmail = MainMenuManager.instance.GetCurrentUserEmail();
		string storyGUID = PlayerPrefs.GetString("CurrentStoryGUID");

		storyList.Load_Local_MyStories(userEmail);

		
		if(PlayerPrefs.GetString("StoryEditorCurStoryType") == "new")
		{
			if(PlayerPrefs.GetInt("StoryEditorNewStorySavedToStories") == 0)
			{
				int index =	storyList.AddPicture();
				
				storyList.GetItem(index).guid = storyGUID;
				
				storyList.GetItem(index).name = localStoryName;
				
				storyList.GetItem(index).author_email = userEmail;
				PlayerPrefs.SetInt("StoryEditorNewStorySavedToStories", 1);
			}
			else
			{
				storyList.SetItemNameByGUID(storyGUID, localStoryName);
				storyList.SetItemEmailByGUID(storyGUID, userEmail);
			}			
		}
		else
		{
			storyList.SetItemNameByGUID(storyGUID, localStoryName);			
			storyList.SetItemEmailByGUID(storyGUID, userEmail);
		}
	
		storyList.Save_Local_MyStories();
		storyList = null;
		
		//Update Story Name in Display
		if( "null" == localStoryName)
		{
			localStoryName = "My Story";
		}
		lblName.Text = localStoryName;
	}
}
