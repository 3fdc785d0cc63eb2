/*
 * Keeps one page's list of placed scene objects and turns them into serializable records. Awake
 * publishes the component through the static instance and creates the list, so AddObject,
 * DestroyObject, DestroyObjects and SaveData all depend on Awake having run first. Objects enter
 * the list only through AddObject. SaveData reads each one's PageObject type and copies its fields
 * into the matching record kind, then adds that record to the page passed by reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class Page : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the most recently woken Page, so a second Page waking would replace the
    /// first.
    /// </summary>
    public static Page instance;

    private int pageNumber = 0;
    /// <summary>
    /// Stored and written back to the saved page as is; nothing here parses it.
    /// </summary>
    private string activeContentPacks = string.Empty;

    /// <summary>
    /// Only read, destroyed and nulled here; when it is null, SaveData writes no separate
    /// background texture record.
    /// </summary>
    private PageBackground background;
    /// <summary>
    /// Holds only objects registered through AddObject; destroying one elsewhere through Unity does
    /// not remove it from this list.
    /// </summary>
    private List<GameObject> objects;

    // Accessors
    public int PageNumber { get { return pageNumber; } set { pageNumber = value; } }    
    public string ActiveContentPacks { get { return activeContentPacks; } set { activeContentPacks = value; } }
    
    // Methods
    private void Awake()
    {
        Page.instance = this;
        objects = new List<GameObject>();
    }

    /// <summary>
    /// Passing false keeps alive the objects whose PageObject type is BACKGROUND, and every other
    /// listed object is destroyed. The list is cleared in both cases, so kept background objects
    /// stay in the scene but are no longer tracked or saved.
    /// </summary>
    public void DestroyObjects(bool isBackgroundIncluded)
    {
        if (null != background)
        {
            Destroy(background.gameObject);
            background = null;
        }

        if (isBackgroundIncluded) // Included
        {
            foreach (GameObject o in objects)
            {
                Destroy(o);
            }
        }
        else // Exclude bg
        {
            foreach (GameObject o in objects)
            {
                // Each listed object must carry a PageObject component; otherwise GetComponent
                // returns null and reading Type below throws.
                PageObject pageObject = o.GetComponent<PageObject>();
                if (pageObject.Type != ePageObjectToolType.BACKGROUND)
                {
                    Destroy(o);
                }
            }
        }

        objects.Clear();
    }

    public void DestroyObject(GameObject obj)
    {
        // Removing before destroying keeps the list from holding a destroyed object; if obj was
        // never added, Remove does nothing.
        objects.Remove(obj);
        Destroy(obj);
    }

    public void AddObject(GameObject obj)
    {
        objects.Add(obj);
    }

    /// <summary>
    /// Fills the caller's page record in place, in this order: header fields, an optional
    /// background texture record, then one record per listed object in list order.
    /// </summary>
    public void SaveData(ref sPage page)
    {
        page.pageNumber = pageNumber;
        page.activeContentPacks = activeContentPacks;

        if (null != background)
        {
            sBackground bg = new sBackground();
            // Saves only the name of the material's main texture, not the texture data.
            bg.texture = background.GetTouchBgTexture();
            page.AddData(bg);
        }

        // Declared once before the loop and reassigned by each recognised type case before AddData
        // below.
        sObject o = null;
        foreach (GameObject obj in objects)
        {
            PageObject pageObject = obj.GetComponent<PageObject>();
            switch (pageObject.Type)
            {
                case ePageObjectToolType.BACKGROUND:
                    PageBackground backgroundObject = obj.GetComponent<PageBackground>();
                    // Background records keep texture name and colour but no transform.
                    o = new sBackground
                    {
                        id = obj.name,
                        contentPack = backgroundObject.ContentPack,
                        texture = backgroundObject.texture,
                        color = backgroundObject.color
                    };
                    break;
                case ePageObjectToolType.FOREGROUND:
                    PageForeground foreground = obj.GetComponent<PageForeground>();
                    o = new sForeground
                    {
                        id = obj.name,
                        contentPack = foreground.ContentPack,
                        texture = foreground.texture
                    };
                    break;
                case ePageObjectToolType.SHAPE:
                    PageShape shape = obj.GetComponent<PageShape>();
                    // Position is in world space and rotation is in Euler degrees, while scale is
                    // local; the flip flags are stored as 1 or 0.
                    o = new sShape
                    {
                        id = obj.name,
                        contentPack = shape.ContentPack,
                        prefab = shape.PrefabName,
                        position = shape.transform.position,
                        rotation = shape.transform.eulerAngles,
                        scale = shape.transform.localScale,
                        color = shape.Colour,
                        isFlippedH = shape.IsFlippedHorizontally == true ? 1 : 0,
                        isFlippedV = shape.IsFlippedVertically == true ? 1 : 0
                    };
                    break;
                case ePageObjectToolType.STAMP:
                    PageStamp stamp = obj.GetComponent<PageStamp>();
                    o = new sStamp
                    {
                        id = obj.name,
                        contentPack = stamp.ContentPack,
                        prefab = stamp.PrefabName,
                        position = stamp.transform.position,
                        rotation = stamp.transform.eulerAngles,
                        scale = stamp.transform.localScale,
                        isFlippedH = stamp.IsFlippedHorizontally == true ? 1 : 0,
                        isFlippedV = stamp.IsFlippedVertically == true ? 1 : 0
                    };
                    break;
                case ePageObjectToolType.TEXT:
                    PageText text = obj.GetComponent<PageText>();
                    o = new sTextField
                    {
                        id = obj.name,
                        contentPack = text.ContentPack,
                        text = text.Text,
                        fontIndex = text.FontIndex,
                        position = text.transform.position,
                        rotation = text.transform.eulerAngles,
                        scale = text.transform.localScale,
                        color = text.Colour
                    };
                    break;
                default:
                    UnityEngine.Debug.Log("Error: Object type not recognised!");
                    break;
            }

            page.AddData(o);
        }
    }
}
