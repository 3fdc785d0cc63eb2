/*
 * Text record: text, font index, transform vectors and color, with the constructor presetting an
 * empty id and the TEXT type.
 */
using UnityEngine;

public class sTextField : sObject
{
	public sTextField() : base()
	{
		id = string.Empty;
		type = ePageObjectToolType.TEXT;
	}

	public string text { get; set; }
	public int fontIndex { get; set; }
	public Vector3 position { get; set; }
	public Vector3 rotation { get; set; }
	public Vector3 scale { get; set; }
	public Color color { get; set; }
}
