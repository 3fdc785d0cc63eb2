/*
 * Displays a copy of a page tool object as an icon inside a GUI container, and moves it to top,
 * bottom or off-screen positions as the panel changes. CreateIcon replaces any earlier icon with a
 * clone of a source transform, strips its Gestures, and scales it; a text clone is cut to three
 * characters and takes the source's colour. The icon and a pending-destroy flag are shared state:
 * after FlagIconToBeDestroyed, the next icon touch, or any tap or drag that UIManager passes to
 * the non-UI delegate, removes it. An unflagged icon touch opens the properties panel for the tool
 * type, or help text in HELP state. Start must run before CreateIcon, or the align positions are
 * still zero.
 */
using UnityEngine;

public class GUICameraIcons : MonoBehaviour {

	public static GUICameraIcons instance;
	
	public UIPanelManager panelManager;
	public Transform guiContainer;

	private Transform thisIcon;
	
	/// <summary>
	/// Set by FlagIconToBeDestroyed and cleared by every DestroyIcon call, even one made when no
	/// icon exists.
	/// </summary>
	private bool isIconToBeDestroyed;

	private Vector3 iconLocalStartPos = Vector3.zero;
	private Vector3 iconAlignTopPos = Vector3.zero;
	private Vector3 iconAlignBottomPos = Vector3.zero;
	private Vector3 iconAlignOffScreen = Vector3.zero;

	private Vector3 iconStartPos = Vector3.zero;
	private Vector3 iconTargetPos = Vector3.zero;

	void Awake() {
		// Whichever instance wakes last is the one reached through GUICameraIcons.instance.
		instance = this;
	}

	void OnDisable() {
		// Pairs with OnEnable so a disabled component stops receiving icon touches.
		GUIPanel.ToolIconTouchedEvent -= OnIconTouchedEvent;
	}

	void OnEnable() {
		GUIPanel.ToolIconTouchedEvent += OnIconTouchedEvent;
	}

	// Use this for initialization
	void Start () {
		iconLocalStartPos = new Vector3( 2.58f, -8.75f, 1.0f );
		iconAlignBottomPos = iconLocalStartPos;
		// Top mirrors the bottom y and drops it by 1.8: -(-8.75) - 1.8 = 6.95; off screen is 8.75
		// + 50 = 58.75.
		iconAlignTopPos = new Vector3( iconLocalStartPos.x, -iconLocalStartPos.y - 1.8f, iconLocalStartPos.z );
		iconAlignOffScreen = new Vector3( iconLocalStartPos.x, -iconLocalStartPos.y - 50.0f, iconLocalStartPos.z );

		UIManager.instance.AddNonUIHitDelegate( ManageNonEZGUITouches );
	}

	public void CreateIcon( Transform parent, Transform guiPanel ) {
		// With a null argument the existing icon is kept unchanged.
		if( null == parent || null == guiPanel ) {
			return;
		}

		// Removing the previous icon keeps at most one icon alive; this also clears any
		// pending-destroy flag.
		DestroyIcon();
		
		thisIcon = ( Transform )Instantiate( parent, Vector3.zero, parent.rotation );
		thisIcon.parent = guiContainer;
		thisIcon.name = "guiIcon";

		// Layer 30 is applied to the whole container and every child under it, not just the new
		// icon.
		SetLayerRecursively( guiContainer.gameObject, 30 );

		if( GUIPanel.IsPanelAlignedTop ) {
			thisIcon.localPosition = iconAlignTopPos;
		} else {
			thisIcon.localPosition = iconAlignBottomPos;
		}

		// remove gestures
		Gestures gsScript = thisIcon.GetComponent< Gestures >();
		if( null != gsScript ) {
            Destroy( gsScript );
		}

		iconStartPos = thisIcon.position;
		// The hidden position is 28 world units below the placed position; for example, y 6.95
		// becomes -21.05.
		iconTargetPos = new Vector3( iconStartPos.x, iconStartPos.y - 28.0f, iconStartPos.z );
		if( !GUIPanel.IsPanelOnShow ) {
			thisIcon.position = iconTargetPos;
		}

		// Scale the icon
		PageObject pageObject = thisIcon.GetComponent< PageObject >();
		// The clone must carry a PageObject component; text icons get a smaller scale than shapes
		// and stamps.
		if( pageObject.Type != ePageObjectToolType.TEXT ) {
			thisIcon.localScale = new Vector3( 1.75f, 1.75f, 1.75f );
		} else {
			thisIcon.localScale = new Vector3( 0.54f, 0.54f, 0.54f );

			// Reset the tools values
			PageText pageText = thisIcon.GetComponent< PageText >();
			string text = pageText.Text;
			// Text is cut to its first three characters, so "Hello" shows as "Hel".
			if( text.Length > 3 ) {
				text = text.Remove(3);
			}
			pageText.Text = text;
			
			// Update iconText colour
			PageText tempPageText = parent.GetComponent< PageText >();
			// Colour comes from the source object, not from the clone.
			UpdateColour( tempPageText.Colour );	
		}
	}

