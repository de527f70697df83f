/*
 * Builds a fixed-size About dialog in code: a label naming the program with this assembly's
 * version, and an OK button that closes it.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Communicator2 {

	/// <summary>
	/// Names the program and its version, the version of the Communicator2 assembly.
	/// </summary>
	public class AboutDlg : Form {
		public AboutDlg() {
			Label label = new Label();
			label.SetBounds(8, 8, 264, 40);
			label.Text = "AnyModal Edit\nCommunicator2 version " + getVersionNumber();
			Controls.Add(label);
			Button okButton = new Button();
			okButton.SetBounds(192, 56, 80, 24);
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			Controls.Add(okButton);
			// Using one button as both the accept and the cancel button makes Enter and Escape
			// close the dialog with DialogResult.OK.
			AcceptButton = CancelButton = okButton;
			Text = "About";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(280, 88);
		}

		public static string getVersionNumber() {
			// Version.ToString gives all four parts, major.minor.build.revision.
			return typeof(AboutDlg).Assembly.GetName().Version.ToString();
		}
	}
}
