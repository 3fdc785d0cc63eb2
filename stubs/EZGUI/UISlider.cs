// Stand-in for the EZ GUI plug-in's UISlider (a slider with a value from 0 to 1).
using UnityEngine;

/// <summary>
/// A slider: its value runs from 0 to 1; input delegates as every control. A change of value, from
/// a drag or from code, moves the knob and calls methodToInvoke.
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
		set
		{
			float knob = (value < 0f) ? 0f : ((value > 1f) ? 1f : value);
			if (knob != m_Value)
			{
				m_Value = knob;
				InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
			}
		}
	}
	#endregion
}
