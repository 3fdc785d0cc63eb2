/*
 * Lets the user pick pictures from their local gallery to add as story pages. Start builds the
 * picture list for the current user's email and finds the multi-select thumbnail renderer on the
 * main camera. OnEnable swaps camera renderers and sets isLoadingPictureList, and Update then
 * steps the load each frame until it completes and hands the list to the renderer. The paging
 * buttons move the renderer's SelectedPage. Add Page writes the chosen pictures' GUIDs to
 * PlayerPrefs and returns to StoryEditor with entry mode addpage; Back returns with dontaddpage.
 */
using UnityEngine;
using System.Collections.Generic;


public class StoryAddPageGalleryPanel : GUIBasePanel, IPopupPanel 
{
	public UIButton btnAddPage;

	public UIButton btnPrevPage;
	public UIButton btnNextPage;

	private FSItemList pictureList;
	private bool isLoadingPictureList = false;
	private ThumbGalleryRenderMultSelect thumbnailRenderer;
	private bool thumbnailListSet = false;

	private int currentPage;

	#region POPUP DELEGATES
	
	/// <summary>
	/// Re-enables the thumbnail input that OnAddPageEvent turned off before its no-selection popup.
	/// </summary>
	public void OnPopupOkEvent()
	{
		thumbnailRenderer.SetInputEnabled(true);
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

	public void DismissThumbnailViewer() 
	{
		thumbnailRenderer.SetVisible(false);
	}

	void OnDisable()
	{
		// BackBtnTriggered is static, so the handler must be detached here; otherwise a Back press
		// would still run OnExitEvent after this panel is disabled.
		if( isStartEventComplete )
		{
			// Remove event listeners
			GuiConstantsPanel.BackBtnTriggered -= OnExitEvent;
		}
	}
	
	// Initialize GUI screen settings
	protected override void OnEnable()
	{
		base.OnEnable();

		if( isStartEventComplete )
		{
			// Turns off the carousel camera's renderer if that camera exists, then makes the
			// multi-select renderer the active one on the main camera.
			GameObject camObject = GameObject.Find("CarouselCamera");
			if(camObject)
			{
				camObject.GetComponent<ThumbnailRenderer>().enabled = false;
			}

			Camera.main.GetComponent<ThumbGalleryRenderMultSelect>().enabled = true;
			Camera.main.GetComponent<ThumbnailGalleryRenderer>().enabled = false;
			
			// Add event listeners
			GuiConstantsPanel.BackBtnTriggered += OnExitEvent;
			
			// Each enable starts a fresh load pass and resumes at the page the renderer last
			// showed.
			thumbnailListSet = false;
			thumbnailRenderer.SetInputEnabled(true);
			currentPage = thumbnailRenderer.SelectedPage;
	
			isLoadingPictureList = true;
		}
	}

	protected override void Start ()
	{
		pictureList = new FSItemList();
		
		pictureList.Load_Local_MyPictures(MainMenuManager.instance.GetCurrentUserEmail());
		
		GameObject mainCamObj = Camera.main.gameObject;
	
		// Check for valid object
		if (mainCamObj) 
		{
			// Save reference to ThumbnailRenderer instance
			thumbnailRenderer = mainCamObj.GetComponent<ThumbGalleryRenderMultSelect>();
		}
		else 
		{
			Debug.Log("Error: Couldn't find main camera");
		}
		
		thumbnailListSet = false;
		
		base.Start();
	}

	
	void Update ()
	{
		if(isLoadingPictureList)
		{
			pictureList.UpdateLoad();
			if(pictureList.IsLoadComplete())
			{
				Debug.Log("Pictures: Load Complete");
				
				// Makes the list handover and selection reset happen once per load pass.
				if (!thumbnailListSet)
				{
					thumbnailListSet = true;
					thumbnailRenderer.SetItemList(pictureList);
					thumbnailRenderer.ResetSelection();
					thumbnailRenderer.SetAllowDragging(false);
					thumbnailRenderer.SetVisible(true);
				}
				
				isLoadingPictureList = false;
			}
			
			// Visibility is refreshed only while loading. The last page is the item count divided
			// by 6 with integer division: 14 items give 14 / 6 = 2, so Next hides on page 2.
			if(currentPage == 0)
				btnPrevPage.Hide(true);
			else
				btnPrevPage.Hide(false);
				
			if(currentPage >= (pictureList.GetNumItems() / 6))
				btnNextPage.Hide(true);
			else
				btnNextPage.Hide(false);
			
		}

	}

	#region ADD PAGE PANEL FUNCTIONALITY
	// Return to Story Editor when Back button is pressed
	void OnExitEvent()
	{
		PlayerPrefs.SetString("StoryEditorEntryMode", "dontaddpage");
		
		thumbnailRenderer.SetInputEnabled(false);
		thumbnailRenderer.SetVisible(false);
		
		if(!isNextPanelSet)
		{
			isNextPanelSet = true;
			
			nextPanel = "StoryEditor";
			
			Invoke("GoToPanel", 0.2f);
		}
	}
	
	void OnNextPageEvent()
	{
		if (!isLoadingPictureList)
		{
			btnPrevPage.Hide(false);
			currentPage++;
			// Clamps to the same last page that Update uses and hides Next when it is reached.
			if( currentPage >= (pictureList.GetNumItems() / 6) )
			{
				currentPage = (pictureList.GetNumItems() / 6);
				btnNextPage.Hide(true);
			}
			
			thumbnailRenderer.SelectedPage = currentPage;
		}
 	}
	
	// Go to previous thumbnail page
	void OnPreviousPageEvent()
	{
		if (!isLoadingPictureList)
		{
			btnNextPage.Hide(false);
			currentPage--;
			if (currentPage <= 0) 
			{
				currentPage = 0;
				btnPrevPage.Hide(true);
			}
			
			thumbnailRenderer.SelectedPage = currentPage;
		}
	}
	
	// Add the selected pictures as pages and return to Story Editor
	void OnAddPageEvent()
	{
		if( PopupManager.instance.CurrentGuiState == eGuiState.HELP )
		{
			PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_ADDPAGE_ADD_PIC_TO_STORY"));
			return;
		}
		
		// Each reported index is checked against the list and invalid ones are skipped; if none
		// are valid, the editor is told not to add pages.
		int[] selectedItems = thumbnailRenderer.GetSelectedItems();
		List<string> selectedGUIDs = new List<string>();
		
		bool isValid = false;
		
		if( 1 > selectedItems.Length )
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_PIC_GALLERY_NO_DOODLE_SELECTED"));
			
			thumbnailRenderer.SetInputEnabled(false);
	
			return;
		}

		for( int i = 0; i < selectedItems.Length; ++i)
		{
			if( pictureList.IsItemIndexValid(selectedItems[i]) )
			{
				selectedGUIDs.Add( pictureList.GetItem(selectedItems[i]).guid );
				isValid = true;
			}
		}

		if( isValid )
		{
			// PlayerPrefsX stores the GUID array together with entry mode addpage for StoryEditor.
			PlayerPrefsX.SetStringArray("StoryEditorPageGUIDs", selectedGUIDs.ToArray());
			PlayerPrefs.SetString("StoryEditorEntryMode", "addpage");
		}
		else
		{
			Debug.Log("Warning: no selected pages were valid for adding to story!");
			PlayerPrefs.SetString("StoryEditorEntryMode", "dontaddpage");
		}
		
		thumbnailRenderer.SetInputEnabled(false);
		thumbnailRenderer.SetVisible(false);
		
		// The guard keeps repeated presses from scheduling the switch twice.
		if(!isNextPanelSet)
		{
			isNextPanelSet = true;
			nextPanel = "StoryEditor";
			Invoke("GoToPanel", 0.2f);
		}
	}
	#endregion ADD PAGE PANEL FUNCTIONALITY
	
}
