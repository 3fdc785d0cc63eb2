/*
 * Runs the painting scene. Start reads the launch mode from PlayerPrefs and then loads, builds or
 * shows a page. Touches that miss the UI either select page objects or paint on the
 * PaintBrushSurface, and panel events save, upload or leave the scene. Page content is kept in
 * step across the Story component's page data, the GameObjects it tracks and two ordered display
 * lists, whose order sets layering. Object edits call SaveToUndoStack, which snapshots the story
 * as XML, while paint strokes are undone by the surface itself and leave only a marker entry here.
 * Update serves one flag-selected state per frame.
 */
#define DEBUG_LEVEL_ERROR

using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake stores each new instance in the static field, so if a scene held more than one, the last
/// to wake would be the one other code reaches.
/// </summary>
public class PaintAppManager : MonoBehaviour
{
	// ***** PUBLIC STUFF ***** //
	
	public enum eTutorialsState
	{
		OFF,
		ON
	}
	
	/// <summary>
	/// Shared by every static notification below. Each raise site checks for null first, so an
	/// event with no subscribers is simply skipped.
	/// </summary>
	public delegate void PaintAppManagerEventHandler();								 
	/// <summary>
	/// Raised by ReleaseCurrentPageObject before the selection fields are cleared, so a handler
	/// reading CurrentObject still sees the object being released.
	/// </summary>
	public static event PaintAppManagerEventHandler PageObjectReleasedEvent;
	/// <summary>
	/// HelpOn and HelpOff are raised only by OnGuiStateSwitchEvent, matching whichever state it has
	/// just switched into.
	/// </summary>
	public static event PaintAppManagerEventHandler PageObjectHelpOffEvent;
	public static event PaintAppManagerEventHandler PageObjectHelpOnEvent;	
	/// <summary>
	/// The four undo/redo events report whether the stacks hold anything to undo or redo.
	/// SaveToUndoStack, UndoAction, RedoAction, Start and DeactivateToolbarButtons raise them after
	/// changing or inspecting the stacks.
	/// </summary>
	public static event PaintAppManagerEventHandler RedoOffEvent;
	public static event PaintAppManagerEventHandler RedoOnEvent;
	public static event PaintAppManagerEventHandler UndoOffEvent;
	public static event PaintAppManagerEventHandler UndoOnEvent;
	/// <summary>
	/// StampFeatureOn is raised when a shape or stamp is picked by touch. Off is raised when a text
	/// is picked, when the background is touched, and when the selected object is destroyed or
	/// stamped away.
	/// </summary>
	public static event PaintAppManagerEventHandler StampFeatureOffEvent;
	public static event PaintAppManagerEventHandler StampFeatureOnEvent;
	
	public static PaintAppManager	instance;

	/// <summary>
	/// When ON, Start shows tutorialPointer and UpdateTutorialPointer moves it with the cursor
	/// every frame; when OFF the pointer is hidden and never moved.
	/// </summary>
	public eTutorialsState	tutorialState;
	public UIStateToggleBtn	tutorialPointer;
	
	// Cameras	
	public Camera			pageObjectCamera;
	/// <summary>
	/// Switched off by OnShowHelpOkEvent when the background panel is aligned at the top of the
	/// screen; EnableGuiIconCamera switches it back on.
	/// </summary>
	public Camera			guiIconsCamera;
	
	// Panels
	public UIPanelManager	menuPanelManager;
	public UIPanelManager	menuBgPanelManager;
	public UIPanelManager	backPanelManager;
	public GUIBackgroundPanel menuBgPanel;
	
	/// <summary>
	/// Unity creates the component itself, so all setup happens in Awake and Start rather than
	/// here.
	/// </summary>
	public PaintAppManager()
	{
	}
	
	public enum ePaintAppState
	{
		NULL,
		NORMAL_MODE,
		ZOOM_MODE
	}
	
	/// <summary>
	/// Changed only by OnZoomModeEvent. While it is ZOOM_MODE, ManageNonEZGUITouches returns at
	/// once, so no selection or painting can start.
	/// </summary>
	public ePaintAppState CurrentPaintAppState
	{
		get
		{
			return currentPaintAppState;
		}
	}
	
	/// <summary>
	/// Kept to NORMAL, HELP or ZOOM by OnGuiStateSwitchEvent and OnSetGuiStateEvent.
	/// </summary>
	public eGUIButtonState CurrentGUIState
	{
		get
		{
			return currentGUIState;
		}
	}

	public GUIPanel CurrentGUIPanel
	{
		get
		{
			return currentGUIPanel;
		}
		set
		{
			currentGUIPanel = value;
		}
	}
	
	/// <summary>
	/// The selected page object. Assigning it from outside performs none of the panel, icon, slider
	/// or event updates that a touch selection performs in ManageNonEZGUITouches.
	/// </summary>
	public PageObject CurrentObject
	{
		get
		{
			return currentLayeredObject;
		}
		set
		{
			currentLayeredObject = value;
		}
	}
	
	public PageTool CurrentTool
	{
		get
		{
			return currentTool;
		}
		set
		{
			currentTool = value;
		}
	}
	
	/// <summary>
	/// Holds 'pfb' followed by a texture name. CreatePageTool drops the first three characters to
	/// get the texture back, so any value set here must keep that prefix.
	/// </summary>
	public string CurrentPatternIcon
	{
		get
		{
			return currentPatternIcon;
		}
		set
		{
			currentPatternIcon = value;
		}
	}
	
	/// <summary>
	/// Write-only. While it is true, Update stops counting down a community story's page timer, so
	/// the current page stays up while comments or ratings are shown.
	/// </summary>
	public bool IsCommentsOrRatingsActive
	{
		set
		{
			isCommentsOrRatingsActive = value;
		}
	}
	
	/// <summary>
	/// The pack that UpdateCurrentToolPattern, UpdateBackground and CreatePageObject check and
	/// activate before using an asset. It is set to GENERIC at the end of Start, by ClearPage and
	/// by CreatePageText.
	/// </summary>
	public eContentPack CurrentContentPack
	{
		get
		{
			return currentContentPack;
		}
		set
		{
			currentContentPack = value;
		}
	}
	
	/// <summary>
	/// Checked when a pattern-brush stroke starts. If that pack is disabled, the stroke is refused
	/// and the tool falls back to the paintbrush.
	/// </summary>
	public eContentPack CurrentContentPackBrushes
	{
		get
		{
			return currentContentPackBrushes;
		}
		set
		{
			currentContentPackBrushes = value;
		}
	}
	
	public string LastFacebookComment
	{
		get
		{
			return lastFacebookComment;
		}
		set
		{
			lastFacebookComment = value;
		}
	}
	
	// Event from panel
    public void OnZoomModeEvent()
	{
		// Any state other than NORMAL_MODE, NULL included, goes to NORMAL_MODE; only NORMAL_MODE
		// goes to ZOOM_MODE. The GUI button state follows through OnSetGuiStateEvent.
		if (currentPaintAppState != ePaintAppState.NORMAL_MODE)
		{
			UnityEngine.Debug.Log("NORMAL_MODE ON");
			currentPaintAppState = ePaintAppState.NORMAL_MODE;
			OnSetGuiStateEvent(eGUIButtonState.NORMAL);
		}
		else
		{
			UnityEngine.Debug.Log("ZOOM_MODE ON");
			currentPaintAppState = ePaintAppState.ZOOM_MODE;
			OnSetGuiStateEvent(eGUIButtonState.ZOOM);
		}
	}

	public void OnGuiStateSwitchEvent(bool isNonEZGUIEvent)
	{
		// NORMAL becomes HELP. HELP and every other state, ZOOM included, become NORMAL, so a call
		// made while zoomed turns help off rather than on.
		switch (currentGUIState)
		{
		case eGUIButtonState.NORMAL:
			currentGUIState = eGUIButtonState.HELP;
			if (PageObjectHelpOnEvent != null)
			{
				PageObjectHelpOnEvent();
			}
			break;
		case eGUIButtonState.HELP:
			currentGUIState = eGUIButtonState.NORMAL;
			// Only when isNonEZGUIEvent is true is the panel's help toggle also switched off; that
			// path needs currentGUIPanel to be set.
			if (isNonEZGUIEvent)
			{
				currentGUIPanel.SetHelpToggleBtnToOff();
			}
				
			if (PageObjectHelpOffEvent != null)
			{
				PageObjectHelpOffEvent();
			}
			break;
		default:
			currentGUIState = eGUIButtonState.NORMAL;
			if (isNonEZGUIEvent)
			{
				currentGUIPanel.SetHelpToggleBtnToOff();
			}
				
			if (PageObjectHelpOffEvent != null)
			{
				PageObjectHelpOffEvent();
			}
			break;
		}
	}
	
	// Event from many places
	public void OnSetGuiStateEvent(eGUIButtonState state)
	{
		// Only NORMAL, HELP and ZOOM are kept as given; any other value is stored as NORMAL.
		switch (state)
		{
		case eGUIButtonState.NORMAL:
		case eGUIButtonState.HELP:
		case eGUIButtonState.ZOOM:
			currentGUIState = state;
			break;
		default:
			currentGUIState = eGUIButtonState.NORMAL;
			break;
		}
	}

	public void OnShowHelpOkEvent(string message)
	{		
		// With the background panel aligned at the top, the GUI icon camera is switched off while
		// the popup shows, and it stays off until EnableGuiIconCamera runs.
		if (GUIBackgroundPanel.instance.AlignedScreenTop)
		{
			guiIconsCamera.enabled = false;
			isGuiHelpOn = true;
		}
		
		PopupManager.instance.ShowHelpOk(message);
	}
	
	public void DisplayBackPanel()
	{
		backPanelManager.BringIn("BackPanel");
	}
	
	public void DisplayBackAndCommentPanels()
	{
		backPanelManager.BringIn("BackPanel");
		menuPanelManager.BringIn("CommentsRatings");
	}

	/// <summary>
	/// Applies a picked colour to whatever is active, and the selected object takes precedence over
	/// the tool. Shapes and texts are recoloured and snapshotted for undo, while other selected
	/// types, stamps included, keep their colour. With no selection, the tool, the brush and the
	/// tool icon take the colour, and no undo entry is made.
	/// </summary>
	public void UpdateCurrentToolColour(Color color, bool storeNewColour)
	{
		// Update the colour swatch panel
		if (storeNewColour)
		{
			// The swatch panel records the colour only when storeNewColour is true; otherwise the
			// swatches are left as they were.
			menuBgPanel.UpdateSwatchColours(color);
		}

		if (null != currentLayeredObject)
		{
			switch(currentLayeredObject.Type)
			{
				case ePageObjectToolType.SHAPE:
					PageShape shape = (PageShape)currentLayeredObject;
					shape.Colour = color;
					SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
					break;
				case ePageObjectToolType.TEXT:
					PageText text = (PageText)currentLayeredObject;
					text.Colour = color;
					// Texts also pass the colour to the GUI camera icon.
					GUICameraIcons.instance.UpdateColour(color);
					SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
					break;
			}
		}
		else if (null != currentTool)
		{
			currentTool.Colour = color;
			paintSurface.SetupBrushColor(color);
			menuBgPanel.SetToolIconColor(color);
		}
	}
	
	public void UpdateCurrentToolPattern(string textureName)
	{			
		// A disabled pack stops everything here and leaves brush, colour and icon unchanged.
		// Otherwise the pack is activated before its texture is fetched.
		if (ContentPackManager.instance.IsPackDisabled(currentContentPack))
			return;
		
		ContentPackManager.instance.ActivateContentPack(currentContentPack);
		
		paintSurface.SetupBrushPattern(ResourcesPaintApp.instance.GetTexture(textureName));
		
		if (null != currentTool)
		{
			// The pattern texture is drawn with a white brush colour. White is also one of the
			// colours CreatePageTool replaces with the first swatch, so switching back to a plain
			// brush does not keep painting white.
			currentTool.Colour = Color.white;
			paintSurface.SetupBrushColor(Color.white);
		}
		// Stored with the 'pfb' prefix, which CreatePageTool strips again.
		currentPatternIcon = "pfb" + textureName;
		GUIBackgroundPanel.instance.SetToolIcon(ePageObjectToolType.PATTERNBRUSH);
	}
			
	public void UpdateBackground(string textureName)
	{									
		// Same pack gate as UpdateCurrentToolPattern: a disabled pack leaves the page untouched.
		if (ContentPackManager.instance.IsPackDisabled(currentContentPack))
			return;
		
		ContentPackManager.instance.ActivateContentPack(currentContentPack);
		
		// The background object is updated along with the surface so the two agree when
		// SaveToUndoStack snapshots the page below.
		backgroundDummyObject.ContentPack = currentContentPack;
		backgroundDummyObject.texture = textureName;
		backgroundDummyObject.color = Color.white;
		
		paintSurface.SetBackground(ResourcesPaintApp.instance.GetTexture(textureName));
		paintSurface.SetBackgroundColour(Color.white);
		
		// Fill actions are cleared from the surface before the redraw.
		// ClearFloodFillsFromUndoRedoStacks then removes their undo and redo entries, so no undo
		// step is left pointing at a fill the surface no longer holds.
		paintSurface.ClearFillActions();
		paintSurface.RedrawPicture(1f, 0);
		SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		ClearFloodFillsFromUndoRedoStacks();
	}
	
	public void UpdateBackgroundColour(Color color, bool saveToUndo)
	{							
		// The background object may not exist yet, hence the null check; the surface is updated
		// either way. A colour background is always the 'PlainBgWhite' texture tinted by the
		// colour.
		if (null != backgroundDummyObject)
		{
			backgroundDummyObject.texture = "PlainBgWhite";
			backgroundDummyObject.color = color;
		}

		paintSurface.SetBackground(ResourcesPaintApp.instance.GetTexture("PlainBgWhite"));
		paintSurface.SetBackgroundColour(color);
		
		paintSurface.ClearFillActions();
		paintSurface.RedrawPicture(1f, 0);
		// ClearPage passes false, so resetting to white adds no entry of its own before ClearPage
		// records one combined snapshot.
		if (saveToUndo)
			SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		ClearFloodFillsFromUndoRedoStacks();
	}
			
	public void UpdateForeground(string texture)
	{
		// With no foreground object yet, one is built from fresh data. DisplayObject instantiates
		// it and sets foregroundDummyObject, which the assignment just below relies on.
		if (null == foregroundDummyObject)
		{
			sForeground foregroundData = new sForeground();
			foregroundData.id = "lineart" + Time.time;
			foregroundData.texture = string.Empty;
			
			story.AddObjectData(foregroundData);
			DisplayObject(foregroundData);
		}
		
		foregroundDummyObject.texture = texture;
		
		paintSurface.SetForeground(ResourcesPaintApp.instance.GetTexture(texture));
		
		paintSurface.ClearFillActions();
		paintSurface.RedrawPicture(1f, 0);
		SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		ClearFloodFillsFromUndoRedoStacks();
	}
	
