// Stand-in for the EZ GUI plug-in's SimpleSprite (a sprite showing one texture).
using UnityEngine;

/// <summary>
/// A sprite showing one texture.
/// </summary>
public class SimpleSprite : SpriteRoot
{
	#region Fields
	protected Texture m_Texture;
	#endregion

	#region Texture
	public void SetTexture(Texture texture)
	{
		m_Texture = texture;
	}
	#endregion
}
