/*
 * Starts a single-instance Windows Forms editor, sets up its session log, refuses to run once a
 * configured expiry has passed, and then opens the main window in one of two modes. Lesson mode
 * lists local lesson files, and server mode takes jobs from a configured JobProvider plug-in. The
 * static fields form, connector_, loadedFileName_ and jobSelectionDialog_ carry state from Main to
 * the File menu handlers. A job is built from an XML document and any sibling audio,
 * document-model and related-entity files found beside it. Submit writes the edited text back
 * either beside the lesson or over the opened file.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Configuration;

using DradeRo;
using DradaTec;
using AnyModalCds;


namespace Communicator2
{
	/// <summary>
	/// Entry point plus the File menu handlers; every member is static, so the handlers share one
	/// main window and one job selection dialog for the whole run.
	/// </summary>
	public class App
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment for common dialogs, clipboard and
		/// drag-and-drop.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// verify that no other copy of the application is running

            if (Util.isCopyOfRunningProcess()) {
                // This check runs before the log is touched, so a second copy exits without
                // renaming or starting any log file.
                MessageBox.Show("This application is running already.\nRunning a second copy of the application is not possible.\nIf the running application is frozen (I can't tell)\nthen please kill it before restarting it.");
                return;
            }

			// rename crash log and create a new log file, if anything goes wrong let the user know

            string crashLogCopy = null;
            try {
                // The returned path is non-null only when an earlier crash log was copied aside;
                // it is logged once logging works.
                crashLogCopy = DefaultLogFile.renameCrashLogIfNecessaryAndStartNewLog();
            } catch (Exception) {
                MessageBox.Show("Cannot rename log file. Please contact customer support.");
                return;
            }
            
            // The version line is written before anything else can fail, so every session log
            // identifies the build.
            Logging.writeLogLine("Communicator2 version " + AboutDlg.getVersionNumber());
            Logging.writeLogLine(LogLvl.Event, "application started", null, null);
            
            if (crashLogCopy != null) {
                Logging.writeLogLine("copied crash log to " + crashLogCopy);
            }

			// check the expiration date

			if (didApplicationExpire()) {
				// The check runs after logging starts, so an expired start still leaves a session
				// log.
				MessageBox.Show(
					"This installation was time-limited and has expired.\n" +
					"Please contact support for an update.");
				return;
			}

			// Assigned to the static field so the menu handlers can reach the window after Main
			// enters the message loop.
			form = null;
			// Cleared only in the outer catch, which skips the final collection and log close.
			bool finishThreadHousekeeping = true;
			try 
			{
				// A JobProvider plug-in named in App.config (assembly.dll#Class) runs server mode
				// instead of lesson mode.
				string jobProvider = ConfigurationSettings.AppSettings["JobProvider"];
				// A missing JobProvider key gives lesson mode with no credentials; startServerMode
				// returns null when its login dialog is cancelled.
				form = jobProvider == null ? new MainForm(null) : startServerMode(jobProvider);
				if (form == null) {
					// the login was cancelled
					DefaultLogFile.closeAndRenameLogFile();
					return;
				}
                // Sets auto-capitalisation to follow two spaces after a period.
                form.setAutoCapSpacesAfterPeriod(2);
                try {
                    // A missing or unreadable saved window position is ignored, so start-up goes
                    // on with the default placement.
                    form.loadScreenLocation();
                } catch (Exception) {
                }

                MenuStrip mainMenu = form.getMainMenu();

				ToolStripMenuItem fileMenu = new ToolStripMenuItem("File");

				string trainerMode = ConfigurationSettings.AppSettings["EnableTrainerFeatures"];
				// Only the exact text "yes" enables trainer features; a missing key or any other
				// value leaves them off.
				bool trainerModeEnabled = (trainerMode != null && trainerMode == "yes");

				ToolStripMenuItem openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                // Trainer mode relabels the item because a second Open item for raw CDS documents
                // follows.
                openMenuItem.Text = trainerModeEnabled ? "&Open Lesson" : "&Open";
				openMenuItem.Click += new EventHandler(commandOpenLesson_Click);
				fileMenu.DropDownItems.Add(openMenuItem);

				ToolStripMenuItem submitMenuItem = new System.Windows.Forms.ToolStripMenuItem("Submit");
				submitMenuItem.Text = "&Submit";
				submitMenuItem.Click += new EventHandler(commandSubmit_Click);
				fileMenu.DropDownItems.Add(submitMenuItem);

				// Only trainers get the item that opens an arbitrary XML document directly.
				if (trainerModeEnabled) {
					ToolStripMenuItem openFileMenuItem = new ToolStripMenuItem();
					openFileMenuItem.Text = "Open CDS &Document";
					openFileMenuItem.Click += new EventHandler(commandOpenFile_Click);
					fileMenu.DropDownItems.Add(openFileMenuItem);
				}

				// Inserted at position 0 so File is the first menu.
				// In server mode JobProviderMainFormConnector has put its own File menu there.
				if (jobProvider == null) {
					mainMenu.Items.Insert(0, fileMenu);
				}

				// Blocks until the main window closes; everything below is shutdown work.
				System.Windows.Forms.Application.Run(form);

				try 
				{                                                
					// Failures anywhere in this block are only logged, so the log file is still
					// closed and renamed afterwards.
					form.saveScreenLocation();
					// connector_ is set only in server mode, so lesson mode clears the local job
					// cache instead.
					if (connector_ != null) {
						connector_.deleteOldCachedData();
					} else {
						JobEdit.deleteOldCachedData();
					}
                    DefaultLogFile.deleteOldLogs();
				} 
				catch (Exception ex) 
				{
                    Logging.writeLogLine("form.deleteOldCachedData failed: " + ex.ToString());
				}
			} 
			catch (Exception ex) 
			{
				finishThreadHousekeeping = false; // since there was an exception being multi-threaded, we may not yet be done
				Logging.writeLogLine("Main(): " + ex.ToString());
				MessageBox.Show(ex.ToString());
			}
			if (finishThreadHousekeeping) {
				// Collects before closing the log, so finalizers that run here can still write to
				// it.
				GC.Collect();
                DefaultLogFile.closeAndRenameLogFile();
            }
        }

        /// <summary>
        /// Server mode: the user logs in with ServerAccessConfigDialog, which hands the credentials
        /// to PluginCache, and the configured JobProvider feeds the main window through
        /// JobProviderMainFormConnector, which adds the File menu. Job downloads start once the
        /// window is shown. Null when the login is cancelled.
        /// </summary>
        private static MainForm startServerMode(string jobProvider)
        {
            ServerAccessConfigDialog loginDialog = new ServerAccessConfigDialog();
            // Anything but OK counts as a cancelled login; Main then closes the log and exits.
            if (loginDialog.ShowDialog() != DialogResult.OK) {
                return null;
            }
            UserCredentials userCredentials = loginDialog.getUserCredentials();
            MainForm mainForm = new MainForm(userCredentials);
            // If the plug-in is not a JobProvider, the cast throws; Main's outer catch then shows
            // and logs the error.
            connector_ = new JobProviderMainFormConnector(
                (JobProvider)PluginLoader.getInstance(PluginLoader.parseLocationString(jobProvider), userCredentials), mainForm);
            // Downloads are triggered by the Shown event, so they begin only after the window is
            // on screen.
            mainForm.Shown += new EventHandler(mainForm_Shown);
            return mainForm;
        }

        private static void mainForm_Shown(object sender, EventArgs e)
        {
            connector_.setCloseOption(JobProviderMainFormConnector.CloseOption.getMoreJobs);
        }

        /// <summary>
        /// Null in lesson mode; Main uses this to choose which cache cleanup to run at shutdown.
        /// </summary>
        private static JobProviderMainFormConnector connector_;
        /// <summary>
        /// Non-null only while the current job came from Open CDS Document; Submit then overwrites
        /// that file instead of saving beside a lesson.
        /// </summary>
        private static string loadedFileName_ = null;

        private static void commandOpenLesson_Click(object sender, EventArgs e)
        {
            try {
                // Built once and reused; the job list is read from disk only in its constructor,
                // so lesson files added later appear after a restart. If the jobs folder is
                // missing, the constructor throws, the field stays null, and the next click
                // retries.
                if (jobSelectionDialog_ == null) {
                    jobSelectionDialog_ = new JobSelectionDialog();
                }
                if (jobSelectionDialog_.ShowDialog() == DialogResult.OK)
                {
                    // Cleared so that a later Submit goes through the lesson save path rather than
                    // overwriting a previously opened file.
                    loadedFileName_ = null;
                    JobEdit job = jobSelectionDialog_.getSelectedJob();
                    // A false result and a thrown exception are reported differently: the first
                    // asks the user to read the log, the second shows its message.
                    if (!form.loadJob(job)) {
                        MessageBox.Show("Failed loading job.\nSee session log for details.");
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show("command failed: " + ex.Message); 
                Logging.writeLogLine(ex);
            }
        }

        private static void commandOpenFile_Click(object sender, EventArgs e)
        {
            try 
            {
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Filter = "CDA xml files (*.xml)|*.xml|All files (*.*)|*.*";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Cleared before loading, so an exception or a failed load leaves no path from
                    // an earlier file; it is set only after loadJob succeeds.
                    loadedFileName_ = null;
                    AnyModalCds.ObjectId oid = new AnyModalCds.ObjectId();
                    oid.root = "0";
                    // For C:\x\report.xml the extension is "report.xml", and the root "0" matches
                    // the lesson ids.
                    oid.extension = new FileInfo(ofd.FileName).Name;
                    // createJobEdit cuts the path at its last dot, so sibling files such as
                    // C:\x\report.wav and C:\x\report-dm-1.xml are looked up in the same folder.
                    JobEdit job = JobSelectionDialog.createJobEdit(oid, new FileInfo(ofd.FileName).Name, ofd.FileName);
                    if (form.loadJob(job)) {
                        loadedFileName_ = ofd.FileName;
                    }
                }
            } 
            catch (Exception ex) 
            {
                MessageBox.Show("command failed: " + ex.Message); 
                Logging.writeLogLine(ex);
            }
        }

        /// <summary>
        /// A missing setting counts as expired. "nvr" never expires. Any other value is decrypted,
        /// parsed as DateTime ticks and compared with local time. A parse, decrypt or range error
        /// also counts as expired.
        /// </summary>
        private static bool didApplicationExpire() 
		{
			string expirationDateCrypt = ConfigurationSettings.AppSettings["JobDataSerializationFormat"];
			bool expired = false;
			try {
				if (expirationDateCrypt == null) {
					expired = true;
				}
				else if (expirationDateCrypt == "nvr") {
					// this version is not time limited,
					// for internal use only
					expired = false;
				}
				else {
					long expirationDateLong = long.Parse(Util.pseudoDecrypt(expirationDateCrypt));
					// The long is read as ticks, which are 100-nanosecond intervals from 1 January
					// of year 1. A value outside the DateTime range throws and falls into the
					// catch.
					DateTime expirationDate = new DateTime(expirationDateLong);
					// Uses >=, so the application is already expired at the exact tick stored.
					expired = (DateTime.Now >= expirationDate);
				}
			} catch {
				// if anything goes wrong with setting up the app,
				// we don't want to serve it.
				expired = true;
			}
			return expired;
		}

        private static void commandSubmit_Click(object sender, EventArgs e)
		{
            try {
                // With no job the user is told so, and the form is still reset below.
                JobEdit job = form.getCurrentJob();
                if (job != null) 
				{
                    if (loadedFileName_ == null) {
                        // Forced spell checking applies only to lessons. A false result aborts
                        // before anything is saved and skips the reset. A spell checker exception
                        // is reported, and submission continues.
                        if (form.getForceSpellCheck()) {
                            try {
                                if (!form.SpellCheck()) {
                                    return;
                                }
                            } catch (Exception ex) {
                                MessageBox.Show("Spell checking failed, most likely because the spell checker isn't installed.\n" +   
                                    "Please uncheck Tools - Options - Force Spellchecking to avoid this message.\n" +
                                    "Continuing job submission...");
                                Logging.writeLogLine(ex);
                            }
                        }
                        // saveCurrentJob runs first in both branches before the final edited set
                        // is read; createJobEdit leaves that set null.
                        form.saveCurrentJob();
                        jobSelectionDialog_.saveSelectedJob(job);
                    } else {
                        form.saveCurrentJob();
                        // FileMode.Create truncates the opened file. Only the first document of
                        // the set is written, and the parameterless UTF8Encoding writes no
                        // byte-order mark.
                        StreamWriter sw = new StreamWriter(new FileStream(loadedFileName_, FileMode.Create), new UTF8Encoding());
                        sw.Write(job.getFinalEditedDocumentSet().documents[0].content);
                        sw.Close();
                        // Cleared so that the next Submit cannot overwrite the same file with a
                        // different job.
                        loadedFileName_ = null;
                    }
				} else {
                    MessageBox.Show("No document loaded");
                }
                // Runs after a successful save and after the no-document message; exceptions and a
                // refused spell check skip it.
                form.reset();
            } catch (Exception ex) {
                MessageBox.Show("command failed: " + ex.Message);
                Logging.writeLogLine(ex);
            }
		}
        private static MainForm form;
        private static JobSelectionDialog jobSelectionDialog_; 
    }

	/// <summary>
	/// Modal picker listing the lessons in the jobs folder beside the executable. It also builds
	/// JobEdit objects from files on disk and saves edited lessons back to that folder.
	/// </summary>
	public class JobSelectionDialog : System.Windows.Forms.Form
	{
        private Button cancelButton;
        private Button OkButton;
        private ListBox JobListBox;

		private System.ComponentModel.Container components = null;

		public JobSelectionDialog()
		{
			InitializeComponent();

			// Each .desc file is one lesson; its text is the title shown, and the matching .xml
			// beside it holds the document.
			string [] jobFileNames = Directory.GetFiles(Util.getExeDir() + @"\jobs", "*.desc");
            ArrayList jobs = new ArrayList();
            foreach (string jobFileName in jobFileNames) {
                jobs.Add(new LocalJob(jobFileName));
            }
            // Natural title order, so "Lesson 2" sorts before "Lesson 10".
            jobs.Sort(new CompareLocalJobsByTitle());

            JobListBox.Items.AddRange(jobs.ToArray());
            // Preselecting the first entry lets Enter or OK work at once; with an empty list
            // nothing is selected and getSelectedJob throws.
            if (JobListBox.Items.Count > 0) {
                JobListBox.SelectedIndex = 0;
            }
		}

		public JobEdit getSelectedJob()
		{
            LocalJob lj = (LocalJob)JobListBox.SelectedItem;
            if (lj == null) {
                throw new Exception("no job selected");
            }
            string descFileName = lj.getDescFileName();
            // For jobs\Lesson 3.desc the base is jobs\Lesson 3, the document is jobs\Lesson 3.xml,
            // and the object id extension is "Lesson 3".
            string baseName = descFileName.Substring(0, descFileName.LastIndexOf('.'));
            string docFileName = baseName + ".xml";

            AnyModalCds.ObjectId oid = new AnyModalCds.ObjectId();
            oid.root = "0";
            oid.extension = new FileInfo(baseName).Name;
            return createJobEdit(oid, lj.ToString(), docFileName);
		}

        /// <summary>
        /// Builds a downloaded-state JobEdit for cdaFileName. It looks for companion files named
        /// from the path up to its last dot: base.wav, .spx or .wma for audio, base-dm-N.xml for
        /// document models, and base-relEnt.xml for related entities. A path with no dot makes
        /// Substring throw.
        /// </summary>
        public static JobEdit createJobEdit(AnyModalCds.ObjectId jobId, string externalId, string cdaFileName)
        {
            string baseName = cdaFileName.Substring(0, cdaFileName.LastIndexOf('.'));
            string prefix = baseName + ".";

            JobStatus js = new JobStatus();
            js.jobId = jobId;
            js.externalId = externalId;
            JobEdit jobEdit = new JobEdit(js, DateTime.Now);

            CdsDocument doc = new CdsDocument();
            // FileMode.Open throws if the document is missing, so no JobEdit is returned.
            StreamReader sr = new StreamReader(new FileStream(cdaFileName, FileMode.Open), new UTF8Encoding());
            doc.content = sr.ReadToEnd();
            sr.Close();
            doc.objectId = jobId;

            CdsDocumentSet origDocSet = new CdsDocumentSet();
            // A lesson always holds exactly one document, and it carries the job id as its own
            // object id.
            origDocSet.documents = new CdsDocument[] {doc};
            origDocSet.jobId = js.jobId;
            jobEdit.setOrigDocumentSet(origDocSet);

            // Checked in this order, and only the first existing file is used; the stream goes to
            // the JobEdit and is not closed here.
            string [] audioExtensions = { "wav", "spx", "wma" };
            foreach (string extension in audioExtensions)
            {
                string audioFileName = prefix + extension; 
                if (File.Exists(audioFileName))
                {
                    // The whole file is reported as streamed and complete at once, as if the
                    // download had already finished.
                    jobEdit.audioStreamingStarted(0, new FileStream(audioFileName, FileMode.Open, FileAccess.Read));
                    jobEdit.audioStreamingComplete(0);
                    break;
                }
            }

            {
                // support multiple document models.
                ArrayList documentModels = new ArrayList();
                // check if there are multiple models: check for pattern:
                // baseName-dm-1.xml,
                // baseName-dm-2.xml, ...
                while (true) {
                    // Numbering is 1-based and stops at the first gap: with -dm-1, -dm-2 and -dm-4
                    // present, only two models load.
                    int documentModelIndex = documentModels.Count + 1;
                    string documentModelFile = baseName + "-dm-"+documentModelIndex+".xml";
                    if (!File.Exists(documentModelFile)) break;
                    // load this model into list
                    DocumentModel testModel = new DocumentModel();
                    StreamReader testModelInput = new StreamReader(new FileStream(documentModelFile, FileMode.Open, FileAccess.Read));
                    try
                    {
                        testModel.content = testModelInput.ReadToEnd();
                    }
                    finally
                    {
                        // Disposing in finally closes the file even if reading fails.
                        testModelInput.Dispose();
                    }
                    // ignored because it is not used:
                    testModel.description = "worktype"+documentModelIndex;
                    // worktype is ignored:
                    testModel.worktype = new CodedValue();
                    // any job id is okah, it is ignored.
                    testModel.objectId = Util.string2cdsObjectId("0/noExtension");
                    documentModels.Add(testModel);
                }
                if (documentModels.Count > 0)
                {
                    DocumentModels dms = new DocumentModels();
                    // The first model is selected, and the alternatives list includes it along
                    // with the rest.
                    dms.selectedModel = (DocumentModel)documentModels[0];
                    dms.alternativeModels.AddRange(documentModels);
                    jobEdit.setDocumentModels(dms);
                }
            }

            // new feature: subname1-relEnt.xml contains "relatedEntity" pointers
            // that help putting the names in the lists
            {
                string relatedEntityFileName = baseName + "-relEnt.xml";
                if (File.Exists(relatedEntityFileName))
                {
                    jobEdit.setRelatedEntityIterator(new LegacyDirectoryRelatedEntityIterator(relatedEntityFileName));
                }
            }

            // "examples" is a customer name: the normals are the normals_examples folder beside the
            // exe, like the jobs folder.
            jobEdit.setNormalIterator(new LegacyDirectoryNormalIterator("examples"));

            // we don't want some of the counts to be wrong
            jobEdit.setState(JobEdit.State.DownloadComplete);
            // The edited set stays null until the form saves the current job.
            jobEdit.setFinalEditedDocumentSet(null);

            // we don't want stale auto-save stuff in this lesson, get rid of it
            Util.DeleteFileIfExists(jobEdit.getAutoSaveFileName());
            return jobEdit;
        }

        /// <summary>
        /// Writes every document of the final edited set into the jobs folder. The first document
        /// goes to base.edited.xml, the second to base.edited.2.xml, the third to
        /// base.edited.3.xml, and existing files are overwritten.
        /// </summary>
        public void saveSelectedJob(JobEdit jobEdit)
        {
            // Writes beside the loaded lesson, whose object id extension is its base name in the
            // jobs folder, whatever the list shows now.
            string baseName = Util.getExeDir() + @"\jobs\" + jobEdit.getJobStatus().jobId.extension;
            // An empty document array writes nothing.
            for (int i = 0; i != jobEdit.getFinalEditedDocumentSet().documents.Length; ++i)
            {
                string outputFileName = baseName + ".edited." + ((i == 0) ? "" : ((i+1) + "."))  + "xml";
                StreamWriter strm = new StreamWriter(new FileStream(outputFileName, FileMode.Create), new UTF8Encoding());
                strm.Write(jobEdit.getFinalEditedDocumentSet().documents[i].content);
                strm.Close();
            }
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Because the buttons carry DialogResult values and are set as AcceptButton and
		/// CancelButton, Enter, Escape and clicks all close the modal dialog without any handler
		/// code.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(JobSelectionDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.JobListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(184, 256);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(168, 24);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Cancel";
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(8, 256);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(168, 24);
            this.OkButton.TabIndex = 12;
            this.OkButton.Text = "OK";
            // 
            // JobListBox
            // 
            this.JobListBox.Location = new System.Drawing.Point(8, 8);
            this.JobListBox.Name = "JobListBox";
            this.JobListBox.Size = new System.Drawing.Size(344, 238);
            this.JobListBox.TabIndex = 11;
            this.JobListBox.DoubleClick += new System.EventHandler(this.JobListBox_DoubleClick);
            // 
            // JobSelectionDialog
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(360, 285);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.JobListBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "JobSelectionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "JobSelectionDialog";
            this.ResumeLayout(false);

		}

        private void JobListBox_DoubleClick(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal dialog, the same as pressing OK on the item
            // under the cursor.
            this.DialogResult = DialogResult.OK;
        }

	}

    /// <summary>
    /// One .desc file. The whole file content, including any trailing newline, becomes the title
    /// that the list box shows through ToString.
    /// </summary>
    internal class LocalJob
    {
        string title_;
        string fileName_;

        public LocalJob(string fileName) {
            fileName_ = fileName;
            StreamReader sr = new StreamReader(new FileStream(fileName,FileMode.Open));
            title_ = sr.ReadToEnd();
            sr.Close();
        }

        public override string ToString()
        {
            return title_;
        }

        public string getDescFileName() 
        {
            return fileName_;
        }
    }

    /// <summary>
    /// Orders LocalJob items by their titles, using the numeric-aware comparison below.
    /// </summary>
    internal class CompareLocalJobsByTitle : IComparer 
    {
        CompareIntegerStringsNumerically stringComparer_ = new CompareIntegerStringsNumerically();

        public int Compare(object x, object y)
        {
            LocalJob lhs = (LocalJob)x;
            LocalJob rhs = (LocalJob)y;
            return stringComparer_.Compare(lhs.ToString(), rhs.ToString());
        }
    }

    /// <summary>
    /// Splits both strings into runs of ASCII digits and runs of other characters, then compares
    /// them run by run. Digit runs compare as numbers, so "Lesson 10" comes after "Lesson 9". Other
    /// text compares with String.Compare, which uses the current culture.
    /// </summary>
    internal class CompareIntegerStringsNumerically : IComparer
    {
        public int Compare(object x, object y)
        {
            string lhs = (string)x;
            string rhs = (string)y;
            TextReader lhsReader = new StringReader(lhs);
            TextReader rhsReader = new StringReader(rhs);

            while (true)
            {
                object lhsSs = getNextSubString(lhsReader);
                object rhsSs = getNextSubString(rhsReader);
                // Running out first sorts first; "a1" against "a1b" reaches null against "b" and
                // returns -1.
                if (lhsSs == null || rhsSs == null) 
                {
                    if (lhsSs == null && rhsSs == null) return 0;
                    if (lhsSs == null) return -1;
                    return +1;
                }
                // now we can assume types match
                int c = 0;
                // When one run is text and the other is a number, the number sorts first: "7x"
                // before "x".
                if (lhsSs is string) 
                {
                    if (rhsSs is string) 
                    {
                        // two strings
                        c = String.Compare((string)lhsSs, (string)rhsSs);
                    }
                    else 
                    {
                        c = +1;
                    }
                }
                else 
                {
                    if (rhsSs is string) 
                    {
                        c = -1;
                    }
                    else
                    {
                        // two integers
                        c = compareNumbers((int)lhsSs, (int)rhsSs);
                    }
                }
                if (c != 0) return c;
            }
        }

        /// <summary>
        /// Returns the next maximal run as an int for digits or a string for anything else, or null
        /// at the end of input. Only '0' to '9' count as digits.
        /// </summary>
        private static object getNextSubString(TextReader reader)
        {
            bool startOfString = true;
            bool collectingNumbers = false;

            StringWriter sw = new StringWriter();

            while (true)
            {
                // Peek leaves the first character of the next run unread for the following call.
                int ci = reader.Peek();
                if (ci == -1) break;
                char ch = (char)ci;

                bool digit = '0' <= ch && ch <= '9';
                if (startOfString)
                {
                    collectingNumbers = digit;
                }
                else
                {
                    if (digit != collectingNumbers) break;
                }
                startOfString = false;

                reader.Read(); // eat the character
                sw.Write(ch);
            }

            if (startOfString) return null;     // no characters yet

            string result = sw.ToString();
            if (!collectingNumbers) 
            {
                return result;
            }
            else
            {
                // Leading zeros vanish, so "007" and "7" compare equal. A run above 2147483647
                // makes Parse throw OverflowException, which escapes Compare and the sort in the
                // dialog constructor.
                return Int32.Parse(result);
            }
        }

        /// <summary>
        /// Gives the -1, 0 or +1 result that IComparer callers expect, with no subtraction that
        /// could overflow.
        /// </summary>
        private static int compareNumbers(int a, int b)
        {
            if (a == b) return 0;
            if (a >= b) return +1;
            return -1;
        }

    }

}
