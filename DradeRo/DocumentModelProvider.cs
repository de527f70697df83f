using System.Xml;
using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for DocumentModelProvider.
  /// </summary>
  public interface DocumentModelProvider : Plugin
  {
    /// <summary>
    /// Returns the selected model plus alternatives for the given document.
    /// </summary>
    DocumentModels getDocumentModels(ObjectId documentId, XmlDocument cdaDocument);
  }
}
