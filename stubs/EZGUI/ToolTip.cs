// Stand-in for the EZ GUI plug-in's ToolTip (a text bubble that fades in and out).
using UnityEngine;

/// <summary>
/// A tool tip: a text that fades in and out. OnFadeEvent shows it for a few seconds.
/// </summary>
public class ToolTip : MonoBehaviour
{
	#region Fields
	protected string m_Text = "";
	protected float m_TextSize = 1f;
	protected bool m_IsVisible;
	/// <summary>When a tip shown by OnFadeEvent fades out (Time.time); 0 = it stays.</summary>
	protected float m_FadeOutTime;

	/// <summary>How long OnFadeEvent keeps the tip shown, in seconds.</summary>
	const float DisplayTime = 3f;
	#endregion

	#region Properties
	public bool IsVisible
	{
		get { return m_IsVisible; }
	}
	#endregion

	#region Unity messages
	void Update()
	{
		if (m_IsVisible && 0f < m_FadeOutTime && Time.time >= m_FadeOutTime)
		{
			OnFadeOutEvent();
		}
	}
	#endregion

	#region Text
	public void SetText(string text)
	{
		m_Text = text ?? "";
	}

	public void SetTextSize(float size)
	{
		m_TextSize = size;
	}
	#endregion

	#region Fading
	/// <summary>Shows the tip, then hides it after DisplayTime.</summary>
	public void OnFadeEvent()
	{
		m_IsVisible = true;
		m_FadeOutTime = Time.time + DisplayTime;
	}

	public void OnFadeInEvent()
	{
		m_IsVisible = true;
		m_FadeOutTime = 0f;
	}

	public void OnFadeOutEvent()
	{
		m_IsVisible = false;
		m_FadeOutTime = 0f;
	}
	#endregion
}
