/*
 * Drives the toolbar on a background panel. Start finds its buttons under panelBGManager, OnEnable
 * binds a tap handler to each one, and events from GUIBackgroundPanel swap a button between its
 * working handler and a help-only one. Each tap handler reacts only to TAP. It first leaves zoom
 * mode if that is active, then acts in NORMAL state or shows a help text in HELP state. Alignment,
 * on-show state and the instance are static, so all GUIPanel objects share them. Unity runs Awake,
 * OnEnable and then Start, so the first OnEnable is skipped, and OnDisable drops every
 * subscription.
 */
using UnityEngine;
using Effect;
using Tool;

public class GUIPanel : MonoBehaviour
{
    /// <summary>
    /// Shared by every GUIPanel: it is set true at the end of each full OnEnable and set false when
    /// the toolbar is hidden through the hide button.
    /// </summary>
    private static bool isPanelOnShow = false;

    /// <summary>
    /// Parameterless signature used by ToolIconTouchedEvent.
    /// </summary>
    public delegate void GUIPanelEventHandler();
    /// <summary>
    /// Static, so subscribers hear taps on the tool icon overlay of whichever panel has its handler
    /// bound. It is raised only when the tap comes outside zoom mode.
    /// </summary>
    public static event GUIPanelEventHandler ToolIconTouchedEvent;

    /// <summary>
    /// Alignment flag shared across panels. A panel enabled later uses it to choose which align
    /// event to subscribe to and which handler to bind to the align button. Start on a ToolsMenu
    /// panel clears it.
    /// </summary>
    private static bool isPanelAlignedScreenTop = false;

    /// <summary>
    /// BringIn is called on this manager to switch to another toolbar, and it is dismissed when
    /// hiding. The align handlers move it along with the background, at a z 2 units lower.
    /// </summary>
    public UIPanelManager panelManager = null;
    /// <summary>
    /// Parent of the BackgroundPanel child that Start searches for the buttons. The align handlers
    /// move it and the hide handler dismisses it.
    /// </summary>
    public UIPanelManager panelBGManager = null;
    /// <summary>
    /// Brings in the PopupShowMenu popup once the toolbar is hidden.
    /// </summary>
    public UIPanelManager panelPopupManager = null;

    /// <summary>
    /// Its TargetPanel receives this panel's name when the toolbar is hidden.
    /// </summary>
    public PopupShowMenuPanel scriptShowMenuPanel = null;

    //Panel name
    protected string panelName = string.Empty;

    //Panel's menu buttons
    protected UIButton btnBack = null;
    /// <summary>
    /// All button fields stay null until Start has run, so OnEnable and every handler below depend
    /// on Start having finished first.
    /// </summary>
    protected UIButton btnTop = null;
    protected UIButton btnAlignTB = null;
    protected UIButton btnHide = null;
    protected UIButton btnUndo = null;
    protected UIButton btnRedo = null;
    protected UIButton btnZoomMode = null;
    protected UIButton btnStamp = null;
    protected UIButton btnStampAndDestroy = null;
    protected UIButton btnExit = null;
    /// <summary>
    /// A tap on this button raises ToolIconTouchedEvent when the app is not in zoom mode.
    /// </summary>
    protected UIButton btnToolIconOverlay = null;
    /// <summary>
    /// A state toggle rather than a plain button. SetHelpToggleBtnToOff sets its state by name.
    /// </summary>
    protected UIStateToggleBtn btnHelp = null;

    //Back button's target panel
    protected string backBtnTargetPanel = string.Empty;

    //Some boolean
    protected bool isStartEventComplete = false;
    /// <summary>
    /// True from the first tap on the zoom button until either a second tap or the end of the 0.5 s
    /// window that Update counts down.
    /// </summary>
    private bool isZoomBtnTapped = false;

    /// <summary>
    /// Seconds left in the double-tap window. The first tap sets it to 0.5 and Update reduces it
    /// each frame.
    /// </summary>
    private float zoomDoubleTapTime = 0.0f;

    //The instance of this script
    public static GUIPanel instance = null;

