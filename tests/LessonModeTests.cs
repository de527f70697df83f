/*
 * Drives the lesson-mode main window through App's private File handlers, its menus, toolbar and
 * hosted controls, and checks the documents, files and player state that result. Each test gets a
 * new MainForm registered as App's static form, with App's job-selection dialog and loaded file
 * name cleared, and a 100 ms WinForms timer that answers every modal dialog a handler opens. For
 * each dialog the timer records what it showed in answered_, lets the test's answer_ delegate fill
 * it, and closes it with OK unless the delegate closed it. Tests that add files to the jobs folder
 * beside the exe delete them in finally blocks, and Dispose stops the timer, closes the window and
 * removes the temporary directory.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AnyModalEditCtrl2Lib;
using Communicator2;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Lesson mode as App.Main runs it behind the expiry check: the main window, App's File
    /// handlers and the shipped lesson of the jobs folder beside the exe. Modal dialogs are answered
    /// by a timer; what each one showed is kept in answered_.
    /// </summary>
    public class LessonModeTests : IDisposable
    {
        /// <summary>
        /// App's handlers and fields used here are private statics, so every reflective lookup on
        /// App goes through these flags.
        /// </summary>
        private static readonly BindingFlags STATIC = BindingFlags.NonPublic | BindingFlags.Static;
        /// <summary>
        /// Ends in a slash so file names are appended directly; tests add .desc files here and read
        /// the .edited outputs Submit writes, so each test must delete what it leaves here.
        /// </summary>
        private string jobs_ = Util.getExeDir() + "/jobs/";
        /// <summary>
        /// A GUID in "N" form (32 hex digits, no dashes) keeps each test's directory apart; Dispose
        /// deletes it recursively.
        /// </summary>
        private string dir_ = Path.Combine(Path.GetTempPath(), "lesson" + Guid.NewGuid().ToString("N"));
        private MainForm form_;
        /// <summary>
        /// A WinForms timer ticks on the UI thread, so it keeps firing inside a modal dialog's own
        /// message loop; that is how dialogs opened by a blocking handler call get answered while
        /// the test waits in that call.
        /// </summary>
        private System.Windows.Forms.Timer answerer_ = new System.Windows.Forms.Timer();
        // Fills a dialog before it is closed with OK; true when it closed the dialog itself.
        private Func<Form, bool> answer_;
        /// <summary>
        /// One entry per answered dialog in the order shown, either the dialog's msgbox_text value
        /// or its title and top-level control texts joined by "|"; tests index into it, so its
        /// order matters.
        /// </summary>
        private ArrayList answered_ = new ArrayList();
        // The dialog answered last: it may still show at the next tick. App shows its lesson
        // dialog again with the result it closed with, so each command starts afresh.
        private Form answering_;

        public LessonModeTests()
        {
            // The directory must exist before any test copies files into it.
            Directory.CreateDirectory(dir_);
            form_ = newForm();
            // Statics outlive a test in the same process, so the dialog and file name left by an
            // earlier test's window are cleared before this one uses App.
            typeof(App).GetField("jobSelectionDialog_", STATIC).SetValue(null, null);
            typeof(App).GetField("loadedFileName_", STATIC).SetValue(null, null);
            // Started last, once the window and App's statics are ready for the handlers the
            // dialogs belong to.
            answerer_.Interval = 100;
            answerer_.Tick += new EventHandler(answerDialogs);
            answerer_.Start();
        }

        public void Dispose()
        {
            // Stopped first so no tick runs against a window that is being closed.
            answerer_.Stop();
            form_.Close();
            // Closing the window stores the author's speed beside the exe.
            Util.DeleteFileIfExists(Util.getExeDir() + "/authorPlaybackSpeeds.dat");
            // Recursive, so files copied in by a test go with the directory.
            Directory.Delete(dir_, true);
        }

        /// <summary>
        /// Passing null credentials builds the window without a user, as lesson mode runs it;
        /// registering it as App.form makes App's static handlers act on this window, and showing
        /// it with one message pump creates the handles and layout the tests read. Also used to
        /// build a second window after the first is closed.
        /// </summary>
        private MainForm newForm()
        {
            MainForm form = new MainForm(null);
            form.setAutoCapSpacesAfterPeriod(2);
            typeof(App).GetField("form", STATIC).SetValue(null, form);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private void answerDialogs(object sender, EventArgs e)
        {
            // A copy of OpenForms is walked because setting a DialogResult closes the dialog and
            // can change the live collection during the loop.
            foreach (Form dialog in new ArrayList(Application.OpenForms))
            {
                // Skips the non-modal main window, hidden forms and the dialog answered last,
                // which may still be open at this tick and would otherwise be recorded twice.
                if (!dialog.Modal || !dialog.Visible || dialog == answering_)
                    continue;
                answering_ = dialog;
                // Only dialog types with a private msgbox_text field yield it; for the rest the
                // field is null and the joined texts are kept, e.g. "Insert Normal|Normal blood
                // pressure|OK|Cancel".
                FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                string shown = dialog.Text;
                foreach (Control control in dialog.Controls)
                    shown += "|" + control.Text;
                answered_.Add(message != null ? message.GetValue(dialog) : shown);
                // A delegate returning true has set its own DialogResult; otherwise OK ends the
                // dialog's modal loop.
                if (answer_ == null || !answer_(dialog))
                    dialog.DialogResult = DialogResult.OK;
            }
        }

        private void file(string handler)
        {
            // Reset so a dialog object App shows again is answered again rather than skipped as
            // the one answered last.
            answering_ = null;
            // The handlers are static event handlers, so they get a null sender and empty args;
            // anything they throw comes back wrapped in a TargetInvocationException.
            typeof(App).GetMethod(handler, STATIC).Invoke(null, new object[] { null, EventArgs.Empty });
        }

        private void openLesson()
        {
            // With no answer_ set, the lesson dialog is closed with OK and its default selection,
            // which loads the first lesson.
            file("commandOpenLesson_Click");
            // On failure the message lists every dialog answered, joined by ";", so the reason the
            // lesson did not load is visible.
            Assert.True(form_.getCurrentJob() != null, string.Join(";", (string[])answered_.ToArray(typeof(string))));
            // Cleared so a test's later indexes into answered_ count from its own dialogs only.
            answered_.Clear();
        }

        /// <summary>
        /// The menu item of a command, as the user clicks it.
        /// </summary>
        private void command(string tag)
        {
            // Searched by Tag rather than caption, so the same tag finds the item whatever its
            // text or menu.
            ToolStripMenuItem item = findItem(form_.getMainMenu().Items, tag);
            Assert.NotNull(item);
            answering_ = null;
            item.PerformClick();
        }

        /// <summary>
        /// Depth first: each item is checked before its drop-down items and before the next
        /// sibling, and the first match wins; non-menu items such as separators are skipped.
        /// </summary>
        private static ToolStripMenuItem findItem(ToolStripItemCollection items, string tag)
        {
            foreach (ToolStripItem item in items)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                // string.Equals(object) is false for a null or non-string Tag, so untagged items
                // never match.
                ToolStripMenuItem found = menuItem == null ? null : (tag.Equals(menuItem.Tag) ? menuItem : findItem(menuItem.DropDownItems, tag));
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Only the toolbar's top level is searched; null when no item has the tag.
        /// </summary>
        private ToolStripItem toolbarButton(string tag)
        {
            foreach (ToolStripItem item in form_.getToolbar().Items)
                if (tag.Equals(item.Tag))
                    return item;
            return null;
        }

        /// <summary>
        /// Compares the exact runtime type, so a subclass of the given type is not found; null when
        /// none is hosted.
        /// </summary>
        private Control hosted(Type type)
        {
            foreach (ToolStripItem item in form_.getToolbar().Items)
                if (item is ToolStripControlHost && ((ToolStripControlHost)item).Control.GetType() == type)
                    return ((ToolStripControlHost)item).Control;
            return null;
        }

        private static void mouseDown(Control control, int x)
        {
            // Calls the protected OnMouseDown directly, bypassing window messages: a single left
            // click at x and y 1. Sliders read x against their width, so Width - 1 selects their
            // top end.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, 1, 0) });
        }

        private string statusText()
        {
            // Only the form's direct children are searched; the first StatusStrip's first item
            // holds the text.
            foreach (Control control in form_.Controls)
                if (control is StatusStrip)
                    return ((StatusStrip)control).Items[0].Text;
            return null;
        }

        private IAudioPlayer player()
        {
            return form_.getCdsEditorCtrl().GetAudioPlayer();
        }

        private string selectedText()
        {
            return form_.getCdsEditorCtrl().GetVisibleSelection().GetText();
        }

        /// <summary>
        /// The audio is read in the background, and the window's one-second timer hands its length
        /// to the time control.
        /// </summary>
        private void waitForTheAudio()
        {
            // Up to 30 rounds of 100 ms, about three seconds, pumping messages so the window's
            // timer can run; on timeout it returns quietly and the caller's length assertion fails
            // instead.
            for (int i = 0; i != 30 && ((PlaybackTimeCtrl)hosted(typeof(PlaybackTimeCtrl))).getMaxTime() != 3000; ++i)
            {
                Thread.Sleep(100);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// The two .desc files give titles whose numbers order differently as text: "Lesson 10"
        /// sorts before "Lesson 2" by characters, so the expected list 1, 2, 10 shows numeric
        /// order. The delegate only reads the list and returns false, so the timer closes the
        /// dialog with OK.
        /// </summary>
        [Fact]
        public void OpenLessonListsTheLessonsInNumberOrderAndLoadsTheChosenOneWithItsResources()
        {
            File.WriteAllText(jobs_ + "zz10.desc", "Lesson 10: Discharge");
            File.WriteAllText(jobs_ + "zz2.desc", "Lesson 2: Referral");
            ArrayList titles = new ArrayList();
            answer_ = delegate(Form dialog) {
                foreach (object lesson in ((ListBox)dialog.Controls["JobListBox"]).Items)
                    titles.Add(lesson.ToString());
                return false;
            };
            try
            {
                openLesson();
            }
            finally
            {
                File.Delete(jobs_ + "zz10.desc");
                File.Delete(jobs_ + "zz2.desc");
            }
            Assert.Equal(new object[] { "Lesson 1: Office visit", "Lesson 2: Referral", "Lesson 10: Discharge" }, titles.ToArray());
            Assert.Equal("document loaded : Example Clinic / worktype1 / Smith, John, MD", statusText());
            Assert.Equal("AnyModal Edit : Lesson 1: Office visit", form_.Text);
            Assert.StartsWith("History\nThe patient comes in", form_.getDocumentText());
            waitForTheAudio();
            Assert.Equal(3000, player().GetPlaybackLength());
            JobEdit job = form_.getCurrentJob();
            Assert.Equal(1, job.getDocumentModels().alternativeModels.Count);
            job.getNormalIterator().reset();
            Assert.Equal("Normal blood pressure", job.getNormalIterator().getName());
            job.getRelatedEntityIterator().reset();
            Assert.Equal("Lee", job.getRelatedEntityIterator().nextEntity().Last);

            // Without a selected lesson, the dialog's failure is reported and the open lesson stays.
            answer_ = delegate(Form dialog) {
                if (dialog is JobSelectionDialog)
                    ((ListBox)dialog.Controls["JobListBox"]).SelectedIndex = -1;
                return false;
            };
            file("commandOpenLesson_Click");
            // Index 0 is the lesson dialog itself, index 1 the message box that reports the
            // failure.
            Assert.Equal("command failed: no job selected", answered_[1]);
            // Same instance, not merely an equal job: the failed command left the loaded job
            // untouched.
            Assert.Same(job, form_.getCurrentJob());
        }

        /// <summary>
        /// The delegate types the path into the empty combo box and clicks Open itself, returning
        /// true so the timer does not also set OK.
        /// </summary>
        [Fact]
        public void OpenCdsDocumentLoadsTheChosenFileAndSubmitWritesTheEditOverIt()
        {
            string fileName = Path.Combine(dir_, "visit.xml");
            File.Copy(jobs_ + "lesson1.xml", fileName);
            answer_ = delegate(Form dialog) {
                foreach (Control control in dialog.Controls)
                    if (control is ComboBox && control.Text == "")
                        control.Text = fileName;
                foreach (Control control in dialog.Controls)
                    if (control is Button && control.Text == "Open")
                        ((Button)control).PerformClick();
                return true;
            };
            file("commandOpenFile_Click");
            Assert.Equal("document loaded : Example Clinic / unknown work type / Smith, John, MD", statusText());
            Assert.Equal("AnyModal Edit : visit.xml", form_.Text);

            Assert.True(form_.findAndSelect("three months"));
            command("Italic");
            // Null again so any later dialog is just closed with OK.
            answer_ = null;
            file("commandSubmit_Click");
            // No spell check on this path: only the file dialog was shown.
            Assert.Equal(1, answered_.Count);
            Assert.Contains("<content styleCode=\"Italics\">three months.</content>", File.ReadAllText(fileName));
            // Submit leaves the window without a current job.
            Assert.Null(form_.getCurrentJob());
        }

        [Fact]
        public void SubmitChecksTheSpellingWritesEachEditedPartBesideTheLessonAndResets()
        {
            openLesson();
            // Forced spell check makes Submit show its completion message before writing.
            form_.ForceSpellCheck(true);
            // Split jobs must be enabled for SplitJobCmd; the split at "Plan" puts that heading
            // into a second part written as lesson1.edited.2.xml.
            form_.setSplitJobsEnabled(true);
            Assert.True(form_.findAndSelect("blood pressure"));
            command("Bold");
            Assert.True(form_.findAndSelect("Plan"));
            command("SplitJobCmd");
            try
            {
                file("commandSubmit_Click");
                Assert.Equal(new object[] { "Spell check complete" }, answered_.ToArray());
                string first = File.ReadAllText(jobs_ + "lesson1.edited.xml");
                Assert.Contains("<content styleCode=\"Bold\">blood pressure.</content>", first);
                Assert.DoesNotContain("Plan", first);
                Assert.Contains("<title>Plan</title>", File.ReadAllText(jobs_ + "lesson1.edited.2.xml"));
                Assert.Null(form_.getCurrentJob());

                file("commandSubmit_Click");
                // Index 0 is the spell-check message of the first Submit, index 1 the message of
                // this one.
                Assert.Equal("No document loaded", answered_[1]);
                // The submitted lesson opens again.
                openLesson();
            }
            finally
            {
                File.Delete(jobs_ + "lesson1.edited.xml");
                File.Delete(jobs_ + "lesson1.edited.2.xml");
            }
        }

        /// <summary>
        /// Only one lesson is added, so the list reads Lesson 1, Lesson 10 and index 1 chooses the
        /// added one; the dialog is then cancelled, and Submit must still write beside the lesson
        /// that stayed loaded.
        /// </summary>
        [Fact]
        public void SubmitWritesBesideTheLoadedLessonAfterAnotherWasChosenAndCancelled()
        {
            File.WriteAllText(jobs_ + "zz10.desc", "Lesson 10: Discharge");
            try
            {
                openLesson();
                answer_ = delegate(Form dialog) {
                    ((ListBox)dialog.Controls["JobListBox"]).SelectedIndex = 1;
                    dialog.DialogResult = DialogResult.Cancel;
                    return true;
                };
                file("commandOpenLesson_Click");
                answer_ = null;
                file("commandSubmit_Click");
                Assert.True(File.Exists(jobs_ + "lesson1.edited.xml"));
                Assert.False(File.Exists(jobs_ + "zz10.edited.xml"));
            }
            finally
            {
                File.Delete(jobs_ + "zz10.desc");
                File.Delete(jobs_ + "zz10.edited.xml");
                File.Delete(jobs_ + "lesson1.edited.xml");
            }
        }

        /// <summary>
        /// Underline and italic wrap the same selection, so the XML holds nested content elements
        /// in that order.
        /// </summary>
        [Fact]
        public void EditingCommandsOfTheMenusAndToolbarChangeTheDocumentAndFindSelectsText()
        {
            openLesson();
            Assert.True(form_.findAndSelect("blood pressure"));
            command("Underline");
            toolbarButton("Italic").PerformClick();
            Assert.True(form_.findAndSelect("check"));
            // Undo then Redo leaves the toggled case in place, which the "a CHECK of" assertion
            // checks.
            command("ToggleCase");
            command("Undo");
            command("Redo");
            Assert.True(form_.findAndSelect("comes"));
            command("DictationUnclear");
            command("TableInsertTable");
            // The Find dialog's first control gets "THREE"; the selection "three" shows the search
            // ignores case.
            answer_ = delegate(Form dialog) {
                dialog.Controls[0].Text = "THREE";
                return false;
            };
            command("Find");
            Assert.Equal("three", selectedText());

            // The first CDA document of the job holds every edit made above, including the table
            // insertion recorded as a log entry.
            string xml = form_.getCdaXml()[0].OuterXml;
            Assert.Contains("<content styleCode=\"Underline\"><content styleCode=\"Italics\">blood pressure.</content></content>", xml);
            Assert.Contains("a CHECK of", xml);
            Assert.Contains("[Dictation Unclear]", xml);
            Assert.Contains(">InsertTable 2 2 </mm:logEntry>", xml);
        }

        /// <summary>
        /// The audio must be loaded before playback commands act, hence the wait.
        /// </summary>
        [Fact]
        public void PlaybackCommandsSlidersTimeControlAndFootpedalDriveThePlayer()
        {
            openLesson();
            waitForTheAudio();
            IAudioPlayer audio = player();
            command("StartPlayback");
            // Gives playback time to move the position past zero.
            Thread.Sleep(200);
            Assert.True(audio.IsPlaying());
            Assert.True(audio.GetPlaybackPos() > 0);
            command("StopPlayback");
            Assert.False(audio.IsPlaying());
            command("RewindToBegin");
            command("Forward");
            // Forward from the start leaves the position at 500, a step of 500 from 0.
            Assert.Equal(500, audio.GetPlaybackPos());
            // The toolbar keeps the sizes the window gives its sliders and time control.
            PlaybackSpeedSlider speedSlider = (PlaybackSpeedSlider)hosted(typeof(PlaybackSpeedSlider));
            Assert.Equal(new Size(50, 21), speedSlider.Size);
            Assert.Equal(new Size(150, 24), hosted(typeof(PlaybackTimeCtrl)).Size);
            // Mono draws a label's text only when a whole line of its font fits in it.
            foreach (Control child in hosted(typeof(PlaybackTimeCtrl)).Controls)
                Assert.True(child.Font.Height <= child.Height, child.Name);
            float speed = speedSlider.getSpeed();
            command("PlayFaster");
            // PlayFaster multiplies the slider's speed by 1.15.
            Assert.Equal(speed * 1.15f, audio.PlaybackSpeed);
            mouseDown(speedSlider, speedSlider.Width - 1);
            // Clicking the speed slider's right edge sets its top speed, 2.0.
            Assert.Equal(2.0f, audio.PlaybackSpeed);
            VolumeSlider volumeSlider = (VolumeSlider)hosted(typeof(VolumeSlider));
            mouseDown(volumeSlider, (volumeSlider.Width - 1) / 2);
            // The volume slider's position runs to 100; the player takes it as a fraction,
            // position / 100.
            Assert.Equal(volumeSlider.getPos() / 100f, audio.PlaybackVolume);
            toolbarButton("ToggleMute").PerformClick();
            Assert.Equal(0f, audio.PlaybackVolume);
            Control timeSlider = hosted(typeof(PlaybackTimeCtrl)).Controls[0];
            // The time slider's right edge maps to the end of the 3000 audio length.
            mouseDown(timeSlider, timeSlider.Width - 1);
            Assert.Equal(3000, audio.GetPlaybackPos());

            // Pedal 0 plays backwards at 5, pedal 1 forwards at the slider's 2.0, and releasing
            // either stops playback.
            AxAnyModalFootpedal.AxFootpedal pedal = (AxAnyModalFootpedal.AxFootpedal)form_.Footpedal.Controls[0];
            pedal.Press(0);
            Assert.True(audio.IsPlaying() && audio.RewindPlayback);
            Assert.Equal(5f, audio.PlaybackSpeed);
            pedal.Release(0);
            Assert.False(audio.IsPlaying());
            pedal.Press(1);
            Assert.True(audio.IsPlaying() && !audio.RewindPlayback);
            Assert.Equal(2.0f, audio.PlaybackSpeed);
            pedal.Release(1);
            Assert.False(audio.IsPlaying());
        }

        /// <summary>
        /// With no stored speeds the lesson opens at 1.1; PlayFaster makes 1.1 × 1.15 = 1.265,
        /// which the slider reports as 1.26.
        /// </summary>
        [Fact]
        public void AuthorsPlaybackSpeedIsStoredAndRestoredWhenTheAuthorsJobOpens()
        {
            string speeds = Util.getExeDir() + "/authorPlaybackSpeeds.dat";
            Util.DeleteFileIfExists(speeds);
            openLesson();
            Assert.Equal(1.1f, player().PlaybackSpeed);
            command("PlayFaster");
            // the speed slider's, which the next start of playback plays at; the pedal's fast
            // forward, used last, is not the author's speed
            float speed = ((PlaybackSpeedSlider)hosted(typeof(PlaybackSpeedSlider))).getSpeed();
            Assert.Equal(1.26f, speed);
            AxAnyModalFootpedal.AxFootpedal pedal = (AxAnyModalFootpedal.AxFootpedal)form_.Footpedal.Controls[0];
            // Pedal 2 is pressed last so the file shows the slider's speed is stored, not the
            // pedal's.
            pedal.Press(2);
            pedal.Release(2);
            // Closing the window writes the speed under the lesson author's key.
            form_.Close();
            Assert.Equal("1.2.3.2/smith " + speed, File.ReadAllText(speeds).Trim());

            // The new window starts at 1.0 until the author's job opens and brings back the stored
            // speed.
            form_ = newForm();
            Assert.Equal(1.0f, player().PlaybackSpeed);
            openLesson();
            Assert.Equal(speed, player().PlaybackSpeed);
        }

        [Fact]
        public void OptionsAreKeptAndAppliedAndSpellcheckAboutViewLogAndHelpOpen()
        {
            // The existing Options values are copied into stored so the finally block can put the
            // registry back as it was.
            string options = "Software\\VB and VBA Program Settings\\AnyModalEditCtrl\\Options";
            RegistryKey key = Registry.CurrentUser.CreateSubKey(options);
            Hashtable stored = new Hashtable();
            foreach (string name in key.GetValueNames())
                stored[name] = key.GetValue(name);
            key.Close();
            string chm = Util.getExeDir() + "/AnyModalClient.chm";
            try
            {
                // Every checkbox is set: only those whose text starts with "Attach" end checked,
                // which also turns forced spell check off.
                answer_ = delegate(Form dialog) {
                    foreach (Control control in dialog.Controls)
                        if (control is CheckBox)
                            ((CheckBox)control).Checked = control.Text.StartsWith("Attach");
                    return false;
                };
                command("Options");
                Assert.True(form_.AutoAttachCaretToHighlightOnStartPlayback);
                Assert.False(form_.getForceSpellCheck());
                // A new window reads the same false, so the option was written to the registry,
                // not only applied.
                Assert.False(new MainForm(null).getForceSpellCheck());

                answer_ = null;
                openLesson();
                command("Spellcheck");
                command("About");
                // A fresh log makes the written line appear in the ViewLog dialog; the log is
                // closed and renamed afterwards.
                DefaultLogFile.renameCrashLogIfNecessaryAndStartNewLog();
                Logging.writeLogLine("lesson log line");
                command("ViewLog");
                DefaultLogFile.closeAndRenameLogFile();
                // The three dialogs arrive in command order: spell check, About, then the log.
                Assert.Equal("Spell check complete", answered_[0]);
                Assert.Contains("Communicator2 version " + AboutDlg.getVersionNumber(), (string)answered_[1]);
                Assert.Contains(": lesson log line", (string)answered_[2]);

                ToolStripMenuItem help = findItem(form_.getMainMenu().Items, "Help");
                Assert.False(help.Enabled);
                // An empty help file beside the exe is enough; only a window built afterwards
                // shows Help enabled.
                File.WriteAllText(chm, "");
                Assert.True(findItem(new MainForm(null).getMainMenu().Items, "Help").Enabled);
            }
            finally
            {
                File.Delete(chm);
                key = Registry.CurrentUser.CreateSubKey(options);
                // Values that did not exist before the test are deleted, then the old ones written
                // back.
                foreach (string name in key.GetValueNames())
                    if (!stored.ContainsKey(name))
                        key.DeleteValue(name);
                foreach (DictionaryEntry value in stored)
                    key.SetValue((string)value.Key, value.Value);
                key.Close();
                // Only rotated logs holding the test's line are removed.
                foreach (string log in Directory.GetFiles(Util.getTmpFileRoot() + "logs", "log.txt_*"))
                    if (File.ReadAllText(log).Contains(": lesson log line"))
                        File.Delete(log);
            }
        }

        /// <summary>
        /// Selecting the whole last sentence lets the chosen normal replace it, so the document
        /// ends with the normal's text.
        /// </summary>
        [Fact]
        public void InsertNormalListsTheJobsNormalsAndInsertsTheChosenOne()
        {
            openLesson();
            Assert.True(form_.findAndSelect("Follow up in three months."));
            command("InsertNormal");
            Assert.Equal("Insert Normal|Normal blood pressure|OK|Cancel", answered_[0]);
            Assert.EndsWith("Plan\nBlood pressure is 120/80.", form_.getDocumentText());
        }

        /// <summary>
        /// In the shortcut dialog control 0 is the command list, control 2 takes the key and button
        /// 3 applies it; the key reaches control 2 through its protected OnKeyDown.
        /// </summary>
        [Fact]
        public void CustomizedShortcutIsSavedWithTheUiLayoutAndLoadedAtTheNextStart()
        {
            string layout = Util.getExeDir() + "/keyboardShortcuts.dat";
            Util.DeleteFileIfExists(layout);
            answer_ = delegate(Form dialog) {
                ListBox commands = (ListBox)dialog.Controls[0];
                for (int i = 0; i != commands.Items.Count; ++i)
                    if (((string)commands.Items[i]).StartsWith("Format > Bold"))
                        commands.SelectedIndex = i;
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(dialog.Controls[2], new object[] { new KeyEventArgs(Keys.Control | Keys.Shift | Keys.B) });
                ((Button)dialog.Controls[3]).PerformClick();
                return false;
            };
            try
            {
                // The dialog opens from the first item of the main menu's context menu.
                form_.getMainMenu().ContextMenuStrip.Items[0].PerformClick();
                Assert.Equal(Keys.Control | Keys.Shift | Keys.B, findItem(form_.getMainMenu().Items, "Bold").ShortcutKeys);
                command("SaveUiLayout");
                // Each saved line reads "<int keys>:<tag>"; the file is prefixed with "\n" so a
                // match on its first line also has a newline before it.
                Assert.Contains("\n" + (int)(Keys.Control | Keys.Shift | Keys.B) + ":Bold\n", "\n" + File.ReadAllText(layout));

                // A new window loads the saved layout at construction.
                Assert.Equal(Keys.Control | Keys.Shift | Keys.B, findItem(new MainForm(null).getMainMenu().Items, "Bold").ShortcutKeys);
            }
            finally
            {
                File.Delete(layout);
            }
        }

        /// <summary>
        /// Opening the lesson already creates the autosave file; the snapshot taken after Bold must
        /// not show the word "blood" in its raw bytes, yet decrypted it holds the bold markup.
        /// </summary>
        [Fact]
        public void AutoSaveWritesTheEncryptedSnapshotAndTheReopenedJobRestoresIt()
        {
            openLesson();
            JobEdit job = form_.getCurrentJob();
            Assert.True(File.Exists(job.getAutoSaveFileName()));
            Assert.True(form_.findAndSelect("blood pressure"));
            command("Bold");
            form_.SaveSnapshot();
            Assert.DoesNotContain("blood", Encoding.UTF8.GetString(File.ReadAllBytes(job.getAutoSaveFileName())));
            using (StreamReader snapshot = new StreamReader(Crypt.decrypt(File.OpenRead(job.getAutoSaveFileName()))))
                Assert.Contains("<content styleCode=\"Bold\">blood pressure.</content>", snapshot.ReadToEnd());

            // After reset, loading the same job brings the snapshot's edit back into the document.
            form_.reset();
            Assert.True(form_.loadJob(job));
            Assert.Contains("<content styleCode=\"Bold\">blood pressure.</content>", form_.getCdaXml()[0].OuterXml);
        }

        [Fact]
        public void MeasureTypingSpeedReportsTheWordsTypedInTwoSeconds()
        {
            openLesson();
            command("MeasureTypingSpeed");
            Assert.Equal("press enter to start", answered_[0]);
            // The first dialog prompts; the second reports at least one word, since the count's
            // first digit must be 1 to 9.
            Assert.Matches("^emitted [1-9][0-9]* words in [0-9.]+ milliseconds\nThat's [0-9]+words/min$", (string)answered_[1]);
        }

        /// <summary>
        /// A key press as the window system hands it to the focused editor view: the key, then its
        /// character.
        /// </summary>
        private static void press(Control view, Keys key, char c)
        {
            // Sends the key message and then the character message to the view's WndProc through
            // reflection, each with the key or character as the message's wParam.
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            wndProc.Invoke(view, new object[] { Message.Create(view.Handle, 0x100, (IntPtr)key, IntPtr.Zero) });
            wndProc.Invoke(view, new object[] { Message.Create(view.Handle, 0x102, (IntPtr)c, IntPtr.Zero) });
        }

        [Fact]
        public void KeysGivenToTheEditorGoIntoTheSubmittedDocumentAtTheCaret()
        {
            openLesson();
            TextBoxBase view = (TextBoxBase)form_.getAxEditorCtrl().Controls[0];
            // The caret put after "pressure.", as a click there does.
            view.Select(view.Text.IndexOf("pressure.") + 9, 0);
            // Letter keys and space share their upper-case character codes, so
            // (Keys)char.ToUpper(c) is the matching key. " zebrx", a backspace and "a" leave "
            // zebra", with the caret just after it.
            foreach (char c in " zebrx")
                press(view, (Keys)char.ToUpper(c), c);
            press(view, Keys.Back, '\b');
            press(view, Keys.A, 'a');
            Assert.Equal(view.Text.IndexOf("zebra") + 5, view.SelectionStart);
            try
            {
                file("commandSubmit_Click");
                Assert.Contains("her blood pressure. zebra</text>", File.ReadAllText(jobs_ + "lesson1.edited.xml"));
                // The editor emptied by Submit takes keys and changes nothing; the next lesson takes them.
                press(view, Keys.Q, 'q');
                press(view, Keys.Back, '\b');
                // Submit emptied the editor, and the typed q and backspace leave it empty.
                Assert.Equal("", view.Text);
                openLesson();
                press(view, Keys.Q, 'q');
                Assert.StartsWith("q", view.Text);
            }
            finally
            {
                File.Delete(jobs_ + "lesson1.edited.xml");
            }
        }

        /// <summary>
        /// Every file is written into the temp directory: document models hold "&lt;m/&gt;", audio
        /// files their own name.
        /// </summary>
        [Fact]
        public void AudioIsTheFirstOfWavSpxWmaAndDocumentModelsAreNumberedFromOneWithoutGaps()
        {
            foreach (string name in new string[] { "a.xml", "a.spx", "a.wma", "a-dm-1.xml", "a-dm-2.xml", "a-dm-4.xml", "b.xml", "b-dm-2.xml" })
                File.WriteAllText(Path.Combine(dir_, name), name.EndsWith(".xml") ? "<m/>" : name);
            AnyModalCds.ObjectId id = new AnyModalCds.ObjectId();
            id.root = "0";
            id.extension = "rules";

            // a has .spx and .wma but no .wav, so .spx is taken; models 1 and 2 are counted and 4
            // is not, since numbering stops at the missing 3.
            JobEdit job = JobSelectionDialog.createJobEdit(id, "a", Path.Combine(dir_, "a.xml"));
            Assert.Equal(Path.Combine(dir_, "a.spx"), ((FileStream)job.getAudioStream(0)).Name);
            Assert.True(job.isAudioStreamingComplete());
            Assert.Equal(2, job.getDocumentModels().alternativeModels.Count);
            Assert.Equal("worktype1", job.getDocumentModels().selectedModel.description);
            // The audio stream is closed so Dispose can delete the directory.
            job.getAudioStream(0).Close();

            // b has no audio and its only model is numbered 2, so no stream starts and no model is
            // selected.
            job = JobSelectionDialog.createJobEdit(id, "b", Path.Combine(dir_, "b.xml"));
            Assert.False(job.isAudioStreamingStarted(0));
            Assert.Null(job.getDocumentModels().selectedModel);
        }

        [Fact]
        public void FindAndSelectMatchesWordsIgnoringCaseAndPunctuation()
        {
            openLesson();
            // Words match across the period and line break, and the selection spans the original
            // text.
            Assert.True(form_.findAndSelect("PRESSURE plan"));
            Assert.Equal("pressure.\nPlan", selectedText());
            Assert.False(form_.findAndSelect("blood sugar"));
            // The same characters are found or not found depending on the second argument.
            Assert.True(form_.findAndSelectChars("ee", true, false));
            Assert.Equal("ee", selectedText());
            Assert.False(form_.findAndSelectChars("ee", false, false));
        }

        [Fact]
        public void LoadedShortcutsSkipBadLinesAndUnknownCommandsAndLeaveTheEditorsKeys()
        {
            string layout = Util.getExeDir() + "/keyboardShortcuts.dat";
            // One line without a colon, one naming no command, and two valid lines.
            File.WriteAllText(layout, "no colon\n" + (int)(Keys.Control | Keys.D1) + ":NoSuchCommand\n" +
                (int)(Keys.Control | Keys.D2) + ":Italic\n" + (int)(Keys.Control | Keys.D3) + ":Undo\n");
            try
            {
                MenuStrip menu = new MainForm(null).getMainMenu();
                // Only Italic ends with its loaded key; Undo gets no shortcut even though a line
                // names it.
                Assert.Equal(Keys.Control | Keys.D2, findItem(menu.Items, "Italic").ShortcutKeys);
                Assert.Equal(Keys.None, findItem(menu.Items, "Undo").ShortcutKeys);
            }
            finally
            {
                File.Delete(layout);
            }
        }

        [Fact]
        public void AuthorSpeedsTakeTheLastLineAppendOnlyChangesAndAnUnreadableFileIsDropped()
        {
            string fileName = Path.Combine(dir_, "speeds.dat");
            // Author names may hold spaces, so each line's last field is the speed; "dr a" appears
            // twice.
            File.WriteAllText(fileName, "dr a 1.5\nb 0.8\ndr a 1.2\n");
            Type type = typeof(App).Assembly.GetType("Communicator2.AuthorPlaybackSpeedDataBase");
            object speeds = Activator.CreateInstance(type, new object[] { fileName });
            MethodInfo get = type.GetMethod("getSpeedForAuthor");
            MethodInfo set = type.GetMethod("setSpeedForAuthor");
            // The last line for an author wins: 1.2, not 1.5. An author with no line gets 1.1.
            Assert.Equal(1.2f, get.Invoke(speeds, new object[] { "dr a" }));
            Assert.Equal(1.1f, get.Invoke(speeds, new object[] { "c" }));
            // Setting b to its stored 0.8 appends nothing, while c's new speed is appended as "c
            // 2".
            set.Invoke(speeds, new object[] { "b", 0.8f });
            set.Invoke(speeds, new object[] { "c", 2f });
            // Carriage returns are stripped so the check holds whatever line ending is written.
            Assert.Equal("dr a 1.5\nb 0.8\ndr a 1.2\nc 2\n", File.ReadAllText(fileName).Replace("\r", ""));

            // A speed that cannot be read makes the constructor delete the file and fall back to
            // 1.1 for every author.
            File.WriteAllText(fileName, "dr a fast\n");
            speeds = Activator.CreateInstance(type, new object[] { fileName });
            Assert.False(File.Exists(fileName));
            Assert.Equal(1.1f, get.Invoke(speeds, new object[] { "dr a" }));
        }

        /// <summary>
        /// The window's size is set after the constructor's try, so App.Main loads the location again;
        /// the bounds are those of the shown window.
        /// </summary>
        private static Rectangle restoredBounds()
        {
            MainForm form = new MainForm(null);
            // Loaded before Show, so the bounds read back are those of the shown window.
            form.loadScreenLocation();
            form.Show();
            Application.DoEvents();
            Rectangle bounds = form.DesktopBounds;
            form.Close();
            return bounds;
        }

        /// <summary>
        /// x is moved from 40 to 100000 in the saved XML, far off any screen; Screen.GetBounds
        /// gives the screen nearest that point, and the window comes back at that screen's top-left
        /// corner with its 700 by 500 size kept.
        /// </summary>
        [Fact]
        public void ScreenLocationIsRestoredAndAWindowRightOfItsScreenComesBackToIt()
        {
            string locationFile = Util.getExeDir() + "/screenLocation.xml";
            try
            {
                form_.DesktopBounds = new Rectangle(40, 30, 700, 500);
                form_.saveScreenLocation();
                Assert.Equal(new Rectangle(40, 30, 700, 500), restoredBounds());

                File.WriteAllText(locationFile, File.ReadAllText(locationFile).Replace("\"40\"", "\"100000\""));
                Rectangle screen = Screen.GetBounds(new Point(100000, 30));
                Assert.Equal(new Rectangle(screen.X, screen.Y, 700, 500), restoredBounds());
            }
            finally
            {
                File.Delete(locationFile);
            }
        }
    }
}
