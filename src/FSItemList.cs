/*
 * Keeps a list of FSItem records and runs at most one web request at a time through a state
 * machine keyed on m_LoadMode. Each Start method returns early unless the mode is IDLING, builds a
 * query URL, mostly with profile credentials from PlayerPrefs, creates a WWW request, sets the
 * mode and clears both completion flags. UpdateLoad must then be called every frame; when the
 * request is done it returns to IDLING, sets the complete flag, records an error code on failure
 * and stores parsed items or return values. Picture downloads and story uploads chain further
 * requests from inside UpdateLoad.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class FSItemList {
    //Url
    private string m_ServerURL;

    //Web request abortion
    private WWW m_CurWebRequest;
    /// <summary>
    /// Set on failure paths, and to None by a few successful checks; no Start method clears it, so
    /// an old code stays readable after a later success. Read it only when IsLoadCompleteWithError
    /// returns true.
    /// </summary>
    private eFSErrorCode m_LastErrorCode;

    //Status
    private enum eLoadMode { IDLING, WEB_MYPICTURES, WEB_COMMUNITYPICTURES, WEB_MYSTORIES, WEB_COMMUNITYSTORIES, UPLOAD_PICTURE, UPLOAD_STORY, UPLOAD_STORY_APPEND_PAGE, DOWNLOAD_PICTURE, DOWNLOAD_STORY, RATING_PICTURE, RATING_STORY, COMMENT_PICTURE, COMMENT_STORY, DELETE_PICTURE, DELETE_STORY, REPORT_PICTURE, REPORT_STORY, CHECK_PICTURE_RATED, CHECK_STORY_RATED, CHECK_LAST_UPLOAD_TIME, CHECK_USER_STATS, DELETE_PROFILE, PASSWORD_REMINDER };
    /// <summary>
    /// IDLING means no request is in flight and is the only mode in which the Start, Load_Local and
    /// Save_Local methods act. UpdateLoad sets IDLING before it handles a finished response, which
    /// lets its handlers chain a follow-up request through a Start method.
    /// </summary>
    private eLoadMode m_LoadMode;

    //Download processing
    private enum eDownloadStage { DPIC_THUMBNAIL, DPIC_SURFACE, DPIC_XML };
    /// <summary>
    /// Only read while m_LoadMode is DOWNLOAD_PICTURE; it moves from thumbnail to surface to XML as
    /// each stage's request finishes.
    /// </summary>
    private eDownloadStage m_DownloadStage;
    /// <summary>
    /// Guid of the item being downloaded; the picture stages append _XL.jpg and .xml to it for
    /// their follow-up requests.
    /// </summary>
    private string m_DownloadGUID;

    //Load state
    private bool m_bLoadComplete;
    /// <summary>
    /// Only meaningful once m_bLoadComplete is true; both are set back to false when a request
    /// starts.
    /// </summary>
    private bool m_bLoadCompleteWithError;

    //Function return values
    private int m_ReturnValue1;
    /// <summary>
    /// m_ReturnValue1 holds the seconds value from the last-upload check and 1 or 0 from the rated
    /// checks; m_ReturnString1 holds the text after the first five characters of the user-stats
    /// response.
    /// </summary>
    private string m_ReturnString1;

    //Our high quality picture/story list
    private List<FSItem> m_ItemList;
    /// <summary>
    /// Items that ParseXML set aside because their author matched neither the given user name nor
    /// anonymous. ParseXML clears m_ItemList but not this list, and SaveXML writes both lists, so
    /// rejected items stay in the saved file.
    /// </summary>
    private List<FSItem> m_RejectedItemList;

    //Search info
    private int m_SearchCount;

    //Session vars
    private bool m_StoryUploadIsChainStory;
    /// <summary>
    /// Index in m_ItemList of the story whose pages are being uploaded, read when the story record
    /// is submitted; the append path sets it to -1 and does not read it.
    /// </summary>
    private int m_StoryUploadPictureStoryIndex;
    private string m_StoryUploadPictureStoryGUID;
    /// <summary>
    /// Page counter for story uploads. A full upload starts it at -1 so the first successful
    /// response moves it to 0; 999 marks that the append call was sent and 9999 that the story
    /// record step ran, so the next response ends the sequence.
    /// </summary>
    private int m_StoryUploadPictureCurIndex;
    private int m_StoryUploadPictureCount;
    /// <summary>
    /// Local page guids and the new random guids they are uploaded under; entry i of each list
    /// belongs to the same page, and the remote list is what the story record and the append call
    /// send.
    /// </summary>
    private List<string> m_StoryUploadPictureLocalGUIDs = new List<string>();
    private List<string> m_StoryUploadPictureRemoteGUIDs = new List<string>();

	//##################################################################################################################################
    #region Constructors
    //##################################################################################################################################	
	public FSItemList() {
        //Default state
        m_LoadMode = eLoadMode.IDLING;
        // Nothing has run yet, so IsLoadComplete reports false until a load or request finishes.
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
        m_ReturnValue1 = 0;
        m_ReturnString1 = null;

        //Create!
        m_ItemList = new List<FSItem>();
        m_RejectedItemList = new List<FSItem>();

        //Point to server
        m_ServerURL = "http://doodle.example/ws/doodle/";
    }
	#endregion
	//##################################################################################################################################
    #region Item List
    //##################################################################################################################################	
    //Clear all lists
    public void ClearList() {
        //Default state
        m_LoadMode = eLoadMode.IDLING;
        // Returning to IDLING without touching m_CurWebRequest leaves an unfinished request
        // running, and its result is never handled because UpdateLoad ignores IDLING; CancelLoad
        // disposes the request instead.
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
        m_ReturnValue1 = 0;
        m_ReturnString1 = null;

        if (m_ItemList != null )
            m_ItemList.Clear();

        if (m_RejectedItemList != null )
            m_RejectedItemList.Clear();
    }

    //Adds an item and returns the index of that item
    public int AddPicture() {
        // Type 0 is the value ParseXML gives nodes whose type attribute is picture; AddStory uses
        // 1, the value ParseXML gives every other node.
        return AddItem(0);
    }

    //Adds an item and returns the index of that item
    public int AddStory() {
        return AddItem(1);
    }

    //Deletes all the items of one person from the list
    public void DeleteProfileItems(string author_email) {
        // Removes each item whose author_email equals the argument, local files included, through
        // DeleteItem. After a removal i is stepped back so the item that slid into slot i is
        // checked next, and the bounds check skips indices past the shrunken list. Example: [A by
        // x, B by y, C by x] with x removes A, keeps B at 0, removes C from slot 1, and then the
        // passes with i at 1 and 2 fail the bounds check.
        if (m_ItemList != null ) {
            List<FSItem> tempList = new List<FSItem>();
            int count = m_ItemList.Count;
            for(int i=0;i<count;i++)
            {
                //Count changes so check everytime
                if (m_ItemList.Count > 0 && i < m_ItemList.Count) {
                    if (author_email == m_ItemList[i].author_email) {
                        //Remove item!
                        DeleteItem(i);
                        i--;
                    }
                }
            }
            m_ItemList.TrimExcess();
        }
    }

    //Sets the loadcomplete flag
    public void SetLoadComplete(bool bComplete) {
        // Only sets the flag; m_LoadMode and the error flag are left as they are, so a running
        // request keeps being polled.
        m_bLoadComplete = bComplete;
    }

    public eFSErrorCode GetLastErrorCode() {
        return m_LastErrorCode;
    }

    public int GetReturnValue1() {
        return m_ReturnValue1;
    }
    
    public string GetReturnString1() {
        return m_ReturnString1;
    }

    /// <summary>
    /// Gives the item a fresh random guid and copies its local files from the old guid names to the
    /// new ones; the files under the old guid stay in place. File.Copy throws if a file with the
    /// new name already exists.
    /// </summary>
    public void RandomiseItemGuid(int Index) {
        if (IsItemIndexValid(Index)) {
            string OldGuid = m_ItemList[Index].guid;
            m_ItemList[Index].guid = GetRandomGUID();
            CopyItem(OldGuid, m_ItemList[Index].guid);
        }
    }
	#endregion
	//##################################################################################################################################
    #region Item Functions
    //##################################################################################################################################	
    //Adds an item to the list and returns its index
    private int AddItem(int type) {

        // The login flag returned here is discarded, so a new item takes whatever ProfileEmail
        // holds, which is an empty string when no profile was stored.
        string email, password;
        GetCurrentEMailPassword(out email, out password);

        FSItem item = new FSItem();
        item.type = type;
        item.guid = GetRandomGUID();
        // Sixteen zero characters, the same length as a GetRandomGUID result.
        item.orig_guid = "0000000000000000";
        item.name = "Item Name";
        item.author_email = email;
        item.date_uploaded = "Empty";
        item.contentpack = "default";
        item.is_public = true;
        item.is_vetted = true;
        item.num_downloads = 0;
        item.is_developer = false;
        item.author_platform = 0;
        item.currating_quality = 0.0f;
        item.currating_difficulty = 0.0f;
        item.num_ratings = 0;
        item.is_chainstory = false;

        item.picture_guidlist = new List<string>();
        item.picture_authorlist = new List<string>();
        item.is_local = true;
        item.is_app_resource = false;
        item.selected_item = false;

        m_ItemList.Add(item);
        // The item was appended, so its index is the last one: a list of 4 grows to 5 and 4 is
        // returned.
        return m_ItemList.Count-1;
    }

    //Generates random GUID string
    public static string GetRandomGUID() {
        // Only the length of this template matters; all sixteen characters are overwritten below.
        string hString = "0123456789012345"; //string to read from
        char[] hCharArr = hString.ToCharArray();
        for (int i = 0; i < 16; i++) {
            // Random.Range with int arguments excludes the upper bound, so it yields 0..31;
            // keeping the low four bits maps two inputs onto each of 0..15, for example 27 & 0xF =
            // 11.
            int iRandNum = UnityEngine.Random.Range(0, 32) & 0xF; //generate a number from 0-15 (bitwise AND with binary 1111)
            if (iRandNum <= 9) {
                hCharArr[i] = (char)(iRandNum + '0'); //cast range 0-9 to actual letters
            }
            else {
                // Values 10..15 become A..F, so 11 gives B and the result is sixteen uppercase
                // hexadecimal digits.
                hCharArr[i] = (char)((iRandNum - 10) + 'A'); //cast range 10-15 (A-F) to actual letters
            }
        }
        return new String(hCharArr);
    }

    public int GetNumItems() {
        // Gives zero for a missing list rather than throwing.
        if( m_ItemList == null ) return 0;
        return m_ItemList.Count;
    }

    public void PrintAllListGUIDsAndNames() {
        foreach ( FSItem item in m_ItemList ) {
            Debug.Log(item.guid + " : " + item.name );
        }
    }

    /// <summary>
    /// Linear scan returning the first item whose guid matches, or null when none does.
    /// </summary>
    public FSItem GetItemByGUID(string aGUID) {
        foreach( FSItem item in m_ItemList ) {
            if (aGUID==item.guid )
                return item;
        }
        return null;
    }

    /// <summary>
    /// Same scan, but returns the zero-based position, or -1 when no guid matches.
    /// </summary>
    public int GetItemIndexByGUID(string aGUID) {
        int ret = 0;
        foreach (FSItem item in m_ItemList) {
            if (aGUID == item.guid )
                return ret;
            ret++;
        }
        return -1;
    }

    public string GetItemNameByGUID(string aGUID) {
        foreach (FSItem item in m_ItemList) {
            if (aGUID == item.guid )
                return item.name;
        }
        // A miss returns the four-letter text null, not a null reference, so a caller comparing
        // the result with null will not detect the miss.
        return "null";
    }

    /// <summary>
    /// Unlike the lookups above, this does not stop at the first match; every item with that guid
    /// is renamed, and SetItemEmailByGUID behaves the same way.
    /// </summary>
    public void SetItemNameByGUID(string aGUID, string aName) {
        foreach (FSItem item in m_ItemList) {
            if (aGUID == item.guid )
                item.name = aName;
        }
    }

    public void SetItemEmailByGUID(string aGUID, string aEmail) {
        foreach (FSItem item in m_ItemList) {
            if (aGUID == item.guid )
                item.author_email = aEmail;
        }
    }

    /// <summary>
    /// Valid indices are 0 through Count-1; for an empty list no index passes.
    /// </summary>
    public bool IsItemIndexValid(int Index) {
        if (m_ItemList == null )
            return false;

        if (Index < 0 )
            return false;

        if (Index >= m_ItemList.Count)
            return false;

        return true;
    }

    //This only works after a search!
    public int GetTotalSearchCount() {
        // ParseXML sets this to 0 at the start of each parse and only overwrites it when the data
        // has an fsinfo node, so local loads and lists without that node report 0.
        return m_SearchCount;
    }

    /// <summary>
    /// No bounds check: an index outside 0..Count-1 makes the List indexer throw
    /// ArgumentOutOfRangeException, so callers test IsItemIndexValid first.
    /// </summary>
    public FSItem GetItem(int Index) {
        return m_ItemList[Index];
    }

    /// <summary>
    /// Replaces the entry at Index; the old FSItem and its files are untouched.
    /// </summary>
    public void SetItem(int Index, FSItem Item) {
        m_ItemList[Index] = Item;
    }

    #endregion
	//##################################################################################################################################
    #region File Helpers
    //##################################################################################################################################	
    //Gets doc path
    public string GetDocPath() {
        // Editor, Windows, Android and macOS builds store files under
        // Application.persistentDataPath. Every other platform uses the personal folder with
        // Documents appended when its path does not already end that way, so a path ending in home
        // becomes home/Documents while one ending in Documents is used as it is.
        string DocPath = string.Empty;
        if(Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            DocPath = Application.persistentDataPath;
        else {
            //Make sure the path ends in Documents
            string tpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (!tpath.EndsWith("Documents"))
                tpath = Path.Combine(tpath, @"Documents");
            DocPath = tpath;
        }

        return DocPath;
    }

    public void CopyFile(string Src, string Dst) {
        // Both names are relative to GetDocPath. A missing source does nothing, and an existing
        // destination is overwritten by File.WriteAllBytes, unlike CopyItem, which uses File.Copy.
        string DocPath = GetDocPath();
        string src = DocPath + "/" + Src;
        string dst = DocPath + "/" + Dst;
        if (File.Exists(src)) {
            FileStream srcData = new FileStream(src, FileMode.Open);
            BinaryReader reader = new BinaryReader(srcData);
            int length = (int)srcData.Length;
            byte[] data = reader.ReadBytes(length);
            reader.Close();
            srcData.Close();
            File.WriteAllBytes(dst, data);
        }
    }

	#endregion
	//##################################################################################################################################
    #region Web Upload Functions
    //##################################################################################################################################	
    //Starts the upload process (to a chain story already online)
    public void StartUpload_AppendToChainStory(string LocalPictureGUID, string ServerStoryGUID) {
        // Uploads one local picture as a new page for a story already on the server, then asks the
        // server to append it. The picture is stored under a fresh random guid kept in
        // m_StoryUploadPictureRemoteGUIDs[0], which the UPLOAD_STORY_APPEND_PAGE handler sends in
        // the append call.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        // PlayerPrefs gives an empty string for a missing key, so an absent profile is caught here
        // and reported through the completion flags instead of sending a request.
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant upload picture, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant upload picture, no password!");
            return;
        }

        m_StoryUploadIsChainStory = true;
        m_StoryUploadPictureStoryIndex = -1;
        m_StoryUploadPictureStoryGUID = ServerStoryGUID;
        m_StoryUploadPictureCurIndex = 0;
        // Index 0 and count 1: the append handler only checks that the index is not 999, so a
        // single successful page upload leads straight to the append call.
        m_StoryUploadPictureCount = 1;
        m_StoryUploadPictureLocalGUIDs.Clear();
        m_StoryUploadPictureRemoteGUIDs.Clear();
        m_StoryUploadPictureLocalGUIDs.Add(LocalPictureGUID);
        m_StoryUploadPictureRemoteGUIDs.Add(GetRandomGUID());

        // The page is named STP_NV plus its index, here STP_NV0, and is sent with partofstory=1.
        StartUpload_Picture_Internal("STP_NV" + m_StoryUploadPictureCurIndex, m_StoryUploadPictureLocalGUIDs[m_StoryUploadPictureCurIndex], m_StoryUploadPictureRemoteGUIDs[m_StoryUploadPictureCurIndex], true);
        // Must follow the internal call, which requires IDLING and sets UPLOAD_STORY; this line
        // reroutes the response to the append handler in UpdateLoad.
        m_LoadMode = eLoadMode.UPLOAD_STORY_APPEND_PAGE;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the upload process
    public void StartUpload_Story(int Index, bool bIsChainStory) {
        // Uploads a local story in stages: first a check that the story has not been submitted,
        // then each page picture, then the story record with the remote page guids. The
        // UPLOAD_STORY case of UpdateLoad drives every step after this first request.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant upload picture, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant upload picture, no password!");
            return;
        }

        // An invalid index or a story with no pages returns without touching the completion flags,
        // so a caller polling IsLoadComplete sees whatever value was left before.
        if (! IsItemIndexValid(Index) )
            return;

        //Get the parent item from the index
        FSItem item = GetItem(Index);

        //Load the child list
        FSItemList childlist = new FSItemList();
        // The page list comes from the story's own guid.xml file in the documents folder; a
        // missing file leaves the child list empty.
        childlist.Load_Local_Story(item.guid);
        if (childlist.GetNumItems() <= 0)
            return;

        //Prepare page child upload list
        m_StoryUploadIsChainStory = bIsChainStory;
        m_StoryUploadPictureStoryIndex = Index;
        // Starts at -1 so that the response to the check request moves it to 0 and page 0 is
        // uploaded next; with three pages, responses move it to 0, 1 and 2 for the pages and to 3
        // for the story record.
        m_StoryUploadPictureCurIndex = -1;
        m_StoryUploadPictureCount = childlist.GetNumItems();
        m_StoryUploadPictureLocalGUIDs.Clear();
        m_StoryUploadPictureRemoteGUIDs.Clear();
        for (int i = 0; i < childlist.GetNumItems(); i++) {
            FSItem child = childlist.GetItem(i);
            m_StoryUploadPictureLocalGUIDs.Add(child.guid);
            // Each page gets a new random guid on the server, independent of its local guid.
            m_StoryUploadPictureRemoteGUIDs.Add(GetRandomGUID());
        }

        //First pass check that the story is already uploaded
        string url = m_ServerURL + "story_hassubmittedstory.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail) +
                            "&story_guid=" + item.guid;

        // The response must be exactly TRUE# for the page uploads to begin; any other text ends
        // the upload in UpdateLoad with an error code.
        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.UPLOAD_STORY;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the upload process
    public void StartUpload_Picture(int Index) {
        // No mode check here; StartUpload_Picture_Internal returns false when a request is already
        // running, and that result is dropped.
        if (! IsItemIndexValid(Index) )
            return;

        FSItem item = GetItem(Index);
        StartUpload_Picture_Internal(item.name, item.guid, GetRandomGUID(), false );
    }

    //Starts the upload process
    private bool StartUpload_Picture_Internal(string ItemName, string ItemGUID, string NewItemGUID, bool bPartOfStory) {
        // Sends one picture as a single body made of its three local files back to back, with each
        // part's size in the query so the parts can be split apart again. Returns false without
        // sending when a request is running or credentials are missing.
        if (eLoadMode.IDLING != m_LoadMode)
            return false;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant upload picture, no username!");
            return false;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant upload picture, no password!");
            return false;
        }

        //Load the local file
        byte[] thisDataPtr;
        byte[] thisDataPtrTuxPaint;
        byte[] thisDataPtrXml;
        int thisDataSize = 0;
        int thisDataSizeTuxPaint = 0;
        int thisDataSizeXml = 0;
        string DocPath = GetDocPath();

        //Read the jpg thumbnail
        string Filename;
        Filename = DocPath + "/" + ItemGUID + ".jpg";
        // A missing file gives a null buffer and size 0, so it adds no bytes; with all three
        // missing the body is empty.
        thisDataPtr = LoadBinaryFile(Filename, out thisDataSize);
        Filename = DocPath + "/" + ItemGUID + "_XL.jpg";
        thisDataPtrTuxPaint = LoadBinaryFile(Filename, out thisDataSizeTuxPaint);
        Filename = DocPath + "/" + ItemGUID + ".xml";
        thisDataPtrXml = LoadBinaryFile(Filename, out thisDataSizeXml);

        //Combine them
        int totalDataSize = thisDataSize + thisDataSizeTuxPaint + thisDataSizeXml;
        // The layout is thumbnail, then the _XL image, then the XML. Example: sizes 10000, 200000
        // and 3000 give a 213000-byte buffer with the second part at offset 10000 and the third at
        // 210000.
        byte[] totalDataPtr = new byte[totalDataSize];

        //If Jpg exists
        if (thisDataPtr != null) {
            Buffer.BlockCopy(thisDataPtr, 0, totalDataPtr, 0, thisDataSize);
        }

        //If TuxPaint exists
        if (thisDataPtrTuxPaint != null) {
            Buffer.BlockCopy(thisDataPtrTuxPaint, 0, totalDataPtr, thisDataSize, thisDataSizeTuxPaint);
        }

        //If xml data exists
        if (thisDataPtrXml != null) {
            Buffer.BlockCopy(thisDataPtrXml, 0, totalDataPtr, thisDataSize + thisDataSizeTuxPaint, thisDataSizeXml);
        }

        //Prepare the data package
        WWWForm thisForm = new WWWForm();
        thisForm.AddBinaryData("fileupload", totalDataPtr);

        //Change this if part of a story (i.e. dont increment the upload count)
        int number = 0;
        if (bPartOfStory)
            number = 1;

        //Prepare the URL with vars
        string thisURL = m_ServerURL + "picture_submitpicture.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail) +
                            "&picture_guid=" + NewItemGUID +
                            "&picture_name=" + WWW.EscapeURL(ItemName) +
                            "&platform=" + 0 +
                            "&contentpack=" + "" +
                            "&orig_picture_guid=" + ItemGUID +
                            "&filesize_thumb=" + thisDataSize +
                            "&filesize_surface=" + thisDataSizeTuxPaint +
                            "&filesize_detail=" + thisDataSizeXml +
                            "&partofstory=" + number;

        //Send the data to the website
        m_CurWebRequest = new WWW(thisURL, thisForm);

        //Update
        if (bPartOfStory)
            m_LoadMode = eLoadMode.UPLOAD_STORY;
        else
            m_LoadMode = eLoadMode.UPLOAD_PICTURE;

        // Story pages report through the UPLOAD_STORY handler so the page counter can advance;
        // standalone pictures use UPLOAD_PICTURE, which only records success or failure.
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;

        return true;
    }
	#endregion
	//##################################################################################################################################
    #region Web Async Rating Functions
    //##################################################################################################################################	
    //Starts checking whether a picture has been rated
    public void StartCheckingPictureRated( string InGuid ) {
        // The answer comes back through the CHECK_PICTURE_RATED handler in GetReturnValue1: 1 when
        // the response is TRUE# and 0 for any other text.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant check picture rating, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant check picture rating, no password!");
            return;
        }

        string url = m_ServerURL + "picture_hasratedpicture.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail) +
                            "&picture_guid=" + InGuid;

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.CHECK_PICTURE_RATED;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the last upload time check
    public void StartCheckingLastUploadTime( ) {
        // On success UpdateLoad parses the number that follows the first five characters of the
        // response into GetReturnValue1.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant check upload time, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant check upload time, no username!");
            return;
        }

        string url = m_ServerURL + "upload_checkspam.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail);

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.CHECK_LAST_UPLOAD_TIME;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the user stats check
    public void StartCheckingUserStats() {
        // On success UpdateLoad stores the response text after its first five characters in
        // GetReturnString1; the text FALSE# sets the error flag instead.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant check users stats, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant check users stats, no username!");
            return;
        }

        string url = m_ServerURL + "ig_getstats.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail);

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.CHECK_USER_STATS;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts checking whether a story has been rated
    public void StartCheckingStoryRated( string InGuid ) {
        // Shares the rated-check handler with pictures, so the result is again 1 or 0 in
        // GetReturnValue1.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant check story rating, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant check story rating, no password!");
            return;
        }

        string url = m_ServerURL + "story_hasratedstory.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail) +
                            "&story_guid=" + InGuid;

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.CHECK_STORY_RATED;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }
	#endregion
	//##################################################################################################################################
    #region Local File Remove and Copy Functions
    //##################################################################################################################################	
    //Removes and item and any associated files from the folder
    public bool DeleteItem(int Index) {
        // Removes the four local files named after the item's guid, then the entry itself;
        // File.Delete does not throw for a file that is absent. Later items shift down one index,
        // which the loop in DeleteProfileItems relies on.
        if (IsItemIndexValid(Index) == false)
            return false;

        FSItem item = GetItem(Index);

        string DocPath = GetDocPath();
        string PathBIN = DocPath + "/" + item.guid + ".bin";
        string PathJPG = DocPath + "/" + item.guid + ".jpg";
        string PathXLJPG = DocPath + "/" + item.guid + "_XL.jpg";
        string PathXML = DocPath + "/" + item.guid + ".xml";

        Debug.Log("Deleting local files...");
        File.Delete(PathBIN);
        File.Delete(PathJPG);
        File.Delete(PathXLJPG);
        File.Delete(PathXML);

        Debug.Log("Deleting item from FS list");
        m_ItemList.RemoveAt(Index);
        return true;
    }

    //Creates a copy of an item with a new guid
    public bool CopyItem(string SourceGuid, string DestGuid) {
        // Copies each of the four files that exist under the source guid to the destination guid.
        // It returns true whether or not any file was copied, File.Copy throws if a destination
        // file already exists, and the list itself is not changed.
        string DocPath = GetDocPath();
        string PathBIN1 = DocPath + "/" + SourceGuid + ".bin";
        string PathJPG1 = DocPath + "/" + SourceGuid + ".jpg";
        string PathXLJPG1 = DocPath + "/" + SourceGuid + "_XL.jpg";
        string PathXML1 = DocPath + "/" + SourceGuid + ".xml";
        string PathBIN2 = DocPath + "/" + DestGuid + ".bin";
        string PathJPG2 = DocPath + "/" + DestGuid + ".jpg";
        string PathXLJPG2 = DocPath + "/" + DestGuid + "_XL.jpg";
        string PathXML2 = DocPath + "/" + DestGuid + ".xml";

        Debug.Log("Copying local files...");
        if (File.Exists(PathBIN1)) File.Copy(PathBIN1, PathBIN2);
        if (File.Exists(PathJPG1)) File.Copy(PathJPG1, PathJPG2);
        if (File.Exists(PathXLJPG1)) File.Copy(PathXLJPG1, PathXLJPG2);
        if (File.Exists(PathXML1)) File.Copy(PathXML1, PathXML2);
        return true;
    }

    //Removes an item from the list but doesn't remove the files
    //Used when copying item from one family to another (it changes from a server item to a local item)
    public bool DeleteItemWithoutRemovingFiles(int Index) {
        // Drops the entry only; the guid-named files stay on disk.
        if (IsItemIndexValid(Index) == false)
            return false;

        Debug.Log("Deleting item from FS list");
        m_ItemList.RemoveAt(Index);
        return true;
    }
	#endregion
	//##################################################################################################################################
    #region Web other Functions
    //##################################################################################################################################	
    //Starts the password reminder
    public void StartPasswordReminder( string EMail ) {
        // Needs only the e-mail passed in, not the stored profile, and sends no password.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        if (EMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant send password reminder, no email!");
            return;
        }

        //Send request
        string url = m_ServerURL + "ig_sendpassword.php" +
                            "?&username=" + WWW.EscapeURL(EMail);

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.PASSWORD_REMINDER;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the deletion of the profile
    public void StartDeletingProfile() {
        // Reads the profile straight from PlayerPrefs with no empty checks, so the request goes
        // out even with blank credentials; the initial null strings are always overwritten.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail = "null";
        string sPassword = "null";

        sEMail = PlayerPrefs.GetString("ProfileEmail");
        sPassword = WWW.EscapeURL(PlayerPrefs.GetString("ProfilePassword"));

        //Send request
        string url = m_ServerURL + "ig_deleteuser.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail);

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.DELETE_PROFILE;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the reportage of a picture
    public void StartReportingPicture( string InGuid ) {
        // The report handler turns any response other than TRUE# into PictureStoryNotFound.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant report picture, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant report picture, no password!");
            return;
        }

        //Send request
        string url = m_ServerURL + "picture_report.php"
                            + "?password=" + sPassword 
                            + "&username=" + WWW.EscapeURL(sEMail)
                            + "&picture_guid=" + InGuid;

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.REPORT_PICTURE;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the reportage of a story
    public void StartReportingStory( string InGuid ) {
        // Uses the same handler as picture reports, so the same TRUE# rule and error code apply.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant report story, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant report story, no password!");
            return;
        }

        //Send request
        string url = m_ServerURL + "story_report.php"
                            + "?password=" + sPassword
                            + "&username=" + WWW.EscapeURL(sEMail)
                            + "&story_guid=" + InGuid;

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.REPORT_STORY;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the deletion of an item
    public void StartDeletingPicture( string InGuid, bool Admin ) {
        // With Admin set, the admin script is called and the empty-credential checks are skipped;
        // both paths end in DELETE_PICTURE, so one handler reads either response.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);

        if (Admin) {
            //Send request
            string url = m_ServerURL + "adminpicture_deletepicture.php"
                                + "?password=" + sPassword
                                + "&username=" + WWW.EscapeURL(sEMail)
                                + "&picture_guid=" + InGuid;
            m_CurWebRequest = new WWW(url);
        } else {
            if (sEMail.Length <= 0) {
                m_bLoadComplete = true;
                m_bLoadCompleteWithError = true;
                m_LastErrorCode = eFSErrorCode.InvalidUsername;
                Debug.Log("ERROR: Cant delete picture, no username!");
                return;
            }
            if (sPassword.Length<=0) {
                m_bLoadComplete = true;
                m_bLoadCompleteWithError = true;
                m_LastErrorCode = eFSErrorCode.InvalidPassword;
                Debug.Log("ERROR: Cant delete picture, no password!");
                return;
            }

            string url = m_ServerURL + "picture_deletepicture.php"
                                + "?password=" + sPassword
                                + "&username=" + WWW.EscapeURL(sEMail)
                                + "&picture_guid=" + InGuid;
            m_CurWebRequest = new WWW(url);            
        }

        //Update
        m_LoadMode = eLoadMode.DELETE_PICTURE;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the deletion of an item
    public void StartDeletingStory( string InGuid, bool Admin ) {
        // Same split as StartDeletingPicture, using the story scripts and DELETE_STORY.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);

        if (Admin) {
            //Send request
            string url = m_ServerURL + "adminstory_deletestory.php"
                                + "?password=" + sPassword
                                + "&username=" + WWW.EscapeURL(sEMail)
                                + "&story_guid=" + InGuid;
            m_CurWebRequest = new WWW(url);
        } else {
            if (sEMail.Length <= 0) {
                m_bLoadComplete = true;
                m_bLoadCompleteWithError = true;
                m_LastErrorCode = eFSErrorCode.InvalidUsername;
                Debug.Log("ERROR: Cant delete story, no username!");
                return;
            }
            if (sPassword.Length<=0) {
                m_bLoadComplete = true;
                m_bLoadCompleteWithError = true;
                m_LastErrorCode = eFSErrorCode.InvalidPassword;
                Debug.Log("ERROR: Cant delete story, no password!");
                return;
            }

            //Send request
            string url = m_ServerURL + "story_deletestory.php"
                                + "?password=" + sPassword
                                + "&username=" + WWW.EscapeURL(sEMail)
                                + "&story_guid=" + InGuid;
            m_CurWebRequest = new WWW(url);
        }

        //Update
        m_LoadMode = eLoadMode.DELETE_STORY;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the rating process
    public void StartPictureRating( string InGuid, int Rating ) {
        // Clamping to 0..5 happens before the busy check: 7 becomes 5 and -2 becomes 0. The same
        // value is sent as both quality and difficulty.
        if (Rating < 0)
            Rating = 0;
        if (Rating > 5)
            Rating = 5;

        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant rate picture, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant rate picture, no password!");
            return;
        }

        string url = m_ServerURL + "picture_ratepicture.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail) +
                            "&picture_guid=" + InGuid +
                            "&quality=" + Rating + 
                            "&difficulty="+Rating;

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.RATING_PICTURE;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the comment process
    public void StartPictureComment(string InGuid, string Comment) {
        // The comment text is URL-escaped for the query; the handler maps FALSE#0 and FALSE#2 to
        // their own error codes.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant comment on picture, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant comment on picture, no password!");
            return;
        }

        string url = m_ServerURL + "picture_commentonpicture.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail) +
                            "&picture_guid=" + InGuid +
                            "&comment=" + WWW.EscapeURL(Comment);

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.COMMENT_PICTURE;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the rating process
    public void StartStoryRating( string InGuid, int Rating ) {
        // Same clamping and single value as StartPictureRating, sent to the story rating script.
        if (Rating < 0)
            Rating = 0;
        if (Rating > 5)
            Rating = 5;

        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant rate story, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant rate story, no password!");
            return;
        }

        string url = m_ServerURL + "story_ratestory.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail) +
                            "&story_guid=" + InGuid +
                            "&quality=" + Rating + 
                            "&difficulty="+Rating;

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.RATING_STORY;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the comment process
    public void StartStoryComment(string InGuid, string Comment) {
        // Shares the comment handler with pictures, so the same response texts and error codes
        // apply.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);
        if (sEMail.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidUsername;
            Debug.Log("ERROR: Cant comment on story, no username!");
            return;
        }
        if (sPassword.Length <= 0) {
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = true;
            m_LastErrorCode = eFSErrorCode.InvalidPassword;
            Debug.Log("ERROR: Cant comment on story, no password!");
            return;
        }

        string url = m_ServerURL + "story_commentonstory.php" +
                            "?password=" + sPassword +
                            "&username=" + WWW.EscapeURL(sEMail) +
                            "&story_guid=" + InGuid +
                            "&comment=" + WWW.EscapeURL(Comment);

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.COMMENT_STORY;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }
	#endregion
	//##################################################################################################################################
    #region Web Download Functions
    //##################################################################################################################################	
    //Starts the download process
    public void StartDownload_Story(int Index) {
        // Fetches the guid.bin package for a story; when it completes, UpdateLoad splits it into
        // page files with UnzipStoryFile.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        if (IsItemIndexValid(Index) == false)
            return;

        FSItem item = GetItem(Index);
        m_DownloadGUID = item.guid;

        string url = m_ServerURL + "userfiles/" + item.guid + ".bin";
        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.DOWNLOAD_STORY;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //Starts the download process
    public void StartDownload_Picture(int Index) {
        // Both public overloads check for IDLING because the private starter does not.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        if (IsItemIndexValid(Index) == false)
            return;

        FSItem item = GetItem(Index);
        StartDownload_Picture_Internal(item.guid);
    }

    //Starts the download process
    public void StartDownload_Picture(string GUID) {
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        // A null guid is ignored without touching the completion flags.
        if (GUID == null)
            return;

        StartDownload_Picture_Internal(GUID);
    }

    //Starts the download process
    private void StartDownload_Picture_Internal(string ItemGUID) {
        // Three requests follow in turn, for the thumbnail, the _XL image and the XML, and each
        // one replaces m_CurWebRequest.
        m_DownloadStage=eDownloadStage.DPIC_THUMBNAIL;
        m_DownloadGUID = ItemGUID;

        string url = m_ServerURL + "userfiles/" + ItemGUID + ".jpg";
        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.DOWNLOAD_PICTURE;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }
	#endregion
	//##################################################################################################################################
	//##################################################################################################################################
    #region File Input Output Functions

    //##################################################################################################################################	
    //Returns -1 if fails, else size in bytes of file
    private int GetFileSize( string Filename ) {
        // Returns -1 when the file does not exist, otherwise its length in bytes.
        int tiFileSize = -1;
        if (File.Exists(Filename)) {
            FileStream srcData = new FileStream(Filename, FileMode.Open);
            BinaryReader reader = new BinaryReader(srcData);
            tiFileSize = (int)srcData.Length;
            reader.Close();
            srcData.Close();
        }
        return tiFileSize;
    }

    //##################################################################################################################################	
    private void StoreInteger( int NumberToStore, int FileOffset, byte[] DataPtr ) {
        // Writes the value little-endian into four bytes from FileOffset on, so 0x01020304 becomes
        // 04 03 02 01; the array needs room up to FileOffset+3.
        DataPtr[FileOffset+0] = (byte)((NumberToStore >> 0) & 255);
        DataPtr[FileOffset+1] = (byte)((NumberToStore >> 8) & 255);
        DataPtr[FileOffset+2] = (byte)((NumberToStore >> 16) & 255);
        DataPtr[FileOffset+3] = (byte)((NumberToStore >> 24) & 255);
    }
    
    //##################################################################################################################################	
    private int ReadInteger(int FileOffset, byte[] DataPtr ) {
        // Reverses StoreInteger: bytes 2C 01 00 00 read as 300. A top byte of 0x80 or more gives a
        // negative int, which UnzipStoryFile rejects for sizes, and reading past the array end
        // throws IndexOutOfRangeException.
        int output=0;
        output = output | ((int)DataPtr[FileOffset+0]);
        output = output | ((int)DataPtr[FileOffset+1]) << 8;
        output = output | ((int)DataPtr[FileOffset+2]) << 16;
        output = output | ((int)DataPtr[FileOffset+3]) << 24;
        return output;
    }

    //##################################################################################################################################	
    //Loads a file and returns the byte buffer, the fileSize is output too
    private byte[] LoadBinaryFile(string Filename, out int FileSize) {
        // Returns null and size 0 for a missing file, which StartUpload_Picture_Internal treats as
        // an empty part.
        byte[] DataPtr = null;
        FileSize = 0;

        if (File.Exists(Filename)) {
            FileStream srcData = new FileStream(Filename, FileMode.Open);
            BinaryReader reader = new BinaryReader(srcData);
            FileSize = (int)srcData.Length;
            DataPtr = reader.ReadBytes(FileSize);
            reader.Close();
            srcData.Close();
        }

        return DataPtr;
    }

    /// <summary>
    /// Collects each distinct picture guid used by any local story. It first replaces this list's
    /// items with the entries of LocalStories.xml, so its own contents change as a side effect,
    /// then reads each story's guid.xml page list. Returns an empty list while a request is
    /// running.
    /// </summary>
    public List<string> GetListOfPicturesUsedInStories() {
        List<string> AllPictureGUIDs = new List<string>();

        //Debug message is handled below
        if (eLoadMode.IDLING == m_LoadMode) {
            //Stop any processing and become ready again
            m_LoadMode = eLoadMode.IDLING;
            // The load below runs inside this call, so the flags are set to a finished state up
            // front.
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = false;

            string DocPath = GetDocPath();

            //Load the local stories into the list
            LoadXML(DocPath + "/LocalStories.xml", true, string.Empty);
            Debug.Log("Parsing " + GetNumItems() + " stories...");

            for (int i = 0; i < GetNumItems() ; i ++ ) {

                FSItemList childlist = new FSItemList();
                childlist.Load_Local_Story(GetItem(i).guid);
                
                for (int j = 0; j < childlist.GetNumItems(); j++) {
                    //Is it already added?
                    bool found = false;
                    // Linear duplicate check over the guids collected so far, so a picture used by
                    // three stories is added once.
                    for (int k = 0; k < AllPictureGUIDs.Count; k++) {
                        if( AllPictureGUIDs[k] == childlist.GetItem(j).guid ) {
                            found = true;
                        }
                    }

                    //Add if not found
                    if(!found) {
                        AllPictureGUIDs.Add( childlist.GetItem(j).guid );
                    }
                }
            }

            Debug.Log(AllPictureGUIDs.Count);
        } else {
            Debug.Log("Can't load XML while processing another request!");
        }

        return AllPictureGUIDs;
    }

    //##################################################################################################################################	
    public void Load_Local_Story(string GUID) {
        //Debug message is handled below
        if (eLoadMode.IDLING == m_LoadMode) {
            //Stop any processing and become ready again
            m_LoadMode = eLoadMode.IDLING;
            // The read finishes inside this call, so IsLoadComplete is already true when it
            // returns.
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = false;

            string DocPath = GetDocPath();
            // Reads guid.xml, which holds a story's page list; with an empty user name no author
            // filter is applied.
            LoadXML(DocPath + "/" + GUID + ".xml", true, string.Empty);
        } else {
            Debug.Log("Can't load XML while processing another request!");
        }
    }

    //##################################################################################################################################	
    public void Load_Local_MyPictures(string userName) {
        //Debug message is handled below
        if (eLoadMode.IDLING == m_LoadMode) {
            //Stop any processing and become ready again
            m_LoadMode = eLoadMode.IDLING;
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = false;

            string DocPath = GetDocPath();
            // Passing userName moves items by any other author except anonymous into the rejected
            // list; an empty string keeps everything.
            LoadXML(DocPath + "/LocalPictures.xml", true, userName);
        } else {
            Debug.Log("Can't load XML while processing another request!");
        }
    }

    //##################################################################################################################################	
    public void Load_Local_MyStories(string userName) {
        //Debug message is handled below
        if (eLoadMode.IDLING == m_LoadMode) {
            //Stop any processing and become ready again
            m_LoadMode = eLoadMode.IDLING;
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = false;

            string DocPath = GetDocPath();
            LoadXML(DocPath + "/LocalStories.xml", true, userName);
        } else {
            Debug.Log("Can't load XML while processing another request!");
        }
    }

    //##################################################################################################################################	
    public void Save_Local_MyPictures() {
        //Debug message is handled below
        if (eLoadMode.IDLING == m_LoadMode) {
            //Stop any processing and become ready again
            m_LoadMode = eLoadMode.IDLING;
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = false;

            string DocPath = GetDocPath();
            // Writes both the kept and the rejected items, so filtering on load does not drop
            // entries on save.
            SaveXML(DocPath + "/LocalPictures.xml");
        } else {
            Debug.Log("Can't save XML while processing another request!");
        }
    }

    //##################################################################################################################################	
    public void Save_Local_MyStories() {
        //Debug message is handled below
        if (eLoadMode.IDLING == m_LoadMode) {
            //Stop any processing and become ready again
            m_LoadMode = eLoadMode.IDLING;
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = false;

            string DocPath = GetDocPath();
            SaveXML(DocPath + "/LocalStories.xml");
        } else {
            Debug.Log("Can't save XML while processing another request!");
        }
    }

    //##################################################################################################################################	
    public void Save_Local_Story(string GUID) {
        //Debug message is handled below
        if (eLoadMode.IDLING == m_LoadMode) {
            //Stop any processing and become ready again
            m_LoadMode = eLoadMode.IDLING;
            m_bLoadComplete = true;
            m_bLoadCompleteWithError = false;

            string DocPath = GetDocPath();
            // UnzipStoryFile calls this with downloadstory, which produces downloadstory.xml.
            SaveXML(DocPath + "/" + GUID + ".xml");
        } else {
            Debug.Log("Can't save XML while processing another request!");
        }
    }

    /// <summary>
    /// The starting values are overwritten straight away, so missing keys give empty strings, not
    /// anonymous. The password comes back URL-escaped and the e-mail does not, so callers escape
    /// only the e-mail when building queries. The result is true only when ProfileLoginOK is 1, and
    /// every caller in this class ignores it.
    /// </summary>
    private bool GetCurrentEMailPassword(out string field_EMail, out string field_Password) {
        field_EMail="anonymous";
        field_Password = "empty";

        bool loggedon = (PlayerPrefs.GetInt( "ProfileLoginOK") == 1) ? true : false;
        field_EMail = PlayerPrefs.GetString("ProfileEmail");
        field_Password = WWW.EscapeURL(PlayerPrefs.GetString("ProfilePassword"));

        return loggedon;
    }

    //##################################################################################################################################	
    public void StartLoad_Web_MyPictures() {
        // No credential checks: an empty profile still sends a request. The result is parsed with
        // bIsLocal false and no author filter, replacing m_ItemList.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);

        string url = m_ServerURL + "picture_getuserpictureinfo.php" +
                             "?password=" + sPassword +
                             "&username=" + WWW.EscapeURL(sEMail);

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.WEB_MYPICTURES;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //##################################################################################################################################	
    public void StartLoad_Web_MyStories( bool bChainStories ) {
        // bChainStories becomes getchainstories 1 or 0.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail, sPassword;
        GetCurrentEMailPassword(out sEMail, out sPassword);

        string url = m_ServerURL + "story_getuserstoryinfo.php" +
                             "?password=" + sPassword +
                             "&username=" + WWW.EscapeURL(sEMail) +
                             "&getchainstories=" + (bChainStories?"1":"0");

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.WEB_MYSTORIES;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //##################################################################################################################################	
    public void StartLoad_Web_CommunityPictures(eFSSearchType SortType, string Username, int Month, int Year, int LowQuality, int HighQuality, string ContentPack, int ItemOffset) {
        // Community listings send the literal text null as user name and password. For a
        // SpecificQuality search the month and year slots carry the quality bounds, so LowQuality
        // 3 and HighQuality 5 send arg_month=3 and arg_year=5. The mode is WEB_MYPICTURES, whose
        // handler also serves the community cases.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail = "null";
        string sPassword = "null";

        if (SortType == eFSSearchType.SpecificQuality) {
            Month = LowQuality;
            Year = HighQuality;
        }

        string url = m_ServerURL + "picture_getpictureinfo.php" +
                             "?password=" + sPassword +
                             "&username=" + WWW.EscapeURL(sEMail) +
                             "&sorttype=" + ((int)SortType) +
                             "&arg_username=" + WWW.EscapeURL(Username) +
                             "&arg_month=" + Month +
                             "&arg_year=" + Year +
                             "&arg_contentpack=" + ContentPack +
                             "&loffset=" + ItemOffset;

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.WEB_MYPICTURES;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //##################################################################################################################################	
    public void StartLoad_Web_CommunityStories(eFSSearchType SortType, string Username, int Month, int Year, int LowQuality, int HighQuality, string ContentPack, int ItemOffset, bool bChainStories) {
        // Same as the picture version plus getchainstories; the response is handled under
        // WEB_MYSTORIES.
        if (eLoadMode.IDLING != m_LoadMode)
            return;

        string sEMail = "null";
        string sPassword = "null";

        if (SortType == eFSSearchType.SpecificQuality) {
            Month = LowQuality;
            Year = HighQuality;
        }

        string url = m_ServerURL + "story_getstoryinfo.php" +
                             "?password=" + sPassword +
                             "&username=" + WWW.EscapeURL(sEMail) +
                             "&sorttype=" + ((int)SortType) +
                             "&arg_username=" + WWW.EscapeURL(Username) +
                             "&arg_month=" + Month +
                             "&arg_year=" + Year +
                             "&arg_contentpack=" + ContentPack +
                             "&loffset=" + ItemOffset +
                             "&getchainstories=" + (bChainStories?"1":"0");

        m_CurWebRequest = new WWW(url);

        //Update
        m_LoadMode = eLoadMode.WEB_MYSTORIES;
        m_bLoadComplete = false;
        m_bLoadCompleteWithError = false;
    }

    //##################################################################################################################################	
    //This will abort any in process stuff and go back to idle
    public void CancelLoad() {
        // Every mode except IDLING disposes the running request and leaves a finished, error-free
        // state; in IDLING nothing happens.
        switch (m_LoadMode) {
            case eLoadMode.WEB_MYPICTURES:
            case eLoadMode.WEB_COMMUNITYPICTURES:
            case eLoadMode.WEB_MYSTORIES:
            case eLoadMode.WEB_COMMUNITYSTORIES:
            case eLoadMode.UPLOAD_PICTURE:
            case eLoadMode.UPLOAD_STORY:
            case eLoadMode.UPLOAD_STORY_APPEND_PAGE:
            case eLoadMode.DOWNLOAD_PICTURE:
            case eLoadMode.DOWNLOAD_STORY:
            case eLoadMode.RATING_PICTURE:
            case eLoadMode.RATING_STORY:
            case eLoadMode.COMMENT_PICTURE:
            case eLoadMode.COMMENT_STORY:
            case eLoadMode.DELETE_PICTURE:
            case eLoadMode.DELETE_STORY:
            case eLoadMode.REPORT_PICTURE:
            case eLoadMode.REPORT_STORY:
            case eLoadMode.CHECK_PICTURE_RATED:
            case eLoadMode.CHECK_STORY_RATED:
            case eLoadMode.CHECK_LAST_UPLOAD_TIME:
            case eLoadMode.CHECK_USER_STATS:
            case eLoadMode.DELETE_PROFILE:
            case eLoadMode.PASSWORD_REMINDER:
                m_CurWebRequest.Dispose();
                m_CurWebRequest = null;
                m_LoadMode = eLoadMode.IDLING;
                m_bLoadComplete = true;
                m_bLoadCompleteWithError = false;
                break;
        }
    }

    //##################################################################################################################################	
    public void UpdateLoad() {
        GetRandomGUID();

        // Nothing else advances a request, so this must be called once per frame while
        // IsLoadComplete is false. Each handler waits for isDone, sets IDLING and the complete
        // flag first, then looks at error and text.
        switch (m_LoadMode) {
            case eLoadMode.IDLING:
                break;

            //Web load stories
            case eLoadMode.WEB_MYPICTURES:
            case eLoadMode.WEB_COMMUNITYPICTURES:
            case eLoadMode.WEB_MYSTORIES:
            case eLoadMode.WEB_COMMUNITYSTORIES:
                // Any transport error gives ConnectionError; a body of exactly FALSE gives
                // WebDownload_PictureStory; any other body is parsed as an item list, which clears
                // m_ItemList first.
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        Debug.Log("Error retrieving web stories/pictures list");
                        Debug.Log(m_CurWebRequest.error);
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                    } else {
                        if (m_CurWebRequest.text != "FALSE") {
                            Debug.Log("Retrieved 'web stories/pictures' list ok");
                            ParseXML( m_CurWebRequest.text, false, string.Empty );
                        } else {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.WebDownload_PictureStory;
                        }
                    }
                }
                break;

            //Uploads a page update to an existing story on the server
            case eLoadMode.UPLOAD_STORY_APPEND_PAGE:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error appending page to story");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        // Only the exact body TRUE# counts as success; FALSE#-1# and FALSE#-2# map
                        // to their own codes and any other text to WebUpload_PictureStory.
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.WebUpload_PictureStory;
                            if( m_CurWebRequest.text == "FALSE#-1#" ) m_LastErrorCode = eFSErrorCode.WebUpload_AlreadyUploaded;
                            if( m_CurWebRequest.text == "FALSE#-2#" ) m_LastErrorCode = eFSErrorCode.WebUpload_ReachedSubmissionLimit;
                            Debug.Log("Error uploading story");
                            Debug.Log(m_CurWebRequest.text);
                        } else {
                            // The first success is the page upload, so the append call is sent and
                            // the index set to 999; the second success, for the append call, fails
                            // this test and the sequence ends idle and complete.
                            if (m_StoryUploadPictureCurIndex != 999) {
                                string sEMail, sPassword;
                                GetCurrentEMailPassword(out sEMail, out sPassword);

                                string DocPath = GetDocPath();

                                
                                // Attaches the uploaded page, under its remote guid, to the server
                                // story given to StartUpload_AppendToChainStory.
                                string thisURL = m_ServerURL + "story_appendstory.php" +
                                                 "?password=" + sPassword +
                                                 "&username=" + WWW.EscapeURL(sEMail) +
                                                 "&story_guid=" + m_StoryUploadPictureStoryGUID + 
                                                 "&picture_guid=" + m_StoryUploadPictureRemoteGUIDs[0];
                                
                            

                                //Send the data to the website
                                m_CurWebRequest = new WWW(thisURL);

                                //Update
                                m_LoadMode = eLoadMode.UPLOAD_STORY_APPEND_PAGE;
                                // The flags go back to not finished because the follow-up request
                                // is now running.
                                m_bLoadComplete = false;
                                m_bLoadCompleteWithError = false;

                                m_StoryUploadPictureCurIndex = 999;
                            }
                        }
                    }
                }
                break;

            //Uploads a story
            case eLoadMode.UPLOAD_STORY:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error uploading story");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.WebUpload_PictureStory;
                            if( m_CurWebRequest.text == "FALSE#-1#" ) m_LastErrorCode = eFSErrorCode.WebUpload_AlreadyUploaded;
                            if( m_CurWebRequest.text == "FALSE#-2#" ) m_LastErrorCode = eFSErrorCode.WebUpload_ReachedSubmissionLimit;
                            Debug.Log("Error uploading story");
                            Debug.Log(m_CurWebRequest.text);
                        } else {
                            // Trace for three pages: the check response moves the index from -1 to
                            // 0 and page 0 goes up; later responses give 1 and 2; the next gives
                            // 3, equal to the count, so the story record is sent and the index set
                            // to 9999; the final response gives 10000, which matches neither
                            // branch and leaves the finished state.
                            m_StoryUploadPictureCurIndex++;
                            if (m_StoryUploadPictureCurIndex < m_StoryUploadPictureCount) {
                                // Calling the internal starter works here because the mode was set
                                // to IDLING above; it sets the mode back to UPLOAD_STORY.
                                StartUpload_Picture_Internal("STP_NV" + m_StoryUploadPictureCurIndex, m_StoryUploadPictureLocalGUIDs[m_StoryUploadPictureCurIndex], m_StoryUploadPictureRemoteGUIDs[m_StoryUploadPictureCurIndex], true);
                            } else if (m_StoryUploadPictureCurIndex < 999) {
                                // Reads the story through its saved list index without a bounds
                                // check, so the list must not be reordered or shortened while an
                                // upload runs.
                                FSItem item = GetItem(m_StoryUploadPictureStoryIndex);

                                string sEMail, sPassword;
                                GetCurrentEMailPassword(out sEMail, out sPassword);

                                string DocPath = GetDocPath();
                                string Filename = DocPath + "/" + item.guid + ".jpg";

                                byte[] thisDataPtr;
                                int thisDataSize = 0;
                                thisDataPtr = LoadBinaryFile(Filename, out thisDataSize);

                                // When the story has no local thumbnail, no request is sent; the
                                // index still becomes 9999 and the upload ends complete with no
                                // error flag.
                                if (thisDataSize > 0) {
                                    //Prepare the data package
                                    WWWForm thisForm = new WWWForm();
                                    thisForm.AddBinaryData("thumbupload", thisDataPtr);

                                    //Create the guid list
                                    string allguids = string.Empty;
                                    // Joins the remote page guids with semicolons and no trailing
                                    // separator, so three pages give G0;G1;G2.
                                    for (int i = 0; i < m_StoryUploadPictureCount; i++) {
                                        allguids += m_StoryUploadPictureRemoteGUIDs[i];
                                        if (i != m_StoryUploadPictureCount - 1)
                                            allguids += ";";
                                    }

                                    // A new random guid names the story on the server while
                                    // orig_story_guid carries the local guid; filesize_data is
                                    // always 0 because only the thumbnail is attached.
                                    string thisURL = m_ServerURL + "story_submitstory.php" +
                                                     "?password=" + sPassword +
                                                     "&username=" + WWW.EscapeURL(sEMail) +
                                                     "&story_guid=" + GetRandomGUID() +
                                                     "&story_name=" + WWW.EscapeURL(item.name) +
                                                     "&platform=" + 0 +
                                                     "&contentpack=" + "" +
                                                     "&orig_story_guid=" + item.guid +
                                                     "&filesize_thumb=" + thisDataSize +
                                                     "&filesize_data=" + 0 +
                                                     "&ischainstory=" + (m_StoryUploadIsChainStory ? 1 : 0) +
                                                     "&picture_guidlist=" + allguids;

                                    //Send the data to the website
                                    m_CurWebRequest = new WWW(thisURL, thisForm);

                                    //Update
                                    m_LoadMode = eLoadMode.UPLOAD_STORY;
                                    m_bLoadComplete = false;
                                    m_bLoadCompleteWithError = false;
                                }
                                m_StoryUploadPictureCurIndex = 9999;
                            }
                        }
                    }
                }
                break;

            //Uploaded a picture
            case eLoadMode.UPLOAD_PICTURE:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error uploading picture/story");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        // A standalone picture has no follow-up step; success just leaves the
                        // finished state.
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.WebUpload_PictureStory;
                            if( m_CurWebRequest.text == "FALSE#-1#" ) m_LastErrorCode = eFSErrorCode.WebUpload_AlreadyUploaded;
                            if( m_CurWebRequest.text == "FALSE#-2#" ) m_LastErrorCode = eFSErrorCode.WebUpload_ReachedSubmissionLimit;
                            Debug.Log("Error uploading picture/story");
                            Debug.Log(m_CurWebRequest.text);
                        } else {
                            //All done
                        }
                    }
                }
                break;

            //Picture or story rating upload
            case eLoadMode.RATING_PICTURE:
            case eLoadMode.RATING_STORY:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error rating picture/story");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        // Any body other than TRUE# is reported as Rating_AlreadyRated, whatever
                        // the text says.
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.Rating_AlreadyRated;
                            Debug.Log("Error rating picture/story - probably already rated");
                            Debug.Log(m_CurWebRequest.text);
                        } else {
                            //All done
                        }
                    }
                }
                break;

            //Last upload time
            case eLoadMode.CHECK_LAST_UPLOAD_TIME:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error checking upload time");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        // Only the exact body FALSE#-1 counts as failure, and it sets the error
                        // flag while leaving the code at None.
                        if (m_CurWebRequest.text == "FALSE#-1") {
                            m_bLoadCompleteWithError = true;
                            m_ReturnValue1 = 0;
                            m_LastErrorCode = eFSErrorCode.None;
                            Debug.Log(m_CurWebRequest.text);
                            Debug.Log("Couldnt get last upload time");
                        } else {
                            m_bLoadCompleteWithError = false;
                            // Skips five characters and parses the rest as an integer, so a body
                            // such as TRUE#120 yields 120. A body shorter than five characters
                            // makes Substring throw, and a non-numeric remainder makes int.Parse
                            // throw, both inside UpdateLoad.
                            m_ReturnValue1 = int.Parse(m_CurWebRequest.text.Substring(5, m_CurWebRequest.text.Length - 5));
                            m_LastErrorCode = eFSErrorCode.None;
                            Debug.Log("Upload last time was " + m_ReturnValue1 + " seconds ago");
                        }
                    }
                }
                break;

            //Users stats
            case eLoadMode.CHECK_USER_STATS:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error checking user stats");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        if (m_CurWebRequest.text == "FALSE#") {
                            m_bLoadCompleteWithError = true;
                            m_ReturnValue1 = 0;
                            m_LastErrorCode = eFSErrorCode.None;
                            Debug.Log(m_CurWebRequest.text);
                            Debug.Log("Couldnt get user stats");
                        } else {
                            m_bLoadCompleteWithError = false;
                            // Keeps everything after the first five characters as raw text; no
                            // parsing happens here.
                            m_ReturnString1 = m_CurWebRequest.text.Substring(5, m_CurWebRequest.text.Length - 5);
                            m_LastErrorCode = eFSErrorCode.None;
                            Debug.Log("User stats: " + m_ReturnString1);
                        }
                    }
                }
                break;

            //Whether a picture has been rated
            case eLoadMode.CHECK_PICTURE_RATED:
            case eLoadMode.CHECK_STORY_RATED:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error checking picture/story rating");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        // Only a connection error sets the error flag; TRUE# means rated (1) and
                        // any other text means not rated (0).
                        if (m_CurWebRequest.text == "TRUE#") {
                            m_bLoadCompleteWithError = false;
                            m_ReturnValue1 = 1;
                            m_LastErrorCode = eFSErrorCode.None;
                            Debug.Log("Picture/story already rated");
                        } else {
                            m_bLoadCompleteWithError = false;
                            m_ReturnValue1 = 0;
                            m_LastErrorCode = eFSErrorCode.None;
                            Debug.Log("Picture/story not rated");
                        }
                    }
                }
                break;

            //Password reminder
            case eLoadMode.PASSWORD_REMINDER:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error sending password reminder");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        // Any body other than TRUE# is reported as ProfileNotFound; the
                        // profile-deletion handler below uses the same rule.
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.ProfileNotFound;
                            Debug.Log("Error sending password reminder");
                            Debug.Log(m_CurWebRequest.text);
                        } else {
                            //All done
                        }
                    }
                }
                break;

            //Deleting profile
            case eLoadMode.DELETE_PROFILE:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error deleting profile");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.ProfileNotFound;
                            Debug.Log("Error deleting profile");
                            Debug.Log(m_CurWebRequest.text);
                        } else {
                            //All done
                        }
                    }
                }
                break;

            //Deleting
            case eLoadMode.DELETE_PICTURE:
            case eLoadMode.DELETE_STORY:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error deleting picture/story");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        // Deletion and report responses other than TRUE# both map to
                        // PictureStoryNotFound.
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.PictureStoryNotFound;
                            Debug.Log("Error deleting picture/story");
                            Debug.Log(m_CurWebRequest.text);
                        } else {
                            //All done
                        }
                    }
                }
                break;

            //Reporting
            case eLoadMode.REPORT_PICTURE:
            case eLoadMode.REPORT_STORY:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error reporting picture/story");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.PictureStoryNotFound;
                            Debug.Log("Error reporting picture/story");
                            Debug.Log(m_CurWebRequest.text);
                        } else {
                            //All done
                        }
                    }
                }
                break;

            //Picture or story comment
            case eLoadMode.COMMENT_PICTURE:
            case eLoadMode.COMMENT_STORY:
                if (m_CurWebRequest.isDone) {
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error commenting on picture/story");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        // FALSE#0 and FALSE#2 get their own codes; any other text that is not
                        // TRUE# becomes Comment_Error.
                        if (m_CurWebRequest.text != "TRUE#") {
                            m_bLoadCompleteWithError = true;
                            if (m_CurWebRequest.text == "FALSE#0") {
                                m_LastErrorCode = eFSErrorCode.Comment_Expletive;
                                Debug.Log("Error commenting on picture/story - expletive in comment");
                                Debug.Log(m_CurWebRequest.text);
                            } else if (m_CurWebRequest.text == "FALSE#2") {
                                m_LastErrorCode = eFSErrorCode.Comment_LimitReached;
                                Debug.Log("Error commenting on picture/story - too many comments");
                                Debug.Log(m_CurWebRequest.text);
                            } else {
                                m_LastErrorCode = eFSErrorCode.Comment_Error;
                                Debug.Log("Error commenting on picture/story");
                                Debug.Log(m_CurWebRequest.text);
                            }
                        } else {
                            //All done
                        }
                    }
                }
                break;

            //Downloading a picture
            case eLoadMode.DOWNLOAD_PICTURE:
                if (m_CurWebRequest.isDone) {
                    // The mode stays DOWNLOAD_PICTURE across all three stages, and only the XML
                    // stage returns to IDLING and sets the complete flag. A failed stage sets the
                    // error flag and still moves on, and nothing clears the flag in between, so a
                    // failure at any stage shows after the last one.
                    switch (m_DownloadStage) {
                        case eDownloadStage.DPIC_THUMBNAIL:
                            if (m_CurWebRequest.error != null) {
                                m_bLoadCompleteWithError = true;
                                m_LastErrorCode = eFSErrorCode.ConnectionError;
                                Debug.Log("Error downloading thumbnail!");
                                Debug.Log(m_CurWebRequest.error);
                            } else {
                                //All okay!
                                SaveWebFile("download.jpg");
                            }
                            // Files go to the fixed names download.jpg, download_XL.jpg and
                            // download.xml in the documents folder, each replacing the previous
                            // download, not to names built from the guid.
                            m_DownloadStage = eDownloadStage.DPIC_SURFACE;
                            string surl = m_ServerURL + "userfiles/" + m_DownloadGUID + "_XL.jpg";
                            m_CurWebRequest = new WWW(surl);
                            break;

                        case eDownloadStage.DPIC_SURFACE:
                            if (m_CurWebRequest.error != null) {
                                m_bLoadCompleteWithError = true;
                                m_LastErrorCode = eFSErrorCode.ConnectionError;
                                Debug.Log("Error downloading paint surface!");
                                Debug.Log(m_CurWebRequest.error);
                            } else {
                                //All okay!
                                SaveWebFile("download_XL.jpg");
                            }
                            m_DownloadStage = eDownloadStage.DPIC_XML;
                            string xurl = m_ServerURL + "userfiles/" + m_DownloadGUID + ".xml";
                            m_CurWebRequest = new WWW(xurl);
                            break;

                        case eDownloadStage.DPIC_XML:
                            if (m_CurWebRequest.error != null) {
                                m_bLoadCompleteWithError = true;
                                m_LastErrorCode = eFSErrorCode.ConnectionError;
                                Debug.Log("Error downloading paint detail!");
                                Debug.Log(m_CurWebRequest.error);
                            } else {
                                //All okay!
                                SaveWebFile("download.xml");
                            }
                            m_LoadMode = eLoadMode.IDLING;
                            m_bLoadComplete = true;
                            break;
                    }
                }
                break;

            //Downloading a story
            case eLoadMode.DOWNLOAD_STORY:
                if (m_CurWebRequest.isDone) {
                    Debug.Log("Download story, splitting into separate page files");
                    m_LoadMode = eLoadMode.IDLING;
                    m_bLoadComplete = true;
                    if (m_CurWebRequest.error != null) {
                        m_bLoadCompleteWithError = true;
                        m_LastErrorCode = eFSErrorCode.ConnectionError;
                        Debug.Log("Error downloading story!");
                        Debug.Log(m_CurWebRequest.error);
                    } else {
                        //Split the downloaded archive into page files
                        bool bZipFileOkay = UnzipStoryFile();
                        // A package that fails the checks also reports ConnectionError, so the
                        // code alone does not tell a transport failure from bad data.
                        if ( bZipFileOkay == false ) {
                            m_bLoadCompleteWithError = true;
                            m_LastErrorCode = eFSErrorCode.ConnectionError;
                            Debug.Log("Error downloading story (corrupted zip)");
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// True once the last request or local load finished, whether or not it failed;
    /// IsLoadCompleteWithError gives the outcome.
    /// </summary>
    public bool IsLoadComplete() {
        return m_bLoadComplete;
    }

    public bool IsLoadCompleteWithError() {
        return m_bLoadCompleteWithError;
    }
    #endregion
	//##################################################################################################################################
	//##################################################################################################################################
    #region XML Functions

    //##################################################################################################################################	
    private void LoadXML(string Filename, bool bIsLocal, string userName ) {
        // Reads the whole file and hands it to ParseXML; a missing file clears m_ItemList but
        // leaves the rejected list alone and sets no error.
        Debug.Log("Loading XML: "+Filename);
        if (File.Exists(Filename)) {
            StreamReader infile = new StreamReader(Filename);

            string inString = infile.ReadToEnd();
            ParseXML(inString, bIsLocal, userName);

            infile.Close();
        } else {
            Debug.Log("XML File doesn't exist, resetting FSItemList");
            m_ItemList.Clear();
        }
    }

    //##################################################################################################################################	
    private void SaveXML(string Filename) {
        Debug.Log("Saving XML: " + Filename );
        // File.CreateText replaces any existing file. SaveXMLList writes only the fields listed
        // there, so the type attribute, guid lists, chain flag and comments do not survive a save
        // and reload.
        StreamWriter CurFile = File.CreateText(Filename);

        CurFile.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
        CurFile.Write("<fsitemlist>\n");

        SaveXMLList(CurFile, m_ItemList);
        SaveXMLList(CurFile, m_RejectedItemList);

        CurFile.Write("</fsitemlist>\n");
        CurFile.Close();
    }

    //##################################################################################################################################	
    //Save XML List
    private void SaveXMLList(StreamWriter CurFile, List<FSItem> ExportList) {
        for (int i = 0; i < ExportList.Count; i++) {
            CurFile.Write("\t<fsitem>\n");
            CurFile.Write("\t\t<guid>" + ExportList[i].guid + "</guid>\n");
            CurFile.Write("\t\t<orig_guid>" + ExportList[i].orig_guid + "</orig_guid>\n");
            // Only the name is escaped for XML; the other fields are written as they are, with
            // numbers in the running culture's default format.
            CurFile.Write("\t\t<name>" + System.Security.SecurityElement.Escape(ExportList[i].name) + "</name>\n");
            CurFile.Write("\t\t<author_email>" + ExportList[i].author_email + "</author_email>\n");
            CurFile.Write("\t\t<date_uploaded>" + ExportList[i].date_uploaded + "</date_uploaded>\n");
            CurFile.Write("\t\t<contentpack>" + ExportList[i].contentpack + "</contentpack>\n");
            // Booleans are stored as 1 or 0, which ParseXML reads back by comparing with 1.
            CurFile.Write("\t\t<is_public>" + (ExportList[i].is_public ? "1" : "0") + "</is_public>\n");
            CurFile.Write("\t\t<is_vetted>" + (ExportList[i].is_vetted ? "1" : "0") + "</is_vetted>\n");
            CurFile.Write("\t\t<num_downloads>" + ExportList[i].num_downloads + "</num_downloads>\n");
            CurFile.Write("\t\t<is_developer>" + (ExportList[i].is_developer ? "1" : "0") + "</is_developer>\n");
            CurFile.Write("\t\t<author_platform>" + ExportList[i].author_platform + "</author_platform>\n");
            CurFile.Write("\t\t<currating_quality>" + ExportList[i].currating_quality + "</currating_quality>\n");
            CurFile.Write("\t\t<currating_difficulty>" + ExportList[i].currating_difficulty + "</currating_difficulty>\n");
            CurFile.Write("\t\t<num_ratings>" + ExportList[i].num_ratings + "</num_ratings>\n");
            CurFile.Write("\t</fsitem>\n");
        }
    }
    #endregion

	//##################################################################################################################################
	//##################################################################################################################################
    #region File Saving/Unzipping
    //##################################################################################################################################
    private bool UnzipStoryFile() {
        //Read child count
        int childcount = ReadInteger(0, m_CurWebRequest.bytes);
        // The package layout is a little-endian page count at offset 0, then three sizes per page
        // (thumbnail, _XL image, XML), then each page's file bytes in that same order.
        Debug.Log("Downloaded story has "+childcount+" pictures");
        // Page counts outside 1..100 reject the whole package before any file is written.
        if (childcount <= 0) return false;
        if (childcount > 100) return false;

        //Read the file sizes of all pictures (3 files)
        FSItemList tempChildList = new FSItemList();
        int thisOffset = 4;
        // File data begins right after the size table: with 2 pages that is 4 + 2*4*3 = 28.
        int thisDataOffset = 4 + (childcount * 4 * 3);

        //Grab document path used for reads and write ops
        string DocPath = GetDocPath();

        for(int i=0;i<childcount;i++) {
            int filesizelow = ReadInteger(thisOffset + 0, m_CurWebRequest.bytes);
            int filesizehigh = ReadInteger(thisOffset + 4, m_CurWebRequest.bytes);
            int filesizexml = ReadInteger(thisOffset + 8, m_CurWebRequest.bytes);
            thisOffset += 12;
            Debug.Log("Reading picture with file sizes: "+filesizelow+","+filesizehigh+","+filesizexml);

            //Sanity check
            if (filesizelow < 0) return false;
            if (filesizehigh < 0) return false;
            if (filesizexml < 0) return false;
            // Each part must be between 0 and 1048576 bytes. A failure here returns false after
            // the files of earlier pages were already written.
            if (filesizelow > 1024 * 1024) return false;
            if (filesizehigh > 1024 * 1024) return false;
            if (filesizexml > 1024 * 1024) return false;


            // Pages are written under the fixed names downloadstorypage0, downloadstorypage1 and
            // so on, replacing the files of any earlier download.
            string Filename1 = DocPath + "/downloadstorypage" + i + ".jpg";
            string Filename2 = DocPath + "/downloadstorypage" + i + "_XL.jpg";
            string Filename3 = DocPath + "/downloadstorypage" + i + ".xml";

            // AddPicture gives a random guid and the profile e-mail; the guid is then replaced so
            // the list entry points at the page files just written.
            int thisindex = tempChildList.AddPicture();
            FSItem addedit = tempChildList.GetItem(thisindex);
            addedit.name = "Download page";
            addedit.guid = "downloadstorypage" + i;

            byte[] data1 = new byte[filesizelow];
            // If the body is shorter than the sizes claim, Buffer.BlockCopy throws
            // ArgumentException instead of the method returning false.
            Buffer.BlockCopy(m_CurWebRequest.bytes, thisDataOffset, data1, 0, filesizelow);
            File.WriteAllBytes( Filename1, data1 );
            thisDataOffset += filesizelow;

            byte[] data2 = new byte[filesizehigh];
            Buffer.BlockCopy(m_CurWebRequest.bytes, thisDataOffset, data2, 0, filesizehigh);
            File.WriteAllBytes( Filename2, data2 );
            thisDataOffset += filesizehigh;

            byte[] data3 = new byte[filesizexml];
            Buffer.BlockCopy(m_CurWebRequest.bytes, thisDataOffset, data3, 0, filesizexml);
            File.WriteAllBytes( Filename3, data3 );
            thisDataOffset += filesizexml;
        }

        //Save the list as a 'downloaded' story
        tempChildList.Save_Local_Story("downloadstory");
        return true;
    }

    //##################################################################################################################################	
    //Filenames must be relative
    private void SaveWebFile(string OutFilename) {
        string DocPath = GetDocPath();
        string Filename = DocPath;

        Filename += "/";
        Filename += OutFilename;

        // A body longer than two bytes that begins with <! is replaced by a zero-length file, so
        // readers of that name find it empty; any other body is written byte for byte.
        if (m_CurWebRequest.bytes.Length > 2 && m_CurWebRequest.bytes[0] == '<' && m_CurWebRequest.bytes[1] == '!') { // Database error
            byte[] tempPtr = new byte[0];
            File.WriteAllBytes(Filename, tempPtr);
        } else
            File.WriteAllBytes(Filename, m_CurWebRequest.bytes);
    }
    #endregion
	#region Parse XML

	//##################################################################################################################################	
	//##################################################################################################################################	
    //Takes a string containing the xml data, and converts it to an FSItemList
    private void ParseXML(string InputText, bool bIsLocal, string userName) {
        // The kept list is cleared before parsing, so every parse replaces earlier results, while
        // rejected items build up across parses.
        m_ItemList.Clear();

        XMLParser thisXml = new XMLParser();
        XMLNode xmlData = thisXml.Parse(InputText);

        XMLNodeList itemList = xmlData.GetNodeList("fsitemlist>0>fsitem");
        m_SearchCount = 0;
        // With no fsitem nodes the method returns here, leaving an empty list and a search count
        // of 0.
        if (itemList == null) {
            Debug.Log("No items found!");
            return;
        }

        XMLNodeList infoList = xmlData.GetNodeList("fsitemlist>0>fsinfo");
        if (infoList != null) {
            XMLNode info = (XMLNode)infoList[0];
            // The optional fsinfo node supplies the total that GetTotalSearchCount reports; a
            // non-numeric value makes int.Parse throw.
            m_SearchCount = int.Parse(info.GetValue("searchcount>0>_text"));
        }

        //Parse all the nodes
        for (int i = 0; i < itemList.Count; i++) {
            XMLNode item = (XMLNode)itemList[i];

            bool bIsForbidden = false;
            // Filtering applies only when a user name is given: items by that user or by anonymous
            // are kept, and the others go to m_RejectedItemList. Web loads pass an empty string
            // and keep everything.
            if (string.Empty != userName) {
                string thisEmail = item.GetValue("author_email>0>_text");
                if (thisEmail!=userName && thisEmail!="anonymous") {
                    bIsForbidden = true;
                }
            }

            FSItem tempItem = new FSItem();

            tempItem.comments = new List<FSComment>();
            // Comments are looked up again from the document root by the item's position i; each
            // date must parse as an int, and each text is URL-unescaped.
            XMLNodeList clist = xmlData.GetNodeList("fsitemlist>0>fsitem>"+i+">comment");
            if (clist != null) {
                for (int j = 0; j < clist.Count; j++) {
                    XMLNode comment = (XMLNode)clist[j];
                    FSComment newcomment = new FSComment();
                    newcomment.name = comment.GetValue("name>0>_text");
                    newcomment.date = int.Parse(comment.GetValue("date>0>_text"));
                    newcomment.comment = WWW.UnEscapeURL(comment.GetValue("info>0>_text"));
                    tempItem.comments.Add(newcomment);
                }
            }

            // Only the type attribute picture gives 0; any other value gives 1.
            if (item.GetValue("@type") == "picture") {
                tempItem.type = 0;
            } else {
                tempItem.type = 1;
            }

            tempItem.guid = item.GetValue("guid>0>_text");
            tempItem.orig_guid = item.GetValue("orig_guid>0>_text");
            tempItem.name = item.GetValue("name>0>_text");
            tempItem.author_email = item.GetValue("author_email>0>_text");
            tempItem.date_uploaded = item.GetValue("date_uploaded>0>_text");

            //Swap the first two character pairs of the date (day and month)
            if (tempItem.date_uploaded.Length > 5) {
                char[] arr = tempItem.date_uploaded.ToCharArray();
                char temp = arr[0];
                char temp2 = arr[1];
                char temp3 = arr[3];
                char temp4 = arr[4];
                arr[0] = temp3;
                arr[1] = temp4;
                arr[3] = temp;
                arr[4] = temp2;
                tempItem.date_uploaded = new string(arr);
            }

            //Do it if exists (was a bug where previous submissions didnt declare this)
            if( item.GetValue("contentpack>0>_text") != null ) {
                tempItem.contentpack = item.GetValue("contentpack>0>_text");
            } else {
                tempItem.contentpack = "default";
            }
            
            // Only the text 1 means true; any other value gives false.
            tempItem.is_public = (item.GetValue("is_public>0>_text") == "1") ? true : false;
            tempItem.is_vetted = (item.GetValue("is_vetted>0>_text") == "1") ? true : false;
            // These numeric fields are required: int.Parse and float.Parse throw on text that is
            // not a number, which ends the whole parse.
            tempItem.num_downloads = int.Parse(item.GetValue("num_downloads>0>_text"));
            tempItem.is_developer = (item.GetValue("is_developer>0>_text") == "1") ? true : false;
            tempItem.author_platform = int.Parse(item.GetValue("author_platform>0>_text"));
            tempItem.currating_quality = float.Parse(item.GetValue("currating_quality>0>_text"));
            tempItem.currating_difficulty = float.Parse(item.GetValue("currating_difficulty>0>_text"));
            tempItem.num_ratings = int.Parse(item.GetValue("num_ratings>0>_text"));
            if (item.GetValue("is_chainstory>0>_text") != null) {
                tempItem.is_chainstory = (item.GetValue("is_chainstory>0>_text") == "1") ? true : false;
            } else {
                tempItem.is_chainstory = false;
            }

            tempItem.picture_guidlist = new List<string>();
            if (item.GetValue("picture_guidlist>0>_text") != null) {
                string guidlisttemp = item.GetValue("picture_guidlist>0>_text");
                // Splits on semicolons, the same separator the story upload uses to join page
                // guids.
                string[] guidarr = guidlisttemp.Split(';');
                foreach (string guid in guidarr) {
                    tempItem.picture_guidlist.Add(guid);
                }
            }

            tempItem.picture_authorlist = new List<string>();
            if (item.GetValue("picture_authorlist>0>_text") != null) {
                string authorlisttemp = item.GetValue("picture_authorlist>0>_text");
                string[] authorarr = authorlisttemp.Split(';');
                foreach (string author in authorarr) {
                    tempItem.picture_authorlist.Add(author);
                }
            }

            // True for loads from local files and false for web listings.
            tempItem.is_local = bIsLocal;    //If true, the picture is saved locally
            tempItem.is_app_resource = false;   //If true, the picture is in the app folder structure
            tempItem.selected_item = false;

            if (bIsForbidden) {
                m_RejectedItemList.Add(tempItem);
            } else {
                m_ItemList.Add(tempItem);
            }
        }
    }
    #endregion
}
