// Stand-in for the EZ GUI plug-in's UISlider (a slider with a value from 0 to 1).
using UnityEngine;

/// <summary>
/// A slider: its value runs from 0 to 1; input delegates as every control. A drag calls
/// methodToInvoke at once (the `slide` command); a change of value from code reaches it as Unity's
/// Invoke does, on a later frame.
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
			if (MoveKnob(value) && null != scriptWithMethodToInvoke)
			{
				scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
			}
		}
	}

	/// <summary>Moves the knob to the value (clamped to 0..1); false when it was there already.</summary>
	internal bool MoveKnob(float value)
	{
		float knob = (value < 0f) ? 0f : ((value > 1f) ? 1f : value);
		bool moved = knob != m_Value;
		m_Value = knob;
		return moved;
	}
	#endregion
}
