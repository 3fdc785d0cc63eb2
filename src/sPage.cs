/*
 * Holds a page number, an active content packs string and a lazily created list of sObject
 * records. GetData returns null until AddData runs once; ClearData empties the list but keeps it.
 */
using System.Collections;
using UnityEngine;

public class sPage
{
	public sPage()
	{
	}

	public int pageNumber { get; set; }
	public string activeContentPacks { get; set; }

	private System.Collections.ArrayList objects;

	public void AddData(sObject obj)
	{
		if (objects == null)
		{
			objects = new System.Collections.ArrayList(64);
		}

		objects.Add(obj);
	}

	public System.Collections.ArrayList GetData()
	{
		return objects;
	}

	public void ClearData()
	{
		if(objects != null && objects.Count > 0)
		{
			objects.Clear();
		}
	}
}
