using System.Xml;
using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for NormalProvider.
  /// </summary>
  public interface NormalProvider : Plugin
  {
    /// <summary>
    /// Builds an iterator over normals for the given document.
    /// </summary>
    NormalIterator getNormalIterator(ObjectId documentId, XmlDocument cdaDocument);
  }
}
