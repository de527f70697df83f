/*
 * A stream filled chunk by chunk that callers drive; pause and stop default to no-ops.
 */
using System.IO;

namespace DradeRo
{
  public abstract class ThrottledStream : System.IO.Stream
  {
    public abstract void downloadNextChunk();
    public abstract bool isDownloadComplete();
    public virtual void pauseDownload() { }
    public virtual void stopDownload() { }
  }
}
