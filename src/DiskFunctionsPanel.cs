/*
 * Shows the save and share menu for the current picture and runs the chosen action.
 * RefreshScrollListIcons builds the list from PlayerPrefs state each time the panel is enabled and
 * again after a Facebook login event. DiskFunctions dispatches on the chosen entry's Data string,
 * either to PaintAppManager calls or to one of the popups. An upload delay stored in PlayerPrefs
 * is reported once when the panel is enabled, and isPopupPanelActive keeps more than one popup
 * from opening at a time.
 */
using UnityEngine;

/// <summary>
/// Disk functions panel.
/// </summary>
public class DiskFunctionsPanel : GUIPanel, IPopupPanel
{
    #region Variables
    
    /// <summary>
    /// Records which popup is open; the OK and Cancel handlers reset it to NULL when the popup
    /// closes.
    /// </summary>
    private enum eUserAction
    {
        NULL,
        FACEBOOK_LOGIN,
        FACEBOOK_UPLOAD,
        UPLOAD_DELAYED,
    }

    #region Inspector Variables

    public PopupFacebookPanel       popupMsgFacebookPanel;
    public PopupMessagePanel        popupMsgCancelOkPanel;
    public PopupMessagePanel        popupMsgOkPanel;

    /// <summary>
    /// The scroll list / target for our prefabs.
    /// </summary>
    public UIScrollList         listSubMenus;

    /// <summary>
    /// The list item prefabs.
    /// </summary>
    public GameObject       pfbListItemPrint;
    public GameObject       pfbListItemSaveToApp;
    public GameObject       pfbListItemSaveToPhoto;
    public GameObject       pfbListItemUploadToCommunity;
    public GameObject       pfbListItemEmailPicture;
    #endregion
    
    private eUserAction     currentAction = eUserAction.NULL;
    private bool            isPopupPanelActive = false;
    /// <summary>
    /// Screenshot name built for Save to Photo on iPhone.
    /// </summary>
    private string          fileName = string.Empty;
    
    #endregion
    #region Methods
    
