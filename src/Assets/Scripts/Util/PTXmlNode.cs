using System.Xml;

/// <summary>
///  An XML element: its name, attributes and child elements
/// </summary>
public class PTXmlNode
{
	private XmlElement m_Element;

	public PTXmlNode(XmlElement element)
	{
		m_Element = element;
	}

	public string Name
	{
		get { return m_Element.Name; }
	}

	// Child elements, in document order
	public PTXmlNodeList ChildNodes
	{
		get
		{
			PTXmlNodeList list = new PTXmlNodeList();
			foreach (XmlNode child in m_Element.ChildNodes)
			{
				XmlElement element = child as XmlElement;
				if (element != null)
				{
					list.Add(new PTXmlNode(element));
				}
			}
			return list;
		}
	}

	// The first child element with this name, or null
	public PTXmlNode SelectSingleNode(string strName)
	{
		foreach (XmlNode child in m_Element.ChildNodes)
		{
			XmlElement element = child as XmlElement;
			if (element != null && element.Name == strName)
			{
				return new PTXmlNode(element);
			}
		}

		return null;
	}

	// The first child element with this name whose attribute has this value, or null
	public PTXmlNode SelectSingleNodeWithAttribute(string strName, string strAttribute, string strValue)
	{
		foreach (XmlNode child in m_Element.ChildNodes)
		{
			XmlElement element = child as XmlElement;
			if (element != null && element.Name == strName &&
				element.HasAttribute(strAttribute) && element.GetAttribute(strAttribute) == strValue)
			{
				return new PTXmlNode(element);
			}
		}

		return null;
	}

	// The child elements with this name
	public PTXmlNodeList SelectNodes(string strName)
	{
		PTXmlNodeList list = new PTXmlNodeList();
		foreach (XmlNode child in m_Element.ChildNodes)
		{
			XmlElement element = child as XmlElement;
			if (element != null && element.Name == strName)
			{
				list.Add(new PTXmlNode(element));
			}
		}
		return list;
	}

	// The elements with this name at any depth below this one
	public PTXmlNodeList SelectDescendantNodes(string strName)
	{
		PTXmlNodeList list = new PTXmlNodeList();
		foreach (XmlNode descendant in m_Element.GetElementsByTagName(strName))
		{
			XmlElement element = descendant as XmlElement;
			if (element != null)
			{
				list.Add(new PTXmlNode(element));
			}
		}
		return list;
	}

	// The attribute's value, or null if it is not there
	public string GetAttribute(string strName)
	{
		if (!m_Element.HasAttribute(strName))
		{
			return null;
		}

		return m_Element.GetAttribute(strName);
	}
}
