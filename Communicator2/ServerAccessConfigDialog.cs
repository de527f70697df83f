using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DradeRo;

namespace Communicator2 {

	/// <summary>
	/// The login of server mode. The server URL prefix and domain are kept in
	/// ServerAccessConfigDialog.config in the current directory, the file DradaTec.ServerAccess
	/// reads them from, and are offered again at the next start. OK hands the credentials to
	/// PluginCache and closes the dialog only when the CredentialVerifier accepts them; otherwise
	/// its message is shown and the dialog stays.
	/// </summary>
	public class ServerAccessConfigDialog : Form {
		private const string configFileName = "ServerAccessConfigDialog.config";

		private TextBox serverUrlPrefixTextBox_ = new TextBox();
		private TextBox domainTextBox_ = new TextBox();
		private TextBox userTextBox_ = new TextBox();
		private TextBox passwordTextBox_ = new TextBox();
		private UserCredentials userCredentials_;
		private int y_ = 8;

		public ServerAccessConfigDialog() {
			NameValueCollection configuration = File.Exists(configFileName) ? DradaTec.Config.load(configFileName) : new NameValueCollection();
			addTextBox("Server URL prefix", serverUrlPrefixTextBox_, configuration["serverUrlPrefix"]);
			addTextBox("Domain", domainTextBox_, configuration["domain"]);
			addTextBox("User", userTextBox_, null);
			addTextBox("Password", passwordTextBox_, null);
			passwordTextBox_.UseSystemPasswordChar = true;
			y_ += 8;
			Button okButton = UI.ControlUtil.addButton(this, "OK", 182, y_, 80, DialogResult.None);
			okButton.Click += new EventHandler(okButton_Click);
			AcceptButton = okButton;
			CancelButton = UI.ControlUtil.addButton(this, "Cancel", 262, y_, 80, DialogResult.Cancel);

			Text = "Login";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(350, y_ + 32);
		}

		/// <summary>
		/// The credentials that passed, once the dialog has closed with OK.
		/// </summary>
		public UserCredentials getUserCredentials() {
			return userCredentials_;
		}

		private void addTextBox(string text, TextBox textBox, string value) {
			Label label = new Label();
			label.SetBounds(8, y_ + 2, 110, 20);
			label.Text = text;
			Controls.Add(label);
			textBox.SetBounds(122, y_, 220, 20);
			textBox.Text = value;
			Controls.Add(textBox);
			y_ += 26;
		}

		private void okButton_Click(object sender, EventArgs e) {
			string message;
			try {
				NameValueCollection configuration = new NameValueCollection();
				configuration["serverUrlPrefix"] = serverUrlPrefixTextBox_.Text;
				configuration["domain"] = domainTextBox_.Text;
				DradaTec.Config.save(configFileName, configuration);
				// Unset, the endpoint is read again from the file just saved by the plug-ins'
				// ServerAccess.
				DradaTec.ServerAccess.setCdsEndpoint(null, null);
				userCredentials_ = new UserCredentials(userTextBox_.Text, passwordTextBox_.Text);
				PluginCache.setCredentials(userCredentials_);
				message = PluginCache.getSingleton().getCredentialVerifier().verifyCredentials();
			} catch (Exception ex) {
				Logging.writeLogLine(ex);
				message = ex.Message;
			}
			if (message == null) {
				DialogResult = DialogResult.OK;
			} else {
				MessageBox.Show(message, Text);
			}
		}
	}
}
