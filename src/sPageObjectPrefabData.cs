/*
 * Groups a content pack with a list item string and its data string; the constructor sets all
 * three, and each stays writable.
 */
using UnityEngine;

public class sPageObjectPrefabData
{
	public sPageObjectPrefabData(eContentPack contentPack, string listItem, string listItemData)
	{
		ContentPack = contentPack;
		ListItem = listItem;
		ListItemData = listItemData;
	}

	public eContentPack ContentPack { get; set; }
	public string ListItem { get; set; }
	public string ListItemData { get; set; }
}
