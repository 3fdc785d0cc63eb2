/*
 * Shows the stored profile's online pictures one at a time in an immediate-mode GUI window. Start
 * creates an FSItemList and begins the web request, and Update polls it every frame. Once the list
 * arrives, Update hands it to the ThumbnailRenderer on the Main Camera and starts downloading the
 * first picture. OnGUI draws a waiting box while loading, then the current item's fields with
 * Prev, Next and Back buttons; Back only sets bPageComplete.
 */
using UnityEngine;

public class DisplayPictures : MonoBehaviour
{
	public bool			bPageComplete = false;	// When true, exit this page
	
	private FSItemList	ItemList 	= null;	// List of fractals that we received from the server
	private ePageMode	PageMode	= ePageMode.INIT;
	/// <summary>
	/// Zero-based position of the shown item; the label adds one, so index 0 reads Item: 1.
	/// </summary>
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
		
		// Requests the user's own pictures; the list loads over later frames through UpdateLoad.
		ItemList.StartLoad_Web_MyPictures();

		CurIndex = 0;
	}

	void Update ()
	{
		switch ( PageMode)
		{
			case ePageMode.GETTING_LIST:
			{
				ItemList.UpdateLoad();
				// IsLoadComplete is also true after a failed request; the list is then empty, so
				// the page shows zero pictures and the download below does nothing.
				if ( ItemList.IsLoadComplete() )
				{
					PageMode = ePageMode.DISPLAY_LIST;
					
					GameObject camera_object      = GameObject.Find( "Main Camera");
					ThumbnailRenderer thumb_rend = ( ThumbnailRenderer)camera_object.GetComponent( "ThumbnailRenderer");
					thumb_rend.SetItemList( ItemList);
					// Accepted because UpdateLoad has just returned the list to IDLING; picture 0
					// then downloads over the next frames through the DISPLAY_LIST polling.
					ItemList.StartDownload_Picture( 0);
				}
				break;
			}
			case ePageMode.DISPLAY_LIST:
			{
				ItemList.UpdateLoad();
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
				// Centres a 300 by 60 group: on a 1024 by 768 screen it starts at 362, 354, and
				// the 200-high box is clipped to the group's 60 pixels.
				GUI.BeginGroup( new Rect( (Screen.width / 2) - 150, (Screen.height / 2) - 30, 300, 60));	// 300 x  60
				GUI.Box( new Rect(0, 0, 300, 200), "Retrieving 'My Online Pictures'" ); // 300 x 200

				GUI.EndGroup();
				break;
			}
			case ePageMode.DISPLAY_LIST:
			{
				GUI.BeginGroup( new Rect( (Screen.width / 2) - 150, (Screen.height / 2) - 150, 300, 300));	// 300 x 300
				GUI.Box( new Rect(0, 0, 300, 300), "My Online Pictures" ); // 300 x 300

				GUI.Label( new Rect(10, 30, 100, 20), "Num Pictures: " + ItemList.GetNumItems());
				if ( ItemList.IsItemIndexValid( CurIndex) )
				{
					FSItem item = ItemList.GetItem( CurIndex);
					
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
					// With no items the bound is -1, so Next never moves the index.
					if ( CurIndex < ( ItemList.GetNumItems() - 1))
					{
						CurIndex++;
					}
				}
				if (GUI.Button(new Rect(200, 260, 80, 30), "Back"))
				{
					bPageComplete = true;
				}
				GUI.EndGroup();
				break;
			}
		}
	}
}