	/// <summary>
	/// Switches the active drawing tool while keeping its relative size. The old tool's brush
	/// radius is turned into a fraction of that tool's own range, and the fraction is then mapped
	/// into the new tool's range. Any selected object is released first, and the object icon is
	/// destroyed at the end.
	/// </summary>
	public void CreatePageTool(ePageObjectToolType type)
	{
		float attributeValue = 1f;
		// Fraction used when the old tool has no size mapping (FILL or a type not listed), giving
		// the middle of the new tool's range.
		float prevRange = 0.5f;
		
		ReleaseCurrentPageObject();
		
		// Worked example: a PENCIL with BrushRadius 4 gives (4 - 1.5) / 5 = 0.5, and switching to
		// CRAYON then sets 5 + 0.5 * 12 = 11. Each case inverts the formula its type uses in the
		// switch below, so the two tables must change together.
		if (null != currentTool)
		{
			switch(currentTool.Type)
			{
				case ePageObjectToolType.PENCIL:
					prevRange = (paintSurface.BrushRadius - 1.5f) / 5f;
					break;
				case ePageObjectToolType.PAINTBRUSH:
					prevRange = (paintSurface.BrushRadius - 1.5f) / 5f;
					break;
				case ePageObjectToolType.CRAYON:
					prevRange = (paintSurface.BrushRadius - 5f) / 12f;
					break;
				case ePageObjectToolType.PEN:
					prevRange = (paintSurface.BrushRadius - 1.5f) / 61.5f;
					break;
				case ePageObjectToolType.CHALK:
					prevRange = (paintSurface.BrushRadius - 10f) / 24f;
					break;
				case ePageObjectToolType.PATTERNBRUSH:
					prevRange = (paintSurface.BrushRadius - 10f) / 61.5f;
					break;
				case ePageObjectToolType.ERASERMEDIUM:
					prevRange = (paintSurface.BrushRadius - 1.5f) / 61.5f;
					break;
				case ePageObjectToolType.FILL:
					break;
			}
			
			// The existing PageTool is reset and reused rather than replaced.
			currentTool.Reset();
		}
		else
		{
			currentTool = new PageTool();
		}
		
		currentTool.Type = type;
		
		// Grey is the colour the eraser is set up with and white the colour of the pattern brush.
		// Coming from either, the brush takes the first swatch colour instead of carrying grey or
		// white over. A grey or white the user picked is replaced the same way. Color.grey and
		// Color.gray are the same value.
		if (Color.grey == paintSurface.BrushColour ||
			Color.gray == paintSurface.BrushColour ||
			Color.white == paintSurface.BrushColour)
		{
			Color c = GUIBackgroundPanel.instance.FirstSwatchColour;
			currentTool.Colour = c;
			paintSurface.SetupBrushColor(c);
		}

		switch(type)
		{
			case ePageObjectToolType.PENCIL:				
				attributeValue = 1.5f + prevRange * 5f;
				paintSurface.SetupBrush(PaintBrushSurface.BrushType.Pencil, null, paintSurface.BrushColour, attributeValue, .45f, true);
				break;
			case ePageObjectToolType.PAINTBRUSH:				
				attributeValue = 1.5f + prevRange * 5f;
				paintSurface.SetupBrush(PaintBrushSurface.BrushType.Brush, null, paintSurface.BrushColour, attributeValue, .45f, true);
				break;
			case ePageObjectToolType.CRAYON:
				attributeValue = 5f + prevRange * 12f; // default size: 5, range maybe: 5 - 17
				paintSurface.SetupBrush(PaintBrushSurface.BrushType.Crayon, null, paintSurface.BrushColour, attributeValue, .45f, true);
				break;
			case ePageObjectToolType.PEN:
				attributeValue = 1.5f + prevRange * 61.5f;
				paintSurface.SetupBrush(PaintBrushSurface.BrushType.Pen, null, paintSurface.BrushColour, attributeValue, .45f, true);
				break;
			case ePageObjectToolType.CHALK:
				attributeValue = 10f + prevRange * 24f;
				paintSurface.SetupBrush(PaintBrushSurface.BrushType.FeltTip, null, paintSurface.BrushColour, attributeValue, .45f, true);
				break;
			case ePageObjectToolType.PATTERNBRUSH:
				// The pattern brush's size range starts at 10 and spans 61.5. It is drawn with its
				// texture and with white as the brush colour.
				attributeValue = 10f + prevRange * 61.5f;
				
				// With no pattern chosen yet, the default name gets the same 'pfb' prefix, so
				// Substring(3) below always yields a texture name.
				if (string.Empty == currentPatternIcon)
				{
					currentPatternIcon = "pfb" + defaultPatternBrushName;
				}
				
				string prefab = currentPatternIcon.Substring(3);
				paintSurface.SetupBrush(PaintBrushSurface.BrushType.Pattern, ResourcesPaintApp.instance.GetTexture(prefab), Color.white, attributeValue, 1f, true);
				break;
			case ePageObjectToolType.ERASERMEDIUM:
				attributeValue = 1.5f + prevRange * 61.5f;
				// The eraser is set up with grey, which the colour check above replaces on the
				// next tool switch.
				paintSurface.SetupBrush(PaintBrushSurface.BrushType.Eraser, null, Color.grey, attributeValue, 1f, true);
				break;
			// FILL sets up no brush. Its colour lives on currentTool and is handed to AddFloodFill
			// when the background is tapped.
			case ePageObjectToolType.FILL:
				currentTool.Colour = GUIBackgroundPanel.instance.FirstSwatchColour;
				menuBgPanel.SetToolIconColor(GUIBackgroundPanel.instance.FirstSwatchColour);
				break;
		}
		
		// GUI sides
		menuBgPanel.SetToolIcon(type);
		
		// Any icon left from a previous object selection is removed, since a tool and a selected
		// object are not active together.
		GUICameraIcons.instance.DestroyIcon();
	}
	
	// Create object at default position
	public PageObject CreatePageObject(string prefabName)
	{	
		// Instantiates a prefab under the PageObjects container, configures it by the type its
		// PageObject reports, selects it and records an undo snapshot. It returns null and creates
		// nothing when the current pack is disabled; a NULL pack skips the pack check.
		bool storeIntoUndoStack = true;
		if (eContentPack.NULL != currentContentPack)
		{
			
			if (ContentPackManager.instance.IsPackDisabled(currentContentPack))
				return null;
			
			ContentPackManager.instance.ActivateContentPack(currentContentPack);
		}
		
		Transform objTransform = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab(prefabName));
		if (null == objTransform)
		{
			UnityEngine.Debug.Log(prefabName + " not found!");
		}
			
		objTransform.parent = objectContainer.transform;
		
		PageObject pageObject = objTransform.GetComponent<PageObject>();
		switch (pageObject.Type)
		{
			case ePageObjectToolType.BACKGROUND:
				objTransform.name = "background" + Time.time;
				PageBackground pageBg = objTransform.GetComponent<PageBackground>();
				pageBg.ContentPack = currentContentPack;
				pageBg.Layer = 100f; // Set to last by default
				pageBg.texture = "PlainBgWhite";
				pageBg.color = Color.white;
				// Background and foreground objects are not put in the display lists. They are
				// tracked through the dummy fields that the background and foreground update
				// methods write to.
				backgroundDummyObject = pageBg;
				pageObject = pageBg;
				UnityEngine.Debug.Log("CREATING BACKGROUND OBJECT");
				break;
			case ePageObjectToolType.FOREGROUND:
				objTransform.name = "foreground" + Time.time;
				PageForeground pageFg = objTransform.GetComponent<PageForeground>();
				pageFg.ContentPack = currentContentPack;
				pageFg.Layer = 1f;
				pageFg.texture = prefabName;
				foregroundDummyObject = pageFg;
				pageObject = pageFg;
				UnityEngine.Debug.Log("CREATING FOREGROUND OBJECT");
				break;
			case ePageObjectToolType.SHAPE:
				objTransform.name = "shape" + Time.time;
				// Shapes and stamps start at scale 6 at a random spot with x in [-7, 7] and y in
				// [-3.5, 3.5].
				objTransform.localScale = new Vector3(6f, 6f, 6f);
				objTransform.position = new Vector3(UnityEngine.Random.Range(-7f, 7f), UnityEngine.Random.Range(-3.5f, 3.5f), 0f); // Bogus position to remove the grey highlight!
				PageShape pageShape = objTransform.GetComponent<PageShape>();
				pageShape.PrefabName = prefabName;
				pageShape.ContentPack = currentContentPack;
				pageShape.Layer = 1f;
				pageShape.Colour = Color.red;
				pageObject = pageShape;
				// Inserted at index 0, which RefreshLayerPositions gives layer 1, the opposite end
				// from the background's 100.
				pageObjectDisplayList.Insert(0, pageObject);
				// The size slider's range is set from this object's scale and its maximum scale
				// size.
				menuBgPanel.UpdateRangeByObjectSize(objTransform.localScale.x, pageObject.MaxScaleSize);
				break;
			case ePageObjectToolType.STAMP:
				objTransform.name = "stamp" + Time.time;
				UnityEngine.Debug.Log(objTransform.name);
				objTransform.localScale = new Vector3(6f, 6f, 6f);
				objTransform.position = new Vector3(UnityEngine.Random.Range(-7f, 7f), UnityEngine.Random.Range(-3.5f, 3.5f), 0f); // Bogus position to remove the grey highlight!
				PageStamp pageStamp = objTransform.GetComponent<PageStamp>();
				pageStamp.PrefabName = prefabName;
				pageStamp.ContentPack = currentContentPack;
				pageStamp.Layer = 1f;
				pageObject = pageStamp;
				pageObjectDisplayList.Insert(0, pageObject);
				menuBgPanel.UpdateRangeByObjectSize(objTransform.localScale.x, pageObject.MaxScaleSize);
				break;
			case ePageObjectToolType.TEXT:
				objTransform.name = "text" + Time.time;
				objTransform.position = new Vector3(UnityEngine.Random.Range(-7f, 7f), UnityEngine.Random.Range(-3.5f, 3.5f), 0f);
				PageText pageText = objTransform.GetComponent<PageText>();
				// Text objects carry no pack and sit at layer 0 in their own list, so
				// RefreshLayerPositions never renumbers them.
				pageText.ContentPack = eContentPack.NULL;
				pageText.Layer = 0f;
				pageObject = pageText;
				pageTextDisplayList.Insert(0, pageObject);
				// Text scale is multiplied by 5 before it feeds the size slider, the same factor
				// the touch handler uses when a text is selected.
				menuBgPanel.UpdateRangeByObjectSize(objTransform.localScale.x * 5f, pageObject.MaxScaleSize);
				break;
			default:
				// An unknown type is still added to the story and selected, but no undo snapshot
				// is taken for it.
				storeIntoUndoStack = false;
				UnityEngine.Debug.Log("Error: Object type not recognised!");
				break;
		}		
	
		// Renumbers layers after the insert so that every listed object has a distinct layer.
		RefreshLayerPositions();
		currentLayeredObject = pageObject;
		// The story must own the GameObject before the snapshot below, because SaveToUndoStack
		// serialises the story.
		story.AddObject(objTransform.gameObject);
		
		// Update Tool Properties
		menuBgPanel.SetToolIcon(ePageObjectToolType.NULL);
		
		// Create camera icon for object
		GUICameraIcons.instance.CreateIcon(currentLayeredObject.transform, currentGUIPanel.transform);
		
