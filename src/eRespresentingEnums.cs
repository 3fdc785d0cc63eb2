// eFSErrorCode: Error codes for when something goes wrong when receiving or 
// sending data to the Fortress service.
public enum eFSErrorCode 
{ None, ConnectionError, WebDownload_PictureStory, WebUpload_PictureStory, 
  Rating_AlreadyRated, Comment_Error, Comment_Expletive, Comment_LimitReached, InvalidUsername, InvalidPassword, PictureStoryNotFound, ProfileNotFound,
  WebUpload_AlreadyUploaded, WebUpload_ReachedSubmissionLimit };

// eFSSearchType: The search to perform on the Fortress Webservice. 
public enum eFSSearchType 
{ Quality, Username, ThisMonth, LastMonth, SpecificMonth, Prizewinners, ContentPack, Random, SpecificQuality, MostRecent,
  UsernameChainPage_First, UsernameChainPage_Last, UsernameChainPage_Any };

// eGuiState: user is either, NORMAL or HELP activated.
public enum eGuiState 
{ NULL, NORMAL, HELP };

// eGUIButtonState: future proofing if we want to include multiple look'n'feels (HELP, NORMAL, ZOOM).
public enum eGUIButtonState 
{ NULL, NORMAL, HELP, ZOOM };

/// <summary>
/// ePageObjectLayer: Layers the user may add a page object to.
/// </summary>
public enum ePageObjectLayer
{ NULL = -999, TEXT = 0, FOREGROUND = 1, BACKGROUND = 100 };

/// <summary>
/// ePageObjectToolType: The type of page object created, edited, interacted with.
/// </summary>
public enum ePageObjectToolType
{ NULL, BACKGROUND, FOREGROUND, SHAPE, STAMP, TEXT, ERASERSMALL, ERASERMEDIUM, ERASERLARGE, CHALK, PAINTBRUSH, PATTERNBRUSH, PEN, PENCIL, CRAYON, FILL };

/// <summary>
/// The modes are view or edit, for either a picture or a story page.
/// </summary>
public enum ePaintMode
{ NULL, VIEW_PICTURE, VIEW_COMMUNITY_PICTURE, EDIT_NEW_PICTURE, EDIT_CURRENT_PICTURE, VIEW_STORY, VIEW_COMMUNITY_STORY, EDIT_STORY_PAGE, EDIT_NEW_STORY_PAGE };

/// <summary>
/// eStampMaxScale: arbitary value, used for dividing normalized starting scale value to get whatever we require.
/// </summary>
public enum eStampMaxScale
{ NULL, ONE, TWO, THREE, FOUR, FIVE, SIX, SEVEN, A_FOUR_BY_FOUR_GRID_TEXTURE_08, NINE, TEN, A_THREE_BY_THREE_GRID_TEXTURE_11, TWELVE, THIRTEEN, FOURTEEN, A_TWO_BY_TWO_GRID_TEXTURE_15 };

/// <summary>
/// eContentPack: Represents the set of possible content pack choices
/// </summary>
public enum eContentPack {
    /// <summary>
    /// NULL, ALL_PACKS and ALL_UNLOCKED_PACKS are selectors rather than real packs, and GENERIC
    /// starts at 3.
    /// </summary>
    NULL,
    ALL_PACKS,
    ALL_UNLOCKED_PACKS,

    GENERIC,
    FARMYARD,
    KNIGHTS_CASTLES,
    SEASCAPE,
    NUMBERJACKS,

    SPACE,
    LAZYTOWN,
    MR_MEN
};

/// <summary>
/// Possible search types to apply on community pictures or stories.
/// </summary>
public enum eCommunitySearch {
    /// <summary>
    /// The numbering is implicit; inserting a member would shift every value after it, and the
    /// trailing comments would then be wrong.
    /// </summary>
    NULL = 0,

    VIEW_ALL_PICTURES,                      // 1
    VIEW_ALL_STORIES,                       // 2
    VIEW_MY_PICTURES,                       // 3
    VIEW_MY_STORIES,                        // 4
    USER_NAME_PICTURES,                     // 5
    USER_NAME_STORIES,                      // 6
    RATINGS_PICTURES,                       // 7
    RATINGS_STORIES,                        // 8
    ALL_TIME_TOP_20_PICTURES,               // 9 
    ALL_TIME_TOP_20_STORIES,                // 10
    THIS_MONTHS_TOP_20_PICTURES,            // 11
    THIS_MONTHS_TOP_20_STORIES,             // 12
    ANY_MONTHS_TOP_20_PICTURES,             // 13
    ANY_MONTHS_TOP_20_STORIES,              // 14
    TOP_20_WINNING_PICTURES,                // 15
    TOP_20_WINNING_STORIES,                 // 16
    THEMED_PICTURES,                        // 17
    THEMED_STORIES,                         // 18
    HELP,                                   // 19
    FIRST_AUTHOR_STORIES,                   // 20
    LAST_AUTHOR_STORIES                     // 21
};

/// <summary>
/// eUndoRedoOrigin: Used to determine what kind of items are to be pushed onto the undo redo stacks,
/// provides clean commands for Undo/Redo system.
/// </summary>
public enum eUndoRedoOrigin {
    /// <summary>
    /// Values are explicit, with 3 marking a change that touches both a page object and the paint
    /// surface.
    /// </summary>
    NULL = 0,
    PAGEOBJECT = 1,
    PAINTSURFACE = 2,
    PAGEOBJ_AND_PAINTSFC = 3,
    PAINTSFC_FLOODFILL = 4
};
