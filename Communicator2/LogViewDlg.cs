using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Communicator2 {

	/// <summary>
	/// Shows the session log as written so far, read-only.
	/// </summary>
	public class LogViewDlg : Form {
		public LogViewDlg() {
			TextBox logTextBox = new TextBox();
			logTextBox.Multiline = true;
			logTextBox.ReadOnly = true;
			logTextBox.ScrollBars = ScrollBars.Both;
			logTextBox.WordWrap = false;
			logTextBox.Dock = DockStyle.Fill;
			logTextBox.Font = new Font(FontFamily.GenericMonospace, 8.25f);
			// The log stays open for writing while it is shown, so it is read with write sharing.
			using (StreamReader reader = new StreamReader(new FileStream(DefaultLogFile.getLogFileName(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) {
				ArrayList lines = new ArrayList();
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine()) {
					lines.Add(line);
				}
				logTextBox.Lines = (string[])lines.ToArray(typeof(string));
			}
			Controls.Add(logTextBox);
			Text = "Session Log";
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(700, 450);
		}
	}
}
