/*
 * Builds a scroll list of past months, lets the user pick one, and on OK stores that month and
 * year in PlayerPrefs for a community search before notifying the target. Start schedules
 * DelayedStart after 0.1 seconds to fill the list. Each item carries an index in Data, which
 * OnMonthSelectEvent turns back into a zero-based month and a year. OK refuses to close while no
 * month is chosen; Cancel switches the search to view all.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Picks a past month for a picture or story search, from December 2011 up to last month.
/// </summary>
public class PopupSearchPrevMonthPanel : MonoBehaviour 
{
	public UIPanelManager popupPanelManager = null;
	public UIButton btnOK = null;
	public UIButton btnCancel = null;
	public UIScrollList listDates = null;
	public GameObject pfbListItem = null;
	public SpriteText lblSearchDate = null;
	public SpriteText lblTitle = null;

	protected IPopupPanel targetPanel = null;
	protected bool isStartEventComplete = false;
	
	private List<string> dates = null;
	/// <summary>
	/// -1 means no month is chosen. OnEnable resets both fields to -1 and OnMonthSelectEvent sets
	/// them, but DelayedStart also leaves today's month and year in them.
	/// </summary>
	private int currentMonth = -1;
	private int currentYear = -1;

	
	
	public void OnShowPanelEvent(IPopupPanel target)
	{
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
			lblSearchDate.Text = string.Empty;;
			currentMonth = currentYear = -1;
		}
	}
	
	void Start()
	{
		isStartEventComplete = true;
		lblSearchDate.Text = string.Empty;
		Invoke("DelayedStart", 0.1f);
	}
	
	void DelayedStart()
	{
		lblTitle.Text = TextManager.GetText("POPUP_TITLE_PREV_MONTH_SEARCH");
		UIListItem newListItem = null;
		if(null != dates)
		{
			dates.Clear();
		}

		// Twelve localized month names, index 0 for January to 11 for December. OnMonthSelectEvent
		// looks the names up again rather than reading this list.
		dates = new List<string>(12);
		dates.Add(TextManager.GetText("JANUARY"));
		dates.Add(TextManager.GetText("FEBRUARY"));
		dates.Add(TextManager.GetText("MARCH"));
		dates.Add(TextManager.GetText("APRIL"));
		dates.Add(TextManager.GetText("MAY"));
		dates.Add(TextManager.GetText("JUNE"));
		dates.Add(TextManager.GetText("JULY"));
		dates.Add(TextManager.GetText("AUGUST"));
		dates.Add(TextManager.GetText("SEPTEMBER"));
		dates.Add(TextManager.GetText("OCTOBER"));
		dates.Add(TextManager.GetText("NOVEMBER"));
		dates.Add(TextManager.GetText("DECEMBER"));
		// get the current  month and year
		DateTime now = System.DateTime.Today;
		// Zero-based, as the list loop compares it with a zero-based index.
		currentMonth = now.Month - 1;
		currentYear = now.Year;
		
		listDates.ClearList(true);
		newListItem = (UIListItem)listDates.CreateItem(pfbListItem);
		
		// The first item is always December 2011 with Data 0, added outside the year loop.
		newListItem.Text  = dates[11] + " 2011";
		newListItem.Data = 0;
		
		// With a current year of 2013 this is 2, so 2012 is listed in full and 2013 up to the
		// month before this one. In 2011 the loop does not run and only December 2011 is listed.
		// In January the final year adds no months.
		int yearsSinceEnforcement = currentYear - 2011;
		for(int i = 0; i < yearsSinceEnforcement; i++)
		{
			for(int j =0; j < dates.Count; j++)
			{
				// In the final year it stops before the zero-based index equal to this month; in
				// March, 2, it stops after March's predecessor, listing January and February.
				if((i == yearsSinceEnforcement - 1) && (j == currentMonth))
				{
					return; // we can't have months whic are in the future!
				}				

				newListItem = (UIListItem)listDates.CreateItem(pfbListItem);
				newListItem.Text  = dates[j] + " " + (i + 2012);
				// For March 2013, i is 1 and j is 2, giving 12 + 2 + 1 = 15.
				newListItem.Data = i*12 + j + 1; // the first is a dummy, so the index has to be offset by 1
			}
		}
	}
	
	void OnMonthSelectEvent()
	{
		// Each list item's Data holds an int, so the selection is unboxed back from it.
		int index = (int)listDates.SelectedItem.Data;
		if(0 == index)
		{
			lblSearchDate.Text = TextManager.GetText("DECEMBER") + " " + 2011;
			currentMonth = 11;
			currentYear = 2011;
		}
		else
		{
			// Removing the offset: Data 15 becomes 14, so the month is 14 % 12 = 2 (March) and the
			// year is 2012 + 14 / 12 = 2013.
			index--;
			currentMonth = index%12;
			currentYear = 2012 + index/12;
			
			switch(currentMonth)
			{
				case 0:
				{
					lblSearchDate.Text = TextManager.GetText("JANUARY") + " " + currentYear;
					break;
				}
				case 1:
				{
					lblSearchDate.Text = TextManager.GetText("FEBRUARY") + " " + currentYear;
					break;
				}
				case 2:
				{
					lblSearchDate.Text = TextManager.GetText("MARCH") + " " + currentYear;
					break;
				}
				case 3:
				{
					lblSearchDate.Text = TextManager.GetText("APRIL") + " " + currentYear;
					break;
				}
				case 4:
				{
					lblSearchDate.Text = TextManager.GetText("MAY") + " " + currentYear;
					break;
				}
				case 5:
				{
					lblSearchDate.Text = TextManager.GetText("JUNE") + " " + currentYear;
					break;
				}
				case 6:
				{
					lblSearchDate.Text = TextManager.GetText("JULY") + " " + currentYear;
					break;
				}
				case 7:
				{
					lblSearchDate.Text = TextManager.GetText("AUGUST") + " " + currentYear;
					break;
				}
				case 8:
				{
					lblSearchDate.Text = TextManager.GetText("SEPTEMBER") + " " + currentYear;
					break;
				}	
				case 9:
				{
					lblSearchDate.Text = TextManager.GetText("OCTOBER") + " " + currentYear;
					break;
				}	
				case 10:
				{
					lblSearchDate.Text = TextManager.GetText("NOVEMBER") + " " + currentYear;
					break;
				}
				case 11:
				{
					lblSearchDate.Text = TextManager.GetText("DECEMBER") + " " + currentYear;
					break;
				}				
			}			
		}
	}
	
	IEnumerator OkAndClose()
	{
		yield return new WaitForSeconds(0.2f);
		
		// With no month chosen, the popup stays open and shows a fixed English prompt; the target
		// is not notified.
		if(-1 == currentMonth || -1 == currentYear)
		{
			lblSearchDate.Text = "No date selected!";
			yield break;
		}
		
		// The picture or story search is chosen by whether NextPanelFunction is
		// CommunityPicturesGallery.
		PlayerPrefs.SetInt("CurrentCommunitySearch", PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery" ? (int)eCommunitySearch.ANY_MONTHS_TOP_20_PICTURES : (int)eCommunitySearch.ANY_MONTHS_TOP_20_STORIES);
		// The stored month is zero-based: 0 for January, 11 for December.
		PlayerPrefs.SetInt("CommunitySearchMonth", currentMonth);
		PlayerPrefs.SetInt("CommunitySearchYear", currentYear);		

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
		
		// Cancel sets the "show all" search of the screen.
		PlayerPrefs.SetInt("CurrentCommunitySearch", PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery" ? (int)eCommunitySearch.VIEW_ALL_PICTURES : (int)eCommunitySearch.VIEW_ALL_STORIES);
		
		if(null != targetPanel)
		{
			targetPanel.OnPopupCancelEvent();
		}
		PopupManager.instance.PopupClosed();
		popupPanelManager.Dismiss();
	}
}
