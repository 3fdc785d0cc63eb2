/*
 * Page background data: a texture string and a color, with the type preset to BACKGROUND.
 */
using UnityEngine;

public class sBackground : sObject
{
	public sBackground() : base()
	{
		type = ePageObjectToolType.BACKGROUND;
	}

	public string texture { get; set; }
	public Color color { get; set; }
}
