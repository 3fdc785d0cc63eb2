/// <summary>
/// Stamps theme LazyTown panel.
///
/// Panel used to allow the selection of a list of stamps from a specific
/// pack.  The page objects are created using ID strings from scriptable
/// objects loaded on the inspector.  Scriptable objects are held in
/// prefabs on this instance of the script.  The stamp scriptable objects
/// hold the prefab that will be loaded in and tied to generic scripts
/// which all prefabs have and sets key description elements of the page
/// object which will then be identified when adding the stamp object.
/// </summary>
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Same as the generic stamps panel but for the LAZYTOWN pack.
/// </summary>
public class StampsThemeLazyTownPanel : GUIPanel
{
	public UIScrollList listStamps;
	private List<sPageObjectPrefabData> stamps;
	private bool isListStampsLoaded = false;
	
	#region Events
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if (isStartEventComplete == true)
		{
			// Update the back button in case before was selected a different item on the menus.
			backBtnTargetPanel = "ContentPackSelect";

			// Set the parent menu.
			PlayerPrefs.SetString("ContentPackParentMenu", "ToolsMenu");

			// Set the current content pack.
			PaintAppManager.instance.CurrentContentPack = eContentPack.LAZYTOWN;

			// Add the stamps to the scroll list.
			if (!isListStampsLoaded)
			{
				UIListItem listItem = null;
				string listItemDir = ContentPacks.GetStampListItemDirectory(eContentPack.LAZYTOWN);
				string pfbpath = string.Empty;
				GameObject loadedObj = null;

				foreach (sPageObjectPrefabData stampData in stamps)
				{
					// Load the object.
					pfbpath = listItemDir + stampData.ListItem;
					loadedObj = (GameObject)Resources.Load(pfbpath, typeof(GameObject));

					// Missing prefabs are skipped for good, since the loaded flag is set anyway.
					if (loadedObj != null)
					{
						// Add the prefab to create to the list item and its name to
						// distinguish it from other list items once it is dragged into
						// the screen.
						listItem = (UIListItem)listStamps.CreateItem(loadedObj);
						listItem.Data = stampData.ListItemData;
					}
				}
				
				// Set this as loaded.
				isListStampsLoaded = true;
			}
		}
	}
	
	protected override void Start()
	{
		// Must run before the first populating enable, which OnEnable ensures through
		// isStartEventComplete.
		stamps = ResourcesPaintApp.instance.GetStampList(eContentPack.LAZYTOWN);

		base.Start();
	}
	
	/// <summary>
	/// Zoom is turned off before the limit check. The limit uses &gt;, so Count may reach
	/// MAX_PAGEOBJECTS + 1.
	/// </summary>
	private void CreateStamp()
	{
		string stampType = (string)listStamps.SelectedItem.Data;

		// Help was selected.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_STAMPSGENERIC_ADD_STAMP"));
			return;
		}
		
		// Zoom mode was turned on.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			// Turn off zoom mode.
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
		
		// Verify that there are less than max page objects.
		if (PageObject.Count > PageObject.MAX_PAGEOBJECTS)
		{
			PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("MSG_PAINTAPP_TOO_MANY_PAGEOBJECTS"));
			return;
		}
		
		PaintAppManager.instance.CreatePageObject(stampType);
	}
	#endregion

}
