/*
 * Lists the stored profile's online stories, requested with getchainstories=0, one record at a
 * time. Start begins the web request, Update polls it until it completes, and OnGUI then shows the
 * current story's fields with Prev, Next and Back buttons; unlike the pictures page, nothing is
 * downloaded after the list arrives.
 */
using UnityEngine;

public class DisplayStories : MonoBehaviour
{
	public bool			bPageComplete = false;	// When true, exit this page
	
	private FSItemList	ItemList 	= null;	// List of fractals that we received from the server
	private ePageMode	PageMode	= ePageMode.INIT;
	private int			CurIndex	= 0;
	
	private enum ePageMode
	{
		INIT = 0,
		GETTING_LIST,
		DISPLAY_LIST,
	};
	
	void Start ()
	{
		PageMode = ePageMode.INIT;
		bPageComplete = false;
		
		PageMode = ePageMode.GETTING_LIST;
		ItemList = new FSItemList();
		
		ItemList.StartLoad_Web_MyStories(false);
		
		CurIndex = 0;
	}
	
	void Update ()
	{
		switch ( PageMode)
		{
			case ePageMode.GETTING_LIST:
			{
				ItemList.UpdateLoad();
				// Also reached when the request failed; the list is then empty and the page shows
				// zero stories.
				if ( ItemList.IsLoadComplete() )
				{
					PageMode = ePageMode.DISPLAY_LIST;
				}
				break;
			}
			case ePageMode.DISPLAY_LIST:
			{
				// Nothing is polled once the list is in, since this page starts no further
				// request.
				break;
			}
		}
	}
	
	void OnGUI()
	{
		switch ( PageMode)
		{	
			case ePageMode.GETTING_LIST:
			{
				GUI.BeginGroup( new Rect( (Screen.width / 2) - 150, (Screen.height / 2) - 30, 300, 60));	// 300 x  60
				GUI.Box( new Rect(0, 0, 300, 200), "Retrieving 'My Online Stories'" ); // 300 x 200
				
				GUI.EndGroup();
				break;
			}
			case ePageMode.DISPLAY_LIST:
			{
				GUI.BeginGroup( new Rect( (Screen.width / 2) - 150, (Screen.height / 2) - 150, 300, 300));	// 300 x 300
				GUI.Box( new Rect(0, 0, 300, 300), "My Online Stories" ); // 300 x 300
				
				GUI.Label( new Rect(10, 30, 100, 20), "Num Stories: " + ItemList.GetNumItems());
				// Guards against an empty list, where index 0 is not valid and no fields are
				// drawn.
				if ( ItemList.IsItemIndexValid( CurIndex) )
				{
					FSItem item = ( FSItem)ItemList.GetItem( CurIndex);
					
					GUI.Label( new Rect(10, 50, 300, 20), "Item: " + (CurIndex+1));
					GUI.Label( new Rect(10, 65, 300, 20), "guid: " + item.guid);
					GUI.Label( new Rect(10, 80, 300, 20), "orig_guid: " + item.orig_guid);
					GUI.Label( new Rect(10, 95, 300, 20), "name: " + item.name);
					GUI.Label( new Rect(10, 110, 300, 20), "author_email: " + item.author_email);
					GUI.Label( new Rect(10, 125, 300, 20), "date_uploaded: " + item.date_uploaded);
					GUI.Label( new Rect(10, 140, 300, 20), "is_public: " + item.is_public);
					GUI.Label( new Rect(10, 155, 300, 20), "is_vetted: " + item.is_vetted);
					GUI.Label( new Rect(10, 170, 300, 20), "num_downloads: " + item.num_downloads);
					GUI.Label( new Rect(10, 185, 300, 20), "currating_quality: " + item.currating_quality);
					GUI.Label( new Rect(10, 200, 300, 20), "num_ratings: " + item.num_ratings);
				}
				
				
				if (GUI.Button(new Rect(20, 260, 80, 30), "Prev"))
				{
					if ( CurIndex > 0)
					{
						CurIndex--;
					}
				}
				if (GUI.Button(new Rect(100, 260, 80, 30), "Next"))
				{
					// Keeps the index at or below the last item; the Prev check keeps it at or
					// above 0.
					if ( CurIndex < ( ItemList.GetNumItems() - 1))
					{
						CurIndex++;
					}
				}
				if (GUI.Button(new Rect(200, 260, 80, 30), "Back"))
				{
					// Only sets the flag; this component does not leave the page itself.
					bPageComplete = true;
				}
				
				GUI.EndGroup();
				break;
			}
		}
	}
}
