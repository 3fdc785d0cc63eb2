/*
 * Builds, on Awake, the Seascape stamp list, where each entry pairs a list-item prefab name with a
 * stamp prefab name. The component is published through a static instance so other code can reach
 * its getters. The getters resolve names to assets under Resources: stamp prefabs and materials
 * come from the TomDecorative folders, and brush tool-icon prefabs and textures come from the
 * Seascape folders. Each lookup picks its folder from substrings in the requested name and returns
 * null when nothing matches or loads. Only GetStamps depends on Awake having run; the other
 * getters use just their argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesSeascape : MonoBehaviour {

    //------------------------------------------
    // PUBLIC
    //------------------------------------------

    public static ResourcesSeascape instance;

    //------------------------------------------
    // PRIVATE
    //------------------------------------------

    private List<sPageObjectPrefabData> stamps;

    /// <summary>
    /// Holds the texture most recently loaded by GetTexture, including a null result; every call
    /// that reaches a load overwrites it.
    /// </summary>
    private Texture2D tex;

    //------------------------------------------
    // SEASCAPE
    //------------------------------------------

    private void Awake() {
        // Each Awake overwrites the static reference, so with more than one instance the last to
        // wake is the one other code reaches.
        instance = this;

        string prefabCode = string.Empty;
        // With this flag false as set here, Awake takes the else branch and fills the fixed list;
        // the Resources.LoadAll branch runs only when it is true.
        bool prefabsLoaded = false;

        // Capacity 64 is only a starting size; the list grows if more entries are added.
        stamps = new List<sPageObjectPrefabData>(64);
        if (true == prefabsLoaded) {
            
            Object[] prefabs = Resources.LoadAll("ContentPacks/TomDecorative/Prefabs/Stamps", typeof(Transform));
            // The loaded objects are paired by splitting the array in half, so this needs a
            // non-empty, even count; a zero or odd count logs a warning and leaves the list empty.
            if ((0 < prefabs.Length) && (0 == (prefabs.Length % 2))) {
                int halfLength = prefabs.Length / 2;
                // Item i pairs with item i + halfLength: for 6 prefabs halfLength is 3, giving
                // pairs (0,3), (1,4), (2,5). The pairing is right only if the load order puts all
                // list items first and the matching stamps second, in the same order.
                for (int i = 0; i < halfLength; ++i) {
                    stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, prefabs[i].name, prefabs[i + halfLength].name));
                    // Accumulates one stamps.Add source line per pair, logged after the loop, in
                    // the same form as the fixed entries below.
                    prefabCode += "\t\t\tstamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, \"" + prefabs[i].name + "\" , \"" + prefabs[i + halfLength].name + "\") );\n";
                }
            }
            else {
                Debug.Log("Warning : Resources : Seascape stamp prefabs load unsuccessful!");
            }

            Debug.Log(prefabCode);
        }
        else {

            // Each second name contains Stamp, which is the substring GetPrefab uses to send it to
            // the TomDecorative stamps folder.
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative01", "pfbStampDecorative01"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative02", "pfbStampDecorative02"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative03", "pfbStampDecorative03"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative04", "pfbStampDecorative04"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative05", "pfbStampDecorative05"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative06", "pfbStampDecorative06"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative07", "pfbStampDecorative07"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative08", "pfbStampDecorative08"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative09", "pfbStampDecorative09"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative10", "pfbStampDecorative10"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative11", "pfbStampDecorative11"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative12", "pfbStampDecorative12"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemDecorative13", "pfbStampDecorative13"));
            
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemLogo01", "pfbStampLogo01"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemLogo02", "pfbStampLogo02"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemLogo03", "pfbStampLogo03"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemLogo04", "pfbStampLogo04"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemLogo05", "pfbStampLogo05"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemLogo06", "pfbStampLogo06"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemLogo07", "pfbStampLogo07"));
            
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemPanels01", "pfbStampPanels01"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemPanels02", "pfbStampPanels02"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemPanels03", "pfbStampPanels03"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemPanels04", "pfbStampPanels04"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemPanels05", "pfbStampPanels05"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemPanels06", "pfbStampPanels06"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemPanels07", "pfbStampPanels07"));

            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemSpeech01", "pfbStampSpeech01"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemSpeech02", "pfbStampSpeech02"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SEASCAPE, "pfbListItemSpeech03", "pfbStampSpeech03"));
        }
    }

    //------------------------------------------
    // PUBLIC METHODS: Getters
    //------------------------------------------

    public List<sPageObjectPrefabData> GetStamps() {
        // Returns the field itself rather than a copy, so callers that change it change this
        // component's list; an empty list yields null, so callers must check for null.
        if (0 < stamps.Count) {
            return stamps;
        }
        return null;
    }

    /// <summary>
    /// Folders are tried by name substring: Stamp first, then pfbBrush for the Seascape tool-icon
    /// folder. A name holding both falls through to the brush folder when the stamp load returns
    /// null. Matching is case-sensitive, and a null name throws NullReferenceException.
    /// </summary>
    public Transform GetPrefab(string prefabName) {
        string path = string.Empty;

        Transform prefab = null;
        if (prefabName.Contains("Stamp")) {
            path = "ContentPacks/TomDecorative/Prefabs/Stamps/" + prefabName;
            prefab = (Transform)Resources.Load(path, typeof(Transform));
            if (null != prefab) {
                return prefab;
            }
        }

        Transform prefab2 = null;
        if (prefabName.Contains("pfbBrush")) {
            path = "ContentPacks/Seascape/Prefabs/BrushesPatterned/ToolIcons/" + prefabName;
            prefab2 = (Transform)Resources.Load(path, typeof(Transform));
            if (null != prefab2) {
                return prefab2;
            }
        }

        return null;
    }

    public Material GetPrefabMat(string prefabName) {

        if (prefabName.Contains("pfb")) {
            // Drops the first three characters, so pfbStampLogo01 becomes StampLogo01 before the
            // material path is built.
            prefabName = prefabName.Substring(3);
            Debug.Log("Requested prefab: " + prefabName);
        }

        string path = string.Empty;

        path = "ContentPacks/TomDecorative/Materials/Stamps/" + prefabName;
        Material mat = (Material)Resources.Load(path, typeof(Material));

        if (null != mat) {
            return mat;
        }
        
        return null;
    }

    public Texture2D GetTexture(string textureName) {

        string path = string.Empty;

        // Checks run in the order Fg, Bg, Brush, each only if the name contains that substring. A
        // failed load falls through to the next check, so BgBrush01 tries the Patterned folder and
        // then BrushesPatterned.
        if (textureName.Contains("Fg")) {
            path = "ContentPacks/Seascape/Textures/Backgrounds/LineArt/" + textureName;

            tex = (Texture2D)Resources.Load(path, typeof(Texture2D));
            if (null != tex) {
                return tex;
            }
        }

        if (textureName.Contains("Bg")) {
            path = "ContentPacks/Seascape/Textures/Backgrounds/Patterned/" + textureName;

            tex = (Texture2D)Resources.Load(path, typeof(Texture2D));
            if (null != tex) {
                return tex;
            }
        }

        if (textureName.Contains("Brush")) {
            path = "ContentPacks/Seascape/Textures/BrushesPatterned/" + textureName;

            tex = (Texture2D)Resources.Load(path, typeof(Texture2D));
            if (null != tex) {
                return tex;
            }
        }

        // Reached when no substring matches or every matching load failed; tex then holds null, or
        // its earlier value if no load was attempted.
        return null;
    }
}
