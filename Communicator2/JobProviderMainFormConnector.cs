/*
 * Connects a polling job list to the main editor form. It adds File menu commands and loads the
 * job list's highest-priority job into the form once that job's download reaches a loadable state.
 * Notifications from the job list, from jobs and from upload failures can arrive off the UI
 * thread, so each handler marshals onto the form with Invoke before touching it. The class also
 * handles submitting and resubmitting failed uploads, close options that start or stop job
 * downloads, and shutdown. At startup a crash marker file guards the reload of unsubmitted jobs.
 * It raises JobPreLoad, JobLoaded, JobSubmitted and JobDiscarded for outside listeners.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows.Forms;

using DradeRo;
using AnyModalCds;

namespace Communicator2
{
/// <summary>
/// Summary description for Main.
/// </summary>
public class JobProviderMainFormConnector
{
	/// <summary>
	/// getMoreJobs keeps job downloads running, and the other two options stop them.
	/// finishCurrentAndClose also cancels every unfinished job except the one being edited.
	/// </summary>
	public enum CloseOption
	{
		finishCurrentAndClose,
		finishCurrentAndQueued,
		getMoreJobs
	};
	public delegate void JobStateChangedDelegate(JobEdit job);
	public JobStateChangedDelegate jobStateChangedDelegate;
	private ToolStripMenuItem CommandFinishCurrentAndClose;
	private ToolStripMenuItem CommandFinishCurrentAndQueued;
	private ToolStripMenuItem CommandGetMoreJobs;
	private MainForm mainForm_;
	private AbstractJobList jobList_;
	/// <summary>
	/// Also chooses the status bar text shown when the queue is empty.
	/// </summary>
	private CloseOption closeOption_ = CloseOption.getMoreJobs;
	/// <summary>
	/// Jobs whose upload failed in this session. They are offered again on the next Submit or
	/// Resubmit, after which the list is replaced with a new, empty one.
	/// </summary>
	private ArrayList resubmittableJobs_ = new ArrayList();
	/// <summary>
	/// Shared with the job list and stopped when the form closes.
	/// </summary>
	private NetworkTransferManager networkTransferManager_ = new NetworkTransferManager();

	/// <summary>
	/// The menu is built first, so the Command fields already exist before setCloseOption can run.
	/// A failing reload of unsubmitted jobs is only logged, so the connector is still fully set up.
	/// </summary>
	public JobProviderMainFormConnector(JobProvider jobProvider, MainForm mainForm)
	{
		this.mainForm_ = mainForm;
		customizeUiCommands();
		jobList_ = new JobListPollingServer(jobProvider, mainForm_.getUserCredentials(), networkTransferManager_);
		jobList_.highestPrioJobChanged += new EventHandler(jobList__highestPrioJobChanged);
        string localUserId = mainForm.getUserCredentials().id;
        string remoteUserId = jobList_.getTranscriberObjectId();
        mainForm_.SetUserId(localUserId, remoteUserId);
		mainForm_.Closing += new System.ComponentModel.CancelEventHandler(mainForm__Closing);

		try {
			reloadJobsForResubmit();
		}
		catch (Exception ex) {
			Logging.writeLogLine("reloadJobsForResubmit failed:" + ex.ToString());
		}
	}

	public void setPrefetchJobN(int prefetchJobN)
	{
		jobList_.setPrefetchJobN(prefetchJobN);
	}

	/// <summary>
	/// The job list may raise this event on another thread. Invoke runs the handler on the form's
	/// thread and waits for it.
	/// </summary>
	private void jobList__highestPrioJobChanged(object sender, EventArgs e)
	{
		if (!mainForm_.InvokeRequired) {
			onHighestPrioJobChanged();
		}
		else {
			mainForm_.Invoke(new MethodInvoker(onHighestPrioJobChanged));
		}
	}

	/// <summary>
	/// There are three cases. With an empty queue only the status bar changes. With no job open,
	/// the top job is hooked and may load at once. While another job is being edited, a different
	/// top job is only announced as a STAT job, and only when STAT polling is enabled.
	/// </summary>
	private void onHighestPrioJobChanged()
	{
		try {
			JobEdit job = jobList_.getHighestPrioJob();
			JobEdit currentJob = mainForm_.getCurrentJob();
			if (job == null) {
				if (closeOption_ == CloseOption.getMoreJobs) {
					mainForm_.setStatusBarText(jobList_.getQueueStatusText());
				}
				else {
					mainForm_.setStatusBarText("job queue is empty, stopped requesting " +
							"jobs from server (see File / Close Options)");
				}
			}
			else if (currentJob == null) {
				mainForm_.setStatusBarText("downloading job " + 
							job.getJobStatus().externalId);
				// Attaching the state handler before calling onJobStateChanged lets a job that has
				// already reached a loadable state open right away. Later state changes still
				// reach the handler.
				// Removed first, so a job that becomes the top job again gets the handler only once.
				job.jobStateChanged -= new EventHandler(highestPrioJob_jobStateChanged);
				job.jobStateChanged += new EventHandler(highestPrioJob_jobStateChanged);
				onJobStateChanged(job);
			}
			else if (currentJob != job) {
				if (Util.areStatJobsEnabled() &&
						Util.isStatJobPollingEnabled()) {
					string text = "received STAT job " + job.getJobStatus().externalId;
					Logging.writeLogLine(LogLvl.Event, text);
					mainForm_.setStatusBarText(text);
				}
			}
		}
		catch (Exception ex) {
			Logging.writeLogLine(ex);
		}
	}

	/// <summary>
	/// The sender is the JobEdit whose state changed. It is passed on through Invoke when called
	/// from another thread.
	/// </summary>
	private void highestPrioJob_jobStateChanged(object sender, EventArgs e)
	{
		JobEdit job = (JobEdit)sender;
		if (!mainForm_.InvokeRequired) {
			onJobStateChanged(job);
		}
		else {
			mainForm_.Invoke(new JobStateChangedDelegate(onJobStateChanged),
					new object[] {job});
		}
	}

	/// <summary>
	/// Clears the job list's cache and then disposes the shared plugin providers.
	/// </summary>
	public void deleteOldCachedData()
	{
		jobList_.deleteOldCachedData();
		PluginCache.getSingleton().dispose();
	}

	/// <summary>
	/// The marker file is created before jobs are reloaded and deleted only at the end. If it
	/// exists at startup, the previous reload did not finish, and the user chooses whether to try
	/// again. Answering No deletes the marker and skips the reload. A failure to create the marker
	/// is only logged.
	/// </summary>
	public void reloadJobsForResubmit()
	{
		if (File.Exists("reloadJobsForResubmit.crash")) {
			if (MessageBox.Show("The previous instance of this application had been terminated unexpectedly\n" +
					"while trying to reload unsubmitted jobs. If you think the reason for the\n" +
					"premature termination was a bug then please submit a bug report.\n" +
					"\n" +
					"Do you want to try to reload unsubmitted jobs again ?", "Crash Recovery", 
					MessageBoxButtons.YesNo) == DialogResult.No) {
				Util.DeleteFileIfExists("reloadJobsForResubmit.crash");
				return;
			}
		}
		else {
			try {
				StreamWriter streamWriter = File.CreateText("reloadJobsForResubmit.crash");
				streamWriter.Close();
			}
			catch (Exception ex) {
				Logging.writeLogLine(ex);
			}
		}

		IEnumerator jobEdits = JobEdit.loadAllJobs().GetEnumerator();
		ArrayList resubmittableJobs = new ArrayList();

		while (jobEdits.MoveNext()) {
			JobEdit jobEdit = (JobEdit)jobEdits.Current;
			try {
				// Submitting, SubmitFailed and EditComplete jobs can be resubmitted. Submitted and
				// download states are skipped silently, and any other state is logged. An error on
				// one job is logged and the loop goes on.
				if (jobEdit.getState() == JobEdit.State.Submitting ||
					jobEdit.getState() == JobEdit.State.SubmitFailed ||
					jobEdit.getState() == JobEdit.State.EditComplete) {
					resubmittableJobs.Add(new ResubmittableJob(jobEdit));
				}
				else if (jobEdit.getState() != JobEdit.State.Submitted &&
						jobEdit.getState() != JobEdit.State.DownloadFailed &&
						jobEdit.getState() != JobEdit.State.Downloading &&
						jobEdit.getState() != JobEdit.State.DownloadComplete &&
						jobEdit.getState() != JobEdit.State.DownloadingAudio &&
						jobEdit.getState() != JobEdit.State.DownloadComplete) {
					Logging.writeLogLine("reloadJobsAfterCrash: unknown job state " +
							jobEdit.getState().ToString() + 
							" for " + Util.cdsObjectId2string(jobEdit.getJobStatus().jobId));
				}
			}
			catch (Exception ex) {
				Logging.writeLogLine("reloadJobsAfterCrash " + 
						Util.cdsObjectId2string(jobEdit.getJobStatus().jobId) +
						" : " + ex.ToString());
			}
		}

		if (resubmittableJobs.Count > 0) {
			resubmitJobs(resubmittableJobs);
		}
		Util.DeleteFileIfExists("reloadJobsForResubmit.crash");
	}

	/// <summary>
	/// Cancelling the dialog submits nothing. Otherwise only the jobs left selected are submitted.
	/// A failure on one job is logged and does not stop the others, and the dialog is disposed in
	/// both cases.
	/// </summary>
	private void resubmitJobs(ArrayList resubmittableJobs)
	{
		ResubmitDialog resubmitDialog = new ResubmitDialog((ResubmittableJob[])resubmittableJobs.ToArray(typeof(ResubmittableJob)));
		if (resubmitDialog.ShowDialog(mainForm_) != DialogResult.Cancel) {
			foreach (ResubmittableJob resubmitable in resubmitDialog.getResubmittedJobs()) {
				if (resubmitable.isSelected) {
					JobEdit jobEdit = resubmitable.getJobEdit();
					try {
						jobList_.submitJob(jobEdit, new JobUploadFailureDelegate(onSubmitFailed));
						Logging.writeLogLine(LogLvl.Event, "started resubmitting job " + 
								jobEdit.getJobStatus().externalId, 
								Util.cdsObjectId2string(jobEdit.getJobStatus().jobId));
					}
					catch (Exception ex) {
						Logging.writeLogLine(LogLvl.Event, "failed resubmitting job " + 
								jobEdit.getJobStatus().externalId, 
								Util.cdsObjectId2string(jobEdit.getJobStatus().jobId), ex);
					}
				}
			}
		}
		resubmitDialog.Dispose();
	}

	public void setCloseOption(CloseOption option)
	{
		Logging.writeLogLine("setCloseOption " + option.ToString());
		this.closeOption_ = option;
		if (option == CloseOption.getMoreJobs) {
			jobList_.startJobDownloads();
		}
		else {
			jobList_.stopJobDownloads();
			if (option == CloseOption.finishCurrentAndClose) {
				jobList_.cancelUnfinishedJobsExceptForCurrent(mainForm_.getCurrentJob());
			}
		}
		// Exactly one of the three close-option menu items ends up checked.
		CommandGetMoreJobs.Checked = option == CloseOption.getMoreJobs;
		CommandFinishCurrentAndClose.Checked = option == CloseOption.finishCurrentAndClose;
		CommandFinishCurrentAndQueued.Checked = option == CloseOption.finishCurrentAndQueued;
	}

	/// <summary>
	/// Unsubscribes the handler when constructed and subscribes it again on Dispose. Used in a
	/// using block, it keeps job-list change notifications from reaching the handler for the
	/// duration of that block.
	/// </summary>
	private class JobListChangeEventDetacher : IDisposable
	{
		private AbstractJobList jobList_;
		private EventHandler handler_;

		public JobListChangeEventDetacher(AbstractJobList jobList, EventHandler handler)
		{
			this.jobList_ = jobList;
			this.handler_ = handler;
			jobList_.highestPrioJobChanged -= handler_;
		}

		public void Dispose()
		{
			jobList_.highestPrioJobChanged += handler_;
		}
	}

	/// <summary>
	/// If the ownership check throws, doesOwnJob stays true and loading goes ahead. If the job is
	/// not owned or the form refuses to load it, the job is cancelled in the list and no events are
	/// raised. On success, JobPreLoad fires before JobLoaded.
	/// </summary>
	private void loadJob(JobEdit jobEdit)
	{
		Logging.writeLogLine("loadJobIntoEditor " + Util.cdsObjectId2string(jobEdit.getJobStatus().jobId));
		bool doesOwnJob = true;
		try {
			doesOwnJob = jobList_.doesOwnJob(jobEdit);
			if (!doesOwnJob) {
				Logging.writeLogLine(LogLvl.Event, "discarded job " + 
						jobEdit.getJobStatus().externalId, 
						Util.cdsObjectId2string(jobEdit.getJobStatus().jobId));
			}
		}
		catch (Exception ex) {
			Logging.writeLogLine(ex);
		}
		bool success = doesOwnJob && mainForm_.loadJob(jobEdit);
		if (!success) {
			jobList_.cancelJob(jobEdit);
			return;
		}
		OnJobPreLoad(new JobLoadEventArgs());
		OnJobLoaded(new JobEventArgs(jobEdit.getJobStatus().jobId));
	}

	/// <summary>
	/// Saves first so the submitted content is the current one. If submitJob throws, the message is
	/// shown and the method returns. The using block still re-attaches the handler, but then no
	/// JobSubmitted event fires and the form is not reset. On success, onHighestPrioJobChanged is
	/// called directly to pick up a change that was suppressed while the handler was detached.
	/// </summary>
	public void submitCurrentJob()
	{
		mainForm_.saveCurrentJob();
		JobEdit currentJob = mainForm_.getCurrentJob();
		using (new JobListChangeEventDetacher(jobList_, jobList__highestPrioJobChanged)) {
			try {
				jobList_.submitJob(currentJob, new JobUploadFailureDelegate(onSubmitFailed));
				Logging.writeLogLine(LogLvl.Event, "finished editting job " + 
						currentJob.getJobStatus().externalId, 
						Util.cdsObjectId2string(currentJob.getJobStatus().jobId));
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message);
				return;
			}
		}
		OnJobSubmitted(new JobEventArgs(currentJob.getJobStatus().jobId));
		mainForm_.reset();
		onHighestPrioJobChanged();
	}

	/// <summary>
	/// updateNow refreshes the list before it is compared with the open job. The method returns
	/// false when the top job is already open. Otherwise it calls mainForm_.loadJob directly, which
	/// bypasses the ownership check and the load events of loadJob.
	/// </summary>
	public bool switchToStatJob()
	{
		jobList_.updateNow();
		JobEdit highestPrioJob = jobList_.getHighestPrioJob();
		if (highestPrioJob == mainForm_.getCurrentJob()) {
			return false;
		}
		mainForm_.saveCurrentJob();
		mainForm_.loadJob(highestPrioJob);
		return true;
	}

	/// <summary>
	/// Acts only when no job is open and the changed job is still the top job. The state must also
	/// be DownloadFailed, DownloadingAudio or DownloadComplete.
	/// </summary>
	private void onJobStateChanged(JobEdit job)
	{
		if (mainForm_.getCurrentJob() == null) {
			JobEdit highestPrioJob = jobList_.getHighestPrioJob();
			if (highestPrioJob != null) {
				if (highestPrioJob == job) {
					if (highestPrioJob.getState() == JobEdit.State.DownloadFailed ||
							highestPrioJob.getState() == JobEdit.State.DownloadingAudio ||
							highestPrioJob.getState() == JobEdit.State.DownloadComplete) {
						switchToNextJob();
					}
				}
			}
		}
	}

	/// <summary>
	/// The form is always reset. The job is then loaded only if its state is at least
	/// DownloadingAudio in JobEdit.State's declared order; otherwise the form stays empty.
	/// </summary>
	private void switchToNextJob()
	{
		mainForm_.reset();
		JobEdit highestPrioJob = jobList_.getHighestPrioJob();
		if (highestPrioJob != null) {
			if (highestPrioJob.getState() >= JobEdit.State.DownloadingAudio) {
				loadJob(highestPrioJob);
			}
		}
	}

	/// <summary>
	/// Closing goes through two prompts: confirming that an open job will be discarded, and then a
	/// dialog while uploads are still running. Cancelling either one keeps the form open. Only when
	/// neither is cancelled is JobDiscarded raised, and then downloads, transfers and the server
	/// session are shut down.
	/// </summary>
	private void mainForm__Closing(object sender, System.ComponentModel.CancelEventArgs e)
	{
		Logging.writeLogLine("MainForm.OnClosing starts");
		bool haveNoEditittingJob = jobList_.getHighestPrioJob() == null;
		if (!haveNoEditittingJob) {
			if (MessageBox.Show("Do you really want to exit?"		+ "\n"  +
				"\n"  +
				"The currently edited document will be discarded. All prefetched jobs"		+ "\n"  +
				"and the currently edited one will be returned to the server." + "\n"  +
				"\n"  +
				"To improve job turn around times and bandwidth usage please select"      + "\n"  +
				"the appropriate close option next time (menu File - Close Options).", 
				"AnyModalEdit", MessageBoxButtons.YesNo) != DialogResult.Yes) {
				e.Cancel = true;
			}
		}
		if (!e.Cancel && !jobList_.areAllJobUploadsComplete()) {
			Logging.writeLogLine("MainForm.OnClosing shows ShutdownMessageBox");
			ShutdownMessageBox box = new ShutdownMessageBox(jobList_);
			if (box.ShowDialog(mainForm_) == DialogResult.Cancel) {
				Logging.writeLogLine("MainForm.OnClosing ShutdownMessageBox was cancelled");
				e.Cancel = true;
			}
		}
		// The open job is discarded only once every prompt has agreed to close.
		JobEdit currentJob = mainForm_.getCurrentJob();
		if (!e.Cancel && currentJob != null) {
			OnJobDiscarded(new JobEventArgs(currentJob.getJobStatus().jobId));
		}
		if (!e.Cancel) {
			// A new delegate for the same method and target compares equal, so this removes the
			// subscription added in the constructor.
			jobList_.highestPrioJobChanged -= new EventHandler(jobList__highestPrioJobChanged);
			jobList_.stopJobDownloads();
			networkTransferManager_.stopTransfers();
			try {
				jobList_.logout();
			}
			catch (Exception ex) {
				Logging.writeLogLine(ex);
			}
		}
		Logging.writeLogLine("MainForm.OnClosing returns Cancel=" + e.Cancel);
	}

	public delegate void SubmitFailedDelegate(JobEdit job, Exception uploadException);
	
	/// <summary>
	/// Used as the upload-failure callback and can run on a transfer thread, so it marshals onto
	/// the form before showing UI.
	/// </summary>
	private void onSubmitFailed(JobEdit job, Exception uploadException)
	{
		if (mainForm_.InvokeRequired) {
			mainForm_.Invoke(new SubmitFailedDelegate(onSubmitFailed_), new object[]{job, uploadException});
		}
		else {
			onSubmitFailed_(job, uploadException);
		}
	}

	/// <summary>
	/// Exceptions here are logged and swallowed, so a failure in the notification cannot escape
	/// back to the caller.
	/// </summary>
	private void onSubmitFailed_(JobEdit job, Exception uploadException)
	{
		try {
			string msg = "Submitting job " + job.getJobStatus().externalId +
				" failed.\n" +
				"Reason: " + uploadException.Message + "\n" +
				"You can retry submitting later.";
			mainForm_.setStatusBarText(msg);
			MessageBox.Show(msg);
			resubmittableJobs_.Add(new ResubmittableJob(job));
		}
		catch (Exception ex) {
			Logging.writeLogLine(ex);
		}
	}

	/// <summary>
	/// Builds a File menu and inserts it as the first top-level item. The STAT switch command
	/// appears only when STAT jobs are enabled. The close-option items are kept in fields so
	/// setCloseOption can set their check marks.
	/// </summary>
	private void customizeUiCommands()
	{
		MenuStrip menu = mainForm_.getMainMenu();

		ToolStripMenuItem fileMenu = new ToolStripMenuItem();
		{
		fileMenu.Text = "&File";

			// Create an element for the new menu
			addCommand(fileMenu.DropDownItems, "&Submit", "Submit");
			addCommand(fileMenu.DropDownItems, "&Resubmit", "Resubmit");
			ToolStripMenuItem closeOptionsMenu = addCommand(fileMenu.DropDownItems, "&Close Options", null);
			if (Util.areStatJobsEnabled()) {
				addCommand(fileMenu.DropDownItems, "Switch To ST&AT Job", "SwitchToStatJob");
			}
			CommandFinishCurrentAndClose = addCommand(closeOptionsMenu.DropDownItems, "Finish &Current and Close", "FinishCurrentAndClose");
			CommandFinishCurrentAndQueued = addCommand(closeOptionsMenu.DropDownItems, "Finish Current and &Queued", "FinishCurrentAndQueued");
			CommandGetMoreJobs = addCommand(closeOptionsMenu.DropDownItems, "Get &More Jobs", "GetMoreJobs");
		}
		menu.Items.Insert(0, fileMenu);
	}

	/// <summary>
	/// A null tag marks a submenu container with no click handler. A non-null tag is the command
	/// name that mainMenu_Click dispatches on.
	/// </summary>
	private ToolStripMenuItem addCommand(ToolStripItemCollection items, string text, string tag)
	{
		ToolStripMenuItem item = new ToolStripMenuItem();
		item.Text = text;
		item.Tag = tag;
		items.Add(item);
		if (tag != null) {
			item.Click += new EventHandler(mainMenu_Click);
		}
		return item;
	}

	/// <summary>
	/// If audio was not played to the end, confirmation is required, and Button2 makes Cancel the
	/// default. A spell check that returns false aborts the submit. A spell check that throws only
	/// warns and lets the submit continue. After submitting, jobs whose earlier upload failed are
	/// offered again.
	/// </summary>
	private void submit()
	{
		Logging.writeLogLine("JobProviderMainFormConnector.submit: maxPlaybackPos=" + mainForm_.getMaxPlaybackPos());
		if (!mainForm_.didPlayTillEndOfAudio()) {
			Logging.writeLogLine("JobProviderMainFormConnector.submit displaying submit confirmation box");
			if (MessageBox.Show("Audio was not played until the end.\n" +
					"Are you sure you want to submit ?", "Submit",
					MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2) == DialogResult.Cancel) {
				Logging.writeLogLine("JobProviderMainFormConnector.submit cancelled by user");
				return;
			}
			Logging.writeLogLine("JobProviderMainFormConnector.submit confirmed by user");
		}
		else {
			Logging.writeLogLine("JobProviderMainFormConnector.submit not displaying submit confirmation box"
					+ " (audio was played until the end)");
		}
		if (mainForm_.getForceSpellCheck()) {
			try {
				if(!mainForm_.SpellCheck())
					return;
			} catch(Exception e) {
				MessageBox.Show("Spell checking failed, most likely because the spell checker isn't installed.\n" +
						"Please uncheck Tools - Options - Force Spellchecking to avoid this message.\n" +
						"Continuing job submission...");
				Logging.writeLogLine(e);
			}
		}

		submitCurrentJob();
		if (resubmittableJobs_.Count > 0) {
			resubmitJobs(resubmittableJobs_);
		}
		resubmittableJobs_ = new ArrayList();
	}

	/// <summary>
	/// Dispatches on the item's Tag string. Any exception from a command is shown to the user and
	/// logged instead of escaping the click handler.
	/// </summary>
	private void mainMenu_Click(object sender, EventArgs e)
	{
		try {
			string tag = (string)((ToolStripMenuItem)sender).Tag;
			if (tag == "Submit") {
				submit();
			}
			if (tag == "Resubmit") {
				resubmitJobs(resubmittableJobs_);
				resubmittableJobs_ = new ArrayList();
			}
			if (tag == "GetMoreJobs") {
				setCloseOption(CloseOption.getMoreJobs);
			}
			if (tag == "FinishCurrentAndClose") {
				setCloseOption(CloseOption.finishCurrentAndClose);
			}
			if (tag == "FinishCurrentAndQueued") {
				setCloseOption(CloseOption.finishCurrentAndQueued);
			}
			if (tag == "SwitchToStatJob") {
				if (!switchToStatJob()) {
					MessageBox.Show("No STAT jobs available.\nThe current document is the highest priority one.");
				}
			}
		}
		catch(Exception ex) {
			MessageBox.Show("Command failed:\n" + ex.Message);
			Logging.writeLogLine(ex);
		}
	}

	#region JobLoaded

	public event JobPreLoadEventHandler JobPreLoad;
	public event JobDiscardedEventHandler JobDiscarded;
	public event JobSubmittedEventHandler JobSubmitted;
	public event JobSubmittedEventHandler JobLoaded;

	/// <summary>
	/// Each raiser checks for null so nothing is invoked when no listener is attached.
	/// </summary>
	protected virtual void OnJobPreLoad(JobLoadEventArgs e) {
		if(JobPreLoad != null)
			JobPreLoad(this, e);
	}

	protected virtual void OnJobDiscarded(JobEventArgs e) {
		if(JobDiscarded != null)
			JobDiscarded(this, e);
	}

	protected virtual void OnJobSubmitted(JobEventArgs e) {
		if(JobSubmitted != null)
			JobSubmitted(this, e);
	}

	protected virtual void OnJobLoaded(JobEventArgs e) {
		if(JobLoaded != null)
			JobLoaded(this, e);
	}

	public delegate void JobPreLoadEventHandler(object sender, JobLoadEventArgs e);
	public delegate void JobDiscardedEventHandler(object sender, JobEventArgs e);
	public delegate void JobSubmittedEventHandler(object sender, JobEventArgs e);
	public delegate void JobLoadedEventHandler(object sender, JobEventArgs e);

	#endregion
}

}
