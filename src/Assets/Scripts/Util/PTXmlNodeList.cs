/*
 * A growable list of PTXmlNode wrappers that PTXmlNode's queries fill through Add; callers read it
 * by index, by Count or with foreach, and both enumerators pass straight through to the inner
 * List.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  A list of XML elements, in document order
/// </summary>
public class PTXmlNodeList : IEnumerable<PTXmlNode>
{
	private List<PTXmlNode> m_Nodes = new List<PTXmlNode>();

	public int Count
	{
		get { return m_Nodes.Count; }
	}

	public PTXmlNode this[int iIndex]
	{
		get { return m_Nodes[iIndex]; }
	}

	public void Add(PTXmlNode node)
	{
		m_Nodes.Add(node);
	}

	public IEnumerator<PTXmlNode> GetEnumerator()
	{
		return m_Nodes.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return m_Nodes.GetEnumerator();
	}
}
