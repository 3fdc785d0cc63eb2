/*
 * Drives the paint app's main tools menu. Start fills the scroll list with one item per sub-menu,
 * and GoToSubMenu turns a selection into help text, a tool, a popup or a panel switch. The exit
 * button and the New Doodle item both go through a shared cancel/no/yes popup. currentAction
 * records which question is open, and the IPopupPanel callbacks act on it and then clear it.
 * isPopupPanelActive blocks new prompts and exit taps while a popup is showing. The panel
 * registers itself as the manager's current GUI panel in Awake, or in Update if the manager does
 * not exist yet.
 */
using UnityEngine;

public class ToolsPanel : GUIPanel, IPopupPanel
{
	public PopupMessagePanel popupMsgCancelNoYesPanel;
	public UIScrollList listSubMenus;
	public GameObject pfbListItemBrushes;
	public GameObject pfbListItemBackgrounds;
	public GameObject pfbListItemStamps;
	public GameObject pfbListItemText;
	public GameObject pfbListItemErase;
	public GameObject pfbListItemDisk;
	public GameObject pfbListItemNewDoodle;

	//------------------------------------------
	enum eUserAction
	{
		NULL = 0,
		SAVE_AND_EXIT = 1,
		NEW_DOODLE = 2,
	}//end eUserAction
	/// <summary>
	/// Set just before the popup is shown and read by the Ok and No callbacks. All three callbacks
	/// reset it to NULL, so a stale action can't run on a later answer.
	/// </summary>
	private eUserAction currentAction = eUserAction.NULL;
	//------------------------------------------

	//------------------------------------------
	private bool isCurrentGUIPanelNeedingSet = false;
	/// <summary>
	/// Set when a prompt opens and cleared by every popup callback. ShowMessage*, GoToSubMenu and
	/// OnSaveAndExitEvent all return early while it is true.
	/// </summary>
	private bool isPopupPanelActive = false;
	//------------------------------------------

	//--------------------------------
	public void OnPopupOkEvent()
	//--------------------------------
	{
		isPopupPanelActive = false;

		// Yes means save first: SAVE_AND_EXIT saves and then exits, and NEW_DOODLE saves and then
		// starts a new doodle. A NULL action does nothing.
		switch(currentAction)
		{
		case eUserAction.SAVE_AND_EXIT:
			PaintAppManager.instance.OnSavePictureThenExitEvent();
			break;
		case eUserAction.NEW_DOODLE:
			PaintAppManager.instance.OnSaveAndCreateNewDoodleEvent();
			break;
		}//end switch

		currentAction = eUserAction.NULL;
	}//end OnPopupOkEvent

	//--------------------------------
	public void OnPopupNoEvent()
	//--------------------------------
	{
		isPopupPanelActive = false;

		switch(currentAction)
		{
		// No means discard. Input is blocked and both panels are dismissed, then the exit runs 0.5
		// seconds later through DelayedExit.
		case eUserAction.SAVE_AND_EXIT:
			PaintAppManager.instance.OnBlockAllGuiInputEvent();
			panelManager.Dismiss();
			panelBGManager.Dismiss();
			GUICameraIcons.instance.TranslateIcon(0);
			Invoke("DelayedExit", 0.5f);
			break;
		case eUserAction.NEW_DOODLE:
			PaintAppManager.instance.OnCreateNewDoodleEvent();
			break;
		}//end switch

		currentAction = eUserAction.NULL;
	}//end OnPopupNoEvent

	//--------------------------------
	public void OnPopupCancelEvent()
	//--------------------------------
	{
		// Cancel only closes the prompt; nothing is saved or exited.
		currentAction = eUserAction.NULL;
		isPopupPanelActive = false;
	}//end OnPopupCancelEvent

	//--------------------------------
	private void ShowMessageSaveOk()
	//--------------------------------
	{
		if(isPopupPanelActive)
			return;

		isPopupPanelActive = true;
		currentAction = eUserAction.SAVE_AND_EXIT;

		// The story counts as chained only if the key exists and equals 1, so a missing key gets
		// the plain save-then-exit message.
		if(PlayerPrefs.HasKey("IsCurrentStoryChained") && (PlayerPrefs.GetInt("IsCurrentStoryChained") == 1))
			popupMsgCancelNoYesPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_PAINTAPP_SAVE_CHAINED_THEN_EXIT"), 36.0f);
		else
			popupMsgCancelNoYesPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_PAINTAPP_SAVE_THEN_EXIT"), 36.0f);
			
	}//end ShowMessageSaveOk

