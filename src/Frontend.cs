/*
 * Runs a small main menu as a state machine driven from OnGUI. In the main menu mode it draws
 * centred buttons, and four of them attach a page component to this GameObject, clear that
 * component's bPageComplete and switch mode. In each page mode nothing is drawn here: every OnGUI
 * pass only polls that page's bPageComplete, and once it is set the component is disabled and
 * destroyed and the menu returns. Each page field holds only the component from the latest press
 * of its button.
 */
using UnityEngine;

public class Frontend : MonoBehaviour 
{
	/// <summary>
	/// One mode per screen; each non-menu mode expects its matching page field to hold a live
	/// component.
	/// </summary>
	private enum ePageMode
	{
		MAINMENU,
		
		PAGE_REGISTRATION,	
		PAGE_LOGIN,	
		PAGE_MYONLINEPICTURES,
		PAGE_MYONLINESTORIES,
	}
	
	
	private WebRegistration		page_Registration;
	private WebLogin			page_Login;
	private DisplayPictures		page_MyOnlinePictures;
	private DisplayStories		page_MyOnlineStories;
	
	
	
	
	private bool	bIsLoggedIn;
	
	private ePageMode	PageMode;
	
	// Use this for initialization
	void Start () 
	{
		PageMode = ePageMode.MAINMENU;
		
		// Starts as true, so the four online buttons gated by GUI.enabled can be clicked from the
		// first frame.
		bIsLoggedIn = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnGUI()
	{
		switch(PageMode)
		{
			case ePageMode.MAINMENU:
				// Centres a 400x300 group: on an 800x600 screen its origin is (200,150), and the
				// button rects below are relative to that origin.
				GUI.BeginGroup(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 150, 400, 300 ));
				GUI.Box(new Rect(0, 0, 400, 300 ), "Main Menu");
				if(GUI.Button(new Rect(120, 40, 160, 30), "Register"))
				{
					// Adds the component by type name; the as cast leaves null if the added
					// component is not a WebRegistration. Clearing bPageComplete before the mode
					// switch keeps the next pass from closing the page at once.
					page_Registration = gameObject.AddComponent("WebRegistration") as WebRegistration;
					
					page_Registration.enabled = true;
					page_Registration.bPageComplete = false;
					
					PageMode = ePageMode.PAGE_REGISTRATION;
				}
				if(GUI.Button(new Rect(120, 80, 160, 30), "Login"))
				{
					page_Login = gameObject.AddComponent("WebLogin") as WebLogin;
					
					page_Login.enabled = true;
					page_Login.bPageComplete = false;
					
					PageMode = ePageMode.PAGE_LOGIN;
				}
				
				if(GUI.Button(new Rect(20, 160, 150, 30), "My Local Pictures"))
				{	
				}
				if(GUI.Button(new Rect(220, 160, 150, 30), "My Local Stories"))
				{	
				}
				
				
				// Greys out the online buttons when not logged in; it is reset at the end of the
				// group so later GUI drawing is not disabled too.
				GUI.enabled = bIsLoggedIn;
				if(GUI.Button(new Rect(20, 200, 150, 30), "My Online Pictures"))
				{
					page_MyOnlinePictures = gameObject.AddComponent("DisplayPictures") as DisplayPictures;
					
					page_MyOnlinePictures.enabled = true;
					page_MyOnlinePictures.bPageComplete = false;
					
					PageMode = ePageMode.PAGE_MYONLINEPICTURES;
				}
				
				if(GUI.Button(new Rect(220, 200, 150, 30), "My Online Stories"))
				{
					page_MyOnlineStories = gameObject.AddComponent("DisplayStories") as DisplayStories;
					
					page_MyOnlineStories.enabled = true;
					page_MyOnlineStories.bPageComplete = false;
					
					PageMode = ePageMode.PAGE_MYONLINESTORIES;
				}
				
				if(GUI.Button(new Rect(20, 240, 150, 30), "Community Pictures"))
				{	
				}
				if(GUI.Button(new Rect(220, 240, 150, 30), "Community Stories"))
				{	
				}
			
				GUI.enabled = true;
				
				
				GUI.EndGroup();
				break;
				
			case ePageMode.PAGE_REGISTRATION:
				// Polled on every OnGUI call; this mode ends only once the page component sets
				// bPageComplete.
				if (page_Registration.bPageComplete)
				{
					Debug.Log("REGISTRATION COMPLETE");
					page_Registration.enabled = false;
					Destroy(page_Registration);
					PageMode = ePageMode.MAINMENU;
				}
				break;
				
			case ePageMode.PAGE_LOGIN:
				if (page_Login.bPageComplete)
				{
					Debug.Log("LOGIN COMPLETE");
					page_Login.enabled = false;
					Destroy(page_Login);
					PageMode = ePageMode.MAINMENU;
				}
				break;
				
			case ePageMode.PAGE_MYONLINEPICTURES:
				if (page_MyOnlinePictures.bPageComplete)
				{
					page_MyOnlinePictures.enabled = false;
					Destroy(page_MyOnlinePictures);
					PageMode = ePageMode.MAINMENU;
				}
				break;
				
			case ePageMode.PAGE_MYONLINESTORIES:
				if (page_MyOnlineStories.bPageComplete)
				{
					page_MyOnlineStories.enabled = false;
					Destroy(page_MyOnlineStories);
					PageMode = ePageMode.MAINMENU;
				}
				break;
		}
	}
}
