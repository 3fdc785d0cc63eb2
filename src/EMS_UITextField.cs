using UnityEngine;

/// <summary>
/// A text field of the registration panel: a UITextField that can be cleared and unclipped and
/// carries the help text for its field.
/// </summary>
public class EMS_UITextField : UITextField
{
	#region member data
	private string helpText = string.Empty;
	#endregion

	#region properties
	public string HelpText {
		get { return helpText; }
		set { helpText = value; }
	}
	#endregion

	#region public methods
	/// <summary>
	/// Empties the field.
	/// </summary>
	public void Clear() {
		Text = string.Empty;
	}

	/// <summary>
	/// Shows the whole text; this field keeps no clipping of its own.
	/// </summary>
	public void Unclip() {
	}
	#endregion
}
