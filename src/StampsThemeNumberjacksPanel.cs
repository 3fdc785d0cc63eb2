/*
 * Builds a scroll list of stamp items for this content pack and turns a tapped item into a page
 * object. Start fetches the pack's stamp list. Once isStartEventComplete is set, OnEnable points
 * the back button at the pack selector, records the parent menu and makes this pack current. It
 * builds list items only on the first such enable. CreateStamp reads the prefab name back from the
 * selected item.
 */
using System.Collections.Generic;
using UnityEngine;
		
public class StampsThemeNumberjacksPanel : GUIPanel
{
	public UIScrollList listStamps;

	List<sPageObjectPrefabData> stamps;
	bool isListStampsLoaded = false;

	protected override void OnEnable()
	{
		base.OnEnable();
			
		if(isStartEventComplete)
		{
			backBtnTargetPanel = "ContentPackSelect";
			
			PlayerPrefs.SetString("ContentPackParentMenu" , "ToolsMenu");
			
			PaintAppManager.instance.CurrentContentPack = eContentPack.NUMBERJACKS;
			
			// One off stamp creation; never destroy these as we cache them.
			if(!isListStampsLoaded)
			{
				UIListItem listItem = null;
				
				string dir = ContentPacks.GetStampListItemDirectory(eContentPack.NUMBERJACKS);
				string path = string.Empty;
				GameObject pfb = null;
				
				foreach(sPageObjectPrefabData data in stamps)
				{
					// The path is the pack directory joined to ListItem with no separator added. A
					// prefab that fails to load gets no list item and is skipped.
					path     = dir + data.ListItem;
					pfb      = Resources.Load(path, typeof(GameObject)) as GameObject;
				
					if(null !=  pfb)
					{
						listItem  = (UIListItem)listStamps.CreateItem(pfb);
						listItem.Data = data.ListItemData;
					}
				}
			
				// Set even if some prefabs failed, so a later enable never retries them.
				isListStampsLoaded = true;
			}
		}
	}

	protected override void Start()
	{
		stamps = ResourcesPaintApp.instance.GetStampList(eContentPack.NUMBERJACKS);
		base.Start();
	}

	void CreateStamp()
	{
		// Data holds the ListItemData string stored when the item was built.
		string prefab = (string)listStamps.SelectedItem.Data;
		
		// Show tutorial message
		if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText("HELP_STAMPSGENERIC_ADD_STAMP") );
			return;
		}
		// If in zoom mode, switch it off
		else if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
			
		if(PageObject.Count > PageObject.MAX_PAGEOBJECTS)
		{
			PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText("MSG_PAINTAPP_TOO_MANY_PAGEOBJECTS") );
			return;
		}
		
		// Now create the page object
		PaintAppManager.instance.CreatePageObject(prefab);
	}
}