    /// <summary>
    /// Written by OnEnable and OnHidePanelEvent, and also open to other code through this setter.
    /// </summary>
    public static bool IsPanelOnShow
    {
        set { isPanelOnShow = value; }
        get { return isPanelOnShow; }
    }

    /// <summary>
    /// Setting this only changes which align event and handler the next OnEnable wires. It does not
    /// move any panel.
    /// </summary>
    public static bool IsPanelAlignedTop 
    { 
        get { return isPanelAlignedScreenTop; }
        set { isPanelAlignedScreenTop = value; }
    }

    /// <summary>
    /// Taken from the parent GameObject's name in Start, and empty until then.
    /// </summary>
    public string PanelName
    {
        get {return panelName;}
    }

    /// <summary>
    /// Needs Start to have run, because btnHelp is null until then.
    /// </summary>
    public void SetHelpToggleBtnToOff()
    {
        btnHelp.SetToggleState("HelpOff");
    }

    /// <summary>
    /// Each Awake overwrites the static instance, so with several GUIPanel objects it refers to the
    /// last one awoken.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Removes every handler that OnEnable or Start may have added, including both align handlers.
    /// Removing a handler that was never added leaves a C# event unchanged, so it does not matter
    /// which align event is currently subscribed.
    /// </summary>
    void OnDisable()
    {
        GUIBackgroundPanel.RedoOffEvent -= OnRedoOffHelpEvent; 
        GUIBackgroundPanel.RedoOnEvent -= OnRedoOnEvent;

        GUIBackgroundPanel.UndoOffEvent -= OnUndoOffHelpEvent;
        GUIBackgroundPanel.UndoOnEvent -= OnUndoOnEvent;

        GUIBackgroundPanel.StampFeatureOffEvent -= OnStampFeatureOffHelpEvent;
        GUIBackgroundPanel.StampFeatureOnEvent -= OnStampFeatureOnEvent;

        GUIBackgroundPanel.BackOffEvent -= OnBackOffHelpEvent;
        GUIBackgroundPanel.BackOnEvent -= OnBackOnEvent;

        GUIBackgroundPanel.AlignTopEvent -= OnAlignTopOnEvent;
        GUIBackgroundPanel.AlignBottomEvent -= OnAlignBottomOnEvent;

        GUIBackgroundPanel.ZoomOffEvent -= OnZoomModeOffEvent;
        GUIBackgroundPanel.ZoomOnEvent -= OnZoomModeOnEvent;
    }

