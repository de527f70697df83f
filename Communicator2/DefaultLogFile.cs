/*
 * Keeps one active log file, logs/log.txt under the temporary root, and hands its writer to
 * Logging. At start, a log.txt still present because closeAndRenameLogFile did not run is renamed
 * with _crash_ and a timestamp before a new file opens. At shutdown Logging is detached before the
 * writer closes, and the file then gets a timestamp suffix. deleteOldLogs removes renamed logs
 * older than 14 days.
 */
using System;
using System.IO;
using System.Collections;

namespace Communicator2 {

	// this class manages the default log file
	public class DefaultLogFile {

		private static StreamWriter logWriter_;

		internal static string getLogFileName() {
			string fileName = Util.getTmpFileRoot()+"logs/log.txt";
			Util.createParentDirs(fileName);
			return fileName;
		}

		public static void closeAndRenameLogFile() {
			// Detached first so that no log line is written to the closed writer.
			Logging.setWriter(null);
			if (logWriter_ != null) {
				logWriter_.Close();
				logWriter_ = null; // protection against multiple calls
				string logFileName = getLogFileName();
				string newName = logFileName + "_" + Util.time2fileName(DateTime.Now);
				File.Move(logFileName, newName);
			}
		}

		public static string renameCrashLogIfNecessaryAndStartNewLog() {
			string oldLogFileName = getLogFileName();

			string crashedLogFileName = null;
			if (File.Exists(oldLogFileName)) { // rename old log file
				crashedLogFileName = oldLogFileName+"_crash_"+Util.time2fileName(DateTime.Now);
				// Clears a name clash from an earlier rename with the same timestamp, so the move
				// does not fail.
				Util.DeleteFileIfExists(crashedLogFileName);
				File.Move(oldLogFileName, crashedLogFileName);
			}
			string logFileName = getLogFileName();
			Util.createParentDirs(logFileName);
			logWriter_ = new StreamWriter(logFileName);

			Logging.setWriter(logWriter_);

			return crashedLogFileName;
		}

		public static void deleteOldLogs() {
			ArrayList filelist = Util.listFilesRec(Util.getTmpFileRoot()+"logs/", "log.txt_*");

			TimeSpan dt;
			foreach(string fileName in filelist) {
				dt = DateTime.Now - new FileInfo(fileName).LastWriteTime;
				// The pattern matches only renamed logs, so the active log.txt is never removed
				// here.
				if (dt.TotalDays > 14) {
					File.Delete(fileName);
				}
			}
		}
	}
}
