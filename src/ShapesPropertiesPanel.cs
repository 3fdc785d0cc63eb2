/// <summary>
/// Shapes properties panel.
///
/// Utility to manage events related to a shapes page object that is currently
/// selected in the paint app.
/// </summary>
using UnityEngine;

/// <summary>
/// Offers colour, flip, layering and delete actions for the selected shape, through a list whose
/// item keys drive OnApplyToolEvent.
/// </summary>
public class ShapesPropertiesPanel : GUIPanel
{
	public UIScrollList listShapeTools;
	public GameObject pfbListItemColour;
	public GameObject pfbListItemFlipHorizontal;
	public GameObject pfbListItemFlipVertical;
	public GameObject pfbListItemPullForward;
	public GameObject pfbListItemPushBack;
	public GameObject pfbListItemDelete;

	#region Events
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Only once the inherited start flag is set is the back button pointed at the Shapes
		// panel.
		if (isStartEventComplete == true)
		{
			// Update the back button in case before was selected a different item on the menus.
			backBtnTargetPanel = "Shapes";
		}
	}
	
	protected override void Start()
	{
		// Add the menu items to the scroll list.
		UIListItem listItem = null;

		// The six items are created once in Start, and their Data keys must match the case labels
		// in OnApplyToolEvent.
		listItem = (UIListItem)listShapeTools.CreateItem(pfbListItemColour);
		listItem.Data = "Colour";

		listItem = (UIListItem)listShapeTools.CreateItem(pfbListItemFlipHorizontal);
		listItem.Data = "FlipHorizontal";

		listItem = (UIListItem)listShapeTools.CreateItem(pfbListItemFlipVertical);
		listItem.Data = "FlipVertical";

		listItem = (UIListItem)listShapeTools.CreateItem(pfbListItemPullForward);
		listItem.Data = "PullForward";

		listItem = (UIListItem)listShapeTools.CreateItem(pfbListItemPushBack);
		listItem.Data = "PushBack";

		listItem = (UIListItem)listShapeTools.CreateItem(pfbListItemDelete);
		listItem.Data = "Delete";
		
		base.Start();
	}
	
	/// <summary>
	/// Runs in a fixed order: help mode shows text and returns, then zoom is turned off, then the
	/// action runs. There is no page-object limit check, because these actions act on the existing
	/// object.
	/// </summary>
	private void OnApplyToolEvent()
	{
		// Assumes a selected item whose Data is one of the keys set in Start.
		string toolType = (string)listShapeTools.SelectedItem.Data;
		
		// Help was selected.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			switch (toolType)
			{
			case "Colour":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPESPROPERTIES_CHANGE_COLOUR"));
				break;
			case "FlipHorizontal":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPESPROPERTIES_FLIP_HORIZ"));
				break;
			case "FlipVertical":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPESPROPERTIES_FLIP_VERT"));
				break;
			case "PullForward":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPESPROPERTIES_MOVE_IN_FRONT"));
				break;
			case "PushBack":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPESPROPERTIES_MOVE_BEHIND"));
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
		// The preference is written before BringIn, so "ColorFunction" already reads "Shapes" when
		// the Colours panel is brought in.
		case "Colour":
			PlayerPrefs.SetString("ColorFunction", "Shapes");
			panelManager.BringIn("Colours");
			break;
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
			// Removes the current page object.
			PaintAppManager.instance.DestroyCurrentPageObject(false);
			break;
		}
	}
	#endregion

}