    /// <summary>
    /// On every enable after Start, this subscribes to the GUIBackgroundPanel events and rebinds
    /// all toolbar buttons. It then resets the background back button, records this panel as
    /// current and places the camera icons to match the alignment.
    /// </summary>
    protected virtual void OnEnable()
    {
        //Ignore the first Enable event
        if (!isStartEventComplete)
        {
            // Unity runs the first OnEnable before Start, while the button fields are still null,
            // so binding them here would throw. Panels other than ToolsMenu therefore get their
            // wiring on their second enable.
            return;
        }

        // These static events hold a reference to this instance, which is why OnDisable must
        // remove each handler added here.
        GUIBackgroundPanel.RedoOffEvent += OnRedoOffHelpEvent;
        GUIBackgroundPanel.RedoOnEvent += OnRedoOnEvent;

        GUIBackgroundPanel.UndoOffEvent += OnUndoOffHelpEvent;
        GUIBackgroundPanel.UndoOnEvent += OnUndoOnEvent;

        GUIBackgroundPanel.StampFeatureOffEvent += OnStampFeatureOffHelpEvent;
        GUIBackgroundPanel.StampFeatureOnEvent += OnStampFeatureOnEvent;

        GUIBackgroundPanel.BackOffEvent += OnBackOffHelpEvent;
        GUIBackgroundPanel.BackOnEvent += OnBackOnEvent;

        //Determine to show Panel on the top or the bottom
        if (isPanelAlignedScreenTop)
        {
            // Only the event for the opposite side is subscribed. A top-aligned panel listens for
            // AlignBottomEvent and a bottom-aligned one listens for AlignTopEvent.
            GUIBackgroundPanel.AlignBottomEvent += OnAlignBottomOnEvent;
        }
        else
        {
            GUIBackgroundPanel.AlignTopEvent += OnAlignTopOnEvent;
        }

        GUIBackgroundPanel.ZoomOffEvent += OnZoomModeOffEvent;
        GUIBackgroundPanel.ZoomOnEvent += OnZoomModeOnEvent;

        //Set button's action
        btnTop.SetInputDelegate(OnGoToTopMenuEvent);
        btnHide.SetInputDelegate(OnHidePanelEvent);

        //Initial Align top/bottom button
        if (isPanelAlignedScreenTop)
        {
            // A top-aligned panel gets the handler that moves it to the bottom, and a
            // bottom-aligned panel gets the reverse.
            btnAlignTB.SetInputDelegate(OnAlignBottomEvent);
        }
        else
        {
            btnAlignTB.SetInputDelegate(OnAlignTopEvent);
        }
        
        //Set zoom mode off
        btnZoomMode.SetInputDelegate(OnZoomOffEvent);

        //Reset Redo and Undo State
        btnRedo.SetInputDelegate(OnRedoEvent);
        // Undo and redo start on their working handlers on each enable. A later RedoOffEvent or
        // UndoOffEvent swaps them to the handlers that only answer in HELP state.
        btnUndo.SetInputDelegate(OnUndoEvent);

        //Reset Stamp Feature State
        btnStamp.SetInputDelegate(OnStampEvent);
        // Both stamp buttons start in working mode together.
        btnStampAndDestroy.SetInputDelegate(OnStampAndDestroyEvent);

        // Set help event
        btnHelp.SetInputDelegate(OnHelpEvent);

        // Set icon tap event
        btnToolIconOverlay.SetInputDelegate(OnToolIconTouchedEvent);

        //Reset align Top/bottom state and background back button state
        GUIBackgroundPanel.instance.OnBackOnEvent();

        // Hide Exit button
        btnExit.Hide(true);

        // Hide Top button
        btnTop.Hide(false);

        //Set current GUI Panel
        PaintAppManager.instance.CurrentGUIPanel = this;

        // The tool icon is set only when no page object is current. When an object is current, the
        // icon is left as it is.
        if (null == PaintAppManager.instance.CurrentObject)
        {
            // Set icon of the current tool
            GUIBackgroundPanel.instance.SetToolIcon(PaintAppManager.instance.CurrentTool.Type);
        }

        //Determine to show BackgroundPanel on the top or the bottom
        if (isPanelAlignedScreenTop)
        {
            // TranslateIcon receives 1 when the toolbar is top-aligned, -1 when it is
            // bottom-aligned, and 0 from OnHidePanelEvent when the toolbar is hidden.
            GUICameraIcons.instance.TranslateIcon(1);
        }
        else
        {
            GUICameraIcons.instance.TranslateIcon(-1);
        }

        isPanelOnShow = true;

        // Clears any zoom tap left pending from before the panel was disabled, so Update does not
        // switch zoom mode on by itself after the panel is re-enabled.
        isZoomBtnTapped = false;
        zoomDoubleTapTime = 0.0f;
    }

