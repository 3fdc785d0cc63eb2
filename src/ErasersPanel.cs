/*
 * Fills a scroll list with two eraser entries and acts on the selected one. Each entry carries a
 * string in its Data field, and Erase switches on that string. In help mode a selection only shows
 * help text. Otherwise Erase leaves zoom mode if needed, then either asks for confirmation before
 * clearing the page or creates a medium eraser tool. The page is cleared only when the popup's ok
 * callback runs.
 */
using UnityEngine;

public class ErasersPanel : GUIPanel, IPopupPanel
{

	//==========================================================================================
	// ErasersPanel
	//==========================================================================================
	
	public PopupMessagePanel popupMsgCancelOkPanel;
	public UIScrollList listErasers;
	public GameObject pfbListItemClear;
	public GameObject pfbListItemEraserMedium;

	/// <summary>
	/// Prevents a second confirmation popup from opening; both ok and cancel reset it.
	/// </summary>
	private bool isPopupPanelActive = false;

	//==========================================================================================
	// IPopupPanel
	//==========================================================================================
	public void OnPopupOkEvent() 
	{
		isPopupPanelActive = false;

		PaintAppManager.instance.ClearPage();
	}

	public void OnPopupNoEvent()
	{
	}

	public void OnPopupCancelEvent()
	{
		isPopupPanelActive = false;
	}

	//==========================================================================================
	// ErasersPanel
	//==========================================================================================

	private void ShowMessageCancelOk(string message)
	{
		if (isPopupPanelActive) 
		{
			return;
		}

		// An empty message opens no popup and leaves the flag unset.
		if (string.Empty == message)
		{
			return;
		}

		isPopupPanelActive = true;
		popupMsgCancelOkPanel.OnShowPanelEvent(this, message, 32.0f); // notes: this is so strings are larger onscreen
	}

	protected override void OnEnable() 
	{
		base.OnEnable();

		if (isStartEventComplete)
		{
			backBtnTargetPanel = "ToolsMenu";
		}
	}

	protected override void Start()
	{
		UIListItem NewItem = null;

		// The Data strings set here must match the cases switched on in Erase.
		NewItem = (UIListItem)listErasers.CreateItem(pfbListItemClear);
		NewItem.Data = "Clear";

		NewItem = (UIListItem)listErasers.CreateItem(pfbListItemEraserMedium);
		NewItem.Data = "EraserMedium";


		base.Start();
	}

	private void Erase()
	{
		string sErasersSelected = (string)listErasers.SelectedItem.Data;
		
		// In help mode a selection only explains the tool and returns before anything changes.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			switch (sErasersSelected)
			{
			case "Clear":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_ERASERS_CLEAR_PAGE_LINEART_REMAINS"));
				break;
			case "EraserMedium":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_ERASERS_MEDIUM"));
				break;
			}
			return;
		}

		// Zoom mode is switched off before any eraser action starts.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}

		switch (sErasersSelected)
		{
		// Clear does not erase here; the page is cleared later in OnPopupOkEvent, and only if the
		// user confirms.
		case "Clear":
			// be aware of this flow:
			ShowMessageCancelOk(TextManager.GetText("MSG_CLEARPAGE_DESTROY_FLOODFILLS"));
			break;
		case "EraserMedium":
			PaintAppManager.instance.CreatePageTool(ePageObjectToolType.ERASERMEDIUM);
			break;
		}


	}

}
