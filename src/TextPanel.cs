using UnityEngine;
		
/// <summary>
/// Copies the text field's contents onto the current text object and keeps its collider sized to
/// the text.
/// </summary>
public class TextPanel : GUIPanel 
{
	public UITextField scriptTextField;

	// State variables
	PageText currentTextLabel; 
	bool isColliderRequired = false;

	public PageText CurrentTextLabel

	{
		get { return currentTextLabel; }
		set { currentTextLabel = value; }
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if(isStartEventComplete)
		{
		  	scriptTextField.Text = string.Empty;
			backBtnTargetPanel = "TextProperties";
		}
	}
	
	public void SetTextLabelReference(PageText labelScript)
	{
		currentTextLabel = labelScript;
		scriptTextField.Text = currentTextLabel.Text;
	}
	
	void CreateTextLabel()
	{		
		// The limit check uses greater-than, so creation is still allowed when the count equals
		// MAX_PAGEOBJECTS.
		if(PageObject.Count > PageObject.MAX_PAGEOBJECTS)
		{
			PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText("MSG_PAINTAPP_TOO_MANY_PAGEOBJECTS") );
			return;
		}

		// Get a reference to the newly created object
		currentTextLabel = PaintAppManager.instance.CreatePageText();
		
		// We can forget the tx for the newly created object, this will be assigned if we select an old object.
		if(null != currentTextLabel)
		{
			scriptTextField.Text = currentTextLabel.Text; 
		} 
		else
		{
			// Shown in the field when no text object could be created.
			scriptTextField.Text = "Doodle Tales";
		}
	}

	void UpdateTextLabel()
	{
		// Uses Unity's overloaded bool test, so a label whose object has been destroyed counts as
		// missing too.
		if(!currentTextLabel)
		{
			return;
		}
		
		currentTextLabel.Text = scriptTextField.text; 

		BoxCollider collider = currentTextLabel.gameObject.GetComponent<BoxCollider>();
		
		// With no collider present one can be added at once; otherwise the old one must be gone
		// before its replacement is added.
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
	}
	
	protected override void Update()
	{
		// If we have to add a new collider, do  it now in update.
		if(isColliderRequired)
		{
			// Add collider/BoxCollider back again
			currentTextLabel.gameObject.AddComponent<BoxCollider>();
			isColliderRequired = false;
		}
		
		base.Update();
	}
}
