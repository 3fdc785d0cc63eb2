using UnityEngine;
		
/// <summary>
/// Edits the current text object through a comment popup and opens its font, colour and delete sub
/// panels.
/// </summary>
public class TextPropertiesPanel : GUIPanel, IPopupPanel 
{
	public UIScrollList listSubMenus;
	public GameObject pfbListItemFont;
	public GameObject pfbListItemColour;
	public GameObject pfbListItemDelete;
	
	public UITextField scriptTextField;

	// State variables
	PageText currentTextLabel; 
	bool isColliderRequired = false;

	// IPopupPanel implementation
	public void OnPopupOkEvent()
	{	
		// Re-enables the field disabled when the popup was opened.
		scriptTextField.controlIsEnabled = true;
		
		// Touched OK, apply the entered text
		UpdateTextLabel();
		// Cleared so the next popup does not start with the text just applied.
		PlayerPrefs.SetString("PopupCommentText" , string.Empty);
	}
	public void OnPopupNoEvent() 
	{}
	public void OnPopupCancelEvent() 
	{
		scriptTextField.controlIsEnabled = true;
	}

	public PageText CurrentTextLabel
	{
		get { return currentTextLabel; }
		set { currentTextLabel = value; }
	}

	void ShowTextBox()
	{
		PopupManager.instance.ShowCommentPanel(this, scriptTextField.Text);	
	}
	
	void OnDisable()
	{
		// Needed if the PageObject is destroyed via backbutton etc...
		PaintAppManager.PageObjectReleasedEvent -= OnTextObjectReleasedEvent;
		
		// Each OnEnable adds this delegate and the released handler, so both must be removed here
		// to avoid duplicates.
		scriptTextField.RemoveInputDelegate(GetInputShowInputBoxOrGUIHelp);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		if(isStartEventComplete)
		{
			// Wait for the textField to be touched
			scriptTextField.AddInputDelegate(GetInputShowInputBoxOrGUIHelp);
			
			backBtnTargetPanel = "ToolsMenu";
			
			// Needed if the PageObject is destroyed via backbutton etc...
			PaintAppManager.PageObjectReleasedEvent += OnTextObjectReleasedEvent;
		
			// Get the current object, and populate the widget with the correct text
			PageObject currentObject = PaintAppManager.instance.CurrentObject;
			
			if(null == currentObject || currentObject.Type != ePageObjectToolType.TEXT)
			{
				currentTextLabel = null;
				scriptTextField.Text = string.Empty;
								
				Debug.Log("Warning : Current pageObject (TextLabel) not found!");
			} else {
				currentTextLabel = (PageText)currentObject;

				// Fill out the slotmachine with the correct text (accessed via 'currentTextLabel.Text')
				int caretIndex = 0;
                scriptTextField.SetInputText(currentTextLabel.Text, ref caretIndex);
			}
		}
    }
	
	protected override void Start()
	{
		UIListItem listItem = null;
		listItem  = (UIListItem)listSubMenus.CreateItem(pfbListItemColour);
		listItem.Data = "Colour";
		
		listItem  = (UIListItem)listSubMenus.CreateItem(pfbListItemFont);
		listItem.Data = "TextFont";
		
		listItem  = (UIListItem)listSubMenus.CreateItem(pfbListItemDelete);
		listItem.Data = "Delete";
		
		base.Start();
	}

	public void UpdateTextField(PageText labelScript)
	{
		currentTextLabel = labelScript; 

		int caretIndex = 0;
		scriptTextField.SetInputText(currentTextLabel.Text, ref caretIndex);
	}
	
	// After this event, currentPageObject = null, so this panel will no longer update,
	// if kept open and editing continued.
	void OnTextObjectReleasedEvent()
	{
		currentTextLabel = null;
		scriptTextField.Text = string.Empty;
	}

	// Used by the sub menu list items to open the chosen property panel
	void GoToPropertyPanel()
	{
		// No sub panel or help message is shown without a text object, even in help mode.
		if(!currentTextLabel)
		{
			return;
		}
		
		string value = (string)listSubMenus.SelectedItem.Data;

		// Show tutorial message
		if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			if(value == "TextFont")
			{
				PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText("HELP_TEXTPROPERTIES_CHANGE_FONT") );
			}
			else if(value == "Colour")
			{
				PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText("HELP_TEXTPROPERTIES_CHANGE_COLOUR") );
			}
			else if(value == "Delete")
			{
				PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText("HELP_GUIPANEL_DELETE_PAGEOBJECT") );
			}
			return;
		}
		// If in zoom mode, switch it off
		else if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
		
		if(value == "TextFont")
		{
			panelManager.BringIn("TextFont");
		}
		else if(value == "Colour")
		{
			// Tells the colour panel its choice applies to text.
			PlayerPrefs.SetString("ColorFunction" , "Text");
			panelManager.BringIn("Colours");
		}
		else if(value == "Delete")
		{
			PaintAppManager.instance.DestroyCurrentPageObject(false);	
		}
	}

	// Called when user clicks the slot machine child widget
	void GetInputShowInputBoxOrGUIHelp(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{	
			if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
			{
				PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText("HELP_TEXTPROPERTIES_CHANGE_TEXTFIELD") );
				// Consumes the press so the field does not react while help is shown.
				ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
				return;
			}
			else
			{
				ShowTextBox();
				// Disabled while the popup is open; OK or Cancel enables it again.
				scriptTextField.controlIsEnabled = false;
			}
		}
	}

	void UpdateTextLabel()
	{
		if(!currentTextLabel)
		{
			return;
		}
		
		// The popup's entered text is read from PlayerPrefs and filtered before it reaches the
		// field or the label.
		string tx = PlayerPrefs.GetString("PopupCommentText");
		
		ProfanityFilter.instance.FilterBadWords(ref tx);
		scriptTextField.Text = tx;
		
		// Fill out the slotmachine with the correct text
		int caretIndex = 0;
        scriptTextField.SetInputText(scriptTextField.Text, ref caretIndex);
		
		currentTextLabel.Text = scriptTextField.Text; 

		BoxCollider collider = currentTextLabel.gameObject.GetComponent<BoxCollider>();
		
		if(!collider) 
		{
			// Add collider/BoxCollider back again
			currentTextLabel.gameObject.AddComponent<BoxCollider>();
		} 
		else 
		{
			// We have to destroy the old box collider and add the new to resize the bounds of the object (BoxCollider)
			Destroy(collider);
			
			// Can't instantiate now if destroying as collider must not exist
			isColliderRequired = true;
		} 
		
		GUICameraIcons.instance.CreateIcon(currentTextLabel.transform, transform);

		// The new text is an undo step of its own, so undoing a later change keeps it.
		PaintAppManager.instance.SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
	}
	
	protected override void Update()
	{
		// If we have to add a new collider, do  it now in update.
		if(isColliderRequired)
		{
			// Checks first because the destroyed collider may already be gone, and a second one
			// must not be added.
			if(null == currentTextLabel.gameObject.GetComponent<BoxCollider>())
			{
				// Add collider/BoxCollider back again
				currentTextLabel.gameObject.AddComponent<BoxCollider>();
			}
			isColliderRequired = false;
		}
		
		base.Update();
	}
}
