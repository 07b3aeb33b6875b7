using System.IO;
using System.Xml;

/// <summary>
///  An XML document read from text, giving access to its root element by name
/// </summary>
public class PTXmlDocument
{
	private XmlDocument m_Document = new XmlDocument();

	// Throws if the text is not well-formed XML
	public void Load(TextReader reader)
	{
		XmlDocument document = new XmlDocument();
		document.Load(reader);
		m_Document = document;
	}

	// The root element if it has this name, otherwise null
	public PTXmlNode SelectSingleNode(string strName)
	{
		XmlElement root = m_Document.DocumentElement;
		if (root != null && root.Name == strName)
		{
			return new PTXmlNode(root);
		}

		return null;
	}
}
