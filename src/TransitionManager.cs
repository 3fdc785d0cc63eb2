/*
 * Drives a full-screen sprite overlay to fade the screen in from black, fade it out to black, or
 * flash it to white and back. StartTransition sets the colour, duration and state. Update advances
 * the clock each frame, sets the sprite's alpha from progress, and returns to idle at the end.
 * Other code can poll IsInTransition or GetAlpha, or subscribe to TransitionStarted.
 */
using UnityEngine;

public class TransitionManager : MonoBehaviour
{
	public delegate void TransitionManagerEventHandler();

	public enum eTransitionType
	{
		TT_FADEIN = 0,
		TT_FADEOUT = 1,
		TT_WHITEOUT = 2
	}

	private enum eTransitionState
	{
		TS_IDLE = 0,
		TS_FADEIN = 1,
		TS_FADEOUT = 2,
		TS_WHITEOUT = 3
	}

	/// <summary>
	/// Set in Awake; if several managers exist, the last one to wake is the one reached through
	/// this field.
	/// </summary>
	public static TransitionManager instance;

	public GameObject m_FadeObject;

	public SimpleSprite m_FadeSprite;

	public Camera m_GUICamera;

	private eTransitionState m_State;

	private float m_TransitionLength;

	private float m_CurrentTransitionTime;

	private Color m_CurColour;

	/// <summary>
	/// Raised only when StartTransition actually begins a transition.
	/// </summary>
	public static event TransitionManagerEventHandler TransitionStarted;

	/// <summary>
	/// Starts with an opaque black overlay while idle, so the screen stays black until a fade-in is
	/// started.
	/// </summary>
	private void Awake()
	{
		instance = this;
		m_State = eTransitionState.TS_IDLE;
		m_CurColour = new Color(0f, 0f, 0f, 1f);
		m_FadeObject.SetActive(true);
		m_FadeSprite.SetColor(m_CurColour);
	}

	/// <summary>
	/// A fade-in always restarts from opaque black, and a whiteout restarts from clear white.
	/// </summary>
	public void StartTransition(eTransitionType TransitionType, float TransitionLength)
	{
		bool isStarted = false;
		if (TransitionType == eTransitionType.TT_FADEIN)
		{
			m_TransitionLength = TransitionLength;
			m_CurrentTransitionTime = 0f;
			m_CurColour.r = (m_CurColour.g = (m_CurColour.b = 0f));
			m_CurColour.a = 1f;
			m_FadeSprite.SetColor(m_CurColour);
			m_FadeObject.SetActive(true);
			m_State = eTransitionState.TS_FADEIN;
			isStarted = true;
		}
		else if (TransitionType == eTransitionType.TT_FADEOUT)
		{
			// A fade-out requested during a fade-out is ignored and does not raise
			// TransitionStarted.
			if (m_State != eTransitionState.TS_FADEOUT)
			{
				// Reversing a fade-in keeps the overlay from jumping. For example, a 2 s fade-in
				// at 0.5 s has progress 0.25 and alpha 0.75. A new 1 s fade-out starts at 0.75 s,
				// where its alpha is also 0.75.
				if (m_State == eTransitionState.TS_FADEIN)
				{
					float progress = m_CurrentTransitionTime / m_TransitionLength;
					m_TransitionLength = TransitionLength;
					m_CurrentTransitionTime = (1f - progress) * TransitionLength;
				}
				else
				{
					m_TransitionLength = TransitionLength;
					m_CurrentTransitionTime = 0f;
				}
				m_CurColour.r = (m_CurColour.g = (m_CurColour.b = 0f));
				m_CurColour.a = 0f;
				m_FadeObject.SetActive(true);
				m_State = eTransitionState.TS_FADEOUT;
				isStarted = true;
			}
		}
		else if (TransitionType == eTransitionType.TT_WHITEOUT)
		{
			m_TransitionLength = TransitionLength;
			m_CurrentTransitionTime = 0f;
			m_CurColour.r = (m_CurColour.g = (m_CurColour.b = 1f));
			m_CurColour.a = 0f;
			m_FadeObject.SetActive(true);
			m_State = eTransitionState.TS_WHITEOUT;
			isStarted = true;
		}
		else
		{
			m_TransitionLength = TransitionLength;
			m_CurrentTransitionTime = 0f;
			m_State = eTransitionState.TS_IDLE;
		}
		if (isStarted && TransitionStarted != null)
		{
			TransitionStarted();
		}
	}

