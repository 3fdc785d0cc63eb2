/// <summary>
/// Range panel.
/// Controls a slider panel that can be used by various functions.
/// </summary>
using UnityEngine;

/// <summary>
/// Shows a slider and applies its value to the current tool's brush radius or hardness, depending
/// on the "RangeFunction" preference; any other value of that preference leaves the tool unchanged.
/// </summary>
public class RangePanel : GUIPanel
{
	public UISlider guiSlider;

	/// <summary>
	/// Starts at the slider midpoint, so an update before the slider has been read uses 0.5; for a
	/// pencil that gives a radius of 1.5 + 0.5 * 5 = 4.
	/// </summary>
	private float lastRangeValue = 0.5f;

	#region Public Getters and Setters
	public float LastRangeValue
	{
		get { return lastRangeValue; }
	}
	#endregion

	#region Events
	/// <summary>
	/// Removes the help-input handler that OnEnable adds. A new delegate over the same instance
	/// method compares equal in C#, so it matches the one that was added.
	/// </summary>
	void OnDisable()
	{
		guiSlider.RemoveInputDelegate(new EZInputDelegate(GetInputShowGUIHelp));
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Uses an inherited flag: while it is unset, enabling registers no handler and applies no
		// tool update.
		if (isStartEventComplete == true)
		{
			guiSlider.AddInputDelegate(new EZInputDelegate(GetInputShowGUIHelp));

			// Update the back button in case before was selected a different item on the menus.
			switch (PlayerPrefs.GetString("RangeFunction"))
			{
			// Both range functions go back to the same pens and brushes panel. Any other function
			// keeps the back target that was set earlier.
			case "ToolWidth":
			case "ToolHardness":
				backBtnTargetPanel = "PensBrushesProperties";
				break;
			}
			// Reapplies the stored value to whichever tool is current when the panel is shown.
			UpdateToolProperty();
		}
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	/// <summary>
	/// In help mode, a press shows the help text. The event is rewritten to NO_CHANGE through the
	/// ref parameter, so it is not passed on as a press.
	/// </summary>
	private void GetInputShowGUIHelp(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS &&
		    PaintAppManager.instance.CurrentGUIState == eGUIButtonState.HELP)
		{
			PaintAppManager.instance.OnShowHelpOkEvent("Use the slider to change the size of paint strokes.");
			ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
		}
	}
	
	/// <summary>
	/// Stores the slider value first, because UpdateToolProperty reads lastRangeValue rather than
	/// the slider.
	/// </summary>
	private void UpdateRangeValue()
	{
		lastRangeValue = guiSlider.Value;

		switch(PlayerPrefs.GetString("RangeFunction"))
		{
		case "ToolWidth":
		case "ToolHardness":
			UpdateToolProperty();
			break;
		}
	}
	#endregion

	#region Update the paint app interface and the thumbnail renderer
	private void UpdateToolProperty()
	{
		switch(PlayerPrefs.GetString("RangeFunction"))
		{
		case "ToolWidth":
		case "ToolHardness":
			// The surface camera is looked up by name on every update. If it is missing, only a
			// log line is written.
			GameObject goPaintSurface = GameObject.Find("PaintSurfaceCamera");
			PaintBrushSurface paintSurface = null;
			if (goPaintSurface)
			{
				paintSurface = goPaintSurface.GetComponent<PaintBrushSurface>();
			}
			else
			{
				// Only logged; the setup calls below still dereference paintSurface.
				Debug.Log("Error: Couldn't find paint surface camera - no paint surface or thumbnail renderer referenced.");
			}
			
			if (PlayerPrefs.GetString("RangeFunction") == "ToolWidth")
			{
				// Each tool maps the 0..1 value linearly as min + value * (max - min). For
				// example, a paintbrush at 0.5 gets 10 + 0.5 * 61.5 = 40.75. The icon size uses
				// its own, smaller range. Tool types not listed are left unchanged.
				ePageObjectToolType type = PaintAppManager.instance.CurrentTool.Type;
				switch (type)
				{
				case ePageObjectToolType.PENCIL:
					paintSurface.SetupBrushRadius(1.5f + (lastRangeValue * (6.5f - 1.5f)));
					GUIBackgroundPanel.instance.SetToolIconSize(lastRangeValue, 1.5f, 5f);
					break;
				case ePageObjectToolType.PAINTBRUSH:
					paintSurface.SetupBrushRadius(10f + (lastRangeValue * (71.5f - 10f)));
					GUIBackgroundPanel.instance.SetToolIconSize(lastRangeValue, 10, 61.5f);
					break;
				case ePageObjectToolType.CRAYON:
					paintSurface.SetupBrushRadius(5f + (lastRangeValue * (17f - 5f)));
					GUIBackgroundPanel.instance.SetToolIconSize(lastRangeValue, 5, 12);
					break;
				case ePageObjectToolType.PEN:
					// The pen has no subtraction, so a value of 1 gives 1.5 + 61.5 = 63.
					paintSurface.SetupBrushRadius(1.5f + (lastRangeValue * 61.5f));
					GUIBackgroundPanel.instance.SetToolIconSize(lastRangeValue, 1.5f, 61.5f);
					break;
				case ePageObjectToolType.CHALK:
					paintSurface.SetupBrushRadius(10f + (lastRangeValue * (34f - 10f)));
					GUIBackgroundPanel.instance.SetToolIconSize(lastRangeValue, 10, 24);
					break;
				case ePageObjectToolType.PATTERNBRUSH:
					paintSurface.SetupBrushRadius(10f + (lastRangeValue * (71.5f - 10f)));
					GUIBackgroundPanel.instance.SetToolIconSize(lastRangeValue, 10, 61.5f);
					break;
				}
			}
			else if (PlayerPrefs.GetString("RangeFunction") == "ToolHardness")
			{
				// Hardness takes the raw slider value without rescaling.
				paintSurface.SetupBrushHardness(lastRangeValue);
			}
			break;
		}
	}
	#endregion
}
