using System.IO;
using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for AudioProvider.
  /// </summary>
  public interface AudioProvider : Plugin
  {
    // The caller of this function is responsible for closing the returned Stream when he's done with it.
    Stream getAudio(ObjectId jobId);
    /// <summary>
    /// Returns null when the addendums are unknown, which differs from an empty array.
    /// </summary>
    ObjectId[] getAddendums(ObjectId jobId); // null when unknown
  }
}
