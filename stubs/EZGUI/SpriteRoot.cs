// Stand-in for the EZ GUI plug-in's SpriteRoot (the base of its sprites: a tint colour and a hidden flag).
using UnityEngine;

/// <summary>
/// A sprite: a tint colour and a hidden flag (nothing is drawn here).
/// </summary>
public class SpriteRoot : MonoBehaviour
{
	#region Fields
	protected Color m_Color = Color.white;
	protected bool m_IsHidden;
	#endregion

	#region Colour
	public Color Color
	{
		get { return m_Color; }
	}

	public void SetColor(Color color)
	{
		m_Color = color;
	}
	#endregion

	#region Hiding
	public void Hide(bool hide)
	{
		m_IsHidden = hide;
	}
	#endregion
}
