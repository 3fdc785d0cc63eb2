/*
 * Keeps the story as a list of saved per-page records, plus one live Page GameObject being edited,
 * and serialises the records to an XML string. Records are filled in two ways: AddPageData
 * followed by AddObjectData appends objects to the newest record, while SaveData copies the live
 * page into the record at its page number or appends a new one. CreatePage must run before the
 * methods that touch the live page. ExportXML reads only the records, never the live page, so
 * unsaved edits do not appear in its output.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Management class for all pages in story-book.
/// </summary>
public class Story : MonoBehaviour
{
    // ------------------------------------------------------
    // Non static data members
    // ------------------------------------------------------
	
    // references
    public static Story instance;
	
    /// <summary>
    /// Saved sPage records. A record's position in the list is what SaveData and GetPageData treat
    /// as its page number.
    /// </summary>
    ArrayList pages;
    /// <summary>
    /// The record that AddObjectData appends to. It is set only by AddPageData and cleared by
    /// DestroyAllPageData.
    /// </summary>
    sPage latestPageData;
    /// <summary>
    /// The single live page. DestroyPage, DestroyAllObjects, DestroyObject and both SaveData
    /// overloads dereference it without a null check, so CreatePage must have run first.
    /// </summary>
    Page currentPage;
    
    // ------------------------------------------------------
    // Non static methods
    // ------------------------------------------------------
    /// <summary>
    /// Awake()
    /// </summary>
    void Awake()
    {
        // Other scripts reach this component through Story.instance, and a later Awake on another
        // Story overwrites it.
        instance = this;
        pages = new ArrayList(16);
    }
	
    public void AddPageData()
    {
        // The new record goes at index pages.Count - 1, whatever page number the caller has in
        // mind.
        sPage pageDetails = new sPage();
        pages.Add(pageDetails);
        this.latestPageData = pageDetails;
    }

    public void AddObjectData(sObject obj)
    {
        if (obj == null)
        {
            Debug.Log("Error: Null reference received when adding object-data to page!");
            return;
        }

        // Without a prior AddPageData, or after DestroyAllPageData, the object is dropped with
        // only a log message.
        if (latestPageData != null)
        {
            latestPageData.AddData(obj);
        }
        else
        {
            Debug.Log("Error: Adding object-data but current page not know!");
        }
    }

    public ArrayList GetPageData(
        int pageNumber)
    {
        // A number at or past Count returns null. A negative number passes this check and the
        // ArrayList indexer then throws ArgumentOutOfRangeException.
        if (pageNumber >= pages.Count)
        {
            return null;
        }

        sPage pageDetails = (sPage)pages[pageNumber];
        return pageDetails.GetData();
    }

    /// <summary>
    /// Tears down any existing page, objects with background first and then its GameObject, before
    /// building a new GameObject named, for example, "Page3" for pageNumber 3.
    /// </summary>
    public void CreatePage(
        int pageNumber)
    {
        // destroy current page if it's not been destroyed already!
        if (null != currentPage)
        {
            DestroyPage();
        }

        GameObject obj = new GameObject("Page" + pageNumber);
        Page newPage = obj.AddComponent<Page>();
        newPage.PageNumber = pageNumber;
		
        currentPage = newPage;
    }

    public void AddPage()
    {
    }
	
    public void AddObject(GameObject obj)
    {
        if (null == currentPage)
        {
            Debug.Log("Error: Attempting to add new page-object when page doesn't exist!");
            return;
        }

        currentPage.AddObject(obj);
    }

    public void DestroyAllPageData()
    {
        // Clears saved records only; the live page and its objects are left alone.
        pages.Clear();
        this.latestPageData = null;
    }
	
    public void DestroyPage()
    {
        // Objects, background included, go before the GameObject itself; currentPage is not
        // reassigned here.
        DestroyAllObjects(true);
        UnityEngine.Object.Destroy(currentPage.gameObject);
    }

    public void DestroyAllObjects(
        bool isBackgroundIncluded)
    {
        currentPage.DestroyObjects(isBackgroundIncluded);
    }

    public void DestroyObject(
        GameObject obj)
    {
        currentPage.DestroyObject(obj);
    }

    public void SaveData()
    {
        sPage pageDetails = null;

        // if this page exists in the arraylist already, update it
        if (currentPage.PageNumber < pages.Count)
        {
            pageDetails = (sPage)pages[currentPage.PageNumber];
            pageDetails.ClearData();
        }
        else
        {
            pageDetails = new sPage();
            pages.Add(pageDetails);
        }

        // pageDetails is already in the list, so whatever Page.SaveData writes into that object is
        // what ExportXML later reads.
        currentPage.SaveData(ref pageDetails);	// REF 
    }

    public void SaveData(
        string activeContentPacks)
    {
        // Set before SaveData() runs, so the pack string is on the page when it is copied into its
        // record.
        currentPage.ActiveContentPacks = activeContentPacks;
        this.SaveData();
    }

    public string ExportXML()
    {
        // Starts with the opening story tag and an initial capacity of 1024 characters; the
        // builder grows past that if needed.
        StringBuilder xml = new StringBuilder("<story>", (1000 + 24));

        foreach (sPage page in pages)
        {
            // The number attribute comes from the stored record's pageNumber, not from the
            // record's list position.
            xml.Append("<page " +
                       "number=\"" +
                       page.pageNumber +
                       "\" " +
                       "contentpacks=\"" +
                       page.activeContentPacks +
                       "\">");

            ArrayList objects = page.GetData();

            // water tight logic to catch nulls and 0 element arrays
            if (null == objects || 0 == objects.Count)
            {
                xml.Append("</page>");
                Debug.Log("Story: ExportXML: No page objects exist.");
                continue;
            }

            // parse all objects into XML format!
            foreach (sObject obj in objects)
            {
                // The type field picks both the cast and the set of child elements. A record whose
                // runtime class does not match its type throws InvalidCastException here.
                switch (obj.type)
                {
                    case ePageObjectToolType.BACKGROUND:
                        sBackground background = (sBackground)obj;
                        xml.Append(
                            "<object " +
                            			"id=\"" + background.id + "\" " +
                            			"type=\"" + background.type + "\">");
                            // The content pack is written as the enum's integer value, not its
                            // name.
                            xml.Append("<contentpack>" + (int)background.contentPack + "</contentpack>");
                            xml.Append("<texture>" + background.texture + "</texture>");
                            xml.Append("<colorr>" + background.color.r + "</colorr>");
                            xml.Append("<colorg>" + background.color.g + "</colorg>");
                            xml.Append("<colorb>" + background.color.b + "</colorb>");
                            xml.Append("<colora>" + background.color.a + "</colora>");
                        xml.Append("</object>");
                        break;
                    case ePageObjectToolType.FOREGROUND:
                        sForeground foreground = (sForeground)obj;
                        xml.Append(
                            "<object " +
                            			"id=\"" + foreground.id + "\" " +
                            			"type=\"" + foreground.type + "\">");
                            xml.Append("<contentpack>" + (int)foreground.contentPack + "</contentpack>");
                            xml.Append("<texture>" + foreground.texture + "</texture>");
                        xml.Append("</object>");
                        break;
                    case ePageObjectToolType.SHAPE:
                        sShape shape = (sShape)obj;
                        xml.Append("<object " +
                                   "id=\"" + shape.id + "\" " +
                                   "type=\"" + shape.type + "\">");
                            xml.Append("<contentpack>" + (int)shape.contentPack + "</contentpack>");
                            xml.Append("<prefab>" + shape.prefab + "</prefab>");
                            xml.Append("<posx>" + shape.position.x + "</posx>");
                            xml.Append("<posy>" + shape.position.y + "</posy>");
                            xml.Append("<posz>" + shape.position.z + "</posz>");
                            xml.Append("<rotx>" + shape.rotation.x + "</rotx>");
                            xml.Append("<roty>" + shape.rotation.y + "</roty>");
                            xml.Append("<rotz>" + shape.rotation.z + "</rotz>");
                            xml.Append("<scalex>" + shape.scale.x + "</scalex>");
                            xml.Append("<scaley>" + shape.scale.y + "</scaley>");
                            xml.Append("<scalez>" + shape.scale.z + "</scalez>");
                            xml.Append("<colorr>" + shape.color.r + "</colorr>");
                            xml.Append("<colorg>" + shape.color.g + "</colorg>");
                            xml.Append("<colorb>" + shape.color.b + "</colorb>");
                            xml.Append("<colora>" + shape.color.a + "</colora>");
                            // Booleans are concatenated through ToString, so they appear as True
                            // or False.
                            xml.Append("<flippedhoriz>" + shape.isFlippedH + "</flippedhoriz>");
                            xml.Append("<flippedvert>" + shape.isFlippedV + "</flippedvert>");
                        xml.Append("</object>");
                        break;
                    case ePageObjectToolType.STAMP:
                        sStamp stamp = (sStamp)obj;
                        xml.Append("<object " +
                                   "id=\"" + stamp.id + "\" " +
                                   "type=\"" + stamp.type + "\">");
                            xml.Append("<contentpack>" + (int)stamp.contentPack + "</contentpack>");
                            xml.Append("<prefab>" + stamp.prefab + "</prefab>");
                            xml.Append("<posx>" + stamp.position.x + "</posx>");
                            xml.Append("<posy>" + stamp.position.y + "</posy>");
                            xml.Append("<posz>" + stamp.position.z + "</posz>");
                            xml.Append("<rotx>" + stamp.rotation.x + "</rotx>");
                            xml.Append("<roty>" + stamp.rotation.y + "</roty>");
                            xml.Append("<rotz>" + stamp.rotation.z + "</rotz>");
                            xml.Append("<scalex>" + stamp.scale.x + "</scalex>");
                            xml.Append("<scaley>" + stamp.scale.y + "</scaley>");
                            xml.Append("<scalez>" + stamp.scale.z + "</scalez>");
                            xml.Append("<flippedhoriz>" + stamp.isFlippedH + "</flippedhoriz>");
                            xml.Append("<flippedvert>" + stamp.isFlippedV + "</flippedvert>");
                        xml.Append("</object>");
                        break;
                    case ePageObjectToolType.TEXT:
                        sTextField text = (sTextField)obj;
                        xml.Append("<object " +
                                   "id=\"" + text.id + "\" " +
                                   "type=\"" + text.type + "\">");
                            xml.Append("<contentpack>" + (int)text.contentPack + "</contentpack>");
                            // Only the text field goes through SecurityElement.Escape, which turns
                            // <, >, &, quotes and apostrophes into entities. Numbers and other
                            // fields are concatenated directly.
                            xml.Append("<text>" + System.Security.SecurityElement.Escape(text.text) + "</text>");
                            xml.Append("<font>" + text.fontIndex + "</font>");
                            xml.Append("<posx>" + text.position.x + "</posx>");
                            xml.Append("<posy>" + text.position.y + "</posy>");
                            xml.Append("<posz>" + text.position.z + "</posz>");
                            xml.Append("<rotx>" + text.rotation.x + "</rotx>");
                            xml.Append("<roty>" + text.rotation.y + "</roty>");
                            xml.Append("<rotz>" + text.rotation.z + "</rotz>");
                            xml.Append("<scalex>" + text.scale.x + "</scalex>");
                            xml.Append("<scaley>" + text.scale.y + "</scaley>");
                            xml.Append("<scalez>" + text.scale.z + "</scalez>");
                            xml.Append("<colorr>" + text.color.r + "</colorr>");
                            xml.Append("<colorg>" + text.color.g + "</colorg>");
                            xml.Append("<colorb>" + text.color.b + "</colorb>");
                            xml.Append("<colora>" + text.color.a + "</colora>");
                        xml.Append("</object>");
                        break;
                    // An unrecognised object writes nothing, and the page still closes normally
                    // below.
                    default:
                        Debug.Log("Error: Object type not recognised!");
                        break;
                }
            }

            xml.Append("</page>");
        }

        xml.Append("</story>");

		return xml.ToString();
    }
}
