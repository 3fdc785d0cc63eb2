// Stand-in for the EZ GUI plug-in's UISlider (a slider with a value from 0 to 1).
using UnityEngine;

/// <summary>
/// A slider: its value runs from 0 to 1; input delegates as every control.
/// </summary>
public class UISlider : AutoSpriteControlBase
{
	#region Fields
	protected float m_Value;
	#endregion

	#region Value
	public float Value
	{
		get { return m_Value; }
		set { m_Value = (value < 0f) ? 0f : ((value > 1f) ? 1f : value); }
	}
	#endregion
}
