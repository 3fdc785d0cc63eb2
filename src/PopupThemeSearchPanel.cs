/*
 * Lists seven content-pack themes and, when one is picked, records its label as the theme to
 * search on; OK then switches the community search to themed pictures. Start builds the list once,
 * and each item holds its eContentPack in Data. OnEnable only clears the shown selection. Both OK
 * and Cancel wait 0.2 seconds, write the search type, notify the target, tell PopupManager the
 * popup closed and dismiss it.
 */
using UnityEngine;
using System.Collections;


public class PopupThemeSearchPanel : MonoBehaviour 
{
	public UIPanelManager popupPanelManager = null;
	public UIScrollList listThemes = null;
	public GameObject pfbListItem = null;
	public SpriteText lblSearchTheme = null;
	public SpriteText lblTitle = null;
	
	protected IPopupPanel targetPanel = null;
	protected bool isStartEventComplete = false;
	protected eContentPack lastSelectedTheme;
	
	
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
		// Only the label is cleared on re-enable; the list built in Start and any stored theme key
		// remain.
		if(isStartEventComplete)
		{
			lblSearchTheme.Text = string.Empty;
		}
	}
	
	/// <summary>
	/// Items are created only here, so they exist once for the life of the component, with names
	/// localized at that moment.
	/// </summary>
	void Start()
	{
		isStartEventComplete = true;
		lblTitle.Text = TextManager.GetText("POPUP_TITLE_THEMED_SEARCH");
		lblSearchTheme.Text = string.Empty;
		
		UIListItem newListItem = null;
		
		newListItem = (UIListItem)listThemes.CreateItem(pfbListItem);
		newListItem.Text = TextManager.GetText("THEME_GOODIES");
		newListItem.Data = eContentPack.GENERIC;
		
		newListItem = (UIListItem)listThemes.CreateItem(pfbListItem);
		newListItem.Text = TextManager.GetText("THEME_NUMBERJACKS");
		newListItem.Data = eContentPack.NUMBERJACKS;
		
		newListItem = (UIListItem)listThemes.CreateItem(pfbListItem);
		newListItem.Text = TextManager.GetText("THEME_LAZYTOWN");
		newListItem.Data = eContentPack.LAZYTOWN;
		
		newListItem = (UIListItem)listThemes.CreateItem(pfbListItem);
		newListItem.Text = TextManager.GetText("THEME_FARMYARD");
		newListItem.Data = eContentPack.FARMYARD;
		
		newListItem = (UIListItem)listThemes.CreateItem(pfbListItem);
		newListItem.Text = TextManager.GetText("THEME_KNIGHTSANDCASTLES");
		newListItem.Data = eContentPack.KNIGHTS_CASTLES;
		
		newListItem = (UIListItem)listThemes.CreateItem(pfbListItem);
		newListItem.Text = TextManager.GetText("THEME_SEASCAPE");
		newListItem.Data = eContentPack.SEASCAPE;
		
		newListItem = (UIListItem)listThemes.CreateItem(pfbListItem);
		newListItem.Text = TextManager.GetText("THEME_SPACE");
		newListItem.Data = eContentPack.SPACE;
	}
	
	void OnThemeSelectEvent()
	{
		lblSearchTheme.Text = listThemes.SelectedItem.Text;
		lastSelectedTheme = (eContentPack)listThemes.SelectedItem.Data;
		// The theme key is written on selection, not on OK, and holds the localized display text
		// rather than the enum value. It stays written even if the user then cancels.
		PlayerPrefs.SetString("CurrentThemeSearch", listThemes.SelectedItem.Text);
	}

	IEnumerator OkAndClose()
	{
		yield return new WaitForSeconds(0.2f);
		
		// OK sets THEMED_PICTURES even if no theme was ever picked, leaving an older theme key in force.
		PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.THEMED_PICTURES);
		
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
		
		// Cancel falls back to the all-time top 20: pictures when NextPanelFunction is
		// CommunityPicturesGallery, stories otherwise.
		if (PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery") {
			PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.ALL_TIME_TOP_20_PICTURES);
		} else {
			PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.ALL_TIME_TOP_20_STORIES);
		}

		if(null != targetPanel)
		{
			targetPanel.OnPopupCancelEvent();
		}
		PopupManager.instance.PopupClosed();
		popupPanelManager.Dismiss();
	}
}
