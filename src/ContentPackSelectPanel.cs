/*
 * Builds a scrollable list of content packs for the current function, which the
 * ContentPackFunction pref names (stamps or another content type), and moves the panel manager to
 * the panel for the chosen pack. OnEnable rebuilds the list each time the panel is shown, and the
 * Space entry stays locked until the PackSpace pref is non-zero. Choosing the locked entry opens a
 * text-entry popup. OnPopupOkEvent checks the typed code and unlocks Space, and after a short
 * delay ShowPackUnlockedMessage rebuilds the list, selects the new entry and opens it.
 * isPopupPanelActive and currentAction are shared by all popup paths, so only one message is open
 * at a time.
 */
using UnityEngine;
using System;

/// <summary>
/// Content pack select panel.
/// </summary>
public class ContentPackSelectPanel : GUIPanel, IPopupPanel
{
    #region Variables
    
    /// <summary>
    /// Tracks whether the open popup is the access-code prompt, so the OK handler knows to read the
    /// typed text.
    /// </summary>
    private enum eUserAction
    {
        NULL,
        CHECK_ACCESS_CODE
    }
    
    //  Inspector editable.
    public PopupMessagePanel        popupMsgOkPanel;
    public PopupMessageFieldPanel   popupMsgFieldOkPanel;
    public UIScrollList             listSubMenus;       // The scroll list that holds this panel's scroll complete menu.
    //  PreFab buttons.
    public GameObject       pfbListItemGeneric;
    public GameObject       pfbListItemGenericDisabled;
    public GameObject       pfbListItemKnightsCastles;
    public GameObject       pfbListItemKnightsCastlesDisabled;
    public GameObject       pfbListItemKnightsCastlesLocked;
    public GameObject       pfbListItemFarmyard;
    public GameObject       pfbListItemFarmyardDisabled;
    public GameObject       pfbListItemFarmyardLocked;
    public GameObject       pfbListItemSeascape;
    public GameObject       pfbListItemSeascapeDisabled;
    public GameObject       pfbListItemSeascapeLocked;
    public GameObject       pfbListItemNumberjacks;
    public GameObject       pfbListItemNumberjacksDisabled;
    public GameObject       pfbListItemNumberjacksLocked;
    public GameObject       pfbListItemSpace;
    public GameObject       pfbListItemSpaceDisabled;
    public GameObject       pfbListItemSpaceLocked;
    public GameObject       pfbListItemLazyTown;
    public GameObject       pfbListItemLazyTownDisabled;
    public GameObject       pfbListItemLazyTownLocked;
    public GameObject       pfbListItemMrMen;
    public GameObject       pfbListItemMrMenDisabled;
    public GameObject       pfbListItemMrMenLocked;

    private eUserAction     currentAction = eUserAction.NULL;
    private bool            isPopupPanelActive = false;
    /// <summary>
    /// Holds the web request started on a successful unlock.
    /// </summary>
    private WWW             unlockRequest = null;

    #endregion
    #region Methods
    
    public void OnPopupOkEvent()
    {
        string inputField;

        switch (currentAction)
        {
            case eUserAction.CHECK_ACCESS_CODE:
                // The field popup leaves the typed text in this pref; it is lower-cased before the
                // comparison, so the check ignores case.
                inputField = PlayerPrefs.GetString("PopupMessageFieldText");
                if (inputField.ToLower() == "unlock_code_placeholder")
                {
                    // Storing the unlock in PlayerPrefs keeps it across sessions, and OnEnable
                    // reads it to build the unlocked Space entry instead of the locked one.
                    PlayerPrefs.SetInt("PackSpace", 1);
                    unlockRequest = new WWW("http://unlock.example/ws/unlock.php");
                    // The 0.5 second delay lets this handler finish and clear isPopupPanelActive
                    // first; called directly, ShowMessageOk would see the flag still set and
                    // return without showing anything.
                    Invoke("ShowPackUnlockedMessage", 0.5f);
                }
                else
                {
                    Invoke("ShowPackUnlockFailedMessage", 0.5f);
                }
                break;
        }
        
        //  Set flag for fresh Message Box allowed.
        isPopupPanelActive = false;
        // Clearing the action here also covers the failure path, so the next OK press is not
        // treated as another code check.
        currentAction = eUserAction.NULL;
    }
    
    public void OnPopupNoEvent()
    {
    }
    
