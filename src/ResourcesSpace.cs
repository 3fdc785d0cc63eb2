/*
 * Builds, on Awake, the Space pack's stamp list and a list of four pattern brushes, each entry
 * pairing a list-item prefab name with an asset name. The component is exposed through a static
 * instance. Stamp prefabs and materials load from the TomWorldBookDay folders, while background
 * and brush textures load from the Space folders. The folder is chosen by substrings in the
 * requested name. Lookups return null when no substring matches or Resources.Load finds nothing.
 * Only GetStamps depends on Awake having run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesSpace : MonoBehaviour {

    //------------------------------------------
    // PUBLIC
    //------------------------------------------

    public static ResourcesSpace instance;

    //------------------------------------------
    // PRIVATE
    //------------------------------------------

    private List<sPageObjectPrefabData> backgroundsPatterned;
    private List<sPageObjectPrefabData> backgroundsLineArt;
    /// <summary>
    /// Filled in Awake with one entry per stamp and handed out directly by GetStamps.
    /// </summary>
    private List<sPageObjectPrefabData> stamps;
    private List<sPageObjectPrefabData> brushes;

    /// <summary>
    /// Last texture loaded by GetTexture, overwritten on each load attempt, including by a null
    /// result.
    /// </summary>
    private Texture2D tex;

    //------------------------------------------
    // SPACE
    //------------------------------------------

    private void Awake() {
        // A later Awake on another instance replaces this reference.
        instance = this;

        string prefabCode = string.Empty;
        // As set here, the flag is false, so the thirty fixed entries below are used instead of
        // the LoadAll branch.
        bool prefabsLoaded = false;

        stamps = new List<sPageObjectPrefabData>(64);
        if (true == prefabsLoaded) {

            Object[] prefabs = Resources.LoadAll("ContentPacks/TomWorldBookDay/Prefabs/Stamps", typeof(Transform));
            // Splitting the array in half requires an even, non-zero count; otherwise only the
            // warning is logged and stamps stays empty.
            if ((0 < prefabs.Length) && (0 == (prefabs.Length % 2))) {
                int halfLength = prefabs.Length / 2;
                // With 60 loaded objects, halfLength is 30, so entry 0 pairs objects 0 and 30 and
                // entry 29 pairs objects 29 and 59. This holds only if list items load before
                // stamps in matching order.
                for (int i = 0; i < halfLength; ++i) {
                    stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, prefabs[i].name, prefabs[i + halfLength].name));
                    // Collects one stamps.Add source line per pair for the log after the loop, in
                    // the same form as the fixed entries.
                    prefabCode += "\t\t\tstamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, \"" + prefabs[i].name + "\" , \"" + prefabs[i + halfLength].name + "\") );\n";
                }
            }
            else {
                Debug.Log("Warning : Resources : Space stamp prefabs load unsuccessful!");
            }

            Debug.Log(prefabCode);
        }
        else {
            // Second names contain Stamp, so GetPrefab resolves them under
            // TomWorldBookDay/Prefabs/Stamps.
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD01", "pfbStampWBD01"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD02", "pfbStampWBD02"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD03", "pfbStampWBD03"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD04", "pfbStampWBD04"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD05", "pfbStampWBD05"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD06", "pfbStampWBD06"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD07", "pfbStampWBD07"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD08", "pfbStampWBD08"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD09", "pfbStampWBD09"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD10", "pfbStampWBD10"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD11", "pfbStampWBD11"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD12", "pfbStampWBD12"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD13", "pfbStampWBD13"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD14", "pfbStampWBD14"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD15", "pfbStampWBD15"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD16", "pfbStampWBD16"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD17", "pfbStampWBD17"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD18", "pfbStampWBD18"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD19", "pfbStampWBD19"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD20", "pfbStampWBD20"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD21", "pfbStampWBD21"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD22", "pfbStampWBD22"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD23", "pfbStampWBD23"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD24", "pfbStampWBD24"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD25", "pfbStampWBD25"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD26", "pfbStampWBD26"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD27", "pfbStampWBD27"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD28", "pfbStampWBD28"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD29", "pfbStampWBD29"));
            stamps.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemWBD30", "pfbStampWBD30"));
        }

        // Filled on every Awake regardless of the flag above; the capacity of 4 matches the four
        // entries. Each second name contains Brush, so GetTexture would look it up in the Space
        // BrushesPatterned folder.
        brushes = new List<sPageObjectPrefabData>(4);
        brushes.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemPatternAsteroids", "Brush_Asteroids"));
        brushes.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemPatternFireworks", "Brush_Fireworks"));
        brushes.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemPatternShootingStars", "Brush_ShootingStars"));
        brushes.Add(new sPageObjectPrefabData(eContentPack.SPACE, "pfbListItemPatternSmallStars", "Brush_SmallStars"));
    }

    //------------------------------------------
    // PUBLIC METHODS: Getters
    //------------------------------------------

    public List<sPageObjectPrefabData> GetStamps() {
        // Gives out the live list rather than a copy, and null instead of an empty list.
        if (0 < stamps.Count) {
            return stamps;
        }
        return null;
    }

    /// <summary>
    /// Only names containing Stamp, case-sensitive, are looked up. Anything else, or a failed load,
    /// returns null, and a null name throws NullReferenceException.
    /// </summary>
    public Transform GetPrefab(string prefabName) {
        string path = string.Empty;

        Transform prefab = null;
        if (prefabName.Contains("Stamp")) {
            path = "ContentPacks/TomWorldBookDay/Prefabs/Stamps/" + prefabName;
            prefab = (Transform)Resources.Load(path, typeof(Transform));
            if (null != prefab) {
                return prefab;
            }
        }

        return null;
    }

    public Material GetPrefabMat(string prefabName) {

        if (prefabName.Contains("pfb")) {
            // Strips three characters from the front, so pfbStampWBD05 becomes StampWBD05, the
            // name used under the Materials/Stamps folder.
            prefabName = prefabName.Substring(3);
            Debug.Log("Requested prefab: " + prefabName);
        }

        string path = string.Empty;

        path = "ContentPacks/TomWorldBookDay/Materials/Stamps/" + prefabName;
        Material mat = (Material)Resources.Load(path, typeof(Material));
        if (null != mat) {
            return mat;
        }
        return null;
    }

    public Texture2D GetTexture(string textureName) {

        string path = string.Empty;

        // Substrings are tried in the order Fg, Bg, Brush, and a failed load falls through to the
        // next; Brush_Asteroids matches only the last, giving
        // Space/Textures/BrushesPatterned/Brush_Asteroids.
        if (textureName.Contains("Fg")) {
            path = "ContentPacks/Space/Textures/Backgrounds/LineArt/" + textureName;

            tex = (Texture2D)Resources.Load(path, typeof(Texture2D));
            if (null != tex) {
                return tex;
            }
        }

        if (textureName.Contains("Bg")) {
            path = "ContentPacks/Space/Textures/Backgrounds/Patterned/" + textureName;

            tex = (Texture2D)Resources.Load(path, typeof(Texture2D));
            if (null != tex) {
                return tex;
            }
        }

        if (textureName.Contains("Brush")) {
            path = "ContentPacks/Space/Textures/BrushesPatterned/" + textureName;

            tex = (Texture2D)Resources.Load(path, typeof(Texture2D));
            if (null != tex) {
                return tex;
            }
        }

        // No substring matched or every load failed.
        return null;
    }
}
