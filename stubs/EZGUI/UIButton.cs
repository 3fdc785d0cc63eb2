// Stand-in for the EZ GUI plug-in's UIButton (a tappable button with a label).
using UnityEngine;

/// <summary>
/// A button: a control whose tap runs its input delegate and then its methodToInvoke.
/// </summary>
public class UIButton : AutoSpriteControlBase
{
	#region Fields
	#endregion

	#region Copy
	/// <summary>
	/// Takes on another button (a prefab of the same button in another look). The look is art,
	/// which is not here; the source's invoke target is taken when it has one. The input delegate
	/// set on this button stays: the Undo/Redo/Back buttons keep working after a Copy.
	/// </summary>
	public void Copy(UIButton source)
	{
		if (null != source && null != source.scriptWithMethodToInvoke)
		{
			scriptWithMethodToInvoke = source.scriptWithMethodToInvoke;
			methodToInvoke = source.methodToInvoke;
		}
	}
	#endregion
}
