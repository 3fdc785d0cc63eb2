/*
 * Popup that collects a comment for a Facebook post and reports the outcome to the panel that
 * opened it. Each showing after Start refills the title and text field with localized defaults;
 * saving checks for empty and profane text, stores the comment on PaintAppManager, notifies the
 * target and dismisses after 0.2 seconds, as closing does.
 */
using UnityEngine;

public class PopupFacebookPanel : MonoBehaviour
{
	 
	public UIPanelManager popupPanelManager;
	
	public SpriteText title;
	
	public UITextField scriptTextField;
	
		
	protected IPopupPanel targetPanel;
	
	
	private bool isStartEventComplete;
	
	public string Comment{
		get{ return scriptTextField.Text; }
		set{ scriptTextField.Text = value; }
	}
	

	
	
	public void OnShowPanelEvent (IPopupPanel target)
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
		
	    popupPanelManager.BringIn(transform.parent.name);

	}
		
	
	private void OnEnable ()
	{
		// Skipped on the first enable, which Unity runs before Start sets the flag.
		if (isStartEventComplete)
		{
			title.Text = TextManager.GetText("MSG_POPUP_FACEBOOK_TITLE");
			scriptTextField.Text = TextManager.GetText("MSG_POPUP_FACEBOOK_TEXTFIELD");
		}
	}
	
	
	private void Start ()
	{
		isStartEventComplete = true;
	}
	
	
	private void OnCloseAndSaveEvent ()
	{
		if (string.Empty == Comment || string.Empty == Comment)
		{
			return;
		}
		
		// Profane text turns the title into a warning and leaves the popup open for editing.
		if (ProfanityFilter.instance.DoesStringContainBadWords(Comment))
		{
			title.Text = TextManager.GetText("MSG_POPUP_FACEBOOK_TITLE_PROFANTY");
			return;
		}
		
		PaintAppManager.instance.LastFacebookComment = scriptTextField.Text;
		
		// targetPanel may be null when shown with a null target; this call and the one in
		// OnCloseEvent check it.
		if (targetPanel != null)
			targetPanel.OnPopupOkEvent();
			
		Invoke("ExitPanel", 0.2f);
	}
	

	
	private void OnCloseEvent ()
	{
		if (targetPanel != null)
			targetPanel.OnPopupCancelEvent();
		
		Invoke("ExitPanel", 0.2f);
	}
	
	
	private void ExitPanel ()
	{
		popupPanelManager.Dismiss();
	}
}
