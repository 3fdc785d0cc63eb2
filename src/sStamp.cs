/*
 * Stamp record: prefab, transform vectors and int flip flags, typed STAMP; unlike sShape it has no
 * color.
 */
using UnityEngine;

public class sStamp : sObject
{
	public sStamp() : base()
	{
		type = ePageObjectToolType.STAMP;
	}

	public string prefab { get; set; }
	public Vector3 position { get; set; }
	public Vector3 rotation { get; set; }
	public Vector3 scale { get; set; }
	public int isFlippedH { get; set; }
	public int isFlippedV { get; set; }
}
