/*
 * Provides one content pack's stamp list and asset loaders through a static singleton set in
 * Awake. Awake fills the list of list-item and stamp prefab name pairs that GetStamps hands out.
 * Callers then load a stamp's prefab by name with GetPrefab, its material with GetPrefabMat, and
 * textures with GetTexture. Each loader derives a Resources path from the name and returns null
 * when nothing loads, and every method depends on Awake having run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesKnightsCastles : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so it is null before then, and it is replaced by whichever copy of this
	/// component wakes last.
	/// </summary>
	public static ResourcesKnightsCastles instance;

    /// <summary>
    /// Filled once in Awake and returned by reference from GetStamps, so edits made by callers
    /// persist.
    /// </summary>
    private List<sPageObjectPrefabData> stamps;

    /// <summary>
    /// Holds whatever the latest GetTexture load returned, null included.
    /// </summary>
    private Texture2D tex;

	void Awake ()
	{
		instance = this;

        string debug = string.Empty;

        // False here, so the else branch builds the fixed 19-entry list.
        bool isProduction = false;

        stamps = new List<sPageObjectPrefabData>(64);

        if (true == isProduction)
        {
            Object[] resourceObjects = Resources.LoadAll("ContentPacks/TomCreatures/Prefabs/Stamps", typeof(Transform));
            // The count must be even and nonzero because the first half of the array is paired
            // with the second half by index. For example, 38 objects give 19 pairs: 0 with 19,
            // through to 18 with 37.
            if (0 < resourceObjects.Length && (resourceObjects.Length % 2) == 0)
            {
                int count = resourceObjects.Length / 2;
                for(int i = 0; i < count; ++i)
                {
                    stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, resourceObjects[i].name, resourceObjects[i + count].name));
                    debug += "\t\t\tstamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, \"" + resourceObjects[i].name + "\" , \"" + resourceObjects[i + count].name +"\") );\n";
                }
            }
            else
            {
                // The list then stays empty, and GetStamps returns null.
                Debug.Log("Warning : Resources : KnightsCastles stamp prefabs load unsuccessful!");
            }
            Debug.Log(debug);
        }
        else
        {
            // List-item and stamp prefabs share a number. Only the stamp names contain "Stamp",
            // the marker GetPrefab requires.
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures01", "pfbStampCreatures01" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures02", "pfbStampCreatures02" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures03", "pfbStampCreatures03" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures04", "pfbStampCreatures04" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures05", "pfbStampCreatures05" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures06", "pfbStampCreatures06" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures07", "pfbStampCreatures07" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures08", "pfbStampCreatures08" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures09", "pfbStampCreatures09" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures10", "pfbStampCreatures10" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures11", "pfbStampCreatures11" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures12", "pfbStampCreatures12" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures13", "pfbStampCreatures13" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures14", "pfbStampCreatures14" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures15", "pfbStampCreatures15" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures16", "pfbStampCreatures16" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures17", "pfbStampCreatures17" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures18", "pfbStampCreatures18" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.KNIGHTS_CASTLES, "pfbListItemCreatures19", "pfbStampCreatures19" ));
        }
    }

    /// <summary>
    /// Null when the list is empty; otherwise the live list, not a copy.
    /// </summary>
    public List<sPageObjectPrefabData> GetStamps()
    {
        if(0 < stamps.Count)
        {
            return stamps;
        }
        return null;
    }

    /// <summary>
    /// Only names containing "Stamp" (case-sensitive) are tried. Any other name, and any failed
    /// load, returns null; a null name throws on Contains.
    /// </summary>
    public Transform GetPrefab(string prefabName)
    {
        string resourcePath = string.Empty;

        Transform pagePrefab = null;
        if (true == prefabName.Contains("Stamp")) 
        {
            resourcePath = "ContentPacks/TomCreatures/Prefabs/Stamps/" + prefabName;
            pagePrefab = (Transform)Resources.Load(resourcePath, typeof(Transform));
            if( null != pagePrefab ) 
            {
        		return pagePrefab;
            }
        }
        
        return null;
	}

    public Material GetPrefabMat(string prefabName)
    {
        // Any "pfb" match strips the first three characters, so "pfbStampCreatures05" is looked up
        // as "StampCreatures05". A match means the name has at least three characters, so
        // Substring cannot throw.
        if (true == prefabName.Contains("pfb"))
        {
            prefabName = prefabName.Substring(3);
            Debug.Log("Requested prefab: "+prefabName);
        }
    
        string resourcePath = "ContentPacks/TomCreatures/Materials/Stamps/"+prefabName;

        Material mat = (Material)Resources.Load(resourcePath, typeof(Material));
        if (null != mat)
        {
            return mat;
        }
        
        return null;
    }

    /// <summary>
    /// Checks "Fg", "Bg" and "Brush" in that order. A failed load falls through to the next marker
    /// the name contains, and null is returned when none loads.
    /// </summary>
    public Texture2D GetTexture(string textureName)
    {
        string resourcePath = string.Empty;

        if (true == textureName.Contains("Fg"))
        {
            resourcePath = "ContentPacks/KnightsCastles/Textures/Backgrounds/LineArt/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        if (true == textureName.Contains("Bg"))
        {
            resourcePath = "ContentPacks/KnightsCastles/Textures/Backgrounds/Patterned/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        if (true == textureName.Contains("Brush"))
        {
            resourcePath = "ContentPacks/KnightsCastles/Textures/BrushesPatterned/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        return null;
    }
}
