/*
 * Static lookups that turn a content-pack identifier into an unlock flag, resource folder paths or
 * a display or panel name, with no state shared between calls. Two kinds of identifier are used:
 * IsContentPackUnlocked and GetMaterialDirectoryAndNameByIndex take plain integer ids (0 and 3 to
 * 8), while the other methods take an eContentPack value. Nothing is cached, and unlock state is
 * read from PlayerPrefs on every call. Any id or enum value without a case falls through to false,
 * an empty string or unchanged ref parameters.
 */
using UnityEngine;

/// <summary>
/// Static
/// </summary>
public class ContentPacks
{
    // ------------------------------------------------------
    // Static methods
    // ------------------------------------------------------
    /// <summary>
    /// Check content pack is unlocked and therefore accessible in the editor
    /// </summary>

    public static bool IsContentPackUnlocked(int pack)
    {
        // Starting at false means any id with no case below stays locked, including 0.
        bool unlocked = false;

        // check which content pack it is    
        switch (pack)
        {
            // Id 3 needs no stored flag, so it is unlocked even on a fresh install with empty
            // PlayerPrefs.
            case 3:
                // family free content
                unlocked = true;
                break;
            // PlayerPrefs.GetInt returns 0 for a missing key, so this pack stays locked until a
            // nonzero value is stored under the key. Any nonzero value, negative ones included,
            // unlocks it, and ids 4, 6, 7 and 8 below follow the same rule with their own keys.
            case 5:
                // Knights and castles content pack
                if (PlayerPrefs.GetInt("PackKnightsCastles") != 0)
                {
                    unlocked = true;
                }
                break;
            case 4:
                // Farmyard content pack
                if (PlayerPrefs.GetInt("PackFarmyard") != 0)
                {
                    unlocked = true;
                }
                break;
            case 6:
                // Seascape content pack
                if (PlayerPrefs.GetInt("PackSeascape") != 0)
                {
                    unlocked = true;
                }
                break;
            case 7:
                // Numberjacks content pack
                if (PlayerPrefs.GetInt("PackNumberjacks") != 0)
                {
                    unlocked = true;
                }
                break;
            case 8:
                // Space content pack
                if (PlayerPrefs.GetInt("PackSpace") != 0)
                {
                    unlocked = true;
                }
                break;
        }

        return unlocked;
    }

    /// <summary>
    /// Gets the name of the content pack material directory and the name of the directory itself.
    /// </summary>
    /// <param name="pack">Int the id of the content pack.</param>
    /// <param name="contentPackDirectory">Ref param - the path to the content pack material directory.</param>
    /// <param name="contentPackName">Ref param - the name of the content pack (to be displayed in the UI).</param>

    public static void GetMaterialDirectoryAndNameByIndex(int pack, ref string contentPackDirectory, ref string contentPackName)
    {
        // Ids with no case leave both ref strings exactly as the caller passed them. For example,
        // id 1 only logs the caller's own values, so callers should set defaults before the call.
        switch (pack)
        {
            // Ids 0 and 3 produce the same directory and the same display name.
            case 0:
                contentPackDirectory = "ContentPacks/TomFamily/Materials";
                // The display name is fetched from TextManager by key on each call, so it is
                // whatever that manager returns for the key at that moment.
                contentPackName = TextManager.GetText("THEME_GOODIES");
                break;
            case 3:
                contentPackDirectory = "ContentPacks/TomFamily/Materials";
                contentPackName = TextManager.GetText("THEME_GOODIES");
                break;
            case 4:
                contentPackDirectory = "ContentPacks/TomSchool/Materials";
                contentPackName = TextManager.GetText("THEME_FARMYARD");
                break;
            case 5:
                contentPackDirectory = "ContentPacks/TomCreatures/Materials";
                contentPackName = TextManager.GetText("THEME_KNIGHTSANDCASTLES");
                break;
            case 6:
                contentPackDirectory = "ContentPacks/TomDecorative/Materials";
                contentPackName = TextManager.GetText("THEME_SEASCAPE");
                break;
            case 7:
                contentPackDirectory = "ContentPacks/TomProps/Materials";
                contentPackName = TextManager.GetText("THEME_NUMBERJACKS");
                break;
            case 8:
                contentPackDirectory = "ContentPacks/TomWorldBookDay/Materials";
                contentPackName = TextManager.GetText("THEME_SPACE");
                break;
        }
        // Logs on every call, including the unchanged values for unmatched ids.
        Debug.Log(contentPackDirectory + " / " + contentPackName);
    }

    /// <summary>
    /// Each path ends in a slash so a caller can append an item name. Enum values without a case,
    /// such as MR_MEN, return the empty string.
    /// </summary>
    public static string GetPatternedBgDirectory(eContentPack pack)
    {
        string path = string.Empty;

        switch (pack)
        {
            case eContentPack.GENERIC:
                path = "ContentPacks/TomFamily/Prefabs/Backgrounds/MenuListItems/Patterned/";
                break;
            case eContentPack.FARMYARD:
                path = "ContentPacks/Farmyard/Prefabs/Backgrounds/MenuListItems/Patterned/";
                break;
            case eContentPack.KNIGHTS_CASTLES:
                path = "ContentPacks/KnightsCastles/Prefabs/Backgrounds/MenuListItems/Patterned/";
                break;
            case eContentPack.SEASCAPE:
                path = "ContentPacks/Seascape/Prefabs/Backgrounds/MenuListItems/Patterned/";
                break;
            case eContentPack.NUMBERJACKS:
                path = "ContentPacks/Numberjacks/Prefabs/Backgrounds/MenuListItems/Patterned/";
                break;
            case eContentPack.SPACE:
                path = "ContentPacks/Space/Prefabs/Backgrounds/MenuListItems/Patterned/";
                break;
        }

        return path;
    }

