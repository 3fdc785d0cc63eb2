/*
 * Shows the current user's locally saved stories as a paged thumbnail gallery and lets the user
 * play, edit, delete or upload the selected one. Update polls one shared FSItemList through three
 * exclusive phases. The first loads the list. The second uploads a story. The third, after an
 * "already uploaded" reply, checks the time since the last upload and re-uploads with a new GUID.
 * Button handlers ignore input while a phase or popup is active, show a popup through PopupManager
 * and store the pending choice in currentAction, which OnPopupOkEvent then carries out. Panel
 * changes set nextPanel and call GoToPanel after a delay, guarded by isNextPanelSet, while the
 * page and story GUID pass to other panels through PlayerPrefs.
 */
using UnityEngine;
using System;

//--------------------------------------------
// Story Gallery Panel
//--------------------------------------------
public class StoryGalleryPanel : GUIBasePanel, IPopupPanel
{
	// enums
	private enum eUserAction { NULL, VIEW, EDIT, DELETE, UPLOAD_STORY, UPLOAD_CHAINED_STORY, REGISTER, LOGIN, NO_INTERNET };
	
	// constants
	private const int MIN_MINUTES_BETWEEN_UPLOADS = 3;

	// inspector variables
	public SpriteText lblName;
	/// <summary>
	/// Status line for upload results; Update hides it again once timerMessage has counted down to
	/// zero.
	/// </summary>
	public SpriteText lblMessage;
	
	public UIButton btnDelete;
	public UIButton btnEdit;
	public UIButton btnPlay;
	public UIButton btnUpload;
	public UIButton btnPrevPage;
	public UIButton btnNextPage;
	
	// instance variables
	private eUserAction currentAction;
	/// <summary>
	/// While true, Update pumps the list load each frame and most handlers ignore input; it is also
	/// set again just to refresh the title and page buttons.
	/// </summary>
	private bool isLoadingStoryList;
	/// <summary>
	/// True while an upload on storyList is in flight; Update then follows the upload branch
	/// instead of the load branch.
	/// </summary>
	private bool isStoryToBeUploaded;
	/// <summary>
	/// One list object serves loading, uploading, the upload-time check and deletion;
	/// PostStartSetup replaces it with a fresh instance each time the panel is set up.
	/// </summary>
	private FSItemList storyList;
	/// <summary>
	/// Mirrors the renderer's selected item and is what the play, edit, delete and upload checks
	/// index into the list with.
	/// </summary>
	private int currentIndex;
	private int currentPage;
	private bool isCheckingLastUploadTime;
	/// <summary>
	/// Remembered so a retry after a GUID refresh repeats the same kind of upload the user
	/// confirmed.
	/// </summary>
	private bool isUploadChained;
	
	private ThumbnailGalleryRenderer thumbnailRenderer;
	/// <summary>
	/// Makes sure the item list is handed to the renderer only once per load; cleared after an
	/// upload so the reloaded list rebuilds the thumbnails.
	/// </summary>
	private bool thumbnailListSet;
	private float timerMessage;
	private bool isPopupPanelActive;
	
	
	//-------------------------------
	// Auto Functions
	//-------------------------------
	protected override void Start()
	{
		// get reference to thumbnail renderer
		GameObject mainCameraGO = Camera.main.gameObject;
		
		if ( null != mainCameraGO )
		{
			thumbnailRenderer = mainCameraGO.GetComponent<ThumbnailGalleryRenderer>();
			currentIndex = thumbnailRenderer.GetSelectedItem();
			// Restores the page last saved by paging, ViewStory or exit; PlayerPrefs.GetInt
			// returns 0 when the key was never written.
			currentPage = PlayerPrefs.GetInt("CurrentThumbnailGalleryPage");
		}
		else
			Debug.Log("Error: Couldn't find main camera");
		
		// "restore" to same page if player had been viewing a story prior to opening stories
		if ( PlayerPrefs.GetString("DisplayThisMenuPanel") == "StoryGallery" )
		{
			// Coming back from ViewStory, the panel sets itself up and brings itself in with a
			// fade, since ViewStory stored this panel name before leaving.
			PostStartSetup();
			panelManager.BringIn( "StoryGallery" );
			TransitionManager.instance.StartTransition( TransitionManager.eTransitionType.TT_FADEIN, 0.5f );
		}
		
		base.Start();
	}
	
