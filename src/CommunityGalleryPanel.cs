/*
 * Drives a Unity menu panel that browses community pictures or stories in a 3D thumbnail carousel,
 * picking its mode from the PlayerPrefs key "NextPanelFunction". Setup starts an asynchronous
 * FSItemList load, and Update polls it every frame through a set of boolean flags that work as a
 * small state machine: list loading, deleting, item download, rating check, and otherwise watching
 * the carousel selection. Button handlers either restart the load with a new search or page
 * offset, in steps of 20, or leave for another panel through a delayed GoToPanel call guarded by
 * isNextPanelSet. The search type, page offset, selected index and chained-story choice are kept
 * in PlayerPrefs, so the panel can rebuild the same view when it is shown again after viewing an
 * item. Event handlers for thumbnail taps and the back button are added in PostStartSetup and
 * removed in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommunityGalleryPanel : GUIBasePanel, IPopupPanel 
{
	#region Members

	/// <summary>
	/// Page size for paging: each Prev/Next press moves currentThumbOffset by this many items, and
	/// Update compares result counts against it to decide whether a further page can exist.
	/// </summary>
	private const int thumbIndexIncrement = 20;


	#region IPopupPanel functions

	/// <summary>
	/// Popups opened with this panel as handler call back here on OK. Carousel input is turned back
	/// on because several paths disable it just before showing a message.
	/// </summary>
	public void OnPopupOkEvent()
	{
		thumbnailRenderer.SetInputEnabled(true);
	}
	
	
	public void OnPopupNoEvent()
	{
		// nothing
	}
	
	
	public void OnPopupCancelEvent()
	{
		// nothing
	}

	/// <summary>
	/// Shows the no-community-connection warning with this panel as handler, so pressing OK ends in
	/// OnPopupOkEvent.
	/// </summary>
	private void ShowDelayedNoInternetMessageOk()
	{
		PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_MAIN_MENU_WARNING_NO_DOODLE_COMM"));
	}

	/// <summary>
	/// Hides the carousel without touching its input state.
	/// </summary>
	public void DismissThumbnailViewer()
	{
		thumbnailRenderer.SetVisible(false);
	}


	/// <summary>
	/// Removes the handlers PostStartSetup adds. It only does so once isStartEventComplete is set,
	/// the same condition under which OnEnable runs PostStartSetup.
	/// </summary>
	void OnDisable()
	{

		if (isStartEventComplete)
		{
			ThumbnailRenderer.OnThumbnailTapped -= new ThumbnailRenderer.ThumbnailRendererHandler( OnViewPictureOrStoryEvent );
			GuiConstantsPanel.BackBtnTriggered -= OnExitEvent;
		}
	}

	/// <summary>
	/// On every enable after the first Start, shows the admin delete button for any admin state
	/// other than NotAdmin, then reruns PostStartSetup, which reloads the stored search from
	/// PlayerPrefs.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		if ( isStartEventComplete )
		{
			if ( ( MainMenuManager.instance.adminState == eAdminState.NotAdmin ) )
			{
				btnAdminDelete.Hide(true);
			}
			else
			{
				btnAdminDelete.Hide(false);
			}

			PostStartSetup();
		}
	}

	#endregion


	#region GUIBasePanel Functions
	
	/// <summary>
	/// Looks up the carousel renderer on the object named "CarouselCamera". If that object is
	/// missing, only a log line is written and thumbnailRenderer stays unassigned.
	/// </summary>
	protected override void Start() 
	{
		GameObject cameraObjectForThumbnailRenderer = GameObject.Find("CarouselCamera");
		
		if( cameraObjectForThumbnailRenderer )
		{
			thumbnailRenderer = cameraObjectForThumbnailRenderer.GetComponent<ThumbnailRenderer>();
		}
		else
		{
			Debug.Log("Error: Couldn't find main camera");
		}
		
		scrollListComments.ClearList(true);

		// Coming back from the paint scene keeps the kind of stories the gallery showed.
		if ( PlayerPrefs.GetString( "DisplayThisMenuPanel" ) != "CommunityGallery" )
		{
			// Any entry other than a return to this gallery starts on plain stories, so the
			// chained flag is cleared before the next line reads it back.
			PlayerPrefs.SetInt("IsCurrentStoryChained", 0);
		}
		isChainedStoriesSelected = 1 == PlayerPrefs.GetInt("IsCurrentStoryChained");


		// Only on a return to this gallery (LoadPaintScene wrote this key) does Start run setup
		// itself and bring the panel in with a half-second fade. Otherwise PostStartSetup is left
		// to OnEnable.
		if ( PlayerPrefs.GetString( "DisplayThisMenuPanel" ) == "CommunityGallery" ) 
		{
			PostStartSetup();
			panelManager.BringIn( "CommunityGallery" );
			TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
		}

		base.Start();

	}


	/// <summary>
	/// Switches the cameras to the carousel renderer, subscribes the handlers, and shows the button
	/// set for the current mode. It then resets the busy flags and starts loading the stored search
	/// at the stored page offset. It ends with isUpdatingThumbnailList set, so Update polls the
	/// load; the carousel is visible but ignores input until that load completes.
	/// </summary>
	private void PostStartSetup()
	{
		GameObject cameraObjectForThumbnailRenderer = GameObject.Find("CarouselCamera");
		
		if( cameraObjectForThumbnailRenderer )
		{
			cameraObjectForThumbnailRenderer.GetComponent<ThumbnailRenderer>().enabled = true;
		}

		// Camera.main must carry both of these components. Only the carousel renderer on
		// "CarouselCamera" stays enabled while this panel is active.
		Camera.main.GetComponent<ThumbnailGalleryRenderer>().enabled = false;
		Camera.main.GetComponent<ThumbGalleryRenderMultSelect>().enabled = false;

		// Subscribed here and removed in OnDisable. Each call of PostStartSetup adds one handler
		// per event.
		ThumbnailRenderer.OnThumbnailTapped += new ThumbnailRenderer.ThumbnailRendererHandler( OnViewPictureOrStoryEvent );
		GuiConstantsPanel.BackBtnTriggered += OnExitEvent;


		btnPrev20Thumbs.Hide(true);
		btnNext20Thumbs.Hide(true);


		// The mode for the whole panel comes from this key: "CommunityPicturesGallery" means
		// pictures and anything else takes the stories layout here, while several handlers test
		// for "CommunityStoriesGallery" explicitly.
		if( PlayerPrefs.GetString("NextPanelFunction" ) == "CommunityPicturesGallery" )
		{
			GuiConstantsPanel.instance.SetGuiConstants( GuiConstantsPanel.eMenuPanel.COMMUNITY_DRAWINGS );
			lblTitle.Text = "EVERYONE'S DRAWINGS";

			btnViewPics.Hide(false);
			btnViewMyPics.Hide(false);
			btnSearchPics.Hide(false);
			btnShowAllPics.Hide(false);

			btnViewStories.Hide(true);
			btnViewMyStories.Hide(true);
			btnSearchStories.Hide(true);
			btnShowAllStories.Hide(true);
			btnTglChainedStories.Hide(true);

			commentsBgPics.Hide(false);
			commentsBgStories.Hide(true);
		}
		else
		{
			GuiConstantsPanel.instance.SetGuiConstants( GuiConstantsPanel.eMenuPanel.COMMUNITY_STORIES );
			lblTitle.Text = "EVERYONE'S STORIES";

			btnViewPics.Hide(true);
			btnViewMyPics.Hide(true);
			btnSearchPics.Hide(true);
			btnShowAllPics.Hide(true);

			btnViewStories.Hide(false);
			btnViewMyStories.Hide(false);
			btnSearchStories.Hide(false);
			btnShowAllStories.Hide(false);
			btnTglChainedStories.Hide(false);

			commentsBgPics.Hide(true);
			commentsBgStories.Hide(false);

			// The toggle shows the saved chained choice, which Start copied into
			// isChainedStoriesSelected.
			if (PlayerPrefs.GetInt("IsCurrentStoryChained") == 1)
			{
				btnTglChainedStories.SetState(1);
			}
			else
			{
				btnTglChainedStories.SetState(0);
			}
		}

		lblAuthor.Hide(true);
		lblItemTitle.Hide(true);
		lblRating.Hide(true);
		lblUploaded.Hide(true);

		lblAuthorLatest.Hide(true);
		lblPages.Hide(true);
		lblUpdateLatest.Hide(true);

		SetRatingIcons(0);
		lblUploaded.Hide(true);

		SetCurrentSearchLabel();

		isUpdatingThumbnailList = false;
		isDownloadingCommunityItem = false;
		isDeletingPictureOrStory = false;


		// Restores the page offset saved by LoadPaintScene or a paging handler, so coming back
		// from viewing reloads the same page. Handlers that leave the panel or start a new search
		// reset it to 0.
		currentThumbOffset = PlayerPrefs.GetInt( "LastCommunityThumbIndex" );

		// A new list is made on each setup; SetFSItemListSearch clears it and starts the load that
		// matches the stored search type.
		itemList = new FSItemList();
		SetFSItemListSearch( PlayerPrefs.GetInt( "CurrentCommunitySearch" ) );

		// Cached thumbnails and queued thumbnail requests from the previous list are dropped so
		// the carousel starts empty for the new load.
		thumbnailRenderer.DestroyThumbCache();

		ThumbnailManager.GetInstance().ResetThumbQueue();

		// With isThumbnailListSet false, the first completed load in Update hands the list to the
		// renderer and sets the paging buttons. isUpdatingThumbnailList starts the polling.
		isThumbnailListSet = false;
		isUpdatingThumbnailList = true;

		currentIndex = 0;

		thumbnailRenderer.SetVisible(true);
		thumbnailRenderer.SetInputEnabled(false);

		GuiConstantsPanel.instance.ResetUserStatus();

	}


	// Update is called once per frame
	void Update()
	{
		// Only one branch runs per frame, in this priority order: list load, delete, item
		// download, rating check, and otherwise watching the carousel selection. Each load branch
		// calls UpdateLoad to advance its request and acts only once IsLoadComplete is true.
		if ( isUpdatingThumbnailList )
		{
			// return so we don't do unnecessary processing in Update
			if( itemList == null ) return;

			itemList.UpdateLoad();

			if ( itemList.IsLoadComplete() ) 
			{
				if ( itemList.IsLoadCompleteWithError() ) 
				{
					Debug.Log( "Load Complete with Error: " + itemList.GetLastErrorCode() );

					// Only a connection error stops here. Other errors fall through and show
					// whatever the list holds, and an empty list is handled by the no-items branch
					// below.
					if( itemList.GetLastErrorCode() == eFSErrorCode.ConnectionError )
					{
						PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_MAIN_MENU_ERROR_VIEWING_CONTENT"));
						isUpdatingThumbnailList = false;
						return;
					}
				} 

				Debug.Log( "Load Complete" );
				
				if ( !isThumbnailListSet ) 
				{
					// The fixed top-20 searches always load with offset 0 in SetFSItemListSearch,
					// so both paging buttons stay hidden for them.
					if ( ( PlayerPrefs.GetInt("CurrentCommunitySearch") == (int)eCommunitySearch.ALL_TIME_TOP_20_PICTURES ) || (PlayerPrefs.GetInt("CurrentCommunitySearch") == (int)eCommunitySearch.ALL_TIME_TOP_20_STORIES ) 
					  || ( PlayerPrefs.GetInt("CurrentCommunitySearch") == (int)eCommunitySearch.ANY_MONTHS_TOP_20_PICTURES ) || (PlayerPrefs.GetInt("CurrentCommunitySearch") == (int)eCommunitySearch.ANY_MONTHS_TOP_20_STORIES ) 
					  || ( PlayerPrefs.GetInt("CurrentCommunitySearch") == (int)eCommunitySearch.THIS_MONTHS_TOP_20_PICTURES ) || (PlayerPrefs.GetInt("CurrentCommunitySearch") == (int)eCommunitySearch.THIS_MONTHS_TOP_20_STORIES ) 
					  || ( PlayerPrefs.GetInt("CurrentCommunitySearch") == (int)eCommunitySearch.TOP_20_WINNING_PICTURES ) || (PlayerPrefs.GetInt("CurrentCommunitySearch") == (int)eCommunitySearch.TOP_20_WINNING_STORIES ) )
					{
						btnNext20Thumbs.Hide(true);
						btnPrev20Thumbs.Hide(true);
					}
					else
					{
						if( currentThumbOffset == 0 )
						{
							btnPrev20Thumbs.Hide(true);
						}
						else
						{
							btnPrev20Thumbs.Hide(false);
						}


						// Next is shown only when the total exceeds one page and this page came
						// back full. Example: total 45 at offset 20 with 20 items shows it; offset
						// 40 returns 5 items and hides it; a total of 20 fails the first test and
						// hides it.
						if ( itemList.GetTotalSearchCount() < ( thumbIndexIncrement+1 ) )
						{
							btnNext20Thumbs.Hide(true);
						}
						else if( itemList.GetNumItems() < thumbIndexIncrement )
						{
							btnNext20Thumbs.Hide(true);
						}
						else
						{
							btnNext20Thumbs.Hide(false);
						}
					}

					isThumbnailListSet = true;
					thumbnailRenderer.SetItemList( itemList );
					thumbnailRenderer.ResetSelection();
					currentIndex = 0;

					// A saved index above 0 reselects the item viewed before the trip to the
					// viewing panel. If that index is out of range for the new list, the check
					// further down resets currentIndex to 0.
					if( PlayerPrefs.GetInt("LastCommunityItemIndex") > 0 )
					{
						currentIndex = PlayerPrefs.GetInt("LastCommunityItemIndex");
						thumbnailRenderer.SetSelectedItem( currentIndex );
					}

					// Fixed carousel layout: spacing, depth, scale and position are set on every
					// fresh list.
					thumbnailRenderer.SetSpacing( 3f );				// set spacing between each element
					thumbnailRenderer.SetGlobalMaxZOffset( 38f );
					thumbnailRenderer.SetGlobalScale( 0.45f );
					thumbnailRenderer.SetPosition(  -10f, -2.5f );
					thumbnailRenderer.SetInputEnabled(true);
					thumbnailRenderer.SetVisible(true);
				}
				
				// The label refresh below runs on every completed pass. That includes passes
				// started by the selection watcher at the end of Update: those leave
				// isThumbnailListSet true, so they skip the renderer setup and only redraw the
				// details for the new currentIndex.
				isUpdatingThumbnailList = false;



				scrollListComments.ClearList(true);
				
				if ( !itemList.IsItemIndexValid( currentIndex ) ) 
				{
					currentIndex = 0;
				}

				// An empty result hides all detail labels and the delete button and disables
				// input, so taps on the carousel start nothing.
				if ( itemList.GetNumItems() <= 0 ) 
				{
					lblAuthor.Hide(true);
					lblItemTitle.Hide(true);
					lblRating.Hide(true);
					lblUploaded.Hide(true);

					lblAuthorLatest.Hide(true);
					lblPages.Hide(true);
					lblUpdateLatest.Hide(true);

					SetRatingIcons(0);
					lblUploaded.Hide(true);

					btnAdminDelete.Hide(true);
					thumbnailRenderer.SetInputEnabled(false);
				} 
				else 
				{
					
					FSItem item = itemList.GetItem( currentIndex );
					
					string author = item.author_email;

					// Three layouts: pictures and plain stories place the labels in the same
					// spots, and chained stories move the rows to make room for page count and
					// latest author.
					if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" )
					{
						lblAuthor.transform.localPosition = new Vector3( -375f, -45f, 0f );
						lblItemTitle.transform.localPosition = new Vector3( -60f, -45, 0f );


						lblUploaded.transform.localPosition = new Vector3( -375f, -95f, 0f );
						lblRating.transform.localPosition = new Vector3( -100f, -95f, 0f );
						ratingsIconsObject.transform.localPosition = new Vector3( 0f, -80f, 0f );


						lblAuthor.Hide(false);
						lblUploaded.Hide(false);

						lblAuthorLatest.Hide(true);
						lblPages.Hide(true);
						lblUpdateLatest.Hide(true);



						lblAuthor.Text = "Artist: " + author;
						lblItemTitle.Text = "Title: " + item.name;
						lblUploaded.Text = "Created: " + item.date_uploaded;

						// Rating icons appear only when at least one rating exists; the (int) cast
						// drops any fraction, so a quality of 3.7 shows three icons.
						if( item.num_ratings == 0 )
						{
							lblRating.Hide(true);
							SetRatingIcons(0);
						}
						else
						{
							lblRating.Hide(false);
							SetRatingIcons( (int)item.currating_quality );
						}

					}
					else
					{
						if( isChainedStoriesSelected == false )
						{
							lblAuthor.transform.localPosition = new Vector3( -375f, -45f, 0f );
							lblItemTitle.transform.localPosition = new Vector3( -60f, -45, 0f );



							lblUploaded.transform.localPosition = new Vector3( -375f, -95f, 0f );
							lblRating.transform.localPosition = new Vector3( -100f, -95f, 0f );
							ratingsIconsObject.transform.localPosition = new Vector3( 0f, -80f, 0f );

							lblAuthor.Hide(false);
							lblUploaded.Hide(false);

							lblAuthorLatest.Hide(true);
							lblPages.Hide(true);
							lblUpdateLatest.Hide(true);

							if( item.num_ratings == 0 )
							{
								lblRating.Hide(true);
								SetRatingIcons(0);
							}
							else
							{
								lblRating.Hide(false);
								SetRatingIcons( (int)item.currating_quality );
							}

							lblAuthor.Text = "Author: " + author;
							lblItemTitle.Text = "Title: " + item.name;
							lblUploaded.Text = "Created: " + item.date_uploaded;
						}
						else
						{
							// Chained layout: rows are tighter and the rating moves right to make
							// space for the pages and latest-author labels.
							lblAuthor.transform.localPosition = new Vector3( -375f, -35f, 0f );
							lblItemTitle.transform.localPosition = new Vector3( -60f, -35, 0f );



							lblUploaded.transform.localPosition = new Vector3( -375f, -72f, 0f );
							lblAuthorLatest.transform.localPosition = new Vector3( -180f, -110f, 0f );
							lblPages.transform.localPosition = new Vector3( -60f, -72f, 0f );
							lblUpdateLatest.transform.localPosition = new Vector3( -375f, -110f, 0f );

							lblRating.transform.localPosition = new Vector3( 100f, -72f, 0f );
							ratingsIconsObject.transform.localPosition = new Vector3( 200f, -57f, 0f );
							
							lblAuthor.Hide(false);
							lblUploaded.Hide(false);


							lblAuthorLatest.Hide(false);
							lblPages.Hide(false);
							lblUpdateLatest.Hide(false);

							


							if( item.num_ratings == 0 )
							{
								lblRating.Hide(true);
								SetRatingIcons(0);
							}
							else
							{
								lblRating.Hide(false);
								SetRatingIcons( (int)item.currating_quality );
							}

							lblAuthor.Text = "Author: " + author;
							lblItemTitle.Text = "Title: " + item.name;
							lblUploaded.Text = "Created: " + item.date_uploaded;


							// The page count comes from picture_guidlist. The next label reads the
							// last entry of picture_authorlist, which must not be empty.
							lblPages.Text = "Pages: " + item.picture_guidlist.Count;

							lblAuthorLatest.Text = "" + item.picture_authorlist[item.picture_authorlist.Count-1];
						}
					}

				}
			}
		} 
		else if ( isDeletingPictureOrStory ) 
		{
			// Delete polling is only reached while no list load is running, since that branch
			// comes first.
			itemList.UpdateLoad();
			
			if ( itemList.IsLoadComplete() ) 
			{
				// The flags are cleared before OnViewMyPicturesOrStoriesEvent, which returns at
				// once while isUpdatingThumbnailList or isDownloadingCommunityItem is set.
				isDownloadingCommunityItem = false;
				isDeletingPictureOrStory = false;
				isUpdatingThumbnailList = false;
				
				if ( itemList.IsLoadCompleteWithError() ) 
				{
					Dbug.log( "Comm level -> view my levels: Load Complete with Error: {0}", itemList.GetLastErrorCode() );
				}
				
				thumbnailRenderer.SetInputEnabled(true);
				
				scrollListComments.ClearList(true);
				
				// After any delete, the panel switches to the user's own items, whatever search
				// was shown before.
				OnViewMyPicturesOrStoriesEvent();
			}
		}
		else if ( isDownloadingCommunityItem ) 
		{
			// Set by ViewPictureOrStory 0.3 seconds after a picture tap started
			// StartDownload_Picture.
			itemList.UpdateLoad();

			if ( itemList.IsLoadComplete() ) 
			{
				if ( itemList.IsLoadCompleteWithError() ) 
				{
					Debug.Log( "Picture/Story to be viewed: Load Complete with Error: " + itemList.GetLastErrorCode() );

					isDownloadingCommunityItem = false;
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_MAIN_MENU_ERROR_VIEWING_CONTENT") );
				} 
				else 
				{
					Debug.Log( "Picture/Story to be viewed: Load Complete" );

					// The flag is cleared before LoadPaintScene so that the rating-check branch,
					// which sits after this one, can run on the following frames.
					isDownloadingCommunityItem = false;

					LoadPaintScene();
				}
			}
		} 
		else if ( isCheckingForRatings ) 
		{
			ratingList.UpdateLoad();
			
			if ( ratingList.IsLoadComplete() ) 
			{
				// The default is "not rated". It becomes 1 only after a successful check whose
				// first return value is non-zero; an error leaves it 0.
				PlayerPrefs.SetInt( "HasUserRatedThisContent", 0 );

				if ( ratingList.IsLoadCompleteWithError() ) 
				{
					Debug.Log( "Checked for existing rating with Error: " + ratingList.GetLastErrorCode() );
				} 
				else 
				{
					Debug.Log( "Checked for existing rating" );

					if( ratingList.GetReturnValue1() != 0 )
						PlayerPrefs.SetInt( "HasUserRatedThisContent", 1 );
				}



				thumbnailRenderer.SetVisible(false);
				
				// isNextPanelSet allows a single scheduled GoToPanel across all the handlers that
				// leave this panel.
				if(!isNextPanelSet)
				{
					isNextPanelSet = true;
					nextPanel = "ViewingGallery";
					Invoke( "GoToPanel", 0.2f );
				}

				isCheckingForRatings = false;
			}
		}
		else
		{
			// Idle branch: when the user moves the carousel selection, currentIndex follows it and
			// the list branch is re-armed to redraw the details on the next frame.
			if( thumbnailRenderer.IsInputEnabled() == true )
			{
				if( thumbnailRenderer.GetSelectedItem() != currentIndex )
				{
					currentIndex = thumbnailRenderer.GetSelectedItem();
					isUpdatingThumbnailList = true;
				}
			}
		}
	}



	/// <summary>
	/// Back-button handler. It refuses to leave while a list load or item download runs and shows a
	/// wait message with this panel as handler.
	/// </summary>
	void OnExitEvent()
	{
		if ( (isUpdatingThumbnailList == true) || (isDownloadingCommunityItem == true) )
		{
			if( isUpdatingThumbnailList == true )
			{
				PopupManager.instance.ShowMessageOk(this, "Attempting to download community content. Please wait.");
			}
			else if( isDownloadingCommunityItem == true )
			{
				PopupManager.instance.ShowMessageOk(this, "Attempting to download community content. Please wait.");
			}

			return;
		}

		// Leaving clears the chained choice and the saved page and selection, so the next visit
		// starts on plain stories at the first page and item. The destination depends on the mode.
		PlayerPrefs.SetInt( "IsCurrentStoryChained", 0 );
		thumbnailRenderer.SetInputEnabled(false);
		thumbnailRenderer.SetVisible(false);


		if(!isNextPanelSet)
		{
			isNextPanelSet = true;

			if( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" )
			{
				nextPanel = "Pictures";
			}
			else
			{
				nextPanel = "Stories";
			}
			
			Invoke( "GoToPanel", 0.2f );
		}

		currentIndex = 0;
		PlayerPrefs.SetInt( "LastCommunityItemIndex", 0 );

		currentThumbOffset = 0;
		PlayerPrefs.SetInt( "LastCommunityThumbIndex", 0 );

	}

	/// <summary>
	/// Flips between plain and chained stories and reloads through OnShowAllEvent. If that handler
	/// returns early (help mode, busy or offline), the flag stays flipped without a reload.
	/// </summary>
	void OnToggleStoryType()
	{
		isChainedStoriesSelected = !isChainedStoriesSelected;

		Dbug.log( "Is chained stories selected: {0}",isChainedStoriesSelected? "YES":"NO" );

		OnShowAllEvent();
	}



	/// <summary>
	/// Tap handler. Pictures are downloaded first, and Update calls LoadPaintScene once the
	/// download succeeds. Stories skip that step: their page GUIDs, authors and title go to
	/// PlayerPrefs and LoadPaintScene runs at once. In help mode a tap shows help text instead.
	/// </summary>
	void OnViewPictureOrStoryEvent()
	{
		if ( (isUpdatingThumbnailList == true) || (isDownloadingCommunityItem == true) )
		{
			return;
		}

		// With no network the tap is ignored without a message.
		if ( !(Application.internetReachability != NetworkReachability.NotReachable))
		{
			return;
		}



		if( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			if( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" )
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_VIEW_COMM_DOODLE"));
			}
			else
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_VIEW_COMM_TALE"));
			}

			return;
		}

		if ( ( !isUpdatingThumbnailList ) && ( itemList.IsItemIndexValid( currentIndex ) ) ) 
		{
			bool ok = false;
			// A "NextPanelFunction" value matching neither gallery leaves ok false, so nothing
			// starts.
			if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" ) 
			{
				itemList.StartDownload_Picture( currentIndex );
				ok = true;
			}
			else if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityStoriesGallery" ) 
			{
				FSItem currentItem = itemList.GetItem(currentIndex);
				PlayerPrefsX.SetStringArray("CommunityStoryListForViewing", currentItem.picture_guidlist.ToArray() );

				PlayerPrefsX.SetStringArray("CommunityAuthorListForViewing", currentItem.picture_authorlist.ToArray() );

				PlayerPrefs.SetString("CommunityTitleForViewing", currentItem.name );

				LoadPaintScene();
				return;
			}
			
			if ( ok ) 
			{
				// Input stays off while the picture downloads. ViewPictureOrStory runs after the
				// delay and hands the download to Update's polling.
				thumbnailRenderer.SetInputEnabled(false);

				Invoke( "ViewPictureOrStory", 0.3f );
			}
		} 
		else 
		{
			// Reached when the list is still loading or currentIndex is invalid. Input stays off
			// until the user presses OK, which calls OnPopupOkEvent.
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_CONTENT_NOT_LOADED") );
			thumbnailRenderer.SetInputEnabled(false);
		}
	}


	/// <summary>
	/// Loads the user's own items, but only when a ProfileEmail is stored. It starts the load
	/// directly rather than through SetFSItemListSearch, so the logged-in username search there is
	/// only used when this search is reloaded later by setup or paging.
	/// </summary>
	void OnViewMyPicturesOrStoriesEvent()
	{
		if ( (isUpdatingThumbnailList == true) || (isDownloadingCommunityItem == true) )
		{
			return;
		}

		if ( !(Application.internetReachability != NetworkReachability.NotReachable))
		{
			return;
		}



		if( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			if( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" )
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_VIEW_MY_COMM_DOODLE"));
			}
			else
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_VIEW_MY_COMM_TALE"));
			}

			return;
		}


		string profileEmail = PlayerPrefs.GetString( "ProfileEmail" );
		if ( string.Empty != profileEmail ) 
		{
			currentIndex = 0;
			PlayerPrefs.SetInt( "LastCommunityItemIndex", 0 );

			currentThumbOffset = 0;
			PlayerPrefs.SetInt( "LastCommunityThumbIndex", 0 );

			btnPrev20Thumbs.Hide(true);
			btnNext20Thumbs.Hide(true);

			lblAuthor.Hide(true);
			lblItemTitle.Hide(true);
			lblRating.Hide(true);
			SetRatingIcons(0);
			lblUploaded.Hide(true);

			ThumbnailManager.GetInstance().ResetThumbQueue();
			thumbnailRenderer.DestroyThumbCache();

			isThumbnailListSet = false;
			// The list is cleared and the thumbnail caches dropped before the new load, so the
			// previous search's items never show under the new label.
			itemList.ClearList();

			if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" ) 
			{
				PlayerPrefs.SetInt( "CurrentCommunitySearch", (int)eCommunitySearch.VIEW_MY_PICTURES );

				itemList.StartLoad_Web_MyPictures();
			} 
			else 
			{
				PlayerPrefs.SetInt( "CurrentCommunitySearch", (int)eCommunitySearch.VIEW_MY_STORIES );

				itemList.StartLoad_Web_MyStories( isChainedStoriesSelected );
			}

			SetCurrentSearchLabel();

			// The delete button is offered for the user's own plain items and hidden for chained
			// stories.
			if( isChainedStoriesSelected == true )
			{
				btnAdminDelete.Hide(true);
			}
			else
			{
				btnAdminDelete.Hide(false);
			}

			isUpdatingThumbnailList = true;

		}
		else
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_COMM_CONTENT_REGISTER_THEN_SEARCH") );
			thumbnailRenderer.SetInputEnabled(false);
		}
	}




	/// <summary>
	/// The help check comes before the busy check here, so help text shows even while loading. Page
	/// and selection reset to 0 so the new search starts at its first item.
	/// </summary>
	void OnSearchEvent()
	{
		if( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			if( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" )
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_COMM_DOODLES"));
			}
			else
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SEARCH_COMM_TALES"));
			}

			return;
		}

		if ( (isUpdatingThumbnailList == true) || (isDownloadingCommunityItem == true) )
		{
			return;
		}

		if ( !(Application.internetReachability != NetworkReachability.NotReachable))
		{
			return;
		}



		currentIndex = 0;
		PlayerPrefs.SetInt( "LastCommunityItemIndex", 0 );

		currentThumbOffset = 0;
		PlayerPrefs.SetInt( "LastCommunityThumbIndex", 0 );

		// For stories, the current chained choice is saved before leaving for the search panel.
		if( PlayerPrefs.GetString( "NextPanelFunction" ) != "CommunityPicturesGallery" )
		{
			if( isChainedStoriesSelected == true )
			{
				PlayerPrefs.SetInt( "IsCurrentStoryChained", 1 );
			}
			else
			{
				PlayerPrefs.SetInt( "IsCurrentStoryChained", 0 );
			}
		}

		thumbnailRenderer.SetInputEnabled(false);
		thumbnailRenderer.SetVisible(false);


		if(!isNextPanelSet)
		{
			isNextPanelSet = true;
			nextPanel = "CommunitySearch";
			Invoke("GoToPanel", 0.2f);
		}
	}


	/// <summary>
	/// Reloads the panel with the "view all" search for the current mode. If "NextPanelFunction"
	/// matches neither gallery value, the stored search is left as it was and reloaded.
	/// </summary>
	void OnShowAllEvent()
	{
		if( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			if( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" )
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SHOW_ALL_COMM_DOODLES"));
			}
			else
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SHOW_ALL_COMM_TALES"));
			}

			return;
		}

		if ( (isUpdatingThumbnailList == true) || (isDownloadingCommunityItem == true) )
		{
			return;
		}

		if ( !(Application.internetReachability != NetworkReachability.NotReachable))
		{
			return;
		}


		currentIndex = 0;
		PlayerPrefs.SetInt( "LastCommunityItemIndex", 0 );

		currentThumbOffset = 0;
		PlayerPrefs.SetInt( "LastCommunityThumbIndex", 0 );

		btnPrev20Thumbs.Hide(true);
		btnNext20Thumbs.Hide(true);

		// The author label is emptied here rather than hidden; the next completed load sets it
		// again.
		lblAuthor.Text = string.Empty;
		lblRating.Hide(true);
		SetRatingIcons(0);
		lblUploaded.Hide(true);

		scrollListComments.ClearList(true);
		
		if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" ) 
		{
			PlayerPrefs.SetInt( "CurrentCommunitySearch", (int)eCommunitySearch.VIEW_ALL_PICTURES );
		} 
		else if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityStoriesGallery" ) 
		{
			PlayerPrefs.SetInt( "CurrentCommunitySearch", (int)eCommunitySearch.VIEW_ALL_STORIES );
		} 






		SetFSItemListSearch( PlayerPrefs.GetInt( "CurrentCommunitySearch" ) );
		SetCurrentSearchLabel();
		
		ThumbnailManager.GetInstance().ResetThumbQueue();
		thumbnailRenderer.DestroyThumbCache();

		// These two flags make Update treat the next completed load as a fresh list, setting up
		// the renderer and paging buttons again.
		isThumbnailListSet = false;
		isUpdatingThumbnailList = true;


		btnAdminDelete.Hide(true);
	}


	/// <summary>
	/// Steps back one page and reloads the same stored search. Examples: offset 40 becomes 20, and
	/// offset 10 goes to -10 and is clamped to 0. Only searches that pass currentThumbOffset to
	/// their load in SetFSItemListSearch move to a different page.
	/// </summary>
	void OnPrev20ThumbsEvent()
	{
		if( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			if( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" )
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SHOW_PREV_20_DOODLES"));
			}
			else
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SHOW_PREV_20_TALES"));
			}

			return;
		}

		if ( (isUpdatingThumbnailList == true) || (isDownloadingCommunityItem == true) )
		{
			return;
		}

		if ( !(Application.internetReachability != NetworkReachability.NotReachable))
		{
			return;
		}


		currentThumbOffset -= thumbIndexIncrement;

		if( currentThumbOffset < 0 )
		{
			currentThumbOffset = 0;
		}

		// The offset is saved so that viewing an item and coming back keeps this page.
		PlayerPrefs.SetInt( "LastCommunityThumbIndex", currentThumbOffset );

		currentIndex = 0;
		PlayerPrefs.SetInt( "LastCommunityItemIndex", 0 );

		lblAuthor.Hide(true);
		lblItemTitle.Hide(true);
		lblRating.Hide(true);
		SetRatingIcons(0);
		lblUploaded.Hide(true);

		scrollListComments.ClearList(true);



		SetFSItemListSearch( PlayerPrefs.GetInt( "CurrentCommunitySearch" ) );
		
		
		ThumbnailManager.GetInstance().ResetThumbQueue();
		thumbnailRenderer.DestroyThumbCache();
		
		isThumbnailListSet = false;
		isUpdatingThumbnailList = true;
	}

	/// <summary>
	/// Steps forward one page only while the next offset is still below the total. With total 45,
	/// offset 20 becomes 40; at 40, 60 is not below 45, so the offset stays and the same page
	/// reloads.
	/// </summary>
	void OnNext20ThumbsEvent()
	{
		if( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			if( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" )
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SHOW_NEXT_20_DOODLES"));
			}
			else
			{
				PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_SHOW_NEXT_20_TALES"));
			}

			return;
		}

		if ( (isUpdatingThumbnailList == true) || (isDownloadingCommunityItem == true) )
		{
			return;
		}
		
		
		if ( !(Application.internetReachability != NetworkReachability.NotReachable))
		{
			return;
		}


		if( currentThumbOffset + thumbIndexIncrement < itemList.GetTotalSearchCount() )
		{
			currentThumbOffset += thumbIndexIncrement;
		}

		PlayerPrefs.SetInt( "LastCommunityThumbIndex", currentThumbOffset );

		currentIndex = 0;
		PlayerPrefs.SetInt( "LastCommunityItemIndex", 0 );

		lblAuthor.Hide(true);
		lblItemTitle.Hide(true);
		lblRating.Hide(true);
		SetRatingIcons(0);
		lblUploaded.Hide(true);
		

		scrollListComments.ClearList(true);



		SetFSItemListSearch( PlayerPrefs.GetInt( "CurrentCommunitySearch" ) );
		
		
		ThumbnailManager.GetInstance().ResetThumbQueue();
		thumbnailRenderer.DestroyThumbCache();
		
		isThumbnailListSet = false;
		isUpdatingThumbnailList = true;
	}


	/// <summary>
	/// Deletes the selected picture or story by its guid and arms Update's delete branch, which
	/// reloads the user's own items when the request completes.
	/// </summary>
	void OnAdminDeleteEvent()
	{
		if ( (isUpdatingThumbnailList == true) || (isDownloadingCommunityItem == true) )
		{
			return;
		}
		
		if ( !(Application.internetReachability != NetworkReachability.NotReachable))
		{
			return;
		}
		

		Debug.Log( "Deleting selected content" );

		if ( !isUpdatingThumbnailList && !isDeletingPictureOrStory && itemList.IsItemIndexValid( currentIndex ) ) 
		{
			FSItem item = itemList.GetItem( currentIndex );
			
			if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" ) 
			{
				itemList.StartDeletingPicture( item.guid, true );
			} 
			else if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityStoriesGallery" ) 
			{
				itemList.StartDeletingStory( item.guid, true );
			}

			isDeletingPictureOrStory = true;
		}
	}

	#endregion


	#region Private Functions
	
	/// <summary>
	/// Runs through Invoke 0.3 seconds after a picture download was started. Its one effect is
	/// setting isDownloadingCommunityItem, which lets Update poll that download.
	/// </summary>
	void ViewPictureOrStory()
	{
		if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" ) 
		{
		}
		else if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityStoriesGallery" ) 
		{
		}

		isDownloadingCommunityItem = true;

	}


	/// <summary>
	/// Prepares the move to the viewing panel. It writes the selected item and paint mode to
	/// PlayerPrefs, saves page and selection for the return trip, and starts a rating check;
	/// Update's rating branch finishes it and switches to "ViewingGallery". Writing
	/// "CommunityGallery" to "DisplayThisMenuPanel" is what makes Start restore this gallery and
	/// keep the chained choice on return.
	/// </summary>
	void LoadPaintScene()
	{
		// A new rating list each time, so Update polls only the check for this item.
		ratingList = new FSItemList();
		
		PlayerPrefs.SetString( "DisplayThisMenuPanel", "CommunityGallery" );

		if ( PlayerPrefs.GetString( "NextPanelFunction" ) == "CommunityPicturesGallery" ) 
		{
			FSItem item = itemList.GetItem( currentIndex );



			PlayerPrefs.SetString( "CurrentPictureGUID", "download" );
			PlayerPrefs.SetString( "CommunityPictureGUID", item.guid );

			PlayerPrefs.SetInt( "PaintAppMode", (int)ePaintMode.VIEW_COMMUNITY_PICTURE );

			ratingList.StartCheckingPictureRated( PlayerPrefs.GetString( "CommunityPictureGUID" ) );
		}
		else 
		{
			FSItem item = itemList.GetItem( currentIndex );
			PlayerPrefs.SetString( "CurrentStoryGUID", item.guid );
			PlayerPrefs.SetString( "CommunityStoryGUID", item.guid );

		// Always true inside this branch; it saves the chained choice for the story being viewed.
		if( PlayerPrefs.GetString( "NextPanelFunction" ) != "CommunityPicturesGallery" )
		{
			if( isChainedStoriesSelected == true )
			{
				PlayerPrefs.SetInt( "IsCurrentStoryChained", 1 );
			}
			else
			{
				PlayerPrefs.SetInt( "IsCurrentStoryChained", 0 );
			}
		}

			PlayerPrefs.SetInt( "PaintAppMode", (int)ePaintMode.VIEW_COMMUNITY_STORY );

			ratingList.StartCheckingStoryRated( PlayerPrefs.GetString( "CommunityStoryGUID" ) );
		}

		// Read back in PostStartSetup and Update to reselect this item on the same page after
		// returning.
		PlayerPrefs.SetInt( "LastCommunityItemIndex", currentIndex );
		PlayerPrefs.SetInt( "LastCommunityThumbIndex", currentThumbOffset );

		// Update reaches the rating branch only when no list load, delete or download is active,
		// which holds on both paths that call this method.
		isCheckingForRatings = true;
	}



	/// <summary>
	/// Points the shared back button at the main menu.
	/// </summary>
	void ForceBackButtonVisible()
	{
		GuiConstantsPanel.instance.ShowBackButton("MainMenu");
	}


	/// <summary>
	/// Sets the search label from the stored search type, adding stored details for some types. For
	/// example, RATINGS_PICTURES with a stored rating of 4 gives the localized text followed by " 4
	/// stars". A type with no case, such as FIRST_AUTHOR_STORIES, leaves the label unchanged.
	/// </summary>
	void SetCurrentSearchLabel()
	{
		switch( PlayerPrefs.GetInt("CurrentCommunitySearch") )
		{
			case (int)eCommunitySearch.VIEW_ALL_PICTURES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_VIEW_ALL_PICTURES" );
				break;
				
			case (int)eCommunitySearch.VIEW_ALL_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_VIEW_ALL_STORIES" );
				break;
				
			case (int)eCommunitySearch.VIEW_MY_PICTURES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_VIEW_MY_PICTURES" );
				break;
				
			case (int)eCommunitySearch.VIEW_MY_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_VIEW_MY_STORIES" );
				break;

			case (int)eCommunitySearch.USER_NAME_PICTURES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_USER_NAME_PICTURES" ) + " " + PlayerPrefs.GetString( "CommunitySearchUserName" );
				break;
				
			case (int)eCommunitySearch.USER_NAME_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_USER_NAME_STORIES" ) + " " + PlayerPrefs.GetString( "CommunitySearchUserName" );
				break;
				
			case (int)eCommunitySearch.RATINGS_PICTURES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_RATINGS_PICTURES" ) + " " + PlayerPrefs.GetInt( "CommunitySearchRating" ) + " stars";
				break;
				
			case (int)eCommunitySearch.RATINGS_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_RATINGS_STORIES" ) + " " + PlayerPrefs.GetInt( "CommunitySearchRating" ) + " stars";
				break;

			case (int)eCommunitySearch.ALL_TIME_TOP_20_PICTURES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_ALL_TIME_TOP_20_PICTURES" );
				break;
				
			case (int)eCommunitySearch.ALL_TIME_TOP_20_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_ALL_TIME_TOP_20_STORIES" );
				break;

			case (int)eCommunitySearch.THIS_MONTHS_TOP_20_PICTURES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_THIS_MONTHS_TOP_20_PICTURES" );
				break;
				
			case (int)eCommunitySearch.THIS_MONTHS_TOP_20_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_THIS_MONTHS_TOP_20_STORIES" );
				break;

			case (int)eCommunitySearch.ANY_MONTHS_TOP_20_PICTURES:
				// The month name comes from GetMonth, which expects a 0-based month; the year is
				// printed as stored.
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_ANY_MONTHS_TOP_20_PICTURES" ) + " " + GetMonth( PlayerPrefs.GetInt( "CommunitySearchMonth" ) ) + ", " + PlayerPrefs.GetInt( "CommunitySearchYear" );
				break;
				
			case (int)eCommunitySearch.ANY_MONTHS_TOP_20_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_ANY_MONTHS_TOP_20_STORIES" ) + " " + GetMonth( PlayerPrefs.GetInt( "CommunitySearchMonth" ) ) + ", " + PlayerPrefs.GetInt( "CommunitySearchYear" );
				break;

			case (int)eCommunitySearch.TOP_20_WINNING_PICTURES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_TOP_20_WINNING_PICTURES" );
				break;
				
			case (int)eCommunitySearch.TOP_20_WINNING_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_TOP_20_WINNING_STORIES" );
				break;
				
			case (int)eCommunitySearch.THEMED_PICTURES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_THEMED_PICTURES" ) + ": " + PlayerPrefs.GetString( "CurrentThemeSearch" );
				break;
				
			case (int)eCommunitySearch.THEMED_STORIES:
				lblCurrentSearch.Text = TextManager.GetText( "SEARCH_THEMED_STORIES" ) + ": " + PlayerPrefs.GetString( "CurrentThemeSearch" );
				break;
		}
	}

	/// <summary>
	/// Maps a 0-based month to localized text: 0 is January and 11 is December. Any other value
	/// falls back to January.
	/// </summary>
	private string GetMonth( int month )
	{ 
		switch( month )
		{
			case 0:
				return TextManager.GetText( "JANUARY" );
			case 1:
				return TextManager.GetText( "FEBRUARY" );
			case 2:
				return TextManager.GetText( "MARCH" );
			case 3:
				return TextManager.GetText( "APRIL" );
			case 4:
				return TextManager.GetText( "MAY" );
			case 5:
				return TextManager.GetText( "JUNE" );
			case 6:
				return TextManager.GetText( "JULY" );
			case 7:
				return TextManager.GetText( "AUGUST" );
			case 8:
				return TextManager.GetText( "SEPTEMBER" );
			case 9:
				return TextManager.GetText( "OCTOBER" );
			case 10:
				return TextManager.GetText( "NOVEMBER" );
			case 11:
				return TextManager.GetText( "DECEMBER" );
			default:
				return TextManager.GetText( "JANUARY" );
		}
	}

	/// <summary>
	/// Clears itemList and starts the asynchronous load for the given search; Update polls it. The
	/// fixed top-20 and month searches always pass offset 0, while the rating, user name, author,
	/// view-all and logged-in view-my searches pass currentThumbOffset. Values without a case, such
	/// as the themed searches, leave the list cleared with no load started.
	/// </summary>
	private void SetFSItemListSearch( int communitySearch )
	{
		itemList.ClearList();

		switch( communitySearch )
		{
			case (int)eCommunitySearch.ALL_TIME_TOP_20_PICTURES: //TopPicturesAllTime
				itemList.StartLoad_Web_CommunityPictures( eFSSearchType.Quality, string.Empty, 0, 0, 0, 0, string.Empty, 0 );
				break;

			case (int)eCommunitySearch.ALL_TIME_TOP_20_STORIES: //TopStoriesAllTime
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.Quality, string.Empty, 0, 0, 0, 0, string.Empty, 0, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.TOP_20_WINNING_PICTURES: //TopWinningPictures
				itemList.StartLoad_Web_CommunityPictures( eFSSearchType.Prizewinners, string.Empty, 0, 0, 0, 0, string.Empty, 0 );
				break;

			case (int)eCommunitySearch.TOP_20_WINNING_STORIES: //TopWinningStories
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.Prizewinners, string.Empty, 0, 0, 0, 0, string.Empty, 0, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.ANY_MONTHS_TOP_20_PICTURES: //TopPicturesAnyMonth
				int communityMonth = PlayerPrefs.GetInt("CommunitySearchMonth");
				int communityYear = PlayerPrefs.GetInt("CommunitySearchYear");
				
				itemList.StartLoad_Web_CommunityPictures( eFSSearchType.SpecificMonth, string.Empty, communityMonth, communityYear, 0, 0, string.Empty, 0 );
				break;
				
			case (int)eCommunitySearch.ANY_MONTHS_TOP_20_STORIES: //TopStoriesAnyMonth
				communityMonth = PlayerPrefs.GetInt("CommunitySearchMonth");
				communityYear = PlayerPrefs.GetInt("CommunitySearchYear");
				
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.SpecificMonth, string.Empty, communityMonth, communityYear, 0, 0, string.Empty, 0, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.RATINGS_PICTURES: //SearchByRatingPictures
				int ratingMarginUpper = PlayerPrefs.GetInt("CommunitySearchRating");
				// The range is one star wide below the chosen rating. A stored 4 searches from 3
				// to 4.
				int ratingMarginLower = ratingMarginUpper - 1;
				itemList.StartLoad_Web_CommunityPictures( eFSSearchType.SpecificQuality, string.Empty, 0, 0, ratingMarginLower, ratingMarginUpper, string.Empty, currentThumbOffset );
				break;

			case (int)eCommunitySearch.RATINGS_STORIES: //SearchByRatingStories
				ratingMarginUpper = PlayerPrefs.GetInt("CommunitySearchRating");
				ratingMarginLower = ratingMarginUpper - 1;
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.SpecificQuality, string.Empty, 0, 0, ratingMarginLower, ratingMarginUpper, string.Empty, currentThumbOffset, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.THIS_MONTHS_TOP_20_PICTURES: //ThisMonthsTopPictures
				itemList.StartLoad_Web_CommunityPictures( eFSSearchType.ThisMonth, string.Empty, 0, 0, 0, 0, string.Empty, 0 );
				break;

			case (int)eCommunitySearch.THIS_MONTHS_TOP_20_STORIES: //ThisMonthsTopStories
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.ThisMonth, string.Empty, 0, 0, 0, 0, string.Empty, 0, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.USER_NAME_PICTURES: //Username
				itemList.StartLoad_Web_CommunityPictures( eFSSearchType.Username, PlayerPrefs.GetString("CommunitySearchUserName"), 0, 0, 0, 0, string.Empty, currentThumbOffset );
				break;

			case (int)eCommunitySearch.USER_NAME_STORIES: //Username
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.UsernameChainPage_Any, PlayerPrefs.GetString("CommunitySearchUserName"), 0, 0, 0, 0, string.Empty, currentThumbOffset, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.FIRST_AUTHOR_STORIES: //Username
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.UsernameChainPage_First, PlayerPrefs.GetString("CommunitySearchUserName"), 0, 0, 0, 0, string.Empty, currentThumbOffset, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.LAST_AUTHOR_STORIES: //Username
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.UsernameChainPage_Last, PlayerPrefs.GetString("CommunitySearchUserName"), 0, 0, 0, 0, string.Empty, currentThumbOffset, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.VIEW_ALL_PICTURES: //TopPicturesAvailable
				// "View all" asks for the 4 to 5 quality range at the current page offset.
				itemList.StartLoad_Web_CommunityPictures( eFSSearchType.Quality, string.Empty, 0, 0, 4, 5, string.Empty, currentThumbOffset );
				break;

			case (int)eCommunitySearch.VIEW_ALL_STORIES: //TopStoriesAvailable
				itemList.StartLoad_Web_CommunityStories( eFSSearchType.Quality, string.Empty, 0, 0, 4, 5, string.Empty, currentThumbOffset, isChainedStoriesSelected );
				break;

			case (int)eCommunitySearch.VIEW_MY_PICTURES: //MyPictures
				// When logged in, the user's items are found by a username search on the
				// "!EMAIL!"-prefixed email, which supports paging. Otherwise the dedicated
				// my-pictures load runs, which takes no offset.
				if ( PlayerPrefs.GetInt("ProfileLoginOK") == 1 ) 
				{
					string authorPlusEmail = "!EMAIL!" + PlayerPrefs.GetString("ProfileEmail");
					itemList.StartLoad_Web_CommunityPictures( eFSSearchType.Username, authorPlusEmail, 0, 0, 0, 0, string.Empty, currentThumbOffset );
				} 
				else 
				{
					itemList.StartLoad_Web_MyPictures();
				}
				break;
				
			case (int)eCommunitySearch.VIEW_MY_STORIES: //MyStories
				if ( PlayerPrefs.GetInt("ProfileLoginOK") == 1 ) 
				{
					string authorPlusEmail = "!EMAIL!" + PlayerPrefs.GetString("ProfileEmail");
					itemList.StartLoad_Web_CommunityStories( eFSSearchType.Username, authorPlusEmail, 0, 0, 0, 0, string.Empty, currentThumbOffset, isChainedStoriesSelected );
				} 
				else 
				{
					itemList.StartLoad_Web_MyStories( isChainedStoriesSelected );
				}
				break;
		}
	}



	/// <summary>
	/// Shows the first `rating` of the five star icons and hides the rest. A rating of 3 shows
	/// icons 0 to 2 and hides 3 and 4; 0 hides all; 5 or more shows all. ratingsIcons must hold at
	/// least five entries.
	/// </summary>
	private void SetRatingIcons( int rating )
	{
		for( int i=0; i<5; i++ )
		{
			if ( i+1 <= rating )
			{
				ratingsIcons[i].Hide(false);
			}
			else
			{
				ratingsIcons[i].Hide(true);
			}
		}
	}

	#endregion



	#region GUIBasePanel Variables

	
	// Pointers to GUI Elements
	
	public UIButton btnAdminDelete;
	
	public UIButton btnViewPics;
	public UIButton btnViewMyPics;
	public UIButton btnSearchPics;
	public UIButton btnShowAllPics;
	
	public UIButton btnViewStories;
	public UIButton btnViewMyStories;
	public UIButton btnSearchStories;
	public UIButton btnShowAllStories;
	
	public UIButton btnPrev20Thumbs;
	public UIButton btnNext20Thumbs;


	/// <summary>
	/// Its state mirrors the chained choice: 1 for chained and 0 for plain. PostStartSetup sets it
	/// from PlayerPrefs.
	/// </summary>
	public UIStateToggleBtn	btnTglChainedStories;


	public SpriteText lblTitle;
	public SpriteText lblItemTitle;
	
	public SpriteText lblAuthor;
	
	public SpriteText lblRating;
	/// <summary>
	/// Parent object of the star icons; it is moved with the rating label for each layout.
	/// </summary>
	public GameObject ratingsIconsObject;


	public SpriteText lblUploaded;

	public SpriteText lblCurrentSearch;

	public UIScrollList scrollListComments;

	public GameObject pfbListItem;

	public PackedSprite commentsBgPics;
	public PackedSprite commentsBgStories;


	/// <summary>
	/// Five star icons, indexed 0 to 4 by SetRatingIcons.
	/// </summary>
	public PackedSprite[] ratingsIcons;



	/// <summary>
	/// Shown only in the chained-story layout, together with the two labels after it.
	/// </summary>
	public SpriteText lblAuthorLatest;
	public SpriteText lblPages;
	public SpriteText lblUpdateLatest;




	/// <summary>
	/// Chained or plain stories. Start reads it from PlayerPrefs, OnToggleStoryType flips it, and
	/// every story load receives it.
	/// </summary>
	private bool isChainedStoriesSelected = false;

	
	/// <summary>
	/// Set through ViewPictureOrStory while a picture download is polled; it also blocks most
	/// handlers.
	/// </summary>
	private bool isDownloadingCommunityItem;
	/// <summary>
	/// Set by LoadPaintScene while the rating check runs; Update leaves the panel once it
	/// completes.
	/// </summary>
	private bool isCheckingForRatings;

	private bool isPictureOrStoryReady;
	private bool isRatingsCheckReady;
	
	/// <summary>
	/// Replaced on each LoadPaintScene call and only polled for the rating check.
	/// </summary>
	private FSItemList ratingList;
	
	/// <summary>
	/// The list currently shown. PostStartSetup replaces it, and the handlers clear and reload it
	/// for new searches, paging and deletes.
	/// </summary>
	private FSItemList itemList;
	/// <summary>
	/// Set whenever a list load or a label refresh is pending; most handlers refuse to act while it
	/// is true.
	/// </summary>
	private bool isUpdatingThumbnailList;

	private bool isDeletingPictureOrStory;


	private ThumbnailRenderer thumbnailRenderer;
	/// <summary>
	/// False until the current load has been handed to the renderer; cleared by every handler that
	/// starts a new load.
	/// </summary>
	private bool isThumbnailListSet;
	/// <summary>
	/// Position of the selected item within the loaded page, kept in step with the carousel
	/// selection.
	/// </summary>
	private int currentIndex;
	/// <summary>
	/// Offset of the loaded page within all results, moved in steps of thumbIndexIncrement and
	/// saved in PlayerPrefs.
	/// </summary>
	private int currentThumbOffset;
	#endregion
	#endregion
}
