/*
 * Popup for choosing a star rating from one to five for a community search, titled as a difficulty
 * or ratings search. Star callbacks set rating and light that many toggles; OK and Cancel each run
 * a coroutine that waits 0.2 seconds, writes the search choice to PlayerPrefs, notifies the target
 * panel and PopupManager, and dismisses the popup.
 */
using UnityEngine;
using System.Collections;

public class PopupSearchRatingsPanel : MonoBehaviour
{
	 
	public UIPanelManager popupPanelManager;
	
	public UIStateToggleBtn chkStar01;
	
	public UIStateToggleBtn chkStar02;
	
	public UIStateToggleBtn chkStar03;
	
	public UIStateToggleBtn chkStar04;
	
	public UIStateToggleBtn chkStar05;
	
	public SpriteText lblTitle;
	
	
	protected IPopupPanel targetPanel;
	
	
	private bool isStartEventComplete;
	
	private int rating;
	
	/// <summary>
	/// Only chooses the title text; it does not change the stored search.
	/// </summary>
	private bool isDifficultySearchActive;
	
	
	public void OnShowPanelEvent (IPopupPanel target, bool treatRatingsAsDifficulty)
	{
		// store an object reference for the target panel that requests this popup
	    if (target != null)
		{
			targetPanel = target;
		}
	    else
		{
			targetPanel = null;
		}
		
		isDifficultySearchActive = treatRatingsAsDifficulty;
		
	    popupPanelManager.BringIn(transform.parent.name);
	}
	

	public void OnOkEvent ()
	{
		StartCoroutine("OkAndClose");
	}
	

	public void OnCancelEvent ()
	{
		StartCoroutine("CancelAndClose");

	}
	

	private void OnEnable ()
	{
		if (isStartEventComplete)
		{
			if (isDifficultySearchActive)
			{
				lblTitle.Text = TextManager.GetText("POPUP_TITLE_SEARCH_DIFFICULTY");
			}
			else
			{
				lblTitle.Text = TextManager.GetText("POPUP_TITLE_SEARCH_RATINGS");
			}
				
			// Every showing starts at three stars, so an earlier choice is not kept.
			UpdateStar03();
		}
		
	}
	
	
	private void Start ()
	{
		isStartEventComplete = true;
		// Unity runs the first OnEnable before Start, while the flag is still false, so Start
		// calls it again to set the title and default rating.
		OnEnable();
	}
	
	
	private void UpdateStar01 ()
	{
		// Each UpdateStar method sets rating to its number and marks stars up to that number
		// Active and the rest Idle; e.g. UpdateStar02 lights stars one and two.
		rating = 1;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Idle");
		chkStar03.SetToggleState("Idle");
		chkStar04.SetToggleState("Idle");
		chkStar05.SetToggleState("Idle");
	}
	
	
	private void UpdateStar02 ()
	{
		rating = 2;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Active");
		chkStar03.SetToggleState("Idle");
		chkStar04.SetToggleState("Idle");
		chkStar05.SetToggleState("Idle");
	}
	
	
	private void UpdateStar03 ()
	{
		rating = 3;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Active");
		chkStar03.SetToggleState("Active");
		chkStar04.SetToggleState("Idle");
		chkStar05.SetToggleState("Idle");
	}
	
	
	private void UpdateStar04 ()
	{
		rating = 4;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Active");
		chkStar03.SetToggleState("Active");
		chkStar04.SetToggleState("Active");
		chkStar05.SetToggleState("Idle");
	}
	
	
	private void UpdateStar05 ()
	{
		rating = 5;
		chkStar01.SetToggleState("Active");
		chkStar02.SetToggleState("Active");
		chkStar03.SetToggleState("Active");
		chkStar04.SetToggleState("Active");
		chkStar05.SetToggleState("Active");
	}
	
	
	private System.Collections.IEnumerator OkAndClose ()
	{
		yield return new WaitForSeconds(0.2f);
			
		// CommunityPicturesGallery as NextPanelFunction gives RATINGS_PICTURES and any other value
		// RATINGS_STORIES; the rating is stored alongside it.
		PlayerPrefs.SetInt("CurrentCommunitySearch", (int)(PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery" ? eCommunitySearch.RATINGS_PICTURES : eCommunitySearch.RATINGS_STORIES));
		PlayerPrefs.SetInt("CommunitySearchRating", rating);
		
		if (targetPanel != null)
			targetPanel.OnPopupOkEvent();
		
		PopupManager.instance.PopupClosed();
		
		popupPanelManager.Dismiss();
	}
	
	
	private System.Collections.IEnumerator CancelAndClose ()
	{
		yield return new WaitForSeconds(0.2f);
			
		// Cancel falls back to the all-time top 20 search for pictures or stories and leaves
		// CommunitySearchRating unchanged.
		PlayerPrefs.SetInt("CurrentCommunitySearch", (int)(PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery" ? eCommunitySearch.ALL_TIME_TOP_20_PICTURES : eCommunitySearch.ALL_TIME_TOP_20_STORIES));
		
		if (targetPanel != null)
			targetPanel.OnPopupCancelEvent();
		
		PopupManager.instance.PopupClosed();
		
		popupPanelManager.Dismiss();
	}
		
}
