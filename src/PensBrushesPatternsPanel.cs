using UnityEngine;
using System.Collections.Generic;
 
/// <summary>
/// Lists the patterned brushes, rebuilt from resources every time the panel is enabled after Start.
/// </summary>
public class PensBrushesPatternsPanel : GUIPanel
{
	 
	public UIScrollList listPatterns;
	
	
	private List<sPageObjectPrefabData> patterns;
	
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		if ( isStartEventComplete ) {
			
			backBtnTargetPanel = "PensBrushes";
	
			// get the list of patterned brushes from the resources script
			patterns = ResourcesPaintApp.instance.GetPatternedBrushList(eContentPack.GENERIC);
	
			// clear the current listing
			listPatterns.ClearList(true);
			
			// return if list is empty
			if (null == patterns || 0 == patterns.Count) {
				return;
			}
			
			UIListItem temp = null;
			string item = string.Empty;
			string itemPath = string.Empty;
			GameObject goListItem = null;
			string dir = string.Empty;
			
			// loop patterned brushes, and add each to the list
			foreach (sPageObjectPrefabData patternedBrush in patterns)
			{
				// An empty directory means the content pack has no patterned brush folder, so the
				// brush is skipped.
				dir = ContentPacks.GetPatternedBrushDirectory(patternedBrush.ContentPack);
				
				if (string.Empty == dir) {
					continue;
				}
				
				item = patternedBrush.ListItem;
				
				itemPath = dir + item;
				
				// Brushes whose list item prefab fails to load are left out of the list without
				// error.
				goListItem = (GameObject) Resources.Load(itemPath, typeof(GameObject));
				
				if (null != goListItem)
				{
					// add an item to the scroll list
					temp = (UIListItem)listPatterns.CreateItem(goListItem);
					temp.Data = patternedBrush.ListItemData;
				}
			}
		}
	}
	
	
		
	protected override void Start () 
	{
		
		base.Start ();

	}
	
	
	/// <summary>
	/// Sets the chosen pattern as current and creates a patterned brush tool with it.
	/// </summary>
	private void UpdatePattern ()
	{
		if (eGUIButtonState.HELP == PaintAppManager.instance.CurrentGUIState)
		{
			PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_PENSBRUSHESPATTERNED_SELECT_BRUSH"));
			return;
		}
		else if (eGUIButtonState.ZOOM == PaintAppManager.instance.CurrentGUIState)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
	
		
		// store the icon texture, so the tool can access it later

		string value = (string) listPatterns.SelectedItem.Data;
			
		// The tool looks up a prefab by this name, so Data must hold the name without its "pfb"
		// prefix.
		PaintAppManager.instance.CurrentPatternIcon = "pfb" + value;
		PaintAppManager.instance.CreatePageTool(ePageObjectToolType.PATTERNBRUSH);
	}
	
	
}
