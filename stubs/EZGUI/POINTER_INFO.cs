// Stand-in for the EZ GUI plug-in's POINTER_INFO (the pointer event handed to input delegates) and EZInputDelegate.
using UnityEngine;

/// <summary>
/// What happened to the pointer this frame: the event, the collider under it and how far it moved.
/// </summary>
public struct POINTER_INFO
{
	#region Types
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		DRAG,
		PRESS_RIGHT
	}
	#endregion

	#region Fields
	/// <summary>The event; an input delegate that sets NO_CHANGE stops the control acting on it.</summary>
	public INPUT_EVENT evt;
	/// <summary>The collider under the pointer (its transform is null when nothing was hit).</summary>
	public RaycastHit hitInfo;
	/// <summary>Screen-pixel movement of the pointer (on a release: its last movement).</summary>
	public Vector3 inputDelta;
	#endregion
}

/// <summary>Called by a control with each pointer event it receives.</summary>
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
