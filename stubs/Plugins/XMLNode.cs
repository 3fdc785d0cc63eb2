// Stand-in for the XML parser plug-in's XMLNode (plain, members src calls only).
using System.Collections;

/// <summary>
/// One element: "_name", "_text", "@attr" values and child name -> XMLNodeList. Paths step
/// through it with '>': a name picks a child list, a number picks an item of a list, e.g.
/// "story>0>page>1>object" or "texture>0>_text" or "@type".
/// </summary>
public class XMLNode : Hashtable
{
	#region Paths
	public XMLNodeList GetNodeList(string path)
	{
		return GetObject(path) as XMLNodeList;
	}

	public string GetValue(string path)
	{
		return GetObject(path) as string;
	}

	/// <summary>
	/// Null when any step is missing, out of range or of the wrong kind.
	/// </summary>
	private object GetObject(string path)
	{
		object current = this;
		foreach (string step in path.Split('>'))
		{
			XMLNode node = current as XMLNode;
			XMLNodeList list = current as XMLNodeList;
			if (node != null)
			{
				current = node[step];
			}
			else if (list != null)
			{
				int index;
				if (!int.TryParse(step, out index) || index < 0 || index >= list.Count)
				{
					return null;
				}
				current = list[index];
			}
			else
			{
				return null;
			}

			if (current == null)
			{
				return null;
			}
		}
		return current;
	}
	#endregion
}
