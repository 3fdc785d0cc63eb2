/*
 * Asks for a line of text in a popup and rejects it if the profanity filter flags it. Otherwise it
 * saves the text under a PlayerPrefs key before the base popup's delayed OK closes it.
 */
using UnityEngine;


public class PopupMessageFieldPanel : PopupMessagePanel
{
	public UITextField txtField = null;
	

	
	public void OnShowPanelEvent(IPopupPanel target, string message, string field)
	{
		if (null != target)
		{
			targetPanel = target;
		}
		if (string.Empty != message)
		{
			lblMessage01.Text = message;
		}
		else
		{
			lblMessage01.Text = string.Empty;
		}
		
		int historyIndex = 0;
		if (string.Empty != field)
		{
			// The history index is a throwaway local that the ref parameter requires.
			txtField.SetInputText(field, ref historyIndex);
		}
		else
		{
			txtField.Text = string.Empty;
		}
		
		lblMessage01.SetCharacterSize(40);
		
		popupPanelManager.BringIn(this.transform.parent.name);
	}
	
	public override void OnOkEvent()
	{
		// On a match the popup stays open with a smaller warning; nothing is saved and the target
		// is not notified.
		if(ProfanityFilter.instance.DoesStringContainBadWords(txtField.text))
		{
			lblMessage01.Text = TextManager.GetText("MSG_STORY_EDITOR_TALE_TITLE_PROFANITY");
			lblMessage01.SetCharacterSize(28);
			return;
		}

		PlayerPrefs.SetString("PopupMessageFieldText", txtField.Text);		
		base.OnOkEvent();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		if(isStartEventComplete)
		{
			txtField.SetFocusDelegate(OnTextFieldFocusedEvent);
		}
	}
	
	/// <summary>
	/// Runs once per enable. It clears the field on first focus, wiping any prefilled text, then
	/// unregisters itself.
	/// </summary>
	void OnTextFieldFocusedEvent(UITextField field)
	{
		field.Text = string.Empty;
		txtField.RemoveFocusDelegate(OnTextFieldFocusedEvent);
	}
}
