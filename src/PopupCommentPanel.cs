/*
 * Popup for entering comment text that rejects profane input and stores accepted text in
 * PlayerPrefs under PopupCommentText before the base OK handling runs.
 */
using UnityEngine;

public class PopupCommentPanel : PopupMessagePanel
{
	public UITextField txtField;
	
	
	public void OnShowPanelEvent (IPopupPanel target)
	{
	    // A null target keeps the previously stored target panel.
	    if (target != null)
			targetPanel = target;
		
	    txtField.Text = string.Empty;

		lblMessage01.SetCharacterSize(32);
		lblMessage01.Text = TextManager.GetText("LABEL_ADD_TEXT");

	    popupPanelManager.BringIn(transform.parent.name);

	}
	
	
	public void OnShowPanelEvent (IPopupPanel target, string text)
	{
	    if (target != null)
			targetPanel = target;
		
	    txtField.Text = text;

		lblMessage01.SetCharacterSize(32);
		lblMessage01.Text = TextManager.GetText("LABEL_ADD_TEXT");

	    popupPanelManager.BringIn(transform.parent.name);

	}
	
	
	public override void OnOkEvent ()
	{
		// On profanity the popup stays open with a warning at a smaller character size; showing it
		// again restores size 32.
		if (ProfanityFilter.instance.DoesStringContainBadWords(txtField.text))
		{
			lblMessage01.Text = TextManager.GetText("MSG_NO_PROFANITY");
			lblMessage01.SetCharacterSize(24);
			return;
		}
		
		PlayerPrefs.SetString("PopupCommentText", txtField.Text);
		
		base.OnOkEvent ();
	}
}
