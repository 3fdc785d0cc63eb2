/*
 * Shows one picture or plays a story page by page, for either the user's own local content or
 * community content, and offers the actions that fit the mode read from PlayerPrefs
 * "PaintAppMode". PostStartSetup, run from OnEnable once Start has completed, picks the mode,
 * loads the first image and sets the viewing flags. Update then acts as a state machine that polls
 * at most one FSItemList operation per frame (page download, rating, report, upload, upload-time
 * check) and times story pages. Button handlers set currentAction before showing a popup, and
 * OnPopupOkEvent or OnPopupCancelEvent finish or abandon that action. Touches outside the GUI
 * either toggle the button panel or, after a drag, turn pages.
 */
using System ;
using System.Collections.Generic ;
using System.Runtime.InteropServices ;
using System.Text ;
using System.IO ;
using UnityEngine ;

public class ViewingGalleryPanel : GUIBasePanel, IPopupPanel
{
	/// <summary>
	/// Update compares the value FSItemList returns as the last upload time against this times 60,
	/// which is 180: a returned 120 blocks the repeat upload and 200 lets it go ahead.
	/// </summary>
	private const int MIN_MINUTES_BETWEEN_UPLOADS = 3 ;
	/// <summary>
	/// Seconds each story page stays on screen. StoryDisplayNextPage resets the timer to this
	/// value, and Update counts it down with Time.deltaTime.
	/// </summary>
	private const float STORY_PAGE_VIEW_DURATION = 3.0f ;
	
	public UIButton btnPlay ;
	public UIButton btnComment ;
	public UIButton btnRate ;
	public UIButton btnReport ;
	public UIButton btnEdit ;
	public UIButton btnDelete ;
	public UIButton btnUpload ;
	public UIButton btnAddPage ;
	public UIButton btnNextPage ;
	public UIButton btnPrevPage ;
	
	public PopupRatingsSearchPanel popupRatingsPanel ;

	public SpriteText lblPicture ;
	public SpriteText lblUserName ;
	
	public SimpleSprite displaySprite ;
	public Texture2D whiteTexture ;
	
	/// <summary>
	/// The action waiting for a popup answer. OnPopupOkEvent dispatches on it and then resets it to
	/// NULL, so every handler must set it before opening its popup.
	/// </summary>
	private eUserAction currentAction = eUserAction.NULL ;
	/// <summary>
	/// A single reusable texture: each LoadAndViewTexture call overwrites it. It is created in
	/// Start and destroyed in OnDestroy.
	/// </summary>
	private Texture2D tex2D = null ;
	/// <summary>
	/// Whether the action buttons and back button are shown. A plain tap toggles it, and reaching
	/// the end of a story sets it true.
	/// </summary>
	private bool isDisplayingViewingPanels = false ;
	/// <summary>
	/// While true, Update stops counting down the story page timer, so playback pauses under a
	/// comment or rating dialog.
	/// </summary>
	private bool isCommentsOrRatingsActive = false ;
	/// <summary>
	/// Checked first in Update; while a community page downloads, every other Update branch is
	/// skipped.
	/// </summary>
	private bool isDownloadingStoryPage = false ;
	/// <summary>
	/// The viewing flags are cleared while a network operation runs and restored when it completes
	/// or is cancelled, which keeps page timing and tap handling off during that time.
	/// </summary>
	private bool isViewingPicture = false ;
	private bool isViewingCommunityPicture = false ;
	private bool isViewingStory = false ;
	private bool isViewingCommunityStory = false ;
	private bool isViewingCommunityChainedStory = false ;
	/// <summary>
	/// Each of these flags selects one polling branch in Update; the first branch that is set wins
	/// for that frame.
	/// </summary>
	private bool isPictureToBeUploaded = false ;
	private bool isCheckingLastUploadTime = false ;
	private bool isReportingContent = false ;
	private bool isRatingContent = false ;
	private bool isCheckingForRatings = false ;
	
	/// <summary>
	/// Rating and reporting requests go through this list, which is created on first use and then
	/// reused.
	/// </summary>
	private FSItemList ratingList = null ;
	/// <summary>
	/// Holds the user's local pictures for delete and upload; after a delete it is set to null so
	/// the next use builds a fresh one.
	/// </summary>
	private FSItemList pictureList = null ;
	/// <summary>
	/// Holds own-story pages loaded locally, or acts as the downloader for community story pages.
	/// </summary>
	private FSItemList storyPageList = null ;
	/// <summary>
	/// Community page GUIDs copied from PlayerPrefsX on entry; in community mode storyPageIndex
	/// indexes into this list.
	/// </summary>
	private List<string> storyPageGuids = null ;
	private List<string> storyAuthors = null ;
	private string storyTitle = "" ;
	private float storyPageViewTimer = 0.0f ;
	
	private string contentDirectory = "" ;
	private bool isCommentsAvailable = true ;
	private bool isRatingsAvailable = true ;
	private bool isReportsAvailable = true ;
	private bool isUploadsAvailable = true ;
	/// <summary>
	/// The value -1 means no page is shown yet, so the first advance lands on index 0.
	/// </summary>
	private int storyPageIndex = -1 ;
	/// <summary>
	/// Set by a drag or an arrow button and consumed by StoryDisplayNextPage, which resets it; the
	/// direction below is +1 for forward and -1 for back.
	/// </summary>
	private bool isPageSwiped = false ;
	private int pageSwipeDirection = 0 ;
	
	/// <summary>
	/// GUIDs of pictures that belong to stories; OnDeleteEvent refuses to delete any picture in
	/// this list.
	/// </summary>
	private List<string> listOfPicturesInStories = null ;

