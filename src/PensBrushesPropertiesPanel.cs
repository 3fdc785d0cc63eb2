/*
 * Offers two properties for patterned brushes, colour and pattern, and routes a tap to the
 * matching panel. Start and OnEnable both add the same two items; GoToPropertyPanel, the editor
 * callback, shows help in help mode, leaves zoom mode if needed, then sets a PlayerPrefs key and
 * brings in the colour or content pack selection panel.
 */
using UnityEngine;
 
public class PensBrushesPropertiesPanel : GUIPanel
{
	 
	public UIScrollList listSubMenus;
	
	public GameObject pfbListItemColour;
	
	public GameObject pfbListItemPattern;
	
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		if (isStartEventComplete) {
			
			backBtnTargetPanel = "PensBrushes";
			
			// remember which which panel to return to
			PlayerPrefs.SetString("ContentPackParentMenu", transform.parent.name);
			
			// Clearing first keeps repeated enables from stacking duplicate Colour and Pattern
			// items on top of those Start added.
			listSubMenus.ClearList(true);
			
			UIListItem temp = null;
			
			temp = (UIListItem)listSubMenus.CreateItem(pfbListItemColour);
			temp.Data = "Colour";
			
			temp = (UIListItem)listSubMenus.CreateItem(pfbListItemPattern);
			temp.Data = "Pattern";
		}
	}
	
	
	protected override void Start ()
	{
		
		UIListItem temp = null;
		
		temp = (UIListItem)listSubMenus.CreateItem(pfbListItemColour);
		temp.Data = "Colour";
		
		temp = (UIListItem)listSubMenus.CreateItem(pfbListItemPattern);
		temp.Data = "Pattern";
		
		base.Start ();
	}
	
	
	// this is referenced from the editor
	private void GoToPropertyPanel ()
	{
		string subMenu = (string) listSubMenus.SelectedItem.Data;
		
		if (eGUIButtonState.HELP == PaintAppManager.instance.CurrentGUIState)
		{
			switch (subMenu)
			{
				case "Colour" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHESPROPERTIES_CHANGE_COLOUR"));
					break;
				
				case "Pattern" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHESPROPERTIES_PATTERNS"));
					break;
			}
			
			return;
		}
		else if (eGUIButtonState.ZOOM == PaintAppManager.instance.CurrentGUIState)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}

		
		switch (subMenu)
		{
			// Colour and Pattern write different PlayerPrefs keys, ColorFunction and
			// ContentPackFunction, before bringing in their panels.
			case "Colour" :
				PlayerPrefs.SetString("ColorFunction", "PensBrushesPatterned");
				panelManager.BringIn("Colours");
				break;
		
			case "Pattern" :
				PlayerPrefs.SetString("ContentPackFunction", "PensBrushesPatterns");
				panelManager.BringIn("ContentPackSelect");
				break;
		}
	}	
}
