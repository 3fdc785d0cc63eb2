// Stand-in for the EZ GUI plug-in's UIListItemContainer (a list item made of child objects and controls).
using UnityEngine;

/// <summary>
/// A list item that holds other objects as its children (a picture, a button). A tap on it also
/// reaches the first button among its children.
/// </summary>
public class UIListItemContainer : AutoSpriteControlBase
{
	#region Tapping
	protected override void OnTap()
	{
		UIButton button = gameObject.GetComponentInChildren<UIButton>();
		if (null != button && button.IsTappable())
		{
			button.Tap();
		}
	}
	#endregion
}