    /// <summary>
    /// Looks up every button by child name under the BackgroundPanel child of panelBGManager. A
    /// missing child leaves tempTransform null, and the GetComponent call on it throws. It then
    /// reads the panel name and wires the ToolsMenu panel at once.
    /// </summary>
    protected virtual void Start()
    {
        Transform BackgroundPanel = panelBGManager.transform.FindChild("BackgroundPanel");
        Transform tempTransform = null;
		
        //First retrieve target format objects from BackgroundPanel, otherwise retrieved null
        tempTransform = BackgroundPanel.FindChild("BtnBack");
        btnBack = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnTop");
        btnTop = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnHide");
        btnHide = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnAlignTB");
        btnAlignTB = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnUndo");
        btnUndo = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnRedo");
        btnRedo = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnZoomMode");
        btnZoomMode = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnStamp");
        btnStamp = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnStampAndDestroy");
        btnStampAndDestroy = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnExit");
        btnExit = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnToolIconOverlay");
        btnToolIconOverlay = tempTransform.GetComponent<UIButton>();

        tempTransform = BackgroundPanel.FindChild("BtnHelp");
        btnHelp = tempTransform.GetComponent<UIStateToggleBtn>();

        // The parent's name identifies the panel. The checks below use it, and OnHidePanelEvent
        // passes it to the popup.
        panelName = transform.parent.name;

        // Only ToolsMenu wires itself here. Its first OnEnable was skipped like any other panel's,
        // so without this block its buttons would have no handlers until a re-enable.
        if ("ToolsMenu" == panelName)
        {
            //Always align BackgroundPanel bottom when "ToolsMenu" GUI panel
            isPanelAlignedScreenTop = false;

            // Both the "on" events and the help-mode "off" events are subscribed here, as in
            // OnEnable.
            GUIBackgroundPanel.RedoOffEvent += OnRedoOffHelpEvent;
            GUIBackgroundPanel.RedoOnEvent += OnRedoOnEvent;
            GUIBackgroundPanel.UndoOffEvent += OnUndoOffHelpEvent;
            GUIBackgroundPanel.UndoOnEvent += OnUndoOnEvent;
            GUIBackgroundPanel.StampFeatureOffEvent += OnStampFeatureOffHelpEvent;
            GUIBackgroundPanel.StampFeatureOnEvent += OnStampFeatureOnEvent;

            GUIBackgroundPanel.BackOffEvent += OnBackOffHelpEvent;
            GUIBackgroundPanel.BackOnEvent += OnBackOnEvent;

            //Determine to show Panel on the top or the bottom
            if (isPanelAlignedScreenTop)
            {
                GUIBackgroundPanel.AlignBottomEvent += OnAlignBottomOnEvent;
            }
            else
            {
                // isPanelAlignedScreenTop was cleared just above, so ToolsMenu takes this branch
                // and listens for AlignTopEvent.
                GUIBackgroundPanel.AlignTopEvent += OnAlignTopOnEvent;
            }

            GUIBackgroundPanel.ZoomOffEvent += OnZoomModeOffEvent;
            GUIBackgroundPanel.ZoomOnEvent += OnZoomModeOnEvent;

            //Set button's action
            btnTop.SetInputDelegate(OnGoToTopMenuEvent);
            btnHide.SetInputDelegate(OnHidePanelEvent);

            //Initial Align top/bottom button
            if (isPanelAlignedScreenTop)
            {
                btnAlignTB.SetInputDelegate(OnAlignBottomEvent);
            }
            else
            {
                // Matches the bottom alignment forced above, so the align button moves the toolbar
                // up.
                btnAlignTB.SetInputDelegate(OnAlignTopEvent);
            }

            btnZoomMode.SetInputDelegate(OnZoomOffEvent);
            btnRedo.SetInputDelegate(OnRedoEvent);
            btnUndo.SetInputDelegate(OnUndoEvent);
            btnStamp.SetInputDelegate(OnStampEvent);
            btnStampAndDestroy.SetInputDelegate(OnStampAndDestroyEvent);
            btnHelp.SetInputDelegate(OnHelpEvent);
            btnToolIconOverlay.SetInputDelegate(OnToolIconTouchedEvent);

            //Reset align Top/bottom state and background back button state
            GUIBackgroundPanel.instance.OnBackOffEvent();
        }

        // The DiskFunctions panel hides the exit button that the toolbar panels share.
        if ("DiskFunctions" == panelName)
        {
            // Hidden here once. Every later OnEnable hides the exit button again for all panels.
            btnExit.Hide(true);
        }

        // Set last, so OnEnable does its full wiring only after every button field above has been
        // filled.
        isStartEventComplete = true;
    }

