/*
 * Central lookup for the paint app's assets: it keeps prefabs assigned in the inspector, builds
 * fixed catalogues of patterned backgrounds, line-art backgrounds, patterned brushes and generic
 * stamps in Awake, and answers prefab, material and texture requests by name. Each lookup tries
 * the inspector prefabs or the generic TomFamily Resources folders first, then asks the pack
 * scripts in a fixed order (Farmyard, KnightsCastles, Seascape, Numberjacks, Space) and returns
 * the first non-null asset. Stamp list requests are routed by eContentPack to the matching pack
 * script. The pack fields are used without null checks, so all five must be assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesPaintApp : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake; other scripts reach the lookups through it, so they must not use it before
	/// this component has woken.
	/// </summary>
	public static ResourcesPaintApp instance;
	
	// content pack specific resource scripts
	public ResourcesKnightsCastles resKnightsCastles;
	/// <summary>
	/// These pack scripts are searched in the same order in GetPrefab, GetPrefabMat and GetTexture,
	/// and each must be assigned before a lookup reaches it.
	/// </summary>
	public ResourcesFarmyard resFarmyard;	
	public ResourcesSeascape resSeascape;	
	public ResourcesNumberjacks resNumberjacks;	
	public ResourcesSpace resSpace;
    // NOTE : If you add in another 'content pack specific resource script', be sure to add them
    // to the GetPrefab(string prefabName) and GetTexture(string textureName) below.
	
	
	public  Transform   pfbBackground;
	/// <summary>
	/// These transforms go into the prefabs list in Awake and are matched in GetPrefab by the
	/// asset's name, not by the field name.
	/// </summary>
	public  Transform   pfbForeground;
	public  Transform	pfbTextLabel;
	
	
	// fonts
	public Material 	matFont01;
	public Material 	matFont02;
	public Material 	matFont03;
	public Material 	matFont04;
	public Material 	matFont05;
	public Material 	matFont06;
	public Material 	matFont07;
	public Material 	matFont08;
	
	
	public TextAsset 	txAssetFont01;
	public TextAsset 	txAssetFont02;
	public TextAsset 	txAssetFont03;
	public TextAsset 	txAssetFont04;
	public TextAsset 	txAssetFont05;
	public TextAsset 	txAssetFont06;
	public TextAsset 	txAssetFont07;
	public TextAsset 	txAssetFont08;
	
	
	// icons
	public Transform	pfbToolIconEraser;
	/// <summary>
	/// Icons assigned here are found by name in GetPrefab before any Resources load; other names
	/// containing "pfbToolIcon" are loaded from the Prefabs folder instead.
	/// </summary>
	public Transform    pfbToolIconFeltPen;	
	public Transform    pfbToolIconPaintBrush;	
	public Transform	pfbToolIconPatternBrush;	
	public Transform    pfbToolIconPen;	
	public Transform    pfbToolIconPencil;
	public Transform    pfbToolIconCrayon;
	public Transform    pfbToolIconStamp;
	public Transform    pfbToolIconTextLabel;
	
	// prefabs
	private List<Transform> prefabs;
	/// <summary>
	/// Catalogues built once in Awake and handed out as the list objects themselves, so a caller's
	/// edits are shared with every other caller.
	/// </summary>
	private List<sPageObjectPrefabData> backgroundsPatterned;
	private List<sPageObjectPrefabData> backgroundsLineArt;
	private List<sPageObjectPrefabData> stamps;
	private List<sPageObjectPrefabData> patternedBrushes;
	
	// textures
	private Texture2D	tex;
	
	
	/// <summary>
	/// Fills every list before any getter can use it; before this runs, the list getters return
	/// null and GetStampList's GENERIC case falls through to the final null.
	/// </summary>
	void Awake () 
	{
		instance = this;
		
		// Capacity 16 is only an initial size; twelve prefabs are added in the order GetPrefab
		// scans them, so if two share a name the earlier field wins.
		prefabs = new List<Transform>(16);
		prefabs.Add(pfbBackground);
		
		prefabs.Add(pfbForeground);
		
		prefabs.Add(pfbTextLabel);
		prefabs.Add(pfbToolIconEraser);
		prefabs.Add(pfbToolIconFeltPen);
		prefabs.Add(pfbToolIconPaintBrush);
		prefabs.Add(pfbToolIconPatternBrush);
		prefabs.Add(pfbToolIconPen);
		prefabs.Add(pfbToolIconPencil);
		prefabs.Add(pfbToolIconCrayon);
		prefabs.Add(pfbToolIconStamp);
		prefabs.Add(pfbToolIconTextLabel);
		
		
		// The second name of each pair contains "PatternBg", the marker GetTexture uses to choose
		// the Backgrounds/Patterned folder.
		backgroundsPatterned = new List<sPageObjectPrefabData>(8);
		
  		// backgroundsPatterned
		backgroundsPatterned.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBgPattern01", "PatternBg01") );
		backgroundsPatterned.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBgPattern02", "PatternBg02") );
		backgroundsPatterned.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBgPattern03", "PatternBg03") );
		backgroundsPatterned.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBgPattern04", "PatternBg04") );
		backgroundsPatterned.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBgPattern05", "PatternBg05") );
		backgroundsPatterned.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBgPattern06", "PatternBg06") );
		backgroundsPatterned.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBgPattern07", "PatternBg07") );
		backgroundsPatterned.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBgPattern08", "PatternBg08") );

		// These texture names contain "LineArtFg", so GetTexture resolves e.g.
		// "LineArtFgTomFamily04" to
		// ContentPacks/TomFamily/Textures/Backgrounds/LineArt/LineArtFgTomFamily04.
		backgroundsLineArt = new List<sPageObjectPrefabData>(12);
		
		// backgroundsLineArt
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily01", "LineArtFgTomFamily01") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily02", "LineArtFgTomFamily02") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily03", "LineArtFgTomFamily03") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily04", "LineArtFgTomFamily04") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily05", "LineArtFgTomFamily05") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily06", "LineArtFgTomFamily06") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily07", "LineArtFgTomFamily07") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily08", "LineArtFgTomFamily08") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily09", "LineArtFgTomFamily09") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily10", "LineArtFgTomFamily10") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily11", "LineArtFgTomFamily11") );
		backgroundsLineArt.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemTomFamily12", "LineArtFgTomFamily12") );

		
		// The second names contain "Brush", which sends them to the BrushesPatterned texture
		// folder in GetTexture.
		patternedBrushes = new List<sPageObjectPrefabData>(6);
		
		// patternedBrushes
		patternedBrushes.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBrushFamily01", "Brush_Family01") );
		patternedBrushes.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBrushFamily02", "Brush_Family02") );
		patternedBrushes.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBrushFamily03", "Brush_Family03") );
		patternedBrushes.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBrushFamily04", "Brush_Family04") );
		patternedBrushes.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBrushFamily05", "Brush_Family05") );
		patternedBrushes.Add( new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemBrushFamily06", "Brush_Family06") );

		
		string strDisplay = string.Empty;
		
		// With this false, the else branch fills stamps by hand with 30 pairs.
		bool isUsingLoadedStampLookup = false;
		
		stamps = new List<sPageObjectPrefabData>(64);
		
		if (true == isUsingLoadedStampLookup)	
		{
			Object [] objs = Resources.LoadAll("ContentPacks/TomFamily/Prefabs/Stamps", typeof(Transform));
			
			// check the loader results are valid
			if ( 0 < objs.Length && 0 == objs.Length % 2) 
			{
				// loader will return twice as many items as we need
				int iNumPrefabs = objs.Length / 2;
				
				for (int i = 0; i < iNumPrefabs; i++)
				{
					// WARNING! : this assumes the first half of the list are the item names and the second half are the stamp names.
					stamps.Add( new sPageObjectPrefabData(eContentPack.GENERIC, objs[i].name, objs[i + iNumPrefabs].name) );
					
				strDisplay += "\t\t\tstamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, \"" + objs[i].name + "\" , \"" + objs[i + iNumPrefabs].name + "\") );\n";
				}
			}
			else
			{
				Debug.Log("Warning : Resources : Generic stamp prefabs load unsuccessful!");
			}
			
            Debug.Log( strDisplay );

		}
		else	// manual load
		{
			// Item and stamp prefab names share the two-digit index; the stamp names contain
			// "Stamp", so GetPrefab tries the TomFamily stamp folder for them first.
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily01" , "pfbStampFamily01"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily02" , "pfbStampFamily02"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily03" , "pfbStampFamily03"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily04" , "pfbStampFamily04"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily05" , "pfbStampFamily05"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily06" , "pfbStampFamily06"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily07" , "pfbStampFamily07"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily08" , "pfbStampFamily08"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily09" , "pfbStampFamily09"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily10" , "pfbStampFamily10"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily11" , "pfbStampFamily11"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily12" , "pfbStampFamily12"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily13" , "pfbStampFamily13"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily14" , "pfbStampFamily14"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily15" , "pfbStampFamily15"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily16" , "pfbStampFamily16"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily17" , "pfbStampFamily17"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily18" , "pfbStampFamily18"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily19" , "pfbStampFamily19"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily20" , "pfbStampFamily20"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily21" , "pfbStampFamily21"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily22" , "pfbStampFamily22"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily23" , "pfbStampFamily23"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily24" , "pfbStampFamily24"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily25" , "pfbStampFamily25"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily26" , "pfbStampFamily26"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily27" , "pfbStampFamily27"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily28" , "pfbStampFamily28"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily29" , "pfbStampFamily29"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.GENERIC, "pfbListItemFamily30" , "pfbStampFamily30"));
			

		}
	}
	
	
	
	// ================================================================================
	// BACKGROUND FUNCTIONS
	// ================================================================================
	
	public List<sPageObjectPrefabData> GetBackgroundsPatternedList(eContentPack contentPack)
	{
		// contentPack is not read; the same generic list is returned for every pack.
		return backgroundsPatterned;
	}
	
	
	/// <summary>
	/// contentPack is not read here either.
	/// </summary>
	public List<sPageObjectPrefabData> GetBackgroundsLineArtList(eContentPack contentPack)
	{
		return backgroundsLineArt;
	}
	
	
	// ================================================================================
	// STAMP FUNCTIONS
	// ================================================================================
	public List<sPageObjectPrefabData> GetStampList(eContentPack contentPack)
	{
		// which content pack?
		switch(contentPack)
		{
			// GENERIC returns this class's own stamps; each other listed pack delegates to its
			// script's GetStamps, and a null from any branch breaks out to the final return null.
			case eContentPack.GENERIC :
				
				if (null != stamps)
				{
					return stamps;
				}
			break;
			
			case eContentPack.FARMYARD :
				
				// tempList is declared in this case but shared by the later cases, since all
				// switch sections share one scope; each case assigns it before reading.
				List<sPageObjectPrefabData> tempList = resFarmyard.GetStamps();
				if ( null != tempList) 
				{
					return tempList;
				}
			break;
			
			case eContentPack.KNIGHTS_CASTLES :
				
				tempList = resKnightsCastles.GetStamps();
				if ( null != tempList) 
				{
					return tempList;
				}
			break;
			
			case eContentPack.SEASCAPE :
				
				tempList = resSeascape.GetStamps();
				if ( null != tempList) 
				{
					return tempList;
				}
			break;
			
			case eContentPack.NUMBERJACKS :
				
				tempList = resNumberjacks.GetStamps();
				if ( null != tempList) 
				{
					return tempList;
				}
			break;
			
			case eContentPack.SPACE :
				
				tempList = resSpace.GetStamps();
				if ( null != tempList) 
				{
					return tempList;
				}
				
            // NOTE : If you add in another 'content pack specific resource script', be sure to add it
            // to this class in the same way that it exists for the content packs above.
				
			break;
				
			// Any eContentPack value without a case is logged and yields null.
			default:
				Debug.Log("GetStamps - resources content pack not found: " + contentPack.ToString());
			break;
		}
		
		return null;
	}
	
	
	
	// ================================================================================
	// BRUSH FUNCTIONS
	// ================================================================================
	public List<sPageObjectPrefabData> GetPatternedBrushList(eContentPack contentPack)
	{
		// contentPack is not read; every pack gets the generic brush list.
		return patternedBrushes;
	}
	
	
	// ================================================================================
	// PREFAB FUNCTIONS
	// ================================================================================
	public Transform GetPrefab(string prefabName)
	{

		string strTransformPath = string.Empty;
		
		// The inspector prefabs are scanned first, so one of them shadows any Resources asset of
		// the same name; the match is exact and case-sensitive.
		foreach( Transform pfb in prefabs)
		{
			if ( pfb.name == prefabName)
			{
				return pfb;
			}
		}
			
		// A name containing "Stamp" is tried in the generic stamp folder; a null load continues
		// the search, which is how a pack stamp such as "pfbStampProp05" reaches the pack scripts
		// below.
		if ( prefabName.Contains("Stamp") )
		{
			strTransformPath = "ContentPacks/TomFamily/Prefabs/Stamps/" + prefabName;
			Transform retVal;
			retVal = (Transform)Resources.Load( strTransformPath, typeof(Transform) );
			
			if (null != retVal) 
			{
				return retVal;
			}
		}
		
		
		Transform retVal2 = null;
		
		// Shapes and the tool icons without an inspector field come from the app's prefab folder.
		if ( prefabName.Contains("pfbShape") || prefabName.Contains("pfbToolIcon") )
		{
			retVal2 = (Transform)Resources.Load( "Prefabs/" + prefabName, typeof(Transform) );
			
			if (null != retVal2) 
			{
				return retVal2;
			}
		}
		
		// Brush icons are tried in the TomFamily ToolIcons folder; one that is not there falls
		// through to the pack searches.
		if ( prefabName.Contains("pfbBrush") )
		{
			strTransformPath = "ContentPacks/TomFamily/Prefabs/BrushesPatterned/ToolIcons/" + prefabName;
			retVal2 = (Transform)Resources.Load( strTransformPath, typeof(Transform) );
			
			if (null != retVal2) 
			{
				return retVal2;
			}
		}
		
		
		
		Transform retVal3 = null;
		// Each pack's GetPrefab is asked in turn and the first non-null result wins, so if two
		// packs hold an asset of the same name, the pack earlier in this order supplies it.
		retVal3 = resFarmyard.GetPrefab(prefabName);
		
		if (null != retVal3) 
		{
			return retVal3;
		}
		
		retVal3 = resKnightsCastles.GetPrefab(prefabName);
		
		if (null != retVal3) 
		{
			return retVal3;
		}
		
		retVal3 = resSeascape.GetPrefab(prefabName);
		
		if (null != retVal3) 
		{
			return retVal3;
		}
		
		retVal3 = resNumberjacks.GetPrefab(prefabName);
		
		if (null != retVal3) 
		{
			return retVal3;
		}
		
		retVal3 = resSpace.GetPrefab(prefabName);
		
		if (null != retVal3) 
		{
			return retVal3;
		}
		
        // NOTE : If you add in another 'content pack specific resource script', be sure to add it
        // to this prefab search in the same way that it exists for the prefabs above.
		
		
		// if here, we didn't find the requested prefab! Tell the developer.
		Debug.Log("Warning: AppResources couldn't find requested prefab : " + prefabName);

		// Reached only after every search has failed; the warning names the prefab.
		return null;
	}
	
	
	
	/// <summary>
	/// Resolves a prefab name to its material by dropping the prefix, then searching the TomFamily
	/// stamp material folder and the packs in the same order as GetPrefab.
	/// </summary>
	public Material GetPrefabMat(string prefabName)
	{
		string strMatPath = string.Empty;
		
		Material retVal = null;

  		// check for 'pfb' prefix to remove
		if ( prefabName.Contains("pfb") )
		{
			// Removes the first three characters, e.g. "pfbStampFamily12" becomes "StampFamily12",
			// which is then used as the material asset name.
			prefabName = prefabName.Substring(3);
		}
		
		if ( prefabName.Contains("Stamp") )
		{
			strMatPath = "ContentPacks/TomFamily/Materials/Stamps/" + prefabName;
		
			retVal = (Material)Resources.Load( strMatPath, typeof(Material) );
			
			if (null != retVal) 
			{
				return retVal;
			}
		}
		
		
		// The packs receive the already stripped name; ResourcesNumberjacks.GetPrefabMat finds no
		// "pfb" in "StampProp05" and loads it as given.
		Material retVal2 = resFarmyard.GetPrefabMat(prefabName);
		
		if (null != retVal2) 
		{
			return retVal2;
		}
		
		
		retVal2 = resKnightsCastles.GetPrefabMat(prefabName);
		
		if (null != retVal2) 
		{
			return retVal2;
		}
		
		
		retVal2 = resSeascape.GetPrefabMat(prefabName);
		
		if (null != retVal2) 
		{
			return retVal2;
		}
		
		retVal2 = resNumberjacks.GetPrefabMat(prefabName);
		
		if (null != retVal2) 
		{
			return retVal2;
		}
		
		retVal2 = resSpace.GetPrefabMat(prefabName);
		
		if (null != retVal2) 
		{
			return retVal2;
		}
		
        // NOTE : If you add in another 'content pack specific resource script', be sure to add it
        // to this prefab material search in the same way that it exists for the prefabs above.
		
		// if here, we didn't find the requested prefab material! tell the developer
		Debug.Log("Warning: AppResources couldn't find requested prefab material! : prefab: " + prefabName);

		return null;
	}
	
	
	// ================================================================================
	// TEXTURE FUNCTIONS
	// ================================================================================
	public Texture2D GetTexture(string textureName)
	{
		string strTexturePath = string.Empty;
		
		// An empty name returns null at once, without the warning below; textureName must not be
		// null, because the Contains calls below would dereference it.
		if ( string.Empty == textureName) 
		{
			return null;
		}
		
		
		// Tests run from the most specific marker down, and each failed load falls through:
		// "PatternBg02" skips PlainBg and LineArtFg, matches PatternBg and loads from
		// Backgrounds/Patterned.
		if ( textureName.Contains("PlainBg") )
		{
			strTexturePath = "ContentPacks/TomFamily/Textures/Backgrounds/" + textureName;
			tex = (Texture2D)Resources.Load( strTexturePath, typeof(Texture2D) );
			
			if (null != tex) 
			{
				return tex;
			}
		}
		
		if ( textureName.Contains("LineArtFg") )
		{
			strTexturePath = "ContentPacks/TomFamily/Textures/Backgrounds/LineArt/" + textureName;
			tex = (Texture2D)Resources.Load( strTexturePath, typeof(Texture2D) );
			
			if (null != tex) 
			{
				return tex;
			}
		}
		
		
		if ( textureName.Contains("PatternBg") )
		{
			strTexturePath = "ContentPacks/TomFamily/Textures/Backgrounds/Patterned/" + textureName;
			tex = (Texture2D)Resources.Load( strTexturePath, typeof(Texture2D) );
			
			if (null != tex) 
			{
				return tex;
			}
		}
		
		if ( textureName.Contains("Brush") )
		{
			strTexturePath = "ContentPacks/TomFamily/Textures/BrushesPatterned/" + textureName;
			tex = (Texture2D)Resources.Load( strTexturePath, typeof(Texture2D) );
			
			if (null != tex) 
			{
				return tex;
			}
		}
		
		
		
		// Names not found in the generic folders go to each pack in turn; every call overwrites
		// tex, so after a full miss it holds null.
		tex = resFarmyard.GetTexture(textureName);
		
		if (null != tex) 
		{
			return tex;
		}
		
		
		tex = resKnightsCastles.GetTexture(textureName);
		
		if (null != tex) 
		{
			return tex;
		}
		
		
		tex = resSeascape.GetTexture(textureName);
		
		if (null != tex) 
		{
			return tex;
		}
		
		
		tex = resNumberjacks.GetTexture(textureName);
		
		if (null != tex) 
		{
			return tex;
		}
		
		
		tex = resSpace.GetTexture(textureName);
		
		if (null != tex) 
		{
			return tex;
		}
		
		
        // NOTE : If you add in another 'content pack specific resource script', be sure to add it
        // to this texture search in the same way that it exists for the prefabs above.

		// if here, we didn't find the requested texture! Tell the developer
		Debug.Log("Warning: AppResources couldn't find requested texture!");
		
		// Null after the generic folders and all five packs have missed; the log does not include
		// the texture name.
		return null;
	}
	
	
} // class ResourcesPaintApp
