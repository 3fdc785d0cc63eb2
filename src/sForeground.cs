/*
 * Page foreground data: a texture string, with the type preset to FOREGROUND.
 */
using UnityEngine;

public class sForeground : sObject
{
	public sForeground() : base()
	{
		type = ePageObjectToolType.FOREGROUND;
	}

	public string texture { get; set; }
}
