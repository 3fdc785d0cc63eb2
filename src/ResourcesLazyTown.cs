/*
 * Publishes one content pack's catalogue through a static singleton. Awake builds four lists of
 * list-item and asset name pairs, for patterned backgrounds, line-art backgrounds, stamps and
 * patterned brushes, and four getters hand those lists out. The second names hold the substrings
 * the loaders test: the background and brush names contain "Bg", "Fg" or "Brush", which GetTexture
 * checks, and the stamp names contain "Stamp", which GetPrefab checks. GetPrefabMat finds a
 * material from a stamp name. Every loader returns null when nothing loads, and all methods need
 * Awake to have built the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesLazyTown : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so it is null until then, and it is overwritten by whichever copy of this
	/// component wakes last.
	/// </summary>
	public static ResourcesLazyTown instance;

    /// <summary>
    /// Second names such as "LazyPatternBg01" contain "Bg" but not "Fg", so GetTexture reaches its
    /// patterned-background branch for them.
    /// </summary>
    private List<sPageObjectPrefabData> backgroundsPatterned;
    /// <summary>
    /// Second names such as "LineArtFgLazy01" contain "Fg", the first marker GetTexture tests, so
    /// the line-art folder is tried for them before any other.
    /// </summary>
    private List<sPageObjectPrefabData> backgroundsLineArt;
    /// <summary>
    /// The stamp names here contain "Stamp", which GetPrefab needs before it looks in the stamp
    /// prefab folder.
    /// </summary>
    private List<sPageObjectPrefabData> stamps;
    /// <summary>
    /// Second names such as "BrushDiamonds" contain "Brush" and match the last GetTexture branch.
    /// They contain neither "Stamp" nor "pfbBrush", so GetPrefab returns null for them.
    /// </summary>
    private List<sPageObjectPrefabData> brushes;

    /// <summary>
    /// Last texture GetTexture tried to load, null after a failed attempt; only GetTexture touches
    /// it.
    /// </summary>
    private Texture2D tex;

	void Awake ()
	{
		instance = this;

        // Each fixed list is sized to exactly its four entries.
        backgroundsPatterned = new List<sPageObjectPrefabData>(4);
        backgroundsPatterned.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemBgPatternLazy01", "LazyPatternBg01"));
        backgroundsPatterned.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemBgPatternLazy02", "LazyPatternBg02"));
        backgroundsPatterned.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemBgPatternLazy03", "LazyPatternBg03"));
        backgroundsPatterned.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemBgPatternLazy04", "LazyPatternBg04"));

		backgroundsLineArt = new List<sPageObjectPrefabData>(4);
		backgroundsLineArt.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemFgLazy01", "LineArtFgLazy01"));
		backgroundsLineArt.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemFgLazy02", "LineArtFgLazy02"));
		backgroundsLineArt.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemFgLazy03", "LineArtFgLazy03"));
		backgroundsLineArt.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemFgLazy04", "LineArtFgLazy04"));

		string debug = string.Empty;

		// False here, so the fixed block in the else branch builds the stamp list.
		bool isProduction = false;

        // A capacity of 64 covers the 50 fixed entries: 24 characters, 4 logos and 22 props.
        stamps = new List<sPageObjectPrefabData>(64);

		if (true == isProduction)
		{
			Object[] resourceObjects = Resources.LoadAll("ContentPacks/LazyTown/Prefabs/Stamps", typeof(Transform));
			// The first half of the loaded array is paired index by index with the second half, so
			// the count must be even and nonzero. For example, 100 objects would give 50 pairs, 0
			// with 50 through to 49 with 99.
			if (0 < resourceObjects.Length && (resourceObjects.Length % 2) == 0)
			{
				int count = resourceObjects.Length / 2;
				for(int i = 0; i < count; ++i)
				{
					stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, resourceObjects[i].name, resourceObjects[i + count].name));
					// Each line matches the form of the fixed Add calls in the else branch.
					debug += "\t\t\tstamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, \"" + resourceObjects[i].name + "\" , \"" + resourceObjects[i + count].name +"\") );\n";
				}
			}
			else
			{
				// Only the stamp list stays empty in this case, and GetStamps returns null. The
				// background and brush lists are filled regardless.
				Debug.Log("Warning : Resources : LazyTown stamp prefabs load unsuccessful!");
			}
            Debug.Log(debug);
		}
		else
		{
		    // Entries run in three numbered groups (characters, then logos, then props), and
		    // GetStamps returns them in this order.
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar01", "pfbStampLazyChar01" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar02", "pfbStampLazyChar02" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar03", "pfbStampLazyChar03" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar04", "pfbStampLazyChar04" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar05", "pfbStampLazyChar05" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar06", "pfbStampLazyChar06" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar07", "pfbStampLazyChar07" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar08", "pfbStampLazyChar08" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar09", "pfbStampLazyChar09" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar10", "pfbStampLazyChar10" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar11", "pfbStampLazyChar11" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar12", "pfbStampLazyChar12" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar13", "pfbStampLazyChar13" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar14", "pfbStampLazyChar14" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar15", "pfbStampLazyChar15" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar16", "pfbStampLazyChar16" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar17", "pfbStampLazyChar17" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar18", "pfbStampLazyChar18" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar19", "pfbStampLazyChar19" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar20", "pfbStampLazyChar20" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar21", "pfbStampLazyChar21" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar22", "pfbStampLazyChar22" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar23", "pfbStampLazyChar23" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyChar24", "pfbStampLazyChar24" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyLogo01", "pfbStampLazyLogo01" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyLogo02", "pfbStampLazyLogo02" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyLogo03", "pfbStampLazyLogo03" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyLogo04", "pfbStampLazyLogo04" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp01", "pfbStampLazyProp01" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp02", "pfbStampLazyProp02" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp03", "pfbStampLazyProp03" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp04", "pfbStampLazyProp04" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp05", "pfbStampLazyProp05" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp06", "pfbStampLazyProp06" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp07", "pfbStampLazyProp07" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp08", "pfbStampLazyProp08" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp09", "pfbStampLazyProp09" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp10", "pfbStampLazyProp10" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp11", "pfbStampLazyProp11" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp12", "pfbStampLazyProp12" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp13", "pfbStampLazyProp13" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp14", "pfbStampLazyProp14" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp15", "pfbStampLazyProp15" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp16", "pfbStampLazyProp16" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp17", "pfbStampLazyProp17" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp18", "pfbStampLazyProp18" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp19", "pfbStampLazyProp19" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp20", "pfbStampLazyProp20" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp21", "pfbStampLazyProp21" ));
		    stamps.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemLazyProp22", "pfbStampLazyProp22" ));
		}

        // Built after the stamp branch, so the brush list is filled whichever branch ran.
        brushes = new List<sPageObjectPrefabData>(4);
        brushes.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemPatternDiamonds", "BrushDiamonds"));
        brushes.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemPatternFootballs", "BrushFootballs"));
        brushes.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemPatternGears", "BrushGears"));
        brushes.Add(new sPageObjectPrefabData(eContentPack.LAZYTOWN, "pfbListItemPatternLazyFlowers", "BrushLazyFlowers"));
    }

    /// <summary>
    /// All four getters follow one rule: they return the live list when it has entries and null
    /// when it is empty, never a copy.
    /// </summary>
    public List<sPageObjectPrefabData> GetBackgroundsPatterned()
    {
        if(0 < backgroundsPatterned.Count)
        {
            return backgroundsPatterned;
        }
        return null;
    }

    public List<sPageObjectPrefabData> GetBackgroundsLineArt()
    {
        if(0 < backgroundsLineArt.Count)
        {
            return backgroundsLineArt;
        }
        return null;
    }

    public List<sPageObjectPrefabData> GetStamps()
    {
        if(0 < stamps.Count)
        {
            return stamps;
        }
        return null;
    }

    /// <summary>
    /// Awake leaves four entries here, so this returns the list unless a caller has emptied it
    /// through an earlier returned reference.
    /// </summary>
    public List<sPageObjectPrefabData> GetPatternedBrushes()
    {
        if(0 < brushes.Count)
        {
            return brushes;
        }
        return null;
    }

    /// <summary>
    /// Tries the stamp folder when the name contains "Stamp", then the brush tool-icon folder when
    /// it contains "pfbBrush", and returns the first prefab that loads; otherwise it returns null.
    /// Matching is case-sensitive, and a null name throws on Contains.
    /// </summary>
    public Transform GetPrefab(string prefabName)
    {
        string resourcePath = string.Empty;

        Transform pagePrefab = null;
        if (true == prefabName.Contains("Stamp")) 
        {
            resourcePath = "ContentPacks/LazyTown/Prefabs/Stamps/" + prefabName;
            pagePrefab = (Transform)Resources.Load(resourcePath, typeof(Transform));
            if( null != pagePrefab ) 
            {
        		return pagePrefab;
            }
        }

        Transform patternBrushPrefab = null;
        // A name with "pfbBrush" but no "Stamp" reaches only this branch. A name with both reaches
        // it after its stamp load fails.
        if (true == prefabName.Contains("pfbBrush")) 
        {
            resourcePath = "ContentPacks/LazyTown/Prefabs/BrushesPatterned/ToolIcons/" + prefabName;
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
        // Any "pfb" match strips the first three characters, so "pfbStampLazyChar01" is looked up
        // as "StampLazyChar01" in the material folder. A match means the name has at least three
        // characters, so Substring cannot throw.
        if (true == prefabName.Contains("pfb"))
        {
            prefabName = prefabName.Substring(3);
            Debug.Log("Requested prefab: "+prefabName);
        }
    
        string resourcePath = "ContentPacks/LazyTown/Materials/Stamps/PaintSurfaceStamp/"+prefabName;

        Material mat = (Material)Resources.Load(resourcePath, typeof(Material));
        if (null != mat)
        {
            return mat;
        }
        
        return null;
    }

    /// <summary>
    /// Tests "Fg", then "Bg", then "Brush". For example, "LineArtFgLazy01" loads from the line-art
    /// folder, "LazyPatternBg01" skips to the patterned folder, and "BrushLazyFlowers" reaches only
    /// the last branch.
    /// </summary>
    public Texture2D GetTexture(string textureName)
    {
        string resourcePath = string.Empty;

        if (true == textureName.Contains("Fg"))
        {
            resourcePath = "ContentPacks/LazyTown/Textures/Backgrounds/LineArt/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        if (true == textureName.Contains("Bg"))
        {
            resourcePath = "ContentPacks/LazyTown/Textures/Backgrounds/Patterned/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        // A name whose earlier load failed also lands here if it contains "Brush", and null is
        // returned when this load fails too.
        if (true == textureName.Contains("Brush"))
        {
            resourcePath = "ContentPacks/LazyTown/Textures/BrushesPatterned/"+textureName;
            tex = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
            if (null != tex)
            {
                return tex;
            }
        }

        return null;
    }
}
