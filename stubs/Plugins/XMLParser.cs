// Stand-in for the XML parser plug-in's XMLParser (plain, members src calls only; parsing by System.Xml.Linq).
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

using UnityEngine;

/// <summary>
/// Turns XML text into a tree of XMLNode tables. The returned root holds one entry, the root
/// element's name, mapped to a one-item XMLNodeList with that element's node in it.
/// </summary>
public class XMLParser
{
	#region Parse
	// An '&' that does not start an entity is taken as a plain character, as the app writes text
	// (story labels) without escaping it.
	private static readonly Regex s_BareAmpersand = new Regex("&(?![A-Za-z][A-Za-z0-9]*;|#[0-9]+;|#x[0-9A-Fa-f]+;)");

	/// <summary>
	/// Malformed or empty text gives an empty root, so every path on it reads as missing.
	/// </summary>
	public XMLNode Parse(string content)
	{
		XMLNode root = new XMLNode();

		if (string.IsNullOrEmpty(content))
		{
			return root;
		}

		// A byte order mark read in as text (the story files are written with one) is dropped.
		string text = content.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
		text = s_BareAmpersand.Replace(text, "&amp;");

		XDocument doc;
		try
		{
			doc = XDocument.Parse(text, LoadOptions.PreserveWhitespace);
		}
		catch (XmlException e)
		{
			Debug.Log("XMLParser: " + e.Message);
			return root;
		}

		XMLNodeList list = new XMLNodeList();
		list.Add(MakeNode(doc.Root));
		root[doc.Root.Name.LocalName] = list;
		return root;
	}

	/// <summary>
	/// Keys: "_name" the element name, "_text" its own text ("" when it has none), "@attr" each
	/// attribute, and each child element name mapped to the list of those children in order.
	/// </summary>
	private static XMLNode MakeNode(XElement element)
	{
		XMLNode node = new XMLNode();
		node["_name"] = element.Name.LocalName;

		string text = string.Empty;
		foreach (XNode child in element.Nodes())
		{
			XText childText = child as XText;
			if (childText != null)
			{
				text += childText.Value;
			}
		}
		node["_text"] = text;

		foreach (XAttribute attribute in element.Attributes())
		{
			node["@" + attribute.Name.LocalName] = attribute.Value;
		}

		foreach (XElement childElement in element.Elements())
		{
			string key = childElement.Name.LocalName;
			XMLNodeList list = node[key] as XMLNodeList;
			if (list == null)
			{
				list = new XMLNodeList();
				node[key] = list;
			}
			list.Add(MakeNode(childElement));
		}

		return node;
	}
	#endregion
}
