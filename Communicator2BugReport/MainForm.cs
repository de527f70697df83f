/*
 * Builds a bug report from a Windows Forms dialog. The user moves locally stored jobs into an
 * attach list; the left list is narrowed by a state filter and a reservation date. A second date
 * selects log files by their last write time. Each change to a filter, a date or the attach list
 * refreshes the lists and decides again whether Save is enabled, which needs at least one attached
 * job or one selected log file. Saving writes a password-protected zip of the attached jobs' files
 * and the selected logs, then closes the form. The filter classes choose which jobs the left list
 * shows, and Util supplies the shared temp folder root, object id conversion and a recursive file
 * search.
 */
using System;
using Communicator2;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Communicator2BugReport
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Jobs that pass the current state filter and reservation date; only this list feeds
        /// buttonAdd_Click.
        /// </summary>
        private System.Windows.Forms.ListBox listBoxLocalJobs;
        /// <summary>
        /// Jobs chosen for the report; saveReport zips every file in each of these jobs' folders,
        /// and a non-empty list alone is enough to enable Save.
        /// </summary>
        private System.Windows.Forms.ListBox listBoxBugReport;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Holds JobEditFilter objects rather than strings; their ToString gives the text shown,
        /// and updateLocalJobListBox casts SelectedItem back to JobEditFilter.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxFilterState;
        private Janus.Windows.UI.CommandBars.UICommandManager uiCommandManager1;
        /// <summary>
        /// The File menu's Save item is a separate instance with the same key; enabling and
        /// disabling is done through this one in tryEnableSaveButton.
        /// </summary>
        private Janus.Windows.UI.CommandBars.UICommand CommandSave;
        private Janus.Windows.UI.CommandBars.UICommand CommandHelpContents;
        private Janus.Windows.UI.CommandBars.UICommand CommandExit;
        private Janus.Windows.UI.CommandBars.UIRebar TopRebar1;
        private Janus.Windows.UI.CommandBars.UICommand CommandSave1;
        private Janus.Windows.UI.CommandBars.UICommand CommandExit1;
        private Janus.Windows.UI.CommandBars.UICommand CommandHelp1;
        private Janus.Windows.UI.CommandBars.UICommand CommandFile;
        private Janus.Windows.UI.CommandBars.UICommand CommandHelp;
        private Janus.Windows.UI.CommandBars.UICommand CommandHelpContents1;
        private Janus.Windows.UI.CommandBars.UICommand CommandSave2;
        private Janus.Windows.UI.CommandBars.UICommand CommandExit2;
        private Janus.Windows.UI.CommandBars.UICommand CommandFile1;
        private Janus.Windows.UI.CommandBars.UICommand CommandHelp2;
        private Janus.Windows.UI.CommandBars.UICommandBar uiCommandBarMainMenu;
        private Janus.Windows.UI.CommandBars.UIRebar BottomRebar1;
        private Janus.Windows.UI.CommandBars.UIRebar LeftRebar1;
        private Janus.Windows.UI.CommandBars.UIRebar RightRebar1;
        private System.Windows.Forms.HelpProvider helpProvider;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DateTimePicker dateTimePickerJobTime;
        /// <summary>
        /// Only the day part of this value matters; updateSelectedLogFiles truncates it to midnight
        /// before comparing.
        /// </summary>
        private System.Windows.Forms.DateTimePicker dateTimePickerLogTime;
        /// <summary>
        /// When unchecked, files whose path ends in "audio.wav" are left out of each attached job.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxAttachAudio;
        private System.Windows.Forms.Label labelLogFileN;

        /// <summary>
        /// Log files selected in the log file time frame filter. Only
        /// a subset of the log files are selected and attached to the
        /// bug report, based on the limit test.
        /// </summary>
        private System.Collections.ArrayList selectedLogFiles_ =
            new System.Collections.ArrayList();

        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The combo box order is all, then the six single states, then "others", which matches
            // any job in none of those six states.
            comboBoxFilterState.Items.Add(new JobEditFilterAll());
            JobEditFilter[] other = new JobEditFilter[]
            {
                new JobEditFilterState("submit failed", 
                         JobEdit.State.SubmitFailed),
                new JobEditFilterState("submitting",
                         JobEdit.State.Submitting),
                new JobEditFilterState("submitted",
                         JobEdit.State.Submitted),
                new JobEditFilterState("edit complete",
                         JobEdit.State.EditComplete),
                new JobEditFilterState("discarded",
                         JobEdit.State.Discarded),
                new JobEditFilterState("download failed",
                         JobEdit.State.DownloadFailed)
                };
            foreach (JobEditFilter filter in other)
            {
                comboBoxFilterState.Items.Add(filter);
            }
            // The same array is shared with the Not filter, so adding a state to it also removes
            // that state from "others".
            comboBoxFilterState.Items.Add(new JobEditFilterNot(other));

            // A filter must be selected before updateLocalJobListBox runs, because it reads
            // SelectedItem and shows no jobs at all while that is null.
            comboBoxFilterState.SelectedItem =
                comboBoxFilterState.Items[0];

            updateLocalJobListBox();
            updateSelectedLogFiles();
            // Must run after both lists are filled, since it reads their counts to decide whether
            // Save is enabled.
            tryEnableSaveButton();

            uiCommandBarMainMenu.CommandClick += 
                new Janus.Windows.UI.CommandBars.CommandEventHandler(
                uiCommandBarMainMenu_CommandClick);

            helpProvider.HelpNamespace = "Communicator2BugReport.chm";
            helpProvider.SetShowHelp(this, true);
            // Only direct children of the form are reached here; controls placed inside the group
            // boxes are not visited by this loop.
            foreach (System.Windows.Forms.Control ctrl in this.Controls)
            {
                helpProvider.SetShowHelp(ctrl, true);
            }
        }

        /// <summary>
        /// Enable save button if there's at least one job in the
        /// job box, or at least one log file.
        /// </summary>
        private void tryEnableSaveButton()
        {
            // Example: no attached jobs and a log date that matches three files gives a count of
            // 3, so Save is enabled; with no jobs and no logs it is disabled.
            CommandSave.IsEnabled =
                (listBoxBugReport.Items.Count > 0) ||
                (selectedLogFiles_.Count > 0);
        }

        private void updateSelectedLogFiles()
        {
            DateTime logTime = dateTimePickerLogTime.Value;
            // Drops the time of day, so a picked value at 15:30 becomes 00:00 of that day and the
            // whole day's files can count.
            DateTime dstTime =
                new DateTime(logTime.Year, logTime.Month, logTime.Day);

            // Logs are read from the logs folder under the shared temp root returned by
            // Util.getTmpFileRoot.
            string path = Util.getTmpFileRoot() + "logs/";

            // Only files whose names start with "log" are considered; if the folder is missing,
            // GetFiles throws, and the callers' handlers show that message.
            string[] logFiles =
                System.IO.Directory.GetFiles(path, "log*");
            // The list is rebuilt from scratch on each call, so a later date can shrink the
            // selection.
            selectedLogFiles_.Clear();
            foreach (string fn in logFiles)
            {
                DateTime t = System.IO.File.GetLastWriteTime(fn);
                // The comparison is strict, so a file last written exactly at midnight of the
                // chosen day is left out.
                if (t > dstTime)
                {
                    selectedLogFiles_.Add(fn);
                }
            }

            labelLogFileN.Text = "(that's " + selectedLogFiles_.Count
                + " log files total)";
        }

        public void updateLocalJobListBox()
        {
            // All jobs are reloaded on every refresh, so jobs created while the form is open
            // appear the next time a filter or date changes.
            System.Collections.ArrayList jobs =
                JobEdit.loadAllJobs();

            listBoxLocalJobs.Items.Clear();
            JobEditFilter filter =
                (JobEditFilter) comboBoxFilterState.SelectedItem;

            DateTime jobTime = dateTimePickerJobTime.Value;
            DateTime dstTime =
                new DateTime(jobTime.Year, jobTime.Month, jobTime.Day);

            foreach (JobEdit job in jobs)
            {
                // A job is shown only if the filter accepts it and it was reserved at or after
                // midnight of the picked day; unlike the log check, this comparison is inclusive.
                if ((filter != null) &&
                    (filter.filter(job)) &&
                    (job.getReservationTime() >= dstTime))
                {
                    listBoxLocalJobs.Items.Add(job);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.listBoxLocalJobs = new System.Windows.Forms.ListBox();
            this.listBoxBugReport = new System.Windows.Forms.ListBox();
            this.comboBoxFilterState = new System.Windows.Forms.ComboBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dateTimePickerJobTime = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxAttachAudio = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.dateTimePickerLogTime = new System.Windows.Forms.DateTimePicker();
            this.labelLogFileN = new System.Windows.Forms.Label();
            this.uiCommandManager1 = new Janus.Windows.UI.CommandBars.UICommandManager(this.components);
            this.BottomRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
            this.uiCommandBarMainMenu = new Janus.Windows.UI.CommandBars.UICommandBar();
            this.CommandFile1 = new Janus.Windows.UI.CommandBars.UICommand("CommandFile");
            this.CommandHelp2 = new Janus.Windows.UI.CommandBars.UICommand("CommandHelp");
            this.CommandSave = new Janus.Windows.UI.CommandBars.UICommand("CommandSave");
            this.CommandHelpContents = new Janus.Windows.UI.CommandBars.UICommand("CommandHelpContents");
            this.CommandExit = new Janus.Windows.UI.CommandBars.UICommand("CommandExit");
            this.CommandFile = new Janus.Windows.UI.CommandBars.UICommand("CommandFile");
            this.CommandSave2 = new Janus.Windows.UI.CommandBars.UICommand("CommandSave");
            this.CommandExit2 = new Janus.Windows.UI.CommandBars.UICommand("CommandExit");
            this.CommandHelp = new Janus.Windows.UI.CommandBars.UICommand("CommandHelp");
            this.CommandHelpContents1 = new Janus.Windows.UI.CommandBars.UICommand("CommandHelpContents");
            this.LeftRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
            this.RightRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
            this.TopRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
            this.CommandSave1 = new Janus.Windows.UI.CommandBars.UICommand("CommandSave");
            this.CommandExit1 = new Janus.Windows.UI.CommandBars.UICommand("CommandExit");
            this.CommandHelp1 = new Janus.Windows.UI.CommandBars.UICommand("CommandHelpContents");
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uiCommandManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomRebar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiCommandBarMainMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LeftRebar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RightRebar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopRebar1)).BeginInit();
            this.TopRebar1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxLocalJobs
            // 
            this.listBoxLocalJobs.Location = new System.Drawing.Point(8, 40);
            this.listBoxLocalJobs.Name = "listBoxLocalJobs";
            this.listBoxLocalJobs.Size = new System.Drawing.Size(192, 199);
            this.listBoxLocalJobs.TabIndex = 0;
            // 
            // listBoxBugReport
            // 
            this.listBoxBugReport.Location = new System.Drawing.Point(254, 40);
            this.listBoxBugReport.Name = "listBoxBugReport";
            this.listBoxBugReport.Size = new System.Drawing.Size(192, 199);
            this.listBoxBugReport.TabIndex = 1;
            // 
            // comboBoxFilterState
            // 
            this.comboBoxFilterState.DropDownStyle =
                System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFilterState.Location = new System.Drawing.Point(8, 264);
            this.comboBoxFilterState.Name = "comboBoxFilterState";
            this.comboBoxFilterState.Size = new System.Drawing.Size(192, 21);
            this.comboBoxFilterState.TabIndex = 2;
            this.comboBoxFilterState.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilterState_SelectedIndexChanged);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(215, 112);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(24, 24);
            this.buttonAdd.TabIndex = 4;
            this.buttonAdd.Text = ">";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(215, 144);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(24, 24);
            this.buttonRemove.TabIndex = 5;
            this.buttonRemove.Text = "<";
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 248);
            this.label1.Name = "label1";
            this.label1.TabIndex = 6;
            this.label1.Text = "Filter:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dateTimePickerJobTime);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(0, 24);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(208, 296);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Local Jobs";
            // 
            // dateTimePickerJobTime
            // 
            this.dateTimePickerJobTime.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerJobTime.Location = new System.Drawing.Point(112, 269);
            this.dateTimePickerJobTime.Name = "dateTimePickerJobTime";
            this.dateTimePickerJobTime.Size = new System.Drawing.Size(88, 20);
            this.dateTimePickerJobTime.TabIndex = 7;
            this.dateTimePickerJobTime.ValueChanged += new System.EventHandler(this.dateTimePickerJobTime_ValueChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 272);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "Jobs reserved since";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxAttachAudio);
            this.groupBox2.Location = new System.Drawing.Point(246, 24);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(208, 248);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Attached Jobs";
            // 
            // checkBoxAttachAudio
            // 
            this.checkBoxAttachAudio.Location = new System.Drawing.Point(8, 216);
            this.checkBoxAttachAudio.Name = "checkBoxAttachAudio";
            this.checkBoxAttachAudio.TabIndex = 2;
            this.checkBoxAttachAudio.Text = "attach audio";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(256, 296);
            this.label3.Name = "label3";
            this.label3.TabIndex = 3;
            this.label3.Text = "Attach logs starting";
            // 
            // dateTimePickerLogTime
            // 
            this.dateTimePickerLogTime.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerLogTime.Location = new System.Drawing.Point(360, 296);
            this.dateTimePickerLogTime.Name = "dateTimePickerLogTime";
            this.dateTimePickerLogTime.Size = new System.Drawing.Size(88, 20);
            this.dateTimePickerLogTime.TabIndex = 8;
            this.dateTimePickerLogTime.ValueChanged += new System.EventHandler(this.dateTimePickerLogTime_ValueChanged);
            // 
            // labelLogFileN
            // 
            this.labelLogFileN.Location = new System.Drawing.Point(272, 320);
            this.labelLogFileN.Name = "labelLogFileN";
            this.labelLogFileN.Size = new System.Drawing.Size(168, 23);
            this.labelLogFileN.TabIndex = 10;
            this.labelLogFileN.Text = "(that\'s 0 log files total)";
            // 
            // uiCommandManager1
            // 
            this.uiCommandManager1.BottomRebar = this.BottomRebar1;
            this.uiCommandManager1.CommandBars.AddRange(new Janus.Windows.UI.CommandBars.UICommandBar[] {
            this.uiCommandBarMainMenu});
            this.uiCommandManager1.Commands.AddRange(new Janus.Windows.UI.CommandBars.UICommand[] {
            this.CommandSave,
            this.CommandHelpContents,
            this.CommandExit,
            this.CommandFile,
            this.CommandHelp});
            this.uiCommandManager1.ContainerControl = this;
            this.uiCommandManager1.Id = new System.Guid("ab8e8417-b512-4015-940e-e99dd7b915ab");
            this.uiCommandManager1.LeftRebar = this.LeftRebar1;
            this.uiCommandManager1.RightRebar = this.RightRebar1;
            this.uiCommandManager1.TopRebar = this.TopRebar1;
            // 
            // BottomRebar1
            // 
            this.BottomRebar1.CommandManager = this.uiCommandManager1;
            this.BottomRebar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomRebar1.Location = new System.Drawing.Point(0, 0);
            this.BottomRebar1.Name = "BottomRebar1";
            this.BottomRebar1.TabIndex = 0;
            // 
            // uiCommandBarMainMenu
            // 
            this.uiCommandBarMainMenu.CommandBarType =
                Janus.Windows.UI.CommandBars.CommandBarType.MenuBar;
            this.uiCommandBarMainMenu.CommandManager = this.uiCommandManager1;
            this.uiCommandBarMainMenu.Commands.AddRange(new Janus.Windows.UI.CommandBars.UICommand[] {
            this.CommandFile1,
            this.CommandHelp2});
            this.uiCommandBarMainMenu.Key = "MainMenu";
            this.uiCommandBarMainMenu.Location = new System.Drawing.Point(0, 0);
            this.uiCommandBarMainMenu.Name = "uiCommandBarMainMenu";
            this.uiCommandBarMainMenu.RowIndex = 0;
            this.uiCommandBarMainMenu.Size = new System.Drawing.Size(456, 24);
            this.uiCommandBarMainMenu.TabIndex = 0;
            this.uiCommandBarMainMenu.Text = "MainMenu";
            // 
            // CommandFile1
            // 
            this.CommandFile1.Key = "CommandFile";
            this.CommandFile1.Name = "CommandFile1";
            // 
            // CommandHelp2
            // 
            this.CommandHelp2.Key = "CommandHelp";
            this.CommandHelp2.Name = "CommandHelp2";
            // 
            // CommandSave
            // 
            this.CommandSave.Key = "CommandSave";
            this.CommandSave.Name = "CommandSave";
            this.CommandSave.Text = "&Save";
            // 
            // CommandHelpContents
            // 
            this.CommandHelpContents.Key = "CommandHelpContents";
            this.CommandHelpContents.Name = "CommandHelpContents";
            this.CommandHelpContents.Text = "&Contents...";
            // 
            // CommandExit
            // 
            this.CommandExit.Key = "CommandExit";
            this.CommandExit.Name = "CommandExit";
            this.CommandExit.Text = "E&xit";
            // 
            // CommandFile
            // 
            this.CommandFile.Commands.AddRange(new Janus.Windows.UI.CommandBars.UICommand[] {
            this.CommandSave2,
            this.CommandExit2});
            this.CommandFile.Key = "CommandFile";
            this.CommandFile.Name = "CommandFile";
            this.CommandFile.Text = "&File";
            // 
            // CommandSave2
            // 
            this.CommandSave2.Key = "CommandSave";
            this.CommandSave2.Name = "CommandSave2";
            // 
            // CommandExit2
            // 
            this.CommandExit2.Key = "CommandExit";
            this.CommandExit2.Name = "CommandExit2";
            // 
            // CommandHelp
            // 
            this.CommandHelp.Commands.AddRange(new Janus.Windows.UI.CommandBars.UICommand[] {
            this.CommandHelpContents1});
            this.CommandHelp.Key = "CommandHelp";
            this.CommandHelp.Name = "CommandHelp";
            this.CommandHelp.Text = "&Help";
            // 
            // CommandHelpContents1
            // 
            this.CommandHelpContents1.Key = "CommandHelpContents";
            this.CommandHelpContents1.Name = "CommandHelpContents1";
            // 
            // LeftRebar1
            // 
            this.LeftRebar1.CommandManager = this.uiCommandManager1;
            this.LeftRebar1.Dock = System.Windows.Forms.DockStyle.Left;
            this.LeftRebar1.Location = new System.Drawing.Point(0, 0);
            this.LeftRebar1.Name = "LeftRebar1";
            this.LeftRebar1.TabIndex = 0;
            // 
            // RightRebar1
            // 
            this.RightRebar1.CommandManager = this.uiCommandManager1;
            this.RightRebar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.RightRebar1.Location = new System.Drawing.Point(0, 0);
            this.RightRebar1.Name = "RightRebar1";
            this.RightRebar1.TabIndex = 0;
            // 
            // TopRebar1
            // 
            this.TopRebar1.CommandBars.AddRange(new Janus.Windows.UI.CommandBars.UICommandBar[] {
            this.uiCommandBarMainMenu});
            this.TopRebar1.CommandManager = this.uiCommandManager1;
            this.TopRebar1.Controls.Add(this.uiCommandBarMainMenu);
            this.TopRebar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopRebar1.Location = new System.Drawing.Point(0, 0);
            this.TopRebar1.Name = "TopRebar1";
            this.TopRebar1.Size = new System.Drawing.Size(456, 24);
            this.TopRebar1.TabIndex = 11;
            // 
            // CommandSave1
            // 
            this.CommandSave1.Key = "CommandSave";
            this.CommandSave1.Name = "CommandSave1";
            // 
            // CommandExit1
            // 
            this.CommandExit1.Key = "CommandExit";
            this.CommandExit1.Name = "CommandExit1";
            // 
            // CommandHelp1
            // 
            this.CommandHelp1.Key = "CommandHelpContents";
            this.CommandHelp1.Name = "CommandHelp1";
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(456, 341);
            this.Controls.Add(this.labelLogFileN);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.comboBoxFilterState);
            this.Controls.Add(this.listBoxBugReport);
            this.Controls.Add(this.listBoxLocalJobs);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.dateTimePickerLogTime);
            this.Controls.Add(this.TopRebar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Create Bug Report";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uiCommandManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomRebar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiCommandBarMainMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LeftRebar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RightRebar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopRebar1)).EndInit();
            this.TopRebar1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Runs the message loop until the form closes; saveReport closes the form after a
            // save, which ends the program.
            System.Windows.Forms.Application.Run(new MainForm());
        }

        private void saveReport()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog =
                    new System.Windows.Forms.SaveFileDialog();

                // Cancelling the dialog writes nothing and leaves the form open.
                if (saveFileDialog.ShowDialog() ==
                    System.Windows.Forms.DialogResult.OK)
                {
                    // File.Create overwrites an existing file; if it fails, the outer catch
                    // reports "Couldn't save file".
                    ZipOutputStream zo =
                        new ZipOutputStream(File.Create(saveFileDialog.FileName));
                    zo.SetLevel(Deflater.BEST_COMPRESSION);

                    //
                    // In spite of the name, this is not really
                    // secure, just a stop sign to people who don't want
                    // their job data uploaded.
                    //
                    zo.Password = "fixedrandompassword01234567890";

                    try
                    {
                        Exception ex = null;

                        // The attached jobs go into the archive first and the log files after
                        // them.
                        foreach (JobEdit job in listBoxBugReport.Items)
                        {
                            string bjRoot = job.getTmpFileRoot();

                            foreach (string fn in System.IO.Directory.GetFiles(bjRoot))
                            {
                                // Every file of the job folder is taken, except audio.wav files
                                // when audio is not requested; subfolders are not searched.
                                if ((!fn.EndsWith("audio.wav")) ||
                                    (checkBoxAttachAudio.Checked))
                                {
                                    //
                                    // Replace path to job with something
                                    // starting with "JobEdit"
                                    //
                                    int idx = fn.IndexOf("JobEdit/");
                                    // Files whose path lacks "JobEdit/" are skipped. Otherwise the
                                    // entry name starts at that text, so a path like
                                    // X/JobEdit/abc/notes.txt is stored as JobEdit/abc/notes.txt.
                                    if (idx != -1)
                                    {
                                        string zipName = fn.Substring(idx);
                                        ZipEntry entry = new ZipEntry(zipName);
                                        // The entry is added before the source file is opened, so
                                        // a file that cannot be opened still leaves an empty entry
                                        // in the archive.
                                        zo.PutNextEntry(entry);
                                        try
                                        {
                                            // FileShare.ReadWrite lets this read files that
                                            // another process still holds open for writing.
                                            // The using block closes the file also when
                                            // copying it fails.
                                            using (FileStream inputFile =
                                                new FileStream(fn,
                                                               FileMode.Open,
                                                               FileAccess.Read,
                                                               FileShare.ReadWrite))
                                            {
                                                copyStreamFromTo(inputFile, zo);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Only the most recent failure is kept; the remaining
                                            // files are still written, and one message box follows
                                            // at the end.
                                            ex = e;
                                        }
                                    }
                                }
                            }
                        }

                        foreach (string fn in selectedLogFiles_)
                        {
                            // Log entries are stored by file name alone at the top of the archive;
                            // they all come from one folder, so their names don't clash.
                            ZipEntry entry =
                                new ZipEntry(System.IO.Path.GetFileName(fn));
                            zo.PutNextEntry(entry);
                            try
                            {
                                using (FileStream inputFile =
                                    new FileStream(fn,
                                                   FileMode.Open,
                                                   FileAccess.Read,
                                                   FileShare.ReadWrite))
                                {
                                    copyStreamFromTo(inputFile, zo);
                                }
                            }
                            catch (Exception e)
                            {
                                ex = e;
                            }
                        }

                        if (ex != null)
                        {
                            // The report is kept even when some files failed, and the form still
                            // closes after this message.
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                        }
                    }
                    finally
                    {
                        // Finish writes the zip's central directory and Close releases the output
                        // file; both run even when an entry throws.
                        zo.Finish();
                        zo.Close();
                    }

                    Close();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Couldn't save file:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Copies the whole of from into to through a 16 KB buffer; neither stream is closed here,
        /// so callers keep ownership.
        /// </summary>
        private void copyStreamFromTo(System.IO.Stream from,
                                      System.IO.Stream to)
        {
            byte[] buf = new byte[16*1024];

            while (true)
            {
                int nRead = from.Read(buf, 0, buf.Length);
                // Read returns 0 at the end of the stream. Example: a 40 KB file is copied as 16
                // KB, 16 KB and 8 KB, then the loop stops.
                if (nRead <= 0)
                {
                    break;
                }
                else
                {
                    to.Write(buf, 0, nRead);
                }
            }
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void comboBoxFilterState_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Errors while loading jobs are shown in a message box instead of escaping from
                // the event handler.
                updateLocalJobListBox();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void dateTimePickerJobTime_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                updateLocalJobListBox();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        //
        // Add a job from local jobs to the attach job list
        //
        private void buttonAdd_Click(object sender, System.EventArgs e)
        {
            try
            {
                JobEdit job = (JobEdit) listBoxLocalJobs.SelectedItem;

                // This check stops the same job, by its job folder, from being attached twice.
                if ((job != null) &&
                    (!listBoxBugReport.Items.Cast<JobEdit>().Any(attached => attached.getTmpFileRoot() == job.getTmpFileRoot())))
                {
                    listBoxBugReport.Items.Add(job);
                }

                // Runs even when nothing was added, which keeps the Save state matching the list.
                tryEnableSaveButton();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        //
        // Remove a job from the attach job list
        // 
        private void buttonRemove_Click(object sender, System.EventArgs e)
        {
            try
            {
                JobEdit job = (JobEdit) listBoxBugReport.SelectedItem;
                if (job != null)
                {
                    // Remove takes out the first item equal to the selected one; duplicates cannot
                    // occur because buttonAdd_Click blocks them.
                    listBoxBugReport.Items.Remove(job);
                }

                tryEnableSaveButton();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void dateTimePickerLogTime_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                updateSelectedLogFiles();
                // A new log date can change the log count from zero to non-zero or back, so the
                // Save state is decided again.
                tryEnableSaveButton();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void MainForm_Load(object sender, System.EventArgs e)
        {
        }

        private void uiCommandBarMainMenu_CommandClick(object sender,
            Janus.Windows.UI.CommandBars.CommandEventArgs e)
        {
            // Menu items are matched by key, so each instance sharing a key, such as the File
            // menu's Save item, ends up here.
            if (e.Command.Key == "CommandSave")
            {
                saveReport();
            }

            if (e.Command.Key == "CommandExit")
            {
                Close();
            }

            if (e.Command.Key == "CommandHelpContents")
            {
                // Opens the index page of the help file set in the constructor.
                System.Windows.Forms.Help.ShowHelp(this,
                                                   helpProvider.HelpNamespace,
                                                   System.Windows.Forms.HelpNavigator.Index,
                                                   "");
            }
        }
    }

    /// <summary>
    /// Base class of filters for the local job list
    /// </summary>
    internal abstract class JobEditFilter
    {
        /// <summary>
        /// Returns true when the job should be shown in the local job list.
        /// </summary>
        public abstract bool filter(JobEdit job);
    }

    /// <summary>
    /// Filter jobs based on their job state
    /// </summary>
    internal class JobEditFilterState : JobEditFilter
    {
        string name_;
        JobEdit.State state_;

        public JobEditFilterState(string name, JobEdit.State state)
        {
            state_ = state;
            name_ = name;
        }

        public override bool filter(JobEdit job)
        {
            // Matches exactly one state; jobs in any other state are rejected.
            return job.getState() == state_;
        }

        public override string ToString()
        {
            // The combo box shows this name.
            return name_;
        }
    }

    /// <summary>
    /// Logical 'Not' (returns true if none of the jobs returns true)
    /// </summary>

    internal class JobEditFilterNot : JobEditFilter
    {
        JobEditFilter[] filters_;

        public JobEditFilterNot(JobEditFilter[] filters)
        {
            filters_ = filters;
        }

        /// <summary>
        /// Returns true only when every wrapped filter rejects the job; an empty array therefore
        /// accepts every job.
        /// </summary>
        public override bool filter(JobEdit job)
        {
            foreach (JobEditFilter filter in filters_)
            {
                // Stops at the first filter that accepts, since one match is enough to reject the
                // job.
                if (filter.filter(job)) return false;
            }
            return true;
        }

        public override string ToString()
        {
            return "others";
        }
    }

    /// <summary>
    /// Dummy filter returns true for all jobs
    /// </summary>
    internal class JobEditFilterAll : JobEditFilter
    {
        public override bool filter(JobEdit job)
        {
            // Accepts every job, so only the reservation date narrows the list.
            return true;
        }

        public override string ToString()
        {
            return "all";
        }
    }

    public class Util
    {
        public static string cdsObjectId2string(AnyModalCds.ObjectId id)
        {
            // Joins the two parts with one slash. Example: root "a" and extension "b" give "a/b",
            // which string2cdsObjectId turns back into the same two parts.
            return id.root + "/" + id.extension;
        }

        public static AnyModalCds.ObjectId string2cdsObjectId(string s)
        {
            AnyModalCds.ObjectId v = new AnyModalCds.ObjectId();

            int i = s.IndexOf("/");
            // Exactly one slash is required: "a/b" is accepted, while "ab" and "a/b/c" throw.
            if ((i == -1) || (s.IndexOf("/", i + 1) != -1))
            {
                throw new Exception("illegal object id " + s);
            }

            v.root = s.Substring(0, i);
            v.extension = s.Substring(i + 1);

            return v;
        }

        static string tmpFileRoot_;
        public static string getTmpFileRoot()
        {
            // Computed on first use and cached for the rest of the process; every later caller
            // gets the same string.
            if (tmpFileRoot_ == null)
            {
                tmpFileRoot_ = System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.LocalApplicationData)
                    + "\\Communicator\\";
            }

            return tmpFileRoot_;
        }

        /// <summary>
        /// Collects the paths matching a file name pattern in rootDir and all of its subfolders; a
        /// missing root returns an empty list instead of throwing.
        /// </summary>
        public static System.Collections.ArrayList listFilesRec(string rootDir,
                                                                string fileName)
        {
            System.Collections.ArrayList res =
                new System.Collections.ArrayList();

            if (!System.IO.Directory.Exists(rootDir))
            {
                return res;
            }

            //
            // Make a list of directories to visit, start out with the
            // passed in directory.
            //
            System.Collections.ArrayList dirToVisit =
                new System.Collections.ArrayList();
            dirToVisit.Add(rootDir);

            // dirToVisit works as a stack: taking the last entry visits folders depth-first, with
            // the most recently found subfolder searched next.
            while (dirToVisit.Count > 0)
            {
                string curdir =
                    (string) dirToVisit[dirToVisit.Count - 1];
                dirToVisit.RemoveAt(dirToVisit.Count - 1);

                string[] files =
                    System.IO.Directory.GetFiles(curdir, fileName);

                foreach (string f in files)
                {
                    res.Add(f);
                }
                
                {
                    //
                    // Get a list of *all* directories
                    // in the current directory
                    //
                    string[] subdirs =
                        System.IO.Directory.GetDirectories(curdir, "*");

                    foreach (string s in subdirs)
                    {
                        dirToVisit.Add(s);
                    }
                }
            }

            // Results follow the visiting order and are not sorted.
            return res;
        }
    }
}
