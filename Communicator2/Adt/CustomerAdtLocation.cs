using System;
using System.Xml;

namespace Communicator2.Adt
{
	/// <summary>
	/// The value attribute of the mm:property whose key is src, directly under the document's
	/// mm:customerADT or, with a group, under its mm:propertyGroup of that name. Writing
	/// creates the elements that are missing. With deleteIfValueEquals, an absent property
	/// reads as that value, and writing that value deletes the property.
	/// </summary>
	public class CustomerAdtLocation : AdtLocation
	{
		private string src_;
		private string group_;
		private string deleteIfValueEquals_;

		public CustomerAdtLocation(string src, string group, string deleteIfValueEquals)
		{
			src_ = src;
			group_ = group;
			deleteIfValueEquals_ = deleteIfValueEquals;
		}

		public override string getText(XmlDocument doc)
		{
			XmlElement property = findProperty(doc);
			if (property == null)
				return deleteIfValueEquals_;
			return property.GetAttribute("value");
		}

		public override bool setText(XmlDocument doc, string xmlForm)
		{
			XmlElement property = findProperty(doc);
			if (xmlForm == deleteIfValueEquals_)
			{
				if (property != null)
					property.ParentNode.RemoveChild(property);
				return true;
			}
			if (property == null)
			{
				XmlNode parent = doc.SelectSingleNode("/hl7:ClinicalDocument", Util.newCdsXmlNamespaceManager(doc));
				if (parent == null)
					return false;
				parent = getOrCreateChild(parent, "customerADT", null, null);
				if (group_ != null)
					parent = getOrCreateChild(parent, "propertyGroup", "name", group_);
				property = getOrCreateChild(parent, "property", "key", src_);
			}
			property.SetAttribute("value", xmlForm);
			return true;
		}

		private XmlElement findProperty(XmlDocument doc)
		{
			string xpath = "/hl7:ClinicalDocument/mm:customerADT" +
				(group_ == null ? "" : "/mm:propertyGroup[@name='" + group_ + "']") +
				"/mm:property[@key='" + src_ + "']";
			return (XmlElement)doc.SelectSingleNode(xpath, Util.newCdsXmlNamespaceManager(doc));
		}

		private static XmlElement getOrCreateChild(XmlNode parent, string name, string attribName, string attribValue)
		{
			foreach (XmlNode child in parent.ChildNodes)
			{
				if (child.LocalName == name && child.NamespaceURI == Util.MM_NAMESPACE &&
					(attribName == null || ((XmlElement)child).GetAttribute(attribName) == attribValue))
					return (XmlElement)child;
			}
			XmlElement element = parent.OwnerDocument.CreateElement("mm:" + name, Util.MM_NAMESPACE);
			if (attribName != null)
				element.SetAttribute(attribName, attribValue);
			parent.AppendChild(element);
			return element;
		}
	}
}