    /// <summary>
    /// Every action case leads to the same reset, so pressing OK only closes the popup and allows a
    /// new one.
    /// </summary>
    public void OnPopupOkEvent()
    {
        isPopupPanelActive = false;
        
        switch (currentAction)
        {
            case eUserAction.FACEBOOK_LOGIN:
                break;
            
            case eUserAction.FACEBOOK_UPLOAD:
                break;
            
            case eUserAction.UPLOAD_DELAYED:
                break;
        }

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
    /// Like the other Show methods, returns without change while a popup is open.
    /// </summary>
    private void ShowMessageNoEmailAccountOk()
    {
        if (isPopupPanelActive)
        {
            return;
        }
        
        isPopupPanelActive = true;
        currentAction = eUserAction.NULL;
        popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_DISKFUNCTIONS_NO_EMAIL_ACTIVE"), 36.0f);
    }
    
    private void ShowMessageFacebookLoginOk()
    {
        if (isPopupPanelActive)
        {
            return;
        }

        isPopupPanelActive = true;
        currentAction = eUserAction.FACEBOOK_LOGIN;
        popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_DISKFUNCTIONS_FACEBOOK_LOGIN_OK"), 36.0f);
    }
    
    private void ShowMessageFacebookUploadOk()
    {
        if (isPopupPanelActive)
        {
            return;
        }

        isPopupPanelActive = true;
        currentAction = eUserAction.FACEBOOK_UPLOAD;
        popupMsgFacebookPanel.OnShowPanelEvent(this);
    }
    
    /// <summary>
    /// Reads the stored delay count: 3 produces the first text, then " 3 ", then the second text.
    /// Resetting the pref to 0 afterwards makes the message appear only once.
    /// </summary>
    private void ShowMessageUploadDelayed()
    {
        if (isPopupPanelActive)
        {
            return;
        }
        
        isPopupPanelActive = true;
        
        int delayedBy = PlayerPrefs.GetInt("DiskFunctionPanelUploadDelayedBy");
        
        currentAction = eUserAction.UPLOAD_DELAYED;
        
        popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_1") + " " + delayedBy + " " + TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_2"), 36.0f);
        PlayerPrefs.SetInt("DiskFunctionPanelUploadDelayedBy", 0);
    }
        
    /// <summary>
    /// Rebuilds only once isStartEventComplete is true; the back button always leads to ToolsMenu.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        
        if (isStartEventComplete)
        {
            backBtnTargetPanel = "ToolsMenu";
            RefreshScrollListIcons();
            
            //  Check for user uplaod delayed.
            if (PlayerPrefs.GetInt("DiskFunctionPanelUploadDelayedBy") != 0)
            {
                // A non-zero delay count shows the delayed-upload popup straight after the list is
                // rebuilt.
                ShowMessageUploadDelayed();
            }
        }
    }
    
    protected override void Start()
    {
        base.Start();
    }
    
    /// <summary>
    /// Disks the functions.
    /// </summary>
    private void DiskFunctions()
    {
        // The chosen entry's Data, set in RefreshScrollListIcons, picks the action. In HELP state
        // only help text is shown and nothing runs; in ZOOM state zoom is turned off before
        // acting.
        string target = (string)((IEZDragDrop)listSubMenus.SelectedItem).Data;
        
        if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
        {
            switch (target)
            {
                case "SaveToApp":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_DISKFUNCTIONS_SAVE_PIC"));
                    break;

                case "SaveToPhoto":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_DISKFUNCTIONS_SAVE_PIC_TO_PHOTOS"));
                    break;

                case "UploadToCommunity":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_DISKFUNCTIONS_UPLOAD_PIC_TO_COMM"));
                    break;

                case "EmailPicture":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_DISKFUNCTIONS_EMAIL_PIC_TO_FRIEND"));
                    break;

                case "FacebookLogin":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_DISKFUNCTIONS_FACEBOOK_LOGIN"));
                    break;

                case "FacebookUpload":
                    PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_DISKFUNCTIONS_FACEBOOK_UPLOAD"));
                    break;

                default:
                    break;
            }

            return;
        }

        if (PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
        {
            PaintAppManager.instance.OnZoomModeEvent();
            GUIBackgroundPanel.instance.OnZoomOffEvent();
        }

        switch (target)
        {
            case "Print":
                break;
                
            case "SaveToApp":
                PaintAppManager.instance.OnSavePictureDontExitEvent();
                break;

            case "SaveToPhoto":
                // On iPhone the screenshot is named from the profile name plus Time.time, so
                // profile "Painter" at 12.5 seconds gives "Painter_12.5.png" and an empty profile
                // name gives "MyPicture_12.5.png". Other platforms pass an empty name.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    fileName = PlayerPrefs.GetString("ProfileName");
                    if (string.Empty == fileName)
                    {
                        fileName = "MyPicture_" + Time.time.ToString() + ".png";
                    }
                    else
                    {
                        fileName = fileName + "_" + Time.time.ToString() + ".png";
                    }
                    PaintAppManager.instance.OnTakeScreenshotForGalleryEvent(fileName);
                }
                else
                {
                    PaintAppManager.instance.OnTakeScreenshotForGalleryEvent(string.Empty);
                }
                break;

            case "UploadToCommunity":
                Debug.Log("Upload To Community");
                PaintAppManager.instance.OnUploadCurrentPicToCommunityEvent();
                break;

            case "EmailPicture":
                break;
                
            case "FacebookLogin":
                // The Facebook entries open their popups only on iPhone; elsewhere choosing them
                // does nothing.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    ShowMessageFacebookLoginOk();
                }
                break;
                
            case "FacebookUpload":
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    ShowMessageFacebookUploadOk();
                }
                break;
        }
    }
    
    /// <summary>
    /// A login counts only when the pref holds exactly 1; a missing key reads as 0.
    /// </summary>
    private bool CheckUserIsLoggedIn()
    {
        return PlayerPrefs.GetInt("ProfileLoginOK") == 1;
    }
    
    /// <summary>
    /// Removes itself from the facebookLogin event before refreshing, so it runs once per
    /// subscription.
    /// </summary>
    private void OnFacebookLoginEvent()
    {
        SocialNetworkingManager.facebookLogin -= OnFacebookLoginEvent;
        Debug.Log("FACEBOOK LOGIN SUCCEEDED - REFRESHING SCROLL LIST");
        RefreshScrollListIcons();
    }

    /// <summary>
    /// Clears the old entries before rebuilding; which entries appear depends on the story and
    /// login prefs at the time of the call.
    /// </summary>
    private void RefreshScrollListIcons()
    {
        if (null != listSubMenus)
        {
            if (listSubMenus.Count > 0)
            {
                listSubMenus.ClearList(true);
            }
        }
        
        UIListItem tempListItem = null;
               
        //  Don't display the Save to App when in a story - simple as that.
        if (PlayerPrefs.HasKey("IsCurrentStoryChained"))
        {
            // Save to App is hidden only when IsCurrentStoryChained exists and equals 1; a missing
            // key or any other value shows it.
            if (PlayerPrefs.GetInt("IsCurrentStoryChained") != 1)
            {
                tempListItem = (UIListItem)listSubMenus.CreateItem(pfbListItemSaveToApp);
                ((AutoSpriteControlBase)tempListItem).Data = "SaveToApp";
            }
        }
        else
        {
            //  We are not viewing a story so show user this option.
            tempListItem = (UIListItem)listSubMenus.CreateItem(pfbListItemSaveToApp);
            ((AutoSpriteControlBase)tempListItem).Data = "SaveToApp";
        }

        // Save to Photo is always added.
        tempListItem = (UIListItem)listSubMenus.CreateItem(pfbListItemSaveToPhoto);
        ((AutoSpriteControlBase)tempListItem).Data = "SaveToPhoto";
        
        // Upload to Community is added only when CheckUserIsLoggedIn finds the login pref set to
        // 1.
        if (CheckUserIsLoggedIn())
        {
            tempListItem = (UIListItem)listSubMenus.CreateItem(pfbListItemUploadToCommunity);
            ((AutoSpriteControlBase)tempListItem).Data = "UploadToCommunity";
        }
    }
    
    #endregion
}
