/*
 * Drives the bug-report window against a temporary folder that both the client's Util and the
 * report's Util use as their local root. The constructor points both static tmpFileRoot_ fields at
 * that folder by reflection. It also writes a current log and an older one with an earlier write
 * time. Dispose clears the fields and deletes the folder, so each test starts from the same files.
 * Jobs are created through JobEdit with a state and a reservation time. The form's controls are
 * then found by name and driven: the state filter, the two date pickers, the add button and the
 * first File menu command, whose save dialog a timer answers.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AnyModalCds;
using Communicator2;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests
{
    public class BugReportTests : IDisposable
    {
        private string root_;

        public BugReportTests()
        {
            // JobEdit and the report each read the local folder through their own Util.
            root_ = Path.Combine(Path.GetTempPath(), "bugreport" + Guid.NewGuid().ToString("N")) + "/";
            // Both fields must point at the same folder. Jobs are written through the client's
            // Util and listed through the report's, so if only one field were set the form would
            // look elsewhere.
            setRoot(typeof(Communicator2.Util), root_);
            setRoot(typeof(Communicator2BugReport.Util), root_);
            Directory.CreateDirectory(root_ + "logs");
            File.WriteAllText(root_ + "logs/log.txt", "new log");
            File.WriteAllText(root_ + "logs/log.txt_old", "old log");
            // The old log's write time is moved back, so it counts only once the log date picker
            // is set earlier than that.
            File.SetLastWriteTime(root_ + "logs/log.txt_old", new DateTime(2020, 1, 1));
        }

        public void Dispose()
        {
            setRoot(typeof(Communicator2.Util), null);
            setRoot(typeof(Communicator2BugReport.Util), null);
            Directory.Delete(root_, true);
        }

        private static void setRoot(Type util, string root)
        {
            // tmpFileRoot_ is a private static field, hence the NonPublic and Static flags and the
            // null target. Passing a null root, as Dispose does, clears it.
            util.GetField("tmpFileRoot_", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, root);
        }

        /// <summary>
        /// Both ids share the extension, so the job shows in the list as "1.2.3/&lt;extension&gt;".
        /// The tests mostly ignore the returned job because the form lists jobs from the folder.
        /// </summary>
        private static JobEdit newJob(string extension, JobEdit.State state, DateTime reserved)
        {
            JobStatus status = new JobStatus();
            status.jobId = ObjectIdTools.construct("1.2.3", extension);
            status.documentId = ObjectIdTools.construct("1.2.4", extension);
            JobEdit job = new JobEdit(status, reserved);
            job.setState(state);
            return job;
        }

        private static Control find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// The item texts are sorted and joined with spaces, so assertions do not depend on list
        /// order. For example, jobs 1, 2 and 3 give "1.2.3/1 1.2.3/2 1.2.3/3".
        /// </summary>
        private static string listed(Form form)
        {
            ArrayList names = new ArrayList();
            foreach (object job in ((ListBox) find(form, "listBoxLocalJobs")).Items)
            {
                names.Add(job.ToString());
            }
            names.Sort();
            return string.Join(" ", (string[]) names.ToArray(typeof(string)));
        }

        private static void filter(Form form, string name)
        {
            ComboBox box = (ComboBox) find(form, "comboBoxFilterState");
            foreach (object f in box.Items)
            {
                // The filter is matched by its display text. A name that matches nothing leaves
                // the current selection unchanged.
                if (f.ToString() == name) { box.SelectedItem = f; }
            }
        }

        [Fact]
        public void LocalJobsFollowStateFilterAndDateAndLogCountFollowsDate()
        {
            newJob("1", JobEdit.State.Submitted, DateTime.Now);
            newJob("2", JobEdit.State.SubmitFailed, DateTime.Now);
            newJob("3", JobEdit.State.NotDownloaded, DateTime.Now);
            // Job 4 is reserved three days back. It is missing from the first listings and appears
            // only after the job date picker is moved back to that day.
            newJob("4", JobEdit.State.Submitted, DateTime.Now.AddDays(-3));
            using (Form form = new Communicator2BugReport.MainForm())
            {
                Assert.Equal("1.2.3/1 1.2.3/2 1.2.3/3", listed(form));
                filter(form, "submitted");
                Assert.Equal("1.2.3/1", listed(form));
                filter(form, "submit failed");
                Assert.Equal("1.2.3/2", listed(form));
                // Here "others" shows the NotDownloaded job, which is neither submitted nor submit
                // failed.
                filter(form, "others");
                Assert.Equal("1.2.3/3", listed(form));
                ((DateTimePicker) find(form, "dateTimePickerJobTime")).Value = DateTime.Now.AddDays(-3);
                filter(form, "submitted");
                Assert.Equal("1.2.3/1 1.2.3/4", listed(form));

                Assert.Equal("(that's 1 log files total)", find(form, "labelLogFileN").Text);
                ((DateTimePicker) find(form, "dateTimePickerLogTime")).Value = new DateTime(2019, 12, 31);
                Assert.Equal("(that's 2 log files total)", find(form, "labelLogFileN").Text);
            }
        }

        /// <summary>
        /// Types path into the save dialog, once it is open, and accepts it.
        /// </summary>
        private static Timer supplySavePath(string path)
        {
            // A Windows Forms timer ticks through the UI message loop, so it still fires while the
            // modal save dialog runs its own loop.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    Control name = editableComboBox(f);
                    // The save dialog is recognized as an open form that has an accept button and
                    // an editable combo box, which is the file-name box. The timer is stopped
                    // before typing, so the path is entered and accepted only once.
                    if ((f.AcceptButton != null) && (name != null))
                    {
                        timer.Stop();
                        name.Text = path;
                        f.AcceptButton.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        private static Control editableComboBox(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                // Searches depth first and returns the first DropDown-style combo box. It returns
                // null when there is none.
                if ((c is ComboBox) && (((ComboBox) c).DropDownStyle == ComboBoxStyle.DropDown)) { return c; }
                Control found = editableComboBox(c);
                if (found != null) { return found; }
            }
            return null;
        }

        [Fact]
        public void SaveZipsChosenJobsWithoutAudioAndRecentLogsUnderPassword()
        {
            JobEdit job = newJob("7", JobEdit.State.Submitted, DateTime.Now);
            newJob("8", JobEdit.State.Submitted, DateTime.Now);
            // This audio file sits in job 7's folder, and the final entry list shows it is left
            // out of the zip.
            File.WriteAllText(job.getTmpFileRoot() + "audio.wav", "audio");
            string zip = root_ + "report.zip";
            using (Form form = new Communicator2BugReport.MainForm())
            {
                form.Show();
                ListBox local = (ListBox) find(form, "listBoxLocalJobs");
                // Attached twice, each time from the list the filter reloaded: it is packed once.
                foreach (string state in new string[] { "submitted", "all" })
                {
                    filter(form, state);
                    foreach (object j in local.Items)
                    {
                        if (j.ToString() == "1.2.3/7") { local.SelectedItem = j; }
                    }
                    ((Button) find(form, "buttonAdd")).PerformClick();
                }
                // The timer must be started before the menu click, because the click does not
                // return until the dialog closes.
                using (Timer timer = supplySavePath(zip))
                {
                    ((ToolStripMenuItem) form.MainMenuStrip.Items[0]).DropDownItems[0].PerformClick();
                }
            }

            ZipFile z = new ZipFile(zip);
            // Every entry is encrypted, so this password is needed to list and read them.
            z.Password = "fixedrandompassword01234567890";
            ArrayList names = new ArrayList();
            foreach (ZipEntry e in z)
            {
                Assert.True(e.IsCrypted);
                names.Add(e.Name);
            }
            names.Sort();
            // Only the attached job 7 is packed, as a single jobstate.dat entry. Job 8, the audio
            // and the old log are all absent, and the one log entry holds the current log's text.
            Assert.Equal(new object[] { "JobEdit/1.2.3/7/jobstate.dat", "log.txt" }, names.ToArray());
            Assert.Equal("new log", new StreamReader(z.GetInputStream(z.GetEntry("log.txt"))).ReadToEnd());
            z.Close();
        }
    }
}
