using System.Xml;
using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for RelatedEntityProvider.
  /// </summary>
  public interface RelatedEntityProvider : Plugin
  {
    /// <summary>
    /// Returns an iterator over people related to the given document.
    /// </summary>
    RelatedEntityIterator getRelatedEntityIterator(ObjectId documentId, XmlDocument cdaDocument);
  }
}
