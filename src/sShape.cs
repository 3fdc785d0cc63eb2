/*
 * Shape record: prefab, transform vectors, color and int flip flags, with the constructor
 * presetting an empty id and the SHAPE type.
 */
using UnityEngine;

public class sShape : sObject
{
	public sShape() : base()
	{
		id = string.Empty;
		type = ePageObjectToolType.SHAPE;
	}

	public string prefab { get; set; }
	public Vector3 position { get; set; }
	public Vector3 rotation { get; set; }
	public Vector3 scale { get; set; }
	public Color color { get; set; }
	public int isFlippedH { get; set; }
	public int isFlippedV { get; set; }
}