    /// <summary>
    /// Closes the zoom double-tap window. When the countdown reaches zero without a second tap, the
    /// single tap counts and zoom mode is switched on.
    /// </summary>
    protected virtual void Update()
    {
        if (isZoomBtnTapped)
        {
            // At 60 frames per second each frame removes about 0.0167 s, so the 0.5 s window runs
            // out after roughly 30 frames.
            zoomDoubleTapTime -= Time.deltaTime;

            if (zoomDoubleTapTime <= 0.0f)
            {
                // Changes the zoom state on both the background panel and the app manager. The
                // flag is cleared right after, so this runs only once per tap.
                GUIBackgroundPanel.instance.OnZoomOnEvent();
                PaintAppManager.instance.OnZoomModeEvent();

                isZoomBtnTapped = false;
            }
        }
    }

    /// <summary>
    /// The handlers from here to OnZoomModeOnEvent are targets of GUIBackgroundPanel events. Each
    /// one only rebinds a button's input delegate, choosing between a working handler and a
    /// help-only one.
    /// </summary>
    protected void OnRedoOnEvent()
    {
		btnRedo.SetInputDelegate(OnRedoEvent);
    }
	
    protected void OnRedoOffHelpEvent()
    {
		btnRedo.SetInputDelegate(OnRedoHelpEvent);
    }

    protected void OnUndoOnEvent()
    {
		btnUndo.SetInputDelegate(OnUndoEvent);
    }

    protected void OnUndoOffHelpEvent()
    {
		btnUndo.SetInputDelegate(OnUndoHelpEvent);
    }

    protected void OnStampFeatureOnEvent()
    {
        btnStamp.SetInputDelegate(OnStampEvent);
        btnStampAndDestroy.SetInputDelegate(OnStampAndDestroyEvent);
    }

    /// <summary>
    /// These two buttons switch as a pair, here and in OnStampFeatureOnEvent.
    /// </summary>
    protected void OnStampFeatureOffHelpEvent()
    {
        btnStamp.SetInputDelegate(OnStampHelpEvent);
        btnStampAndDestroy.SetInputDelegate(OnStampAndDestroyHelpEvent);
    }

    protected void OnBackOnEvent()
    {
        btnBack.SetInputDelegate(OnBackEvent);
    }

    protected void OnBackOffHelpEvent()
    {
        btnBack.SetInputDelegate(OnBackHelpEvent);
    }

    /// <summary>
    /// Bound through AlignTopEvent, which only a bottom-aligned panel subscribes to.
    /// </summary>
    protected void OnAlignTopOnEvent()
    {
        btnAlignTB.SetInputDelegate(OnAlignTopEvent);
    }

    protected void OnAlignBottomOnEvent()
    {
        btnAlignTB.SetInputDelegate(OnAlignBottomEvent);
    }

    /// <summary>
    /// The zoom button holds OnZoomOffEvent outside zoom mode, so a tap enters zoom. It holds
    /// OnZoomOnEvent inside zoom mode, so a tap leaves it.
    /// </summary>
    protected void OnZoomModeOffEvent()
    {
        btnZoomMode.SetInputDelegate(OnZoomOffEvent);
    }

    protected void OnZoomModeOnEvent()
    {
        btnZoomMode.SetInputDelegate(OnZoomOnEvent);
    }

    /********** Tool menu button event **********/
	
