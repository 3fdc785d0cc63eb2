/*
 * Shows a popup that lists a story's authors under its title, credits the first author as creator,
 * and reports an OK press to the panel that opened it. OnShowPanelEvent fills the list and labels
 * and brings the popup in. OnOkEvent starts a coroutine that waits 0.2 seconds, calls the stored
 * target, tells PopupManager the popup closed and dismisses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupChainedStoryPanel : MonoBehaviour
{
	public UIPanelManager popupPanelManager = null;
	public UIButton btnOK = null;
	public UIScrollList listAuthors = null;
	public GameObject pfbListItem = null;
	public SpriteText lblTitle = null;
	public SpriteText lblCreator = null;
	
	private IPopupPanel targetPanel = null;
	private bool isStartEventComplete = false;

	
	public void OnShowPanelEvent(IPopupPanel target, string[] authors, string title)
	{
		if (null != target)
		{
			targetPanel = target;
		}
		else
		{
			targetPanel = null;
		}
		
		// Clearing first stops a second showing from adding to the previous authors.
		listAuthors.ClearList(true);
		UIListItem newListItem = null;
		foreach(string name in authors)
		{
			newListItem = (UIListItem)listAuthors.CreateItem(pfbListItem);
			newListItem.Text = name;
		}
		
		lblTitle.Text = title;
		// authors must hold at least one name, since the creator line reads index 0.
		lblCreator.Text = "by "+authors[0];
		
		popupPanelManager.BringIn(this.transform.parent.name);
	}
	
	public void OnOkEvent()
	{
		StartCoroutine("OkAndClose");
	}
	
	void OnEnable()
	{
		if(isStartEventComplete)
		{
		}
	}
	
	void Start()
	{
		isStartEventComplete = true;
	}
	
	void DelayedStart()
	{
		lblTitle.Text = TextManager.GetText("POPUP_TITLE_PREV_MONTH_SEARCH");
	}
	
	IEnumerator OkAndClose()
	{
		yield return new WaitForSeconds(0.2f);
		if(null != targetPanel)
		{
			targetPanel.OnPopupOkEvent();
		}
		PopupManager.instance.PopupClosed();
		popupPanelManager.Dismiss();
	}

}
