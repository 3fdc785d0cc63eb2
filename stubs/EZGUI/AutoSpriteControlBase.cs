// Stand-in for the EZ GUI plug-in's AutoSpriteControlBase (the base of its controls: text, data, hiding, input delegates, the method a tap invokes).
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// A control: it holds a text, a piece of data, a hidden flag and an enabled flag. A tap runs its
/// input delegates with a TAP event and, unless a delegate set the event to NO_CHANGE, acts (see
/// OnTap) and then calls methodToInvoke on scriptWithMethodToInvoke by name.
/// </summary>
public class AutoSpriteControlBase : MonoBehaviour, IUIListObject
{
	#region Fields
	/// <summary>A disabled control ignores taps.</summary>
	public bool controlIsEnabled = true;
	/// <summary>The script whose method named methodToInvoke a tap calls.</summary>
	public MonoBehaviour scriptWithMethodToInvoke;
	/// <summary>The name of the method (no arguments, any access) a tap calls.</summary>
	public string methodToInvoke = "";
	/// <summary>User data (also Data).</summary>
	public object data;

	protected string m_Text = "";
	protected bool m_IsHidden;
	protected EZInputDelegate m_InputDelegate;
	#endregion

	#region Properties
	public string Text
	{
		get { return m_Text; }
		set { m_Text = value ?? ""; }
	}

	public object Data
	{
		get { return data; }
		set { data = value; }
	}
	#endregion

	#region Hiding
	public void Hide(bool hide)
	{
		m_IsHidden = hide;
	}

	public bool IsHidden()
	{
		return m_IsHidden;
	}
	#endregion

	#region Input delegates
	public void SetInputDelegate(EZInputDelegate del)
	{
		m_InputDelegate = del;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		m_InputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		m_InputDelegate -= del;
	}
	#endregion

	#region Tapping
	/// <summary>
	/// True when a user could touch this control: its object and all above it are active, the
	/// script is enabled, the control is enabled and not hidden.
	/// </summary>
	public bool IsTappable()
	{
		return enabled && controlIsEnabled && !m_IsHidden && gameObject.activeInHierarchy;
	}

	/// <summary>
	/// A tap: the input delegates get TAP; unless one set NO_CHANGE, the control acts and then
	/// methodToInvoke runs.
	/// </summary>
	public void Tap()
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		if (RaiseInput(ref ptr))
		{
			OnTap();
			InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
		}
	}

	/// <summary>Runs the input delegates; false when one set the event to NO_CHANGE.</summary>
	public bool RaiseInput(ref POINTER_INFO ptr)
	{
		if (null != m_InputDelegate)
		{
			m_InputDelegate(ref ptr);
		}
		return POINTER_INFO.INPUT_EVENT.NO_CHANGE != ptr.evt;
	}

	/// <summary>What the control itself does on a tap (a toggle advances its state, ...).</summary>
	protected virtual void OnTap()
	{
	}
	#endregion

	#region Helpers
	/// <summary>Calls the named method without arguments on the script, searching its class and bases, private included.</summary>
	public static void InvokeByName(MonoBehaviour script, string method)
	{
		if (null == script || string.IsNullOrEmpty(method))
		{
			return;
		}
		for (System.Type type = script.GetType(); null != type; type = type.BaseType)
		{
			MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (null != info)
			{
				try
				{
					info.Invoke(info.IsStatic ? null : script, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return;
			}
		}
		Debug.Log("EZ GUI: " + script.GetType().Name + " has no method " + method);
	}
	#endregion
}
