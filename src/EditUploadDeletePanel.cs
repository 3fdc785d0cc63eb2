/*
 * Handles deleting and uploading the picture or story being viewed, and switching it straight to
 * editing. A button handler opens a cancel/ok popup and records the pending action. The popup's ok
 * callback loads the current user's local list for the paint mode stored in PlayerPrefs and sets
 * isLoadingList. Update polls that list each frame and finds the entries whose guid matches the
 * stored current GUID. It then either deletes, saves and exits the paint app, or starts an upload
 * and polls it until it completes. The popup and loading flags block new actions and exiting while
 * a step is in progress.
 */
using UnityEngine;

public class EditUploadDeletePanel : MonoBehaviour, IPopupPanel
{
	//==========================================================================================
	// EditUploadDeletePanel
	//==========================================================================================
	
	public PopupMessagePanel popupMsgCancelOkPanel;
	public UIPanelManager panelManager;
	public UIButton btnDelete;
	public UIButton btnEdit;
	public UIButton btnUpload;

	/// <summary>
	/// Pending action, kept between opening the popup and handling its answer; NULL means nothing
	/// is pending.
	/// </summary>
	private enum eUserAction
	{
		NULL,
		DELETE,
		EDIT,
		UPLOAD,
		REGISTER,
		LOGIN
	};

	private eUserAction currentAction;
	/// <summary>
	/// Built when the popup's ok is pressed and polled by Update; after the load it is polled again
	/// for upload progress.
	/// </summary>
	private FSItemList pictureOrStoryList;
	/// <summary>
	/// True from popup ok until Update sees the load complete; while set, the button handlers
	/// return early and exit is refused.
	/// </summary>
	private bool isLoadingList;
	private bool isPopupPanelActive;
	/// <summary>
	/// Set by Update after the delete pass so that the next frame requests the exit once.
	/// </summary>
	private bool isContentToBeDeleted;
	/// <summary>
	/// Set when an upload starts on a matched item; Update then polls the list until IsLoadComplete
	/// is true.
	/// </summary>
	private bool isContentToBeUploaded;


	public bool IsPopupPanelActive
	{
		get
		{
			return isPopupPanelActive;
		}
	}