	public bool IsInTransition()
	{
		if (m_State == eTransitionState.TS_IDLE)
		{
			return false;
		}
		return true;
	}

	public bool IsNormalFade()
	{
		if (m_State == eTransitionState.TS_FADEIN || m_State == eTransitionState.TS_FADEOUT)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns how much of the scene shows through the overlay: 1 when it is clear, 0 when it is
	/// opaque.
	/// </summary>
	public float GetAlpha()
	{
		return 1f - m_FadeSprite.Color.a;
	}

	/// <summary>
	/// The colour is set from the time before this frame's step is added, so the first frame
	/// renders the starting value.
	/// </summary>
	private void Update()
	{
		if (m_State == eTransitionState.TS_IDLE)
		{
			return;
		}
		float progress = 0f;
		switch (m_State)
		{
		case eTransitionState.TS_FADEIN:
			progress = m_CurrentTransitionTime / m_TransitionLength;
			if (progress < 0f)
			{
				progress = 0f;
			}
			if (progress > 1f)
			{
				progress = 1f;
			}
			m_CurColour.r = (m_CurColour.g = (m_CurColour.b = 0f));
			m_CurColour.a = 1f - progress;
			m_FadeSprite.SetColor(m_CurColour);
			break;
		case eTransitionState.TS_WHITEOUT:
			// The first half of a whiteout raises white alpha from 0 to 1, and the second half
			// lowers it back. For example, with a length of 1, alpha is 0.5 at both 0.25 s and
			// 0.75 s.
			if (m_CurrentTransitionTime < m_TransitionLength / 2f)
			{
				progress = m_CurrentTransitionTime / (m_TransitionLength / 2f);
				if (progress < 0f)
				{
					progress = 0f;
				}
				if (progress > 1f)
				{
					progress = 1f;
				}
				m_CurColour.r = (m_CurColour.g = (m_CurColour.b = 1f));
				m_CurColour.a = progress;
				m_FadeSprite.SetColor(m_CurColour);
			}
			else
			{
				progress = (m_CurrentTransitionTime - m_TransitionLength / 2f) / (m_TransitionLength / 2f);
				if (progress < 0f)
				{
					progress = 0f;
				}
				if (progress > 1f)
				{
					progress = 1f;
				}
				m_CurColour.r = (m_CurColour.g = (m_CurColour.b = 1f));
				m_CurColour.a = 1f - progress;
				m_FadeSprite.SetColor(m_CurColour);
			}
			break;
		case eTransitionState.TS_FADEOUT:
			progress = m_CurrentTransitionTime / m_TransitionLength;
			if (progress < 0f)
			{
				progress = 0f;
			}
			if (progress > 1f)
			{
				progress = 1f;
			}
			m_CurColour.r = (m_CurColour.g = (m_CurColour.b = 0f));
			m_CurColour.a = progress;
			m_FadeSprite.SetColor(m_CurColour);
			break;
		}
		float deltaTime = Time.deltaTime;
		// Capping the step at 1/30 s stops a long frame from skipping most of a short transition.
		if (deltaTime > 0.033333335f)
		{
			deltaTime = 0.033333335f;
		}
		m_CurrentTransitionTime += deltaTime;
		// A fade-in or whiteout ends by hiding the overlay. A fade-out leaves it active, so the
		// screen stays black.
		if (m_CurrentTransitionTime > m_TransitionLength)
		{
			m_CurrentTransitionTime = m_TransitionLength;
			if (m_State == eTransitionState.TS_FADEIN)
			{
				m_FadeObject.SetActive(false);
				m_State = eTransitionState.TS_IDLE;
			}
			if (m_State == eTransitionState.TS_FADEOUT)
			{
				m_FadeObject.SetActive(true);
				m_State = eTransitionState.TS_IDLE;
			}
			if (m_State == eTransitionState.TS_WHITEOUT)
			{
				m_FadeObject.SetActive(false);
				m_State = eTransitionState.TS_IDLE;
			}
		}
	}
}
