/*
 * Runs the screen that lists the current user's saved drawings as a paged thumbnail grid and lets
 * them view, edit, delete or upload the selected one. Button handlers either show help text or
 * record a pending eUserAction and raise a confirm popup, and OnPopupOkEvent then carries that
 * action out. Update is a small state machine polled every frame: it waits for the picture list to
 * load, then for an upload, then for an optional last-upload-time check, and otherwise copies the
 * renderer's selection and page into PlayerPrefs. The page, picture GUID and return panel are kept
 * in PlayerPrefs so that coming back from the viewer or paint scene restores this panel.
 */
using UnityEngine;
using System.Collections.Generic;


public class PictureGalleryPanel : GUIBasePanel, IPopupPanel
{
	/// <summary>
	/// Minimum gap before the same drawing may be sent again; Update compares the server's elapsed
	/// value with this times 60, which is 180 while the value is 3.
	/// </summary>
	const int MIN_MINUTES_BETWEEN_UPLOADS = 3;

	public PopupMessagePanel popupMsgCancelOkPanel;
	public PopupMessagePanel popupMsgOkPanel;
	public SpriteText lblItem;
	public SpriteText lblName;
	public SpriteText lblMessage;
	public UIButton btnDelete;
	public UIButton btnEdit;
	public UIButton btnView;
	public UIButton btnUpload;
	public UIButton btnPrevPage;
	public UIButton btnNextPage;

	/// <summary>
	/// Pending user choice, held in currentAction while a popup is open so that OnPopupOkEvent
	/// knows what the confirmation applies to.
	/// </summary>
	enum eUserAction
	{
		NULL,
		VIEW,
		VIEW_STORY,
		EDIT,
		DELETE,
		UPLOAD,
		REGISTER,
		LOGIN
	};

	private eUserAction currentAction = eUserAction.NULL;
	/// <summary>
	/// isLoadingPictureList, isPictureToBeUploaded and isCheckingLastUploadTime choose which branch
	/// of Update runs; they are tested in that order, so in any frame only the first one that is
	/// set gets polled.
	/// </summary>
	private bool isLoadingPictureList = false;
	private bool isPictureToBeUploaded = false;
	/// <summary>
	/// Owned by this panel; PostStartSetup creates a fresh one, and it is then used for loading,
	/// deleting and uploading.
	/// </summary>
	private FSItemList pictureList;
	/// <summary>
	/// Last selection seen by Update's idle branch; the button handlers treat a negative selection
	/// from the renderer as meaning nothing is chosen.
	/// </summary>
	private int currentIndex;
	private int currentPage;
	private bool isCheckingLastUploadTime = false;

	private ThumbnailGalleryRenderer thumbnailRenderer = null;
	/// <summary>
	/// Makes sure the loaded list is handed to the renderer only once per load; PostStartSetup and
	/// RefreshThumbnailGallery clear it.
	/// </summary>
	private bool thumbnailListSet = false;
	/// <summary>
	/// Seconds left before lblMessage hides itself again.
	/// </summary>
	private float timerMessage = 0;

	/// <summary>
	/// GUIDs of pictures used in stories; deleting any of these is refused.
	/// </summary>
	private List<string> listOfPicturesInStories = new List<string>();

	// ==============================
	//   PUBLIC FUNCTIONS
	// ==============================

