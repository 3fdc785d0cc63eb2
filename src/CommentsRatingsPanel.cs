/*
 * Lets the viewer of a community picture or story report it, and on load checks whether it has
 * already been rated. Start reads PaintAppMode and the matching GUID from PlayerPrefs, starts a
 * server request on an FSItemList and sets CHECK_RATING. Update then polls that list every frame
 * until the request finishes, hides the rate button if a rating record came back, and clears the
 * action. Reporting runs from OnReportEvent to the Cancel/OK popup to OnPopupOkEvent, which starts
 * a report request that Update polls the same way. isPopupPanelActive and isLoadingPictureList
 * gate every button, so only one popup or request runs at a time.
 */
using UnityEngine;

/// <summary>
/// Comments ratings panel.
/// 
/// Rate
/// Comment
/// Report
/// </summary>
public class CommentsRatingsPanel : MonoBehaviour, IPopupPanel
{
    /// <summary>
    /// Names the request or popup the panel is waiting on; Update and OnPopupOkEvent branch on it
    /// to decide how to handle a finished load or an OK press.
    /// </summary>
    private enum eUserAction
    {
        NULL,
        COMMENT,
        RATE,
        CHECK_RATING,
        REPORT
    }
    
    public PopupMessagePanel    popupMsgCancelOkPanel;
    public UIPanelManager       panelManager;		// The UIPanelManager that holds this panel.
    public SpriteText           lblPicture;
    public SpriteText           lblUserName;
    public UIButton             btnRate;
    public UIButton             btnComment;
    public UIButton             btnReport;
	
    private eUserAction			currentAction = eUserAction.NULL;
    private FSItemList          pictureList;
    /// <summary>
    /// True from the moment a server request starts until Update sees it complete; while it is set,
    /// the buttons are ignored and IsOkToExitPaintApp refuses to exit.
    /// </summary>
    private bool                isLoadingPictureList = false;
    /// <summary>
    /// True while a popup from this panel is shown; the OK and Cancel handlers clear it.
    /// </summary>
    private bool                isPopupPanelActive = false;
    
    public bool IsPopupPanelActive
    {
        get { return isPopupPanelActive; }
    }
    
    public void OnPopupOkEvent()
    {
        //  Set flag for fresh Message Box allowed.
        isPopupPanelActive = false;
        
        // Only a confirmed report starts work here; any other action just closes out and tells
        // PaintAppManager the panel is no longer busy.
        switch (currentAction)
        {
            case eUserAction.REPORT:
                // The mode picks which GUID pref and which report call apply; any other mode
                // starts nothing and leaves the loading flag unset.
                switch (PlayerPrefs.GetInt("PaintAppMode"))
                {
                    case (int)ePaintMode.VIEW_COMMUNITY_PICTURE:
                        pictureList.StartReportingPicture(PlayerPrefs.GetString("CommunityPictureGUID"));
                        // Setting the flag hands the request to Update, which polls it and logs
                        // the outcome.
                        isLoadingPictureList = true;
                        break;

                    case (int)ePaintMode.VIEW_COMMUNITY_STORY:
                        pictureList.StartReportingStory(PlayerPrefs.GetString("CommunityStoryGUID"));
                        isLoadingPictureList = true;
                        break;
                }
                break;
            
            default:
                currentAction = eUserAction.NULL;
                PaintAppManager.instance.IsCommentsOrRatingsActive = false;
                break;
        }
    }
    
    public void OnPopupNoEvent()
    {
    }
    
    public void OnPopupCancelEvent()
    {
        //  Set flag for fresh Message Box allowed.
        isPopupPanelActive = false;
        //  Data travels back to the calling panel to prevent incorrect calling of the back button on this panel.
        PaintAppManager.instance.IsCommentsOrRatingsActive = false;
    }
    
    /// <summary>
    /// Refuses to exit while a popup is open or a request is still in flight, so a pending report
    /// or rating check is not dropped midway.
    /// </summary>
    public bool IsOkToExitPaintApp()
    {
        if (isPopupPanelActive || isLoadingPictureList)
        {
            return false;
        }
        
        return true;
    }
    
    public void OnRateEvent()
    {
        if (isPopupPanelActive)
        {
            return;
        }
        
        if (isLoadingPictureList)
        {
            return;
        }
        
        PaintAppManager.instance.IsCommentsOrRatingsActive = true;
        isPopupPanelActive = true;
    }
    
    public void OnCommentEvent()
    {
        if (isPopupPanelActive)
        {
            return;
        }
        
        if (isLoadingPictureList)
        {
            return;
        }
		
        PaintAppManager.instance.IsCommentsOrRatingsActive = true;
        isPopupPanelActive = true;
    }
    
    public void OnReportEvent()
    {
        if (isPopupPanelActive)
        {
            return;
        }
        
        if (isLoadingPictureList)
        {
            return;
        }
		
        PaintAppManager.instance.IsCommentsOrRatingsActive = true;
        isPopupPanelActive = true;
        // Must be set before the popup is shown so the OK handler knows to start the report.
        currentAction = eUserAction.REPORT;
        popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_COMMENTS_REPORT_CONTENT"), 24.0f);
    }
    
    //---------------------------------------------------------------------------
    
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        //  First load our server data.
        lblPicture.Text = string.Empty;
        lblUserName.Text = string.Empty;

        pictureList = new FSItemList();
        // PaintAppMode is stored as an int and cast to ePaintMode to pick the picture or story
        // check, each keyed by its own GUID pref.
        switch ((ePaintMode)PlayerPrefs.GetInt("PaintAppMode"))
        {
            case ePaintMode.VIEW_COMMUNITY_PICTURE:
                pictureList.StartCheckingPictureRated(PlayerPrefs.GetString("CommunityPictureGUID"));
                break;

            case ePaintMode.VIEW_COMMUNITY_STORY:
                pictureList.StartCheckingStoryRated(PlayerPrefs.GetString("CommunityStoryGUID"));
                break;
        }

        // Marks the load so Update treats the finished request as a rating check.
        currentAction = eUserAction.CHECK_RATING;
        isLoadingPictureList = true;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if (isLoadingPictureList)
        {
            // Each call advances the request by one frame; completion is tested right after.
            pictureList.UpdateLoad();
            
            if (pictureList.IsLoadComplete() == true)
            {
                switch (currentAction)
                {
                    case eUserAction.CHECK_RATING:
                        Debug.Log("Checking Picture / Story Rating");
                        if (pictureList.IsLoadCompleteWithError() == true)
                        {
                            Debug.Log("Checked for existing rating with Error: " + pictureList.GetLastErrorCode());
                        }
                        else
                        {
                            Debug.Log("Checked for existing rating");
                        }
        
                        // A non-zero first return value means an existing rating was found, so 1
                        // hides the rate button and 0 leaves it visible; the value is read whether
                        // or not the load ended with an error.
                        if (pictureList.GetReturnValue1() != 0)
                        {
                            //  Record found so don't allow user to RATE.
                            btnRate.gameObject.SetActive(false);
                        }
                        break;

                    case eUserAction.REPORT:
                        Debug.Log("Reporting Picture / Story");
                        if (pictureList.IsLoadCompleteWithError() == true)
                        {
                            Debug.Log("Reported issue with Error: " + pictureList.GetLastErrorCode());
                        }
                        else
                        {
                            Debug.Log("Reported Picture / Story");
                        }
                        break;
                }

                // Resetting both fields stops further polling and lets the buttons act again.
                currentAction = eUserAction.NULL;
                isLoadingPictureList = false;
            }
        }
    }
}
