using System.Collections;
using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for DocumentModels.
  /// </summary>
  public class DocumentModels
  {
    /// <summary>
    /// The chosen model; the other candidates are kept in alternativeModels.
    /// </summary>
    public DocumentModel selectedModel;
    public ArrayList alternativeModels = new ArrayList();
  }
}
