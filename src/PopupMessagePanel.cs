/*
 * Base message popup with up to three labels, an optional help title and OK, No and Cancel
 * buttons; it reports the choice to the IPopupPanel that opened it. A caller shows it through an
 * OnShowPanelEvent overload, which stores the target, resets the labels and brings the panel in by
 * its parent's name. Each button handler starts a coroutine that waits 0.2 seconds, calls the
 * matching target method, tells PopupManager the popup closed and dismisses it. Subclasses
 * override OnShowPanelEvent, OnOkEvent and OnEnable.
 */
using UnityEngine;
using System.Collections;


public class PopupMessagePanel : MonoBehaviour 
{
	public UIPanelManager popupPanelManager = null;
	public SpriteText lblTitleHelp = null;
	public SpriteText lblMessage01 = null;
	public SpriteText lblMessage02 = null;
	public SpriteText lblMessage03 = null;
	public UIButton btnOK = null;
	public UIButton btnCancel = null;
	public UIButton btnNo = null;
	public bool buttonsDisplayText = true;
	protected IPopupPanel targetPanel = null;
	protected bool isStartEventComplete = false;
	
	
	/// <summary>
	/// Must be called after OnShowPanelEvent, since every show overload hides the help title again.
	/// </summary>
	public void ShowHelpTitle()
	{
		if(null != lblTitleHelp)
		{
			lblTitleHelp.Hide(false);
		}
	}
	
	public void SetMessage(string message)
	{
		if(null != lblMessage01)
		{
			lblMessage01.Text = message;
		}
	}

	/// <summary>
	/// SetMessage02 and SetMessage03 must follow the two-argument or font-size show overloads,
	/// because those overloads blank both extra labels.
	/// </summary>
	public void SetMessage02(string message)
	{
		if(null != lblMessage02)
		{
			lblMessage02.Text = message;
		}
	}
	public void SetMessage03(string message)
	{
		if(null != lblMessage03)
		{
			lblMessage03.Text = message;
		}
	}
		
	public virtual void OnShowPanelEvent(IPopupPanel target, string message)
	{
		if (null != target)
		{
			targetPanel = target;
		}
		else
		{
			targetPanel = null;
		}
		if(null != lblTitleHelp)
		{
			lblTitleHelp.Hide(true);
		}
		// Each label is null-checked, so a prefab may leave any of them unassigned. A null message
		// is not equal to string.Empty and reaches the label unchanged.
		if(null != lblMessage01 )
		{
			if (string.Empty != message)
			{
				lblMessage01.Text = message;
			}
			else
			{
				lblMessage01.Text = string.Empty;
			}
			lblMessage01.SetCharacterSize(40);
		}
		if(null != lblMessage02)
		{
			lblMessage02.Text = string.Empty;
			lblMessage02.SetCharacterSize(28);
		}
		if(null != lblMessage03)
		{
			lblMessage03.Text = string.Empty;
			lblMessage03.SetCharacterSize(28);
		}
		popupPanelManager.BringIn(this.transform.parent.name);
	}
	
	/// <summary>
	/// Works like the two-argument overload, except that the first label gets the given size
	/// instead of 40.
	/// </summary>
	public void OnShowPanelEvent(IPopupPanel target, string message, float fontSize)
	{
		if (null != target)
		{
			targetPanel = target;
		}
		else
		{
			targetPanel = null;
		}
		
		if(null != lblTitleHelp)
		{
			lblTitleHelp.Hide(true);
		}
		
		
		if(null != lblMessage01)
		{
			lblMessage01.SetCharacterSize(fontSize);
			if (string.Empty != message)
			{
				lblMessage01.Text = message;
			}
			else
			{
				lblMessage01.Text = string.Empty;
			}
		}
		
		if(null != lblMessage02)
		{
			lblMessage02.Text = string.Empty;
			lblMessage02.SetCharacterSize(28);
		}
		if(null != lblMessage03)
		{
			lblMessage03.Text = string.Empty;
			lblMessage03.SetCharacterSize(28);
		}
		popupPanelManager.BringIn(this.transform.parent.name);
	}
	/// <summary>
	/// This overload sets no character sizes, so the labels keep whatever sizes the last show left.
	/// </summary>
	public virtual void OnShowPanelEvent(IPopupPanel target, string message01, string message02, string message03)
	{
		if (null != target)
		{
			targetPanel = target;
		}
		else
		{
			targetPanel = null;
		}
		if(null != lblTitleHelp)
		{
			lblTitleHelp.Hide(true);
		}
		if(null != lblMessage01 )
		{
			if ((string.Empty != message01))
			{
				lblMessage01.Text = message01;
			}
			else
			{
				lblMessage01.Text = string.Empty;
			}
		}
		if(null != lblMessage02)
		{
			if ((string.Empty != message02))
			{
				lblMessage02.Text = message02;
			}
			else
			{
				lblMessage02.Text = string.Empty;
			}
		}
		if(null != lblMessage03)
		{
			if((string.Empty != message03))
			{
				lblMessage03.Text = message03;
			}
			else
			{
				lblMessage03.Text = string.Empty;
			}
		}
		popupPanelManager.BringIn(this.transform.parent.name);
	}
	
	/// <summary>
	/// The coroutines are started by name, so the method names must stay exactly as written.
	/// </summary>
	public virtual void OnOkEvent()
	{
		StartCoroutine("OkAndClose");
	}
	
	public void OnNoEvent()
	{
		StartCoroutine("NoAndClose");
	}
	
	public void OnCancelEvent()
	{
		StartCoroutine("CancelAndClose");
	}
	
	void Start()
	{
		isStartEventComplete = true;
	}
	
	/// <summary>
	/// Captions are set only after Start has run. Unity calls OnEnable before Start on the first
	/// activation, so the first showing keeps the prefab's captions. OK reads Yes when a No button
	/// exists, otherwise OK.
	/// </summary>
	protected virtual void OnEnable()
	{
		if(isStartEventComplete)
		{
			if(buttonsDisplayText)
			{
				if(null != btnNo)
				{
					btnNo.Text = TextManager.GetText("POPUP_NO");
				}
				
				if(null != btnOK)
				{
					if(null != btnNo)
					{
						btnOK.Text	= TextManager.GetText("POPUP_YES");
					}
					else
					{
						btnOK.Text	= TextManager.GetText("POPUP_OK");
					}
				}
				
				if(null != btnCancel)
				{
					btnCancel.Text	= TextManager.GetText("POPUP_CANCEL");
				}
			}
		}
	}

	/// <summary>
	/// The target is notified before PopupManager is told and before the dismissal, so it acts
	/// while the popup is still up.
	/// </summary>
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
	
	IEnumerator NoAndClose()
	{
		yield return new WaitForSeconds(0.2f);
		if(null != targetPanel)
		{
			targetPanel.OnPopupNoEvent();
		}
		PopupManager.instance.PopupClosed();
		popupPanelManager.Dismiss();
	}
	
	IEnumerator CancelAndClose()
	{
		yield return new WaitForSeconds(0.2f);
		if(null != targetPanel)
		{
			targetPanel.OnPopupCancelEvent();
		}
		PopupManager.instance.PopupClosed();
		popupPanelManager.Dismiss();
	}
}
