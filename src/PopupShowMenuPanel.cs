/// <summary>
/// Popup show menu panel.
/// This class fires an event when the user closes a popup - the event
/// brings in a specified menu.
/// </summary>
using UnityEngine;

public class PopupShowMenuPanel : MonoBehaviour
{

	public UIPanelManager panelPopupManager;
	public UIPanelManager panelMenuBGManager;
	public UIPanelManager panelMenuManager;
	public UIButton btnClose;
	public UIButton btnResetCamera;
	public GameObject pfbClosePopup;
	public GameObject pfbCloseZoomMode;
	private string targetPanel;
	private bool isStartEventComplete = false;
	
	/// <summary>
	/// Stored as an int in PlayerPrefs under "ShowMenuPanelFunction"; only HIDE_AND_ZOOM is tested,
	/// so NULL, HIDE or any other stored value all select plain hide mode.
	/// </summary>
	private enum eShowMenuPanelMode : int
	{
		NULL = 0,
		HIDE,
		HIDE_AND_ZOOM
	};
	private eShowMenuPanelMode currentMode = eShowMenuPanelMode.HIDE;

	void Start()
	{
		// Set flag that this object is activated.
		isStartEventComplete = true;
	}

	#region Public Getters and Setters
	public string TargetPanel
	{
		get { return targetPanel; }
		set { targetPanel = value; }
	}
	#endregion
	
	#region Events
	/// <summary>
	/// Wired to the close button in OnEnable. Zoom is toggled off first when the popup was opened
	/// in zoom mode, then the background and target menu come back and the popup is dismissed.
	/// </summary>
	public void OnCloseAndShowMenuEvent()
	{
		if (currentMode == eShowMenuPanelMode.HIDE_AND_ZOOM)
		{
			// Turn off zoom mode.
			PaintAppManager.instance.OnZoomModeEvent();
		}

		// Turn on the background when bringing in the object.
		// Since the background was turned off when the page object
		// was tapped.
		panelMenuBGManager.BringIn("BackgroundPanel");
		
		// TargetPanel must be set before the popup is closed; it names the menu panel that is
		// brought back in.
		panelMenuManager.BringIn(targetPanel);
		panelPopupManager.Dismiss();
	}
	public void OnResetCameraEvent()
	{
		MainCamera.instance.ResetCamera();
	}
	#endregion

	/// <summary>
	/// Skipped on the first enable, which happens before Start; the button is only rebuilt on later
	/// activations, so the inspector setup is used the first time.
	/// </summary>
	void OnEnable()
	{
		if (isStartEventComplete == true)
		{
			// A missing key reads as 0 (NULL), which falls into hide mode.
			int result = PlayerPrefs.GetInt("ShowMenuPanelFunction");
			if (result != (int)eShowMenuPanelMode.HIDE_AND_ZOOM)
			{
				currentMode = eShowMenuPanelMode.HIDE;
				// Copy takes the prefab button's look and settings, so the invoke target and
				// method are set again straight after it.
				btnClose.Copy(pfbClosePopup.GetComponent<UIButton>());
				btnClose.scriptWithMethodToInvoke = this;
				btnClose.methodToInvoke = "OnCloseAndShowMenuEvent";
				btnResetCamera.Hide(true);
			}
			else
			{
				currentMode = eShowMenuPanelMode.HIDE_AND_ZOOM;
				btnClose.Copy(pfbCloseZoomMode.GetComponent<UIButton>());
				btnClose.scriptWithMethodToInvoke = this;
				btnClose.methodToInvoke = "OnCloseAndShowMenuEvent";
				// The reset camera button is shown only in zoom mode.
				btnResetCamera.Hide(false);
			}
		}
	}
}
