/*
 * Base for menu panels: it records that Start has run so subclasses can skip OnEnable work on the
 * first enable, and GoToPanel, used as an Invoke target, brings in the panel named in nextPanel.
 */
#define DEBUG_LEVEL_ERROR


using UnityEngine;

public class GUIBasePanel : MonoBehaviour
{
	#region member data
	public UIPanelManager	panelManager;

	protected bool
		isStartEventComplete;
	protected bool 
		isNextPanelSet;
	protected	string	
		nextPanel = string.Empty;
	#endregion
	
	#region protected Methods
	protected virtual void OnEnable() {

    }
	
	protected virtual void Start() {
        isStartEventComplete = true;

	}
	
	protected void GoToPanel() {
		// The guard is cleared first, so even an empty target frees isNextPanelSet for the next
		// transition.
		isNextPanelSet = false;

		if (string.Empty == nextPanel) {
			Dbug.log("Warning: GUIBasePanel button attempting to go to a 'null' menu panel.");
			return;
		}
		
		panelManager.BringIn(nextPanel);
	}
	#endregion
}
