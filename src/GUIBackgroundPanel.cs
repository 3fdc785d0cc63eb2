/*
 * Drives the toolbar strip of a painting screen. It mirrors undo, redo, stamp, back and zoom
 * states onto its buttons by copying the look of matching prefab buttons, then re-raises its own
 * static events so other listeners can follow. One slider holds a shared 0..1 range value.
 * Depending on the GUI state, that value sizes the selected page object, the current tool's brush
 * radius and icon, or the camera zoom. A 16-slot colour swatch list is backed by a queue of the
 * most recently added colours, shown newest first. Start must run before the swatch, icon and
 * sizing methods are used, because it fills the queue, finds the paint surface and subscribes to
 * events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIBackgroundPanel : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it stays null until this component's Start has run; SetToolColourFromSwatch
	/// reaches the zoom button through it.
	/// </summary>
	public static GUIBackgroundPanel instance;
	
    public delegate void GUIBackgroundPanelEventHandler();
    
    /// <summary>
    /// Static events that other code can subscribe to; each paired On... handler first restyles its
    /// button and then raises the matching event, so subscribers see the new button state.
    /// </summary>
    public static event GUIBackgroundPanelEventHandler RedoOffEvent;
    public static event GUIBackgroundPanelEventHandler RedoOnEvent;
    public static event GUIBackgroundPanelEventHandler UndoOffEvent;
    public static event GUIBackgroundPanelEventHandler UndoOnEvent;
    public static event GUIBackgroundPanelEventHandler StampFeatureOffEvent;
    public static event GUIBackgroundPanelEventHandler StampFeatureOnEvent;
    public static event GUIBackgroundPanelEventHandler BackOffEvent;
    public static event GUIBackgroundPanelEventHandler BackOnEvent;
    public static event GUIBackgroundPanelEventHandler AlignTopEvent;
    public static event GUIBackgroundPanelEventHandler AlignBottomEvent;
    public static event GUIBackgroundPanelEventHandler ZoomOffEvent;
    public static event GUIBackgroundPanelEventHandler ZoomOnEvent;
    
    /// <summary>
    /// Panel manager used to bring in the property panel for the tool whose icon was touched.
    /// </summary>
    public UIPanelManager panelMenuManager;

    /// <summary>
    /// Single slider whose 0..1 value is reused for object size, brush radius or zoom, depending on
    /// the GUI state when it is read.
    /// </summary>
    public UISlider guiSlider;
    /// <summary>
    /// Holds the 16 swatch items created in Start; item 0 always shows the newest colour in the
    /// queue.
    /// </summary>
    public UIScrollList listColourSwatches;
    public GameObject pfbListItemColourSwatch;

    public UIButton btnRedo;
    public UIButton btnUndo;
    public UIButton btnStamp;
    public UIButton btnStampAndDestroy;
    public UIButton btnZoomMode;
    public UIButton btnBack;
    public UIButton btnAlignTB;
    public UIButton btnHide;

    /// <summary>
    /// Prefab buttons whose UIButton settings are copied onto the live buttons to show on/off
    /// states; the live buttons are never replaced, only restyled.
    /// </summary>
    public GameObject pfbBtnRedoOff;
    public GameObject pfbBtnRedoOn;
    public GameObject pfbBtnUndoOff;
    public GameObject pfbBtnUndoOn;
    public GameObject pfbBtnStampOff;
    public GameObject pfbBtnStampOn;
    public GameObject pfbBtnStampDestroyOff;
    public GameObject pfbBtnStampDestroyOn;
    public GameObject pfbBtnBackOff;
    public GameObject pfbBtnBackOn;
    public GameObject pfbBtnAlignTop;
    public GameObject pfbBtnAlignBottom;
    public GameObject pfbBtnZoomOff;
    public GameObject pfbBtnZoomOn;
    
    /// <summary>
    /// Found by name in Start and used for the current brush colour when a tool icon is created or
    /// recoloured.
    /// </summary>
    private PaintBrushSurface paintSurface = null;
    
    private Vector3 posAlignScreenBottom = Vector3.zero;
    private Vector3 posAlignScreenTop = Vector3.zero;

	/// <summary>
	/// Last scale computed by SetToolIconSize.
	/// </summary>
	private float currentToolIconScale = 0.5f;

    /// <summary>
    /// Slider value captured by UpdateRangeValue; UpdateToolWidth and SetToolIcon size things from
    /// this copy rather than reading the slider directly.
    /// </summary>
    private float lastRangeValue = 0.5f;
    
    /// <summary>
    /// Upper bound for page object sizing; UpdateRangeByObjectSize overwrites it and
    /// ResetMaxPageObjectSize restores 15.
    /// </summary>
    private float maxUnitSize = 15.0f;  // Default.
    private float minUnitSize = 0.25f;

    /// <summary>
    /// Only stored and returned through AlignedScreenTop; nothing in this class reads it to move
    /// anything.
    /// </summary>
    private bool isAlignedScreenTop = false;

    /// <summary>
    /// Set at the end of Start so that OnEnable does not subscribe a second time on the first
    /// enable, which Unity runs before Start.
    /// </summary>
    private bool isStartEventComplete = false;
    
    /// <summary>
    /// Icon instance for the current tool, parented next to this panel; SetToolIcon destroys and
    /// replaces it when the tool type changes.
    /// </summary>
    private Transform currentToolIcon = null;
    /// <summary>
    /// Type of the icon now shown, compared in SetToolIcon to skip rebuilding an unchanged icon.
    /// </summary>
    private ePageObjectToolType currentType = ePageObjectToolType.NULL;
    
    /// <summary>
    /// Oldest colour at the head, newest at the tail, capped at 16 by UpdateSwatchColours.
    /// </summary>
    private Queue<Color> colourSwatches = null;
    
    //
    // INTERFACE
    //

    public Vector3 PosAlignScreenBottom
    {
        get { return posAlignScreenBottom; }
    }
    
    public Vector3 PosAlignScreenTop
    {
        get { return posAlignScreenTop; }
    }
    
    public bool AlignedScreenTop
    {
        get { return isAlignedScreenTop; }
        set { isAlignedScreenTop = value; }
    }
    
	// this calss is attached to a child of a GUIPanel
	// the parent GUIpanel has the same name as its child
	// this returns that parent panel name
	public string PanelName
	{
		get{return transform.parent.name;}
	}

    public float MaxPageObjectSize
    {
        get { return maxUnitSize; }
        set { maxUnitSize = value; }
    }
    
    public float MinPageObjectSize
    {
        get { return minUnitSize; }
    }

    /// <summary>
    /// Reads list item 0, which after UpdateSwatchColours is the most recently added colour; this
    /// needs Start to have created the list items.
    /// </summary>
    public Color FirstSwatchColour
    {
        get
        {
            UIListItem item = (UIListItem)listColourSwatches.GetItem(0);
            return item.Color;
        }
    }

    /// <summary>
    /// Copies the off-state button look onto the back button, then tells subscribers; OnBackOnEvent
    /// does the same with the on-state prefab.
    /// </summary>
    public void OnBackOffEvent()
    {
        btnBack.Copy(pfbBtnBackOff.GetComponent<UIButton>());
        if (BackOffEvent != null)
        {
            BackOffEvent();
        }
    }

    public void OnBackOnEvent()
    {
        btnBack.Copy(pfbBtnBackOn.GetComponent<UIButton>());
        if (BackOnEvent != null)
        {
            BackOnEvent();
        }
    }
    
    public void OnZoomOffEvent()
    {
        btnZoomMode.Copy(pfbBtnZoomOff.GetComponent<UIButton>());

        if (ZoomOffEvent != null)
        {
            ZoomOffEvent();
        }
    }
    
    /// <summary>
    /// Besides restyling and notifying, entering zoom asks the camera to refresh the toolbar
    /// slider, so the slider shows the zoom level rather than a tool size.
    /// </summary>
    public void OnZoomOnEvent()
    {
        btnZoomMode.Copy(pfbBtnZoomOn.GetComponent<UIButton>());
        
        if (ZoomOnEvent != null)
        {
            ZoomOnEvent();
        }
        
        MainCamera.instance.UpdateToolbarSlider();
    }
    
    /// <summary>
    /// Only swaps the align button's look; the stored screen positions and the alignment flag are
    /// left alone.
    /// </summary>
    public void SwitchAlignBtnBottom()
    {
        btnAlignTB.Copy(pfbBtnAlignBottom.GetComponent<UIButton>());
    }
    
    public void SwitchAlignBtnTop()
    {
        btnAlignTB.Copy(pfbBtnAlignTop.GetComponent<UIButton>());
    }
    
    public void ResetMaxPageObjectSize()
    {
        maxUnitSize = 15.0f;
    }
    
    /// <summary>
    /// Adds a colour to the swatch history unless it is already there. A known colour just scrolls
    /// the list to its item and leaves the order unchanged. A new colour is appended, dropping the
    /// oldest once 16 are held, then every swatch is rewritten newest first.
    /// </summary>
    public void UpdateSwatchColours(Color color)
    {
        Color[] colourArray = colourSwatches.ToArray();
        
        if (colourArray.Length > 0)
        {
            for (int i = 0; i < colourArray.Length; i++)
            {
                if (color == colourArray[i])
                {
					// The queue holds the oldest colour at index 0 while the list shows the newest
					// at item 0, so queue index i sits at list item Length - 1 - i. Example: with
					// 16 colours, queue index 15 (newest) is list item 0.
					int itemIndex = colourArray.Length - 1 - i;
                    listColourSwatches.ScrollToItem( itemIndex, 0.3f);
                    return;
                }
            }
        }
        
        System.Array.Clear(colourArray, 0, colourArray.Length);
        
        // Keeps the queue at 16 entries or fewer, matching the 16 list items created in Start.
        if (colourSwatches.Count < 16)
        {
            colourSwatches.Enqueue(color);
        } 
        else 
        {
            colourSwatches.Dequeue();
            colourSwatches.Enqueue(color);
        }
            
        // Rebuilt from the queue so the new colour is the last element.
        colourArray = colourSwatches.ToArray();
        
        int j = 0;
        UIListItem swatch = null;
        // Walks the array backwards while j walks the list forwards, so the newest colour lands on
        // item 0. With fewer than 16 colours, only the first Count items are written and the rest
        // keep their earlier Data.
        for (int i = colourArray.Length; i > 0 ; i--)
        {
            swatch = (UIListItem)listColourSwatches.GetItem(j++);
            swatch.Color = colourArray[i-1];
            // Data holds the colour that SetToolColourFromSwatch later unboxes when a swatch is
            // selected.
            swatch.Data = colourArray[i-1];
        }
        
        // Scrolls back to the start of the list, where the newly added colour now sits.
        listColourSwatches.ScrollListTo(0.0f);
    }
    
    /// <summary>
    /// Clamps to 0..1 before setting the slider; for example 1.3 becomes 1 and -0.2 becomes 0.
    /// </summary>
    public void UpdateRangeByPercentage(float percentage)
    {
        if (percentage < 0.0f)
        {
            percentage = 0.0f;
        }
        
        if (percentage > 1.0f)
        {
            percentage = 1.0f;
        }
        
        guiSlider.Value = percentage;
    }
    
    /// <summary>
    /// Sets the slider from a page object's size. The enum value, cast to int, becomes the new
    /// maximum and stays in effect for later UpdateToolWidth calls.
    /// </summary>
    public void UpdateRangeByObjectSize(float objSize, eStampMaxScale maxScale)
    {
        maxUnitSize = (int)maxScale;
        
        if (objSize < minUnitSize)
        {
            objSize = minUnitSize;
        }
        else if (objSize > maxUnitSize)
        {
            objSize = maxUnitSize;
        }
        
        // Example: with a maximum of 15 and objSize 7.625, (7.625 - 0.25) / (15 - 0.25) = 0.5.
        float sizeAsPercentage = (objSize - minUnitSize) / (maxUnitSize - minUnitSize);
        
        guiSlider.Value = sizeAsPercentage;
    }
    
    /// <summary>
    /// Reverses the radius formulas in UpdateToolWidth so the slider matches an existing brush
    /// radius. For example, PEN radius 32.25 gives (32.25 - 1.5) / 61.5 = 0.5. The result is not
    /// clamped, and unlisted tool types leave the slider at 0.
    /// </summary>
    public void UpdateRangeByBrushSize(float radius, ePageObjectToolType type)
    {
        float rangeValue = 0.0f;

        switch (type)
        {
            case ePageObjectToolType.PENCIL:
                rangeValue = (radius - 1.5f) / 5.0f;
                break;
            case ePageObjectToolType.PAINTBRUSH: 
                rangeValue = (radius - 1.5f) / 5.0f;
                break;
            case ePageObjectToolType.CRAYON: 
                rangeValue = (radius - 5.0f) / (17.0f - 5.0f);
                break;
            case ePageObjectToolType.PEN: 
                rangeValue = (radius - 1.5f) / 61.5f;
                break;
            case ePageObjectToolType.CHALK: 
                rangeValue = (radius - 10.0f) / 24.0f;
                break;
            case ePageObjectToolType.PATTERNBRUSH: 
                rangeValue = (radius - 10.0f) / 61.5f;
                break;
            case ePageObjectToolType.ERASERMEDIUM:
                rangeValue = (radius - 1.5f) / 61.5f;
                break;
        }
        
        guiSlider.Value = rangeValue;
    }

    //
    // PRIVATE METHODS
    //
    
    void OnDisable()
    {
        // Removes exactly the handlers that PostStartSetup adds, so a later OnEnable can add them
        // again without duplicates.
        PaintAppManager.RedoOffEvent -= new PaintAppManager.PaintAppManagerEventHandler(OnRedoOffEvent);
        PaintAppManager.RedoOnEvent -= new PaintAppManager.PaintAppManagerEventHandler(OnRedoOnEvent);
        PaintAppManager.UndoOffEvent -= new PaintAppManager.PaintAppManagerEventHandler(OnUndoOffEvent);
        PaintAppManager.UndoOnEvent -= new PaintAppManager.PaintAppManagerEventHandler(OnUndoOnEvent);
        PaintAppManager.StampFeatureOffEvent -= new PaintAppManager.PaintAppManagerEventHandler(OnStampFeatureOffEvent);
        PaintAppManager.StampFeatureOnEvent -= new PaintAppManager.PaintAppManagerEventHandler(OnStampFeatureOnEvent);
        
        GUIPanel.ToolIconTouchedEvent -= new GUIPanel.GUIPanelEventHandler(OnToolIconTouchedEvent);
        
        guiSlider.RemoveInputDelegate(OnShowGUISliderHelp);
        guiSlider.RemoveInputDelegate(SaveOnRangeSliderChange);
    }
    
    /// <summary>
    /// The first enable happens before Start, so subscriptions wait for Start; only later
    /// re-enables subscribe here.
    /// </summary>
    void OnEnable()
    {
        // Register for events here, after protos are created.
        if (isStartEventComplete)
        {
            PostStartSetup();
        }
    }
    
    // Use this for initialization
    public virtual void Start ()
    {
				instance = this;
        
        // Worked positions from the switch below: a height of 320 gives y = 541, 640 gives 640 -
        // 176 + 65 = 529, and 768 or any other height gives height - 163, which is 605 at 768.
        posAlignScreenBottom = new Vector3(0.0f, 0.0f, 4.0f);

			switch(Screen.height)
			{
				case 320:
					posAlignScreenTop = new Vector3(0.0f, Screen.height + 221, 4.0f);
	                break;
	            case 640:
	            	posAlignScreenTop = new Vector3(0.0f, Screen.height - 176 + 65, 4.0f);
	            	break;
	            case 768:
	            	posAlignScreenTop = new Vector3(0.0f, Screen.height - 163, 4.0f);
	            	break;
	            default:
	            	posAlignScreenTop = new Vector3(0.0f, Screen.height - 163, 4.0f);
	            	break;            
			}
		
        // Creates all 16 list items up front; UpdateSwatchColours only recolours existing items
        // and never creates them.
        UIListItem swatch = null;
        for (int i = 0; i < 16; i++)
        {
            swatch = (UIListItem)listColourSwatches.CreateItem(pfbListItemColourSwatch);
            swatch.Data = null;
        }
        
        // Fifteen preset colours go in here, so the call below adds the sixteenth and fills the
        // list.
        colourSwatches = new Queue<Color>(16);
        colourSwatches.Enqueue(GetColorFromRGB(255, 255, 255, 255));
        colourSwatches.Enqueue(GetColorFromRGB(0, 0, 0, 255));
        colourSwatches.Enqueue(GetColorFromRGB(89, 43, 39, 255));
        colourSwatches.Enqueue(GetColorFromRGB(222, 163, 92, 255));
        colourSwatches.Enqueue(GetColorFromRGB(244, 188, 167, 255));
        colourSwatches.Enqueue(GetColorFromRGB(15, 82, 35, 255));
        colourSwatches.Enqueue(GetColorFromRGB(100, 230, 62, 255));
        colourSwatches.Enqueue(GetColorFromRGB(205, 232, 34, 255));
        colourSwatches.Enqueue(GetColorFromRGB(22, 119, 133, 255));
        colourSwatches.Enqueue(GetColorFromRGB(31, 64, 154, 255));
        colourSwatches.Enqueue(GetColorFromRGB(133, 208, 208, 255));
        colourSwatches.Enqueue(GetColorFromRGB(71, 19, 105, 255));
        colourSwatches.Enqueue(GetColorFromRGB(249, 142, 182, 255));
        colourSwatches.Enqueue(GetColorFromRGB(255, 25, 13, 255));
        colourSwatches.Enqueue(GetColorFromRGB(255, 123, 36, 255));
        
        // This colour becomes the newest entry and so list item 0, which SetDefaultBrushColour
        // later applies as the starting tool colour.
        UpdateSwatchColours(GetColorFromRGB(255, 238, 37, 255));
        
        // If the camera object is missing, paintSurface stays null and the tool icon code that
        // reads BrushColour will fail.
        GameObject go = GameObject.Find("PaintSurfaceCamera");
        if (go)
        {
            paintSurface = go.GetComponent<PaintBrushSurface>();
        }
        else
        {
            Debug.Log("Error: Couldn't find paint surface camera - no paint surface or thumbnail renderer referenced.");
        }
        
        PostStartSetup();

        // Delayed by 0.1 seconds so the list items are filled and PaintAppManager is available
        // before the colour is read.
        Invoke("SetDefaultBrushColour", 0.1f);

        isStartEventComplete = true;
    }
    
    /// <summary>
    /// Subscribes to app and tool-icon events, hooks the slider input delegates, places the hide
    /// button and applies the current slider value. Start and OnEnable both call it, and OnDisable
    /// mirrors each subscription.
    /// </summary>
    void PostStartSetup()
    {
        PaintAppManager.RedoOffEvent += new PaintAppManager.PaintAppManagerEventHandler(OnRedoOffEvent);
        PaintAppManager.RedoOnEvent += new PaintAppManager.PaintAppManagerEventHandler(OnRedoOnEvent);
        PaintAppManager.UndoOffEvent += new PaintAppManager.PaintAppManagerEventHandler(OnUndoOffEvent);
        PaintAppManager.UndoOnEvent += new PaintAppManager.PaintAppManagerEventHandler(OnUndoOnEvent);
        PaintAppManager.StampFeatureOffEvent += new PaintAppManager.PaintAppManagerEventHandler(OnStampFeatureOffEvent);
        PaintAppManager.StampFeatureOnEvent += new PaintAppManager.PaintAppManagerEventHandler(OnStampFeatureOnEvent);
        
        GUIPanel.ToolIconTouchedEvent += new GUIPanel.GUIPanelEventHandler(OnToolIconTouchedEvent);
        
        // Delegates run in the order added; the help handler comes before the undo-saving handler.
        guiSlider.AddInputDelegate(OnShowGUISliderHelp);
        guiSlider.AddInputDelegate(SaveOnRangeSliderChange);

	        btnHide.transform.localPosition = new Vector3(452, -340, 0);
        
        // Uses lastRangeValue, which starts at 0.5, so the first tool or object is sized from
        // mid-range.
        UpdateToolWidth();
    }
    
    /// <summary>
    /// Applied as a tool colour (second argument false), not a background colour.
    /// </summary>
    void SetDefaultBrushColour()
    {
        PaintAppManager.instance.UpdateCurrentToolColour(FirstSwatchColour, false);
    }

    void OnRedoOffEvent()
    {
        btnRedo.Copy(pfbBtnRedoOff.GetComponent<UIButton>());
        if (RedoOffEvent != null)
			RedoOffEvent();
    }

    void OnRedoOnEvent()
    {
		btnRedo.Copy(pfbBtnRedoOn.GetComponent<UIButton>());
        if (RedoOnEvent != null)
            RedoOnEvent();
    }

    void OnUndoOffEvent()
    {
		btnUndo.Copy(pfbBtnUndoOff.GetComponent<UIButton>());
        if (UndoOffEvent != null)
			UndoOffEvent();
    }

    void OnUndoOnEvent()
    {
		btnUndo.Copy(pfbBtnUndoOn.GetComponent<UIButton>());
        if (UndoOnEvent != null)
            UndoOnEvent();
    }

    /// <summary>
    /// Restyles both stamp buttons together before raising the event.
    /// </summary>
    void OnStampFeatureOffEvent()
    {
        btnStamp.Copy(pfbBtnStampOff.GetComponent<UIButton>());
        btnStampAndDestroy.Copy(pfbBtnStampDestroyOff.GetComponent<UIButton>());
        if (StampFeatureOffEvent != null)
			StampFeatureOffEvent();
    }

    void OnStampFeatureOnEvent()
    {
        btnStamp.Copy(pfbBtnStampOn.GetComponent<UIButton>());
        btnStampAndDestroy.Copy(pfbBtnStampDestroyOn.GetComponent<UIButton>());
        if (StampFeatureOnEvent != null)
			StampFeatureOnEvent();
    }

    /// <summary>
    /// Only relays AlignTopEvent; it changes no button or position here.
    /// </summary>
    void OnAlignTopEvent()
    {
        if (AlignTopEvent != null)
			AlignTopEvent();
    }

    /// <summary>
    /// Does nothing while no tool icon exists. In help state it shows help for the tool instead of
    /// opening a panel; otherwise it opens the panel for the current tool's type.
    /// </summary>
    void OnToolIconTouchedEvent()
    {
        if (null != currentToolIcon)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                OnShowGUIToolIconHelp();
                return;
            }

            PageTool tool = PaintAppManager.instance.CurrentTool;

            switch (tool.Type)
            {
                case ePageObjectToolType.NULL: // Do nothing.
                    break;
                case ePageObjectToolType.SHAPE: 
                    panelMenuManager.BringIn("Shapes");
                    break;
                case ePageObjectToolType.STAMP:
                    panelMenuManager.BringIn("StampsProperties");
                    break;
                case ePageObjectToolType.TEXT:
                    panelMenuManager.BringIn("TextProperties");
                    break;
                case ePageObjectToolType.ERASERSMALL:
                case ePageObjectToolType.ERASERMEDIUM:
                case ePageObjectToolType.ERASERLARGE: 
                    panelMenuManager.BringIn("Erasers");
                    break;
                case ePageObjectToolType.CHALK:
                    // Marks colour picks as meant for pens and brushes; SetToolColourFromSwatch
                    // reads this key to choose between tool colour and background colour.
                    PlayerPrefs.SetString("ColorFunction", "PensBrushes");
                    panelMenuManager.BringIn("Colours");
                    break;
				case ePageObjectToolType.PAINTBRUSH:
                    PlayerPrefs.SetString("ColorFunction", "PensBrushes");
                    panelMenuManager.BringIn("Colours");
                    break;
                case ePageObjectToolType.PATTERNBRUSH:
                    panelMenuManager.BringIn("PensBrushesProperties");
                    break;
				case ePageObjectToolType.PEN:
                    PlayerPrefs.SetString("ColorFunction", "PensBrushes");
                    panelMenuManager.BringIn("Colours");
                    break;
                case ePageObjectToolType.PENCIL:
                    PlayerPrefs.SetString("ColorFunction", "PensBrushes");
                    panelMenuManager.BringIn("Colours");
                    break;
                case ePageObjectToolType.CRAYON:
                    PlayerPrefs.SetString("ColorFunction", "PensBrushes");
                    panelMenuManager.BringIn("Colours");
                    break;
            }
        }
    }
    
    /// <summary>
    /// Rebuilds the tool icon for a type: it destroys the old icon, instantiates the prefab for the
    /// new type, tints it with the brush colour, parents it beside this panel and scales it. Types
    /// without a case here, such as ERASERSMALL, leave no icon.
    /// </summary>
    public void SetToolIcon(ePageObjectToolType type)
    {
		if (null != currentToolIcon)
		{
			// PATTERNBRUSH always rebuilds because its prefab depends on the current pattern,
			// which can change while the type stays the same.
			if (type == currentType && type != ePageObjectToolType.PATTERNBRUSH)
			{
				// Don't update current tool, nothing's changed.
				return;
			}
		
			Destroy(currentToolIcon.gameObject);
			currentToolIcon = null;
			currentType = ePageObjectToolType.NULL;
		}

    	currentType = type;    	
    	
        switch(currentType)
        {
            case ePageObjectToolType.NULL:
                currentToolIcon = null;
                break;

            case ePageObjectToolType.SHAPE: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconShape"), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.STAMP: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconStamp"), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.TEXT: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconTextLabel"), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.ERASERMEDIUM: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconEraser"), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.CHALK: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconFeltPen"), Vector3.zero, Quaternion.identity);
                break;
           	case ePageObjectToolType.PAINTBRUSH: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconPaintBrush"), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.PATTERNBRUSH:
                // The pattern icon prefab name comes from the manager; an empty name falls back to
                // a fixed prefab.
                string name = PaintAppManager.instance.CurrentPatternIcon;
                
                if (String.Empty == name)
				{
                	name = "pfbBrush_Bubbles";
				}
				    
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab(name), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.PEN: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconPen"), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.PENCIL: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconPencil"), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.CRAYON: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconCrayon"), Vector3.zero, Quaternion.identity);
                break;
            case ePageObjectToolType.FILL: 
                currentToolIcon = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbToolIconFloodFill"), Vector3.zero, Quaternion.identity);
                break;
        }
        
        // Update icon colour as well.
        SetToolIconColor(paintSurface.BrushColour);
        
        // Skipped when the type has no icon prefab, so NULL and unlisted types get no positioning
        // or scaling.
        if (currentToolIcon)
        {
            // Parented to this panel's parent, the same object PanelName reads, at a fixed local
            // position.
            currentToolIcon.parent = gameObject.transform.parent;

				currentToolIcon.localPosition = new Vector3(97, -336, 0);

            switch (type)
            {
                case ePageObjectToolType.NULL:
                case ePageObjectToolType.SHAPE: 
                case ePageObjectToolType.STAMP:
                case ePageObjectToolType.TEXT:
                    currentToolIcon.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    break;
                case ePageObjectToolType.ERASERMEDIUM:
                    // Sizing uses lastRangeValue, so a new icon matches the slider's last captured
                    // value.
                    SetToolIconSize(lastRangeValue, 1.5f, 61.5f);
                    break;
                case ePageObjectToolType.FILL:
                    currentToolIcon.localScale = new Vector3(0.8f, 0.8f, 1.0f);
                    break;
                case ePageObjectToolType.CHALK:
                    SetToolIconSize(lastRangeValue, 10.0f, 24.0f);
                    break;
                case ePageObjectToolType.PAINTBRUSH:
                    SetToolIconSize(lastRangeValue, 1.5f, 61.5f);
                    break;
                case ePageObjectToolType.PEN:
                    SetToolIconSize(lastRangeValue, 1.5f, 61.5f);
                    break;
                case ePageObjectToolType.PENCIL:
                    SetToolIconSize(lastRangeValue, 1.5f, 5.0f);
                    break;
                case ePageObjectToolType.CRAYON:
                    SetToolIconSize(lastRangeValue, 5.0f, 18.0f);
                    break;
                case ePageObjectToolType.PATTERNBRUSH:
                    SetToolIconSize(lastRangeValue, 10, 61.5f);
                    // Pure white would blend into the background, so pattern brush icons are
                    // tinted grey when the brush colour is exactly white.
                    if (Color.white == paintSurface.BrushColour)
                    {
                        SetToolIconColor(Color.grey);
                    }
                    break;
            }
        }
    }
    
    /// <summary>
    /// Maps a 0..1 slider fraction to an icon scale. The fraction is placed within the tool's part
    /// of the shared 1.5..61.5 range, and that position becomes a scale from 0.025 up to 1.0.
    /// Example: CHALK (10..24) at 0.5 gives fractions 0.1417..0.375, so t = 0.2583 and scale =
    /// 0.025 + 0.2583 * 0.975 ≈ 0.277.
    /// </summary>
    public void SetToolIconSize(float targetSizeAsFraction, float sizeMin, float sizeMax)
    {
        if (currentToolIcon)
        {
            float fracMin = 0.0f;
            float fracMax = 1.0f;
            float range = 0.0f;
            
            if (1.5f > sizeMin)
            {
                sizeMin = 1.5f;
            }
            
            if (61.5f < sizeMax)
            {
                sizeMax = 61.5f;
            }
            
            // Width of the fixed 1.5..61.5 range that both bounds were clamped into.
            range = 60.0f;
            
            fracMin = (sizeMin - 1.5f) / range;
            fracMax = (sizeMax - 1.5f) / range;
            
            targetSizeAsFraction = fracMin + (fracMax - fracMin) * targetSizeAsFraction;
            currentToolIconScale = 0.025f + targetSizeAsFraction * 0.975f;
			string iconName = currentToolIcon.name;
			// Instances of pattern prefabs keep "pfbBrush" in their clone name, and those icons
			// are scaled 128 times larger.
			if (iconName.Contains("pfbBrush") == true)
			{
            	currentToolIcon.localScale = new Vector3(currentToolIconScale*128, currentToolIconScale*128, 1.0f);
           	}
           	else
			{
            	currentToolIcon.localScale = new Vector3(currentToolIconScale, currentToolIconScale, 1.0f);
			}
        }
    }
    
    /// <summary>
    /// Tints the icon through its MeshRenderer's material; icons without a MeshRenderer, or no icon
    /// at all, are left untouched.
    /// </summary>
    public void SetToolIconColor(Color color)
    {
        if (currentToolIcon)
        {
        	MeshRenderer renderer = currentToolIcon.gameObject.GetComponent<MeshRenderer>();
			if (renderer != null)
			{
	            renderer.material.color = color;
			}
        }
    }

    /// <summary>
    /// Public entry point that takes a fresh slider reading and reapplies it.
    /// </summary>
    public void ResetToolAndIconWidth()
    {
        UpdateRangeValue();
    }

    /// <summary>
    /// Copies the slider value first, because UpdateToolWidth and SetToolIcon only read
    /// lastRangeValue.
    /// </summary>
    private void UpdateRangeValue()
    {
        lastRangeValue = guiSlider.Value;

        UpdateToolWidth();
    }

    /// <summary>
    /// Applies lastRangeValue to one target, in priority order: camera zoom in zoom state, else the
    /// selected page object's scale, else the current tool's brush radius and icon size.
    /// </summary>
    private void UpdateToolWidth()
    {
        if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
        {
            MainCamera.instance.OnSetOrthoSizeByPercentEvent(lastRangeValue);

            return;
        }

        if (null != PaintAppManager.instance.CurrentObject)
        {
            // Example: with the range at 0.5 and a maximum of 15, the scale is 0.25 + 14.75 * 0.5
            // = 7.625; a text object would get 7.625 / 5 = 1.525.
            float scalar = minUnitSize + (maxUnitSize - minUnitSize)*lastRangeValue;
            Transform temp = PaintAppManager.instance.CurrentObject.transform;
            
            if (PaintAppManager.instance.CurrentObject.Type != ePageObjectToolType.TEXT)
            {
                // The z scale is copied from this panel's transform, not from the object's.
                temp.localScale = new Vector3(scalar, scalar, transform.localScale.z);
            }
            else
            {
                temp.localScale = new Vector3(scalar/5.0f, scalar/5.0f, transform.localScale.z);
            }
        }
        else if (PaintAppManager.instance.CurrentTool != null)
        {
            // Looks the paint surface up again into a local variable instead of using the field
            // set in Start.
            GameObject go = GameObject.Find("PaintSurfaceCamera");
            PaintBrushSurface paintSurface = null;
            if (go)
            {
                paintSurface = go.GetComponent<PaintBrushSurface>();
            }
            else
            {
                Debug.Log("Error: Couldn't find paint surface camera - no paint surface or thumbnail renderer referenced.");
            }

            ePageObjectToolType type = PaintAppManager.instance.CurrentTool.Type;

            // Each case sets the brush radius to a minimum plus the range value times a span,
            // which UpdateRangeByBrushSize inverts; for example, PEN at 0.5 gives 1.5 + 0.5 * 61.5
            // = 32.25.
            switch(type)
            {
                case ePageObjectToolType.PENCIL: 
                    paintSurface.SetupBrushRadius(1.5f + lastRangeValue*5.0f);
                    SetToolIconSize(lastRangeValue, 1.5f, 5.0f);
                    break;
                case ePageObjectToolType.PAINTBRUSH: 
                    paintSurface.SetupBrushRadius(1.5f + lastRangeValue*5.0f);
                    SetToolIconSize(lastRangeValue, 1.5f, 5.0f);
                    break;
                case ePageObjectToolType.CRAYON: 
                    paintSurface.SetupBrushRadius(5.0f + lastRangeValue*12.0f);
                    SetToolIconSize(lastRangeValue, 5.0f, 18.0f);
                    break;
                case ePageObjectToolType.PEN: 
                    paintSurface.SetupBrushRadius(1.5f + lastRangeValue*61.5f);
                    SetToolIconSize(lastRangeValue, 1.5f, 61.5f);
                    break;
                case ePageObjectToolType.CHALK: 
                    paintSurface.SetupBrushRadius(10.0f + lastRangeValue*24.0f);
                    SetToolIconSize(lastRangeValue, 10.0f, 24.0f);
                    break;
                case ePageObjectToolType.PATTERNBRUSH: 
                    paintSurface.SetupBrushRadius(10.0f + lastRangeValue*61.5f);
                    SetToolIconSize(lastRangeValue, 10.0f, 61.5f);
                    break;
                case ePageObjectToolType.ERASERMEDIUM: 
                    paintSurface.SetupBrushRadius(1.5f + lastRangeValue*61.5f);
                    SetToolIconSize(lastRangeValue, 1.5f, 61.5f);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Applies the selected swatch's colour. In help state it only shows help. In zoom state it
    /// first leaves zoom in both the manager and the zoom button.
    /// </summary>
    private void SetToolColourFromSwatch()
    {
        if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
        {
            PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_COLOUR_SWATCHES"));
            return;
        }
        
        if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
        {
            PaintAppManager.instance.OnZoomModeEvent(); // Zoom off.
            instance.OnZoomOffEvent();  // Button icon state change.
        }
        
        // Data is unboxed as a Color, so the selected item must be one that UpdateSwatchColours
        // has filled.
        if (colourSwatches.Count > 0)
        {
            Color colour = (Color)listColourSwatches.SelectedItem.Data;
            
            // The PlayerPrefs key decides the target: "Backgrounds" recolours the background, and
            // any other value recolours the current tool.
            if ("Backgrounds" == PlayerPrefs.GetString("ColorFunction"))
            {
                PaintAppManager.instance.UpdateBackgroundColour(colour, true);
            }
            else
            {
                PaintAppManager.instance.UpdateCurrentToolColour(colour, false);
            }
        }
    }
    
    /// <summary>
    /// Runs on every slider input, but only a press in help state is handled: it shows the slider
    /// help text.
    /// </summary>
    private void OnShowGUISliderHelp(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_SLIDER_RESIZE"));
                // The event is passed by ref, so rewriting it to NO_CHANGE changes what later
                // handlers of this input see.
                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }
    
    /// <summary>
    /// Shows help text chosen by the current tool's type; types without a case show nothing.
    /// </summary>
    private void OnShowGUIToolIconHelp()
    {
        PageTool tool = PaintAppManager.instance.CurrentTool;
        
        switch (tool.Type)
        {
            case ePageObjectToolType.NULL: // Do nothing.
                break;
            case ePageObjectToolType.ERASERSMALL:
            case ePageObjectToolType.ERASERMEDIUM:
            case ePageObjectToolType.ERASERLARGE: 
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_ERASER"));
                break;
            case ePageObjectToolType.CHALK:
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_CHALK"));
                break;
        	case ePageObjectToolType.PAINTBRUSH: 
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_PAINT_BRUSH"));
                break;
            case ePageObjectToolType.PATTERNBRUSH: 
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_PATTERNED_BRUSH"));
                break;
            case ePageObjectToolType.PEN: 
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_PEN"));
                break;
            case ePageObjectToolType.PENCIL: 
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_PENCIL"));
                break;
            case ePageObjectToolType.CRAYON: 
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_CRAYON"));
                break;
            case ePageObjectToolType.FILL: 
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIBACKGROUND_FLOODFILL"));
                break;        
        }
    }
    
    /// <summary>
    /// Records an undo step once the slider is released, not on every drag step, and only in normal
    /// GUI state. It saves to the page object stack when an object is selected, otherwise to the
    /// paint surface stack when a tool is active.
    /// </summary>
    private void SaveOnRangeSliderChange(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                if (null != PaintAppManager.instance.CurrentObject)
                {
                    PaintAppManager.instance.SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
                }
                else
                {
                    if (PaintAppManager.instance.CurrentTool != null)
                    {
                        PaintAppManager.instance.SaveToUndoStack(eUndoRedoOrigin.PAINTSURFACE);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Converts 0..255 channel values into Unity's 0..1 floats.
    /// </summary>
    Color GetColorFromRGB(int r, int g, int b, int a)
    {  
      	// Divides each 0..255 channel by 255; for example 255 becomes 1.0 and 0 stays 0.
      	float red,green,blue;
      	float alpha = 0;
      	red = r/255.0f;
      	green = g/255.0f;
      	blue = b/255.0f;
      	alpha = a/255.0f;
      	return new Color(red,green,blue,alpha);  
    }
}