	//--------------------------------
	private void ShowMessageNewDoodleOk()
	//--------------------------------
	{
		if(isPopupPanelActive)
			return;
			
		isPopupPanelActive = true;
		currentAction = eUserAction.NEW_DOODLE;
		popupMsgCancelNoYesPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_PAINTAPP_NEW_DOODLE"), 24.0f);
	}//end ShowMessageNewDoodleOk

	//--------------------------------
	private void Awake()
	//--------------------------------
	{
		// If the manager singleton does not exist yet, registration waits for the flag checked in
		// Update.
		if(null != PaintAppManager.instance)
		{
			PaintAppManager.instance.CurrentGUIPanel = this;
		}		
		else
		{
			isCurrentGUIPanelNeedingSet = true;
		}
	}//end Awake

	//--------------------------------
	protected override void OnEnable()
	//--------------------------------
	{
		base.OnEnable();

		IsPanelOnShow = true;

		// On enables after the start event has completed, this swaps the top button for the exit
		// button and points it at OnSaveAndExitEvent.
		if(true == isStartEventComplete)
		{
			btnExit.Hide(false);
			btnTop.Hide(true);		
			btnExit.SetInputDelegate(OnSaveAndExitEvent);
			GUIBackgroundPanel.instance.OnBackOffEvent();
		}//end if
	}//end OnEnable

	//--------------------------------
	protected override void Start()
	//--------------------------------
	{
		//populate scroll list when first activated
		UIListItem item = null;

		// Each item's Data string is the key that GoToSubMenu switches on and the panel name
		// passed to BringIn. These six are always added, in this order.
		item = (UIListItem)listSubMenus.CreateItem(pfbListItemBrushes);
		item.Data = "PensBrushes";

		item = (UIListItem)listSubMenus.CreateItem(pfbListItemBackgrounds);
		item.Data = "Backgrounds";

		item = (UIListItem)listSubMenus.CreateItem(pfbListItemStamps);
		item.Data = "Stamps";

		item = (UIListItem)listSubMenus.CreateItem(pfbListItemText);
		item.Data = "TextProperties";

		item = (UIListItem)listSubMenus.CreateItem(pfbListItemErase);
		item.Data = "Erasers";

		item = (UIListItem)listSubMenus.CreateItem(pfbListItemDisk);
		item.Data = "DiskFunctions";


		//selecting one story piece and no chaining makes no sense...
		if((PlayerPrefs.GetInt("PaintAppMode") == (int)ePaintMode.EDIT_STORY_PAGE) || (PlayerPrefs.GetInt("PaintAppMode") == (int)ePaintMode.EDIT_NEW_STORY_PAGE))
		{

		}
		else
		{
			if(PlayerPrefs.HasKey("IsCurrentStoryChained") && (PlayerPrefs.GetInt("IsCurrentStoryChained") == 1))
			{
			}
			else
			{
				item = (UIListItem)listSubMenus.CreateItem(pfbListItemNewDoodle);
				item.Data = "NewDoodle";
			}
		}//end if

		// The base Start runs after the list has been filled.
		base.Start();
	}//end start

