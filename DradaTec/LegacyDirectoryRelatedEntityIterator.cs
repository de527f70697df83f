/*
 * Reads related entities from an XML file whose root is RelatedEntities, turning each child
 * element into a RelatedEntityFields record. reset loads the file on its first call and on later
 * calls only rewinds to the first child; nextEntity must not be called before reset. The customer
 * name is used directly as a path when such a file exists, otherwise RelatedEntities_<name>.xml in
 * the executable's directory is loaded.
 */
using System;
using System.Xml;
using System.IO;
using DradeRo;

namespace DradaTec
{
  /**
   * This iterator reads XML data encoded in the older "LegacyDirectory" format.
   */
  public class LegacyDirectoryRelatedEntityIterator : RelatedEntityIterator
	{
	  private string customerName_;
		private XmlNode relatedEntitiesNode_;
		private XmlNode relatedEntityNode_;
		
		public LegacyDirectoryRelatedEntityIterator(string customerName)
		{
			customerName_ = customerName;
		}

		public void reset()
		{
			if (relatedEntitiesNode_ == null)
			{
				XmlDocument recipientDb = new XmlDocument();
				// With no resolver, external entities and DTDs referenced by the file are not
				// fetched.
				recipientDb.XmlResolver = null;
				recipientDb.PreserveWhitespace = false;
				recipientDb.Load(
					File.Exists(customerName_) ? customerName_
						: (Util.getExeDir() + "/RelatedEntities_" + customerName_ + ".xml"));
				relatedEntitiesNode_ = recipientDb.SelectSingleNode("/RelatedEntities");
				if (relatedEntitiesNode_ == null)
				{
					throw new Exception("That's not a valid information recipient database");
				}
			}
			// Rewinding points at the first child node, which may be a comment; nextEntity skips
			// such nodes.
			relatedEntityNode_ = relatedEntitiesNode_.FirstChild;
		}
		
		public RelatedEntityFields nextEntity()
		{
			// Comments and other nodes between the entity elements are skipped.
			while (relatedEntityNode_ != null && relatedEntityNode_.NodeType != XmlNodeType.Element)
				relatedEntityNode_ = relatedEntityNode_.NextSibling;
			if (relatedEntityNode_ != null)
			{
				XmlNode relatedEntity = relatedEntityNode_;
            
				// name and addr are dereferenced without null checks, so an entity lacking either
				// throws; missing child elements give empty strings through getInnerText.
				XmlNode nameNode = relatedEntity.SelectSingleNode("name");
				XmlNode addrNode = relatedEntity.SelectSingleNode("addr");
				XmlNode idNode = relatedEntity.SelectSingleNode("ObjectId");

				RelatedEntityFields result = new RelatedEntityFields();
				result.First = getInnerText(nameNode.SelectSingleNode("given"));
				result.Last = getInnerText(nameNode.SelectSingleNode("family"));
				result.Suffix = getInnerText(nameNode.SelectSingleNode("suffix"));
				// For example "1 Main St, Springfield, IL, 62701"; a missing city gives "1 Main
				// St, , IL, 62701".
				result.address = getInnerText(addrNode.SelectSingleNode("streetAddressLine")) + ", "
					+ getInnerText(addrNode.SelectSingleNode("city")) + ", "
					+ getInnerText(addrNode.SelectSingleNode("state")) + ", "
					+ getInnerText(addrNode.SelectSingleNode("postalCode"));

				result.objectId = idNode2Text(idNode);
				
				relatedEntityNode_ = relatedEntityNode_.NextSibling;

				return result;
			}
			return null;
		}
		
    private string getInnerText(XmlNode node)
    {
      if (node != null) 
      { 
        return node.InnerText; 
      }
      return "";
    }
    
    private string idNode2Text(XmlNode idNode)
    {
      if (idNode == null) { return ""; }
      // For example root "1.2.3" and extension "45" give "1.2.3/45"; a missing attribute throws a
      // NullReferenceException.
      return (idNode.Attributes.GetNamedItem("root").Value + "/" + idNode.Attributes.GetNamedItem("extension").Value);
    }
	}
}
