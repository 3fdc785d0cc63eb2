// Stand-in for the XML parser plug-in's XMLNodeList (plain, members src calls only).
using System.Collections;

/// <summary>
/// The child elements of one name, in document order (Count, indexer and foreach from ArrayList).
/// </summary>
public class XMLNodeList : ArrayList
{
}
