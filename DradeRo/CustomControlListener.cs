using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for CustomControlListener.
  /// </summary>
  public interface CustomControlListener
  {
    /// <summary>
    /// Called with the newly chosen document model.
    /// </summary>
    void workTypeChanged(DocumentModel dm);
  }
}
