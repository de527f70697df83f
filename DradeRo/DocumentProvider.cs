using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for DocumentProvider.
  /// </summary>
  public interface DocumentProvider : Plugin
  {
    /// <summary>
    /// Editing and typing are separate document sets for the same job.
    /// </summary>
    CdsDocumentSet getEditingDocument(ObjectId jobId); 
    CdsDocumentSet getTypingDocument(ObjectId jobId); 
  }
}