		if(storeIntoUndoStack)
			SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		
		return pageObject;
	}
	
	public PageText CreatePageText()
	{
		// Forces the GENERIC pack, so the text is gated by that pack rather than by whichever pack
		// was selected last. The cast assumes the 'pfbTextLabel' prefab carries a PageText.
		currentContentPack = eContentPack.GENERIC;
		return (PageText)CreatePageObject("pfbTextLabel");
	}
	
	/// <summary>
	/// Copies the selected shape or stamp onto the paint surface as a stamp, using its position,
	/// scale and rotation. With destroyObject set, the object is removed as well; otherwise it
	/// stays and a surface undo entry is added. Any other selection is only logged.
	/// </summary>
	public void StampPageObject(bool destroyObject)
	{
		if (null != currentLayeredObject)
		{			
			Transform trans = null;
			
			switch (currentLayeredObject.Type)
			{
				case ePageObjectToolType.SHAPE:
					// get transform properties from object
					PageShape pageShape = (PageShape)currentLayeredObject;
					trans = currentLayeredObject.transform;
					// The surface takes the angle in radians, running the other way: z = 90
					// degrees gives (360 - 90) * Deg2Rad, about 4.712. Shapes pass their own
					// colour, while stamps below are always drawn in white.
					paintSurface.AddStamp(trans.position.x, trans.position.y, trans.localScale.x, (360.0f - trans.eulerAngles.z) * Mathf.Deg2Rad, pageShape.PrefabName, pageShape.Colour, pageShape.IsFlippedHorizontally, pageShape.IsFlippedVertically, true);
				
					// DestroyCurrentPageObject records a combined PAGEOBJ_AND_PAINTSFC entry, so
					// one undo both removes the surface stamp and brings the object back from the
					// previous snapshot.
					if (destroyObject)
					{
						DestroyCurrentPageObject(true);
						// StampFeatureOff is raised here and once more inside
						// DestroyCurrentPageObject.
						if (StampFeatureOffEvent != null)
						{
							StampFeatureOffEvent();
						}
					}
					else
					{
						SaveToUndoStack(eUndoRedoOrigin.PAINTSURFACE);
					}
					break;
				case ePageObjectToolType.STAMP:
					// get transform properties from object
					PageStamp pageStamp = (PageStamp)currentLayeredObject;
					trans = currentLayeredObject.transform;
					paintSurface.AddStamp(trans.position.x, trans.position.y, trans.localScale.x, (360.0f - trans.eulerAngles.z) * Mathf.Deg2Rad, pageStamp.PrefabName, Color.white, pageStamp.IsFlippedHorizontally, pageStamp.IsFlippedVertically, true);
				
					if (destroyObject)
					{
						DestroyCurrentPageObject(true);
						if (StampFeatureOffEvent != null)
						{
							StampFeatureOffEvent();
						}
					}
					else
					{
						SaveToUndoStack(eUndoRedoOrigin.PAINTSURFACE);
					}
					break;
				default:
					UnityEngine.Debug.Log("STAMPING: NO SHAPE OR STAMP SELECTED");
					break;
			}
		}
	}
	
	/// <summary>
	/// Resets the picture to a blank white page. The background colour is set without an undo entry
	/// of its own, the surface is erased, and all page objects and page data are destroyed. New
	/// page data with a white background and an empty foreground is then displayed, one combined
	/// snapshot records the result, and the tools return to a GENERIC paintbrush.
	/// </summary>
	public void ClearPage()
	{		
		UpdateBackgroundColour(Color.white, false);
		paintSurface.AddEraseScreen(true);
		
		// If something is selected, this also pushes its own PAGEOBJECT snapshot before the lists
		// and the story are cleared.
		DestroyCurrentPageObject(false);
		pageObjectDisplayList.Clear();
		pageTextDisplayList.Clear();
		
		story.DestroyAllObjects(true);
		story.DestroyAllPageData();
		
		// Page data is rebuilt before DisplayPage(0), which reads it; the new ids use Time.time.
		story.AddPageData();
		
		sBackground backgroundData = new sBackground();
		backgroundData.id = "background" + Time.time;
		backgroundData.texture = "PlainBgWhite";
		backgroundData.color = Color.white;
		
		sForeground foregroundData = new sForeground();
		foregroundData.id = "foreground" + Time.time;
		foregroundData.texture = string.Empty;
		
		story.AddObjectData(backgroundData);
		story.AddObjectData(foregroundData);
		
		DisplayPage(0);
		
		// The snapshot covers objects and surface together, matching the erase added above.
		SaveToUndoStack(eUndoRedoOrigin.PAGEOBJ_AND_PAINTSFC);
		paintSurface.RedrawPicture(1f, 0);
		
		currentContentPack = eContentPack.GENERIC;
		currentContentPackBrushes = eContentPack.GENERIC;
		CreatePageTool(ePageObjectToolType.PAINTBRUSH);
	}
	
	/// <summary>
	/// Removes the selected object from whichever display list holds it (texts in one, everything
	/// else in the other), destroys it through the story, clears the selection and icon, and takes
	/// a snapshot. With no selection, nothing happens and no snapshot is taken.
	/// </summary>
	public void DestroyCurrentPageObject(bool isDestroyedAfterStamp)
	{
		if (null != currentLayeredObject)
		{
			if (currentLayeredObject.Type != ePageObjectToolType.TEXT)
			{
				pageObjectDisplayList.Remove(currentLayeredObject);
			}
			else
			{
				pageTextDisplayList.Remove(currentLayeredObject);
			}
			
			story.DestroyObject(currentLayeredObject.gameObject);
			GUICameraIcons.instance.DestroyIcon();
			currentLayeredObject = null;
			currentObjectTouched = null;
			
			// After a stamp, the entry must also undo the surface stamp, hence the combined
			// origin.
			if (isDestroyedAfterStamp)
			{
				SaveToUndoStack(eUndoRedoOrigin.PAGEOBJ_AND_PAINTSFC);
			}
			else
			{
				SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
			}
			if (StampFeatureOffEvent != null)
			{
				StampFeatureOffEvent();
			}
		}
	}

	/// <summary>
	/// Swaps the selected object with its neighbour at the next index. Example: in [A, B, C] with B
	/// selected, the list becomes [A, C, B], and after renumbering B has layer 3 and C layer 2.
	/// Texts are not in this list, so selecting one reaches the not-found branch.
	/// </summary>
	public void MoveObjectBack()
	{
		if (!currentLayeredObject)
		{
			return;
		}
		
		int index = pageObjectDisplayList.IndexOf(currentLayeredObject);
		if (-1 == index)
		{
			UnityEngine.Debug.Log("Error: pageObject script not found in list!");
			return;
		}
		
		// Already last in the list: nothing changes and no snapshot is taken.
		if ((index + 1) >= pageObjectDisplayList.Count)
		{
			return;
		}
		
		PageObject objPrev = (PageObject)pageObjectDisplayList[index + 1];
		pageObjectDisplayList[index + 1] = currentLayeredObject;
		pageObjectDisplayList[index] = objPrev;
		
		RefreshLayerPositions();
		SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
	}
	
	/// <summary>
	/// Mirror of MoveObjectBack, moving toward index 0: with [A, B, C] and B selected, the list
	/// becomes [B, A, C].
	/// </summary>
	public void MoveObjectForward()
	{
		if (!currentLayeredObject)
		{
			return;
		}
		
		int index = pageObjectDisplayList.IndexOf(currentLayeredObject);
		if (-1 == index)
		{
			UnityEngine.Debug.Log("Error: object not found in list!");
			return;
		}
		
		// Already first in the list: nothing changes and no snapshot is taken.
		if ((index - 1) < 0)
		{
			return;
		}
		
		PageObject objPrev = (PageObject)pageObjectDisplayList[index - 1];
		pageObjectDisplayList[index - 1] = currentLayeredObject;
		pageObjectDisplayList[index] = objPrev;
		
		RefreshLayerPositions();
		SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
	}
		
	/// <summary>
	/// Needs a selection, because a null currentLayeredObject throws here. Only shapes and stamps
	/// are flipped and snapshotted; texts are left as they are.
	/// </summary>
	public void FlipObjectHorizontally()
	{
		if (currentLayeredObject.Type == ePageObjectToolType.SHAPE)
		{
			PageShape o = (PageShape)currentLayeredObject;
			o.FlipHorizontally();
			SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		}
		else if (currentLayeredObject.Type == ePageObjectToolType.STAMP)
		{
			PageStamp o = (PageStamp)currentLayeredObject;
			o.FlipHorizontally();
			SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		}
	}
	
	/// <summary>
	/// Same rules as FlipObjectHorizontally, on the vertical axis.
	/// </summary>
	public void FlipObjectVertically()
	{
		if (currentLayeredObject.Type == ePageObjectToolType.SHAPE)
		{
			PageShape o = (PageShape)currentLayeredObject;
			o.FlipVertically();
			SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		}
		else if (currentLayeredObject.Type == ePageObjectToolType.STAMP)
		{
			PageStamp o = (PageStamp)currentLayeredObject;
			o.FlipVertically();
			SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		}
	}

	// ***** PRIVATE STUFF ***** //
	
	private const int MAX_PAGE_OBJECTS = 50;
	/// <summary>
	/// Both limits only set the initial ArrayList capacity in Awake. The lists grow past them, and
	/// nothing counts against them.
	/// </summary>
	private const int MAX_TEXT_OBJECTS = 50;
	
	/// <summary>
	/// This value is what gets stored for the disk panel's delay message, and the time check in
	/// Update compares the seconds since the last upload against it, as the galleries do.
	/// </summary>
	private const int MIN_MINUTES_BETWEEN_UPLOADS = 3;
	
	/// <summary>
	/// Seconds each story page stays up before Update moves on, unless a longer page audio clip
	/// extends it.
	/// </summary>
	private const float STORY_PAGE_VIEW_DURATION = 6.0f;
	
	/// <summary>
	/// Starts in NORMAL_MODE; only OnZoomModeEvent changes it.
	/// </summary>
	private ePaintAppState currentPaintAppState = ePaintAppState.NORMAL_MODE;
	private eGUIButtonState currentGUIState = eGUIButtonState.NORMAL;
	
	/// <summary>
	/// Set by panels through CurrentGUIPanel. Help switching, icon creation and the text-field
	/// update all read it.
	/// </summary>
	private GUIPanel currentGUIPanel;
	
	// PaintSurface
	private PaintBrushSurface paintSurface;
	
	// Tools
	private PageObject currentLayeredObject;
	/// <summary>
	/// The object under the current press. It gets OnDeselectEvent and is cleared on tap or
	/// release, while currentLayeredObject keeps the selection after the finger lifts.
	/// </summary>
	private PageObject currentObjectTouched;
	private PageTool currentTool;
	private eContentPack currentContentPack;
	private eContentPack currentContentPackBrushes;
	/// <summary>
	/// Empty until a pattern is chosen; CreatePageTool then falls back to defaultPatternBrushName.
	/// </summary>
	private string currentPatternIcon = string.Empty;
	
	// Drawing things
	private Story story;
	/// <summary>
	/// Shapes and stamps in layering order, where RefreshLayerPositions gives index i the layer 1 +
	/// i. Texts live in pageTextDisplayList and keep their own layer.
	/// </summary>
	private ArrayList pageObjectDisplayList;
	private ArrayList pageTextDisplayList;
	/// <summary>
	/// The page's background and foreground components, set when one is created or displayed and
	/// written by the background and foreground update methods.
	/// </summary>
	private PageBackground backgroundDummyObject;
	private PageForeground foregroundDummyObject;
	
	// Layering constraints
	private float layerOffset = 1f;
	
	// Object linking
	private GameObject objectContainer;
	/// <summary>
	/// Text labels whose collider DisplayObject removed. UpdateTextLabelsWithColliders adds
	/// colliders back 0.1 s after the page is shown and then empties the list.
	/// </summary>
	private List<Transform> textLabelsNeedingColliders;
	
	// State Checks
	private bool isDrawing;
	
	/// <summary>
	/// The four view flags are set only in Start from the launch mode, and OnChangeFromViewToEdit
	/// clears isViewingPicture. While any of them is set, a press never selects or paints.
	/// </summary>
	private bool isViewingPicture;
	private bool isViewingCommunityPicture;
	
	private bool isViewingStory;
	private bool isViewingCommunityStory;
	
	/// <summary>
	/// Flipped by each plain tap in view modes, bringing in the back and action panels or
	/// dismissing them.
	/// </summary>
	private bool isDisplayingViewingPanels;
	
	private bool wasCameraZoomed;
	
	/// <summary>
	/// Set by a drag while viewing a story and consumed by StoryDisplayNextPage, which resets it.
	/// </summary>
	private bool isPageSwiped;
	/// <summary>
	/// 1 for the next page and -1 for the previous one, chosen on release from the sign of the
	/// drag's x delta.
	/// </summary>
	private int pageSwipeDirection;
	
	private bool isCommentsOrRatingsActive;
	
	// Current Story
	private int storyPageIndex = -1;
	/// <summary>
	/// storyPageIndex starts at -1, so the first advance shows item 0. The timer field starts at 0,
	/// so in story view Update advances on its very first frame.
	/// </summary>
	private FSItemList storyPageList;
	private float storyPageViewTimer;
	
	// Current Local Picture(s) for upload
	private FSItemList localPicListForUploading;
	
	// Pic Upload Management
	private bool isPictureToBeUploaded;
	/// <summary>
	/// The upload flags form a small state machine run by Update. isPictureToBeUploaded polls an
	/// upload and isCheckingLastUploadTime polls the last-upload-time query, and each hands over to
	/// the other by clearing its own flag and setting the next.
	/// </summary>
	private bool isCheckingLastUploadTime;
	private bool isUploadingToFacebook;
	
	// Append to story via story path detection
	private FSItemList chainedStoryList;
	/// <summary>
	/// Set by SavePicture when a new picture belongs to a chained story. Update then polls
	/// chainedStoryList and schedules the exit when it completes.
	/// </summary>
	private bool isUploadingToChainedStory;
	
	// Facebook stuff
	private string lastFacebookComment = string.Empty;

	// Screenshots taken
	private string screenshotName = string.Empty;
	
	// Gui State things
	private bool isGuiHelpOn = false;		

	// Undo stack
	private Stack<sUndoRedoData> undosMaster = new Stack<sUndoRedoData>();
	private Stack<sUndoRedoData> redosMaster = new Stack<sUndoRedoData>();
	
	/// <summary>
	/// Page-object XML snapshots, pushed only for PAGEOBJECT and PAGEOBJ_AND_PAINTSFC entries. The
	/// top is the current state, and an undo re-displays the one below it.
	/// </summary>
	private Stack<string> undosPageObjects = new Stack<string>();
	private Stack<string> redosPageObjects = new Stack<string>();
	
	// Undo/Redo - Patterned Brush only
	private Stack<string> undosPatternedBrushes = new Stack<string>();
	/// <summary>
	/// Pattern names are pushed when a pattern stroke starts and popped in step with pattern-brush
	/// undos, so undo and redo can restore which pattern was in use.
	/// </summary>
	private Stack<string> redosPatternedBrushes = new Stack<string>();

	// Delayed gui cam create icon
	private bool isDelayedGUICamCreateIconOn = false;
	
	private string defaultPatternBrushName = "Brush_Bubbles";
			
	private void Awake()
	{
		// Collections are built here, before any Start runs in the scene, so other components may
		// call into the instance from their own Start.
		instance					= this;
		
		pageObjectDisplayList		= new ArrayList(MAX_PAGE_OBJECTS);
		pageTextDisplayList			= new ArrayList(MAX_TEXT_OBJECTS);
		
		textLabelsNeedingColliders 	= new List<Transform>();
		
		undosMaster					= new Stack<sUndoRedoData>();
		redosMaster					= new Stack<sUndoRedoData>();
		
		undosPageObjects 			= new Stack<string>();
		redosPageObjects 			= new Stack<string>();
		
		undosPatternedBrushes		= new Stack<string>();
		redosPatternedBrushes		= new Stack<string>();
		
		localPicListForUploading 	= new FSItemList();
		
		// Only the landscape orientations may be auto-rotated to.
		Screen.autorotateToPortrait 				= false;
		Screen.autorotateToPortraitUpsideDown 		= false;
		Screen.autorotateToLandscapeLeft 			= true;
		Screen.autorotateToLandscapeRight			= true;
	}
	
	void OnDisable()
	{
		// Pairs with the subscription made in Start. The event is static, so without this the
		// handler would stay attached after the component goes away.
		BackPanelPaintApp.BackPanelTriggered -= OnExitEvent;
	}
	                                                
	// Use this for initialization
	void Start ()
	{
		// Input starts blocked. The Invoke at the end of Start unblocks it after 0.5 s, once the
		// page has been set up.
		OnBlockAllGuiInputEvent();
		
		if (tutorialState == eTutorialsState.ON)
		{
			tutorialPointer.Hide(false);
		}
		else
		{
			tutorialPointer.Hide(true);
		}
		
		// Any value other than 1, including a missing key, which reads as 0, mutes audio.
		if (PlayerPrefs.GetInt("SoundOn") == 1)
		{
			AudioListener.volume = 1f;
		}
		else
		{
			AudioListener.volume = 0f;
		}
		
		BackPanelPaintApp.BackPanelTriggered += OnExitEvent;
		
		TextManager.LoadLanguage("English");
		
		currentGUIState = eGUIButtonState.NORMAL;
		
		Invoke("DeactivateToolbarButtons", 0.2f);
		
		// Page objects are parented to the scene's 'PageObjects' object, and a new 'Story'
		// GameObject is created to hold the Story component.
		objectContainer = GameObject.Find("PageObjects");
		GameObject tempObj = new GameObject("Story");
		story = tempObj.AddComponent<Story>();
		
		GameObject paintSC = GameObject.Find("PaintSurfaceCamera"); 
		if (paintSC)
		{
			paintSurface = paintSC.GetComponent<PaintBrushSurface>();
			// Painting starts disabled. It is enabled only while a touch that hit the background
			// is drawing.
			paintSurface.EnableInput(false);
		}
		else
		{
			UnityEngine.Debug.Log("Error: Couldn't find paint surface camera - no paint surface or thumbnail renderer referenced.");
		}
		
		isViewingPicture = false;
		isViewingCommunityPicture = false;
		
		isViewingStory = false;
		isViewingCommunityStory = false;
		
		isDisplayingViewingPanels = false;
		
		isDelayedGUICamCreateIconOn = false;
		
		isPictureToBeUploaded = false;
		isCheckingLastUploadTime = false;
		
		currentContentPack = eContentPack.NULL;
		currentContentPackBrushes = eContentPack.NULL;
		
		currentTool = new PageTool();
				
		// The launch mode comes from PlayerPrefs. View modes only load the picture. Edit modes
		// also set up the paintbrush, route non-UI hits to the surface, hide the back panel and
		// bring in the tool panels.
		switch(PlayerPrefs.GetInt("PaintAppMode"))
		{
			case (int)ePaintMode.VIEW_PICTURE:
				UnityEngine.Debug.Log("PAINT MODE: VIEW_PICTURE");
				isViewingPicture = true;
				
				// Load picture based on selected item in projects panel
				paintSurface.LoadPicture(PlayerPrefs.GetString("CurrentPictureGUID"));
				break;
			case (int)ePaintMode.VIEW_COMMUNITY_PICTURE:
				UnityEngine.Debug.Log("PAINT MODE: VIEW_COMMUNITY_PICTURE");
				isViewingCommunityPicture = true;
				
				// Load picture based on selected item in community panel
				paintSurface.LoadPicture(PlayerPrefs.GetString("CurrentPictureGUID"));
				break;
			// EDIT_STORY_PAGE shares this setup but loads from StoryEditorPageGUID.
			case (int)ePaintMode.EDIT_CURRENT_PICTURE:
			case (int)ePaintMode.EDIT_STORY_PAGE:
				UnityEngine.Debug.Log("PAINT MODE: EDIT_CURRENT_PICTURE");
				
				// Load picture based on selected item in projects panel
				if ((int)ePaintMode.EDIT_CURRENT_PICTURE == PlayerPrefs.GetInt("PaintAppMode"))
					paintSurface.LoadPicture(PlayerPrefs.GetString("CurrentPictureGUID"));
				else
					paintSurface.LoadPicture(PlayerPrefs.GetString("StoryEditorPageGUID"));
				
				CreatePageTool(ePageObjectToolType.PAINTBRUSH);
				UIManager.instance.AddNonUIHitDelegate(paintSurface.UpdateInputDelegate);
				backPanelManager.gameObject.SetActive(false);
				
				menuPanelManager.BringIn("ToolsMenu");
				menuBgPanelManager.BringIn("BackgroundPanel");
				
				break;
			case (int)ePaintMode.EDIT_NEW_PICTURE:
			case (int)ePaintMode.EDIT_NEW_STORY_PAGE:
				UnityEngine.Debug.Log("PAINT MODE: EDIT_NEW_PICTURE or EDIT_NEW_STORY_PAGE");
				UIManager.instance.AddNonUIHitDelegate(paintSurface.UpdateInputDelegate);
				backPanelManager.gameObject.SetActive(false);
				
				menuPanelManager.BringIn("ToolsMenu");
				menuBgPanelManager.BringIn("BackgroundPanel");
				
				CreatePageTool(ePageObjectToolType.PAINTBRUSH);
				break;
			case (int)ePaintMode.VIEW_STORY:
				UnityEngine.Debug.Log("PAINT MODE: VIEW_STORY");
				isViewingStory = true;
				
				storyPageList = new FSItemList();
				storyPageList.Load_Local_Story(PlayerPrefs.GetString("CurrentStoryGUID"));
				storyPageIndex = -1;
				break;
			case (int)ePaintMode.VIEW_COMMUNITY_STORY:
				UnityEngine.Debug.Log("PAINT MODE: VIEW_COMMUNITY_STORY: " + PlayerPrefs.GetString("CurrentStoryGUID"));
				isViewingCommunityStory = true;
				
				storyPageList = new FSItemList();
				storyPageList.Load_Local_Story(PlayerPrefs.GetString("CurrentStoryGUID"));
				storyPageIndex = -1;
				break;
			default:
				UnityEngine.Debug.Log("WARNING: PAINT MODE NOT RECOGNISED!");
				break;
		}
		
		// Input is switched off again after the mode setup, whatever the mode.
		paintSurface.EnableInput(false);
		
		// Story view modes skip this block, because StoryDisplayNextPage loads each page's XML
		// itself. Other modes either import the saved XML or, for new pictures and new story
		// pages, build blank page data.
		if ((int)ePaintMode.VIEW_STORY != PlayerPrefs.GetInt("PaintAppMode") && (int)ePaintMode.VIEW_COMMUNITY_STORY != PlayerPrefs.GetInt("PaintAppMode"))
		{	
			if ((int)ePaintMode.EDIT_NEW_PICTURE != PlayerPrefs.GetInt("PaintAppMode") && (int)ePaintMode.EDIT_NEW_STORY_PAGE != PlayerPrefs.GetInt("PaintAppMode"))
			{
				string pictureGUID = string.Empty;
				if ((int)ePaintMode.EDIT_STORY_PAGE == PlayerPrefs.GetInt("PaintAppMode"))
				{
					// If in EDIT_STORY_PAGE mode
					pictureGUID = PlayerPrefs.GetString("StoryEditorPageGUID");
				}
				else
				{
					// If in VIEW_PICTURE, VIEW_COMMUNITY_PICTURE, EDIT_CURRENT_PICTURE
					pictureGUID = PlayerPrefs.GetString("CurrentPictureGUID");
				}
				
				string path = string.Empty;
				if (Application.isEditor ||
					Application.platform == RuntimePlatform.WindowsPlayer	||
					Application.platform == RuntimePlatform.Android			||
					Application.platform == RuntimePlatform.OSXPlayer		||
					Application.platform == RuntimePlatform.OSXEditor)
				{
					// The editor and the desktop or Android players keep files in
					// persistentDataPath, and every other platform uses the documents path from
					// SharedScripts. The same split recurs in every path built below.
					path = Application.persistentDataPath + "/" + pictureGUID + ".xml";
				}
				else
				{
					path = SharedScripts.instance.GetiPhoneDocumentsPath();
					path = path + "/" + pictureGUID + ".xml";
				}

				// ImportXML only logs a missing file and leaves the page data as it was.
				ImportXML(path);
			}
			else
			{
				// Create a blank for story page editing
				story.DestroyAllPageData();
				story.AddPageData();
				
				sBackground background = new sBackground();
				background.id = "background" + Time.time;
				background.texture = "PlainBgWhite";
				background.color = Color.white;
				
				sForeground foreground = new sForeground();
				foreground.id = "foreground" + Time.time;
				foreground.texture = string.Empty;
				
				story.AddObjectData(background);
				story.AddObjectData(foreground);
			}
			
			// Runs whether the data was imported, built blank or left empty; DisplayPage logs and
			// returns when there is no data.
			DisplayPage(0);
			
			// Add an undo state for a blank screen when just opening a picture for viewing - this way, nothing undo-able comes into play
			if ((int)ePaintMode.VIEW_PICTURE != PlayerPrefs.GetInt("PaintAppMode") && (int)ePaintMode.VIEW_COMMUNITY_PICTURE != PlayerPrefs.GetInt("PaintAppMode"))
			{
				// Edit modes get a base snapshot. UndoAction never pops the last entry, so this
				// state cannot be undone, and the undo button is turned off right after
				// SaveToUndoStack turned it on.
				SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
				if (UndoOffEvent != null)
				{
					UndoOffEvent();
				}
			}
		}
		
		// Reset the picture changed flag
		PlayerPrefs.SetInt("PaintAppPictureHasChanged", 0);
		
		// Packs are reset to GENERIC after loading; the loaded page's own packs were already
		// activated during parsing and display.
		instance.CurrentContentPack = eContentPack.GENERIC;
		instance.CurrentContentPackBrushes = eContentPack.GENERIC;
		Invoke("OnResetAllGuiInputEvent", 0.5f);
	}
	
	/// <summary>
	/// Stops any page audio and loads the 'Loading' scene with 'MainMenu' stored as its target.
	/// </summary>
	public void OnExitEvent()
	{
		if (audio.isPlaying)
		{
			audio.Stop();
		}
		
		PlayerPrefs.SetString("LoadingSceneTarget", "MainMenu");
		Application.LoadLevel("Loading");
	}
	
	void DelayedGUICamCreateIcon()
	{
		// Runs 0.05 s after a new object is selected by touch. While the flag is set,
		// ManageNonEZGUITouches ignores press and drag events.
		GUICameraIcons.instance.CreateIcon(currentLayeredObject.transform, currentGUIPanel.transform);
		isDelayedGUICamCreateIconOn = false;
	}
	
	// Touch inputs that aren't from the UIManager
	void ManageNonEZGUITouches(POINTER_INFO ptr)
	{
		// Entry point for touches the UI did not handle, registered by OnResetAllGuiInputEvent.
		// Zoom mode ignores them all.
		if (ePaintAppState.ZOOM_MODE == currentPaintAppState)
		{
			return;
		}
		
		// While the UI holds an input lock, a tap or release in edit modes only ends drawing and
		// drops the touched object. View modes fall through, so their tap handling below still
		// runs.
		if (0 != UIManager.instance.InputLockCount)
		{
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ||
				ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
			{
				if (!isViewingPicture && !isViewingCommunityPicture && !isViewingStory && !isViewingCommunityStory)
				{
					isDrawing = false;
					if (null != currentObjectTouched)
					{
						currentObjectTouched.OnDeselectEvent();
						currentObjectTouched = null;
					}
					
					paintSurface.EnableInput(false);
					return;
				}
			}
		}

		// While a delayed icon is pending, press and drag are ignored; tap and release below are
		// still handled.
		if (!isDelayedGUICamCreateIconOn)
		{
			// A press with no object held is resolved by the hit's name. 'background' means
			// painting with the current tool, 'guiIcon' changes no selection, and anything else
			// must carry a PageObject and becomes the selection.
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS && null == currentObjectTouched)
			{
				if (isViewingPicture || isViewingCommunityPicture || isViewingStory || isViewingCommunityStory)
				{ return; }

				if ("background" != ptr.hitInfo.transform.name)
				{
					if ("guiIcon" != ptr.hitInfo.transform.name)
					{
						PageObject pageObject = ptr.hitInfo.transform.GetComponent<PageObject>();
						pageObject.OnSelectEvent();
						
						// Only call if user has selected a new page-object type
						if (pageObject != currentLayeredObject)
						{
							menuBgPanel.SetToolIcon(ePageObjectToolType.NULL);
							GUICameraIcons.instance.DestroyIcon();
							// The icon is destroyed and recreated a moment later rather than
							// moved. A previously selected text is released, which raises
							// PageObjectReleasedEvent.
							Invoke("DelayedGUICamCreateIcon", 0.05f);
							
							isDelayedGUICamCreateIconOn = true;
									
							if (null != currentLayeredObject && ePageObjectToolType.TEXT == currentLayeredObject.Type)
							{
								ReleaseCurrentPageObject();
							}
						}
										
						currentObjectTouched = pageObject;
									
						// Set currently active layered object
						currentLayeredObject = pageObject;
									
						// A properties panel is brought in only if a panel is already on show.
						// Shapes and stamps switch the stamp feature on, and texts switch it off.
						switch (currentLayeredObject.Type)
						{
							case ePageObjectToolType.SHAPE:
								if (GUIPanel.IsPanelOnShow)
								{
									menuPanelManager.BringIn("ShapesProperties");
								}
								if (StampFeatureOnEvent != null)
								{
									StampFeatureOnEvent();
								}
								break;
							case ePageObjectToolType.STAMP:
								if (GUIPanel.IsPanelOnShow)
								{
									menuPanelManager.BringIn("StampsProperties");
								}
								if (StampFeatureOnEvent != null)
								{
									StampFeatureOnEvent();
								}
								break;
							case ePageObjectToolType.TEXT:
								if (GUIPanel.IsPanelOnShow)
								{
									menuPanelManager.BringIn("TextProperties");
								}
								if (StampFeatureOffEvent != null)
								{
									StampFeatureOffEvent();
								}
								break;
						}
	
						// Texts feed the slider with their scale times 5 and a fixed maximum,
						// matching the factor CreatePageObject uses.
						if (currentLayeredObject.Type != ePageObjectToolType.TEXT)
						{
							menuBgPanel.UpdateRangeByObjectSize(pageObject.transform.localScale.x, pageObject.MaxScaleSize);
						}
						else
						{
							menuBgPanel.UpdateRangeByObjectSize(pageObject.transform.localScale.x * 5f, eStampMaxScale.A_TWO_BY_TWO_GRID_TEXTURE_15);
						}
						
						// Update the text-object panel if it is active and has selected a text object
						if (currentLayeredObject.Type == ePageObjectToolType.TEXT && currentGUIPanel is TextPropertiesPanel)
						{
							TextPropertiesPanel guiPanel = (TextPropertiesPanel)currentGUIPanel;
							guiPanel.UpdateTextField((PageText)currentLayeredObject);
						}
					}
					
					// Selecting never starts a stroke, so the surface stays off.
					paintSurface.EnableInput(false);
				}
				else
				{
					// Release any currently selected objects
					ReleaseCurrentPageObject();
					if (StampFeatureOffEvent != null)
					{
						StampFeatureOffEvent();
					}
					
					// Get tool and set up the paintsurface
					if (null != currentGUIPanel)
					{
						menuBgPanel.SetToolIcon(currentTool.Type);
						GUICameraIcons.instance.FlagIconToBeDestroyed();
					}
					
					// With a NULL tool type, a background touch only releases the selection.
					if (ePageObjectToolType.NULL != currentTool.Type)
					{
						switch(currentTool.Type)
						{
							case ePageObjectToolType.FILL:
								// FILL acts once on press. The screen point is converted into
								// world space through the page-object camera and filled there with
								// currentTool.Colour, with 32 passed as given. No stroke starts.
								Vector3 pos = pageObjectCamera.ScreenToWorldPoint(Input.mousePosition);
								paintSurface.AddFloodFill(pos.x, pos.y, currentTool.Colour, 32);
								SaveToUndoStack(eUndoRedoOrigin.PAINTSFC_FLOODFILL);
								break;
							default:
								// Colour panels and the ColorFunction key are set only while a
								// panel is on show; painting is enabled either way.
								if (GUIPanel.IsPanelOnShow)
								{
									switch(currentTool.Type)
									{
										case ePageObjectToolType.CHALK:
											PlayerPrefs.SetString("ColorFunction", "PensBrushes");
											menuPanelManager.BringIn("ColoursFeltPen");
											break;
										case ePageObjectToolType.PAINTBRUSH:
											PlayerPrefs.SetString("ColorFunction", "PensBrushes");
											menuPanelManager.BringIn("Colours");
											break;
										case ePageObjectToolType.PEN:
											PlayerPrefs.SetString("ColorFunction", "PensBrushes");
											menuPanelManager.BringIn("ColoursPen");
											break;
										case ePageObjectToolType.PENCIL:
											PlayerPrefs.SetString("ColorFunction", "PensBrushes");
											menuPanelManager.BringIn("ColoursPencil");
											break;
										case ePageObjectToolType.CRAYON:
											PlayerPrefs.SetString("ColorFunction", "PensBrushes");
											menuPanelManager.BringIn("ColoursCrayon");
											break;
										case ePageObjectToolType.PATTERNBRUSH:

											// A disabled brush pack cancels the stroke: a help
											// popup is shown, the brush pack is reset to NULL, and
											// the tool falls back to the paintbrush before
											// anything is pushed.
											if (ContentPackManager.instance.IsPackDisabled(currentContentPackBrushes))
											{
												OnShowHelpOkEvent(TextManager.GetText("MSG_PAINTAPP_PATTERN_BRUSH_LOCKED"));
												currentContentPackBrushes = eContentPack.NULL;
												CreatePageTool(ePageObjectToolType.PAINTBRUSH);
												return;
											}
											
											// The pattern in use is pushed at each stroke start
											// for UndoAction to pop, and pattern redo history is
											// dropped. This is reached only while a panel is on
											// show, so strokes made with the panel hidden push
											// nothing here.
											undosPatternedBrushes.Push(currentPatternIcon);
											ContentPackManager.instance.ActivateContentPack(eContentPack.GENERIC);
											if (redosPatternedBrushes.Count > 0)
											{
												redosPatternedBrushes.Clear();
											}
											break;
										case ePageObjectToolType.FILL:
											PlayerPrefs.SetString("ColorFunction", "FloodFill");
											menuPanelManager.BringIn("ColoursFloodFill");
											break;
									}
								}
								
								// Map brush radius to menu radius according to tool type
								menuBgPanel.UpdateRangeByBrushSize(paintSurface.BrushRadius, currentTool.Type);
								
								// Painting stays on until Update sees the mouse button or all
								// touches lift, or a tap or release here turns it off.
								paintSurface.EnableInput(true);
								isDrawing = true;
								break;
						}
					}				
				}				
			}
			else if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
			{
				// A drag counts as a swipe only in story view; the page change happens on release.
				if (isViewingStory || isViewingCommunityStory)
				{
					isPageSwiped = true;
				}
			}
		}
		
		// In view modes a tap or release either finishes a swipe or toggles the panels. In edit
		// modes it ends drawing and deselects.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			if (isViewingPicture || isViewingCommunityPicture || isViewingStory || isViewingCommunityStory)
			{
				if (isPageSwiped)
				{
					// Example: a drag with inputDelta.x = 40 sets direction -1, the previous page,
					// while x = -40 or 0 sets 1, the next page. Zeroing the timer makes Update
					// call StoryDisplayNextPage on the next frame in story view.
					Vector2 swipeDelta = ptr.inputDelta;
					if (swipeDelta.x > 0f)
					{
						pageSwipeDirection = -1;
					}
					else
					{
						pageSwipeDirection = 1;
					}
					
					storyPageViewTimer = 0f;
				}
				else
				{
					if (isViewingPicture || isViewingStory)
					{
						// The user's own pictures and stories show the edit, upload and delete
						// panel, and community items show the comments and ratings panel. The next
						// plain tap dismisses both panels.
						if (!isDisplayingViewingPanels)
						{
							backPanelManager.BringIn("BackPanel");
							menuPanelManager.BringIn("EditUploadDelete");
						}
						else
						{
							backPanelManager.Dismiss();
							menuPanelManager.Dismiss();
						}
						
						isDisplayingViewingPanels = !isDisplayingViewingPanels;
					}
					else if (isViewingCommunityPicture || isViewingCommunityStory)
					{
						if (!isDisplayingViewingPanels)
						{
							backPanelManager.BringIn("BackPanel");
							menuPanelManager.BringIn("CommentsRatings");
						}
						else
						{
							backPanelManager.Dismiss();
							menuPanelManager.Dismiss();
						}
						
						isDisplayingViewingPanels = !isDisplayingViewingPanels;
					}
				}
			}
			else
			{
				isDrawing = false;
				if (null != currentObjectTouched)
				{
					currentObjectTouched.OnDeselectEvent();
					currentObjectTouched = null;
				}
				
				paintSurface.EnableInput(false);
			}
		}
	}
	
	/// <summary>
	/// Re-enables the camera that OnShowHelpOkEvent switched off.
	/// </summary>
	void EnableGuiIconCamera()
	{
		guiIconsCamera.enabled = true;
	}
	                             
	// Update is called once per frame
	void Update ()
	{
		// The tutorial pointer moves every frame. Only one branch of the chain below runs per
		// frame, in this priority: drawing, local story, community story, upload, chained upload,
		// upload-time check, the isUploadingToFacebook wait, then desktop key gestures.
		UpdateTutorialPointer();

		// Allow user to drag objects away if painting is done
		if (isDrawing)
		{
			// On mouse platforms the stroke ends when the button is released; elsewhere it ends
			// once no touches remain.
			if (Application.isEditor ||
					Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.Android ||
					Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.OSXEditor)
			{
				if (Input.GetMouseButtonUp(0))
				{
					paintSurface.EnableInput(false);
					isDrawing = false;
				}
			}
			else
			{
				if (0 == Input.touchCount)
				{
					paintSurface.EnableInput(false);
					isDrawing = false;
				}
			}
		}
		else if (isViewingStory)
		{
			storyPageViewTimer -= Time.deltaTime;
			if (storyPageViewTimer <= 0.0f)
			{
				StoryDisplayNextPage();
			}
		}
		else if (isViewingCommunityStory)
		{
			// Comments or ratings being open freezes the community story's timer.
			if (isCommentsOrRatingsActive)
			{
				return;
			}
			
			storyPageViewTimer -= Time.deltaTime;
			if (storyPageViewTimer <= 0.0f)
			{
				StoryDisplayNextPage();
			}
		}
		else if (isPictureToBeUploaded)
		{
			// UpdateLoad advances the upload by one step per frame until IsLoadComplete reports
			// true.
			localPicListForUploading.UpdateLoad();
			
			if (localPicListForUploading.IsLoadComplete())
			{
				if (localPicListForUploading.IsLoadCompleteWithError())
				{
					switch(localPicListForUploading.GetLastErrorCode())
					{
						// An already-uploaded picture moves on to the last-upload-time check
						// instead of failing, and the early return keeps the panels hidden.
						case eFSErrorCode.WebUpload_AlreadyUploaded:
							UnityEngine.Debug.Log("Doodle already uploaded: " + localPicListForUploading.GetLastErrorCode() + " ... checking last time uploaded.");
							
							localPicListForUploading.StartCheckingLastUploadTime();
							isCheckingLastUploadTime = true;
							isPictureToBeUploaded = false;
							return;
						// Reaching the submission limit, like any other error, shows the generic
						// try-again message.
						case eFSErrorCode.WebUpload_ReachedSubmissionLimit:
							UnityEngine.Debug.Log("Reached submission limit: " + localPicListForUploading.GetLastErrorCode());
							break;
					}
					PopupManager.instance.ShowMessageOk(null, TextManager.GetText("MSG_TRY_AGAIN"));
				}
				
				UnityEngine.Debug.Log("PaintAppManager: Upload to community complete");
				
				// Bring back background tools
				menuBgPanelManager.BringIn("BackgroundPanel");
				// Once the upload is over, with or without an error, the tool panels and input
				// come back, and the camera is zoomed again if the upload flow unzoomed it.
				menuPanelManager.BringIn("DiskFunctions");
				OnResetAllGuiInputEvent();
				if (wasCameraZoomed)
				{
					MainCamera.instance.DoubleTapZoomCamera();
					wasCameraZoomed = false;
				}
				isPictureToBeUploaded = false;
			}
		}
		else if (isUploadingToChainedStory)
		{
			chainedStoryList.UpdateLoad();
			if (chainedStoryList.IsLoadComplete())
			{
				if (chainedStoryList.IsLoadCompleteWithError())
				{
					switch (chainedStoryList.GetLastErrorCode())
					{
						// On the already-uploaded error this branch returns without scheduling the
						// exit, so the scene stays open. Every other outcome falls through to the
						// exit below.
						case eFSErrorCode.WebUpload_AlreadyUploaded:
							UnityEngine.Debug.Log("Doodle already uploaded: " + localPicListForUploading.GetLastErrorCode() + " ... checking last time uploaded.");
							isUploadingToChainedStory = false;
							isPictureToBeUploaded = false;
							return;
						case eFSErrorCode.WebUpload_ReachedSubmissionLimit:
							UnityEngine.Debug.Log("Reached submission limit: " + localPicListForUploading.GetLastErrorCode());
							isUploadingToChainedStory = false;
							isPictureToBeUploaded = false;
							break;		
					}
				}
				
				UnityEngine.Debug.Log("PaintAppManager: Upload to chained story complete");
				isUploadingToChainedStory = false;
				// The scene is left 0.5 s after the chained upload finishes.
				Invoke("OnExitEvent", 0.5f);
			}
		}
		else if (isCheckingLastUploadTime)
		{
			localPicListForUploading.UpdateLoad();
			if (localPicListForUploading.IsLoadComplete())
			{
				if (localPicListForUploading.IsLoadCompleteWithError())
				{
					// If the time query fails, the flow ends as though the upload were finished,
					// without the delay message.
					UnityEngine.Debug.Log("Warning: upload time retrieval error.");
					
					menuBgPanelManager.BringIn("BackgroundPanel");
					menuPanelManager.BringIn("DiskFunctions");
					OnResetAllGuiInputEvent();
					if (wasCameraZoomed)
					{
						MainCamera.instance.DoubleTapZoomCamera();
						wasCameraZoomed = false;
					}
					isCheckingLastUploadTime = false;
				}
				else
				{
					// Example: a returned 120 is under 3 * 60 = 180, so the upload stops and 3 is
					// stored for the disk panel; 200 passes, and the picture is uploaded again.
					int minutesSinceLastUpload = localPicListForUploading.GetReturnValue1();
					
					UnityEngine.Debug.Log("Upload time retrieved: " + minutesSinceLastUpload);
					
					// Fewer than MIN_MINUTES_BETWEEN_UPLOADS minutes (the server answers seconds)
					// since the last upload ends the procedure without uploading.
					if (minutesSinceLastUpload < MIN_MINUTES_BETWEEN_UPLOADS * 60)
					{
						// Not enough time has elapsed, so save a variable for the disk panel for it to display an appropriate message and close off the upload procedure
						PlayerPrefs.SetInt("DiskFunctionPanelUploadDelayedBy", MIN_MINUTES_BETWEEN_UPLOADS);
						
						menuBgPanelManager.BringIn("BackgroundPanel");
						menuPanelManager.BringIn("DiskFunctions");
						OnResetAllGuiInputEvent();
						
						isCheckingLastUploadTime = false;
					}
					else
					{
						// Upload again with new guid
						int index = 0;
						// The picture is found by CurrentPictureGUID in EDIT_CURRENT_PICTURE mode
						// and by StoryEditorPageGUID in any other mode.
						if ((int)ePaintMode.EDIT_CURRENT_PICTURE == PlayerPrefs.GetInt("PaintAppMode"))
						{
							index = localPicListForUploading.GetItemIndexByGUID(PlayerPrefs.GetString("CurrentPictureGUID"));
						}
						else
						{
							index = localPicListForUploading.GetItemIndexByGUID(PlayerPrefs.GetString("StoryEditorPageGUID"));
						}
						// The item gets a fresh random GUID before the upload restarts, and
						// polling then returns to the isPictureToBeUploaded branch.
						localPicListForUploading.RandomiseItemGuid(index);
						localPicListForUploading.StartUpload_Picture(index);
						isPictureToBeUploaded = true;
						
						UnityEngine.Debug.Log("Uploading doodle again with new Guid");
						isCheckingLastUploadTime = false;
					}
				}
			}
		}
		else if (isUploadingToFacebook)
		{
		}
		else
		{
			// Default branch: on mouse platforms, a selected stamp or text can be rotated and
			// scaled from the keyboard through its gesture component. Shapes are not handled here.
			if (Application.isEditor ||
					Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.Android ||
					Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.OSXEditor)
			{
				if (null != currentLayeredObject)
				{
					switch (currentLayeredObject.Type)
					{
						case ePageObjectToolType.STAMP:
							((PageStamp)currentLayeredObject).gesture.ManageRotationFromKeys();
							((PageStamp)currentLayeredObject).gesture.ManageScalingFromKeys();
							break;
						case ePageObjectToolType.TEXT:
							((PageText)currentLayeredObject).gesture.ManageRotationFromKeys();
							((PageText)currentLayeredObject).gesture.ManageScalingFromKeys();
							break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The pointer follows the cursor in GUI-camera world space, offset 700 units to the left at
	/// depth 0.49. It shows state 1 while the button is pressed and state 0 after release, and a
	/// state is set only when it differs.
	/// </summary>
	void UpdateTutorialPointer()
	{
		if (tutorialState == eTutorialsState.ON)
		{
			Vector3 pos = GUICamera.instance.GuiCamera.ScreenToWorldPoint(Input.mousePosition);
			tutorialPointer.transform.localPosition = new Vector3(pos.x - 700f, pos.y, 0.49f);
			if (Input.GetMouseButtonDown(0))
			{
				if (tutorialPointer.StateNum != 1)
				{
					tutorialPointer.SetToggleState(1);
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if (tutorialPointer.StateNum != 0)
				{
					tutorialPointer.SetToggleState(0);
				}
			}
		}
	}
	
	/// <summary>
	/// Chooses the next story page from the swipe direction, or moves forward when there was no
	/// swipe, then loads and shows it and resets the page timer. Moving past the last page ends the
	/// story and leaves the scene. Going back from the first page changes nothing except the timer.
	/// </summary>
	void StoryDisplayNextPage()
	{
		FSItem storyItem = null;
		
		bool newItemLoaded = false;
		
		bool storyFinished = false;
		
		if (isPageSwiped)
		{
			if (1 == pageSwipeDirection)
			{
				if ((storyPageIndex + 1) < storyPageList.GetNumItems())
				{
					// With 4 pages and index 3, 3 + 1 is not below 4, so the story is finished;
					// with index -1, the first call loads item 0.
					storyItem = storyPageList.GetItem(++storyPageIndex);
					newItemLoaded = true;
				}
				else
				{
					storyFinished = true;
				}
			}
			else if (-1 == pageSwipeDirection)
			{
				if ((storyPageIndex - 1) >= 0)
				{
					storyItem = storyPageList.GetItem(--storyPageIndex);
					newItemLoaded = true;
				}
			}
			
			// The swipe is consumed here, so the next timed advance moves forward again.
			isPageSwiped = false;
		}
		else
		{
			if ((storyPageIndex + 1) < storyPageList.GetNumItems())
			{
				storyItem = storyPageList.GetItem(++storyPageIndex);
				newItemLoaded = true;
			}
			else
			{
				storyFinished = true;
			}
		}
		
		// The timer is reset even when no page loads, so a backward swipe on the first page keeps
		// that page up for another full duration.
		storyPageViewTimer = STORY_PAGE_VIEW_DURATION;
		
		if (newItemLoaded)
		{			
			string path = string.Empty;
			
			// The surface picture is loaded by GUID first, then the page objects from the XML file
			// stored beside it.
			paintSurface.LoadPicture(storyItem.guid);
			
			if (Application.isEditor ||
					Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.Android ||
					Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.OSXEditor)
			{
				path = Application.persistentDataPath + "/" + storyItem.guid + ".xml";
			}
			else
			{
				path = SharedScripts.instance.GetiPhoneDocumentsPath();
				path = path + "/" + storyItem.guid + ".xml";
			}
			
			ImportXML(path);
			
			
			DisplayPage(0);
			paintSurface.RedrawPicture(1f, 0);
			
			// Audio from the previous page is stopped before the new page's clip is looked up.
			if (audio.isPlaying)
			{
				audio.Stop();
			}
			
			
			// Only on iPhone is a page's .wav looked up and loaded through AudioRecorderBinding.
			// On success the clip plays; on failure the error is only logged.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Action<string> error =
				(string errorMsg) => {
					UnityEngine.Debug.Log ( errorMsg );
				};
				
				Action<AudioClip> success =
				(AudioClip clip) => {
					
					audio.clip = clip;
					audio.Play();
					
					// A clip longer than the page duration extends the timer to its length plus
					// one second, so a 9.5 s clip gives 10.5 s; shorter clips leave the 6 s.
					if(audio.clip.length > STORY_PAGE_VIEW_DURATION)
					{
						storyPageViewTimer = audio.clip.length + 1f;
					}
				};
				
				string path_wav = SharedScripts.instance.GetiPhoneDocumentsPath() + "/" + storyItem.guid + ".wav";
				if (System.IO.File.Exists(path_wav))
				{
					path_wav = "file://" + Application.persistentDataPath + "/" + storyItem.guid + ".wav";
					StartCoroutine(AudioRecorderBinding.loadAudioFileAtPath(path_wav, error, success));
					
				}
			}
		}
		else if (storyFinished)
		{
			// Input is blocked before leaving, so no touch lands during the scene change.
			OnBlockAllGuiInputEvent();
			OnExitEvent();
		}
	}

	/// <summary>
	/// Rebuilds one page's scene objects from the story's page data and redraws the surface.
	/// Story.CreatePage runs first, the foreground is cleared so a page without one shows none, and
	/// each record goes through DisplayObject. Text colliders are restored 0.1 s later.
	/// </summary>
	void DisplayPage(int pageNumber)
	{
		// Labels left over from the previous page are dropped, so only this page's labels get
		// colliders.
		textLabelsNeedingColliders.Clear();
		story.CreatePage(pageNumber);
		ArrayList pageData = story.GetPageData(pageNumber);
		
		if (null == pageData)
		{
			UnityEngine.Debug.Log("No saved page-data found!");
			return;
		}
		
		paintSurface.SetForeground(null);
		foreach (sObject data in pageData)
		{
			DisplayObject(data);
		}
		
		paintSurface.RedrawPicture(1f, 0);
		// DisplayObject appends in data order, so the list is re-sorted with
		// PageObject.sortByDepthAscending; fewer than two items need no sort.
		if (pageObjectDisplayList.Count >= 2)
		{
			pageObjectDisplayList.Sort(PageObject.sortByDepthAscending());
		}
		
		Invoke("UpdateTextLabelsWithColliders", 0.1f);
	}
	
	/// <summary>
	/// Instantiates one saved record as a GameObject under the container and registers it with the
	/// story. Background and foreground records also set the surface textures and the dummy fields.
	/// Shapes and stamps go into the layered list and texts into the text list, while null data and
	/// unknown types are only logged.
	/// </summary>
	void DisplayObject(sObject obj)
	{
		if (null == obj)
		{
			UnityEngine.Debug.Log("Error: Null reference received while trying to create page-object!");
			return;
		}
		
		switch (obj.type)
		{
			case ePageObjectToolType.BACKGROUND:
				sBackground bgData = (sBackground)obj;
				
				Transform bgTransform = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbBackground_PaintSurface"));
				bgTransform.parent = objectContainer.transform;
				bgTransform.name = bgData.id;
				backgroundDummyObject = bgTransform.GetComponent<PageBackground>();
				
				backgroundDummyObject.ContentPack = bgData.contentPack;
				// The record's pack is activated before its texture is fetched from resources.
				ContentPackManager.instance.ActivateContentPack(bgData.contentPack);
				
				backgroundDummyObject.texture = bgData.texture;
				backgroundDummyObject.color = bgData.color;
				paintSurface.SetBackground(ResourcesPaintApp.instance.GetTexture(bgData.texture));
				paintSurface.SetBackgroundColour(bgData.color);
				
				story.AddObject(bgTransform.gameObject);
				break;
			case ePageObjectToolType.FOREGROUND:
				sForeground fgData = (sForeground)obj;
				
				Transform fgTransform = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbForeground_PaintSurface"));
				fgTransform.parent = objectContainer.transform;
				fgTransform.name = fgData.id;
				foregroundDummyObject = fgTransform.GetComponent<PageForeground>();
				
				foregroundDummyObject.ContentPack = fgData.contentPack;
				ContentPackManager.instance.ActivateContentPack(fgData.contentPack);
				
				foregroundDummyObject.texture = fgData.texture;
				
				// An empty texture name means the page has no foreground.
				if (string.Empty != fgData.texture)
				{
					paintSurface.SetForeground(ResourcesPaintApp.instance.GetTexture(fgData.texture));
				}
				else
				{
					paintSurface.SetForeground(null);
				}
				
				story.AddObject(fgTransform.gameObject);
				break;
			case ePageObjectToolType.SHAPE:
				sShape shapeData = (sShape)obj;
				
				Transform shapeTransform = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab(shapeData.prefab));
				
				shapeTransform.parent = objectContainer.transform;
				shapeTransform.name = shapeData.id;
				shapeTransform.position = shapeData.position;
				shapeTransform.eulerAngles = shapeData.rotation;
				shapeTransform.localScale = shapeData.scale;
				PageShape pageShape = shapeTransform.GetComponent<PageShape>();
				pageShape.PrefabName = shapeData.prefab;
				// The saved z position becomes the object's layer.
				pageShape.Layer = shapeData.position.z;
				pageShape.Colour = shapeData.color;
				pageShape.IsFlippedHorizontally = shapeData.isFlippedH > 0 ? true : false;
				pageShape.IsFlippedVertically = shapeData.isFlippedV > 0 ? true : false;
				
				pageObjectDisplayList.Add(pageShape);
				story.AddObject(shapeTransform.gameObject);
				break;
			case ePageObjectToolType.STAMP:
				sStamp stampData = (sStamp)obj;
				
				Transform stampTransform = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab(stampData.prefab));
				
				stampTransform.parent = objectContainer.transform;
				stampTransform.name = stampData.id;
				stampTransform.position = stampData.position;
				stampTransform.eulerAngles = stampData.rotation;
				stampTransform.localScale = stampData.scale;
				PageStamp pageStamp = stampTransform.GetComponent<PageStamp>();
				// Unlike shapes, stamps activate their saved pack here.
				ContentPackManager.instance.ActivateContentPack(stampData.contentPack);
				pageStamp.ContentPack = stampData.contentPack;
				pageStamp.PrefabName = stampData.prefab;
				pageStamp.Layer = stampData.position.z;
				pageStamp.IsFlippedHorizontally = stampData.isFlippedH > 0 ? true : false;
				pageStamp.IsFlippedVertically = stampData.isFlippedV > 0 ? true : false;
				
				pageObjectDisplayList.Add(pageStamp);
				story.AddObject(stampTransform.gameObject);
				break;
			case ePageObjectToolType.TEXT:
				sTextField textData = (sTextField)obj;
				
				Transform textTransform = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbTextLabel"));
				textTransform.parent = objectContainer.transform;
				textTransform.name = textData.id;
				textTransform.position = textData.position;
				textTransform.eulerAngles = textData.rotation;
				textTransform.localScale = textData.scale;
				PageText pageText = textTransform.GetComponent<PageText>();
				
				// FONT UPDATE
				pageText.FontIndex = textData.fontIndex;
				// Font index 0 keeps the prefab's font; indices 1 to 7 choose fonts 02 to 08, as
				// TextFontPanel sets them.
				if (textData.fontIndex != 0)
				{
					// Fonts 1 and 2 are set directly. Higher indices select from the eight-entry
					// font and material tables below.
					SpriteText spriteText = (textTransform.gameObject).GetComponent<SpriteText>();
					
					switch (textData.fontIndex)
					{
					case 1:
						spriteText.SetFont(ResourcesPaintApp.instance.txAssetFont02, ResourcesPaintApp.instance.matFont02);
						spriteText.font = ResourcesPaintApp.instance.txAssetFont02;
						break;
					case 2:
						spriteText.SetFont(ResourcesPaintApp.instance.txAssetFont03, ResourcesPaintApp.instance.matFont03);
						spriteText.font = ResourcesPaintApp.instance.txAssetFont03;
						break;
					default:
						ResourcesPaintApp res = ResourcesPaintApp.instance;
						TextAsset[] fonts = { res.txAssetFont01, res.txAssetFont02, res.txAssetFont03, res.txAssetFont04, res.txAssetFont05, res.txAssetFont06, res.txAssetFont07, res.txAssetFont08 };
						Material[] materials = { res.matFont01, res.matFont02, res.matFont03, res.matFont04, res.matFont05, res.matFont06, res.matFont07, res.matFont08 };
						spriteText.SetFont(fonts[textData.fontIndex], materials[textData.fontIndex]);
						spriteText.font = fonts[textData.fontIndex];
						break;
					}
					
					// The character size is set to 2 after any font change.
					spriteText.SetCharacterSize(2f);
					
					// Remove box collider
					BoxCollider col = (textTransform.gameObject).GetComponent<BoxCollider>();
					// The collider is removed now and added back later by
					// UpdateTextLabelsWithColliders; labels using font 0 keep theirs.
					if (null != col)
					{
						Destroy(col);
					}
					textLabelsNeedingColliders.Add(textTransform);
				}
				
				pageText.Colour = textData.color;
				pageText.Text = textData.text;
				pageText.Layer = textData.position.z;
				// Texts keep the layer taken from their saved z and are never renumbered.
				pageTextDisplayList.Add(pageText);
				story.AddObject(textTransform.gameObject);
				break;
			default:
				UnityEngine.Debug.Log("Error: Object type not recognised!");
				break;
		}
	}
	
	// Workaround to stop the gesture recognisers picking up a collider on the text field whilst creating - creates one on update once all UI functions have finished
	void UpdateTextLabelsWithColliders()
	{
		foreach(Transform tag in textLabelsNeedingColliders)
		{
			tag.gameObject.AddComponent<BoxCollider>();
		}
		
		textLabelsNeedingColliders.Clear();
	}
	
	/// <summary>
	/// Gives each listed object the layer 1 + i, so three objects get layers 1, 2 and 3 from index
	/// 0 up. Texts, the background and the foreground are not in the list and keep their layers.
	/// </summary>
	void RefreshLayerPositions()
	{
		PageObject pageObject = null;
		int order = 1;
		for (int i = 0; i < pageObjectDisplayList.Count; i++)
		{
			pageObject = (PageObject)pageObjectDisplayList[i];
			pageObject.Layer = order + (i * layerOffset);
		}
	}
	
	/// <summary>
	/// Clears the selection after raising PageObjectReleasedEvent. It does not destroy the object,
	/// take a snapshot or remove the icon.
	/// </summary>
	void ReleaseCurrentPageObject()
	{
		if (PageObjectReleasedEvent != null)
		{
			PageObjectReleasedEvent();
		}
		
		currentLayeredObject = null;
		currentObjectTouched = null;
	}
	
	/// <summary>
	/// Undo-off and redo-off are raised only when both events have subscribers; if just one is
	/// subscribed, neither is raised.
	/// </summary>
	void DeactivateToolbarButtons()
	{
		// Disable undo and redo
		if (RedoOffEvent != null && UndoOffEvent != null)
		{
			RedoOffEvent();
			UndoOffEvent();
		}
		
		// Disable stamp feature
		if (StampFeatureOffEvent != null)
		{
			StampFeatureOffEvent();
		}
	}
	
	// Undo/Redo Stuff
	public void SaveToUndoStack(eUndoRedoOrigin origin)
	{
		// Pushes one entry recording the origin and the comma-separated packs active now. Object
		// origins also serialise the whole story to XML on the page-object stack, while surface
		// origins push only the marker. Every non-NULL save marks the picture as changed, clears
		// redo history and turns redo off. Undo is turned on even for NULL.
		sUndoRedoData item = new sUndoRedoData();
		item.origin = origin;
		item.activeContentPacks = ContentPackManager.instance.GetActiveContentPacks();
		
		switch (origin)
		{
			case eUndoRedoOrigin.NULL:
				break;
			case eUndoRedoOrigin.PAGEOBJECT:
			case eUndoRedoOrigin.PAGEOBJ_AND_PAINTSFC:
				// Story data is refreshed with the active packs before ExportXML, so the snapshot
				// matches the objects now in the scene.
				story.SaveData(ContentPackManager.instance.GetActiveContentPacks());
				string serializedPageData = story.ExportXML();
				undosPageObjects.Push(serializedPageData);
				undosMaster.Push(item);

				PlayerPrefs.SetInt("PaintAppPictureHasChanged", 1);
				// A new action discards redo history; page-object redo snapshots are included only
				// for a PAGEOBJECT origin.
				ClearRedoStack(origin);
				if (RedoOffEvent != null)
				{
					RedoOffEvent();
				}
				break;
			case eUndoRedoOrigin.PAINTSURFACE:
			case eUndoRedoOrigin.PAINTSFC_FLOODFILL:
				undosMaster.Push(item);
				
				PlayerPrefs.SetInt("PaintAppPictureHasChanged", 1);
				ClearRedoStack(origin);
				if (RedoOffEvent != null)
				{
					RedoOffEvent();
				}
				break;
		}
		
		if (UndoOnEvent != null)
		{
			UndoOnEvent();
		}
		
		item = null;
	}
	
	/// <summary>
	/// The bottom entry is the base state and is never undone, hence Count &gt; 1. The packs are
	/// read after the pop, from the entry the undo returns to.
	/// </summary>
	public void UndoAction()
	{
		if (undosMaster.Count > 1)
		{
			// The top entry's origin decides how to undo. Page-object entries re-display the
			// snapshot below, and surface entries ask the surface to undo. For surface entries the
			// tool and its icon are then set from the brush type the surface reports.
			switch (undosMaster.Peek().origin)
			{
				case eUndoRedoOrigin.NULL:
					break;
				case eUndoRedoOrigin.PAGEOBJECT:
					UndoPageObjectAction();
					break;
				case eUndoRedoOrigin.PAINTSURFACE:
					paintSurface.UndoAction();
					
					// Tool properties gui update
					switch (paintSurface.BrushTypeCurrent)
					{
						case PaintBrushSurface.BrushType.Pencil:
							menuBgPanel.SetToolIcon(ePageObjectToolType.PENCIL);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.PENCIL;
							break;
						case PaintBrushSurface.BrushType.Brush:
							menuBgPanel.SetToolIcon(ePageObjectToolType.PAINTBRUSH);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.PAINTBRUSH;
							break;
						case PaintBrushSurface.BrushType.Crayon:
							menuBgPanel.SetToolIcon(ePageObjectToolType.CRAYON);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.CRAYON;
							break;
						case PaintBrushSurface.BrushType.Pen:
							menuBgPanel.SetToolIcon(ePageObjectToolType.PEN);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.PEN;
							break;
						case PaintBrushSurface.BrushType.FeltTip:
							menuBgPanel.SetToolIcon(ePageObjectToolType.CHALK);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.CHALK;
							break;
						case PaintBrushSurface.BrushType.Pattern:
							// The pattern stack is popped only if it holds something. The popped
							// name becomes currentPatternIcon and is pushed onto the redo side.
							if (undosPatternedBrushes.Count > 0)
							{
								currentPatternIcon = undosPatternedBrushes.Pop();
								redosPatternedBrushes.Push(currentPatternIcon);
							}
							menuBgPanel.SetToolIcon(ePageObjectToolType.PATTERNBRUSH);
							currentTool.Type = ePageObjectToolType.PATTERNBRUSH;
							break;
					}
					break;
				case eUndoRedoOrigin.PAINTSFC_FLOODFILL:
					// Flood-fill undos restore the FILL tool and its colour from the surface's
					// current fill colour.
					paintSurface.UndoAction();
					
					// Tool properties gui update
					menuBgPanel.SetToolIcon(ePageObjectToolType.FILL);
					menuBgPanel.SetToolIconColor(paintSurface.FloodFillColour);
					currentTool.Type = ePageObjectToolType.FILL;
					currentTool.Colour = paintSurface.FloodFillColour;
					break;
				case eUndoRedoOrigin.PAGEOBJ_AND_PAINTSFC:
					// Combined entries undo both sides, page objects first.
					UndoPageObjectAction();
					paintSurface.UndoAction();
					break;
			}
			
			// Move top item to redos stack
			redosMaster.Push(undosMaster.Pop());
			// By this point the entry has moved to the redo stack, so the pack restore below reads
			// the entry beneath it.
			if (RedoOnEvent != null)
			{
				RedoOnEvent();
			}
			
			// Activate packs according to most recent item on stack
			string contentPacksActiveOnFocusedStackItem = undosMaster.Peek().activeContentPacks;
			// Example: a value 'X,Y' splits into two names, and each is activated through
			// GetContentPackEnumByName. Packs are only activated here, never deactivated.
			string[] CP = contentPacksActiveOnFocusedStackItem.Split(',');
			foreach (string s in CP)
			{
				ContentPackManager.instance.ActivateContentPack(ContentPackManager.instance.GetContentPackEnumByName(s));
			}
		}

		// Turn off undo button when all that is left is the initial blank page
		if (undosMaster.Count <= 1)
		{
			if (UndoOffEvent != null)
			{
				UndoOffEvent();
			}
		}
	}
	
	/// <summary>
	/// Moves the newest redo entry back onto the undo side, then replays it by origin: page-object
	/// entries re-display their snapshot and surface entries ask the surface to redo. The packs are
	/// read from the moved entry before the replay and activated after it. Redo turns off once the
	/// redo stack is empty.
	/// </summary>
	public void RedoAction()
	{
		if (redosMaster.Count > 0)
		{
			undosMaster.Push(redosMaster.Pop());
			
			string contentPacksActiveOnFocusedStackItem = undosMaster.Peek().activeContentPacks;
			
			switch (undosMaster.Peek().origin)
			{
				case eUndoRedoOrigin.NULL:
					break;
				case eUndoRedoOrigin.PAGEOBJECT:
					RedoPageObjectAction();
					break;
				case eUndoRedoOrigin.PAINTSURFACE:
					paintSurface.RedoAction();
					
					// Tool properties gui update
					switch (paintSurface.BrushTypeCurrent)
					{
						case PaintBrushSurface.BrushType.Pencil:
							menuBgPanel.SetToolIcon(ePageObjectToolType.PENCIL);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.PENCIL;
							break;
						case PaintBrushSurface.BrushType.Brush:
							menuBgPanel.SetToolIcon(ePageObjectToolType.PAINTBRUSH);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.PAINTBRUSH;
							break;
						case PaintBrushSurface.BrushType.Crayon:
							menuBgPanel.SetToolIcon(ePageObjectToolType.CRAYON);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.CRAYON;
							break;
						case PaintBrushSurface.BrushType.Pen:
							menuBgPanel.SetToolIcon(ePageObjectToolType.PEN);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.PEN;
							break;
						case PaintBrushSurface.BrushType.FeltTip:
							menuBgPanel.SetToolIcon(ePageObjectToolType.CHALK);
							menuBgPanel.SetToolIconColor(paintSurface.BrushColour);
							currentTool.Type = ePageObjectToolType.CHALK;
							break;
						case PaintBrushSurface.BrushType.Pattern:
							if (redosPatternedBrushes.Count > 0)
							{
								currentPatternIcon = redosPatternedBrushes.Pop();
								undosPatternedBrushes.Push(currentPatternIcon);
							}
							menuBgPanel.SetToolIcon(ePageObjectToolType.PATTERNBRUSH);
							currentTool.Type = ePageObjectToolType.PATTERNBRUSH;
							break;
					}
					break;
				case eUndoRedoOrigin.PAINTSFC_FLOODFILL:
					paintSurface.RedoAction();
					
					// Tool properties gui update
					menuBgPanel.SetToolIcon(ePageObjectToolType.FILL);
					menuBgPanel.SetToolIconColor(paintSurface.FloodFillColour);
					currentTool.Type = ePageObjectToolType.FILL;
					currentTool.Colour = paintSurface.FloodFillColour;
					break;
				case eUndoRedoOrigin.PAGEOBJ_AND_PAINTSFC:
					RedoPageObjectAction();
					paintSurface.RedoAction();
					break;
			}
			
			
			if (UndoOnEvent != null)
			{
				UndoOnEvent();
			}
			
			string[] CP = contentPacksActiveOnFocusedStackItem.Split(',');
			foreach (string s in CP)
			{
				ContentPackManager.instance.ActivateContentPack(ContentPackManager.instance.GetContentPackEnumByName(s));
			}
		}
		
		// Disable redo button if no more items on redos stack
		if (redosMaster.Count == 0)
		{
			if (RedoOffEvent != null)
			{
				RedoOffEvent();
			}
		}
	}
	
	private void UndoPageObjectAction()
	{
		// The current snapshot moves to redo, and the one below it is parsed and displayed. The
		// display lists, the selection and the icon are cleared first, since DisplayPage rebuilds
		// them. If no snapshot remains below, the page is not redisplayed.
		if (undosPageObjects.Count > 0)
		{
			// Move saved top item to redos stack
			redosPageObjects.Push(undosPageObjects.Pop());
			
			pageObjectDisplayList.Clear();
			pageTextDisplayList.Clear();
			
			GUICameraIcons.instance.DestroyIcon();
			currentLayeredObject = null;
			currentObjectTouched = null;
			
			// Pack activations are reset, so parsing activates only what the restored snapshot
			// lists.
			ContentPackManager.instance.ResetContentList();
			if (undosPageObjects.Count > 0)
			{
				ParseXML(undosPageObjects.Peek());
				DisplayPage(0);
			}
			
			// An open pack selection panel is dismissed and brought in again 0.2 s later through
			// RefreshContentPackSelectPanel.
			if (menuPanelManager.CurrentPanel.name == "ContentPackSelect")
			{
				menuPanelManager.Dismiss();
				Invoke("RefreshContentPackSelectPanel", 0.2f);
			}
		}
	}
	
	/// <summary>
	/// Inverse of UndoPageObjectAction: the redo snapshot becomes the top of the undo side and is
	/// displayed.
	/// </summary>
	private void RedoPageObjectAction()
	{	
		if (redosPageObjects.Count > 0)
		{
			undosPageObjects.Push(redosPageObjects.Pop());

			pageObjectDisplayList.Clear();
			pageTextDisplayList.Clear();
			
			GUICameraIcons.instance.DestroyIcon();
			currentLayeredObject = null;
			currentObjectTouched = null;
							
			ContentPackManager.instance.ResetContentList();
			ParseXML(undosPageObjects.Peek());
			DisplayPage(0);
			
			if (menuPanelManager.CurrentPanel.name == "ContentPackSelect")
			{
				menuPanelManager.Dismiss();
				Invoke("RefreshContentPackSelectPanel", 0.2f);
			}
		}
	}
	
	private void RefreshContentPackSelectPanel()
	{
		menuPanelManager.BringIn("ContentPackSelect");
	}
	
	/// <summary>
	/// Always clears the master and pattern undo stacks, and clears page-object snapshots only for
	/// PAGEOBJECT. CreateNewDoodle calls it before ClearPage, whose snapshot then becomes the only
	/// entry.
	/// </summary>
	private void ClearUndoStack(eUndoRedoOrigin origin)
	{
		switch (origin)
		{
			case eUndoRedoOrigin.PAGEOBJECT:
				undosPageObjects.Clear();
				break;
		}
		
		undosMaster.Clear();
		undosPatternedBrushes.Clear();
	}
	
	/// <summary>
	/// Same rule on the redo side; SaveToUndoStack calls it on every non-NULL save.
	/// </summary>
	private void ClearRedoStack(eUndoRedoOrigin origin)
	{
		switch (origin)
		{
			case eUndoRedoOrigin.PAGEOBJECT:
				redosPageObjects.Clear();
				break;
		}
		
		redosMaster.Clear();
		redosPatternedBrushes.Clear();
	}
	
	// Floodfill actions need removing from undo/redo when new graffiti is created from another tool type
	private void ClearFloodFillsFromUndoRedoStacks()
	{
		// Rebuilds each stack without its flood-fill entries while keeping their order. ToArray
		// lists top first, so the kept items are reversed before pushing. Example: top to bottom
		// [F2, P1, F1, B] keeps [P1, B], which is reversed to [B, P1] and pushed so that P1 is on
		// top again.
		if (undosMaster.Count > 0)
		{
			sUndoRedoData[] arrayUndosMaster = undosMaster.ToArray();
			List<sUndoRedoData> listUndoMasterWithoutFloodFills = new List<sUndoRedoData>();
			foreach (sUndoRedoData item in arrayUndosMaster)
			{
				if (item.origin != eUndoRedoOrigin.PAINTSFC_FLOODFILL)
				{
					listUndoMasterWithoutFloodFills.Add(item);
				}
			}
			
			undosMaster.Clear();
			listUndoMasterWithoutFloodFills.Reverse();
			foreach (sUndoRedoData item in listUndoMasterWithoutFloodFills)
			{
				undosMaster.Push(item);
			}
		}
		
		if (redosMaster.Count > 0)
		{
			sUndoRedoData[] arrayRedosMaster = redosMaster.ToArray();
			List<sUndoRedoData> listRedoMasterWithoutFloodFills = new List<sUndoRedoData>();
			foreach (sUndoRedoData item in arrayRedosMaster)
			{
				if (item.origin != eUndoRedoOrigin.PAINTSFC_FLOODFILL)
				{
					listRedoMasterWithoutFloodFills.Add(item);
				}
			}
			
			redosMaster.Clear();
			listRedoMasterWithoutFloodFills.Reverse();
			foreach (sUndoRedoData item in listRedoMasterWithoutFloodFills)
			{
				redosMaster.Push(item);
			}
		}
	}
	
	/// <summary>
	/// True if any undo entry came from a flood fill; redo entries are not checked.
	/// </summary>
	public bool HasFloodFillActionOccurred()
	{
		if (undosMaster.Count > 0)
		{
			sUndoRedoData[] arrayUndosMaster = undosMaster.ToArray();
			foreach (sUndoRedoData item in arrayUndosMaster)
			{
				if (item.origin == eUndoRedoOrigin.PAINTSFC_FLOODFILL)
				{
					return true;
				}
			}
		}
		
		return false;
	}
		
	/// <summary>
	/// Saves the surface picture, its thumbnail and the page XML under one GUID and updates the
	/// user's local picture list, in a way chosen by the launch mode. View modes save nothing.
	/// Saving a new picture or a new story page switches the mode to its editing counterpart, so
	/// later saves update the same item.
	/// </summary>
	private void SavePicture()
	{
		int index = 0;
		FSItem pic = null;
		
		// Without a profile name, pictures are filed as 'User' under 'anonymous'; with one, the
		// stored email is used as it is.
		string userName = "User";
		string userEmail = "anonymous";
		if (string.Empty != PlayerPrefs.GetString("ProfileName"))
		{
			userName = PlayerPrefs.GetString("ProfileName");
			userEmail = PlayerPrefs.GetString("ProfileEmail");
		}
	
		FSItemList pictureList = new FSItemList();
		pictureList.Load_Local_MyPictures(userEmail);
		
		switch (PlayerPrefs.GetInt("PaintAppMode"))
		{
			case (int)ePaintMode.VIEW_PICTURE:
				UnityEngine.Debug.Log("SAVE: VIEW_PICTURE");
				break;
			case (int)ePaintMode.VIEW_COMMUNITY_PICTURE:
				UnityEngine.Debug.Log("SAVE: VIEW_COMMUNITY_PICTURE");
				break;
			case (int)ePaintMode.EDIT_NEW_PICTURE:
			{
				UnityEngine.Debug.Log("SAVE: EDIT_NEW_PICTURE");
				// A new picture gets a new list item whose GUID names its picture, thumbnail and
				// XML. The GUID is stored so later saves in EDIT_CURRENT_PICTURE find the same
				// item.
				index = pictureList.AddPicture();
				pic = pictureList.GetItem(index);
				pic.name = userName + " New Picture";
				pic.author_email = userEmail;
				pic.contentpack = ContentPackManager.instance.GetActiveContentPacks();
				
				string guid = pic.guid;
				PlayerPrefs.SetString("CurrentPictureGUID", guid);
				
				// Save all picture components
				paintSurface.SavePicture(guid);
				paintSurface.SaveThumbnail(guid);
				ExportXML(guid);
				
				pictureList.Save_Local_MyPictures();
				pictureList = null;
				
				// Change the mode from EDIT NEW PICTURE to EDIT CURRENT PICTURE
				PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.EDIT_CURRENT_PICTURE);
				
				// Append to chained stories?
				if (PlayerPrefs.HasKey("IsCurrentStoryChained") && 1 == PlayerPrefs.GetInt("IsCurrentStoryChained"))
				{
					// A new picture in a chained story is also uploaded to be appended to that
					// story; Update polls the upload and then leaves the scene.
					string uploadToStoryGUID = PlayerPrefs.GetString("CurrentStoryGUID");
					if (null == chainedStoryList)
					{
						chainedStoryList = new FSItemList();
					}
					chainedStoryList.StartUpload_AppendToChainStory(guid, uploadToStoryGUID);
					isUploadingToChainedStory = true;
				}
					
				break;
			}
			case (int)ePaintMode.EDIT_CURRENT_PICTURE:
			{
				UnityEngine.Debug.Log("SAVE: EDIT_CURRENT_PICTURE");
				
				string guid = PlayerPrefs.GetString("CurrentPictureGUID");
				// The item must already exist under the stored GUID; the picture, thumbnail and
				// XML are rewritten under that GUID.
				pic = pictureList.GetItemByGUID(guid);
				
				pic.contentpack = ContentPackManager.instance.GetActiveContentPacks();
				
				// Save all picture components
				paintSurface.SavePicture(guid);
				paintSurface.SaveThumbnail(guid);
				ExportXML(guid);
				
				// An item saved while anonymous takes the current email once a profile exists.
				if ("anonymous" == pic.author_email && "anonymous" != userEmail)
				{
					pic.author_email = userEmail;
				}
				
				pictureList.Save_Local_MyPictures();
				pictureList = null;
				break;
			}
			case (int)ePaintMode.EDIT_STORY_PAGE:
			{
				UnityEngine.Debug.Log("SAVE: EDIT_STORY_PAGE");
				
				string guid = PlayerPrefs.GetString("StoryEditorPageGUID");
				pic = pictureList.GetItemByGUID(guid);
				
				pic.contentpack = ContentPackManager.instance.GetActiveContentPacks();
				
				// Save all picture components
				paintSurface.SavePicture(guid);
				paintSurface.SaveThumbnail(guid);
				ExportXML(guid);
				
				if ("anonymous" == pic.author_email && "anonymous" != userEmail)
				{
					pic.author_email = userEmail;
				}
				
				pictureList.Save_Local_MyPictures();
				pictureList = null;
				break;
			}
			case (int)ePaintMode.EDIT_NEW_STORY_PAGE:
			{
				UnityEngine.Debug.Log("SAVE: EDIT_NEW_STORY_PAGE");
				index = pictureList.AddPicture();
				pic = pictureList.GetItem(index);
				pic.name = userName + " New Picture";
				pic.author_email = userEmail;
				pic.contentpack = ContentPackManager.instance.GetActiveContentPacks();
				
				string guid = pic.guid;
				
				// Save all picture components
				paintSurface.SavePicture(guid);
				paintSurface.SaveThumbnail(guid);
				ExportXML(guid);
				
				pictureList.Save_Local_MyPictures();
				pictureList = null;
				
				// Add to story within progress
				string storyGUID = PlayerPrefs.GetString("CurrentStoryGUID");
				// These locals hide the fields of the same name, so the story-viewing state is
				// untouched.
				FSItemList storyPageList = new FSItemList();
				storyPageList.Load_Local_Story(storyGUID);
				int storyPageIndex = storyPageList.AddPicture();
				storyPageList.GetItem(storyPageIndex).guid = guid;
				// The page GUID is stored so that, after the mode change below, later saves update
				// this page.
				PlayerPrefs.SetString("StoryEditorPageGUID", guid);

				storyPageList.Save_Local_Story(storyGUID);
				
				// The story's cover image is a copy of its first page's .jpg, and its cached
				// thumbnail is removed so it is rebuilt.
				if (storyPageList.GetNumItems() > 0)
				{
					string picGUID = storyPageList.GetItem(0).guid;
					storyPageList.CopyFile(picGUID + ".jpg", storyGUID + ".jpg");
					
					// Get the file copied and remove the thumb so it gets recaptured next view
					ThumbnailManager.GetInstance().RemoveThumb(storyGUID);
				}
				// Create new story if in create new mode
				if (("new" == PlayerPrefs.GetString("StoryEditorCurStoryType")) &&
					0 == PlayerPrefs.GetInt("StoryEditorNewStorySavedToStories"))
				{
					// A new story is added to the user's story list only once; the PlayerPrefs
					// flag stops later pages from adding it again.
					FSItemList storiesList = new FSItemList();
					storiesList.Load_Local_MyStories(GetCurrentUserEmail());
					
					int storyIndex = storiesList.AddPicture();

					storiesList.GetItem(storyIndex).guid = storyGUID;
					storiesList.GetItem(storyIndex).name = TextManager.GetText("DEFAULT_TALE_NAME");
					storiesList.GetItem(storyIndex).author_email = GetCurrentUserEmail();
					
					storiesList.Save_Local_MyStories();
					storiesList = null;
					
					PlayerPrefs.SetInt("StoryEditorNewStorySavedToStories", 1);
				}
				
				// Change the mode from EDIT_NEW_STORY_PAGE to EDIT_STORY_PAGE(displays ringbinder for insert/replace story pages)
				PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.EDIT_STORY_PAGE);
				
				break;
			}
		}

		
		// Saving clears the changed flag that SaveToUndoStack sets.
		PlayerPrefs.SetInt("PaintAppPictureHasChanged", 0);
		
		int ratingCount = PlayerPrefs.GetInt("SaveImageCountForITunesAppRatingPopup");
		// The counter is checked before it is incremented, so counts 0, 3, 6 and so on set the
		// rating-popup flag: the first save and every third one after it.
		if (ratingCount % 3 == 0)
		{
			PlayerPrefs.SetInt("ShowITunesAppRatingPopup", 1);
		}
		PlayerPrefs.SetInt("SaveImageCountForITunesAppRatingPopup", ++ratingCount);
	}
	
	// Event passed in by panel
	public void OnChangeFromViewToEdit()
	{
		// Turns a viewed item into an editable one. A local story instead leaves for the story
		// editor, with PlayerPrefs telling it what to open. A picture switches to
		// EDIT_CURRENT_PICTURE and gets the same editing setup Start gives edit modes; other modes
		// get that setup without a mode change.
		isViewingPicture = false;
		switch(PlayerPrefs.GetInt("PaintAppMode"))
		{
			case (int)ePaintMode.VIEW_STORY:
				PlayerPrefs.SetString("DisplayThisMenuPanel", "StoryEditor");
				PlayerPrefs.SetString("StoryEditorEntryMode", "editstory");
				OnBlockAllGuiInputEvent();
				OnExitEvent();
				return;
			case (int)ePaintMode.VIEW_PICTURE:
				PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.EDIT_CURRENT_PICTURE);
				break;
		}
		
		CreatePageTool(ePageObjectToolType.PAINTBRUSH);
		UIManager.instance.AddNonUIHitDelegate(paintSurface.UpdateInputDelegate);
		
		backPanelManager.Dismiss();
		menuPanelManager.BringIn("ToolsMenu");
		menuBgPanelManager.BringIn("BackgroundPanel");
		
		isDisplayingViewingPanels = false;
	}
	
	// Event passed in by panel
	public void OnBlockAllGuiInputEvent()
	{
		// Removes the touch handler and blocks UI input; OnResetAllGuiInputEvent reverses both.
		UIManager.instance.RemoveNonUIHitDelegate(ManageNonEZGUITouches);
		UIManager.instance.blockInput = true;
	}

	// Event passed in by panel	
	public void OnResetAllGuiInputEvent()
	{
		UIManager.instance.AddNonUIHitDelegate(ManageNonEZGUITouches);
		UIManager.instance.blockInput = false;
	}
	
	// Event from panel
	public void OnSavePictureThenExitEvent()
	{
		// Chained-story pictures take a path that leaves the scene only after the chained upload
		// finishes, through Update; other pictures save and exit directly.
		if(1 == PlayerPrefs.GetInt("IsCurrentStoryChained"))
		{
			StartCoroutine(SaveChainedPictureThenExit());
		}
		else
		{
			StartCoroutine(SavePictureThenExit());
		}
	}
	
	/// <summary>
	/// Blocks input, then hides the panels and icon and unzooms the camera, waiting 0.3 s before
	/// and after that step. After saving it waits 0.6 s and then leaves the scene.
	/// </summary>
	IEnumerator SavePictureThenExit()
	{
		OnBlockAllGuiInputEvent();
		yield return new WaitForSeconds(0.3f);
		
		menuPanelManager.Dismiss();
		menuBgPanelManager.Dismiss();
		GUICameraIcons.instance.TranslateIcon(0);
		wasCameraZoomed = false;
		if (MainCamera.instance.IsCameraZoomed())
		{
			MainCamera.instance.DoubleTapZoomCamera();
			wasCameraZoomed = true;
		}
		
		yield return new WaitForSeconds(0.3f);

		SavePicture();
		
		yield return new WaitForSeconds(0.6f);
		OnExitEvent();
	}
	
	/// <summary>
	/// Ends after saving and never exits by itself. The exit comes from Update when SavePicture has
	/// started a chained upload, which happens only in EDIT_NEW_PICTURE mode.
	/// </summary>
	IEnumerator SaveChainedPictureThenExit()
	{
		Dbug.log("Starting SaveChainedPictureThenExit()");
		OnBlockAllGuiInputEvent();
		yield return new WaitForSeconds(0.3f);
		
		menuPanelManager.Dismiss();
		menuBgPanelManager.Dismiss();
		GUICameraIcons.instance.TranslateIcon(0);
		wasCameraZoomed = false;
		if (MainCamera.instance.IsCameraZoomed()) 
		{
			MainCamera.instance.DoubleTapZoomCamera();
			wasCameraZoomed = true;
		}
		
		yield return new WaitForSeconds(0.3f);		
		
		SavePicture();
	}
	
	// Event from panel
	public void OnSaveAndCreateNewDoodleEvent()
	{
		StartCoroutine(CreateNewDoodle(true));
	}
	
	// Event from panel
	public void OnCreateNewDoodleEvent()
	{
		StartCoroutine(CreateNewDoodle(false));
	}
	
	/// <summary>
	/// Hides the panels and unzooms, optionally saves, then wipes the page and all undo history and
	/// starts a fresh picture in EDIT_NEW_PICTURE mode.
	/// </summary>
	IEnumerator CreateNewDoodle(bool savePictureFirst)
	{
		menuPanelManager.Dismiss();
		menuBgPanelManager.Dismiss();
		GUICameraIcons.instance.TranslateIcon(0);
		wasCameraZoomed = false;
		if (MainCamera.instance.IsCameraZoomed()) 
		{
			MainCamera.instance.DoubleTapZoomCamera();
			wasCameraZoomed = true;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		if (savePictureFirst)
		{
			SavePicture();
			yield return new WaitForSeconds(0.6f);
		}
		
		// Undo history is emptied before ClearPage, so ClearPage's snapshot becomes the sole base
		// entry, which UndoAction never pops.
		ClearUndoStack(eUndoRedoOrigin.PAGEOBJECT);
		ClearRedoStack(eUndoRedoOrigin.PAGEOBJECT);
		paintSurface.ClearUndoRedoLists();
		ClearPage();
		
		ContentPackManager.instance.ResetContentList();
		
		// The mode is set to EDIT_NEW_PICTURE so the next save creates a new item rather than
		// overwriting the previous one.
		PlayerPrefs.SetInt("PaintAppMode", (int)ePaintMode.EDIT_NEW_PICTURE);
		
		menuBgPanelManager.BringIn("BackgroundPanel");
		menuPanelManager.BringIn("ToolsMenu");
		// The undo and redo buttons go off because only the base entry remains.
		DeactivateToolbarButtons();
		
		yield return new WaitForSeconds(0.3f);
	}
	
	// Event from panel
	public void OnSavePictureDontExitEvent()
	{
		StartCoroutine(SavePictureDontExit());
	}
	
	/// <summary>
	/// Same save sequence as SavePictureThenExit, but afterwards it brings back the background and
	/// disk panels, zooms the camera again if it was zoomed, and unblocks input.
	/// </summary>
	IEnumerator SavePictureDontExit()
	{
		OnBlockAllGuiInputEvent();
		
		menuPanelManager.Dismiss();
		menuBgPanelManager.Dismiss();
		GUICameraIcons.instance.TranslateIcon(0);
		wasCameraZoomed = false;
		if (MainCamera.instance.IsCameraZoomed())
		{
			MainCamera.instance.DoubleTapZoomCamera();
			wasCameraZoomed = true;
		}
		
		yield return new WaitForSeconds(0.3f);

		SavePicture();
		
		yield return new WaitForSeconds(0.6f);
		
		menuBgPanelManager.BringIn("BackgroundPanel");
		menuPanelManager.BringIn("DiskFunctions");
		if (wasCameraZoomed)
		{
			MainCamera.instance.DoubleTapZoomCamera();
		}
		OnResetAllGuiInputEvent();
		
		yield return new WaitForSeconds(0.3f);
	}
	
	// Export XML file with all latest page data
	public void ExportXML(string pictureGUID)
	{
		// Writes the whole story, refreshed with the active packs, to the GUID-named .xml file in
		// the platform's folder. Any existing file is deleted first, and a new one is created and
		// written.
		story.SaveData(ContentPackManager.instance.GetActiveContentPacks());
		string serializedPaintData = story.ExportXML();
		string path = string.Empty;
		
		if (Application.isEditor ||
				Application.platform == RuntimePlatform.WindowsPlayer ||
				Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.OSXEditor)
		{
			path = Application.persistentDataPath + "/" + pictureGUID + ".xml";
		}
		else
		{
			path = SharedScripts.instance.GetiPhoneDocumentsPath();
			path = path + "/" + pictureGUID + ".xml";
		}
		
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		
		// Create the file.
		using (FileStream fs = File.Create(path))
		{
			AddText (fs, serializedPaintData);
		}
	}
	
	/// <summary>
	/// Reads the file, decodes it as UTF-8 and passes the text to ParseXML. Returns false without
	/// touching story data when the file is missing or empty, and true once parsing has run.
	/// </summary>
	bool ImportXML(string path)
	{
		if (!File.Exists(path))
		{
			UnityEngine.Debug.Log("ImportXML: Story file doesn't exists: " + path);
			return false;
		}
		
		StringBuilder xmlLoadData = new StringBuilder();
		
		
		using (FileStream fsSource = File.OpenRead(path))
		{
			// read the source file into a byte array
			byte[] bytes = new byte[fsSource.Length];
			UTF8Encoding encoding = new UTF8Encoding(true);
			
			while (fsSource.Read(bytes, 0, bytes.Length) > 0)
			{
				xmlLoadData.Append(encoding.GetString(bytes));
			}
		}
			
		if (xmlLoadData.Length == 0)
		{
			return false;
		}
		
		ParseXML(xmlLoadData.ToString());
		
		return true;
	}
	
	void ParseXML(string content)
	{				
		XMLParser parser = new XMLParser();
		XMLNode rootNode = null;
		rootNode = parser.Parse(content);
		
		// Get all pages
		XMLNodeList pageList = rootNode.GetNodeList("story>0>page");
		// With no pages, the method returns before the destroy below, so the existing page data
		// stays as it was.
		if (null == pageList)
		{
			UnityEngine.Debug.Log("ParseXML: No pages found in story");
			return;
		}
		
		// Activate the packs required to display these assets
		XMLNode packNode = (XMLNode)pageList[0];
		string packsTitles = packNode.GetValue("@contentpacks");
		
		// A comma-separated value such as 'X,Y' activates packs X and Y; this attribute is read
		// from the first page only.
		string[] strs = packsTitles.Split(',');
		foreach(string s in strs)
		{
			ContentPackManager.instance.ActivateContentPack(ContentPackManager.instance.GetContentPackEnumByName(s));
		}
		
		story.DestroyAllPageData();
		int i;
		for (i = 0; i < pageList.Count; i++)
		{
			story.AddPageData();
			//Add objects onto the page
			XMLNodeList nodeList = rootNode.GetNodeList("story>" + i + ">page>0>object");
			// A page with no objects ends the parse here, so later pages get no data.
			if (null == nodeList)
			{
				UnityEngine.Debug.Log("ParseXML: No object found in page");
				return;
			}
			
			foreach(XMLNode n in nodeList)
			{
				// Get the object type and process accordingly
				string type = n.GetValue("@type");
				switch (type)
				{
					case "BACKGROUND":
						sBackground backgroundData = new sBackground();
						// A missing id is made from the type name and Time.time.
						backgroundData.id = (n.GetValue("@id") != null ? n.GetValue("@id") : "background_" + Time.time);
						// A missing contentpack element defaults to GENERIC. Parse calls
						// throw on malformed numbers.
						backgroundData.contentPack = (eContentPack)((n.GetValue("contentpack>0>_text") != null) ? int.Parse(n.GetValue("contentpack>0>_text")) : (int)eContentPack.GENERIC);
						
						UnityEngine.Debug.Log("PAINTAPP->PARSEXML->BACKGROUND: " + ((int)backgroundData.contentPack));

						backgroundData.texture = (n.GetValue("texture>0>_text") != null ? n.GetValue("texture>0>_text") : "PatternBg01");
						// Colour is read only if the red element exists, and green, blue and alpha
						// are then parsed as well. Without it, backgrounds default to white, and
						// shapes and texts to black.
						backgroundData.color = ((n.GetValue("colorr>0>_text") != null) ? new Color(float.Parse(n.GetValue("colorr>0>_text")), float.Parse(n.GetValue("colorg>0>_text")), float.Parse(n.GetValue("colorb>0>_text")), float.Parse(n.GetValue("colora>0>_text"))) : Color.white);
						story.AddObjectData(backgroundData);
						break;
					case "FOREGROUND":
						sForeground foregroundData = new sForeground();
						foregroundData.id = (n.GetValue("@id") != null ? n.GetValue("@id") : "foreground_" + Time.time);
						foregroundData.contentPack = (eContentPack)((n.GetValue("contentpack>0>_text") != null) ? int.Parse(n.GetValue("contentpack>0>_text")) : (int)eContentPack.GENERIC);
						foregroundData.texture = (n.GetValue("texture>0>_text") != null ? n.GetValue("texture>0>_text") : "PatternBg01");
						story.AddObjectData(foregroundData);
						break;
					case "SHAPE":
						sShape shapeData = new sShape();
						shapeData.id = (n.GetValue("@id") != null ? n.GetValue("@id") : "shape_" + Time.time);
						shapeData.contentPack = (eContentPack)((n.GetValue("contentpack>0>_text") != null) ? int.Parse(n.GetValue("contentpack>0>_text")) : (int)eContentPack.GENERIC);
						// A missing prefab, position, rotation or scale falls back to a square
						// prefab, the origin, zero rotation and unit scale.
						shapeData.prefab =  (n.GetValue("prefab>0>_text") != null ? n.GetValue("prefab>0>_text") : "pfbShapeSquare");
						shapeData.position = (n.GetValue("posx>0>_text") != null ? new Vector3(float.Parse(n.GetValue("posx>0>_text")), float.Parse(n.GetValue("posy>0>_text")), float.Parse(n.GetValue("posz>0>_text"))) : Vector3.zero);
						shapeData.rotation = (n.GetValue("rotx>0>_text") != null ? new Vector3(float.Parse(n.GetValue("rotx>0>_text")), float.Parse(n.GetValue("roty>0>_text")), float.Parse(n.GetValue("rotz>0>_text"))) : Vector3.zero);
						shapeData.scale = ((n.GetValue("scalex>0>_text") != null) ? new Vector3(float.Parse(n.GetValue("scalex>0>_text")), float.Parse(n.GetValue("scaley>0>_text")), float.Parse(n.GetValue("scalez>0>_text"))) : new Vector3(1f, 1f, 1f));
						shapeData.color = ((n.GetValue("colorr>0>_text") != null) ? new Color(float.Parse(n.GetValue("colorr>0>_text")), float.Parse(n.GetValue("colorg>0>_text")), float.Parse(n.GetValue("colorb>0>_text")), float.Parse(n.GetValue("colora>0>_text"))) : Color.black);
						// Flip flags are stored as ints; DisplayObject treats any value above 0 as
						// flipped.
						shapeData.isFlippedH = ((n.GetValue("flippedhoriz>0>_text") != null) ? int.Parse(n.GetValue("flippedhoriz>0>_text")) : 0);
						shapeData.isFlippedV = ((n.GetValue("flippedvert>0>_text") != null) ? int.Parse(n.GetValue("flippedvert>0>_text")) : 0);
						story.AddObjectData(shapeData);
						break;
					case "STAMP":
						sStamp stampData = new sStamp();
						stampData.id = (n.GetValue("@id") != null ? n.GetValue("@id") : "stamp_" + Time.time);
						stampData.contentPack = (eContentPack)((n.GetValue("contentpack>0>_text") != null) ? int.Parse(n.GetValue("contentpack>0>_text")) : (int)eContentPack.GENERIC);
						
						UnityEngine.Debug.Log("STAMP->PAINTAPP->PARSEXML->: " + ((int)stampData.contentPack));
						
						stampData.prefab =  (n.GetValue("prefab>0>_text") != null ? n.GetValue("prefab>0>_text") : "pfbStampEmoticon05");
						stampData.position = (n.GetValue("posx>0>_text") != null ? new Vector3(float.Parse(n.GetValue("posx>0>_text")), float.Parse(n.GetValue("posy>0>_text")), float.Parse(n.GetValue("posz>0>_text"))) : Vector3.zero);
						stampData.rotation = (n.GetValue("rotx>0>_text") != null ? new Vector3(float.Parse(n.GetValue("rotx>0>_text")), float.Parse(n.GetValue("roty>0>_text")), float.Parse(n.GetValue("rotz>0>_text"))) : Vector3.zero);
						stampData.scale = ((n.GetValue("scalex>0>_text") != null) ? new Vector3(float.Parse(n.GetValue("scalex>0>_text")), float.Parse(n.GetValue("scaley>0>_text")), float.Parse(n.GetValue("scalez>0>_text"))) : new Vector3(1f, 1f, 1f));
						stampData.isFlippedH = ((n.GetValue("flippedhoriz>0>_text") != null) ? int.Parse(n.GetValue("flippedhoriz>0>_text")) : 0);
						stampData.isFlippedV = ((n.GetValue("flippedvert>0>_text") != null) ? int.Parse(n.GetValue("flippedvert>0>_text")) : 0);
						story.AddObjectData(stampData);
						break;
					case "TEXT":
						sTextField textData = new sTextField();
						textData.id = (n.GetValue("@id") != null ? n.GetValue("@id") : "text_" + Time.time);
						textData.contentPack = (eContentPack)((n.GetValue("contentpack>0>_text") != null) ? int.Parse(n.GetValue("contentpack>0>_text")) : (int)eContentPack.GENERIC);
						textData.text = (n.GetValue("text>0>_text") != null ? n.GetValue("text>0>_text") : "Doodle Tales");
						// A missing font element means font 0, the prefab's own font.
						textData.fontIndex = (n.GetValue("font>0>_text") != null ? int.Parse(n.GetValue("font>0>_text")) : 0);
						textData.position = (n.GetValue("posx>0>_text") != null ? new Vector3(float.Parse(n.GetValue("posx>0>_text")), float.Parse(n.GetValue("posy>0>_text")), float.Parse(n.GetValue("posz>0>_text"))) : Vector3.zero);
						textData.rotation = (n.GetValue("rotx>0>_text") != null ? new Vector3(float.Parse(n.GetValue("rotx>0>_text")), float.Parse(n.GetValue("roty>0>_text")), float.Parse(n.GetValue("rotz>0>_text"))) : Vector3.zero);
						textData.scale = ((n.GetValue("scalex>0>_text") != null) ? new Vector3(float.Parse(n.GetValue("scalex>0>_text")), float.Parse(n.GetValue("scaley>0>_text")), float.Parse(n.GetValue("scalez>0>_text"))) : new Vector3(1f, 1f, 1f));
						textData.color = ((n.GetValue("colorr>0>_text") != null) ? new Color(float.Parse(n.GetValue("colorr>0>_text")), float.Parse(n.GetValue("colorg>0>_text")), float.Parse(n.GetValue("colorb>0>_text")), float.Parse(n.GetValue("colora>0>_text"))) : Color.black);
						story.AddObjectData(textData);
						break;
					default:
						UnityEngine.Debug.Log("Error: Object type not recognised!");
						break;
				}
			}
		}
	}

	/// <summary>
	/// Writes the string's UTF-8 bytes at the stream's current position in a single call.
	/// </summary>
	private void AddText(FileStream fs, string value)
	{
		UTF8Encoding encoding = new UTF8Encoding(true);
		byte[] info = encoding.GetBytes(value);
		fs.Write(info, 0, info.Length);
	}
	
	// EVENT from menu bar
    public void OnTakeScreenshotForGalleryEvent(string fileName)
	{
		StartCoroutine(TakeScreenshotThenSaveToPhotos(fileName));
	}
	
	public void OnTakeScreenshotForEmailEvent()
	{
		UnityEngine.Debug.Log("GHJNHNDFNKLMDFHN");
	}
	
  	public void OnTakeScreenshotForFacebookEvent()
	{
	}

	public void OnUploadCurrentPicToCommunityEvent()
	{
		// Ignored while an upload is still being polled; the coroutine checks the same flag again.
		if (!isPictureToBeUploaded)
		{
			StartCoroutine(UploadCurrentPicToCommunity());
		}
		else
		{
			UnityEngine.Debug.Log("Warning: currently uploading item - try again in a few seconds.");
		}
	}
	
	/// <summary>
	/// Saves the picture first, then reloads the user's picture list so the just-saved item is in
	/// it, finds that item by GUID and starts the upload. Update polls from there.
	/// </summary>
	IEnumerator UploadCurrentPicToCommunity()
	{
		if (!isPictureToBeUploaded)
		{
			OnBlockAllGuiInputEvent();
					
			menuPanelManager.Dismiss();
			menuBgPanelManager.Dismiss();
			
			GUICameraIcons.instance.TranslateIcon(0);
			wasCameraZoomed = false;
			if (MainCamera.instance.IsCameraZoomed()) 
			{
				MainCamera.instance.DoubleTapZoomCamera();
				wasCameraZoomed = true;
			}

			yield return new WaitForSeconds(0.3f);
			
			SavePicture();
			yield return new WaitForSeconds(0.6f);
			
			// Upload to community
			localPicListForUploading.ClearList();
			localPicListForUploading.Load_Local_MyPictures(GetCurrentUserEmail());
			
			int index = 0;
			// After SavePicture, a new picture's mode is already EDIT_CURRENT_PICTURE, so its GUID
			// is found here; story pages are looked up by StoryEditorPageGUID.
			if ((int)ePaintMode.EDIT_CURRENT_PICTURE == PlayerPrefs.GetInt("PaintAppMode"))
			{
				index = localPicListForUploading.GetItemIndexByGUID(PlayerPrefs.GetString("CurrentPictureGUID"));
			}
			else
			{
				index = localPicListForUploading.GetItemIndexByGUID(PlayerPrefs.GetString("StoryEditorPageGUID"));
			}
			
			localPicListForUploading.StartUpload_Picture(index);
			isPictureToBeUploaded = true;
		}
	}
	
	/// <summary>
	/// On iPhone it waits a second, checks for the named file in the documents folder, and deletes
	/// it 0.6 s after the panels return. On other platforms the surface writes the picture to disk,
	/// and the returned location is shown to the user. Either way the panels, the zoom and input
	/// are restored.
	/// </summary>
	IEnumerator TakeScreenshotThenSaveToPhotos(string fileName)
	{
		string filePath = string.Empty;
		string saveLocation = string.Empty;
		
		OnBlockAllGuiInputEvent();

		menuPanelManager.Dismiss();
		menuBgPanelManager.Dismiss();
		
		GUICameraIcons.instance.TranslateIcon(0);
		wasCameraZoomed = false;
		if (MainCamera.instance.IsCameraZoomed()) 
		{
			MainCamera.instance.DoubleTapZoomCamera();
			wasCameraZoomed = true;
		}

		yield return new WaitForSeconds(0.3f);
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			yield return new WaitForSeconds(1f);

			filePath = SharedScripts.instance.GetiPhoneDocumentsPath() + "/" + fileName;
			if (File.Exists(filePath))
			{
				UnityEngine.Debug.Log("PICTURE SAVED TO PHOTO ALBUM: " + filePath);
			}
			else
			{
				UnityEngine.Debug.Log("FILE not found: " + filePath);
			}
		}
		else
		{
			// Handle returning save location
			saveLocation = paintSurface.SavePictureToHardDrive();
			
			yield return new WaitForSeconds(0.6f);
		}
		
		menuBgPanelManager.BringIn("BackgroundPanel");
		menuPanelManager.BringIn("DiskFunctions");
		if (wasCameraZoomed)
		{
			MainCamera.instance.DoubleTapZoomCamera();
		}
		OnResetAllGuiInputEvent();
		
		// Delete locally at once for iOS
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			yield return new WaitForSeconds(0.6f);
			System.IO.File.Delete(filePath);
		}
		// Show message to user on save location
		else if (string.Empty != saveLocation)
		{
			// An empty location gives the generic message instead of a path.
			PopupManager.instance.ShowMessageOk(null,"Your Drawing was saved to: " + saveLocation);
		}
		else
		{
			PopupManager.instance.ShowMessageOk(null, "Your Drawing was saved to your local pictures folder.");
		}
	}
	
	IEnumerator TakeScreenshotThenEmail()
	{		
		OnBlockAllGuiInputEvent();

		menuPanelManager.Dismiss();
		menuBgPanelManager.Dismiss();
		
		GUICameraIcons.instance.TranslateIcon(0);
		wasCameraZoomed = false;
		if (MainCamera.instance.IsCameraZoomed()) 
		{
			MainCamera.instance.DoubleTapZoomCamera();
			wasCameraZoomed = true;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// The screenshot name is a random GUID plus '.png'; OnMailComposerFinishedEvent deletes a
		// file of that name.
		screenshotName = FSItemList.GetRandomGUID() + ".png";
		
		UnityEngine.Debug.Log("TAKING SCREENSHOT");
		UnityEngine.Debug.Log("STARTING MAIL COMPOSER COROUTINE: " + screenshotName);
		
		string path = string.Empty;
		if (Application.isEditor ||
				Application.platform == RuntimePlatform.WindowsPlayer ||
				Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.OSXEditor)
		{
			path = Application.persistentDataPath + "/" + screenshotName;
		}
		else
		{
			path = SharedScripts.instance.GetiPhoneDocumentsPath() + "/" + screenshotName;
		}
		
		UnityEngine.Debug.Log("PATH: " + path);

		UnityEngine.Debug.Log("JUST AFTER: SHOW MAIL COMPOSER");
	}
	/// <summary>
	/// Restores the panels, the zoom and input, then deletes the file named by screenshotName if it
	/// exists.
	/// </summary>
	void OnMailComposerFinishedEvent(string result)
	{
		UnityEngine.Debug.Log("MAIL COMPOSER FINISHED: " + result);
       	menuBgPanelManager.BringIn("BackgroundPanel");
		menuPanelManager.BringIn("DiskFunctions");
		if (wasCameraZoomed)
		{
			MainCamera.instance.DoubleTapZoomCamera();
		}
		OnResetAllGuiInputEvent();
		
		// Delete file
		string path = string.Empty;
		if (Application.isEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.OSXEditor)
		{
			path = Application.persistentDataPath + "/" + screenshotName;
		}
		else
		{
			path = SharedScripts.instance.GetiPhoneDocumentsPath();
			path = path + "/" + screenshotName;
		}
		
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
	
	IEnumerator TakeScreenshotThenFacebook()
	{		
		OnBlockAllGuiInputEvent();
		
		menuPanelManager.Dismiss();
		menuBgPanelManager.Dismiss();
		
		GUICameraIcons.instance.TranslateIcon(0);
		wasCameraZoomed = false;
		if (MainCamera.instance.IsCameraZoomed()) 
		{
			MainCamera.instance.DoubleTapZoomCamera();
			wasCameraZoomed = true;
		}
		
		yield return new WaitForSeconds(0.6f);
		
		screenshotName = FSItemList.GetRandomGUID() + ".png";
		
		// While this flag is set, Update stays in its empty branch until
		// OnFacebookPostFinishedEvent clears it.
		isUploadingToFacebook = true;
	}
	

	
	/// <summary>
	/// Restores the panels, the zoom and input, deletes the screenshot file, and releases Update
	/// from its wait.
	/// </summary>
	void OnFacebookPostFinishedEvent(object obj)
	{
		UnityEngine.Debug.Log("FACEBOOK POST FINISHED");
		
		menuBgPanelManager.BringIn("BackgroundPanel");
		menuPanelManager.BringIn("DiskFunctions");
		if (wasCameraZoomed)
		{
			MainCamera.instance.DoubleTapZoomCamera();
		}
		
		OnResetAllGuiInputEvent();
		
		// Delete file
		string path = string.Empty;
		if (Application.isEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.OSXEditor)
		{
			path = Application.persistentDataPath + "/" + screenshotName;
		}
		else
		{
			path = SharedScripts.instance.GetiPhoneDocumentsPath();
			path = path + "/" + screenshotName;
		}
		
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		
		isUploadingToFacebook = false;
	}
	/// <summary>
	/// Restores the panels, the zoom and input, and deletes the screenshot file.
	/// </summary>
	void OnFacebookPostFailedEvent(string result)
	{
		UnityEngine.Debug.Log("FACEBOOK POST FAILED: " + result);
		
		menuBgPanelManager.BringIn("BackgroundPanel");
		menuPanelManager.BringIn("DiskFunctions");
		if (wasCameraZoomed)
		{
			MainCamera.instance.DoubleTapZoomCamera();
		}
		
		OnResetAllGuiInputEvent();
		
		// Delete file
		string path = string.Empty;
		if (Application.isEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.OSXEditor)
		{
			path = Application.persistentDataPath + "/" + screenshotName;
		}
		else
		{
			path = SharedScripts.instance.GetiPhoneDocumentsPath();
			path = path + "/" + screenshotName;
		}
		
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
	
	/// <summary>
	/// An empty stored email becomes 'anonymous', the same placeholder SavePicture uses.
	/// </summary>
	private string GetCurrentUserEmail()
	{
		string email = PlayerPrefs.GetString("ProfileEmail");
		if(string.Empty == email || string.Empty == email)
		{
			email = "anonymous";
		}
		
		UnityEngine.Debug.Log("PAINT APP: EMAIL: " + email);
		
		return email;
	}
}
