/*
 * Shows a carousel of tutorial thumbnails built from app resources, keeps a description label in
 * step with the carousel selection, and opens a tutorial web page when a thumbnail is tapped.
 * Start looks up the ThumbnailRenderer on the CarouselCamera object. PostStartSetup subscribes the
 * tap and back handlers, clears old thumbnails and refills pictureList, then sets
 * isLoadingPictureList. Update polls that load and hands the list to the renderer once per setup.
 * It also re-enters the loading branch whenever the renderer's selection moves, so the label
 * follows it. OnDisable removes the handlers that PostStartSetup added.
 */
using UnityEngine;

public class TutorialsPanel : GUIBasePanel, IPopupPanel {

	private enum eUserAction
	{
		NULL,
		VIEW_TUTORIAL
	}
	
	public UIButton btnView;
	public SpriteText tutorialDescription;
	/// <summary>
	/// Chooses how OnPopupOkEvent restores the carousel after a message popup; OnViewTutorialEvent
	/// sets it before showing the offline message.
	/// </summary>
	private eUserAction currentAction = eUserAction.NULL;
	
	/// <summary>
	/// Carousel index sent as the video parameter of the tutorial URL.
	/// </summary>
	private int lastSelectedTutorial;
	
	private enum eTutorial{
		NULL,
		OVERVIEW,
		REGISTRATION_LOGIN,
		COMMUNITY,
		THEME_PACKS,
		BRUSHES,
		FLOODFILL,
		BACKGROUNDS,
		STAMPS_SHAPES,
		TEXT_VOICE,
		ZOOM_TOOL,
		SAVE_LOAD_DELETE,
		UNDO_REDO_DELETE,
		STORY_EDITING
	}

	/// <summary>
	/// Carousel index whose title is shown in tutorialDescription; Update compares it with the
	/// renderer's selection to detect scrolling.
	/// </summary>
	int currentIndex = 0;
	
	FSItemList pictureList;
	bool isLoadingPictureList = false;
	
	//thumbnail images on carousel camera
	ThumbnailRenderer thumbnailRenderer = null;
	/// <summary>
	/// Ensures SetItemList and the layout calls run only once per PostStartSetup; PostStartSetup
	/// resets it so a rebuilt list is handed over again.
	/// </summary>
	bool thumbnailListSet = false;
	
	protected override void Start ()
	{
		currentIndex = 0;
		pictureList = new FSItemList();
		GameObject thumbRenderGameObj = GameObject.Find("CarouselCamera");
		// If the object is missing, thumbnailRenderer stays null and Update skips its selection
		// polling.
		if(thumbRenderGameObj)
		{
			thumbnailRenderer = thumbRenderGameObj.GetComponent<ThumbnailRenderer>();
		}
		else
		{
			Debug.Log("Error: Couldn't find main camera");
		}
		thumbnailListSet = false;
		
        // If player is coming back from a Dialog page set up the correct transition for this page.
        if (PlayerPrefs.GetString("DisplayThisMenuPanel") == "Tutorials")
        {
            // Returning to this panel runs setup here in Start, before base.Start; otherwise setup
            // runs from OnEnable once isStartEventComplete is true.
            PostStartSetup();
            panelManager.BringIn("Tutorials");
            TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
        }
		
		base.Start();
	}
	
	private void PostStartSetup()
	{
		GameObject thumbRenderGameObj = GameObject.Find("CarouselCamera");
		if(thumbRenderGameObj)
		{
			thumbRenderGameObj.GetComponent<ThumbnailRenderer>().enabled = true;
		}
		
		Camera.main.GetComponent<ThumbnailGalleryRenderer>().enabled = false;
		Camera.main.GetComponent<ThumbGalleryRenderMultSelect>().enabled = false;
		
		ThumbnailRenderer.OnThumbnailTapped += OnThumbnailTapped;
        GuiConstantsPanel.BackBtnTriggered += OnExitEvent;
		
		GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.TUTORIALS);
		
		// A value of 1 becomes -1, so later visits leave the flag unchanged.
		if(1 == PlayerPrefs.GetInt("FirstTimeUsingApp"))
		{
			PlayerPrefs.SetInt("FirstTimeUsingApp", -1);
		}
		
		thumbnailListSet = false;
		// Clears queued thumbnails, cached thumbnails and the list before rebuilding, so entries
		// from an earlier view don't remain.
		ThumbnailManager.GetInstance().ResetThumbQueue();

		thumbnailRenderer.DestroyThumbCache();
		pictureList.ClearList();
		thumbnailRenderer.SetInputEnabled(true);
		
		// Entry order sets each carousel index, and that index becomes the video number in the
		// URL: Overview is 0, Brushes is 3, and the tenth entry, stories, is 9.
		int idx = pictureList.AddPicture();
		FSItem item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_OVERVIEW");
		item.guid = "TutorialLogos/Overview";
		item.is_app_resource = true;

		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_REG_LOGIN");
		item.guid = "TutorialLogos/RegLog";
		item.is_app_resource = true;
		
		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_COMM_FB_EMAIL");
		item.guid = "TutorialLogos/Community";
		item.is_app_resource = true;
		
		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_BRUSHES");
		item.guid = "TutorialLogos/BrushesPatterns";
		item.is_app_resource = true;
		
		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_BACKGROUNDS");
		item.guid = "TutorialLogos/Backgrounds";
		item.is_app_resource = true;
	
		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_STAMPS_SHAPES");
		item.guid = "TutorialLogos/StampsShapes";
		item.is_app_resource = true;

		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_ZOOM_TOOL");
		item.guid = "TutorialLogos/ZoomTool";
		item.is_app_resource = true;

		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_SAVE_LOAD_DELETE");
		item.guid = "TutorialLogos/SaveLoad";
		item.is_app_resource = true;
		
		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_UNDO_REDO_DELETE");
		item.guid = "TutorialLogos/UndoRedo";
		item.is_app_resource = true;
				
