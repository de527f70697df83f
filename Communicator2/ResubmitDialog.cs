using System;
using System.Drawing;
using System.Windows.Forms;

namespace Communicator2 {

	/// <summary>
	/// Lists the jobs that can be submitted again, each checked at first. Leaving with Resubmit
	/// sets every job's isSelected from its check box; Cancel submits none.
	/// </summary>
	public class ResubmitDialog : Form {
		private ResubmittableJob[] jobs_;
		private CheckedListBox jobListBox_ = new CheckedListBox();

		public ResubmitDialog(ResubmittableJob[] jobs) {
			jobs_ = jobs;
			Label label = new Label();
			label.SetBounds(8, 8, 344, 32);
			label.Text = "These jobs were edited but may not have reached the server.\nCheck the jobs to submit again:";
			Controls.Add(label);
			jobListBox_.SetBounds(8, 44, 344, 200);
			jobListBox_.CheckOnClick = true;
			foreach (ResubmittableJob job in jobs_) {
				jobListBox_.Items.Add(job, job.isSelected);
			}
			Controls.Add(jobListBox_);
			AcceptButton = UI.ControlUtil.addButton(this, "Resubmit", 8, 256, 168, DialogResult.OK);
			CancelButton = UI.ControlUtil.addButton(this, "Cancel", 184, 256, 168, DialogResult.Cancel);
			Text = "Resubmit Jobs";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 285);
		}

		public ResubmittableJob[] getResubmittedJobs() {
			for (int i = 0; i != jobs_.Length; ++i) {
				jobs_[i].isSelected = jobListBox_.GetItemChecked(i);
			}
			return jobs_;
		}
	}
}
