/// <summary>
/// Stamps properties panel.
///
/// Utility to manage events related to a stamps page object that is currently
/// selected in the paint app.
/// </summary>
using UnityEngine;

/// <summary>
/// Offers flip, layering and delete actions for the selected stamp. It is like the shapes
/// properties list without the colour item.
/// </summary>
public class StampsPropertiesPanel : GUIPanel
{
	public UIScrollList listStampTools;
	public GameObject pfbListItemFlipHorizontal;
	public GameObject pfbListItemFlipVertical;
	public GameObject pfbListItemPullForward;
	public GameObject pfbListItemPushBack;
	public GameObject pfbListItemDelete;

	#region Public Getters and Setters
	public string BackButtonTarget
	{
		// This value is replaced in OnEnable whenever the start flag is set, so setting it before
		// enabling has no lasting effect.
		set { backBtnTargetPanel = value; }
	}
	#endregion

	#region Events
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// The back target comes from the current object's content pack. With no current object, it
		// falls back to "StampsGeneric".
		if (isStartEventComplete == true)
		{
			// Update the back button in case before was selected a different item on the menus.
			if (PaintAppManager.instance.CurrentObject != null)
			{
				backBtnTargetPanel = ContentPacks.GetStampPanelName(PaintAppManager.instance.CurrentObject.ContentPack);
			}
			else
			{
				backBtnTargetPanel = "StampsGeneric";
			}
		}
	}
	
	protected override void Start()
	{
		// Add the menu items to the scroll list.
		UIListItem listItem = null;

		// Five items are created once in Start. Their Data keys must match the case labels in
		// OnApplyToolEvent.
		listItem = (UIListItem)listStampTools.CreateItem(pfbListItemFlipHorizontal);
		listItem.Data = "FlipHorizontal";

		listItem = (UIListItem)listStampTools.CreateItem(pfbListItemFlipVertical);
		listItem.Data = "FlipVertical";

		listItem = (UIListItem)listStampTools.CreateItem(pfbListItemPullForward);
		listItem.Data = "PullForward";

		listItem = (UIListItem)listStampTools.CreateItem(pfbListItemPushBack);
		listItem.Data = "PushBack";

		listItem = (UIListItem)listStampTools.CreateItem(pfbListItemDelete);
		listItem.Data = "Delete";
		
		base.Start();
	}
	
	/// <summary>
	/// Runs in this order: help text and return, then zoom off, then the action. No page-object
	/// limit is checked.
	/// </summary>
	private void OnApplyToolEvent()
	{
		string toolType = (string)listStampTools.SelectedItem.Data;
		
		// Help was selected.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			// Delete shares its help text key with the shapes properties panel.
			switch (toolType)
			{
			case "FlipHorizontal":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_STAMPSPROPERTIES_FLIP_HORIZ"));
				break;
			case "FlipVertical":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_STAMPSPROPERTIES_FLIP_VERT"));
				break;
			case "PullForward":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_STAMPSPROPERTIES_MOVE_IN_FRONT"));
				break;
			case "PushBack":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_STAMPSPROPERTIES_MOVE_BEHIND"));
				break;
			case "Delete":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_DELETE_PAGEOBJECT"));
				break;
			}
			
			return;
		}
		
		// Zoom mode was turned on.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			// Turn off zoom mode.
			PaintAppManager.instance.OnZoomModeEvent();
			// Zoom is cleared on both the manager and the background panel before any action.
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
		
		switch (toolType)
		{
		case "FlipHorizontal":
			PaintAppManager.instance.FlipObjectHorizontally();
			break;
		case "FlipVertical":
			PaintAppManager.instance.FlipObjectVertically();
			break;
		case "PullForward":
			PaintAppManager.instance.MoveObjectForward();
			break;
		case "PushBack":
			PaintAppManager.instance.MoveObjectBack();
			break;
		case "Delete":
			// Removes the current page object. An unknown key falls through the switch and does
			// nothing.
			PaintAppManager.instance.DestroyCurrentPageObject(false);
			break;
		}
	}
	#endregion

}
