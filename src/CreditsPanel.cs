/*
 * Shows the credits as a scrolling list, creating one list item for each line of the MENU_CREDITS
 * text, and shows a swipe hint when the GUI is in help mode.
 */
using UnityEngine;

public class CreditsPanel : GUIBasePanel
{
	public UIButton
		background;
	public SpriteText
		dummyText;
	public UIScrollList
		scrollListCredits;
	
	public GameObject
		pfbListItem;
		
	private bool
		isTextLoaded;
			
	private void OnScrollEvent(ref POINTER_INFO ptr) 
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG 
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
			) 
		{
            if (PopupManager.instance.CurrentGuiState == eGuiState.HELP) {
				PopupManager.instance.ShowHelpOk("Swipe over the text to scroll the text up or down.");
			}
		}
	}
		
	private void OnDisable() 
    {
        return;
    }
    
    protected override void OnEnable() 
    {
		base.OnEnable();

        
        if (isStartEventComplete) 
        {
			GuiConstantsPanel.instance.SetGuiConstants(GuiConstantsPanel.eMenuPanel.CREDITS);
			
			// isTextLoaded keeps later enables from adding a second copy of every credits line to
			// the list.
			if (!isTextLoaded) {
				Invoke("UpdateScrollList", .1f);
				isTextLoaded = true;
			}
			
		}
	}
	
	protected override void Start() {
		base.Start();
		scrollListCredits.AddInputDelegate(OnScrollEvent);
        
        return;
	}
	
	void UpdateScrollList() {
		dummyText.Text = TextManager.GetText("MENU_CREDITS");
		// The text is split from dummyText's DisplayString, not from the raw text. For example,
		// "A\nB\n" gives the items "A", "B" and an empty last one.
		string listText = dummyText.DisplayString;
		
		string[] items = listText.Split(new char[]{'\n'});
		
		foreach (string s in items) {
			scrollListCredits.CreateItem(pfbListItem, s);
		}
	}
}
