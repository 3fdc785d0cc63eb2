/*
 * Shows the pen and brush choices and turns a tap into a drawing tool. Start fills the list with
 * six items whose Data keys are matched as literal strings in GotoPenBrush, the editor callback.
 * Depending on the app's GUI state, a tap either shows help text, or leaves zoom mode and then
 * creates the matching page tool and brings in its colour panel.
 */
using UnityEngine;
 
public class PensBrushesPanel : GUIPanel
{
	 
	public UIScrollList listSubMenus;
	
	public GameObject pfbListItemPencil;
	
	public GameObject pfbListItemPen;
	
	public GameObject pfbListItemFeltPen;
		
	public GameObject pfbListItemBrush;
	
	public GameObject pfbListItemPatternBrush;
	
	public GameObject pfbListItemCrayon;
	
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		// Runs only once isStartEventComplete is set, so later enables reset the back button
		// target to the tools menu and the tool width.
		if (isStartEventComplete) {
			backBtnTargetPanel = "ToolsMenu";
			GUIBackgroundPanel.instance.ResetToolAndIconWidth ();
		}
	}
		
	
	protected override void Start ()
	{
		
		UIListItem temp = null;
		
		// Item order here is list order; the Data strings must match the case labels in
		// GotoPenBrush, or outside help mode a tap only resets the tool width.
		temp = (UIListItem)listSubMenus.CreateItem(pfbListItemPencil);
		temp.Data = "Pencil";
		
		temp = (UIListItem)listSubMenus.CreateItem(pfbListItemBrush);
		temp.Data = "Brush";
		
		temp = (UIListItem)listSubMenus.CreateItem(pfbListItemCrayon);
		temp.Data = "Crayon";
		
		temp = (UIListItem)listSubMenus.CreateItem(pfbListItemPen);
		temp.Data = "Pen";
		
		temp = (UIListItem)listSubMenus.CreateItem(pfbListItemFeltPen);
		temp.Data = "FeltPen";
		
		temp = (UIListItem)listSubMenus.CreateItem(pfbListItemPatternBrush);
		temp.Data = "PatternBrush";
		
		base.Start ();
	}
		
				
	// this is referenced from the editor	
	private void GotoPenBrush ()
	{
		string subMenu = (string) listSubMenus.SelectedItem.Data;
		
		// In help mode the tap only shows help text and returns, so no tool is created and no
		// panel opens.
		if (eGUIButtonState.HELP == PaintAppManager.instance.CurrentGUIState)
		{
			switch (subMenu)
			{
				case "Pencil" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHES_SELECT_PENCIL"));
					break;
				
				case "Brush" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHES_SELECT_BRUSH"));
					break;
				
				case "Crayon" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHES_SELECT_CRAYON"));
					break;
				
				case "Pen" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHES_SELECT_PEN"));
					break;
				
				case "FeltPen" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHES_SELECT_CHALK"));
					break;
				
				case "PatternBrush" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHES_SELECT_PATTERNED_BRUSH"));
					break;

			}
			
			return;
		}
		else if (eGUIButtonState.ZOOM == PaintAppManager.instance.CurrentGUIState)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
			

		// Written before the switch, so it is stored for every item, including PatternBrush and
		// unmatched keys.
		PlayerPrefs.SetString("ColorFunction", "PensBrushes");
		
		switch (subMenu)
		{
			case "Pencil" :
				PaintAppManager.instance.CreatePageTool(ePageObjectToolType.PENCIL);
				panelManager.BringIn("ColoursPencil");
				break;
			
			case "Brush" :
				PaintAppManager.instance.CreatePageTool(ePageObjectToolType.PAINTBRUSH);
				panelManager.BringIn("Colours");
				break;
			
			case "Crayon" :
				PaintAppManager.instance.CreatePageTool(ePageObjectToolType.CRAYON);
				panelManager.BringIn("ColoursCrayon");
				break;
			
			case "Pen" :
				PaintAppManager.instance.CreatePageTool(ePageObjectToolType.PEN);
				panelManager.BringIn("ColoursPen");
				break;
			
			case "FeltPen" :
				PaintAppManager.instance.CreatePageTool(ePageObjectToolType.CHALK);
				panelManager.BringIn("ColoursFeltPen");
				break;
			
			// Pattern brushes get no tool here; the patterns panel is brought in and the method
			// returns before the tool width reset below.
			case "PatternBrush" :
				panelManager.BringIn("PensBrushesPatterns");
				return;

		}
		
		GUIBackgroundPanel.instance.ResetToolAndIconWidth();
	}
	
}
