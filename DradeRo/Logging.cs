/*
 * Static logging: every overload funnels into writeLogLine(line, ex), which forwards to the logger
 * given to setLogger, or falls back to Trace.
 */
using System;

namespace DradeRo
{
  /// <summary>
  /// Summary description for Logging.
  /// </summary>
  public class Logging
  {
    public static void writeLogLine(string line)
    {
      writeLogLine(line, null);
    }

    public static void writeLogLine(Exception ex)
    {
      writeLogLine(null, ex);
    }

    public static void writeLogLine(string line, Exception ex)
    {
      if (logger_ != null)
        logger_.writeLogLine(line, ex);
      else
      {
        if (line != null)
          System.Diagnostics.Trace.Write(line);
        if (ex != null)
          System.Diagnostics.Trace.Write(ex.ToString());
        // Trace.Write adds no newline, so this ends each entry, even when line and ex are both
        // null.
        System.Diagnostics.Trace.Write("\n");
      }
    }

    public static void setLogger(Logger logger) { logger_ = logger; }

    private static Logger logger_;
  }
}
