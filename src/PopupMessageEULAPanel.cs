/*
 * Shows the licence text in a scrolling list and records acceptance in PlayerPrefs when OK is
 * pressed. It then closes through the base popup's delayed OK path.
 */
using UnityEngine;


public class PopupMessageEULAPanel : PopupMessagePanel
{
	public SpriteText dummyText = null;
	public UIScrollList scrollListCredits = null;
	public GameObject pfbListItem = null;
	bool isTextLoaded = false;

	/// <summary>
	/// The message argument is ignored, and a null target leaves the previous target in place.
	/// </summary>
	public override void OnShowPanelEvent(IPopupPanel target, string message)
	{
		if (null != target)
		{
			targetPanel = target;
		}
		popupPanelManager.BringIn(this.transform.parent.name);
	}
	
	public override void OnOkEvent()
	{
		PlayerPrefs.SetInt("DoodleTalesEULAAccepted",1);
		base.OnOkEvent();
	}
	
	/// <summary>
	/// base.OnEnable is not called, so the base button captions are not applied here. The licence
	/// text is loaded at most once per component.
	/// </summary>
	protected override void OnEnable()
	{
		if(isStartEventComplete)
		{
			lblMessage01.SetCharacterSize(32);
			lblMessage01.Text = TextManager.GetText("DOODLE_TALES_EULA_TITLE");
			if(!isTextLoaded)
			{
				Invoke("UpdateScrollList", 0.1f);
				isTextLoaded = true;
			}
		}
	}
	
	void UpdateScrollList()
	{
		dummyText.Text = TextManager.GetText("MSG_DOODLE_TALES_EULA");
		string result =  dummyText.DisplayString;
		// The label's DisplayString is split on newline characters, giving one list item per line.
		string[] line = result.Split("\n"[0]);
		foreach(string str in line)
		{
			scrollListCredits.CreateItem(pfbListItem, str);
		}		
	}
	

}
