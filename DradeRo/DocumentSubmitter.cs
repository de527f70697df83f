using AnyModalCds;

namespace DradeRo
{
  // In-process tool and Framework are clients of this interface.
  // The Visualization Tool, and some implemetations of Framework in in-process mode, are servers of this interface. 
  /// <summary>
  /// Summary description for DocumentSubmitter.
  /// </summary>
  public interface DocumentSubmitter : Plugin
  {
    /// <summary>
    /// Hands the finished document set for the job back to the server side.
    /// </summary>
    void submitDocument(ObjectId jobId, CdsDocumentSet documents);
  }
}