	public void DestroyIcon() {
		if( null != thisIcon ) {
			Destroy( thisIcon.gameObject );
		}

		isIconToBeDestroyed = false;		
	}
	
	/// <summary>
	/// 1 selects top, -1 bottom and 0 off screen; any other value leaves the icon where it is.
	/// </summary>
	public void TranslateIcon( int direction ) {
		if( null != thisIcon ) {
			switch( direction ) 
			{
				case 1:
					thisIcon.localPosition = iconAlignTopPos;
					break;
				case -1:
					thisIcon.localPosition = iconAlignBottomPos;
					break;
				case 0:
                    Debug.Log( "ICON OFF SCREEN" );
					thisIcon.localPosition = iconAlignOffScreen;
					break;
			}
		}
	}

	public void UpdateColour( Color color ) {
		if( null != thisIcon ) {
			PageObject pageObject = thisIcon.GetComponent< PageObject >();
			if( pageObject.Type == ePageObjectToolType.TEXT ) {
				PageText pageText = thisIcon.GetComponent< PageText >();
				pageText.Colour = color;
			}
		}
	}

	public void UpdateRotation( Quaternion rotation ) {
		if( null != thisIcon ) {
			thisIcon.localRotation = rotation;
		}
	}
	
	/// <summary>
	/// Destruction is deferred until the next icon touch or the next tap or drag.
	/// </summary>
	public void FlagIconToBeDestroyed() {
		isIconToBeDestroyed = true;
	}
	
	void SetLayerRecursively( GameObject obj, int newLayer )
	{
		obj.layer = newLayer;
		foreach ( Transform child in obj.transform ) {
			SetLayerRecursively( child.gameObject, newLayer );
		}
	}
	
	private void OnIconTouchedEvent() {
		if( null != thisIcon ) {
			// In help mode the help text is shown instead, and a flagged icon is not destroyed.
			if( PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP ) {
				OnShowGUIHelpEvent();
				return;
			}

			if( isIconToBeDestroyed ) {
				DestroyIcon();
			} else {
				PageObject pageObject = thisIcon.GetComponent< PageObject >();

				switch( pageObject.Type )
				{
				case ePageObjectToolType.SHAPE:
					panelManager.BringIn( "ShapesProperties" );
					break;
				case ePageObjectToolType.STAMP:
					// "Stamps" is stored under a PlayerPrefs key before the stamp properties panel
					// is brought in.
					PlayerPrefs.SetString( "StampsPropertiesParent", "Stamps" );
					panelManager.BringIn( "StampsProperties" );
					break;
				case ePageObjectToolType.TEXT:
					panelManager.BringIn( "TextProperties" );
					break;
				}
			}
		}
	}
	
	private void ManageNonEZGUITouches( POINTER_INFO ptr ) {		
		// Only taps and drags trigger removal; other pointer events are ignored.
		if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP 
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG ) {
			if( isIconToBeDestroyed ) {
				if( null != thisIcon ) {
					DestroyIcon();
				}
			}
		}
	}

	private void OnShowGUIHelpEvent() {
		// This relies on the caller having checked that thisIcon is not null.
		PageObject pageObject = thisIcon.GetComponent< PageObject >();
		switch( pageObject.Type )
		{
		case ePageObjectToolType.SHAPE:
			PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText( "HELP_GUICAMERAICONS_SHAPES" ) );
			break;
		case ePageObjectToolType.STAMP:
			PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText( "HELP_GUICAMERAICONS_STAMPS" ) );
			break;
		case ePageObjectToolType.TEXT:
			PaintAppManager.instance.OnShowHelpOkEvent( TextManager.GetText( "HELP_GUICAMERAICONS_TEXT" ) );
			break;
		}
	}
}
