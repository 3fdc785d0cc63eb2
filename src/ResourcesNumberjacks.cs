/*
 * Supplies the stamp catalogue for the NUMBERJACKS content pack and loads that pack's stamp
 * prefabs, stamp materials, brush tool icons and background and brush textures from Unity
 * Resources folders. Awake fills the stamp list once and publishes the component through the
 * static instance field. Each getter tests the requested name for a substring, builds a Resources
 * path from it and returns the first asset that loads, or null. ResourcesPaintApp calls these
 * getters after its own searches come up empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesNumberjacks : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Awake, so it is null until this component has woken; if two instances exist, the
	/// one that wakes last is kept.
	/// </summary>
	public static ResourcesNumberjacks instance;
		
	// prefabs
	private List<sPageObjectPrefabData> stamps;
	
	// textures
	private Texture2D	tex;
	
	
	/// <summary>
	/// Fills stamps once; GetStamps reads stamps.Count, so it must not be called before this has
	/// run.
	/// </summary>
	void Awake () 
	{
		instance = this;
		
		string strDisplay = string.Empty;
		
		// With this false, the else branch below fills the list by hand.
		bool isUsingLoadedStampLookup = false;
		
		// Capacity 64 is only an initial size; the hand-written list adds 22 entries.
		stamps = new List<sPageObjectPrefabData>(64);
		
		if (true == isUsingLoadedStampLookup)	
		{
			Object [] objs = Resources.LoadAll("ContentPacks/TomProps/Prefabs/Stamps", typeof(Transform));
			
			// check the loader results are valid
			if ( 0 < objs.Length && 0 == objs.Length % 2) 
			{
				// loader will return twice as many items as we need
				int iNumPrefabs = objs.Length / 2;
				
				for (int i = 0; i < iNumPrefabs; i++)
				{
					// WARNING! : this assumes the first half of the list are the item names and the second half are the stamp names.
					stamps.Add( new sPageObjectPrefabData( eContentPack.NUMBERJACKS, objs[i].name, objs[i + iNumPrefabs].name) );
					
				strDisplay += "\t\t\tstamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, \"" + objs[i].name + "\" , \"" + objs[i + iNumPrefabs].name + "\") );\n";
				}
			}
			else
			{
				Debug.Log("Warning : Resources : Numberjacks stamp prefabs load unsuccessful!");
			}
			
            Debug.Log( strDisplay );

		}
		else	// manual load
		{
			// Each entry pairs a list item prefab name with the stamp prefab name of the same
			// two-digit index, 01 with 01 up to 22 with 22.
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp01" , "pfbStampProp01"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp02" , "pfbStampProp02"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp03" , "pfbStampProp03"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp04" , "pfbStampProp04"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp05" , "pfbStampProp05"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp06" , "pfbStampProp06"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp07" , "pfbStampProp07"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp08" , "pfbStampProp08"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp09" , "pfbStampProp09"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp10" , "pfbStampProp10"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp11" , "pfbStampProp11"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp12" , "pfbStampProp12"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp13" , "pfbStampProp13"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp14" , "pfbStampProp14"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp15" , "pfbStampProp15"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp16" , "pfbStampProp16"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp17" , "pfbStampProp17"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp18" , "pfbStampProp18"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp19" , "pfbStampProp19"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp20" , "pfbStampProp20"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp21" , "pfbStampProp21"));
			stamps.Add(new sPageObjectPrefabData(eContentPack.NUMBERJACKS, "pfbListItemProp22" , "pfbStampProp22"));




		}
	}
	
	
	// ================================================================================
	// STAMP FUNCTIONS
	// ================================================================================
	public List<sPageObjectPrefabData> GetStamps()
	{
		// Returns the list itself rather than a copy, so a caller's changes are seen by every
		// later caller; an empty list is reported as null, which ResourcesPaintApp.GetStampList
		// passes on.
		if (0 < stamps.Count)
		{
			return stamps;
		}

		return null;
	}
	
	
	// ================================================================================
	// PREFABS
	// ================================================================================
	public Transform GetPrefab(string prefabName)
	{
		string strTransformPath = string.Empty;
		
		Transform retVal = null;
		
		// Only names containing "Stamp" are tried in the stamp folder, e.g. "pfbStampProp07" loads
		// ContentPacks/TomProps/Prefabs/Stamps/pfbStampProp07; a null load falls through to the
		// brush test.
		if ( prefabName.Contains("Stamp") )
		{
			strTransformPath = "ContentPacks/TomProps/Prefabs/Stamps/" + prefabName;
			retVal = (Transform)Resources.Load( strTransformPath, typeof(Transform) );
			
			if (null != retVal) 
			{
				return retVal;
			}
		}
		
		
		Transform retVal2 = null;
		
		// A name matching neither test, or whose load fails, yields null so the caller can try the
		// next pack.
		if ( prefabName.Contains("pfbBrush") )
		{
			strTransformPath = "ContentPacks/Numberjacks/Prefabs/BrushesPatterned/ToolIcons/" + prefabName;
			retVal2 = (Transform)Resources.Load( strTransformPath, typeof(Transform) );
			
			if (null != retVal2) 
			{
				return retVal2;
			}
		}
		
		
		
		return null;
	}
	
	
	/// <summary>
	/// The material's asset name is the prefab name without its first three characters; prefabName
	/// must not be null.
	/// </summary>
	public Material GetPrefabMat(string prefabName)
	{
  		// check for 'pfb' prefix to remove
		if ( prefabName.Contains("pfb") )
		{
			// Drops the first three characters, so "pfbStampProp03" becomes "StampProp03"; a name
			// already stripped by ResourcesPaintApp has no "pfb" left and is used as given.
			prefabName = prefabName.Substring(3);
	
			// debug feedback
			Debug.Log("Requested prefab: " + prefabName);
		}

		string strMatPath = "ContentPacks/TomProps/Materials/Stamps/" + prefabName;
		
		Material retVal = (Material)Resources.Load( strMatPath, typeof(Material) );
		
		if (null != retVal) 
		{
			return retVal;
		}
		
		return null;
	}

	
	// ================================================================================
	// TEXTURE FUNCTIONS
	// ================================================================================
	public Texture2D GetTexture(string textureName)
	{
		string strTexturePath = string.Empty;

		// The three tests run in order and each failed load falls through, so a name holding both
		// "Bg" and "Brush" is tried in each matching folder. Every attempt overwrites the tex
		// field, which therefore holds the last load result, null included.
		if ( textureName.Contains("Fg") )
		{
			strTexturePath = "ContentPacks/Numberjacks/Textures/Backgrounds/LineArt/" + textureName;
			tex = (Texture2D)Resources.Load( strTexturePath, typeof(Texture2D) );
			
			if (null != tex) 
			{
				return tex;
			}
		}

		
		if ( textureName.Contains("Bg") )
		{
			strTexturePath = "ContentPacks/Numberjacks/Textures/Backgrounds/Patterned/" + textureName;
			tex = (Texture2D)Resources.Load( strTexturePath, typeof(Texture2D) );
			
			if (null != tex) 
			{
				return tex;
			}
		}
		
		if ( textureName.Contains("Brush") )
		{
			strTexturePath = "ContentPacks/Numberjacks/Textures/BrushesPatterned/" + textureName;
			tex = (Texture2D)Resources.Load( strTexturePath, typeof(Texture2D) );
			
			if (null != tex) 
			{
				return tex;
			}
		}
		
		
		return null;
	}
	
	
} // class ResourcesNumberjacks
