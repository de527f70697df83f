using System;

namespace DradeRo
{
  /// <summary>
  /// Summary description for Logger.
  /// </summary>
  public interface Logger
  {
    /// <summary>
    /// Line or ex may be null, as Logging passes either alone.
    /// </summary>
    void writeLogLine(string line, Exception ex);
  }
}
