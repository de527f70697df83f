using System;
using System.IO;

namespace Communicator2 {

	/// <summary>
	/// The session log. Each line gets a time stamp, its level and its job id, and is flushed at
	/// once, so a crash log holds every line written before the crash. While a writer is set, the
	/// plug-ins' DradeRo.Logging lines go to the same writer; without one, lines go to trace
	/// output as DradeRo.Logging does.
	/// </summary>
	public class Logging : DradeRo.Logger {
		private static TextWriter writer_;
		private static object lock_ = new object();

		public static void setWriter(TextWriter writer) {
			lock (lock_) {
				writer_ = writer;
			}
			DradeRo.Logging.setLogger(writer == null ? null : new Logging());
		}

		public static void writeLogLine(string line) {
			writeLogLine(LogLvl.Debug, line, null, null);
		}

		public static void writeLogLine(Exception ex) {
			writeLogLine(LogLvl.Debug, null, null, ex);
		}

		public static void writeLogLine(LogLvl lvl, string line) {
			writeLogLine(lvl, line, null, null);
		}

		public static void writeLogLine(LogLvl lvl, string line, string jobId) {
			writeLogLine(lvl, line, jobId, null);
		}

		/// <summary>
		/// Any of line, jobId and ex may be null. Example: "2024-03-05 09:07:02 Event job
		/// 1.2.3/45: started editting job A7".
		/// </summary>
		public static void writeLogLine(LogLvl lvl, string line, string jobId, Exception ex) {
			string text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + lvl +
				(jobId != null ? " job " + jobId : "") + ": " + line +
				(ex != null ? (line != null ? "\n" : "") + ex.ToString() : "");
			lock (lock_) {
				if (writer_ == null) {
					System.Diagnostics.Trace.WriteLine(text);
					return;
				}
				writer_.WriteLine(text);
				writer_.Flush();
			}
		}

		void DradeRo.Logger.writeLogLine(string line, Exception ex) {
			writeLogLine(LogLvl.Debug, line, null, ex);
		}
	}
}
