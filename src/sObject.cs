/*
 * Abstract base for page records, holding the id, tool type and content pack shared by subclasses.
 */
using UnityEngine;

public abstract class sObject
{
	protected sObject()
	{
	}

	public string id { get; set; }
	public ePageObjectToolType type { get; set; }
	public eContentPack contentPack { get; set; }
}
