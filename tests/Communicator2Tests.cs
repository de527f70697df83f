/*
 * Tests process-wide parts of the Communicator2 client: the session log and its crash-log
 * handling, the expiry check under the shipped configuration and the main window. It also covers
 * the MeMeEncode text encoding, the type-ahead list box, the related-entity dialog and the
 * comparer for lesson titles. Several tests reach non-public members through reflection or run
 * code in a separate AppDomain. Tests that change files or registry values put them back in
 * finally blocks.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Communicator2;
using Microsoft.Win32;
using Xunit;

// The client's log, its registry options and its windows are shared by the whole process, so no
// two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Communicator2Tests
    {
        [Fact]
        public void StartKeepsTheCrashLogAndLogsTheSessionWithThePlugInLines()
        {
            string logFileName = Util.getTmpFileRoot() + "logs/log.txt";
            Util.createParentDirs(logFileName);
            // A log left at log.txt stands for a session that never closed. The next call moves it
            // aside, returns its new name and starts a fresh log.
            File.WriteAllText(logFileName, "unclosed session\n");

            string crashLog = DefaultLogFile.renameCrashLogIfNecessaryAndStartNewLog();
            Logging.writeLogLine(LogLvl.Event, "client line", "1.2/3");
            // Once the client log has started, plug-in lines written through DradeRo.Logging go
            // into the same file.
            DradeRo.Logging.writeLogLine("plug-in line");
            DateTime closing = DateTime.Now;
            DefaultLogFile.closeAndRenameLogFile();
            DradeRo.Logging.writeLogLine("after the log is closed");

            // The closed log is named with the time of the rename, which can fall one second after
            // the time captured here. For example, a capture at :59.9 can be renamed at :00, so
            // the next second's name is also tried.
            string closedLog = logFileName + "_" + Util.time2fileName(closing);
            if (!File.Exists(closedLog))
                closedLog = logFileName + "_" + Util.time2fileName(closing.AddSeconds(1));
            try
            {
                Assert.Equal("unclosed session\n", File.ReadAllText(crashLog));
                // A closed log is renamed, so the next start finds no crash log.
                Assert.False(File.Exists(logFileName));
                string session = File.ReadAllText(closedLog);
                // A client line is written as the level, then "job" and the job id, then a colon
                // and the text.
                Assert.Contains(" Event job 1.2/3: client line\n", session);
                Assert.Contains(": plug-in line\n", session);
                Assert.DoesNotContain("after the log is closed", session);
            }
            finally
            {
                File.Delete(crashLog);
                File.Delete(closedLog);
            }
        }

        [Fact]
        public void ExpiryCheckRefusesTheShippedConfiguration()
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = Path.Combine(setup.ApplicationBase, "Communicator2.exe.config");
            // The new domain is given the exe's config file, so the configuration read inside it
            // comes from Communicator2.exe.config rather than the test host's config.
            AppDomain domain = AppDomain.CreateDomain("Communicator2.exe", null, setup);
            try
            {
                // The delegate runs in the other domain, so its results come back through SetData
                // and GetData rather than return values.
                domain.DoCallBack(new CrossAppDomainDelegate(checkExpiry));
                Assert.Equal("yes", domain.GetData("EnableTrainerFeatures"));
                Assert.Equal(true, domain.GetData("expired"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void checkExpiry()
        {
            AppDomain.CurrentDomain.SetData("EnableTrainerFeatures", ConfigurationSettings.AppSettings["EnableTrainerFeatures"]);
            // didApplicationExpire is private and static and takes no arguments. Its boxed bool is
            // stored for the test domain to read.
            MethodInfo didApplicationExpire = typeof(App).GetMethod("didApplicationExpire", BindingFlags.NonPublic | BindingFlags.Static);
            AppDomain.CurrentDomain.SetData("expired", didApplicationExpire.Invoke(null, null));
        }

        [Fact]
        public void MainWindowOpensWithItsTabsAndSavesItsLocationWhenClosed()
        {
            string locationFile = Util.getExeDir() + "/screenLocation.xml";
            Util.DeleteFileIfExists(locationFile);

            // What App.Main does behind the expiry check.
            MainForm form = new MainForm(null);
            form.setAutoCapSpacesAfterPeriod(2);
            form.loadScreenLocation();
            MenuStrip mainMenu = form.getMainMenu();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("File");
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("&Open Lesson"));
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("&Submit"));
            // The File menu is inserted before the form's own items, which is why the View menu is
            // looked for at index 2.
            mainMenu.Items.Insert(0, fileMenu);
            form.Show();
            Application.DoEvents();

            Assert.Equal("AnyModal Edit", form.Text);
            Assert.Equal("File", mainMenu.Items[0].Text);
            ArrayList viewCommands = new ArrayList();
            foreach (ToolStripItem item in ((ToolStripMenuItem)mainMenu.Items[2]).DropDownItems)
                viewCommands.Add(item.Text);
            Assert.Contains("Patient View", viewCommands.ToArray());
            Assert.Contains("Recipients View", viewCommands.ToArray());
            Assert.Contains("Example View", viewCommands.ToArray());
            ArrayList hosted = new ArrayList();
            foreach (ToolStripItem item in form.getToolbar().Items)
                if (item is ToolStripControlHost)
                    hosted.Add(((ToolStripControlHost)item).Control.GetType());
            // The toolbar must host exactly these three controls, in this order.
            Assert.Equal(new object[] { typeof(PlaybackTimeCtrl), typeof(PlaybackSpeedSlider), typeof(VolumeSlider) }, hosted.ToArray());
            Assert.NotNull(form.getCdsEditorCtrl());
            Assert.NotNull(form.EditCtrl.Parent);
            Assert.Null(form.getCurrentJob());

            form.Close();
            Application.DoEvents();
            // The location is saved after the form has closed and been disposed, and the file is
            // still written.
            form.saveScreenLocation();
            Assert.True(form.IsDisposed);
            try
            {
                Assert.Contains("DesktopBounds.Width", File.ReadAllText(locationFile));
            }
            finally
            {
                File.Delete(locationFile);
            }
        }

        [Fact]
        public void MeMeEncodeRoundTripsBinaryThroughXmlSafeText()
        {
            // The array holds every byte value once, then a 257th byte that wraps back to 0.
            byte[] data = new byte[257];
            for (int i = 0; i != data.Length; ++i)
                data[i] = (byte)i;
            StringWriter text = new StringWriter();
            MeMeEncode.encode(new MemoryStream(data), text);
            // The encoded text uses only letters, digits, spaces and underscores.
            Assert.Matches("^[A-Za-z0-9 _]+$", text.ToString());

            MemoryStream decoded = new MemoryStream();
            MeMeEncode.decode(new StringReader(text.ToString()), decoded);
            Assert.Equal(data, decoded.ToArray());
            // Assert.Throws requires the exact type, so malformed input must raise a plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => MeMeEncode.decode(new StringReader("AB\n"), new MemoryStream()));
        }

        /// <summary>
        /// OnKeyPress is protected, so this subclass exposes it to feed typed characters.
        /// </summary>
        private class TypingListBox : ListBoxWithCoolerSelection
        {
            public void type(string text)
            {
                foreach (char c in text)
                    OnKeyPress(new KeyPressEventArgs(c));
            }
        }

        [Fact]
        public void ListBoxWithCoolerSelectionSelectsTheFirstItemAtOrAfterTheTypedPrefix()
        {
            TypingListBox list = new TypingListBox();
            list.Items.AddRange(new object[] { "Adams", "baker", "Bakerson", "Carter" });
            // Matching ignores case, so "BA" selects "baker". Typing "kers" then extends the
            // prefix to "BAkers", and the first item at or after that is "Bakerson".
            list.type("BA");
            Assert.Equal("baker", list.SelectedItem);
            list.type("kers");
            Assert.Equal("Bakerson", list.SelectedItem);
            // After a second's pause typing starts a new prefix.
            Thread.Sleep(1100);
            list.type("c");
            Assert.Equal("Carter", list.SelectedItem);
            Thread.Sleep(1100);
            // No item sorts at or after "z", so the selection stays on "Carter".
            list.type("z");
            Assert.Equal("Carter", list.SelectedItem);
        }

        [Fact]
        public void RelatedEntityDlgLoadsTheRememberedAddressFile()
        {
            string fileName = Path.GetTempFileName();
            File.WriteAllText(fileName,
                "<RelatedEntities>" +
                "<RelatedEntity><ObjectId root='1.2' extension='7'/><name><family>Lee</family><given>Ann</given><suffix>MD</suffix></name></RelatedEntity>" +
                "<RelatedEntity><ObjectId root='1.2' extension='8'/><name><family>Smith</family><given>John</given><suffix/></name></RelatedEntity>" +
                "</RelatedEntities>");
            // The dialog reads its address file from this registry option. The old value is kept
            // and put back in the finally block, or the value is deleted if there was none.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\VB and VBA Program Settings\\AnyModalEditCtrl\\Options");
            object remembered = key.GetValue("LocalRelatedEntityFile");
            key.SetValue("LocalRelatedEntityFile", fileName);
            try
            {
                RelatedEntityDlg dlg = new RelatedEntityDlg();
                dlg.Show();
                Application.DoEvents();
                ListBox database = (ListBox)dlg.Controls["DatabaseListBox"];
                // Each entry shows the family name, the given name, a comma and the suffix. An
                // empty suffix leaves the trailing ", ".
                Assert.Equal(new object[] { "Lee Ann, MD", "Smith John, " }, new ArrayList(database.Items).ToArray());
                Assert.Equal("Database: (2 entries)", dlg.Controls["DatabaseLabel"].Text);
                dlg.Close();
            }
            finally
            {
                if (remembered != null)
                    key.SetValue("LocalRelatedEntityFile", remembered);
                else
                    key.DeleteValue("LocalRelatedEntityFile");
                key.Close();
                File.Delete(fileName);
            }
        }

        [Fact]
        public void RelatedEntityDlgCancelRestoresAndShowsTheRecipientsOfTheLastOk()
        {
            // {0} fills both the family name and the id extension. The given name and suffix are
            // empty, which gives the "Lee , " form.
            string recipient = "<informationRecipient><intendedRecipient><informationRecipient><name><family>{0}</family><given/><suffix/></name>" +
                "</informationRecipient><id root='1.2' extension='{0}'/></intendedRecipient></informationRecipient>";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<informationRecipients>" + string.Format(recipient, "Lee") + string.Format(recipient, "Smith") + "</informationRecipients>");
            RelatedEntityDlg dlg = new RelatedEntityDlg();
            dlg.setDocEntities(doc.DocumentElement);
            dlg.Show();
            ListBox recipients = (ListBox)dlg.Controls["DocumentListBox"];
            // Each Cancel brings back the list of the last OK, not only the first.
            for (int i = 0; i != 2; ++i)
            {
                recipients.SelectedIndex = 0;
                ((Button)dlg.Controls["RemoveButton"]).PerformClick();
                ((Button)dlg.Controls["cancelButton"]).PerformClick();
                Assert.Equal(new object[] { "Lee , ", "Smith , " }, new ArrayList(recipients.Items).ToArray());
                // After Cancel, the entities returned from the dialog also hold both recipients
                // again.
                Assert.Equal(2, dlg.getDocEntities().ChildNodes.Count);
            }
            dlg.Close();
        }

        [Fact]
        public void LessonTitlesSortNumerically()
        {
            // The comparer type is not public, so it is found by name and created with nonPublic
            // set to true.
            IComparer comparer = (IComparer)Activator.CreateInstance(typeof(App).Assembly.GetType("Communicator2.CompareIntegerStringsNumerically"), true);
            ArrayList titles = new ArrayList(new string[] { "Lesson 10", "Lesson 2b", "Lesson", "Lesson 2", "Intro", "1 Overview" });
            titles.Sort(comparer);
            // Numbers inside titles compare by value, so "Lesson 2" comes before "Lesson 2b",
            // which comes before "Lesson 10". A title without a number sorts before the same word
            // with one, and a title starting with a digit comes first.
            Assert.Equal(new object[] { "1 Overview", "Intro", "Lesson", "Lesson 2", "Lesson 2b", "Lesson 10" }, titles.ToArray());
        }
    }
}
