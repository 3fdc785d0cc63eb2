/// <summary>
/// Generic stamps panel.
///
/// Panel used to allow the selection of a list of stamps from various
/// packs.  The page objects are created using ID strings from loaded
/// scriptable objects on the inspector.  The stamp scriptable objects
/// hold the prefab that will be loaded in and tied to generic scripts
/// which all prefabs have.  It also assigns key description elements
/// of the page object which will then be identified when adding the
/// new object.
/// </summary>
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stamps from the generic pack. The list is filled on the first enable after Start, not in Start
/// itself.
/// </summary>
public class StampsGenericPanel : GUIPanel
{
	public UIScrollList listStamps;
	/// <summary>
	/// Set in Start; OnEnable only reads it once isStartEventComplete is true.
	/// </summary>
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
			PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;

			// Add the stamps to the scroll list.
			if (!isListStampsLoaded)
			{
				UIListItem listItem = null;
				string listItemDir = ContentPacks.GetStampListItemDirectory(eContentPack.GENERIC);
				string pfbpath = string.Empty;
				GameObject loadedObj = null;

				foreach (sPageObjectPrefabData stampData in stamps)
				{
					// Load the object.
					pfbpath = listItemDir + stampData.ListItem;
					loadedObj = (GameObject)Resources.Load(pfbpath, typeof(GameObject));

					// A list item prefab that fails to load is skipped, and the loaded flag is
					// still set, so it is never retried.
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
		stamps = ResourcesPaintApp.instance.GetStampList(eContentPack.GENERIC);

		base.Start();
	}

	/// <summary>
	/// Unlike ShapesPanel, zoom is turned off before the object limit check, so a refused add still
	/// leaves zoom off.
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