    protected virtual void OnHidePanelEvent(ref POINTER_INFO ptr)
    {
        // Every tap handler below ignores events other than TAP. This lets press and release
        // events pass through without acting twice.
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            // Leaves zoom mode first. CurrentGUIState is read again afterwards, so the state that
            // step leaves decides whether the hide runs during this same tap.
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                PlayerPrefs.SetInt("ShowMenuPanelFunction", 1);

                panelPopupManager.BringIn("PopupShowMenu");

                // The popup needs this name later to bring the same panel back.
                scriptShowMenuPanel.TargetPanel = panelName;

                panelManager.Dismiss();
                panelBGManager.Dismiss();

                // 0 is the offset used while the toolbar is hidden, compared with 1 for top and -1
                // for bottom.
                GUICameraIcons.instance.TranslateIcon(0);

                isPanelOnShow = false;
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_HIDE_TOOLBAR"));

                // ptr is passed by ref, so after the help text is shown the button's input code
                // receives NO_CHANGE instead of TAP.
                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    protected virtual void OnAlignTopEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                //Move BackgroundPanel upper
                Vector3 newPosition = GUIBackgroundPanel.instance.PosAlignScreenTop;

                //Move objects inside the BackgroundPanel as well
                panelBGManager.gameObject.transform.localPosition = newPosition;
                // The toolbar takes the background's x and y with a z that is 2 less. For example,
                // a top position of (0, 300, 10) puts the background at (0, 300, 10) and the
                // toolbar at (0, 300, 8).
                panelManager.transform.localPosition = new Vector3(newPosition.x, newPosition.y, newPosition.z - 2.0f);

                //Mark BackgroundPanel as aligned top
                GUIBackgroundPanel.instance.AlignedScreenTop = true;

                //Move icons with BackgroundPanel
                GUICameraIcons.instance.TranslateIcon(1);

                //Switch align button events to align bottom
                GUIBackgroundPanel.AlignTopEvent -= OnAlignTopOnEvent;
                // Swaps the subscription, so this panel now listens for the event that asks it to
                // move back down.
                GUIBackgroundPanel.AlignBottomEvent += OnAlignBottomOnEvent;

                //Switch alignTB button style
                GUIBackgroundPanel.instance.SwitchAlignBtnBottom();

                // Rebinds the align button immediately instead of waiting for GUIBackgroundPanel
                // to raise AlignBottomEvent.
                OnAlignBottomOnEvent();

                //Set panel's state
                isPanelAlignedScreenTop = true;
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_ALIGN_SCREEN_TOP"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    protected virtual void OnAlignBottomEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                //Move BackgroundPanel bottom
                Vector3 newPosition = GUIBackgroundPanel.instance.PosAlignScreenBottom;

                //Move objects inside the BackgroundPanel as well
                panelBGManager.gameObject.transform.localPosition = newPosition;
                // Uses the same z offset of 2 as OnAlignTopEvent, so the two panels stay stacked.
                panelManager.transform.localPosition = new Vector3(newPosition.x, newPosition.y, newPosition.z - 2.0f);

                //Mark BackgroundPanel as aligned bottom
                GUIBackgroundPanel.instance.AlignedScreenTop = false;

                //Move icons with BackgroundPanel
                GUICameraIcons.instance.TranslateIcon(-1);

                //Switch align button events to align top
                GUIBackgroundPanel.AlignBottomEvent -= OnAlignBottomOnEvent;
                // This is the mirror of the swap in OnAlignTopEvent, so the panel now listens for
                // the request to move up.
                GUIBackgroundPanel.AlignTopEvent += OnAlignTopOnEvent;

                //Switch alignTB button style
                GUIBackgroundPanel.instance.SwitchAlignBtnTop();

                // Rebinds the align button right away, so the next tap moves the toolbar up.
                OnAlignTopOnEvent();

                //Set panel's state
                isPanelAlignedScreenTop = false;               
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_ALIGN_SCREEN_BOTTOM"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// A single tap in NORMAL state starts a 0.5 s window, and Update enters zoom mode if that
    /// window runs out. A second tap inside the window zooms the camera with DoubleTapZoomCamera
    /// and cancels the pending zoom mode. For example, taps at 0.0 s and 0.3 s leave 0.2 s on the
    /// clock, so the camera zooms and zoom mode is never entered.
    /// </summary>
    protected void OnZoomOffEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                //MainCamera zoom in - out
                if (!isZoomBtnTapped)
                {
                    isZoomBtnTapped = true;
                    // The window length that Update counts down.
                    zoomDoubleTapTime = 0.5f;
                }
                else
                {
                    if (zoomDoubleTapTime > 0.0f)
                    {
                        MainCamera.instance.DoubleTapZoomCamera();

                        // Clearing the flag stops Update from also switching zoom mode on for this
                        // pair of taps.
                        isZoomBtnTapped = false;
                    }
                }
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_ZOOM_AND_DRAG"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// Acts only in ZOOM or HELP state. It makes the same two calls as Update, with the background
    /// panel first, to switch zoom mode off again.
    /// </summary>
    protected void OnZoomOnEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                //Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();
                PaintAppManager.instance.OnZoomModeEvent();
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_ZOOM_AND_DRAG"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    protected void OnBackEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                // backBtnTargetPanel is never assigned in this class, so the tap only switches
                // panels when something else has set it.
                if (string.Empty != backBtnTargetPanel)
                {
                    //This will call previous GUI panel OnEnable method, and re-assign back button delegate
                    panelManager.BringIn(backBtnTargetPanel);
                }
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_GO_TO_LAST_TOOLBAR"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// Help-only back handler bound by OnBackOffHelpEvent. Outside HELP state a tap does nothing.
    /// </summary>
    protected void OnBackHelpEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_GO_TO_LAST_TOOLBAR"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// Returns to the ToolsMenu panel by name. That panel is also the one that wires itself in
    /// Start.
    /// </summary>
    protected void OnGoToTopMenuEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                panelManager.BringIn("ToolsMenu");
            }
            else if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_GO_TO_TOP_TOOLBAR"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// No button in this class is bound to this handler. It follows the same pattern and calls
    /// DestroyCurrentPageObject with false.
    /// </summary>
    protected void OnDeleteObjectEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                PaintAppManager.instance.DestroyCurrentPageObject(false);
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_DELETE_PAGEOBJECT"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// Help-only counterpart of OnDeleteObjectEvent. Outside HELP state a tap does nothing.
    /// </summary>
    protected void OnDeleteObjectHelpEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_DELETE_PAGEOBJECT"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    protected void OnUndoEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                PaintAppManager.instance.UndoAction();
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_UNDO_ACTION"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// Bound through UndoOffEvent. It answers only in HELP state, so in other states the undo
    /// button ignores taps.
    /// </summary>
    protected void OnUndoHelpEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_UNDO_ACTION"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    protected void OnRedoEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                PaintAppManager.instance.RedoAction();
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_REDO_ACTION"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// Bound through RedoOffEvent. It answers only in HELP state, so in other states the redo
    /// button ignores taps.
    /// </summary>
    protected void OnRedoHelpEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_REDO_ACTION"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    protected void OnStampEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                // StampPageObject receives false here and true in OnStampAndDestroyEvent. Apart
                // from the help text, that flag is the only difference between the two handlers.
                PaintAppManager.instance.StampPageObject(false);
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_STAMP_A_PAGEOBJECT"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    protected void OnStampHelpEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_STAMP_A_PAGEOBJECT"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    protected void OnStampAndDestroyEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.NORMAL)
            {
                PaintAppManager.instance.StampPageObject(true);
            }
            else if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_STAMP_DESTROY_A_PAGEOBJECT"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// Bound together with OnStampHelpEvent by OnStampFeatureOffHelpEvent.
    /// </summary>
    protected void OnStampAndDestroyHelpEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if ( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
            {
                PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_GUIPANEL_STAMP_DESTROY_A_PAGEOBJECT"));

                ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            }
        }
    }

    /// <summary>
    /// Unlike the other handlers, this one has no NORMAL or HELP branch. After leaving zoom mode it
    /// always calls OnGuiStateSwitchEvent(false), and ptr is left unchanged.
    /// </summary>
    protected void OnHelpEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }

            PaintAppManager.instance.OnGuiStateSwitchEvent(false);
        }
    }

    /// <summary>
    /// In zoom mode a tap only leaves zoom and does not raise ToolIconTouchedEvent. In any other
    /// state the event is raised, with no help text.
    /// </summary>
    protected void OnToolIconTouchedEvent(ref POINTER_INFO ptr)
    {
        if (POINTER_INFO.INPUT_EVENT.TAP == ptr.evt)
        {
            if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
            {
                PaintAppManager.instance.OnZoomModeEvent();//Turn off zoom mode
                GUIBackgroundPanel.instance.OnZoomOffEvent();//Turn off zoom mode
            }
            else
            {
                // A C# event with no subscribers is null, so invoking it without this check would
                // throw.
                if (ToolIconTouchedEvent != null)
                    ToolIconTouchedEvent();
            }
        }
    }
}