	//==========================================================================================
	// IPopupPanel
	//==========================================================================================
	public void OnPopupOkEvent() 
	{
		isPopupPanelActive = false;
		
		// Only DELETE and UPLOAD need the list; REGISTER and LOGIN just clear the pending action.
		switch (currentAction)
		{
		case eUserAction.DELETE:
		case eUserAction.UPLOAD:
			// The stored mode chooses which local collection of the current user is loaded; the
			// load itself is advanced by Update, not here.
			switch (PlayerPrefs.GetInt("PaintAppMode"))
			{
			case (int)ePaintMode.VIEW_PICTURE:
				pictureOrStoryList = new FSItemList();
				pictureOrStoryList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail());
				break;
			case (int)ePaintMode.VIEW_STORY:
				pictureOrStoryList = new FSItemList();
				pictureOrStoryList.Load_Local_MyStories(MainMenuManager.instance.GetCurrentUserEmail());
				break;
			}
			isLoadingList = true;
			break;
		case eUserAction.REGISTER:
			currentAction = eUserAction.NULL;
			break;
		case eUserAction.LOGIN:
			currentAction = eUserAction.NULL;
			break;
		}
	}
	
	public void OnPopupNoEvent()
	{
	}

	public void OnPopupCancelEvent()
	{
		// Cancel drops the pending action and clears the delete and loading flags so the buttons
		// respond again.
		isPopupPanelActive = false;
		isContentToBeDeleted = false;
		isLoadingList = false;
		currentAction = eUserAction.NULL;
	}

	//==========================================================================================
	// EditUploadDeletePanel
	//==========================================================================================
	
	
	
	private void ShowMessageDeleteOk()
	{
		// Only one popup at a time; a request while a popup is showing is ignored.
		if (isPopupPanelActive) 
		{
			return;
		}

		isPopupPanelActive = true;
		// Recorded before the popup opens so that OnPopupOkEvent knows which action to run.
		currentAction = eUserAction.DELETE;

		switch (PlayerPrefs.GetInt("PaintAppMode"))
		{
		case (int)ePaintMode.VIEW_PICTURE:
			popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_EDITUPLOADDELETE_DELETE_PIC"));
			break;
		case (int)ePaintMode.VIEW_STORY:
			popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_EDITUPLOADDELETE_DELETE_STORY"));
			break;
		}
	}
	
	private void ShowMessageUploadOk()
	{
		if (isPopupPanelActive) 
		{
			return;
		}

		isPopupPanelActive = true;
		currentAction = eUserAction.UPLOAD;

		switch (PlayerPrefs.GetInt("PaintAppMode"))
		{
		case (int)ePaintMode.VIEW_PICTURE:
			popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_EDITUPLOADDELETE_UPLOAD_PIC"));
			break;
		case (int)ePaintMode.VIEW_STORY:
			popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_EDITUPLOADDELETE_UPLOAD_STORY"));
			break;
		}
	}
	
	private void ShowMessageNotLoggedIn()
	{
		if (isPopupPanelActive) 
		{
			return;
		}

		isPopupPanelActive = true;
		currentAction = eUserAction.NULL;

		// notes: what our next action should be? register, or login
		string sProfileName = PlayerPrefs.GetString("ProfileName");
		// An empty stored profile name leads to REGISTER; any other name leads to LOGIN.
		if (string.Empty == sProfileName)
		{
			currentAction = eUserAction.REGISTER;
		}
		else
		{
			currentAction = eUserAction.LOGIN;
		}
	}
	

	public bool IsOkToExitPaintApp()
	{
		// Exit is refused while a popup awaits an answer or the list is still loading.
		if (isPopupPanelActive || isLoadingList)
		{
			return false;
		}
		
		return true;
	}

	//==========================================================================================
	// MonoBehaviour
	//==========================================================================================
	
	private void Start()
	{
		// The upload button is shown only when the stored ProfileLoginOK value equals 1.
		bool bProfileLoginOK = PlayerPrefs.GetInt("ProfileLoginOK") == 1 ? true : false;

		// hide the upload button if the player has never completed the profile panel before
		if (bProfileLoginOK)
		{
			btnUpload.Hide(false);
		}
		else
		{
			btnUpload.Hide(true);
		}
	}
	
	private void Update()
	{
		if (isLoadingList)
		{
			// UpdateLoad is called once per frame to advance the load until IsLoadComplete reports
			// true.
			pictureOrStoryList.UpdateLoad();
			if (pictureOrStoryList.IsLoadComplete())
			{
				Debug.Log("Content: Load Complete");
				
				// An error is only logged; the list is still searched with whatever items it
				// holds.
				if (pictureOrStoryList.IsLoadCompleteWithError())
				{
					Debug.Log("Picture / Story list loaded: with Error: " + pictureOrStoryList.GetLastErrorCode());
				}
				
				// be careful, there can be multiple stories with the same guid,
				// when a story is saved from a story tool panel, the story is saved numStartingPageSequences times,
				// with the same GUID, but the time and the number of pages will differ
				
				FSItem FSCurrentItem = null;
				string sCurrentGUID = string.Empty;
				switch (PlayerPrefs.GetInt("PaintAppMode"))
				{
				case (int)ePaintMode.VIEW_PICTURE:
					sCurrentGUID = PlayerPrefs.GetString("CurrentPictureGUID");
					break;
				case (int)ePaintMode.VIEW_STORY:
					sCurrentGUID = PlayerPrefs.GetString("CurrentStoryGUID");
					break;
				}
				
				switch (currentAction)
				{
				case eUserAction.DELETE:
					// Every item with the matching guid is removed, because several stored stories
					// can share one guid.
					for (int i = 0; i < pictureOrStoryList.GetNumItems(); i++)
					{
						FSCurrentItem = pictureOrStoryList.GetItem(i);
											
						if (FSCurrentItem.guid == sCurrentGUID)
						{
							Debug.Log("Starting to delete current picture / story.");
							pictureOrStoryList.DeleteItem(i);
							// Deleting shifts later items down by one, so the index steps back to
							// recheck position i. For example, with matches at 2 and 3, after
							// deleting 2 the old item 3 sits at 2 and is still removed.
							i--;

							switch (PlayerPrefs.GetInt("PaintAppMode"))
							{
							case (int)ePaintMode.VIEW_PICTURE:
								pictureOrStoryList.Save_Local_MyPictures();
								break;
							case (int)ePaintMode.VIEW_STORY:
								pictureOrStoryList.Save_Local_MyStories();
								// Story deletion also stores StoryGallery under the
								// DisplayThisMenuPanel key.
								PlayerPrefs.SetString("DisplayThisMenuPanel", "StoryGallery");
								break;
							}
						}
					}
					// Set even when nothing matched, so the next frame always requests the exit.
					isContentToBeDeleted = true;
					break;
				case eUserAction.UPLOAD:
					// Unlike delete, the items stay in place and the list is not saved; every
					// matching item starts an upload.
					for (int i = 0; i < pictureOrStoryList.GetNumItems(); i++)
					{
						FSCurrentItem = pictureOrStoryList.GetItem(i);
											
						if (FSCurrentItem.guid == sCurrentGUID)
						{
							Debug.Log("Starting to upload current picture / story.");
							switch (PlayerPrefs.GetInt("PaintAppMode"))
							{
							case (int)ePaintMode.VIEW_PICTURE:
								pictureOrStoryList.StartUpload_Picture(i);
								break;
							case (int)ePaintMode.VIEW_STORY:
								pictureOrStoryList.StartUpload_Story(i, false);
								break;
							}
							isContentToBeUploaded = true;
						}
					}
					break;
				}

				// Cleared last, so the exit or the upload polling begins on the next frame.
				isLoadingList = false;
			}
			else 
			{
				// still loading ... do nothing 
			}
		}
		else if (isContentToBeDeleted)
		{
			// Runs one frame after the delete pass; clearing the flag means the exit is requested
			// only once.
			PaintAppManager.instance.OnExitEvent();
			isContentToBeDeleted = false;
		}
		else if (isContentToBeUploaded)
		{
			// The same list object reports upload progress through UpdateLoad and IsLoadComplete.
			pictureOrStoryList.UpdateLoad();
			if (pictureOrStoryList.IsLoadComplete())
			{
				Debug.Log("Picture / Story: Upload Complete");
				isContentToBeUploaded = false;
			}
		}
		else 
		{
			// just waiting
		}
	}

	private void OnDeleteEvent() 
	{
		// Delete is refused while a list is loading; ShowMessageDeleteOk rejects a second popup
		// itself.
		if (isLoadingList)
		{
			return;
		}
		
		ShowMessageDeleteOk();
	}
	
	/// <summary>
	/// Editing needs no confirmation and no list, so it goes straight to the paint app once no
	/// popup or load is pending.
	/// </summary>
	private void OnEditEvent()
	{
		if (isPopupPanelActive)
		{
			return;
		}

		if (isLoadingList)
		{
			return;
		}

		{
			// notes: this directly starts the edit flow
			PaintAppManager.instance.OnChangeFromViewToEdit();
		}
	}
	
	private void OnUploadEvent()
	{
		if (isPopupPanelActive)
		{
			return;
		}

		if (isLoadingList)
		{
			return;
		}
		
		// Any earlier upload flag is cleared before a new confirmation is requested.
		isContentToBeUploaded = false;

		ShowMessageUploadOk();
	}
	
}
