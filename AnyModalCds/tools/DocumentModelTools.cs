using System.Xml;

namespace AnyModalCds.tools
{
	public class DocumentModelTools
	{
		/// <summary>
		/// A document model is an XML document that the editor loads with
		/// SetDocumentModelAsXmlString: content that does not parse, or has no root element, is
		/// refused.
		/// </summary>
		public static bool validateDocumentModelContent(string content)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(content);
				return doc.DocumentElement != null;
			}
			catch (XmlException)
			{
				return false;
			}
		}
	}
}
