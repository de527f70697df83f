using System;
using System.Drawing;
using System.Windows.Forms;

namespace Communicator2 {

	/// <summary>
	/// Shown at exit while job uploads are pending. It checks the job list every second and
	/// closes with OK once all uploads are complete; Cancel closes it at once and keeps the
	/// application open.
	/// </summary>
	public class ShutdownMessageBox : Form {
		private AbstractJobList jobList_;
		private Label statusLabel_ = new Label();
		private Timer timer_ = new Timer();

		public ShutdownMessageBox(AbstractJobList jobList) {
			jobList_ = jobList;
			Label label = new Label();
			label.SetBounds(8, 8, 344, 20);
			label.Text = "Waiting for the pending job uploads to complete...";
			Controls.Add(label);
			statusLabel_.SetBounds(8, 32, 344, 20);
			Controls.Add(statusLabel_);
			Button cancelButton = new Button();
			cancelButton.SetBounds(272, 60, 80, 24);
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(cancelButton);
			CancelButton = cancelButton;
			Text = "AnyModalEdit";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 92);
			timer_.Interval = 1000;
			timer_.Tick += new EventHandler(timer__Tick);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			timer__Tick(null, null);
			timer_.Start();
		}

		protected override void OnClosed(EventArgs e) {
			timer_.Stop();
			base.OnClosed(e);
		}

		private void timer__Tick(object sender, EventArgs e) {
			try {
				if (jobList_.areAllJobUploadsComplete()) {
					DialogResult = DialogResult.OK;
				} else {
					statusLabel_.Text = jobList_.getQueueStatusText();
				}
			} catch (Exception ex) {
				Logging.writeLogLine(ex);
			}
		}
	}
}
