// Stand-in for the EZ GUI plug-in's UIListItem (an item of a UIScrollList: text, data, colour).
using UnityEngine;

/// <summary>
/// A list item: a control with a text, user data and a tint colour.
/// </summary>
public class UIListItem : AutoSpriteControlBase
{
	#region Fields
	protected Color m_Color = Color.white;
	#endregion

	#region Properties
	public Color Color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}
	#endregion
}
