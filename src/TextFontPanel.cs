using UnityEngine;
		
/// <summary>
/// Offers eight fonts and applies the chosen one to the current text object.
/// </summary>
public class TextFontPanel : GUIPanel
{
	public UIScrollList listFonts;
	public GameObject pfbListFont01;
	public GameObject pfbListFont02;
	public GameObject pfbListFont03;
	public GameObject pfbListFont04;
	public GameObject pfbListFont05;
	public GameObject pfbListFont06;
	public GameObject pfbListFont07;
	public GameObject pfbListFont08;
	
	// State variables
	string savedTextString = string.Empty;
	PageText currentTextLabel;
	/// <summary>
	/// Set when the collider is destroyed; Update then restores the text and adds a new collider on
	/// a later frame.
	/// </summary>
	bool isColliderRequired = false;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if(isStartEventComplete)
		{
			backBtnTargetPanel = "TextProperties";
		
			// Get a reference to the object if it is the right type
			if(null != PaintAppManager.instance.CurrentObject && 
				PaintAppManager.instance.CurrentObject.Type == ePageObjectToolType.TEXT)
			{
				currentTextLabel = (PageText)PaintAppManager.instance.CurrentObject;
			}
		}
	}

	protected override void Start()
	{
		UIListItem listItem = null;

		listItem  = (UIListItem)listFonts.CreateItem(pfbListFont01);
		// Each item's Data is the font index 0 to 7 that the switch in UpdateTextLabel matches, so
		// list order and switch cases must stay in step.
		listItem.Data = 0;

		listItem  = (UIListItem)listFonts.CreateItem(pfbListFont02);
		listItem.Data = 1;
		
		listItem  = (UIListItem)listFonts.CreateItem(pfbListFont03);
		listItem.Data = 2;
		
		listItem  = (UIListItem)listFonts.CreateItem(pfbListFont04);
		listItem.Data = 3;
		
		listItem  = (UIListItem)listFonts.CreateItem(pfbListFont05);
		listItem.Data = 4;
		
		listItem  = (UIListItem)listFonts.CreateItem(pfbListFont06);
		listItem.Data = 5;
		
		listItem  = (UIListItem)listFonts.CreateItem(pfbListFont07);
		listItem.Data = 6;
		
		listItem  = (UIListItem)listFonts.CreateItem(pfbListFont08);
		listItem.Data = 7;
		
		base.Start();
	}
	
	// Used by the font list items to change the font of the current text
	void UpdateTextLabel()
	{
		// Show tutorial message
		if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText("HELP_TEXTPROPERTIES_CHANGE_FONT") );
			return;
		}
		// If in zoom mode, switch it off
		else if(PaintAppManager.instance.CurrentGUIState == eGUIButtonState.ZOOM)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
		
		if(null == PaintAppManager.instance.CurrentObject)
		{
			return;
		}
		
		// Get a reference to the object if it is the right type, this shouldn't normally happen as it
		// is set in OnEnable, but if the app erroneously gets the ToolBox focus event first, we can back
		// it up here.
		if(PaintAppManager.instance.CurrentObject.Type == ePageObjectToolType.TEXT)
		{
			currentTextLabel = (PageText)PaintAppManager.instance.CurrentObject;
		}
		
		if(null == currentTextLabel)
		{
			return;
		}
		
		// Save the old string...
		savedTextString = currentTextLabel.Text;
		
		// Get the font index
		int index = (int)listFonts.SelectedItem.Data;
		
		// Change the font index
		currentTextLabel.FontIndex = index;
		
		// Get the SpriteText component
		SpriteText textComponent = currentTextLabel.gameObject.GetComponent<SpriteText>();
		
		// Every font uses black except index 1, which uses white.
		Color textColour = Color.black;
		// Change the font
        switch(index)
        {
			case 0:
				textComponent.SetFont(ResourcesPaintApp.instance.txAssetFont01, ResourcesPaintApp.instance.matFont01);
				break;
			case 1:
				textComponent.SetFont(ResourcesPaintApp.instance.txAssetFont02, ResourcesPaintApp.instance.matFont02);
				textColour = Color.white;
				break;
			case 2:
				textComponent.SetFont(ResourcesPaintApp.instance.txAssetFont03, ResourcesPaintApp.instance.matFont03);
				break;
			case 3:
				textComponent.SetFont(ResourcesPaintApp.instance.txAssetFont04, ResourcesPaintApp.instance.matFont04);
				break;
			case 4:
				textComponent.SetFont(ResourcesPaintApp.instance.txAssetFont05, ResourcesPaintApp.instance.matFont05);
				break;
			case 5:
				textComponent.SetFont(ResourcesPaintApp.instance.txAssetFont06, ResourcesPaintApp.instance.matFont06);
				break;
			case 6:
				textComponent.SetFont(ResourcesPaintApp.instance.txAssetFont07, ResourcesPaintApp.instance.matFont07);
				break;
			case 7:
				textComponent.SetFont(ResourcesPaintApp.instance.txAssetFont08, ResourcesPaintApp.instance.matFont08);
				break;
		}
		
		// We have to save the text's colour as it has already been applied globally; its undo
		// step holds the new font too.
		PaintAppManager.instance.UpdateCurrentToolColour(textColour, true);

		// Enlarge text character size (because some fonts appear tiny in comparison)
		textComponent.SetCharacterSize(2.0f);

		// Destroy the colldier while we update the text
		BoxCollider collider = currentTextLabel.gameObject.GetComponent<BoxCollider>();
		if(null != collider)
		{
			// Destroy only takes effect at the end of the frame, so adding a new collider now
			// would leave two on the object.
			Destroy(collider);
		}
		
		// Can't instantiate now if destroying as collider must not exist
		isColliderRequired = true;
		
		GUICameraIcons.instance.CreateIcon(currentTextLabel.transform, transform);
	}

	protected override void Update()
	{
		// If we have to add a new collider, do it now in Update.
		if(isColliderRequired)
		{
			// Restore previous string
			currentTextLabel.Text = savedTextString;

			// Add collider/BoxCollider back again
			currentTextLabel.gameObject.AddComponent<BoxCollider>();
			isColliderRequired = false;
		}
		
		base.Update();
	}
}