	//---------------------------------------------------------
	private void OnSaveAndExitEvent(ref POINTER_INFO ptr)
	//---------------------------------------------------------
	{
		// While a prompt is open, the tap is swallowed by setting NO_CHANGE.
		if(true == isPopupPanelActive)
		{
			ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			return;
		}

		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Zoom is turned off first, so the NORMAL check below sees whatever state
			// OnZoomModeEvent leaves.
			if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
			{
				PaintAppManager.instance.OnZoomModeEvent();
				GUIBackgroundPanel.instance.OnZoomOffEvent();
			}//end if

			if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
			{
				//only if the picture has changed do you get the message asking whether to save before exiting
				if(0 != PlayerPrefs.GetInt("PaintAppPictureHasChanged"))
					ShowMessageSaveOk();
				else
				{
					PaintAppManager.instance.OnBlockAllGuiInputEvent();
					panelManager.Dismiss();
					panelBGManager.Dismiss();
					GUICameraIcons.instance.TranslateIcon(0);
					Invoke("DelayedExit", 0.3f);
				}//end if
			}
			else
			{
				// In any state other than NORMAL, for example HELP, the tap shows the exit help
				// text instead and reports NO_CHANGE.
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_GO_TO_MAIN_MENU"));
				ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			}//end if

		}//end if
	}//end OnSaveAndExitEvent

	//---------------------------------------------------------
	private void DelayedExit()
	//---------------------------------------------------------
	{
		// This is only reached through Invoke by its name string, so renaming it breaks both
		// delayed exits.
		PaintAppManager.instance.OnExitEvent();
	}//end DelayedExit

	//--------------------------------
	private void GoToSubMenu()
	//--------------------------------
	{
		if(isPopupPanelActive)
			return;

		// This assumes an item is selected, and its Data is one of the strings set in Start.
		string subPanelToLoad = (string)listSubMenus.SelectedItem.Data;

		// In help mode a selection shows that item's help text and returns without opening any
		// panel. ColoursFloodFill, Shapes and PlayRecord are never created by Start here.
		if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			switch(subPanelToLoad)
			{
			case "PensBrushes":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_PENCILS_PENS_BRUSHES"));
				break;

			case "ColoursFloodFill":	//not used in story painter
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHES_SELECT_FLOODFILL"));
				break;

			case "Backgrounds":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_BACKGROUNDS_LINEART"));
				break;

			case "Stamps":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_STAMPS"));
				break;

			case "TextProperties":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_TEXT"));
				break;

			case "Shapes":	//not used in story painter
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_SHAPES"));
				break;

			case "PlayRecord":	//not used in story painter
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_RECORD_PLAYBACK"));
				break;

			case "Erasers":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_ERASERS"));
				break;

			case "DiskFunctions":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_SAVE_EMAIL_PICS"));
				break;

			case "NewDoodle":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_TOOLSPANEL_NEW_DOODLE"));
				break;
			}//end switch

			return;
		}//end if


		if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}//end if

		if("ColoursFloodFill" == subPanelToLoad)
		{
			// Flood fill stores its mode in PlayerPrefs and creates the fill tool, then still
			// falls through to BringIn("ColoursFloodFill").
			PlayerPrefs.SetString("ColorFunction", "FloodFill");
			PaintAppManager.instance.CreatePageTool(ePageObjectToolType.FILL);
		}//end if
		else if("Stamps" == subPanelToLoad)
		{
			// Stamps opens the shared ContentPackSelect panel instead. The requested function and
			// this panel's parent name are left in PlayerPrefs.
			PlayerPrefs.SetString("ContentPackFunction", subPanelToLoad);
			PlayerPrefs.SetString("ContentPackParentMenu", transform.parent.name);
			subPanelToLoad = "ContentPackSelect";
		}//end if
		else if("NewDoodle" == subPanelToLoad)
		{
			// New Doodle opens no panel, only the confirmation prompt.
			ShowMessageNewDoodleOk();
			return;
		}//end if
		else if("TextProperties" == subPanelToLoad)
		{
			// The label is created before the TextProperties panel is brought in.
			CreateTextLabel();
		}//end if

		// For example, selecting Erasers brings in the panel named "Erasers"; for Stamps,
		// subPanelToLoad now holds "ContentPackSelect".
		panelManager.BringIn(subPanelToLoad);
	}//end GoToSubMenu

	//--------------------------------
	private void CreateTextLabel()
	//--------------------------------
	{
		// The check is strictly greater-than, so with Count equal to MAX_PAGEOBJECTS a label is
		// still created, and the message appears only when Count is above it.
		if(PageObject.Count > PageObject.MAX_PAGEOBJECTS)
		{
			PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("MSG_PAINTAPP_TOO_MANY_PAGEOBJECTS"));
			
			return;
		}//end if

		PaintAppManager.instance.CreatePageText();
	}//end CreateTextLabel

	//--------------------------------
	protected override void Update()
	//--------------------------------
	{
		// This is the deferred registration from Awake. It runs once, on the first frame the
		// manager exists, and also wires the exit button, because OnEnable may have run before the
		// manager was available.
		if((true == isCurrentGUIPanelNeedingSet) && (null != PaintAppManager.instance))
		{
			PaintAppManager.instance.CurrentGUIPanel = this;
			btnExit.SetInputDelegate(OnSaveAndExitEvent);
			// Shown as OnEnable shows it: the DiskFunctions panel's Start hid the shared button.
			btnExit.Hide(false);
			btnTop.Hide(true);
			isCurrentGUIPanelNeedingSet = false;
		}//end if

		// The base Update runs every frame after the deferred registration check.
		base.Update();
	}//end Update

}//end ToolsPanel
