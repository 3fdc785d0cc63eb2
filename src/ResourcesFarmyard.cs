/*
 * Serves one content pack's paint assets through a scene-wide singleton. Awake publishes the
 * component in the static instance and builds a list of stamp entries, each pairing a list-item
 * prefab name with a stamp prefab name. Callers read that list with GetStamps, then load assets by
 * name: GetPrefab returns Transform prefabs, GetPrefabMat a stamp's material and GetTexture
 * background and brush textures. The loaders choose a Resources folder by testing which substring
 * the name contains, and return null when nothing loads. Awake must run first, because the methods
 * read the list it creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesFarmyard : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it is null until this component has woken; if more than one copy wakes, the
	/// last one to run Awake is the one left here.
	/// </summary>
	public static ResourcesFarmyard instance;

    /// <summary>
    /// Pairs of list-item and stamp prefab names, filled once in Awake. GetStamps hands out this
    /// same list object, so a change one caller makes is seen by every later caller.
    /// </summary>
    private List<sPageObjectPrefabData> stamps;

    /// <summary>
    /// Result of the latest GetTexture load, overwritten on every attempt and left null after a
    /// failed one; no other method reads it.
    /// </summary>
    private Texture2D tex;

	void Awake ()
	{
		instance = this;

        // Collects one line per loaded pair, written in the same form as the fixed Add calls
        // below.
        string debug = string.Empty;

        // With this false, Awake takes the else branch and fills the list from the fixed entries
        // instead of scanning the Resources folder.
        bool isProduction = false;

        // A capacity of 64 holds the 29 fixed entries without the list growing.
        stamps = new List<sPageObjectPrefabData>(64);

        if (true == isProduction)
        {
            Object[] resourceObjects = Resources.LoadAll("ContentPacks/TomSchool/Prefabs/Stamps", typeof(Transform));
            // The pairing below needs an even, nonzero count: the first half of the loaded array
            // is read as list items and the second half as stamps, matched index by index.
            if (0 < resourceObjects.Length && (resourceObjects.Length % 2) == 0)
            {
                // Example: 58 loaded objects give count 29, pairing index 0 with 29, index 1 with
                // 30, and so on up to 28 with 57.
                int count = resourceObjects.Length / 2;
                for(int i = 0; i < count; ++i)
                {
                    stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, resourceObjects[i].name, resourceObjects[i + count].name));
                    debug += "\t\t\tstamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, \"" + resourceObjects[i].name + "\" , \"" + resourceObjects[i + count].name +"\") );\n";
                }
            }
            else
            {
                // On an empty or odd result the list stays empty, so GetStamps returns null.
                Debug.Log("Warning : Resources : Farmyard stamp prefabs load unsuccessful!");
            }
            Debug.Log(debug);
        }
        else
        {
            // Each entry pairs a list item with the stamp of the same number. Only the stamp name
            // contains "Stamp", which is the marker GetPrefab tests.
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool01", "pfbStampSchool01" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool02", "pfbStampSchool02" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool03", "pfbStampSchool03" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool04", "pfbStampSchool04" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool05", "pfbStampSchool05" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool06", "pfbStampSchool06" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool07", "pfbStampSchool07" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool08", "pfbStampSchool08" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool09", "pfbStampSchool09" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool10", "pfbStampSchool10" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool11", "pfbStampSchool11" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool12", "pfbStampSchool12" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool13", "pfbStampSchool13" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool14", "pfbStampSchool14" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool15", "pfbStampSchool15" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool16", "pfbStampSchool16" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool17", "pfbStampSchool17" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool18", "pfbStampSchool18" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool19", "pfbStampSchool19" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool20", "pfbStampSchool20" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool21", "pfbStampSchool21" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool22", "pfbStampSchool22" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool23", "pfbStampSchool23" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool24", "pfbStampSchool24" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool25", "pfbStampSchool25" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool26", "pfbStampSchool26" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool27", "pfbStampSchool27" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool28", "pfbStampSchool28" ));
            stamps.Add(new sPageObjectPrefabData(eContentPack.FARMYARD, "pfbListItemSchool29", "pfbStampSchool29" ));
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy, or null when it has no entries, so callers must
    /// treat null as no stamps.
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
    /// Tries each folder whose marker appears in the name, in order, and returns the first prefab
    /// that loads. A name matching neither marker, or one whose loads all fail, yields null. The
    /// checks are case-sensitive, and a null name throws on Contains.
    /// </summary>
    public Transform GetPrefab(string prefabName)
    {
        string resourcePath = string.Empty;

        Transform pagePrefab = null;
        // Example: "pfbStampSchool01" contains "Stamp", so it is looked up in the stamp prefab
        // folder.
        if (true == prefabName.Contains("Stamp")) 
        {
            resourcePath = "ContentPacks/TomSchool/Prefabs/Stamps/" + prefabName;
            pagePrefab = (Transform)Resources.Load(resourcePath, typeof(Transform));
            if( null != pagePrefab ) 
            {
        		return pagePrefab;
            }
        }

        Transform patternBrushPrefab = null;
        // Reached when the name lacks "Stamp" or the stamp load failed, so a name holding both
        // markers gets this second try.
        if (true == prefabName.Contains("pfbBrush")) 
        {
            resourcePath = "ContentPacks/Farmyard/Prefabs/BrushesPatterned/ToolIcons/" + prefabName;
            patternBrushPrefab = (Transform)Resources.Load(resourcePath, typeof(Transform));
            if( null != patternBrushPrefab ) 
            {
                return patternBrushPrefab;
            }
        }
        
        return null;
	}

    public Material GetPrefabMat(string prefabName)
    {
        // Drops the first three characters whenever "pfb" occurs anywhere in the name, so
        // "pfbStampSchool01" is looked up as "StampSchool01". A match means the name has at least
        // three characters, so Substring(3) cannot throw.
        if (true == prefabName.Contains("pfb"))
        {
            prefabName = prefabName.Substring(3);
            Debug.Log("Requested prefab: "+prefabName);
        }
    
        string resourcePath = "ContentPacks/TomSchool/Materials/Stamps/"+prefabName;

        Material mat = (Material)Resources.Load(resourcePath, typeof(Material));
        if (null != mat)
        {
            return mat;
        }
        
        return null;
    }

    /// <summary>
    /// Tests "Fg", then "Bg", then "Brush", loading from the matching folder and returning the
    /// first texture found. A failed load falls through to the next marker the name contains, and
    /// null comes back when none loads.
    /// </summary>
    public Texture2D GetTexture(string textureName)
    {
        string resourcePath = string.Empty;

        if (true == textureName.Contains("Fg"))
        {
            resourcePath = "ContentPacks/Farmyard/Textures/Backgrounds/LineArt/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        if (true == textureName.Contains("Bg"))
        {
            resourcePath = "ContentPacks/Farmyard/Textures/Backgrounds/Patterned/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        if (true == textureName.Contains("Brush"))
        {
            resourcePath = "ContentPacks/Farmyard/Textures/BrushesPatterned/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        return null;
    }
}
