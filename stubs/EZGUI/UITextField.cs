// Stand-in for the EZ GUI plug-in's UITextField (a text entry field).
using UnityEngine;

/// <summary>
/// A text entry field. Text and text are the same text. Typing into it (EnterText) is a touch (its
/// input delegates get PRESS then TAP, either may set NO_CHANGE to refuse), the focus delegates,
/// the new text, and the commit (Enter: methodToInvoke on scriptWithMethodToInvoke).
/// </summary>
public class UITextField : AutoSpriteControlBase
{
	#region Types
	public delegate void FocusDelegate(UITextField field);
	#endregion

	#region Fields
	protected FocusDelegate m_FocusDelegate;
	#endregion

	#region Text
	public string text
	{
		get { return Text; }
		set { Text = value; }
	}

	/// <summary>Sets the text and puts the caret after it.</summary>
	public void SetInputText(string inputText, ref int insertPoint)
	{
		Text = inputText;
		insertPoint = Text.Length;
	}
	#endregion

	#region Focus
	public void SetFocusDelegate(FocusDelegate del)
	{
		m_FocusDelegate = del;
	}

	public void RemoveFocusDelegate(FocusDelegate del)
	{
		m_FocusDelegate -= del;
	}
	#endregion

	#region Typing
	/// <summary>
	/// What a user does to enter a text: touches the field (PRESS, TAP to the input delegates), it
	/// takes the focus (focus delegates), the text typed replaces the field's text, then Enter
	/// commits it (methodToInvoke). Returns why the field did not take the text, or null.
	/// </summary>
	public string EnterText(string newText)
	{
		if (!IsTappable())
		{
			return "the field is hidden or disabled";
		}
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		if (!RaiseInput(ref ptr) || !IsTappable())
		{
			return "the field did not take the touch";
		}
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		if (!RaiseInput(ref ptr) || !IsTappable())
		{
			return "the field did not take the touch";
		}
		if (null != m_FocusDelegate)
		{
			m_FocusDelegate(this);
		}
		Text = newText;
		InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
		return null;
	}
	#endregion
}