	//--------------------
	protected override void OnEnable()
	{
		// base class must be called
		base.OnEnable();

		// Unity calls OnEnable before Start, so the first enable skips setup and later enables
		// rebuild the list through PostStartSetup.
		if ( isStartEventComplete )
		{
			PostStartSetup();
		}
	}
	
	//------------
	void OnDisable()
	{										
		// The back button handler is only subscribed in PostStartSetup, so it is only removed once
		// the start event has completed.
		if ( true == isStartEventComplete )
			GuiConstantsPanel.BackBtnTriggered -= OnExitEvent;
		
		ThumbnailGalleryRenderer.ThumbnailDoubleTapped -= OnThumbnailDoubleTapped;	
	}
	
	//---------------
	void Update()
	{
		// display message timer
		if ( false == lblMessage.IsHidden() )
		{
			// Counts down the seconds set when the message was shown, for example 3.0 after a
			// successful upload.
			timerMessage -= Time.deltaTime;
			
			if ( timerMessage <= 0.0f )
				lblMessage.Hide( true );
		}		
		
		// check for loading finished
		if ( true == isLoadingStoryList )
		{
			// The list only advances its load when UpdateLoad is called, so each polling branch
			// calls it every frame until IsLoadComplete.
			storyList.UpdateLoad();
			
			if ( true == storyList.IsLoadComplete() )
			{
				if ( true == storyList.IsLoadCompleteWithError() )
					Debug.Log("Load Complete with Error: " + storyList.GetLastErrorCode());
				
				Debug.Log( "Stories: Load Complete" );
				
				thumbnailRenderer.SetInputEnabled( true );
				
				// The item list goes to the renderer only on a real load, not when this branch is
				// re-entered just to refresh pagination.
				if ( false == thumbnailListSet )
				{
					thumbnailListSet = true;
					thumbnailRenderer.ResetSelection();
					// Reads the page from PlayerPrefs because PostStartSetup zeroed currentPage
					// before the load started.
					currentPage = PlayerPrefs.GetInt("CurrentThumbnailGalleryPage");
					thumbnailRenderer.SelectedPage = currentPage;
					thumbnailRenderer.SetItemList( storyList );
					thumbnailRenderer.SetVisible( true );
				}				
				
				// Clearing here lets the selection-change branch at the end of Update set the flag
				// again to re-run this block for the title and buttons.
				isLoadingStoryList = false;
				
				// set title
				if ( true == storyList.IsItemIndexValid( currentIndex ) )
				{
					FSItem item = storyList.GetItem(currentIndex);
					lblName.Text = item.name;
				}
				else
				{
					lblName.Text = string.Empty;
				}
				
				// display pagination controls, after thumbnail renderer is updated with 
				//	its selected page
				if ( 0 == currentPage )
					btnPrevPage.Hide( true );
				else
					btnPrevPage.Hide( false );
				
				// Six thumbnails fit on a page: with 13 stories, 13 / 6 = 2, so pages 0 to 2 exist
				// and Next is hidden on page 2.
				if ( currentPage >= (storyList.GetNumItems() / 6) )
					btnNextPage.Hide( true );
				else
					btnNextPage.Hide( false );
			}
		}
		// check for story upload finished
		else if ( true == isStoryToBeUploaded )
		{
			storyList.UpdateLoad();
			
			if ( true == storyList.IsLoadComplete() )
			{
				// check for warning
				if ( true == storyList.IsLoadCompleteWithError() )
				{
					// A duplicate reply switches to the last-upload-time check and returns early,
					// so the list is not reloaded yet.
					if ( eFSErrorCode.WebUpload_AlreadyUploaded == storyList.GetLastErrorCode() )
					{
						Debug.Log("Story already uploaded: " + storyList.GetLastErrorCode() + " ... checking last time uploaded.");
						
						storyList.StartCheckingLastUploadTime();
						isCheckingLastUploadTime = true;
						isStoryToBeUploaded = false;
						return;
					}
					else if ( eFSErrorCode.WebUpload_ReachedSubmissionLimit == storyList.GetLastErrorCode() )
					{
						// The submission limit only logs and then falls through to the same reload
						// as any other result, with no message shown.
						Debug.Log("Reached submission limit: " + storyList.GetLastErrorCode());
					}
				}
				else
				{
					Debug.Log( "Story: Upload Complete" );
					lblMessage.Text = "Your story was uploaded successfully.";
					lblMessage.Hide( false );
					timerMessage = 3.0f;
				}
				
				// After the upload ends, the list reloads from local storage and the thumbnail
				// cache and queue are dropped. Setting isLoadingStoryList hands control back to
				// the load branch, which rebuilds the renderer on a later frame.
				storyList.ClearList();
				storyList.Load_Local_MyStories( MainMenuManager.instance.GetCurrentUserEmail() );
				ThumbnailManager.GetInstance().ResetThumbQueue();
				thumbnailRenderer.DestroyThumbCache();
				thumbnailListSet = false;
				thumbnailRenderer.SetInputEnabled( false );
				thumbnailRenderer.SetAllowDragging( false );
				thumbnailRenderer.SetVisible( false );
				isLoadingStoryList = true;
				isStoryToBeUploaded = false;
			}
		}
		else if ( true == isCheckingLastUploadTime )
		{
			storyList.UpdateLoad();
			
			if ( true == storyList.IsLoadComplete() )
			{
				if ( true == storyList.IsLoadCompleteWithError() )
				{
					Debug.Log("Warning: upload time retrieval error." );
					isCheckingLastUploadTime = false;
					return;
				}

				// The returned value is used as the seconds since the last upload.
				int noOfSecondsPassed = storyList.GetReturnValue1();
				
				Debug.Log("Upload time retrieved: " + noOfSecondsPassed );
				
				// if less than the min minutes, show message and return.
				if ( noOfSecondsPassed < MIN_MINUTES_BETWEEN_UPLOADS * 60 )
				{
					isStoryToBeUploaded = false;					
					currentAction = eUserAction.NULL;

					PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_PIC_GALLERY_UPLOAD_DELAYED_1_1" ) + " " + 
                                                             MIN_MINUTES_BETWEEN_UPLOADS + " " +
                                                             TextManager.GetText( "MSG_PIC_GALLERY_UPLOAD_DELAYED_1_2" ) );
					thumbnailRenderer.SetInputEnabled( false );
					isCheckingLastUploadTime = false;
					return;
				}

				// generate a new guid for the item.
				storyList.RandomiseItemGuid( thumbnailRenderer.GetSelectedItem() );
				
				// try upload again.
				storyList.StartUpload_Story( thumbnailRenderer.GetSelectedItem(), isUploadChained );
				isStoryToBeUploaded = true;
				
				Debug.Log("Uploading story again with new Guid");
				isCheckingLastUploadTime = false;
			}
		}
		else if ( true == isStartEventComplete )
		{
			// only update if changed
			if ( thumbnailRenderer.GetSelectedItem() != currentIndex )
			{
				// Selection changes also update the page, since the renderer may have moved to
				// another page.
				currentIndex = thumbnailRenderer.GetSelectedItem();
				currentPage = thumbnailRenderer.SelectedPage;

				if ( null != storyList )
				{
					// set title
					if ( true == storyList.IsItemIndexValid( currentIndex ) )
					{
						FSItem item = storyList.GetItem(currentIndex);
						lblName.Text = item.name;
					}
					
					// Re-enters the load-complete block on the next frame only to update the title
					// and pagination; the list is not reloaded.
					isLoadingStoryList = true; // to reset Previous Page and Next Page buttons, if needed
				}
			}
		}
	}	
	
	//-------------------------------
	// EVENT HANDLERS
	//-------------------------------
	
	//---------------
	public void OnPopupOkEvent()
	{
		// OK carries out whatever action the handler that opened the popup stored in
		// currentAction.
		isPopupPanelActive = false;
		
		switch ( currentAction )
		{
		case eUserAction.DELETE:
		
			// check current index is still valid in list
			if ( true == storyList.IsItemIndexValid( currentIndex ) )
			{
				// The deletion is saved to local storage at once, and the selection is reset so
				// the old index is not reused.
				storyList.DeleteItem( currentIndex );
				storyList.Save_Local_MyStories();
				
				thumbnailRenderer.ResetSelection();
			}
		
			break;
			
		// The no-internet popup needs no follow-up beyond closing.
		case eUserAction.NO_INTERNET:
			
			break;
			
		case eUserAction.UPLOAD_STORY:

			isUploadChained = false;
			// Uploads the renderer's current selection, and Update watches the result through
			// isStoryToBeUploaded.
			storyList.StartUpload_Story( thumbnailRenderer.GetSelectedItem(), false );
			isStoryToBeUploaded = true;
			
			break;		
			
		case eUserAction.UPLOAD_CHAINED_STORY:

			isUploadChained = true;
			storyList.StartUpload_Story( thumbnailRenderer.GetSelectedItem(), true );
			isStoryToBeUploaded = true;
			
			break;
			
		case eUserAction.REGISTER:

			{
				// switch to 'register' panel
				thumbnailRenderer.SetInputEnabled( false );
				thumbnailRenderer.SetVisible( false );
				
				// The flag stops a second panel switch being scheduled; GoToPanel runs 0.2 seconds
				// later with nextPanel.
				if ( false == isNextPanelSet )
				{
					isNextPanelSet = true;
					nextPanel = "Profiles";
					Invoke( "GoToPanel", 0.2f );
				}
			}
			break;	
			
		case eUserAction.LOGIN:
		
			{
				// switch to 'login' panel
				thumbnailRenderer.SetInputEnabled( false );
				thumbnailRenderer.SetVisible( false );
				
				if ( false == isNextPanelSet )
				{
					isNextPanelSet = true;
					nextPanel = "Login";
					Invoke( "GoToPanel", 0.2f );					
				}
			}
			break;	
		}
		
		// Whatever branch ran, the pending action is cleared and thumbnail input turned back on.
		currentAction = eUserAction.NULL;
		thumbnailRenderer.SetInputEnabled( true );
	}
	
	//---------------
	public void OnPopupNoEvent()
	{
		// no button
	}
	
	//-------------------
	public void OnPopupCancelEvent()
	{
		// Cancel drops the pending action without running it.
		isPopupPanelActive = false;
		
		// nothing to do
		
		currentAction = eUserAction.NULL;
		thumbnailRenderer.SetInputEnabled( true );		
	}
	
	//-----------------------
	public void DismissThumbnailViewer()
	{
		// hide the thumbnail pagination
		thumbnailRenderer.SetVisible( false );
	}
	
	//-------------------
	// HELPER FUNCTIONS
	//-------------------
	
	//----------------
	private void PostStartSetup()
	{
		// Enables only the gallery renderer among the thumbnail renderers, subscribes to
		// double-tap and back events, resets the labels and indices, and starts a fresh local load
		// that Update completes. OnDisable removes both subscriptions.
		GameObject carouselCameraGO = GameObject.Find( "CarouselCamera" );
	
		if ( null != carouselCameraGO )
			carouselCameraGO.GetComponent<ThumbnailRenderer>().enabled = false;	
		
		Camera.main.GetComponent<ThumbnailGalleryRenderer>().enabled = true;	
		Camera.main.GetComponent<ThumbGalleryRenderMultSelect>().enabled = false;
		
		ThumbnailGalleryRenderer.ThumbnailDoubleTapped += OnThumbnailDoubleTapped;
		GuiConstantsPanel.BackBtnTriggered += OnExitEvent;

		GuiConstantsPanel.instance.SetGuiConstants( GuiConstantsPanel.eMenuPanel.MY_STORIES );		
		
		// init 
		lblName.Text = string.Empty;
		lblMessage.Hide( true );
		currentIndex = 0;
		currentPage = 0;
		
		// load items
		storyList = new FSItemList();
		// Loads the stories kept for the current user's email; completion is picked up by the load
		// branch of Update.
		storyList.Load_Local_MyStories( MainMenuManager.instance.GetCurrentUserEmail() );

		thumbnailListSet = false;		
		thumbnailRenderer.SetAllowDragging( false );
		thumbnailRenderer.SetInputEnabled( true );
		
		isLoadingStoryList = true;	

		GuiConstantsPanel.instance.ResetUserStatus();
	}
	
	//------------------
	private void OnExitEvent()
	{
		// Back is ignored while a popup is open or the list is still loading.
		if ( true == isPopupPanelActive )
			return;
		
		// check if still loading
		if ( true == isLoadingStoryList )
			return;
		
		// switch to 'stories' panel

		thumbnailRenderer.SetInputEnabled( false );
		thumbnailRenderer.SetVisible( false );
		
		// reset current
		currentIndex = 0;
		currentPage = 0;
		// The saved page is reset so the next visit to the gallery opens at page 0.
		PlayerPrefs.SetInt( "CurrentThumbnailGalleryPage", currentPage );		
		
		if ( false == isNextPanelSet )
		{
			isNextPanelSet = true;
			nextPanel = "Stories";		
			Invoke( "GoToPanel", 0.2f );
		}
	}
	
	//------------------
	private void OnNextPageEvent()
	{
		// check if still loading
		if ( true == isLoadingStoryList )
			return;

		if ( true == isStoryToBeUploaded )
			return;	
		
		if ( true == isCheckingLastUploadTime )
			return;
		
		// Moving forward always makes a previous page available.
		btnPrevPage.Hide( false );
		
		// update current page
		++ currentPage;
		
		// check if hit bottom of list
		if ( currentPage >= ( storyList.GetNumItems() / 6 ) )
		{
			// Clamps to the last page, which is the item count divided by six, and hides Next
			// there.
			currentPage = ( storyList.GetNumItems() / 6 );
			btnNextPage.Hide( true );
		}

		// The page is saved so Start and the load branch can restore it when the panel is built
		// again.
		PlayerPrefs.SetInt( "CurrentThumbnailGalleryPage", currentPage );
		thumbnailRenderer.SelectedPage = currentPage;
	}
	
	//----------------------
	private void OnPreviousPageEvent()
	{
		// check if still loading
		if ( true == isLoadingStoryList )
			return;
		
		if ( true == isStoryToBeUploaded )
			return;
		
		if ( true == isCheckingLastUploadTime )
			return;
		
		btnNextPage.Hide( false );
		
		// update current page
		-- currentPage;
		
		// check if hit top of list
		if ( currentPage <= 0 )
		{
			// Clamps at the first page and hides Previous there.
			currentPage = 0;
			btnPrevPage.Hide( true );
		}

		PlayerPrefs.SetInt( "CurrentThumbnailGalleryPage", currentPage );
		thumbnailRenderer.SelectedPage = currentPage;
	}	
	
	//-------------------
	private void OnPlayStoryEvent()
	{
		if ( true == isPopupPanelActive )
			return;
		
		// check if still loading
		if ( true == isLoadingStoryList )
			return;
		
		// check for help mode
		if ( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			PopupManager.instance.ShowHelpOk( TextManager.GetText( "HELP_STORYGALLERY_PLAY_STORY" ) );		
		}
		else
		{
			thumbnailRenderer.SetInputEnabled( false );
			
			// A negative selection from the renderer means no story is selected.
			if ( 0 > thumbnailRenderer.GetSelectedItem() )
			{
				currentAction = eUserAction.NULL;
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_SELECT_STORY" ) );					
				return;			
			}
			
			// Also checks currentIndex, which Update copies from the renderer when the selection
			// changes.
			if ( false == storyList.IsItemIndexValid( currentIndex ) )
			{
				currentAction = eUserAction.NULL;
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_TALE_INVALID_INDEX" ) );
				return;
			}
			
			ViewStory();
		}
	}

	//-------------------
	private void OnEditStoryEvent()
	{
		if ( true == isPopupPanelActive )
			return;
		
		// check if still loading
		if ( true == isLoadingStoryList )
			return;
		
		// check for help mode
		if ( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			PopupManager.instance.ShowHelpOk( TextManager.GetText( "HELP_STORYGALLERY_EDIT_STORY" ) );		
		}
		else
		{		
			thumbnailRenderer.SetInputEnabled( false );

			if ( 0 > thumbnailRenderer.GetSelectedItem() )
			{
				currentAction = eUserAction.NULL;
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_SELECT_STORY" ) );					
				return;			
			}			
		
			// check current index is still valid in tale list
			if ( true == storyList.IsItemIndexValid( currentIndex ) )
			{
				// show edit story panel
				thumbnailRenderer.SetVisible( false );

				// The story editor gets its entry mode and the story GUID through PlayerPrefs.
				PlayerPrefs.SetString( "StoryEditorEntryMode", "editstory" );
				PlayerPrefs.SetString( "CurrentStoryGUID", storyList.GetItem( currentIndex ).guid );

				if ( false == isNextPanelSet )
				{
					isNextPanelSet = true;
					nextPanel = "StoryEditor";
					Invoke( "GoToPanel", 0.2f );					
				}
			}
		}
	}
		
	//---------------
	private void OnDeleteStoryEvent()
	{				
		if ( true == isPopupPanelActive )
			return;
		
		// check if still loading or uploading
		if ( true == isLoadingStoryList || true == isStoryToBeUploaded || true == isCheckingLastUploadTime )
			return;
	
		// check for help mode
		if ( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			PopupManager.instance.ShowHelpOk( TextManager.GetText( "HELP_STORYGALLERY_DELETE_STORY" ) );		
		}
		else
		{		
			thumbnailRenderer.SetInputEnabled( false );
			
			if ( 0 > thumbnailRenderer.GetSelectedItem() )
			{
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_SELECT_STORY" ) );					
			}
			else if ( false == storyList.IsItemIndexValid( currentIndex ) )
			{
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_TALE_INVALID_INDEX" ) );						
			}
			else
			{
				// Only asks for confirmation here; the item is deleted in OnPopupOkEvent if the
				// user presses OK.
				currentAction = eUserAction.DELETE;
				PopupManager.instance.ShowMessageCancelOk( this, TextManager.GetText( "MSG_STORY_GALLERY_OK_DELETE_STORY" ) );				
			}
			thumbnailRenderer.SetInputEnabled( false );
		}
					
	}
		
	//---------------
	private void OnUploadStoryEvent()
	{
		if ( true == isPopupPanelActive )
			return;
		
		// check if still loading
		if ( true == isLoadingStoryList )
			return;
		
		// check if still uploading
		if ( true == isStoryToBeUploaded )
			return;
		
		// check for help mode
		if ( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			PopupManager.instance.ShowHelpOk( TextManager.GetText( "HELP_STORYGALLERY_UPLOAD_STORY" ) );		
			return;
		}
		
		// Without a network the upload stops here, before the selection and login checks.
		if ( Application.internetReachability == NetworkReachability.NotReachable )
		{
			currentAction = eUserAction.NO_INTERNET;
			PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_NO_INTERNET" ), 44.0f );
			return;
		}
		
		thumbnailRenderer.SetInputEnabled( false );

		if ( 0 > thumbnailRenderer.GetSelectedItem() )
		{
			PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_SELECT_STORY" ) );
			return;
		}				
		
		// check if user has profile
		bool isUserLoggedIn = ( PlayerPrefs.GetInt("ProfileLoginOK") == 1 ) ? true : false;	
		
		if ( isUserLoggedIn == false )
		{
			currentAction = eUserAction.NULL;
			string userName = PlayerPrefs.GetString( "ProfileName" );

			// No stored profile name leads to registration, and a known name leads to the login
			// panel, each through a confirm popup.
			if ( string.Empty == userName )
			{
				currentAction = eUserAction.REGISTER;
				PopupManager.instance.ShowMessageCancelOk( this, TextManager.GetText( "MSG_STORY_GALLERY_PROFILE_THEN_UPLOAD" ) );
			}
			else
			{
				currentAction = eUserAction.LOGIN;
				PopupManager.instance.ShowMessageCancelOk( this, TextManager.GetText( "MSG_HI" ) + " " + userName + TextManager.GetText( "MSG_STORY_GALLERY_LOGIN_THEN_UPLOAD" ) );
			}
			
			thumbnailRenderer.SetInputEnabled( false );
		}
		else
		{
			// Logged in: check there is a story and a selection before asking for confirmation.
			isStoryToBeUploaded = false;
	
			// check for no stories
			if ( 0 >= storyList.GetNumItems() )
			{
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_NO_STORY_TO_UPLOAD" ) );				
			}
			// check for empty selection ... nothing selected
			else if ( 0 > thumbnailRenderer.GetSelectedItem() )
			{
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_SELECT_STORY" ) );
			}
			else
			{
				currentAction = eUserAction.UPLOAD_STORY;
				// The confirm popup has a field prefilled with the selected story's name, looked
				// up through its GUID.
				PopupManager.instance.ShowMessageFieldCancelOk( this, TextManager.GetText( "MSG_STORY_GALLERY_OK_UPLOAD_STORY" ), storyList.GetItemNameByGUID( storyList.GetItem( currentIndex ).guid ) ); 
			}
			
			thumbnailRenderer.SetInputEnabled( false );
		}
	}
	
	//---------------
	private void OnUploadChainedStoryEvent()
	{
		// Follows the same checks as OnUploadStoryEvent but stores UPLOAD_CHAINED_STORY, so OK
		// starts a chained upload.
		if ( true == isPopupPanelActive )
			return;
		
		// check if still loading
		if ( true == isLoadingStoryList )
			return;
		
		// check if still uploading
		if ( true == isStoryToBeUploaded )
			return;
		
		// check for help mode
		if ( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			PopupManager.instance.ShowHelpOk( TextManager.GetText( "HELP_STORYGALLERY_UPLOAD_STORY" ) );		
			return;
		}		
		
		if ( Application.internetReachability == NetworkReachability.NotReachable )
		{
			currentAction = eUserAction.NO_INTERNET;
			PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_NO_INTERNET" ), 44.0f );
			return;
		}
		
		thumbnailRenderer.SetInputEnabled( false );
		
		if ( 0 > thumbnailRenderer.GetSelectedItem() )
		{
			PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_SELECT_STORY" ) );
			return;
		}				
		
		// check if user has profile
		bool isUserLoggedIn = ( PlayerPrefs.GetInt("ProfileLoginOK") == 1 ) ? true : false;	
		
		if ( isUserLoggedIn == false )
		{
			currentAction = eUserAction.NULL;
			string userName = PlayerPrefs.GetString( "ProfileName" );

			if ( string.Empty == userName )
			{
				currentAction = eUserAction.REGISTER;
				PopupManager.instance.ShowMessageCancelOk( this, TextManager.GetText( "MSG_STORY_GALLERY_PROFILE_THEN_UPLOAD" ) );
			}
			else
			{
				currentAction = eUserAction.LOGIN;
				PopupManager.instance.ShowMessageCancelOk( this, TextManager.GetText( "MSG_HI" ) + " " + userName + TextManager.GetText( "MSG_STORY_GALLERY_LOGIN_THEN_UPLOAD" ) );
			}
			
			thumbnailRenderer.SetInputEnabled( false );
		}
		else
		{
			isStoryToBeUploaded = false;
			
			// check for no stories
			if ( 0 >= storyList.GetNumItems() )
			{
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_NO_STORY_TO_UPLOAD" ) );					
			}
			// check for empty selection ... nothing selected
			else if ( 0 > thumbnailRenderer.GetSelectedItem() )
			{
				PopupManager.instance.ShowMessageOk( this, TextManager.GetText( "MSG_STORY_GALLERY_SELECT_STORY" ) );
			}
			else
			{
				// OK on this popup makes OnPopupOkEvent start the upload with the chained flag
				// set.
				currentAction = eUserAction.UPLOAD_CHAINED_STORY;
				PopupManager.instance.ShowMessageFieldCancelOk( this, TextManager.GetText( "MSG_STORY_GALLERY_OK_UPLOAD_CHAINED_STORY" ), storyList.GetItemNameByGUID( storyList.GetItem( currentIndex ).guid ) ); 
			}
			
			thumbnailRenderer.SetInputEnabled( false );
		}	
	}
	
	//--- DOUBLE TAPS ---
	private void OnThumbnailDoubleTapped()
	{
		// A double tap on a thumbnail goes through the same checks as the play button.
		OnPlayStoryEvent();
	}
	
	//-------------------
	private void ViewStory()
	{
		// store the page
		PlayerPrefs.SetInt( "CurrentThumbnailGalleryPage", currentPage );
		
		// store current tale GUID
		PlayerPrefs.SetString( "CurrentStoryGUID", storyList.GetItem( currentIndex ).guid );
		
		// store EntryMode for gallery state, so panel can return to it
		PlayerPrefs.SetInt( "PaintAppMode", (int)ePaintMode.VIEW_STORY );
		// Naming this panel here makes Start bring the gallery back on the saved page when the
		// viewer returns.
		PlayerPrefs.SetString( "DisplayThisMenuPanel", "StoryGallery" );
		
		// hide thumbnail renderer
		thumbnailRenderer.SetVisible( false );
		
		// switch to 'story viewing' panel
		if ( false == isNextPanelSet )
		{
			isNextPanelSet = true;
			nextPanel = "ViewingGallery";
			Invoke( "GoToPanel", 0.2f );
		}
	}
}
