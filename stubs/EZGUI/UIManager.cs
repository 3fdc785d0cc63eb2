// Stand-in for the EZ GUI plug-in's UIManager (the pointer input hub: hands pointer events outside the GUI to its non-UI hit delegates).
using UnityEngine;

/// <summary>
/// The scene's pointer input hub (one per scene, `instance`). Each Update it reads the mouse and
/// raises the non-UI hit delegates: PRESS on the button going down, DRAG on each frame it moves
/// while held (once it has moved past a few pixels), and on the button going up TAP (it did not
/// drag) or RELEASE (it dragged). hitInfo is the collider under the pointer (a ray from the main
/// camera); inputDelta the movement that frame (on the release: the last movement). The GUI's own
/// controls are reached by host commands, so every pointer event is a non-UI one here.
/// Nothing is raised while blockInput is set.
/// </summary>
public class UIManager : MonoBehaviour
{
	#region Types
	public delegate void NonUIHitDelegate(POINTER_INFO ptr);
	#endregion

	#region Fields
	public static UIManager instance;

	/// <summary>While true, pointer input is ignored.</summary>
	public bool blockInput;

	protected int m_InputLockCount;
	protected NonUIHitDelegate m_NonUIHitDelegate;
	protected bool m_IsPressed;
	protected bool m_IsDragging;
	protected Vector3 m_PressPos;
	protected Vector3 m_LastPos;
	protected Vector3 m_LastDelta;

	/// <summary>How far (in screen pixels) the pointer must move from the press to be a drag.</summary>
	const float DragThreshold = 8f;
	#endregion

	#region Properties
	/// <summary>How many locks are on the GUI's input (none are taken here).</summary>
	public int InputLockCount
	{
		get { return m_InputLockCount; }
	}
	#endregion

	#region Unity messages
	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		if (blockInput)
		{
			m_IsPressed = false;
			return;
		}
		Vector3 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			m_IsPressed = true;
			m_IsDragging = false;
			m_PressPos = pos;
			m_LastPos = pos;
			m_LastDelta = Vector3.zero;
			Raise(POINTER_INFO.INPUT_EVENT.PRESS, pos, Vector3.zero);
		}
		else if (m_IsPressed && Input.GetMouseButton(0))
		{
			Vector3 delta = pos - m_LastPos;
			m_LastPos = pos;
			if (!m_IsDragging && (pos - m_PressPos).magnitude > DragThreshold)
			{
				m_IsDragging = true;
			}
			if (m_IsDragging && Vector3.zero != delta)
			{
				m_LastDelta = delta;
				Raise(POINTER_INFO.INPUT_EVENT.DRAG, pos, delta);
			}
		}
		if (m_IsPressed && Input.GetMouseButtonUp(0))
		{
			m_IsPressed = false;
			Vector3 delta = pos - m_LastPos;
			if (Vector3.zero != delta)
			{
				m_LastDelta = delta;
			}
			if (!m_IsDragging && (pos - m_PressPos).magnitude > DragThreshold)
			{
				m_IsDragging = true;
			}
			Raise(m_IsDragging ? POINTER_INFO.INPUT_EVENT.RELEASE : POINTER_INFO.INPUT_EVENT.TAP, pos, m_LastDelta);
		}
	}
	#endregion

	#region Non-UI hit delegates
	public void AddNonUIHitDelegate(NonUIHitDelegate del)
	{
		m_NonUIHitDelegate += del;
	}

	public void RemoveNonUIHitDelegate(NonUIHitDelegate del)
	{
		m_NonUIHitDelegate -= del;
	}

	void Raise(POINTER_INFO.INPUT_EVENT evt, Vector3 pos, Vector3 delta)
	{
		if (null == m_NonUIHitDelegate)
		{
			return;
		}
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.inputDelta = delta;
		Camera cam = Camera.main;
		if (null != cam)
		{
			Physics.Raycast(cam.ScreenPointToRay(pos), out ptr.hitInfo);
		}
		m_NonUIHitDelegate(ptr);
	}
	#endregion
}
