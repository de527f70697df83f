using System;
using System.Xml;

namespace Communicator2.Adt
{
	/// <summary>
	/// An HL7 person name (given, family and suffix parts) at the XPath src, in the text form
	/// "Family, Given Middle, Suffix". Writing replaces those parts of the name that is there and
	/// keeps its other parts, such as a prefix.
	/// </summary>
	public class CdaNameLocation : AdtLocation
	{
		private string xpath_;

		public CdaNameLocation(string src)
		{
			xpath_ = src;
		}

		public override string getText(XmlDocument doc)
		{
			XmlNode nameNode = doc.SelectSingleNode(xpath_, Util.newCdsXmlNamespaceManager(doc));
			return nameNode == null ? null : personNameXml2string(nameNode);
		}

		public override bool setText(XmlDocument doc, string xmlForm)
		{
			XmlNode nameNode = doc.SelectSingleNode(xpath_, Util.newCdsXmlNamespaceManager(doc));
			if (nameNode == null)
				return false;
			string[] parts = xmlForm.Split(new char[] {','}, 3);
			for (int i = nameNode.ChildNodes.Count - 1; i >= 0; i--)
			{
				XmlNode child = nameNode.ChildNodes[i];
				if (child.NodeType == XmlNodeType.Text || isNamePart(child))
					nameNode.RemoveChild(child);
			}
			if (parts.Length > 1)
			{
				foreach (string given in parts[1].Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries))
					appendPart(nameNode, "given", given);
			}
			appendPart(nameNode, "family", parts[0].Trim());
			if (parts.Length > 2)
				appendPart(nameNode, "suffix", parts[2].Trim());
			return true;
		}

		/// <summary>
		/// "Family, Given Middle, Suffix", leaving out what the name lacks; a name without given
		/// and family parts gives its whole text.
		/// </summary>
		public static string personNameXml2string(XmlNode nameNode)
		{
			string family = joinParts(nameNode, "family");
			string given = joinParts(nameNode, "given");
			string suffix = joinParts(nameNode, "suffix");
			if (family.Length == 0 && given.Length == 0)
				return nameNode.InnerText.Trim();
			string result = family;
			if (given.Length > 0 || suffix.Length > 0)
				result += ", " + given;
			if (suffix.Length > 0)
				result += ", " + suffix;
			return result;
		}

		private static string joinParts(XmlNode nameNode, string partName)
		{
			string result = "";
			foreach (XmlNode child in nameNode.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.LocalName == partName && child.InnerText.Trim().Length > 0)
					result += (result.Length > 0 ? " " : "") + child.InnerText.Trim();
			}
			return result;
		}

		private static bool isNamePart(XmlNode node)
		{
			return node.NodeType == XmlNodeType.Element &&
				(node.LocalName == "given" || node.LocalName == "family" || node.LocalName == "suffix");
		}

		private static void appendPart(XmlNode nameNode, string partName, string text)
		{
			if (text.Length == 0)
				return;
			XmlNode part = nameNode.OwnerDocument.CreateElement(nameNode.Prefix, partName, nameNode.NamespaceURI);
			part.InnerText = text;
			nameNode.AppendChild(part);
		}
	}
}
