// Stand-in for the EZ GUI plug-in's UIStateToggleBtn (a button that steps through named states).
using UnityEngine;

/// <summary>
/// A toggle button with named states ("Idle", "Active", ...). A tap advances to the next state
/// (after the input delegates, unless one set NO_CHANGE), then calls methodToInvoke.
/// </summary>
public class UIStateToggleBtn : AutoSpriteControlBase
{
	#region Fields
	/// <summary>The names of the states, in order; set by the scene builder.</summary>
	public string[] stateNames = new string[] { "Idle", "Active" };

	protected int m_StateNum;
	#endregion

	#region States
	public int StateNum
	{
		get { return m_StateNum; }
	}

	public void SetState(int state)
	{
		SetToggleState(state);
	}

	public void SetToggleState(int state)
	{
		if (0 <= state && state < stateNames.Length)
		{
			m_StateNum = state;
		}
	}

	/// <summary>Goes to the state of that name; an unknown name leaves the state as it is.</summary>
	public void SetToggleState(string stateName)
	{
		SetToggleState(System.Array.IndexOf(stateNames, stateName));
	}

	protected override void OnTap()
	{
		if (0 < stateNames.Length)
		{
			m_StateNum = (m_StateNum + 1) % stateNames.Length;
		}
	}
	#endregion
}
