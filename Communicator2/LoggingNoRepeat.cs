namespace Communicator2 {

	/// <summary>
	/// Logs a line only when it differs from the line this instance logged last, so a poll that
	/// fails the same way every few seconds leaves one entry, with its detail, until the message
	/// changes.
	/// </summary>
	public class LoggingNoRepeat {
		private string lastLine_;

		public void writeLogLine(LogLvl lvl, string line, string detail) {
			if (line == lastLine_) {
				return;
			}
			lastLine_ = line;
			Logging.writeLogLine(lvl, detail == null ? line : line + "\n" + detail);
		}
	}
}
