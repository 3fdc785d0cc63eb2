/*
 * Runs the paint app's menu panels: leaving the app through a back panel, picking a background by
 * type, line-art and patterned background lists, and colour palettes. Each list panel fills a
 * UIScrollList with prefab items whose Data is read back when an item is chosen. Choices go
 * through PaintAppManager.instance, which first gets a chance to show help text or leave zoom
 * mode. Changing the background after a flood fill asks for confirmation first; the popup's OK
 * callback then applies the choice kept in a field. The colour panel reads the PlayerPrefs key
 * "ColorFunction" to decide its back target and what a chosen colour updates.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Exits the paint app: it dismisses the back and menu panel managers and then raises
/// BackPanelTriggered, unless an open comments or edit panel refuses the exit.
/// </summary>
public class BackPanelPaintApp : MonoBehaviour
{
	/// <summary>
	/// Set in Start to the most recently started instance.
	/// </summary>
	public static BackPanelPaintApp instance;

	public delegate void BackPanelPaintAppEventHandler();
	/// <summary>
	/// Raised from DelayedExit, 0.2 s after both panel managers are dismissed.
	/// </summary>
	public static event BackPanelPaintAppEventHandler BackPanelTriggered;

	public CommentsRatingsPanel 	commentsRatingsPanel;
	public EditUploadDeletePanel 	editUploadDeletePanel;

	public UIButton	btnBack;

	/// <summary>
	/// Both managers are found by scene path in Start and are used without null checks afterwards.
	/// </summary>
	private UIPanelManager backPanelManager;
	private UIPanelManager menuPanelManager;
	/// <summary>
	/// Static, so every instance shares the last panel name passed to OnShowPanelEvent; nothing in
	/// this class reads it back.
	/// </summary>
	private static string targetPanel;


	// Use this for initialization
	private void Start()
	{
		instance = this;

		GameObject panelManagerObject = null;

		// Lookups run only while the field is still null. Find returns null if the path is
		// missing, and the GetComponent call would then throw.
		if (null == backPanelManager)
		{
			panelManagerObject = GameObject.Find("GUICamera/BackPanelManager");
			backPanelManager = panelManagerObject.GetComponent<UIPanelManager>();
		}

		if (null == menuPanelManager)
		{
			panelManagerObject = GameObject.Find("GUICamera/MenuPanelManager");
			menuPanelManager = panelManagerObject.GetComponent<UIPanelManager>();
		}
	}

	public void OnShowPanelEvent(string panel)
	{
		targetPanel = panel;
		// Brings in the back panel at index 0 whatever panel name was passed.
		backPanelManager.BringIn(0);
	}

	private void OnHidePanelEvent()
	{
		// The exit goes ahead while this stays true. It becomes false only when the active panel's
		// IsOkToExitPaintApp returns false.
		bool isExitCancelled = true;

		// Only one panel is asked. The comments panel is checked first, and the edit panel is
		// asked only when the comments panel is inactive.
		if (commentsRatingsPanel.gameObject.activeSelf)
		{
			if (!commentsRatingsPanel.IsOkToExitPaintApp())
			{
				isExitCancelled = false;
			}
		}
		else if (editUploadDeletePanel.gameObject.activeSelf)
		{
			if (!editUploadDeletePanel.IsOkToExitPaintApp())
			{
				isExitCancelled = false;
			}
		}

		if (isExitCancelled)
		{
			backPanelManager.Dismiss();
			menuPanelManager.Dismiss();
			// Subscribers to BackPanelTriggered run 0.2 s after the dismiss calls rather than in
			// the same frame.
			Invoke("DelayedExit", 0.2f);
		}
	}

	private void DelayedExit()
	{
		// With no subscribers the event is null, and the exit does nothing more.
		if (null != BackPanelTriggered)
		{
			BackPanelTriggered();
		}
	}

}


/// <summary>
/// Lists line-art backgrounds and applies the one picked. Items whose Data ends in a number of 9 or
/// more stay locked until an access code has been accepted.
/// </summary>
public class BackgroundsLineArtPanel : GUIPanel, IPopupPanel
{
	public PopupMessagePanel		popupMsgOkPanel;
	public PopupMessagePanel		popupMsgCancelOkPanel;
	public PopupMessageFieldPanel	popupMsgFieldOkPanel;
	public UIScrollList				listLineArtBackgrounds;

	/// <summary>
	/// Records which popup is open, so the shared OK callback knows whether to check a code or
	/// change the background.
	/// </summary>
	private enum eUserAction
	{
		NULL = 0,
		CHECK_ACCESS_CODE,
		CHANGE_BACKGROUND
	}
	
	private eUserAction currentAction = eUserAction.NULL;
	private List<sPageObjectPrefabData> backgrounds;
	private bool isPopupPanelActive;
	/// <summary>
	/// Set by CreateBackground and applied later by the popup callbacks or the delayed unlock
	/// message.
	/// </summary>
	private string lastSelectedBackground = string.Empty;



	/// <summary>
	/// Holds the request created when an entered code matches. It is stored only and never read
	/// here.
	/// </summary>
	private WWW unlockRequest;



	#region Panel Delegate Functions

	public void OnPopupOkEvent()
	{
		// With NULL, such as after the plain OK message, OK only resets the popup state.
		switch (currentAction)
		{
		case eUserAction.CHECK_ACCESS_CODE:
			// The text typed into the field popup is read from PlayerPrefs under this key. Only
			// the entered text is lower-cased before the comparison.
			string accessCode = PlayerPrefs.GetString("PopupMessageFieldText");
			if (accessCode.ToLower() == "access_code_placeholder")
			{
				// Store unlock for future use.
				PlayerPrefs.SetInt("PackSpace", 1);
				
				// Tell the server about the unlock.
				unlockRequest = new WWW("http://downloads.example/ws/tgdoodle/unlock.php");
				
				// The message runs 0.5 s later. By then the popup flag has been cleared at the end
				// of this method, so ShowMessageOk is not blocked by it.
				Invoke("ShowPackUnlockedMessage", 0.5f);
			}
			else
			{
				Invoke("ShowPackUnlockFailedMessage", 0.5f);
			}
			break;
		case eUserAction.CHANGE_BACKGROUND:
			PaintAppManager.instance.UpdateBackground(lastSelectedBackground);
			break;
		}

		// Reset on every OK, whatever the action, so a later popup can open.
		isPopupPanelActive = false;
		currentAction = eUserAction.NULL;
	}


	public void OnPopupNoEvent()
	{
	}


	public void OnPopupCancelEvent()
	{
		isPopupPanelActive = false;
		currentAction = eUserAction.NULL;
	}
	
	#endregion


	#region Helper Functions

	/// <summary>
	/// Any popup helper returns without effect while a popup is already open or when the message is
	/// empty. Each helper sets the flag that OnPopupOkEvent and OnPopupCancelEvent clear.
	/// </summary>
	private void ShowMessageOk(string message)
	{
		if (isPopupPanelActive)
		{
			return;
		}

		if (string.Empty == message)
		{
			return;
		}

		isPopupPanelActive = true;
		// A plain notice carries no action, so its OK changes nothing.
		currentAction = eUserAction.NULL;
		popupMsgOkPanel.OnShowPanelEvent(this, message, 38f);
	}


	private void ShowMessageChangeBgOk()
	{
		if (isPopupPanelActive)
		{
			return;
		}

		isPopupPanelActive = true;
		currentAction = eUserAction.CHANGE_BACKGROUND;
		popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_BACKGROUNDS_DESTROY_FLOODFILLS"));
	}


	/// <summary>
	/// Leaves currentAction as the caller set it. CreateBackground sets CHECK_ACCESS_CODE before
	/// calling this.
	/// </summary>
	private void ShowMessageFieldOk(string message)
	{
		if (isPopupPanelActive)
		{
			return;
		}

		if (string.Empty == message)
		{
			return;
		}

		isPopupPanelActive = true;
		popupMsgFieldOkPanel.OnShowPanelEvent(this, message, TextManager.GetText("MSG_ENTER_PASS_CODE"));
	}


	/// <summary>
	/// After a successful code, the background that triggered the lock check is applied without the
	/// flood-fill confirmation.
	/// </summary>
	private void ShowPackUnlockedMessage()
	{
		ShowMessageOk(TextManager.GetText("MSG_UNLOCKED_WBD_PACK"));
		PaintAppManager.instance.UpdateBackground(lastSelectedBackground);
	}


	private void ShowPackUnlockFailedMessage()
	{
		ShowMessageOk(TextManager.GetText("MSG_WBD_CODE_FAILED"));
	}

	#endregion


	#region Unity Calback Functions

	protected override void OnEnable()
	{
		base.OnEnable();

		// Before the inherited start flag is set, enabling does nothing. After that, each enable
		// rebuilds the list from scratch.
		if (isStartEventComplete)
		{
			backBtnTargetPanel = "Backgrounds";

			// Always uses the GENERIC pack, whatever PaintAppManager's current content pack is.
			backgrounds = ResourcesPaintApp.instance.GetBackgroundsLineArtList(eContentPack.GENERIC);
			// Cleared before the empty check, so a null or empty result leaves an empty list.
			listLineArtBackgrounds.ClearList(true);

			if ((null == backgrounds)
			|| (0 >= backgrounds.Count))
			{
				return;
			}

			UIListItem tmpBgItem = null;
			string tmpDirectory = string.Empty;
			string tmpPrefabName = string.Empty;
			GameObject tmpBgPrefab = null;

			foreach (sPageObjectPrefabData background in backgrounds)
			{
				tmpDirectory = ContentPacks.GetLineArtFgDirectory(background.ContentPack);
				// An empty directory for an item's pack skips that item. So does a prefab that
				// Resources.Load cannot find.
				if (string.Empty == tmpDirectory)
				{
					continue;
				}
				
				tmpPrefabName = tmpDirectory + background.ListItem;
				
				tmpBgPrefab = Resources.Load(tmpPrefabName, typeof(GameObject)) as GameObject;
				if (null != tmpBgPrefab)
				{
					tmpBgItem = listLineArtBackgrounds.CreateItem(tmpBgPrefab) as UIListItem;
					// Data is the value CreateBackground later casts to string.
					tmpBgItem.Data = background.ListItemData;
				}
			}
		}
	}


	protected override void Start()
	{
		// Cleared before base.Start so no selection carries over from the serialized state.
		lastSelectedBackground = string.Empty;
		base.Start();
	}

	#endregion


	#region Event Handlers

	private void CreateBackground()
	{
		// Throws if nothing is selected or Data is not a string.
		lastSelectedBackground = (string)listLineArtBackgrounds.SelectedItem.Data;

		// Check access code
		if (PlayerPrefs.GetInt("PackSpace") != 1)
		{
			// The lock test uses the last two characters. For example, "bg_12" gives 12, which is
			// at least 9, so the code prompt appears. "bg_05" gives 5 and is allowed. "bg_x1" does
			// not parse and is allowed. Once PackSpace is 1, the test is skipped.
			string value = lastSelectedBackground.Substring(lastSelectedBackground.Length - 2);
			int lockFlag = -1;
			if (int.TryParse(value, out lockFlag))
			{
				if (lockFlag >= 9)
				{
					currentAction = eUserAction.CHECK_ACCESS_CODE;
					ShowMessageFieldOk(TextManager.GetText("MSG_BACKGROUND_BLOCKED"));
					return;
				}
			}
		}

		// Help mode only explains the action and changes nothing.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_FOREGROUND_LINEART_ADD"));
			return;
		}

		// Zoom mode is switched off before the background changes.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}

		// A flood fill already on the page means the change needs confirmation. OnPopupOkEvent
		// then applies lastSelectedBackground.
		if (PaintAppManager.instance.HasFloodFillActionOccurred())
		{
			ShowMessageChangeBgOk();
		}
		else
		{
			PaintAppManager.instance.UpdateBackground(lastSelectedBackground);
		}
	}
	
	#endregion
}


/// <summary>
/// Top-level backgrounds menu with three entries: line art, plain colour and patterned.
/// </summary>
public class BackgroundsPanel : GUIPanel
{
	public UIScrollList listSubMenus;
	public GameObject	pfbListItemLineArt;
	public GameObject	pfbListItemPlainPaper;
	public GameObject	pfbListItemPatternPaper;


	#region Unity Callback Functions
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if (isStartEventComplete)
		{
			// The back button returns to ToolsMenu.
			backBtnTargetPanel = "ToolsMenu";
		}
	}


	protected override void Start()
	{
		UIListItem tmpSubMenuItem = null;

		tmpSubMenuItem = listSubMenus.CreateItem(pfbListItemLineArt) as UIListItem;
		// These Data strings are the keys GoToBackground switches on. They are set here before
		// base.Start runs.
		tmpSubMenuItem.Data = "BackgroundLineArt";
		
		tmpSubMenuItem = listSubMenus.CreateItem(pfbListItemPlainPaper) as UIListItem;
		tmpSubMenuItem.Data = "BackgroundPlain";

		tmpSubMenuItem = listSubMenus.CreateItem(pfbListItemPatternPaper) as UIListItem;
		tmpSubMenuItem.Data = "BackgroundPatterned";

		base.Start();
	}
	
	#endregion


	#region Event Handlers

	private void GoToBackground()
	{
		string targetBackground = (string)listSubMenus.SelectedItem.Data;

		// In help mode each known key shows its own help text, and no panel changes.
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			switch (targetBackground)
			{
			case "BackgroundLineArt":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_BACKGROUNDS_SELECT_LINEART"));
				break;
			case "BackgroundPatterned":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_BACKGROUNDS_SELECT_PATTERNED"));
				break;
			case "BackgroundPlain":
				PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_BACKGROUNDS_SELECT_COLOURED"));
				break;
			}
			return;
		}

		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}

		if (targetBackground == "BackgroundLineArt")
		{
			PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;
			// Key names and panel names differ for the patterned entry: "BackgroundPatterned"
			// brings in the "BackgroundPatterns" panel.
			panelManager.BringIn("BackgroundLineArt");
		}
		else if (targetBackground == "BackgroundPatterned")
		{
			PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;
			panelManager.BringIn("BackgroundPatterns");
		}
		else if (targetBackground == "BackgroundPlain")
		{
			// Tells ColoursPanel to go back to "Backgrounds" and to apply the chosen colour to the
			// page background.
			PlayerPrefs.SetString("ColorFunction", "Backgrounds");
			panelManager.BringIn("ColoursBGColour");
		}
	}
	
	#endregion
}


/// <summary>
/// Lists patterned backgrounds for PaintAppManager's current content pack and applies the one
/// picked. Like the line-art panel, it asks for confirmation after a flood fill, but it has no lock
/// check.
/// </summary>
public class BackgroundsPatternPanel : GUIPanel, IPopupPanel
{
	public PopupMessagePanel		popupMsgCancelOkPanel;
	public UIScrollList				listBackgrounds;

	private List<sPageObjectPrefabData> backgrounds;
	private bool isPopupPanelActive;
	private string lastSelectedBackground = string.Empty;
	

	#region Panel Delegate Functions
	
	public void OnPopupOkEvent()
	{
		isPopupPanelActive = false;
		// Confirmation applies the background stored by CreateBackground.
		PaintAppManager.instance.UpdateBackground(lastSelectedBackground);
	}
	
	
	public void OnPopupNoEvent()
	{
	}
	
	
	public void OnPopupCancelEvent()
	{
		isPopupPanelActive = false;
	}
	
	#endregion
	
	
	#region Helper Functions
	
	private void ShowMessageChangeBgOk()
	{
		// A second request while the popup is open is ignored.
		if (isPopupPanelActive)
		{
			return;
		}
		
		isPopupPanelActive = true;
		popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_BACKGROUNDS_DESTROY_FLOODFILLS"));
	}
	#endregion
	
	
	#region Unity Callback Functions
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if (isStartEventComplete)
		{
			backBtnTargetPanel = "Backgrounds";
			
			// Unlike the line-art panel, this uses the current content pack, which
			// BackgroundsPanel sets to GENERIC before bringing this panel in.
			backgrounds = ResourcesPaintApp.instance.GetBackgroundsPatternedList(PaintAppManager.instance.CurrentContentPack);
			// Cleared first, so a null or empty result shows an empty list.
			listBackgrounds.ClearList(true);
			
			if ((null == backgrounds)
			    || (0 >= backgrounds.Count))
			{
				return;
			}
			
			UIListItem tmpBgItem = null;
			string tmpDirectory = string.Empty;
			string tmpPrefabName = string.Empty;
			GameObject tmpBgPrefab = null;
			
			foreach (sPageObjectPrefabData background in backgrounds)
			{
				tmpDirectory = ContentPacks.GetPatternedBgDirectory(background.ContentPack);
				// Items with no directory for their pack, or whose prefab fails to load, are left
				// out.
				if (string.Empty == tmpDirectory)
				{
					continue;
				}
				
				tmpPrefabName = tmpDirectory + background.ListItem;
				
				tmpBgPrefab = Resources.Load(tmpPrefabName, typeof(GameObject)) as GameObject;
				if (null != tmpBgPrefab)
				{
					tmpBgItem = listBackgrounds.CreateItem(tmpBgPrefab) as UIListItem;
					tmpBgItem.Data = background.ListItemData;
				}
			}
		}
	}
	
	
	protected override void Start()
	{
		lastSelectedBackground = string.Empty;
		
		base.Start();
	}
	#endregion
	
	
	#region Event Handlers
	
	private void CreateBackground()
	{
		// Stored before the mode checks so a confirmed popup applies this value.
		lastSelectedBackground = (string)listBackgrounds.SelectedItem.Data;
		
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_BGPATTERNED_ADD_PATTERNED_BG"));
			return;
		}
		
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
		
		// Confirmation is needed only if a flood fill has happened. Otherwise the background
		// changes at once.
		if (PaintAppManager.instance.HasFloodFillActionOccurred())
		{
			ShowMessageChangeBgOk();
		}
		else
		{
			PaintAppManager.instance.UpdateBackground(lastSelectedBackground);
		}
	}
	#endregion
}


/// <summary>
/// A colour palette whose swatch prefab is chosen by toolType. The selected colour goes to the page
/// background or to the current tool, according to the PlayerPrefs key "ColorFunction".
/// </summary>
public class ColoursPanel : GUIPanel, IPopupPanel
{
	private const int maxColourStep = 16;


	public PopupMessagePanel		popupMsgCancelOkPanel;
	public UIScrollList				listColours;
	public GameObject				pfbListItemColorSwatch;
	public GameObject				pfbListItemColorSwBrush;
	public GameObject				pfbListItemColorSwFeltPen;
	public GameObject				pfbListItemColorSwPen;
	public GameObject				pfbListItemColorSwPencil;
	public GameObject				pfbListItemColorSwFloodFill;
	public GameObject				pfbListItemColorSwBgColour;
	public ePageObjectToolType		toolType;
	
	private GameObject	currentSwatchPrefab;
	private bool isPopupPanelActive;
	/// <summary>
	/// The initial selection. If no swatch compares equal to it, SetToLastSelectedColour falls back
	/// to item 0.
	/// </summary>
	private Color lastSelectedColor = new Color(0.277f, 0.05f, 0.336f, 1f);
	

	public Color LastSelectedColor
	{
		get
		{
			return lastSelectedColor;
		}
	}

	#region Panel Delegate Functions
	
	public void OnPopupOkEvent()
	{
		isPopupPanelActive = false;
		// Applies the colour kept from UpdateToolColour once the user confirms.
		PaintAppManager.instance.UpdateBackgroundColour(lastSelectedColor, true);
	}
	
	
	public void OnPopupNoEvent()
	{
	}
	
	
	public void OnPopupCancelEvent()
	{
		isPopupPanelActive = false;
	}
	
	#endregion

	#region Helper Functions

	private void ShowMessageChangeBgOk()
	{
		if (isPopupPanelActive)
		{
			return;
		}

		isPopupPanelActive = true;
		popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_COLOURS_DESTROY_FLOODFILLS"));
	}



	/// <summary>
	/// Finds the first swatch equal to lastSelectedColor, using index 0 if none matches. It selects
	/// that swatch and scrolls by index over count. In the 70-item palette, index 35 scrolls to
	/// 0.5.
	/// </summary>
	public void SetToLastSelectedColour()
	{
		int tmpIndex = 0;
		UIListItem tmpColorItem;
		for (int count = 0; count < listColours.Count; count++)
		{
			tmpColorItem = listColours.GetItem(count) as UIListItem;
			// Uses the lowercase data member, while other code sets the Data property.
			if (lastSelectedColor == (Color)tmpColorItem.data)
			{
				tmpIndex = count;
				break;
			}
		}
		
		listColours.SetSelectedItem(tmpIndex);
		float tmpPercentage = (float)tmpIndex / (float)listColours.Count;
		listColours.ScrollListTo(tmpPercentage);
	}

	/// <summary>
	/// Same search and scroll as SetToLastSelectedColour, but for a colour passed in. The stored
	/// last colour is not changed.
	/// </summary>
	public void SetSelectedColour(Color color)
	{
		int tmpIndex = 0;
		UIListItem tmpColorItem;
		for (int count = 0; count < listColours.Count; count++)
		{
			tmpColorItem = listColours.GetItem(count) as UIListItem;
			if (color == (Color)tmpColorItem.data)
			{
				tmpIndex = count;
				break;
			}
		}
		
		listColours.SetSelectedItem(tmpIndex);
		float tmpPercentage = (float)tmpIndex / (float)listColours.Count;
		listColours.ScrollListTo(tmpPercentage);
	}


	#endregion

	#region Unity Callback Functions

	protected override void OnEnable()
	{
		base.OnEnable();

		if (isStartEventComplete)
		{
			// An unlisted ColorFunction value leaves the inherited back target unchanged.
			switch (PlayerPrefs.GetString("ColorFunction"))
			{
				case "Backgrounds":
					backBtnTargetPanel = "Backgrounds";
					break;
				case "PensBrushes":
					backBtnTargetPanel = "PensBrushes";
					break;
				case "PensBrushesPatterned":
					backBtnTargetPanel = "PensBrushesProperties";
					break;
				case "Shapes":
					backBtnTargetPanel = "ShapesProperties";
					break;
				case "Text":
					backBtnTargetPanel = "TextProperties";
					break;
				case "FloodFill":
					backBtnTargetPanel = "ToolsMenu";
					break;
			}

			// Each enable reselects and scrolls to the last colour picked.
			SetToLastSelectedColour();
		}
	}

	
	protected override void Start()
	{
		// Pattern brush shares the brush swatch. A toolType with no case builds no palette.
		switch (toolType)
		{
			case ePageObjectToolType.PAINTBRUSH:
				BuildColourPalette(pfbListItemColorSwBrush);
				break;
			case ePageObjectToolType.CHALK:
				BuildColourPalette(pfbListItemColorSwFeltPen);
				break;
			case ePageObjectToolType.PEN:
				BuildColourPalette(pfbListItemColorSwPen);
				break;
			case ePageObjectToolType.PENCIL:
				BuildColourPalette(pfbListItemColorSwPencil);
				break;
			case ePageObjectToolType.PATTERNBRUSH:
				BuildColourPalette(pfbListItemColorSwBrush);
				break;
			case ePageObjectToolType.CRAYON:
				BuildColourPalette(pfbListItemColorSwatch);
				break;
			case ePageObjectToolType.FILL:
				BuildColourPalette(pfbListItemColorSwFloodFill);
				break;
			case ePageObjectToolType.BACKGROUND:
				BuildColourPalette(pfbListItemColorSwBgColour);
				break;
		}

		base.Start();
	}

	#endregion


	#region Event Handlers

	private void UpdateToolColour()
	{
		// Stored before the help check, so it changes even in help mode.
		lastSelectedColor = (Color)listColours.SelectedItem.Data;
		// Left as the literal "tool" in the help sentence when ColorFunction matches no case.
		string actionName = "tool";

		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			switch (PlayerPrefs.GetString("ColorFunction"))
			{
				case "Backgrounds":
					actionName = TextManager.GetText("HELP_COLOURS_BACKGROUND");
					break;
				case "PensBrushes":
				case "PensBrushesPatterned":
					actionName = TextManager.GetText("HELP_COLOURS_PEN_BRUSH");
					break;
				case "Shapes":
					actionName = TextManager.GetText("HELP_COLOURS_SHAPE");
					break;
				case "Text":
					actionName = TextManager.GetText("HELP_COLOURS_TEXT");
					break;
				case "FloodFill":
					actionName = TextManager.GetText("HELP_COLOURS_FLOODFILL");
					break;
			}

			// The help text is the localized phrase, a space, the action name and a full stop.
			PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_COLOURS_CHANGE_COLOUR") + " " + actionName + ".");
			return;
		}
		
		if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}

		switch (PlayerPrefs.GetString("ColorFunction"))
		{
			case "Backgrounds":
				// A background colour change after a flood fill needs confirmation, which
				// OnPopupOkEvent then applies.
				if (PaintAppManager.instance.HasFloodFillActionOccurred())
				{
					ShowMessageChangeBgOk();
				}
				else
				{
					PaintAppManager.instance.UpdateBackgroundColour(lastSelectedColor, true);
				}
				break;
			case "PensBrushes":
			case "PensBrushesPatterned":
			case "Shapes":
			case "Text":
			case "FloodFill":
				// Every listed non-background function updates the current tool's colour. Other
				// values do nothing.
				PaintAppManager.instance.UpdateCurrentToolColour(lastSelectedColor, true);
				break;
		}
	}

	#endregion
	

	#region Helper Functions

	private void BuildColourPalette(GameObject pfbSwatch)
	{
		// With a null prefab the existing list is kept and only a log line is written.
		if (null == pfbSwatch)
		{
			Debug.Log("Warning: null parameter received for colour-swatch prefab.");
			return;
		}

		// CreateItemListColorSwatch reads this field, so it must be set before any swatch is
		// created.
		currentSwatchPrefab = pfbSwatch;

		// Cleared so that building again replaces the palette instead of appending to it.
		listColours.ClearList(true);

		CreateItemListColorSwatch(GetColorFromRGB(254, 240, 144, 255));
		CreateItemListColorSwatch(GetColorFromRGB(255, 238, 37, 255));
		CreateItemListColorSwatch(GetColorFromRGB(255, 198, 2, 255));
		CreateItemListColorSwatch(GetColorFromRGB(255, 160, 36, 255));
		CreateItemListColorSwatch(GetColorFromRGB(255, 123, 36, 255));
		CreateItemListColorSwatch(GetColorFromRGB(200, 136, 21, 255));
		CreateItemListColorSwatch(GetColorFromRGB(201, 103, 24, 255));
		CreateItemListColorSwatch(GetColorFromRGB(255, 84, 0, 255));
		CreateItemListColorSwatch(GetColorFromRGB(255, 66, 11, 255));
		CreateItemListColorSwatch(GetColorFromRGB(203, 71, 24, 255));
		CreateItemListColorSwatch(GetColorFromRGB(255, 25, 13, 255));
		CreateItemListColorSwatch(GetColorFromRGB(182, 29, 32, 255));
		CreateItemListColorSwatch(GetColorFromRGB(227, 23, 35, 255));
		CreateItemListColorSwatch(GetColorFromRGB(223, 24, 69, 255));
		CreateItemListColorSwatch(GetColorFromRGB(197, 22, 71, 255));
		CreateItemListColorSwatch(GetColorFromRGB(249, 142, 182, 255));
		CreateItemListColorSwatch(GetColorFromRGB(245, 71, 143, 255));
		CreateItemListColorSwatch(GetColorFromRGB(218, 26, 119, 255));
		CreateItemListColorSwatch(GetColorFromRGB(126, 21, 106, 255));
		CreateItemListColorSwatch(GetColorFromRGB(118, 22, 135, 255));
		CreateItemListColorSwatch(GetColorFromRGB(71, 19, 105, 255));
		CreateItemListColorSwatch(GetColorFromRGB(134, 69, 158, 255));
		CreateItemListColorSwatch(GetColorFromRGB(115, 102, 174, 255));
		CreateItemListColorSwatch(GetColorFromRGB(220, 250, 250, 255));
		CreateItemListColorSwatch(GetColorFromRGB(183, 244, 244, 255));
		CreateItemListColorSwatch(GetColorFromRGB(133, 208, 208, 255));
		CreateItemListColorSwatch(GetColorFromRGB(53, 167, 204, 255));
		CreateItemListColorSwatch(GetColorFromRGB(45, 96, 170, 255));
		CreateItemListColorSwatch(GetColorFromRGB(31, 64, 154, 255));
		CreateItemListColorSwatch(GetColorFromRGB(17, 17, 132, 255));
		CreateItemListColorSwatch(GetColorFromRGB(35, 16, 119, 255));
		CreateItemListColorSwatch(GetColorFromRGB(12, 22, 103, 255));
		CreateItemListColorSwatch(GetColorFromRGB(9, 19, 80, 255));
		CreateItemListColorSwatch(GetColorFromRGB(52, 172, 148, 255));
		CreateItemListColorSwatch(GetColorFromRGB(22, 119, 133, 255));
		CreateItemListColorSwatch(GetColorFromRGB(12, 112, 108, 255));
		CreateItemListColorSwatch(GetColorFromRGB(52, 167, 110, 255));
		CreateItemListColorSwatch(GetColorFromRGB(205, 232, 34, 255));
		CreateItemListColorSwatch(GetColorFromRGB(195, 255, 178, 255));
		CreateItemListColorSwatch(GetColorFromRGB(144, 246, 114, 255));
		CreateItemListColorSwatch(GetColorFromRGB(100, 230, 62, 255));
		CreateItemListColorSwatch(GetColorFromRGB(52, 162, 69, 255));
		CreateItemListColorSwatch(GetColorFromRGB(84, 146, 63, 255));
		CreateItemListColorSwatch(GetColorFromRGB(26, 152, 80, 255));
		CreateItemListColorSwatch(GetColorFromRGB(58, 137, 35, 255));
		CreateItemListColorSwatch(GetColorFromRGB(14, 121, 74, 255));
		CreateItemListColorSwatch(GetColorFromRGB(20, 103, 44, 255));
		CreateItemListColorSwatch(GetColorFromRGB(15, 82, 35, 255));
		CreateItemListColorSwatch(GetColorFromRGB(1, 59, 47, 255));
		CreateItemListColorSwatch(GetColorFromRGB(56, 62, 49, 255));
		CreateItemListColorSwatch(GetColorFromRGB(244, 188, 167, 255));
		CreateItemListColorSwatch(GetColorFromRGB(255, 216, 169, 255));
		CreateItemListColorSwatch(GetColorFromRGB(240, 187, 123, 255));
		CreateItemListColorSwatch(GetColorFromRGB(222, 163, 92, 255));
		CreateItemListColorSwatch(GetColorFromRGB(109, 34, 36, 255));
		CreateItemListColorSwatch(GetColorFromRGB(89, 43, 39, 255));
		CreateItemListColorSwatch(GetColorFromRGB(77, 32, 29, 255));
		CreateItemListColorSwatch(GetColorFromRGB(68, 42, 40, 255));
		// Black, then ten greys, then white end the list: 58 + 1 + 10 + 1 = 70 items.
		CreateItemListColorSwatch(new Color(0, 0, 0, 1));

		for (int index = 10; index > 0; index--)
		{
			// Grey is e^(-index/4), running dark to light: index 10 gives about 0.082 and index 1
			// about 0.779.
			float tmpGrey = 1.0f / Mathf.Exp((float)index / 4.0f);
			CreateItemListColorSwatch(new Color(tmpGrey, tmpGrey, tmpGrey, 1));
		}

		CreateItemListColorSwatch(new Color(1, 1, 1, 1));
	}
	

	/// <summary>
	/// Scales 0–255 channels to Unity's 0–1 range. For example, 255 gives 1.0 and 128 about 0.502.
	/// </summary>
	private Color GetColorFromRGB(int r, int g, int b, int a)
	{
		float tmpR, tmpG, tmpB;
		float tmpA = 0;

		tmpR = (float)r / 255.0f;
		tmpG = (float)g / 255.0f;
		tmpB = (float)b / 255.0f;
		tmpA = (float)a / 255.0f;

		return new Color(tmpR, tmpG, tmpB, tmpA);
	}

	private void CreateItemListColorSwatch(Color color)
	{
		UIListItem tmpColorSwatch = listColours.CreateItem(currentSwatchPrefab) as UIListItem;
		tmpColorSwatch.Data = color;
		// GetComponentInChildren with no arguments skips inactive objects, so the item is turned
		// on while its renderer is found.
		tmpColorSwatch.transform.gameObject.SetActive(true);
		
		MeshRenderer tmpColorRenderer = tmpColorSwatch.gameObject.GetComponentInChildren<MeshRenderer>();
		
		if (null != tmpColorRenderer)
		{
			// Reading .material gives this renderer its own material instance, so each swatch
			// keeps its own colour.
			tmpColorRenderer.material.color = color;
		}
		
		// Each swatch ends up inactive after creation.
		tmpColorSwatch.transform.gameObject.SetActive(false);
	}


	/// <summary>
	/// Converts hue in degrees plus saturation and value, clamped to 0–1, into an opaque Color. For
	/// example, h=90, s=1, v=1 gives hh=1.5, i=1, f=0.5, p=0, q=0.5, so the result is r=0.5, g=1,
	/// b=0.
	/// </summary>
	private Color HSVtoRGB(int h, float s, float v)
	{
		if (s < 0)
		{
			s = 0;
		}
		
		if (v < 0)
		{
			v = 0;
		}
		
		if (s > 1)
		{
			s = 1;
		}
		
		if (v > 1)
		{
			v = 1;
		}
		
		float f, p, q, t;
		float hh = h;
		float ss = s;
		float vv = v;
		
		// Integer modulo first, then division into six 60-degree sectors. A negative h gives a
		// negative sector, which falls through to the last branch.
		hh = (h % 360) / 60f;
		
		float r, g, b;
		
		// i is the sector from 0 to 5, and f is the fraction within it that blends toward the next
		// sector.
		int i = (int)hh;
		f = hh - i;
		p = vv * (1 - ss);
		q = vv * (1 - ss * f);
		t = vv * (1 - ss * (1 - f));
		
		if (i == 0)
		{
			r = vv;
			g = t;
			b = p;
		}
		else if (i == 1)
		{
			r = q;
			g = vv;
			b = p;
		}
		else if (i == 2)
		{
			r = p;
			g = vv;
			b = t;
		}
		else if (i == 3)
		{
			r = p;
			g = q;
			b = vv;
		}
		else if (i == 4)
		{
			r = t;
			g = p;
			b = vv;
		}
		else
		{
			r = vv;
			g = p;
			b = q;
		}

		return new Color(r, g, b, 1);
	}

	#endregion
}