    /// <summary>
    /// Same mapping as GetPatternedBgDirectory, but it ends in the LineArt folder instead of the
    /// Patterned one.
    /// </summary>
    public static string GetLineArtFgDirectory(eContentPack pack)
    {
        string path = string.Empty;

        switch (pack)
        {
            case eContentPack.GENERIC:
                path = "ContentPacks/TomFamily/Prefabs/Backgrounds/MenuListItems/LineArt/";
                break;
            case eContentPack.FARMYARD:
                path = "ContentPacks/Farmyard/Prefabs/Backgrounds/MenuListItems/LineArt/";
                break;
            case eContentPack.KNIGHTS_CASTLES:
                path = "ContentPacks/KnightsCastles/Prefabs/Backgrounds/MenuListItems/LineArt/";
                break;
            case eContentPack.SEASCAPE:
                path = "ContentPacks/Seascape/Prefabs/Backgrounds/MenuListItems/LineArt/";
                break;
            case eContentPack.NUMBERJACKS:
                path = "ContentPacks/Numberjacks/Prefabs/Backgrounds/MenuListItems/LineArt/";
                break;
            case eContentPack.SPACE:
                path = "ContentPacks/Space/Prefabs/Backgrounds/MenuListItems/LineArt/";
                break;
        }

        return path;
    }

    /// <summary>
    /// Brush folders sit directly under Prefabs rather than under Backgrounds/MenuListItems.
    /// </summary>
    public static string GetPatternedBrushDirectory(eContentPack pack)
    {
        string path = string.Empty;

        switch (pack)
        {
            case eContentPack.GENERIC:
                path = "ContentPacks/TomFamily/Prefabs/BrushesPatterned/";
                break;
            case eContentPack.FARMYARD:
                path = "ContentPacks/Farmyard/Prefabs/BrushesPatterned/";
                break;
            case eContentPack.KNIGHTS_CASTLES:
                path = "ContentPacks/KnightsCastles/Prefabs/BrushesPatterned/";
                break;
            case eContentPack.SEASCAPE:
                path = "ContentPacks/Seascape/Prefabs/BrushesPatterned/";
                break;
            case eContentPack.NUMBERJACKS:
                path = "ContentPacks/Numberjacks/Prefabs/BrushesPatterned/";
                break;
            case eContentPack.SPACE:
                path = "ContentPacks/Space/Prefabs/BrushesPatterned/";
                break;
        }

        return path;
    }

    /// <summary>
    /// Unlike the three path methods above, stamp folders use the same top-level folder names as
    /// GetMaterialDirectoryAndNameByIndex. For example, FARMYARD maps to the same top folder as
    /// material id 4.
    /// </summary>
    public static string GetStampListItemDirectory(eContentPack pack)
    {
        string path = string.Empty;

        switch (pack)
        {
            case eContentPack.GENERIC:
                path = "ContentPacks/TomFamily/Prefabs/Stamps/MenuListItems/";
                break;
            case eContentPack.FARMYARD:
                path = "ContentPacks/TomSchool/Prefabs/Stamps/MenuListItems/";
                break;
            case eContentPack.KNIGHTS_CASTLES:
                path = "ContentPacks/TomCreatures/Prefabs/Stamps/MenuListItems/";
                break;
            case eContentPack.SEASCAPE:
                path = "ContentPacks/TomDecorative/Prefabs/Stamps/MenuListItems/";
                break;
            case eContentPack.NUMBERJACKS:
                path = "ContentPacks/TomProps/Prefabs/Stamps/MenuListItems/";
                break;
            case eContentPack.SPACE:
                path = "ContentPacks/TomWorldBookDay/Prefabs/Stamps/MenuListItems/";
                break;
        }

        return path;
    }

    /// <summary>
    /// Returns a bare panel name with no path or trailing slash. It is empty for unmatched values.
    /// </summary>
    public static string GetStampPanelName(eContentPack pack)
    {
        string stampPanelName = string.Empty;

        switch (pack)
        {
            case eContentPack.GENERIC:
                stampPanelName = "StampsGeneric";
                break;
            case eContentPack.FARMYARD:
                stampPanelName = "StampsFarmyard";
                break;
            case eContentPack.KNIGHTS_CASTLES:
                stampPanelName = "StampsKnightsCastles";
                break;
            case eContentPack.SEASCAPE:
                stampPanelName = "StampsSeascape";
                break;
            case eContentPack.NUMBERJACKS:
                stampPanelName = "StampsNumberjacks";
                break;
            case eContentPack.SPACE:
                stampPanelName = "StampsSpace";
                break;
        }

        return stampPanelName;
    }
}
