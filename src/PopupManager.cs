/*
 * Lets any script reach the scene's popup panels through the static instance and open one by kind;
 * each Show method passes its target, message and optional size straight to that panel's
 * OnShowPanelEvent. It also holds the GUI state: OnHelpEvent flips it between NORMAL and HELP,
 * SetMenuState sets it outright, and other scripts read it through CurrentGuiState.
 */
using UnityEngine;

/// <summary>
/// Shows the shared popup panels for the panels of a scene, and remembers whether the buttons act
/// (NORMAL) or show their help text (HELP).
/// </summary>
public class PopupManager : MonoBehaviour
{
	#region member data
	/// <summary>
	/// Set in Awake, so it is null until the scene's PopupManager has woken, and a PopupManager
	/// that wakes later replaces it.
	/// </summary>
	public static PopupManager instance = null;

	/// <summary>
	/// These fields are filled by SceneBuilder.Wire from the object the scene shares under the same
	/// field name; a field with no shared object of that name stays null.
	/// </summary>
	public PopupMessagePanel			popupMsgOkPanel = null;
	public PopupMessagePanel			popupMsgCancelOkPanel = null;
	public PopupMessagePanel			popupMsgReportOkPanel = null;
	public PopupMessagePanel			popupHelpOkPanel = null;
	public PopupMessageFieldPanel		popupMsgFieldCancelOkPanel = null;
	public PopupCommentPanel			popupCommentPanel = null;
	public PopupChainedStoryPanel		popupChainedStoryPanel = null;
	public PopupSearchPrevMonthPanel	popupSearchPrevMonthPanel = null;
	public PopupRatingsSearchPanel		popupRatingsSearchPanel = null;

	/// <summary>
	/// Starts as NORMAL, so buttons act rather than show their help text until the help button is
	/// pressed.
	/// </summary>
	private eGuiState currentGuiState = eGuiState.NORMAL;
	#endregion

	#region properties
	public eGuiState CurrentGuiState {
		get { return currentGuiState; }
	}
	#endregion

	#region Unity messages
	void Awake() {
		instance = this;
	}
	#endregion

	#region gui state
	public void SetMenuState(eGuiState state) {
		currentGuiState = state;
	}

	/// <summary>
	/// The help button switches between NORMAL and HELP.
	/// </summary>
	public void OnHelpEvent() {
		// HELP goes to NORMAL; NORMAL, or any other state, goes to HELP.
		if (eGuiState.HELP == currentGuiState) {
			currentGuiState = eGuiState.NORMAL;
		}
		else {
			currentGuiState = eGuiState.HELP;
		}
		Debug.Log("PopupManager: gui state " + currentGuiState);
	}
	#endregion

	#region popups
	public void ShowHelpOk(string message) {
		// Passes null as the target, then switches the shown panel to its help title.
		popupHelpOkPanel.OnShowPanelEvent(null, message);
		popupHelpOkPanel.ShowHelpTitle();
	}

	public void ShowHelpOk(IPopupPanel target, string message, float size) {
		popupHelpOkPanel.OnShowPanelEvent(target, message, size);
		popupHelpOkPanel.ShowHelpTitle();
	}

	public void ShowMessageOk(IPopupPanel target, string message) {
		popupMsgOkPanel.OnShowPanelEvent(target, message);
	}

	public void ShowMessageOk(IPopupPanel target, string message, float size) {
		popupMsgOkPanel.OnShowPanelEvent(target, message, size);
	}

	public void ShowMessageCancelOk(IPopupPanel target, string message) {
		popupMsgCancelOkPanel.OnShowPanelEvent(target, message);
	}

	public void ShowMessageCancelOk(IPopupPanel target, string message, float size) {
		popupMsgCancelOkPanel.OnShowPanelEvent(target, message, size);
	}

	public void ShowMessageReportOk(IPopupPanel target, string message) {
		popupMsgReportOkPanel.OnShowPanelEvent(target, message);
	}

	public void ShowMessageReportOk(IPopupPanel target, string message, float size) {
		popupMsgReportOkPanel.OnShowPanelEvent(target, message, size);
	}

	public void ShowMessageFieldCancelOk(IPopupPanel target, string message, string field) {
		popupMsgFieldCancelOkPanel.OnShowPanelEvent(target, message, field);
	}

	public void ShowCommentPanel(IPopupPanel target, string text) {
		popupCommentPanel.OnShowPanelEvent(target, text);
	}

	public void ShowChainedStoryPanel(IPopupPanel target, string[] authors, string title) {
		popupChainedStoryPanel.OnShowPanelEvent(target, authors, title);
	}

	public void ShowSearchPrevMonthPanel(IPopupPanel target) {
		popupSearchPrevMonthPanel.OnShowPanelEvent(target);
	}

	public void ShowSearchRatingsPanel(IPopupPanel target) {
		popupRatingsSearchPanel.OnShowPanelEvent(target, true);
	}

	/// <summary>
	/// Called by a popup after its target's callback, before the popup is dismissed.
	/// </summary>
	public void PopupClosed() {
		// Only logs; no state here changes when a popup closes.
		Debug.Log("PopupManager: popup closed");
	}
	#endregion
}
