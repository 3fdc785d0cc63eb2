/*
 * Shows a purchase confirmation message with OK, Cancel and optional No buttons, and passes the
 * choice to the panel that opened it. Each handler notifies the target at once; only the dismissal
 * is delayed, through an Invoke of DelayedClose. PopupManager is never told that this popup
 * closed.
 */
using UnityEngine;


public class PopupMessageBuyPanel : MonoBehaviour 
{
	public UIPanelManager popupPanelManager = null;
	public SpriteText lblMessage = null;
	public UIButton btnOK = null;
	public UIButton btnCancel = null;
	public UIButton btnNo = null;
	public bool buttonsDisplayText = true;

	protected IPopupPanel targetPanel = null;
	protected bool isStartEventComplete = false;

	
	public void SetMessage(string message)
	{
		lblMessage.Text = message;
	}
	
	public void OnShowPanelEvent(IPopupPanel target, string message)
	{
		if (null != target)
		{
			targetPanel = target;
		}
		else
		{
			targetPanel = null;
		}
		// A null message is not equal to string.Empty, so it reaches the label as is; only the
		// empty string gets the fallback text.
		if (string.Empty != message)
		{
		lblMessage.Text = message;
		}
		else
		{
			lblMessage.Text = "Message Unknown";
		}
		
		popupPanelManager.BringIn(this.transform.parent.name);
	}
	
	public void OnOkEvent()
	{
		// The OK button closes after 0.25 seconds, while the parameterless OnDelayedOkEvent waits
		// 1.5.
		OnDelayedOkEvent(0.25f);
	}
	
	/// <summary>
	/// These handlers call targetPanel without a null check, so the popup must be shown with a
	/// non-null target. No dismisses at once; Cancel dismisses after 0.2 seconds.
	/// </summary>
	public void OnNoEvent()
	{
		targetPanel.OnPopupNoEvent();
		popupPanelManager.Dismiss();
	}
	
	public void OnCancelEvent()
	{
		targetPanel.OnPopupCancelEvent();
		Invoke("DelayedClose", 0.2f);
	}
	
	public void OnDelayedOkEvent()
	{
		targetPanel.OnPopupOkEvent();	
		Invoke("DelayedClose", 1.5f);
	}
	
	public void OnDelayedOkEvent(float delayBy)
	{
		targetPanel.OnPopupOkEvent();	
		Invoke("DelayedClose", delayBy);
	}
	
	void DelayedClose()
	{
		popupPanelManager.Dismiss();
	}

	void Start()
	{
		if(buttonsDisplayText)
		{
			if(null != btnNo)
			{
				btnNo.Text = TextManager.GetText("PAINT_NO"); 
			}
			
			if(null != btnCancel)
			{
				btnCancel.Text = TextManager.GetText("MENU_BTN_CANCEL"); 
			}
		}
		
		// The OK caption is set whether or not buttonsDisplayText is on: Yes when a No button
		// exists, otherwise Buy.
		if(null != btnOK)
		{
			if(null != btnNo)
			{
				btnOK.Text	= TextManager.GetText("PAINT_YES");
			}
			else
			{
				btnOK.Text	= TextManager.GetText("MENU_BTN_BUY");
			}
		}
		

		
		// Because this clears the label, any text that OnShowPanelEvent set before this
		// component's Start ran is lost.
		lblMessage.Text = string.Empty;
		isStartEventComplete = true;
	}
	
	void OnEnable()
	{
		if(isStartEventComplete)
		{

		}
		
	}
}
