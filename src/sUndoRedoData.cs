/*
 * Undo/redo entry holding an origin and an active content packs string, starting as origin NULL
 * and an empty string.
 */
using UnityEngine;

public class sUndoRedoData : sObject
{
	public sUndoRedoData() : base()
	{
		origin = eUndoRedoOrigin.NULL;
		activeContentPacks = string.Empty;
	}

	public eUndoRedoOrigin origin {get; set;}
	public string activeContentPacks { get; set; }
}