		idx = pictureList.AddPicture();
		item = pictureList.GetItem(idx);
		item.name = TextManager.GetText("TUTORIAL_TITLE_CREATE_EDIT_STORIES");
		item.guid = "TutorialLogos/EditStory";
		item.is_app_resource = true;

		// The load is marked complete at once, so Update's first pass finishes it after a single
		// UpdateLoad call.
		pictureList.SetLoadComplete(true);
		
		isLoadingPictureList = true;
	}

	private void Update()
	{
		if(isLoadingPictureList)
		{
			pictureList.UpdateLoad();
			if(pictureList.IsLoadComplete())
			{
				if(pictureList.IsLoadCompleteWithError())
				{
					Debug.Log("Load Complete with Error: " + pictureList.GetLastErrorCode());
				}
				if(false == thumbnailListSet)
				{
					thumbnailListSet = true;
					thumbnailRenderer.SetItemList(pictureList);
					thumbnailRenderer.ResetSelection();
					currentIndex = 0;
					
					//methods that could overridden thumbnail renderer settings
					thumbnailRenderer.SetSpacing(3.0f * 1.0f);
					// Evaluates to a maximum Z offset of 40.
					thumbnailRenderer.SetGlobalMaxZOffset(0.5f*80f);
					thumbnailRenderer.SetGlobalScale(0.5f);
					thumbnailRenderer.SetPosition(-10.0f, -9.0F);
					
					thumbnailRenderer.SetVisible(true);
				}
				
				isLoadingPictureList = false;
				
				// Skips the label update when currentIndex lies outside the list.
				if(pictureList.IsItemIndexValid(currentIndex))
				{
					FSItem currSelectedItem = pictureList.GetItem(currentIndex);
					tutorialDescription.Text = currSelectedItem.name;
				}
				
				thumbnailRenderer.SetInputEnabled(true);
			}
		}	
		else if(thumbnailRenderer != null)
		{
			// Reusing the loading branch on a selection change only refreshes the label and
			// re-enables input, because the list is already complete and thumbnailListSet stays
			// true.
			if(thumbnailRenderer.GetSelectedItem() != currentIndex)
			{
				currentIndex = thumbnailRenderer.GetSelectedItem();
				isLoadingPictureList = true;
			}
		}
	}
	
	private void OnThumbnailTapped()
	{
		OnViewTutorialEvent();
	}
	
	private void OnExitEvent()
	{
		thumbnailRenderer.SetInputEnabled(false);
		thumbnailRenderer.SetVisible(false);
		
		// Repeated back presses schedule only one transition; GoToPanel runs after 0.2 seconds
		// with "Options" as the target.
		if(!isNextPanelSet)
		{
			isNextPanelSet = true;
			nextPanel = "Options";
			Invoke("GoToPanel", 0.2f);
		}
	}
	
	private void OnViewTutorialEvent()
	{	
		// In help mode a tap shows help text instead of opening a tutorial.
		if(PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_TUTORIALS_VIEW_TUTORIAL"));
			return;
		}
		
		lastSelectedTutorial = thumbnailRenderer.GetSelectedItem();
		
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			// For example, the first thumbnail opens ServerURL followed by
			// tutorialipad.php?video=0&platform=pc.
			Application.OpenURL(ServerInfo.instance.ServerURL + "tutorialipad.php?video=" + lastSelectedTutorial + "&platform=pc");
		}
		else
		{
			// With NULL set, pressing OK on this message re-enables carousel input.
			currentAction = eUserAction.NULL;
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_TUTORIALS_NO_INTERNET"));
		}
	}
	
	public void OnPopupOkEvent()
	{
		// Input is switched on first; the VIEW_TUTORIAL branch then turns it off again and hides
		// the carousel.
		thumbnailRenderer.SetInputEnabled(true);
        switch (currentAction)
        {
            case eUserAction.VIEW_TUTORIAL:
                thumbnailRenderer.SetInputEnabled(false);
                thumbnailRenderer.SetVisible(false);
				break;
            case eUserAction.NULL:
                thumbnailRenderer.SetInputEnabled(true);
                break;
        }
	}

	public void OnPopupNoEvent()
	{
		
	}
	
	public void OnPopupCancelEvent()
	{
		thumbnailRenderer.SetInputEnabled(true);
	}
	
	
	public void DismissThumbnailViewer()
	{
		thumbnailRenderer.SetVisible(false);
	}
	
	void OnDisable()
	{
        // BackBtnTriggered is removed only under the same condition OnEnable uses before calling
        // PostStartSetup. OnThumbnailTapped is removed unconditionally, and removing a handler
        // that was never added has no effect on a C# event.
        if (isStartEventComplete)
        {
            GuiConstantsPanel.BackBtnTriggered -= OnExitEvent;
        }
		ThumbnailRenderer.OnThumbnailTapped -= OnThumbnailTapped;
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Each enable rebuilds the list and subscribes the handlers again; OnDisable removes them,
		// so they don't pile up.
		if(isStartEventComplete)
		{
			PostStartSetup();
		}
	}
}
