/*
 * Lets the user pick a one-to-five star rating with five toggle buttons and, on OK, stores it in
 * PlayerPrefs for a community search. Each UpdateStarN method sets the rating to N, turns the
 * first N toggles Active and leaves the rest Idle. The OK and Cancel coroutines wait 0.2 seconds,
 * write the search keys, notify the target, tell PopupManager the popup closed and dismiss it.
 */
using UnityEngine;
using System.Collections;


public class PopupRatingsSearchPanel : MonoBehaviour 
{
	public UIPanelManager popupPanelManager = null;
	public UIStateToggleBtn chkStar01 = null;
	public UIStateToggleBtn chkStar02 = null;
	public UIStateToggleBtn chkStar03 = null;
	public UIStateToggleBtn chkStar04 = null;
	public UIStateToggleBtn chkStar05 = null;
	
	protected IPopupPanel targetPanel = null;
	private bool isStartEventComplete = false;
	
	/// <summary>
	/// Always 1 to 5; OnEnable resets it to three stars.
	/// </summary>
	private int rating = 0;
	
	/// <summary>
	/// When true, OK and Cancel also choose the community search type; OnShowPanelEvent sets it on
	/// each showing.
	/// </summary>
	private bool isSearchMode = true;
	
	
	public void OnShowPanelEvent(IPopupPanel target, bool a_isSearchMode)
	{
		isSearchMode = a_isSearchMode;
		
		if (null != target)
		{
			targetPanel = target;
		}
		else
		{
			targetPanel = null;
		}
		
		popupPanelManager.BringIn(this.transform.parent.name);
	}
	
	public void OnOkEvent()
	{
		StartCoroutine("OkAndClose");
	}
	
	public void OnCancelEvent()
	{
		StartCoroutine("CancelAndClose");
	}
	
	void OnEnable()
	{
		if(isStartEventComplete)
		{
			UpdateStar03();
		}
	}
	
	void Start()
	{
		isStartEventComplete = true;
		// Calling OnEnable here covers the first activation, where Unity's own OnEnable ran before
		// Start and skipped the reset.
		OnEnable();
	}

	
	void UpdateStar01()
	{
		rating = 1;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Idle");
		chkStar03.SetToggleState("Idle");
		chkStar04.SetToggleState("Idle");
		chkStar05.SetToggleState("Idle");
	}
	
	
	void UpdateStar02()
	{
		rating = 2;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Active");
		chkStar03.SetToggleState("Idle");
		chkStar04.SetToggleState("Idle");
		chkStar05.SetToggleState("Idle");
	}
	
	
	void UpdateStar03()
	{
		rating = 3;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Active");
		chkStar03.SetToggleState("Active");
		chkStar04.SetToggleState("Idle");
		chkStar05.SetToggleState("Idle");
	}
	
	
	void UpdateStar04()
	{
		rating = 4;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Active");
		chkStar03.SetToggleState("Active");
		chkStar04.SetToggleState("Active");
		chkStar05.SetToggleState("Idle");
	}
	
	
	void UpdateStar05()
	{
		rating = 5;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Active");
		chkStar03.SetToggleState("Active");
		chkStar04.SetToggleState("Active");
		chkStar05.SetToggleState("Active");
	}

	
	IEnumerator OkAndClose()
	{
		yield return new WaitForSeconds(0.2f);
		
		// The gallery kind comes from NextPanelFunction: CommunityPicturesGallery selects the
		// picture search, and any other value selects the story search.
		if(isSearchMode)
		{
			if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.RATINGS_PICTURES);
			} else {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.RATINGS_STORIES);
			}
		}

		
		// The rating is written in both modes. Cancel never writes it, so any earlier value stays.
		PlayerPrefs.SetInt("CommunitySearchRating", rating);		

		if(null != targetPanel)
		{
			targetPanel.OnPopupOkEvent();
		}
		PopupManager.instance.PopupClosed();
		popupPanelManager.Dismiss();
	}
	
	IEnumerator CancelAndClose()
	{
		yield return new WaitForSeconds(0.2f);
		
		// Cancel in search mode falls back to the all-time top 20 for the same gallery kind.
		if(isSearchMode)
		{		
			if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.ALL_TIME_TOP_20_PICTURES);
			} else {
				PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.ALL_TIME_TOP_20_STORIES);
			}
		}

		if(null != targetPanel)
		{
			targetPanel.OnPopupCancelEvent();
		}
		PopupManager.instance.PopupClosed();
		popupPanelManager.Dismiss();
	}
}
