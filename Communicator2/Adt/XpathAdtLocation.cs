using System;
using System.Xml;

namespace Communicator2.Adt
{
	/// <summary>
	/// The text of the element or attribute that an XPath (prefixes hl7 and mm) selects in the
	/// document. Only a node that is there can be written.
	/// </summary>
	public class XpathAdtLocation : AdtLocation
	{
		private string xpath_;

		public XpathAdtLocation(string xpath)
		{
			xpath_ = xpath;
		}

		public override string getText(XmlDocument doc)
		{
			XmlNode node = doc.SelectSingleNode(xpath_, Util.newCdsXmlNamespaceManager(doc));
			return node == null ? null : node.InnerText;
		}

		public override bool setText(XmlDocument doc, string xmlForm)
		{
			XmlNode node = doc.SelectSingleNode(xpath_, Util.newCdsXmlNamespaceManager(doc));
			if (node == null)
				return false;
			node.InnerText = xmlForm;
			return true;
		}
	}
}
