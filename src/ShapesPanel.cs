/// <summary>
/// Shapes panel.
///
/// Class to manage events related to the addition of any Shapes objects.
///  
/// The prefab with the content pack of the object to be added is set on
/// the inspector.  All prefabs should be assigned on the inspector.
/// </summary>
using UnityEngine;

/// <summary>
/// Fills a scroll list with ten shape items, each tagged with a string key. CreateShape reads the
/// selected key to show help or to add the matching shape prefab to the page.
/// </summary>
public class ShapesPanel : GUIPanel
{
	public UIScrollList listSubMenus;
	public GameObject pfbListItemCircle;
	public GameObject pfbListItemEllipse;
	public GameObject pfbListItemPill;
	public GameObject pfbListItemRectangle;
	public GameObject pfbListItemRectRounded;
	public GameObject pfbListItemSquare;
	public GameObject pfbListItemSquareRounded;
	public GameObject pfbListItemStar;
	public GameObject pfbListItemStarAlt;
	public GameObject pfbListItemTriangle;

	#region Events
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Only once the inherited start flag is set is the back button pointed at the tools menu.
		if (isStartEventComplete == true)
		{
			// Update the back button in case before was selected a different item on the menus.
			backBtnTargetPanel = "ToolsMenu";
		}
	}
	
	protected override void Start()
	{
		// Add the menu items to the scroll list.
		UIListItem listItem = null;
		
		// Items are created in Start rather than OnEnable, so re-enabling the panel does not add
		// duplicates. Each Data key must match a case label in CreateShape; a key with no case
		// does nothing there.
		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemCircle);
		listItem.Data = "Circle";

		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemEllipse);
		listItem.Data = "Ellipse";

		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemPill);
		listItem.Data = "Pill";
		
		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemRectangle);
		listItem.Data = "Rectangle";
		
		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemRectRounded);
		listItem.Data = "RectRounded";
		
		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemSquare);
		listItem.Data = "Square";
		
		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemSquareRounded);
		listItem.Data = "SquareRounded";
		
		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemStar);
		listItem.Data = "Star";
		
		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemStarAlt);
		listItem.Data = "StarAlt";
		
		listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemTriangle);
		listItem.Data = "Triangle";
		
		// The list is filled before the inherited Start runs.
		base.Start();
	}

	private void CreateShape()
	{
		// Assumes an item is selected and that its Data is one of the strings set in Start.
		string shapeType = (string)listSubMenus.SelectedItem.Data;

		// In help mode, the shape's help text is shown and the method returns, so nothing is
		// created. StarAlt reuses the Star text.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			switch (shapeType)
			{
				case "Circle":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_CIRCLE"));
				break;
				case "Ellipse":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_ELLIPSE"));
				break;
				case "Pill":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_PILL"));
				break;
				case "Rectangle":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_RECTANGLE"));
				break;
				case "RectRounded":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_ROUNDED_RECTANGLE"));
				break;
				case "Square":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_SQUARE"));
				break;
				case "SquareRounded":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_ROUNDED_SQUARE"));
				break;
				case "Star":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_STAR"));
				break;
				case "StarAlt":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_STAR"));
				break;
				case "Triangle":
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_SHAPES_ADD_TRIANGLE"));
				break;
			}
			return;
		}
		
		// The test is strictly greater-than, so creation still proceeds when Count equals
		// MAX_PAGEOBJECTS. This check runs before zoom handling, so a full page leaves zoom mode
		// on.
		if (PageObject.Count > PageObject.MAX_PAGEOBJECTS)
		{
			PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("MSG_PAINTAPP_TOO_MANY_PAGEOBJECTS"));
			return;
		}
		
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			// Turn off zoom mode.
			PaintAppManager.instance.OnZoomModeEvent();
			// Zoom is turned off both in the app manager and on the background panel before the
			// object is added.
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
		
		// Set the current content pack.
		PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;

		// The content pack is set to GENERIC just above. Each key maps to "pfbShape" plus the same
		// key, for example "RectRounded" becomes "pfbShapeRectRounded".
		switch (shapeType)
		{
		case "Circle":
			PaintAppManager.instance.CreatePageObject("pfbShapeCircle");
			break;
		case "Ellipse":
			PaintAppManager.instance.CreatePageObject("pfbShapeEllipse");
			break;
		case "Pill":
			PaintAppManager.instance.CreatePageObject("pfbShapePill");
			break;
		case "Rectangle":
			PaintAppManager.instance.CreatePageObject("pfbShapeRectangle");
			break;
		case "RectRounded":
			PaintAppManager.instance.CreatePageObject("pfbShapeRectRounded");
			break;
		case "Square":
			PaintAppManager.instance.CreatePageObject("pfbShapeSquare");
			break;
		case "SquareRounded":
			PaintAppManager.instance.CreatePageObject("pfbShapeSquareRounded");
			break;
		case "Star":
			PaintAppManager.instance.CreatePageObject("pfbShapeStar");
			break;
		case "StarAlt":
			PaintAppManager.instance.CreatePageObject("pfbShapeStarAlt");
			break;
		case "Triangle":
			PaintAppManager.instance.CreatePageObject("pfbShapeTriangle");
			break;
		}
	}
	#endregion

}