	/// <summary>
	/// PopupManager calls this when the user confirms a popup; it finishes whichever action
	/// currentAction names.
	/// </summary>
	public void OnPopupOkEvent()
	{
		switch (currentAction)
		{
		case eUserAction.COMMENT_BLOCKED:
			// Runs OnCommentEvent again after 0.6 s, which restores COMMENT as the pending action.
			Invoke("OnCommentEvent",0.6f) ;
			break ;
		case eUserAction.COMMENT:
				Debug.Log("COMMENTED OK ***********************") ;
				// A value of 1 marks a rejected comment. The return skips the reset to NULL at the
				// end, so COMMENT_BLOCKED survives and the next OK restarts commenting.
				if (PlayerPrefs.GetInt("UserCommentProfanityIssue") == 1)
				{
					currentAction = eUserAction.COMMENT_BLOCKED ;
					PopupManager.instance.ShowMessageOk(this,TextManager.GetText("MSG_COMMENT_PROFANITY_FAIL"),44) ;
					isCommentsOrRatingsActive = false ;
					return ;
				}
			// An accepted comment hides the button until OnEnable makes comments available again
			// on the next visit.
			btnComment.Hide(true) ;
			isCommentsAvailable = false ;
			isCommentsOrRatingsActive = false ;
				break ;
			case eUserAction.RATE:
				Debug.Log("RATED OK ***********************") ;
				// The rating value comes from "CommunitySearchRating". Clearing the viewing flags
				// and setting isRatingContent hands control to Update's rating branch. In modes
				// other than the two community ones nothing starts and isRatingContent stays
				// false.
				isRatingContent = false ;
				if (ratingList == null)	
				{
	    			ratingList = new FSItemList() ;
				}
				switch(PlayerPrefs.GetInt("PaintAppMode"))
				{
				case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
		    		ratingList.StartPictureRating(PlayerPrefs.GetString("CommunityPictureGUID"),PlayerPrefs.GetInt("CommunitySearchRating")) ;
					isViewingCommunityPicture = false ;
					isViewingCommunityStory = false ;
					isRatingContent = true ;
			   		break ;
				case (int)ePaintMode.VIEW_COMMUNITY_STORY :
		    		ratingList.StartStoryRating(PlayerPrefs.GetString("CommunityStoryGUID"),PlayerPrefs.GetInt("CommunitySearchRating")) ;
					isViewingCommunityPicture = false ;
					isViewingCommunityStory = false ;
					isRatingContent = true ;
			   		break ;
				}
				// Rate is hidden whatever the mode, so one rating can be sent per visit.
				btnRate.Hide(true) ;
				isRatingsAvailable = false ;
				isCommentsOrRatingsActive = false ;
				break ;
			case eUserAction.PRE_REPORT:
				// First report confirmation. After 0.5 s a second popup opens with REPORT pending,
				// so two OKs are needed before a report is sent.
				Invoke("ShowMessageReportContentOK",0.5f) ;
				break ;
			case eUserAction.REPORT:
				Debug.Log("REPORTED STARTING ***********************") ;
				// Same pattern as RATE: clearing the viewing flags and setting isReportingContent
				// lets Update poll the report request.
				isReportingContent = false ;

				if (ratingList == null)	
				{
	    			ratingList = new FSItemList() ;
				}
				switch(PlayerPrefs.GetInt("PaintAppMode"))
				{
				case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
		    		ratingList.StartReportingPicture(PlayerPrefs.GetString("CommunityPictureGUID")) ;
					isViewingCommunityPicture = false ;
					isViewingCommunityStory = false ;
					isReportingContent = true ;
			   		break ;
				case (int)ePaintMode.VIEW_COMMUNITY_STORY :
		    		ratingList.StartReportingStory(PlayerPrefs.GetString("CommunityStoryGUID")) ;
					isViewingCommunityPicture = false ;
					isViewingCommunityStory = false ;
					isReportingContent = true ;
		   			break ;
				}
				break ;
		case eUserAction.EDIT :
			break ;
		// Reloads the user's local list, removes the entry with the current GUID, saves the list
		// and leaves the viewer.
		case eUserAction.DELETE :
			if (pictureList == null)	
			{
    			pictureList = new FSItemList() ;
			}
    		pictureList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail()) ;
			pictureList.DeleteItem(pictureList.GetItemIndexByGUID(PlayerPrefs.GetString("CurrentPictureGUID"))) ;
    		pictureList.Save_Local_MyPictures() ;
			pictureList = null ;
		   	OnExitEvent() ;
			break ;
		// Starts uploading the current picture; with the viewing flags off, Update's upload branch
		// polls it until it completes.
		case eUserAction.UPLOAD :
			if (pictureList == null)	
			{
    			pictureList = new FSItemList() ;
			}
    		pictureList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail()) ;
    		pictureList.StartUpload_Picture(pictureList.GetItemIndexByGUID(PlayerPrefs.GetString("CurrentPictureGUID"))) ;
 			isViewingPicture = false ;
			isViewingStory = false ;
			isPictureToBeUploaded = true ;
		   	break ;
		// Confirms the chained-story panel: shows page 0, then calls OnPlayEvent 0.3 s later,
		// which sets the story viewing flag so Update starts timing pages.
		case eUserAction.START_CHAINED_STORY :
			StoryDisplayNextPage() ;
			Invoke("OnPlayEvent",0.3f) ;
			break ;
		case eUserAction.STORY_COMPLETE :
			Invoke("OnExitEvent",0.5f) ;
			break ;
		case eUserAction.NO_INTERNET :
			break ;
		}

		// Reached by every case except the blocked-comment return above.
		currentAction = eUserAction.NULL ;
	}
	
	public void OnPopupNoEvent()
	{
	}
	
	/// <summary>
	/// Drops any pending operation flags and restores the viewing flag for the current mode, so
	/// page timing and taps resume.
	/// </summary>
	public void OnPopupCancelEvent()
	{
		isCommentsOrRatingsActive = false ;
		isReportingContent = false ;
		isRatingContent = false ;
		isPictureToBeUploaded = false ;
		isCheckingForRatings = false ;
		switch(PlayerPrefs.GetInt("PaintAppMode"))
		{
		case (int)ePaintMode.VIEW_PICTURE :
			isViewingPicture = true ;
	   		break ;
		case (int)ePaintMode.VIEW_STORY :
			isViewingStory = true ;
	   		break ;
		case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
			isViewingCommunityPicture = true ;
	   		break ;
		case (int)ePaintMode.VIEW_COMMUNITY_STORY :
			isViewingCommunityStory = true ;
	   		break ;
		}

		currentAction = eUserAction.NULL ;
	}

	/// <summary>
	/// Second report step; its OK reaches the REPORT case in OnPopupOkEvent.
	/// </summary>
	private void ShowMessageReportContentOK()
	{
		currentAction = eUserAction.REPORT ;
		PopupManager.instance.ShowMessageReportOk(this,TextManager.GetText("MSG_COMMENTS_PRE_REPORT_CONTENT")) ;
	}
	
	/// <summary>
	/// Ignored while a rating, report or upload is in progress. Otherwise it hides Play and sets
	/// the story viewing flag for the mode, which restarts Update's page timer.
	/// </summary>
	public void OnPlayEvent()
	{
		if (isCheckingForRatings == true ||
			isReportingContent == true ||
			isPictureToBeUploaded == true ||
			isCheckingForRatings == true ||
			isRatingContent == true)
		{
			return ;
		}
		btnPlay.Hide(true) ;
		currentAction = eUserAction.PLAY ;
		switch(PlayerPrefs.GetInt("PaintAppMode"))
		{
		case (int)ePaintMode.VIEW_STORY :
			isViewingStory = true ;
	   		break ;
		case (int)ePaintMode.VIEW_COMMUNITY_STORY :
			isViewingCommunityStory = true ;
	   		break ;
		}
	}

	/// <summary>
	/// The arrow buttons act like a swipe: they set the direction and advance at once instead of
	/// waiting for the timer.
	/// </summary>
	public void OnPrevPageEvent()
	{
		if (isCheckingForRatings == true ||
			isReportingContent == true ||
			isRatingContent == true)
		{
			return ;
		}
		isPageSwiped = true ;
		pageSwipeDirection = -1 ;
		StoryDisplayNextPage() ;
	}

	public void OnNextPageEvent()
	{
		if (isCheckingForRatings == true ||
			isReportingContent == true ||
			isRatingContent == true)
		{
			return ;
		}
		isPageSwiped = true ;
		pageSwipeDirection = 1 ;
		StoryDisplayNextPage() ;
	}
	
	/// <summary>
	/// Opens the ratings popup; its OK arrives as RATE. The flag pauses story playback meanwhile.
	/// </summary>
	public void OnRateEvent()
	{
		if (isCheckingForRatings == true ||
			isReportingContent == true ||
			isRatingContent == true)
		{
			return ;
		}
		currentAction = eUserAction.RATE ;
		popupRatingsPanel.OnShowPanelEvent(this,false) ;
		isCommentsOrRatingsActive = true ;
	}
	
	/// <summary>
	/// Sets COMMENT as the pending action so the next OK runs the comment branch, and pauses the
	/// story timer.
	/// </summary>
	public void OnCommentEvent()
	{
		if (isCheckingForRatings == true ||
			isReportingContent == true ||
			isRatingContent == true)
		{
			return ;
		}
		currentAction = eUserAction.COMMENT ;
		isCommentsOrRatingsActive = true ;
	}
	
	/// <summary>
	/// First of two confirmations before a report is sent; see PRE_REPORT in OnPopupOkEvent.
	/// </summary>
	public void OnReportEvent()
	{
		if (isCheckingForRatings == true ||
			isReportingContent == true ||
			isRatingContent == true)
		{
			return ;
		}
		currentAction = eUserAction.PRE_REPORT ;
		PopupManager.instance.ShowMessageReportOk(this,TextManager.GetText("MSG_COMMENTS_REPORT_CONTENT"),24) ;
	}
	
	/// <summary>
	/// For an own picture, switches to edit mode and loads the painting scene through the Loading
	/// scene. The touch delegate and back-button handler are removed here because this path does
	/// not go through OnExitEvent. For an own story, it stores the editor as the next menu panel
	/// and exits.
	/// </summary>
	private void OnEditEvent()
	{
		switch(PlayerPrefs.GetInt("PaintAppMode"))
		{
		case (int)ePaintMode.VIEW_PICTURE :
			PlayerPrefs.SetInt("PaintAppMode",(int)ePaintMode.EDIT_CURRENT_PICTURE) ;
			UIManager.instance.RemoveNonUIHitDelegate(ManageNonEZGUITouches) ;
			GuiConstantsPanel.BackBtnTriggered -= OnExitEvent ;
			PlayerPrefs.SetString("LoadingSceneTarget","PaintApp") ;
			Application.LoadLevel("Loading") ;
	   		break ;
		case (int)ePaintMode.VIEW_STORY :
			PlayerPrefs.SetString("DisplayThisMenuPanel","StoryEditor") ;
			PlayerPrefs.SetString("StoryEditorEntryMode","editstory") ;
			OnExitEvent() ;
	   		break ;
		}
	}

	/// <summary>
	/// Switches to drawing a new picture, records CommunityGallery as the menu panel to show next,
	/// and loads the painting scene the same way as editing.
	/// </summary>
	private void OnAddPageEvent()
	{
		PlayerPrefs.SetInt("PaintAppMode",(int)ePaintMode.EDIT_NEW_PICTURE) ;
		PlayerPrefs.SetString("DisplayThisMenuPanel","CommunityGallery") ;
		UIManager.instance.RemoveNonUIHitDelegate(ManageNonEZGUITouches) ;
		GuiConstantsPanel.BackBtnTriggered -= OnExitEvent ;
		PlayerPrefs.SetString("LoadingSceneTarget","PaintApp") ;
		Application.LoadLevel("Loading") ;
	}
	
	/// <summary>
	/// A linear search for the current GUID; for example, GUID "a" in ["b","a"] matches at index 1.
	/// A match shows an information popup with NULL pending, so its OK does nothing. With no match,
	/// the user is asked to confirm and DELETE is pending.
	/// </summary>
	private void OnDeleteEvent()
	{
		bool isPictureUsedInStory = false ;
		string guidToBeDeleted = PlayerPrefs.GetString("CurrentPictureGUID") ;
		for (int ii = 0 ; ii < listOfPicturesInStories.Count ; ii++)
		{
			if (guidToBeDeleted == listOfPicturesInStories[ii])
			{
				isPictureUsedInStory = true ;
				break ;
			}
			
		}
		
		if (isPictureUsedInStory == true)
		{
			currentAction = eUserAction.NULL ;
			PopupManager.instance.ShowMessageOk(this,TextManager.GetText("MSG_PIC_GALLERY_DOODLE_MEMBER_OF_TALE")) ;
		}
		else
		{
			currentAction = eUserAction.DELETE ;
			PopupManager.instance.ShowMessageCancelOk(this,TextManager.GetText("MSG_PIC_GALLERY_DELETE_DOODLE")) ;
		}
	}
	/// <summary>
	/// Repeat taps are ignored while an upload is already being polled.
	/// </summary>
	private void OnUploadEvent()
	{
		if (isPictureToBeUploaded == true)
		{
			return ;
		}
		currentAction = eUserAction.UPLOAD ;
		PopupManager.instance.ShowMessageCancelOk(this,TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DOODLE")) ;
	}
	
	/// <summary>
	/// Releases the texture created in Start.
	/// </summary>
	void OnDestroy()
	{
		Destroy(tex2D) ;
		tex2D = null ;
	}
	
	/// <summary>
	/// Runs each time the panel is enabled: it resets per-visit availability and the stored comment
	/// state. PostStartSetup runs here only after isStartEventComplete is true.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable() ;
		isDisplayingViewingPanels = false ;
		isViewingPicture = false ;
		isViewingCommunityPicture = false ;
		isViewingStory = false ;
		isViewingCommunityStory = false ;
		isViewingCommunityChainedStory = false ;
		isCommentsAvailable = true ;
		isRatingsAvailable = true ;
		isReportsAvailable = true ;
		isUploadsAvailable = true ;
		PlayerPrefs.SetInt("UserCommentProfanityIssue",0) ;
		PlayerPrefs.SetString("UserCommentString","") ;
		if (isStartEventComplete == true)
		{
			PostStartSetup() ;
		}
	}
	
	/// <summary>
	/// Allocates the lists and the reusable 1024x1024 texture that PostStartSetup,
	/// StoryDisplayNextPage and LoadAndViewTexture use.
	/// </summary>
	protected override void Start()
	{
		lblPicture.Text = "" ;
		lblUserName.Text = "" ;
		storyPageGuids = new List<string>() ;
		storyAuthors = new List<string>() ;
		storyTitle = "" ;
		tex2D = new Texture2D(1024,1024) ;
		listOfPicturesInStories = new List<string>() ;
		
		base.Start() ;
	}
	
	/// <summary>
	/// Registers the touch delegate and the back-button handler; OnExitEvent, OnEditEvent and
	/// OnAddPageEvent remove them again. It then blanks the display with the white texture and
	/// clears lists left from the last visit.
	/// </summary>
	private void PostStartSetup()
	{
		UIManager.instance.AddNonUIHitDelegate(ManageNonEZGUITouches) ;
		GuiConstantsPanel.BackBtnTriggered += OnExitEvent ;
		GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.VIEWING_GALLERY) ;
		GuiConstantsPanel.instance.DisplayUserStatus(false) ;
		
		HideButtons() ;
		displaySprite.SetTexture(whiteTexture) ;
		if (pictureList != null) pictureList.ClearList() ;
		if (storyPageList != null) storyPageList.ClearList() ;
		if (ratingList != null) ratingList.ClearList() ;
		string filePath = "" ;

	    // Editor, Windows, Android and macOS read content from persistentDataPath; every other
	    // platform uses the documents path from SharedScripts.
	    if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
	    {
			contentDirectory = Application.persistentDataPath ;
		}
		else
		{
			contentDirectory = SharedScripts.instance.GetiPhoneDocumentsPath() ;
		}
		
		bool isUserLoggedIn = false ;
        if (PlayerPrefs.GetInt("ProfileLoginOK") != 0) 
		{
			isUserLoggedIn = true ;
		}
		
		// When not logged in, comments, ratings, reports and uploads are all turned off for this
		// visit.
		if (isUserLoggedIn == false)
		{
			isCommentsAvailable = false ;
			isRatingsAvailable = false ;
			isReportsAvailable = false ;
			isUploadsAvailable = false ;
		}

		switch(PlayerPrefs.GetInt("PaintAppMode"))
		{
		// Loads "<dir>/<guid>_XL.jpg"; a GUID "abc" gives "<dir>/abc_XL.jpg". It also fetches the
		// pictures used in stories, which the delete check needs.
		case (int)ePaintMode.VIEW_PICTURE :
			filePath = contentDirectory + "/" + PlayerPrefs.GetString("CurrentPictureGUID") + "_XL.jpg" ;
	        LoadAndViewTexture(filePath) ;
			if (isUploadsAvailable == false)
			{
				btnUpload.Hide(true) ;
			}
			
			if (listOfPicturesInStories.Count > 0) listOfPicturesInStories.Clear() ;
			FSItemList floader = new FSItemList() ; 
			listOfPicturesInStories = floader.GetListOfPicturesUsedInStories() ;
			floader = null ;

			isViewingPicture = true ;
	   		break ;
		// Community pictures are read from the fixed file download_XL.jpg. If the user has already
		// rated this content, both rating and reporting are disabled.
		case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
			filePath = contentDirectory + "/download_XL.jpg" ;
	        LoadAndViewTexture(filePath) ;
			if (isRatingsAvailable == false || 
			    PlayerPrefs.GetInt("HasUserRatedThisContent") == 1)
			{
				btnRate.Hide(true) ;
				isRatingsAvailable = false ;
				btnReport.Hide(true) ;
				isReportsAvailable = false ;
			}
			if (isCommentsAvailable == false)
			{
				btnComment.Hide(true) ;
			}
			if (isReportsAvailable == false)
			{
				btnReport.Hide(true) ;
			}
			
			isViewingCommunityPicture = true ;
	   		break ;
		// Starts at index -1, so this first StoryDisplayNextPage shows page 0 and starts the page
		// timer.
		case (int)ePaintMode.VIEW_STORY :
			btnPlay.Hide(false) ;
			storyPageList = new FSItemList() ;
			storyPageList.Load_Local_Story(PlayerPrefs.GetString("CurrentStoryGUID")) ;
		    storyPageIndex = -1 ;
		    storyPageViewTimer = 0.0f ;
			StoryDisplayNextPage() ;
			if (isUploadsAvailable == false)
			{
				btnUpload.Hide(true) ;
			}
	   		break ;
		// Chained stories wait for the chained-story panel, with START_CHAINED_STORY pending.
		// Other stories start downloading page 0 at once.
		case (int)ePaintMode.VIEW_COMMUNITY_STORY :
			storyPageList = new FSItemList() ;
		    storyPageIndex = -1 ;
		    storyPageViewTimer = 0.0f ;

		    storyPageGuids.Clear() ;
		    string[] pageGuids = PlayerPrefsX.GetStringArray("CommunityStoryListForViewing") ;
			foreach (string pageGuid in pageGuids)
			{
		    	storyPageGuids.Add(pageGuid) ;
			}

			if (PlayerPrefs.GetInt("IsCurrentStoryChained") == 1)
			{
				btnPlay.Hide(true) ;
			    storyAuthors.Clear() ;
			    string[] authorNames = PlayerPrefsX.GetStringArray("CommunityAuthorListForViewing") ;
			    string titleName = PlayerPrefs.GetString("CommunityTitleForViewing") ;
				currentAction = eUserAction.START_CHAINED_STORY ;
				PopupManager.instance.ShowChainedStoryPanel(this,authorNames,titleName) ;
			}
			else
			{
				btnPlay.Hide(false) ;
				StoryDisplayNextPage() ;
			}
			// Unlike the community picture case, having already rated hides only Rate here; Report
			// stays available.
			if (isRatingsAvailable == false || 
			    PlayerPrefs.GetInt("HasUserRatedThisContent") == 1)
			{
				btnRate.Hide(true) ;
				isRatingsAvailable = false ;
			}
			if (isCommentsAvailable == false)
			{
				btnComment.Hide(true) ;
			}
			if (isReportsAvailable == false)
			{
				btnReport.Hide(true) ;
			}
	   		break ;
		}
	}
	
	/// <summary>
	/// The branches run in priority order and each one returns, so at most one of them acts per
	/// frame.
	/// </summary>
	void Update()
	{
		if(     isDownloadingStoryPage)
		{
			if (storyPageList == null) return ;
			
		    storyPageList.UpdateLoad() ;
			// Both arrows stay hidden while a page downloads.
			btnPrevPage.Hide(true) ;
			btnNextPage.Hide(true) ;
			if (storyPageList.IsLoadComplete())
			{
				// On error the download flag is cleared and an error popup is shown; no page is
				// loaded.
				if (storyPageList.IsLoadCompleteWithError())
				{
					Debug.Log("Picture/Story to be viewed: Load Complete with Error: " + storyPageList.GetLastErrorCode()) ;
				    isDownloadingStoryPage = false ;
					PopupManager.instance.ShowMessageOk(this,TextManager.GetText("MSG_MAIN_MENU_ERROR_VIEWING_CONTENT")) ;
					return ;
				}
				Debug.Log("Story-page downloaded: Load Complete") ;
				// Every downloaded page lands in the same file, which is then loaded into the
				// shared texture.
				string filePath = contentDirectory + "/download_XL.jpg" ;
		        LoadAndViewTexture(filePath) ;
			    isDownloadingStoryPage = false ;
			}
			return ;
		}
		if(     isViewingPicture ||
				isViewingCommunityPicture)
		{
			return ;
		}
		if(     isViewingStory ||
				isViewingCommunityStory)
		{
			if (isCommentsOrRatingsActive == true) return ;
			// With a 3.0 s duration at 60 frames a second, a page advances after about 180 frames.
			storyPageViewTimer -= Time.deltaTime ;
			if (storyPageViewTimer <= 0.0f)
			{
				StoryDisplayNextPage() ;
			}

			// The next arrow is checked against the own story's pages or the community page GUIDs.
			if (storyPageIndex +1 < (isViewingStory ? storyPageList.GetNumItems() : storyPageGuids.Count))
			{
				btnNextPage.Hide(false) ;
			}
			else
			{
				btnNextPage.Hide(true) ;
			}

			// Prev is shown from index 1 onward; at index 0 there is nothing to go back to.
			if (storyPageIndex > 0)
			{
				btnPrevPage.Hide(false) ;
			}
			else
			{
				btnPrevPage.Hide(true) ;
			}

			return ;
		}
		// A nonzero first return value means a rating already exists, so Rate is hidden. On
		// success or error, the community viewing flag is restored.
		if (isCheckingForRatings)
		{
			ratingList.UpdateLoad();
			if (ratingList.IsLoadComplete())
			{
				if (ratingList.IsLoadCompleteWithError())
				{
					Debug.Log("Checked for existing rating with Error: " + ratingList.GetLastErrorCode());
				}
				else
				{
					Debug.Log("Checked for existing rating");
					if (ratingList.GetReturnValue1() != 0)
					{
						btnRate.Hide(true);
						isRatingsAvailable = false;
					}
				}
				switch(PlayerPrefs.GetInt("PaintAppMode"))
				{
				case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
					isViewingCommunityPicture = true ;
					break ;
				case (int)ePaintMode.VIEW_COMMUNITY_STORY :
					isViewingCommunityStory = true ;
					break ;
				}
				isCheckingForRatings = false ;
			}
			return ;
		}
		// A failed report shows a popup and keeps Report visible; a successful one hides it.
		// Either way, viewing resumes.
		if (isReportingContent)
		{
			ratingList.UpdateLoad();
			if (ratingList.IsLoadComplete())
			{
			    if (ratingList.IsLoadCompleteWithError())
				{
					Debug.Log("Reported issue with Error: " + ratingList.GetLastErrorCode()) ;
					currentAction = eUserAction.NULL ;
					PopupManager.instance.ShowMessageOk(this,TextManager.GetText("MSG_COMMENTS_REPORT_FAILED"),44) ;
				}
				else
				{
					Debug.Log("Reported Picture / Story") ;
					btnReport.Hide(true) ;
					isReportsAvailable = false ;
				}

				switch(PlayerPrefs.GetInt("PaintAppMode"))
				{
				case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
					isViewingCommunityPicture = true ;
			   		break ;
				case (int)ePaintMode.VIEW_COMMUNITY_STORY :
					isViewingCommunityStory = true ;
			   		break ;
				}
				isReportingContent = false ;
			}
			return ;
		}
		// Report is hidden whether or not the rating succeeded.
		if (isRatingContent)
		{
			ratingList.UpdateLoad();
			if (ratingList.IsLoadComplete())
			{
			    if (ratingList.IsLoadCompleteWithError())
				{
					Debug.Log("Rated Picture / Story with Error: " + ratingList.GetLastErrorCode()) ;
					currentAction = eUserAction.NULL ;
					btnReport.Hide(true) ;
					isReportsAvailable = false ;
				}
				else
				{
					Debug.Log("Rated Picture / Story") ;
					btnReport.Hide(true) ;
					isReportsAvailable = false ;
				}

				switch(PlayerPrefs.GetInt("PaintAppMode"))
				{
				case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
					isViewingCommunityPicture = true ;
			   		break ;
				case (int)ePaintMode.VIEW_COMMUNITY_STORY :
					isViewingCommunityStory = true ;
			   		break ;
				}
				isRatingContent = false ;
			}
			return ;
		}
		if (isPictureToBeUploaded)
		{
			pictureList.UpdateLoad() ;
			if (pictureList.IsLoadComplete())
			{
				if (pictureList.IsLoadCompleteWithError())
				{
					// Already uploaded switches to checking the last upload time and returns
					// without restoring viewing; that check decides whether to upload again.
					switch (pictureList.GetLastErrorCode())
					{
					case eFSErrorCode.WebUpload_AlreadyUploaded :
						Debug.Log("Doodle already uploaded: " + pictureList.GetLastErrorCode() + " ... checking last time uploaded.") ;
						pictureList.StartCheckingLastUploadTime() ;
						isCheckingLastUploadTime = true ;
					    isPictureToBeUploaded = false ;
						return ;
					case eFSErrorCode.WebUpload_ReachedSubmissionLimit :
						Debug.Log("Reached submission limit: " + pictureList.GetLastErrorCode()) ;
						break ;
					}
					currentAction = eUserAction.NULL ;
					PopupManager.instance.ShowMessageOk(this,TextManager.GetText("MSG_TRY_AGAIN")) ;
				}
				// Every other outcome returns to picture viewing here; the submission limit and the
				// unlisted errors first say the upload failed.
				Debug.Log("Pictures: Upload Complete") ;
			    isPictureToBeUploaded = false ;
				isViewingPicture = true ;
			}
			return ;
		}
		// A retrieval error returns quietly to picture viewing without uploading again.
		if (isCheckingLastUploadTime)
		{
			pictureList.UpdateLoad() ;
			if (pictureList.IsLoadComplete())
			{
				if (pictureList.IsLoadCompleteWithError())
				{
					Debug.Log("Warning: upload time retrieval error.") ;
					isCheckingLastUploadTime = false ;
					isViewingPicture = true ;
					return ;
				}
				int lastUploadTimeInMins = pictureList.GetReturnValue1() ;
				Debug.Log("Upload time retrieved: " + lastUploadTimeInMins) ;
				// For example, a value of 100 is below 180, so a delay popup names the 3-minute
				// gap; a value of 200 falls through to the re-upload below.
				if (lastUploadTimeInMins < (MIN_MINUTES_BETWEEN_UPLOADS * 60))
				{
					isPictureToBeUploaded = false ;
					currentAction = eUserAction.NULL ;
					PopupManager.instance.ShowMessageOk(this,TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_1") + " " +
						MIN_MINUTES_BETWEEN_UPLOADS.ToString() + " " +
						TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_2")) ;
					isCheckingLastUploadTime = false ;
					isViewingPicture = true ;
					return ;
				}
				
				// The same picture is uploaded again under a fresh GUID, so its index is looked up
				// before the randomise step changes the GUID.
				int index = pictureList.GetItemIndexByGUID(PlayerPrefs.GetString("CurrentPictureGUID")) ;
				pictureList.RandomiseItemGuid(index) ;
	    		pictureList.StartUpload_Picture(index) ;
				// Setting the upload flag sends the next frame back into the upload branch. If the
				// server again answers already uploaded, control returns to this check.
				isPictureToBeUploaded = true ;
				Debug.Log("Uploading doodle again with new Guid") ;
				isCheckingLastUploadTime = false ;
			}
			return ;
		}
	}

	/// <summary>
	/// Drops the lists, unregisters the touch delegate and back-button handler, and picks the next
	/// panel from the mode. isNextPanelSet lets only the first call schedule GoToPanel, 0.2 s
	/// later.
	/// </summary>
	private void OnExitEvent()
	{
		ratingList = null ;
		storyPageList = null ;
		UIManager.instance.RemoveNonUIHitDelegate(ManageNonEZGUITouches) ;
		GuiConstantsPanel.BackBtnTriggered -= OnExitEvent ;
		switch(PlayerPrefs.GetInt("PaintAppMode"))
		{
		case (int)ePaintMode.VIEW_PICTURE :
			isViewingPicture = false ;
			if (isNextPanelSet == false)
			{
				isNextPanelSet = true ;
				nextPanel = "PictureGallery" ;
				Invoke("GoToPanel",0.2f) ;
			}
	   		break ;
		case (int)ePaintMode.VIEW_STORY :
		    isViewingStory = false ;
			// An own story goes back to StoryGallery when "DisplayThisMenuPanel" says so, and
			// otherwise to StoryEditor, which is also where OnEditEvent sends it.
			if (PlayerPrefs.GetString("DisplayThisMenuPanel") == "StoryGallery")
		    {
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true ;
					nextPanel = "StoryGallery" ;
					Invoke("GoToPanel",0.2f) ;
				}
			}
			else
			{
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true ;
					nextPanel = "StoryEditor" ;
					Invoke("GoToPanel",0.2f) ;
				}
			}
	   		break ;
		case (int)ePaintMode.VIEW_COMMUNITY_STORY :
		case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
		    isViewingStory = false ;
			isViewingCommunityPicture = false ;
			isViewingCommunityStory = false ;
			if (isNextPanelSet == false)
			{
				isNextPanelSet = true ;
				nextPanel = "CommunityGallery" ;
				Invoke("GoToPanel",0.2f) ;
			}
	   		break ;
		}
	}
	
	private void ForceBackButtonVisible()
	{
		GuiConstantsPanel.instance.ShowBackButton("") ;
	}

	/// <summary>
	/// Sets every action button for the current mode, and the availability flags decide Rate,
	/// Report and Upload. Play is hidden in all four modes, and Add Page appears only for chained
	/// community stories.
	/// </summary>
	private void ShowButtons()
	{
		switch (PlayerPrefs.GetInt("PaintAppMode"))
		{
		case (int)ePaintMode.VIEW_COMMUNITY_PICTURE :
			btnPlay.Hide(true) ;
			if (isRatingsAvailable == true)
			{
				btnRate.Hide(false) ;
			}
			else
			{
				btnRate.Hide(true) ;
			}
			if (isReportsAvailable == true)
			{
				btnReport.Hide(false) ;
			}
			else
			{
				btnReport.Hide(true) ;
			}
			btnEdit.Hide(true) ;
			btnDelete.Hide(true) ;
			btnUpload.Hide(true) ;
			btnComment.Hide(true) ;
			btnAddPage.Hide(true) ;
	   		break ;
		case (int)ePaintMode.VIEW_COMMUNITY_STORY :
			btnPlay.Hide(true) ;
			if (isRatingsAvailable == true)
			{
				btnRate.Hide(false) ;
			}
			else
			{
				btnRate.Hide(true) ;
			}
			if (isReportsAvailable == true)
			{
				btnReport.Hide(false) ;
			}
			else
			{
				btnReport.Hide(true) ;
			}
			if (PlayerPrefs.GetInt("IsCurrentStoryChained") == 1)
			{
				btnAddPage.Hide(false) ;
			}
			else
			{
				btnAddPage.Hide(true) ;
			}
			btnEdit.Hide(true) ;
			btnDelete.Hide(true) ;
			btnUpload.Hide(true) ;
			btnComment.Hide(true) ;
	   		break ;
		case (int)ePaintMode.VIEW_PICTURE :
			btnPlay.Hide(true) ;
			btnEdit.Hide(false) ;
			btnDelete.Hide(false) ;
			if (isUploadsAvailable == true)
			{
				btnUpload.Hide(false) ;
			}
			else
			{
				btnUpload.Hide(true) ;
			}
			btnComment.Hide(true) ;
			btnRate.Hide(true) ;
			btnReport.Hide(true) ;
	   		break ;
		case (int)ePaintMode.VIEW_STORY :
			btnPlay.Hide(true) ;
			btnEdit.Hide(false) ;
			btnComment.Hide(true) ;
			btnRate.Hide(true) ;
			btnReport.Hide(true) ;
			btnDelete.Hide(true) ;
			btnUpload.Hide(true) ;
			btnAddPage.Hide(true) ;
	   		break ;
		}
	}

	/// <summary>
	/// Hides all ten buttons, including both page arrows.
	/// </summary>
	private void HideButtons()
	{
		btnPlay.Hide(true) ;
		btnComment.Hide(true) ;
		btnRate.Hide(true) ;
		btnReport.Hide(true) ;
		btnEdit.Hide(true) ;
		btnDelete.Hide(true) ;
		btnUpload.Hide(true) ;
		btnAddPage.Hide(true) ;
		btnNextPage.Hide(true) ;
		btnPrevPage.Hide(true) ;
	}

    /// <summary>
    /// Loading a jpg texture used to be simple...then Unity allowed read rights to be removed from files for some reason, breaking
    /// the simplicity of this operation, so heres the work-around hack.
    /// </summary>
    /// <param name="filePath"></param>
    private void LoadAndViewTexture(string filePath)
    {
        // A missing file leaves whatever texture is on screen unchanged.
        if (File.Exists(filePath))
        {
          Debug.Log(filePath);
          FileStream fil = new FileStream(filePath, FileMode.Open);
          BinaryReader bin = new BinaryReader(fil);

          // The whole file is read into memory before decoding.
          int length = (int)fil.Length;
          byte[] content = bin.ReadBytes(length);

          bin.Close();
          fil.Close();

          // LoadImage decodes the JPG bytes into tex2D and resizes it to the image, replacing the
          // 1024x1024 size from Start.
          tex2D.LoadImage(content);
          displaySprite.SetTexture(tex2D);
          content = null;
        }
    }

	/// <summary>
	/// Picks the next index from a pending swipe, or advances forward when none is pending.
	/// Own-story pages load from disk straight away, while community pages start a download that
	/// Update finishes. For example, with 3 pages at index 2, a forward step ends the story.
	/// </summary>
	private void StoryDisplayNextPage()
	{
		FSItem itemToShow = null ;
		bool isPictureFound = false ;
		bool isEndOfStory = false ;
		
		if (isPageSwiped)
		{
			// Forward swipes follow the same rule as a timed advance.
			if (pageSwipeDirection == 1) // Forwards
			{
				switch(PlayerPrefs.GetInt("PaintAppMode"))
				{
				case (int)ePaintMode.VIEW_STORY :
					if (storyPageIndex+1 < storyPageList.GetNumItems())
					{
						itemToShow = storyPageList.GetItem(++storyPageIndex) ; 
						isPictureFound = true ;
					}
					else
					{
						isEndOfStory = true ;
					}
				    break ;
				case (int)ePaintMode.VIEW_COMMUNITY_STORY :
					if (storyPageIndex+1 < storyPageGuids.Count)
					{
						storyPageIndex++;
						isPictureFound = true ;
					}
					else
					{
						isEndOfStory = true ;
					}
			   		break ;
				}
			}
			else if (pageSwipeDirection == -1) // Backwards
			{
				switch(PlayerPrefs.GetInt("PaintAppMode"))
				{
				case (int)ePaintMode.VIEW_STORY :
					if (storyPageIndex-1 >= 0)
					{
						itemToShow = storyPageList.GetItem(--storyPageIndex) ;
						isPictureFound = true ;
					}
					break ;
				case (int)ePaintMode.VIEW_COMMUNITY_STORY :
					if (storyPageIndex-1 >= 0)
					{
						storyPageIndex--;
						isPictureFound = true ;
					}
			   		break ;
				}
			}
			isPageSwiped = false ;
		}
		else
		{
			switch(PlayerPrefs.GetInt("PaintAppMode"))
			{
			case (int)ePaintMode.VIEW_STORY :
				if (storyPageIndex+1 < storyPageList.GetNumItems())
				{
					itemToShow = storyPageList.GetItem(++storyPageIndex) ; 
					isPictureFound = true ;
				}
				else
				{
					isEndOfStory = true ;
				}
			    break ;
			case (int)ePaintMode.VIEW_COMMUNITY_STORY :
				if (storyPageIndex+1 < storyPageGuids.Count)
				{
					storyPageIndex++;
					isPictureFound = true ;
				}
				else
				{
					isEndOfStory = true ;
				}
		   		break ;
			}
		}
		// The timer resets even when nothing changed, giving another full 3 s before the next
		// attempt.
		storyPageViewTimer = STORY_PAGE_VIEW_DURATION ;
		if (isPictureFound == true)
		{
			switch(PlayerPrefs.GetInt("PaintAppMode"))
			{
			case (int)ePaintMode.VIEW_STORY :
				string filePath = contentDirectory + "/" + itemToShow.guid + "_XL.jpg" ;
		        LoadAndViewTexture(filePath) ;
				break ;
			case (int)ePaintMode.VIEW_COMMUNITY_STORY :
				Dbug.log("Next page guid: {0} at index: {1}",storyPageGuids[storyPageIndex],storyPageIndex) ;
				storyPageList.StartDownload_Picture(storyPageGuids[storyPageIndex]) ;
				isDownloadingStoryPage = true ;
		   		break ;
			}
		}
		else if (isEndOfStory == true)
		{
			GuiConstantsPanel.instance.ShowBackButton("") ;
			ShowButtons() ;
			isDisplayingViewingPanels = true ;
			isViewingStory = false ;
			isViewingCommunityStory = false ;
		}
	}

	private enum eDevice
	{
		IPHONE,
		IPHONE4,
		IPAD
	}
	
	/// <summary>
	/// The pending action that OnPopupOkEvent dispatches on; NULL means a confirmation has nothing
	/// to do.
	/// </summary>
	private enum eUserAction
	{
		NULL,
		PLAY,
		COMMENT,
		COMMENT_BLOCKED,
		RATE,
		CHECK_RATING,
		PRE_REPORT,
		REPORT,
		EDIT,
		DELETE,
		UPLOAD,
		START_CHAINED_STORY,
		ADD_CHAINED_PAGE,
		STORY_COMPLETE,
		NO_INTERNET
	}
	
	/// <summary>
	/// Handles touches that no GUI control took. During a story, a drag marks a swipe, and the
	/// following tap or release sets the direction and zeroes the timer so Update turns the page on
	/// the next frame. A release with no swipe toggles the back button and action buttons.
	/// </summary>
	private void ManageNonEZGUITouches(POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			if (isViewingStory || isViewingCommunityStory)
			{
				isPageSwiped = true ;
			}
		}
		
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{		
        	if (isViewingPicture ||
				isViewingCommunityPicture ||
				isViewingStory ||
				isViewingCommunityStory)
        	{
				if (isPageSwiped)
				{
					// An inputDelta.x of 12 gives -1 (previous page), while -12 or 0 gives +1
					// (next page).
					if (ptr.inputDelta.x > 0.0f)
					{
						pageSwipeDirection = -1 ;
					}
					else
					{
						pageSwipeDirection = 1 ;
					}
					storyPageViewTimer = 0.0f ;
				}
				else
				{
		            if (isDisplayingViewingPanels == false)
		            {
		                GuiConstantsPanel.instance.ShowBackButton("") ;
		            }
		            else
		            {
		                GuiConstantsPanel.instance.HideBackButton() ;
		            }
		            if (isDisplayingViewingPanels == false)
		            {
		                ShowButtons() ;
		            }
		            else
		            {
		                HideButtons() ;
		            }
		            isDisplayingViewingPanels = !isDisplayingViewingPanels ;
				}
	        }
		}
    }
}