    public void OnPopupCancelEvent()
    {
        //  Set flag for fresh Message Box allowed.
        isPopupPanelActive = false;
        currentAction = eUserAction.NULL;
    }

    /// <summary>
    /// Ignores the call while another popup is open or when the message is empty, and resets
    /// currentAction so the OK press that closes this popup does nothing more.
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
        currentAction = eUserAction.NULL;
        popupMsgOkPanel.OnShowPanelEvent(this, message, 38.0f);
    }
    
    /// <summary>
    /// Unlike ShowMessageOk, this leaves currentAction alone, because the caller sets
    /// CHECK_ACCESS_CODE first and the OK handler needs it.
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
    /// Runs half a second after a correct code. Calling OnEnable rebuilds the list, so with
    /// PackSpace now 1 the Space entry is created unlocked; it is always the last of the six
    /// entries, so Count - 1 selects it and SelectContentPack opens it just as a tap would.
    /// </summary>
    private void ShowPackUnlockedMessage()
    {
        //  Force refresh of the items pack with new things.
        OnEnable();
        
        //  Go straight to activation.
        listSubMenus.SetSelectedItem(listSubMenus.Count - 1);
        // SelectContentPack's HELP and ZOOM checks still apply here, so in HELP state this shows
        // help text instead of opening the pack.
        SelectContentPack();
                
        //  And show a success message on top of this.
        ShowMessageOk(TextManager.GetText("MSG_UNLOCKED_WBD_PACK"));
    }
    
    private void ShowPackUnlockFailedMessage()
    {
        ShowMessageOk(TextManager.GetText("MSG_WBD_CODE_FAILED"));
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
        // The list is rebuilt only once isStartEventComplete is true; while it is false nothing
        // below runs.
        if (isStartEventComplete)
        {
            // The back button returns to whichever menu stored its name in this pref before
            // opening the panel.
            backBtnTargetPanel = PlayerPrefs.GetString("ContentPackParentMenu");
            
            //  Set the scroll items to only include the pack types we are referring to.
            listSubMenus.ClearList(true);
            // Entries are added in a fixed order: Generic, Farmyard, KnightsCastles, Numberjacks,
            // Seascape, then Space; ShowPackUnlockedMessage depends on Space being last.
            UIListItem listItem = null;
            
            //  Generic.
            listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemGeneric);
            // Each entry's Data is a prefix plus the pack name. SelectContentPack sends a "Stamps"
            // value straight on as a panel name and uses a "Pack" value to choose the content
            // pack.
            if ("Stamps" == PlayerPrefs.GetString("ContentPackFunction"))
            {
                ((AutoSpriteControlBase)listItem).Data = "StampsGeneric";
            }
            else
            {
                ((AutoSpriteControlBase)listItem).Data = "PackGeneric";
            }
            
            //  Farmyard.
            listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemFarmyard);
            if ("Stamps" == PlayerPrefs.GetString("ContentPackFunction"))
            {
                ((AutoSpriteControlBase)listItem).Data = "StampsFarmyard";
            }
            else
            {
                ((AutoSpriteControlBase)listItem).Data = "PackFarmyard";
            }
            
            //  KnightsCastles.
            listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemKnightsCastles);
            if ("Stamps" == PlayerPrefs.GetString("ContentPackFunction"))
            {
                ((AutoSpriteControlBase)listItem).Data = "StampsKnightsCastles";
            }
            else
            {
                ((AutoSpriteControlBase)listItem).Data = "PackKnightsCastles";
            }
            
            //  Numberjacks.
            listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemNumberjacks);
            if ("Stamps" == PlayerPrefs.GetString("ContentPackFunction"))
            {
                ((AutoSpriteControlBase)listItem).Data = "StampsNumberjacks";
            }
            else
            {
                ((AutoSpriteControlBase)listItem).Data = "PackNumberjacks";
            }
            
            //  Seascape.
            listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemSeascape);
            if ("Stamps" == PlayerPrefs.GetString("ContentPackFunction"))
            {
                ((AutoSpriteControlBase)listItem).Data = "StampsSeascape";
            }
            else
            {
                ((AutoSpriteControlBase)listItem).Data = "PackSeascape";
            }
            
            //  Space.
            if (PlayerPrefs.GetInt("PackSpace") != 0)
            {
                listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemSpace);
                if ("Stamps" == PlayerPrefs.GetString("ContentPackFunction"))
                {
                    ((AutoSpriteControlBase)listItem).Data = "StampsSpace";
                }
                else
                {
                    ((AutoSpriteControlBase)listItem).Data = "PackSpace";
                }
            }
            else
            {
                // A locked entry carries the Data value "locked", which SelectContentPack turns
                // into the access-code prompt.
                listItem = (UIListItem)listSubMenus.CreateItem(pfbListItemSpaceLocked);
                ((AutoSpriteControlBase)listItem).Data = "locked";
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }
    
    /// <summary>
    /// Runs when a list entry is chosen. In HELP state it only shows help text for the current
    /// function; otherwise it leaves zoom mode if that is active, then acts on the chosen entry's
    /// Data.
    /// </summary>
    private void SelectContentPack()
    {
        if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
        {
            switch (PlayerPrefs.GetString("ContentPackFunction"))
            {
                case "BackgroundLineArt":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_CONTENTPACK_VIEW_LINEART"));
                    break;
                
                case "BackgroundPatterned":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_CONTENTPACK_VIEW_BACKGROUNDS"));
                    break;
                
                case "PensBrushesPatterns":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_CONTENTPACK_VIEW_BRUSHES"));
                    break;
                
                default:
                    // Any function not named above, stamps included, gets the stamps help text.
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_CONTENTPACK_VIEW_STAMPS"));
                    break;
            }

            return;
        }
        
        if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
        {
            PaintAppManager.instance.OnZoomModeEvent();
            GUIBackgroundPanel.instance.OnZoomOffEvent();
        }
        
        // The selected entry's Data string, set in OnEnable, decides every branch below.
        string target = (string)((IEZDragDrop)listSubMenus.SelectedItem).Data;

        //  Ignore a disabled item selection.
        if (string.Empty == target)
        {
            return;
        }

        //  Simply exit out here for locked / disabled.
        if ("locked" == target)
        {    
            // Set before the prompt is shown, since the OK handler checks the code only when this
            // action is current.
            currentAction = eUserAction.CHECK_ACCESS_CODE;
            ShowMessageFieldOk(TextManager.GetText("MSG_STAMPS_BLOCKED"));
            return;
        }
        else if ("disabled" == target)
        {
            ShowMessageOk(TextManager.GetText("MSG_CONTENTPACK_DISABLED"));
            return;
        }
                
        //  Handle if not choosing stamps.
        if (false == target.Contains("Stamps"))
        {
            // Every listed pack sets both the content pack and its brushes to GENERIC; a name that
            // is not listed leaves them unchanged.
            switch (target)
            {
                case "PackGeneric":
                    PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;
                    PaintAppManager.instance.CurrentContentPackBrushes = eContentPack.GENERIC;
                    break;
                case "PackFarmyard":
                    PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;
                    PaintAppManager.instance.CurrentContentPackBrushes = eContentPack.GENERIC;
                    break;
                case "PackKnightsCastles":
                    PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;
                    PaintAppManager.instance.CurrentContentPackBrushes = eContentPack.GENERIC;
                    break;
                case "PackNumberjacks":
                    PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;
                    PaintAppManager.instance.CurrentContentPackBrushes = eContentPack.GENERIC;
                    break;
                case "PackSeascape":
                    PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;
                    PaintAppManager.instance.CurrentContentPackBrushes = eContentPack.GENERIC;
                    break;
                case "PackSpace":
                    PaintAppManager.instance.CurrentContentPack = eContentPack.GENERIC;
                    PaintAppManager.instance.CurrentContentPackBrushes = eContentPack.GENERIC;
                    break;
                default:
                    break;
            }
            
            //  Used generically to move our UIScrollList on to the next screen.
            switch (PlayerPrefs.GetString("ContentPackFunction"))
            {
                // The function pref, not the pack, names the next panel: choosing PackFarmyard
                // under BackgroundPatterned brings in "BackgroundPatterns". For any other
                // function, target keeps its Pack name.
                case "BackgroundLineArt":
                    target = "BackgroundLineArt";
                    break;
                
                case "BackgroundPatterned":
                    target = "BackgroundPatterns";
                    break;

                case "PensBrushesPatterns":
                    target = "PensBrushesPatterns";
                    break;
                
                default:
                    break;
            }
        }
                        
        // Stamps choices reach here with their Data unchanged, so "StampsSeascape" is the panel
        // name passed to the manager.
        panelManager.BringIn(target);
    }

    #endregion
}