	// IPopupPanel events
	public void OnPopupOkEvent()
	{
		// Acts on the action recorded when the popup was raised; DELETE and UPLOAD use the
		// renderer's current selection, which was checked as non-negative before the popup opened.
		switch(currentAction)
		{
			case eUserAction.DELETE:
				pictureList.DeleteItem(thumbnailRenderer.GetSelectedItem());
				pictureList.Save_Local_MyPictures();
				RefreshThumbnailGallery();
				break;
			case eUserAction.UPLOAD:
				// This only starts the upload; once isPictureToBeUploaded is set, Update polls its
				// progress.
				pictureList.StartUpload_Picture(thumbnailRenderer.GetSelectedItem());
				isPictureToBeUploaded = true;
				break;
			// REGISTER and LOGIN leave the gallery and reset the saved page to 0; isNextPanelSet
			// stops a second press from scheduling another panel change.
			case eUserAction.REGISTER:
				thumbnailRenderer.SetInputEnabled(false);
				thumbnailRenderer.SetVisible(false);
				
				currentPage = 0;
				PlayerPrefs.SetInt("CurrentThumbnailGalleryPage",currentPage);
				
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "Profiles";
					Invoke("GoToPanel", 0.2f);
				}
				break;
			case eUserAction.LOGIN:
				thumbnailRenderer.SetInputEnabled(false);
				thumbnailRenderer.SetVisible(false);
				
				currentPage = 0;
				PlayerPrefs.SetInt("CurrentThumbnailGalleryPage",currentPage);
				
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "Login";
					Invoke("GoToPanel", 0.2f);
				}
				break;
		}
		// The pending action is cleared and thumbnail input turned back on, because the handlers
		// that raise these popups turn it off.
		currentAction = eUserAction.NULL;
		thumbnailRenderer.SetInputEnabled(true);
	}

	public void OnPopupNoEvent()
	{
	}

	public void OnPopupCancelEvent()
	{
		// Cancelling drops the pending action and gives input back to the grid; nothing is deleted
		// or uploaded.
		isPictureToBeUploaded = false;
		currentAction = eUserAction.NULL;
		thumbnailRenderer.SetInputEnabled(true);
	}

	public void DismissThumbnailViewer()
	{
		thumbnailRenderer.SetVisible(false);
	}

	// ==============================
	//   PROTECTED FUNCTIONS
	// ==============================

	void OnDisable()
	{
		// Removes the handlers PostStartSetup added; removing a C# delegate that was never added
		// does nothing, so the double-tap removal needs no guard.
		if (isStartEventComplete == true)
		{
			GuiConstantsPanel.BackBtnTriggered -= new GuiConstantsPanel.GuiConstantsEventHandler(OnExitEvent);
		}
		ThumbnailGalleryRenderer.ThumbnailDoubleTapped -= new ThumbnailGalleryRenderer.ThumbnailRendererEventHandler(OnThumbnailDoubleTapped);
	}

	protected override void OnEnable()
	{
		// On later activations the setup runs again and reloads the list; until Start has
		// finished, Start decides whether setup runs.
		base.OnEnable();
		
		if (isStartEventComplete == true)
		{
			PostStartSetup();
		}
	}

	protected override void Start()
	{
		lblItem.Text = string.Empty;
		lblName.Text = string.Empty;
		
		// The renderer on the main camera is the one every other method in this class drives.
		GameObject mainCameraRef = Camera.main.gameObject;
		if (mainCameraRef)
		{
			thumbnailRenderer = mainCameraRef.GetComponent<ThumbnailGalleryRenderer>();
			currentIndex = thumbnailRenderer.GetSelectedItem();
			// Restores the page saved in PlayerPrefs, which is 0 if none was stored.
			currentPage = PlayerPrefs.GetInt("CurrentThumbnailGalleryPage");
		}
		else
		{
			Debug.Log("Error: Couldn't find main camera");
		}
		thumbnailListSet = false;
		
		listOfPicturesInStories = new List<string>();
		
		// OpenPictureToViewOrEdit stores this value before leaving, so coming back from the viewer
		// or the paint scene sets up and shows this panel directly with a half-second fade-in.
		if (PlayerPrefs.GetString("DisplayThisMenuPanel") == "PictureGallery")
		{
			// Setup was never called in this instance.
			PostStartSetup();			
			panelManager.BringIn("PictureGallery");
			TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
		}
		
		base.Start();
	}
	
	void PostStartSetup()
	{
		// Only the gallery renderer should draw: the carousel's is turned off if that camera
		// exists, this one on, and the multi-select one off.
		GameObject cameraRef = GameObject.Find("CarouselCamera");
		if (cameraRef)
		{
			cameraRef.GetComponent<ThumbnailRenderer>().enabled = false;
		}
		
		Camera.main.GetComponent<ThumbnailGalleryRenderer>().enabled = true;
		Camera.main.GetComponent<ThumbGalleryRenderMultSelect>().enabled = false;
		
		// init gui constants modal
		GuiConstantsPanel.BackBtnTriggered += new GuiConstantsPanel.GuiConstantsEventHandler(OnExitEvent);
		GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.MY_DRAWINGS);
		
		// This subscription and the back-button one above are removed again in OnDisable.
		ThumbnailGalleryRenderer.ThumbnailDoubleTapped += new ThumbnailGalleryRenderer.ThumbnailRendererEventHandler(OnThumbnailDoubleTapped);
		
		// A fresh list is loaded for the current user's email; the load finishes over later frames
		// in Update, so the renderer stays hidden and ignores input until then.
		pictureList = new FSItemList();
		lblItem.Text = string.Empty;
		lblName.Text = string.Empty;
		lblMessage.Hide(true);

		pictureList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail());

		thumbnailListSet = false;
		thumbnailRenderer.SetInputEnabled(false);
		thumbnailRenderer.SetAllowDragging(false);
		thumbnailRenderer.SetVisible(false);
		
		// Puts Update into its loading branch and clears any upload state left from an earlier
		// activation.
		isLoadingPictureList = true;
		isPictureToBeUploaded = false;
		isCheckingLastUploadTime = false;
		
		if (listOfPicturesInStories.Count>0)
		{
			listOfPicturesInStories.Clear();
		}
		
		// Check to see which pics, if any, are used in galleries and stories
		FSItemList ffsList = new FSItemList();
		// A separate list object is used only to collect the GUIDs of pictures used in stories,
		// which OnDeletePictureEvent checks.
		listOfPicturesInStories = ffsList.GetListOfPicturesUsedInStories();
		ffsList = null;
		
		//show the user name on the gui panel
		bool LOGIN_OK = false;
		string userName = PlayerPrefs.GetString("ProfileName");
		// Any nonzero stored value counts as logged in for the name shown on the panel.
		if (PlayerPrefs.GetInt("ProfileLoginOK") != 0)
		{
			LOGIN_OK = true;
		}
		GuiConstantsPanel.instance.SetUserName(userName,LOGIN_OK);
	}

	void Update()
	{
		// Counts down the timer set when a message is shown and hides the message once it reaches
		// zero or below.
		if (lblMessage.IsHidden() == false)
		{
			timerMessage -= Time.deltaTime;
			if (timerMessage <= 0)
			{
				lblMessage.Hide(true);
			}
		}
		
		if (isLoadingPictureList == true)
		{
			if (pictureList != null)
			{
				// UpdateLoad has to be called every frame to move the load forward; an error is
				// only logged, and the grid setup below still runs.
				pictureList.UpdateLoad();
				if (pictureList.IsLoadComplete() == true)
				{
					if (pictureList.IsLoadCompleteWithError() == true)
					{
						Debug.Log("Load Complete with Error: " + pictureList.GetLastErrorCode());
					}
					Debug.Log("Pictures: Load Complete");
					thumbnailRenderer.SetInputEnabled(true);
					if (thumbnailListSet == false)
					{
						thumbnailListSet = true;
						thumbnailRenderer.ResetSelection();
						// The saved page is read again here and passed to the renderer together
						// with the list.
						currentPage = PlayerPrefs.GetInt("CurrentThumbnailGalleryPage");
						thumbnailRenderer.SelectedPage = currentPage;
						thumbnailRenderer.SetItemList(pictureList);
						thumbnailRenderer.SetVisible(true);
					}

					if (PlayerPrefs.GetInt("ShowITunesAppRatingPopup") == 1)
					{
						PlayerPrefs.SetInt("ShowITunesAppRatingPopup", 0);
					}

					// show/hide page up/down buttons
					if (currentPage == 0)
					{
						btnPrevPage.Hide(true);
					}
					else
					{
						btnPrevPage.Hide(false);
					}
					
					// +1 for selecting into new page area
					if (currentPage >= pictureList.GetNumItems()/6)
					{
						// The divisor 6 sets the last page index: 14 items give 14/6 = 2, so pages
						// 0 to 2 exist and Next is hidden on page 2; 12 items also give 2.
						btnNextPage.Hide(true);
					}
					else
					{
						btnNextPage.Hide(false);
					}
					
					// Cleared last, so the other Update branches and the page buttons stay blocked
					// until the list is in place.
					isLoadingPictureList = false;
				}
			}
		}
		else if (isPictureToBeUploaded == true)
		{
			// Upload progress is polled through the same UpdateLoad and completion calls that
			// loading uses.
			pictureList.UpdateLoad();
			if (pictureList.IsLoadComplete() == true)
			{
				if (pictureList.IsLoadCompleteWithError() == true)
				{
					switch (pictureList.GetLastErrorCode())
					{
						// A drawing that is already on the server leads to a check of when it was
						// last sent; returning here skips the refresh below, so the renderer's
						// selection is kept for the retry.
						case eFSErrorCode.WebUpload_AlreadyUploaded:
						{
							Debug.Log("Doodle already uploaded: " + pictureList.GetLastErrorCode() + " ... checking last time uploaded.");
							pictureList.StartCheckingLastUploadTime();
							isCheckingLastUploadTime = true;
							isPictureToBeUploaded = false;
							return;
						}
						// The submission limit is logged and other errors fall through without a
						// log; in every error case except the one above, the gallery is refreshed.
						case eFSErrorCode.WebUpload_ReachedSubmissionLimit:
						{
							Debug.Log("Reached submission limit: " + pictureList.GetLastErrorCode());
							break;
						}
						default:
						{
							break;
						}
					}
				}
				else
				{
					Debug.Log("Pictures: Upload Complete");
					lblMessage.Text = "Your drawing was uploaded successfully.";
					lblMessage.Hide(false);
					// The message stays up for three seconds through the countdown at the top of
					// Update.
					timerMessage = 3.0f;
				}
				
				// Reloads the list from local storage, which also puts Update back into its
				// loading branch.
				RefreshThumbnailGallery();

				isPictureToBeUploaded = false;
			}
		}
		else if (isCheckingLastUploadTime == true)
		{
			pictureList.UpdateLoad();
			if (pictureList.IsLoadComplete() == true)
			{
				if (pictureList.IsLoadCompleteWithError ()== true)
				{
					Debug.Log("Warning: upload time retrieval error.");
					isCheckingLastUploadTime = false;
					return;
				}
				
				// The first return value holds the elapsed time the server reported for the
				// earlier upload.
				int minutesElapsedSinceUpload = pictureList.GetReturnValue1();
				Debug.Log("Upload time retrieved: " + minutesElapsedSinceUpload);
				
				// With the constant at 3 the threshold is 180: a reported 120 blocks the upload
				// with a popup, while 200 sends it again.
				if (minutesElapsedSinceUpload < MIN_MINUTES_BETWEEN_UPLOADS * 60)
				{
					isPictureToBeUploaded = false;
					currentAction = eUserAction.NULL;
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_1") + " "+MIN_MINUTES_BETWEEN_UPLOADS + " "+TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_2"));
					thumbnailRenderer.SetInputEnabled(false);

					isCheckingLastUploadTime = false;
					return;
				}
				else
				{
					// upload picture again using a different guid
					pictureList.RandomiseItemGuid(thumbnailRenderer.GetSelectedItem());
					// Setting isPictureToBeUploaded sends the next frames back to the upload
					// branch, which can come back here if the server again reports the drawing as
					// already uploaded.
					pictureList.StartUpload_Picture(thumbnailRenderer.GetSelectedItem());
					isPictureToBeUploaded = true;
					Debug.Log("Uploading doodle again with new Guid");
				}

				isCheckingLastUploadTime = false;
			}
		}
		else
		{
			// Not loading or uploading so only store currentPage when it changes
			if (thumbnailRenderer.GetSelectedItem() != currentIndex)
			{
				// Only this idle branch copies the renderer's selection, so currentIndex and the
				// saved page follow the user's taps; OpenPictureToViewOrEdit reads these values.
				currentIndex = thumbnailRenderer.GetSelectedItem();
				currentPage = thumbnailRenderer.SelectedPage;
				PlayerPrefs.SetInt("CurrentThumbnailGalleryPage",currentPage);
			}
		}
	}	

	// ==============================
	//   EVENT FUNCTIONS
	// ==============================
	void OnExitEvent()
	{
		// Back goes to the Pictures panel and resets the saved page to 0, so the next visit starts
		// on the first page.
		thumbnailRenderer.SetInputEnabled(false);
		thumbnailRenderer.SetVisible(false);

		currentPage = 0;
		PlayerPrefs.SetInt("CurrentThumbnailGalleryPage",currentPage);
		
		if (isNextPanelSet == false)
		{
			isNextPanelSet = true;
			nextPanel = "Pictures";
			Invoke ("GoToPanel",0.2f);
		}
	}

	void OnNextPageEvent()
	{
		// Paging is ignored while loading, uploading or checking the upload time.
		if (isLoadingPictureList == false && isPictureToBeUploaded == false && isCheckingLastUploadTime == false)
		{
			btnPrevPage.Hide(false);
		
			// Clamped to the item count divided by six: with 7 items the last index is 1, so
			// pressing Next on page 1 stays on page 1 and hides Next.
			currentPage++;
			
			// +1 for selecting into new page area
			if (currentPage >= pictureList.GetNumItems()/6)
			{
				currentPage = pictureList.GetNumItems()/6;
				btnNextPage.Hide(true);
			}

			PlayerPrefs.SetInt("CurrentThumbnailGalleryPage",currentPage);
			thumbnailRenderer.SelectedPage = currentPage;
		}
	}
	
	void OnPreviousPageEvent()
	{
		if (isLoadingPictureList == false && isPictureToBeUploaded == false && isCheckingLastUploadTime == false)
		{
			btnNextPage.Hide(false);
			
			// Next is shown again before stepping back, and the result is clamped at 0, where
			// Previous is hidden.
			currentPage--;
			if (currentPage <= 0)
			{
				currentPage = 0;
				btnPrevPage.Hide(true);
			}
			
			PlayerPrefs.SetInt("CurrentThumbnailGalleryPage",currentPage);
			thumbnailRenderer.SelectedPage = currentPage;
		}
	}

	void OnDeletePictureEvent()
	{
		// Deletion is refused while any load, upload or time check is in progress.
		if (isLoadingPictureList == true || isPictureToBeUploaded == true || isCheckingLastUploadTime == true)
		{
			return;
		}
		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PICGALLERY_DELETE_PIC"));
		}
		else
		{
			currentAction = eUserAction.DELETE;
			// A negative selection means no thumbnail is chosen, so the user gets a notice instead
			// of a confirmation.
			if (0 > thumbnailRenderer.GetSelectedItem())
			{
				currentAction = eUserAction.NULL;
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_PIC_GALLERY_NO_DOODLE_SELECTED"));
			}
			else
			{
				bool bPartOfStory = false;
				
				FSItem tempFSItem = pictureList.GetItem(thumbnailRenderer.GetSelectedItem());
				// Linear scan of the story GUIDs; a match means the picture is used in a story, so
				// it is kept and the user is told why.
				for (int i = 0; i < this.listOfPicturesInStories.Count; i++)
				{
					if (tempFSItem.guid == listOfPicturesInStories[i])
					{
						bPartOfStory = true;
						break;
					}
				}
				tempFSItem = null;
				
				if (bPartOfStory == true)
				{
					currentAction = eUserAction.NULL;
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_PIC_GALLERY_DOODLE_MEMBER_OF_TALE"));
				}
				else
				{
					currentAction = eUserAction.DELETE;
					// OK on this popup runs the DELETE case in OnPopupOkEvent.
					PopupManager.instance.ShowMessageCancelOk(this, TextManager.GetText("MSG_PIC_GALLERY_DELETE_DOODLE"));
				}
			}
			
			// Input stays off until the popup's OK or Cancel handler turns it back on.
			thumbnailRenderer.SetInputEnabled(false);
		}
	}

	void OnViewPictureEvent()
	{
		// Viewing and editing wait only for loading, not for an upload.
		if (isLoadingPictureList == true)
		{
			return;
		}

		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PICGALLERY_VIEW_PIC"));
		}
		else if (0 > thumbnailRenderer.GetSelectedItem())
		{
			popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_PIC_GALLERY_NO_DOODLE_SELECTED"));
			
			thumbnailRenderer.SetInputEnabled(false);
		}
		else
		{
			if (pictureList != null)
			{
				thumbnailRenderer.SetInputEnabled(false);
				// ViewPicture runs 0.1 seconds later through Invoke, with thumbnail input already
				// turned off.
				Invoke("ViewPicture", 0.1f);
			}
		}
	}

	void OnEditPictureEvent()
	{
		if (isLoadingPictureList == true)
		{
			return;
		}

		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PICGALLERY_EDIT_PIC"));
		}
		else if (0 > thumbnailRenderer.GetSelectedItem())
		{
			popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_PIC_GALLERY_NO_DOODLE_SELECTED"));
			
			thumbnailRenderer.SetInputEnabled(false);
		}
		else
		{
			if (pictureList != null)
			{
				thumbnailRenderer.SetInputEnabled(false);
				// Same delayed hand-off as viewing, but to EditPicture.
				Invoke("EditPicture", 0.1f);
			}
		}
	}

	void OnUploadPictureEvent()
	{
		if (isLoadingPictureList == true)
		{
			return;
		}

		// A second press while an upload is pending is ignored.
		if (isPictureToBeUploaded == true)
		{
			return;
		}
		
		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_PICGALLERY_UPLOAD_PIC"));
		}
		else
		{
			thumbnailRenderer.SetInputEnabled(false);
			
			if (0 > thumbnailRenderer.GetSelectedItem())
			{
				popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_PIC_GALLERY_NO_DOODLE_SELECTED"));
			}
			else
			{
				bool LOGIN_OK = false;
				// Here only a stored value of exactly 1 counts as logged in, unlike the nonzero
				// test used for the name shown in PostStartSetup.
				if (PlayerPrefs.GetInt("ProfileLoginOK") == 1)
				{
					LOGIN_OK = true;
				}
				
				if(LOGIN_OK == false) 
				{
					currentAction = eUserAction.NULL;
					
					string profileName = PlayerPrefs.GetString("ProfileName");
					// With no stored profile name the user is sent to registration, and with one
					// to login; OK on either popup leaves for the matching panel.
					if(string.Empty == profileName)
					{
						currentAction = eUserAction.REGISTER;
						PopupManager.instance.ShowMessageCancelOk(this, TextManager.GetText("MSG_PIC_GALLERY_PROFILE_THEN_UPLOAD"));
					}
					else
					{
						currentAction = eUserAction.LOGIN;
						PopupManager.instance.ShowMessageCancelOk(this, TextManager.GetText("MSG_HI") + " "+profileName+TextManager.GetText("MSG_PIC_GALLERY_LOGIN_THEN_UPLOAD"));
					}
					thumbnailRenderer.SetInputEnabled(false);
				}
				else
				{
					// When logged in, the user confirms first, and OK starts the upload in
					// OnPopupOkEvent.
					isPictureToBeUploaded = false;
					currentAction = eUserAction.UPLOAD;
					PopupManager.instance.ShowMessageCancelOk(this, TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DOODLE"));
					thumbnailRenderer.SetInputEnabled(false);
				}
			}
		}
	}

	//========================================
	//	PRIVATE FUNCTIONS
	//========================================
	private void OnThumbnailDoubleTapped()
	{
		// A double tap acts like the View button, including its help and empty-selection handling.
		OnViewPictureEvent();
	}

	private void ViewPicture()
	{
		OpenPictureToViewOrEdit(eUserAction.VIEW);
	}

	private void EditPicture()
	{
		OpenPictureToViewOrEdit(eUserAction.EDIT);
	}

	private void OpenPictureToViewOrEdit(eUserAction action)
	{
		currentAction = action;
		
		// currentIndex comes from Update's idle branch; if the index is invalid, the code only
		// logs it and clears the action.
		if (pictureList.IsItemIndexValid(currentIndex) == true)
		{
			// The page, content pack, GUID and return panel are saved in PlayerPrefs for the next
			// panel or scene, and for Start when the user comes back.
			PlayerPrefs.SetInt("CurrentThumbnailGalleryPage", currentPage);
			
			FSItem tempItem = pictureList.GetItem(currentIndex);
			PlayerPrefs.SetString("ActiveContentPackList", tempItem.contentpack);
			string guid = tempItem.guid;
			
			PlayerPrefs.SetString("CurrentPictureGUID", guid);
			PlayerPrefs.SetString("DisplayThisMenuPanel","PictureGallery");
			thumbnailRenderer.SetInputEnabled(false);
			thumbnailRenderer.SetVisible(false);
			
			if(currentAction == eUserAction.VIEW)
			{
				// Viewing stays in this scene and switches to the ViewingGallery panel.
				PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.VIEW_PICTURE);
			
				// Go to Panel
				if (isNextPanelSet == false)
				{
					isNextPanelSet = true;
					nextPanel = "ViewingGallery";
					Invoke("GoToPanel", 0.2f);
				}
			}
			else
			{
				PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.EDIT_CURRENT_PICTURE);
				
				// Editing loads the Loading scene with the paint scene as its target.
				PlayerPrefs.SetString("LoadingSceneTarget", "PaintApp");
				Application.LoadLevel("Loading");
			}
		}
		else
		{
			currentAction = eUserAction.NULL;
			Debug.Log("Error: Doodle to be viewed / edited: Index: " + currentIndex);
		}
	}

	void ForceBackButtonVisible()
	{
		GuiConstantsPanel.instance.ShowBackButton(string.Empty);
	}

	private void RefreshThumbnailGallery()
	{
		// Clears and reloads the list, drops queued and cached thumbnails, and hides the grid
		// until Update's loading branch sets the list again.
		pictureList.ClearList();
		pictureList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail());
		
		//Force reload of thumbnail queue
		ThumbnailManager.GetInstance().ResetThumbQueue();
		thumbnailRenderer.DestroyThumbCache();

		thumbnailListSet = false;
		thumbnailRenderer.SetInputEnabled(false);
		thumbnailRenderer.SetAllowDragging(false);
		thumbnailRenderer.SetVisible(false);
		
		isLoadingPictureList = true;
	}
}
