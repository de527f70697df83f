/*
 * Tests server-mode job handling: one end-to-end flow of MainForm, a job provider loaded as a
 * plug-in and JobProviderMainFormConnector against a CdsServer serving a folder of job files, and
 * unit tests of JobListPollingServer, NetworkTransferManager, JobEdit's on-disk state, JobDownload
 * and the polling timers. The constructor points Util's private tmpFileRoot_ at a per-test folder
 * so cached jobs and autosaves land there, and Dispose sets it back to null and deletes the
 * folder. until pumps window messages so UI-thread timers and callbacks run while a test waits,
 * failing after 30 seconds.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AnyModalCds;
using AnyModalEditCtrl2Lib;
using Communicator2;
using DradeRo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Server mode jobs: the job list, its transfers and the jobs kept on disk, and a job flow against
    /// the stand-in CDS server, begun behind the expiry check as the server-mode start does.
    /// </summary>
    public class ServerJobsTests : IDisposable
    {
        /// <summary>
        /// One set of credentials shared by the tests that need a user.
        /// </summary>
        private static readonly UserCredentials alice_ = new UserCredentials("alice", "secret");
        /// <summary>
        /// Ends in a slash so file and folder names are appended directly.
        /// </summary>
        private readonly string root_ = Path.Combine(Path.GetTempPath(), "serverjobs" + Guid.NewGuid().ToString("N")) + "/";

        public ServerJobsTests()
        {
            Directory.CreateDirectory(root_);
            // The local subfolder holds the JobEdit data the tests load and inspect.
            setTmpFileRoot(root_ + "local/");
        }

        public void Dispose()
        {
            setTmpFileRoot(null);
            Directory.Delete(root_, true);
        }

        private static void setTmpFileRoot(string root)
        {
            // Private static field, set by reflection; null restores it in Dispose.
            typeof(Communicator2.Util).GetField("tmpFileRoot_", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, root);
        }

        /// <summary>
        /// The job id's extension is the name and the external id "Job &lt;name&gt;", the text the
        /// flow test compares.
        /// </summary>
        private static JobStatus status(string name)
        {
            JobStatus status = new JobStatus();
            status.jobId = ObjectIdTools.construct("0", name);
            status.externalId = "Job " + name;
            return status;
        }

        /// <summary>
        /// A set with a single document holding the given content.
        /// </summary>
        private static CdsDocumentSet documents(string name, string content)
        {
            CdsDocumentSet set = new CdsDocumentSet();
            set.jobId = ObjectIdTools.construct("0", name);
            set.documents = new CdsDocument[] { new CdsDocument() };
            set.documents[0].content = content;
            return set;
        }

        /// <summary>
        /// Pumps the window messages until the condition holds.
        /// </summary>
        private static void until(Func<bool> condition)
        {
            // A 30-second deadline; on timeout the assertion fails with "timed out".
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                // A short sleep between pumps keeps the loop from spinning.
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Depth first: a child is checked, then its descendants, before its next sibling; null
        /// when nothing matches.
        /// </summary>
        private static Control find(Control parent, Predicate<Control> match)
        {
            foreach (Control child in parent.Controls)
            {
                if (match(child)) return child;
                Control found = find(child, match);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Presses, on every window the user is asked in, the first of the buttons it has.
        /// </summary>
        private static System.Windows.Forms.Timer answering(Form mainForm, params string[] buttons)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            // The main window is skipped; "&" mnemonic markers are removed before button texts are
            // compared. The given texts are tried in order, and one click per tick is made, which
            // also avoids walking OpenForms after a click has closed a dialog. The caller must
            // stop the returned timer.
            timer.Tick += delegate
            {
                foreach (Form dialog in Application.OpenForms)
                {
                    foreach (string text in buttons)
                    {
                        Button button = dialog == mainForm ? null : (Button)find(dialog, delegate(Control c) { return c is Button && c.Text.Replace("&", "") == text; });
                        if (button != null)
                        {
                            button.PerformClick();
                            return;
                        }
                    }
                }
            };
            timer.Start();
            return timer;
        }

        private static void click(MainForm form, params string[] path)
        {
            ToolStripItemCollection items = form.getMainMenu().Items;
            // Starts at the first top-level menu and follows each text through the drop-downs,
            // with the "&" markers as shown.
            ToolStripMenuItem item = (ToolStripMenuItem)items[0];
            foreach (string text in path)
            {
                item = (ToolStripMenuItem)item.DropDownItems[Array.FindIndex(new ArrayList(item.DropDownItems).ToArray(), delegate(object i) { return ((ToolStripItem)i).Text == text; })];
            }
            item.PerformClick();
        }

        private static string statusText(MainForm form)
        {
            // Searches the whole control tree, so a StatusStrip inside a container is found too.
            return ((StatusStrip)find(form, delegate(Control c) { return c is StatusStrip; })).Items[0].Text;
        }

        /// <summary>
        /// Four jobs, each with a .desc, a CDA document and 4000 bytes of zero audio, are served by
        /// the CdsServer over the folder.
        /// </summary>
        [Fact]
        public void JobsAreAssignedOpenedCancelledSubmittedAndResubmittedAtTheServer()
        {
            string jobs = root_ + "jobs/";
            Directory.CreateDirectory(jobs);
            foreach (string name in new string[] { "a", "b", "c", "d" })
            {
                File.WriteAllText(jobs + name + ".desc", "Job " + name);
                File.WriteAllText(jobs + name + ".xml", "<ClinicalDocument xmlns='urn:hl7-org:v3' xmlns:mm='http://welrevan.com/cdaExtensions'><mm:customerADT/></ClinicalDocument>");
                File.WriteAllBytes(jobs + name + ".wav", new byte[4000]);
            }
            CdsServer.Server server = CdsServerTests.startServer(jobs);
            // What a crash left behind: job c edited but not yet at the server, and the reload marker.
            File.WriteAllText(jobs + "c.assigned", "2/alice");
            JobEdit crashed = new JobEdit(status("c"), DateTime.Now);
            crashed.setFinalEditedDocumentSet(documents("c", "<edited/>"));
            crashed.setState(JobEdit.State.EditComplete);
            File.WriteAllText("reloadJobsForResubmit.crash", "");

            // What the server-mode start does behind the expiry check.
            PluginCache.setCredentials(alice_);
            MainForm form = new MainForm(alice_);
            // Answers the resubmit question and any confirmations with the first of these buttons
            // a dialog has.
            System.Windows.Forms.Timer answers = answering(form, "Yes", "Resubmit", "OK");
            JobProvider provider = (JobProvider)PluginLoader.getInstance(PluginLoader.parseLocationString("DradaTec.dll#DradaTec.JobProviderDefault"), alice_);
            JobProviderMainFormConnector connector = new JobProviderMainFormConnector(provider, form);
            form.Show();
            // Closing this way asks for more jobs after the current one.
            connector.setCloseOption(JobProviderMainFormConnector.CloseOption.getMoreJobs);
            try
            {
                // the crashed job is offered again and resubmitted, then the first job opens with one prefetched
                until(delegate { return File.Exists(jobs + "c.edited.xml"); });
                // The crashed job's saved edit reaches the server before any new job opens, and
                // the marker is consumed.
                Assert.Equal("<edited/>", File.ReadAllText(jobs + "c.edited.xml"));
                Assert.False(File.Exists("reloadJobsForResubmit.crash"));
                until(delegate { return form.getCurrentJob() != null; });
                Assert.Equal("Job a", form.getCurrentJob().getJobStatus().externalId);
                // b is assigned as the prefetched job while a is open.
                Assert.Equal("2/alice", File.ReadAllText(jobs + "b.assigned"));

                // finishing the current job and closing gives the prefetched one back
                click(form, "&Close Options", "Finish &Current and Close");
                // Choosing Finish Current and Close gives the prefetched b back at once;
                // submitting a then leaves no job and stops requests.
                Assert.Equal("2/alice", File.ReadAllText(jobs + "b.rejected").Trim());
                click(form, "&Submit");
                until(delegate { return File.Exists(jobs + "a.edited.xml") && form.getCurrentJob() == null; });
                Assert.StartsWith("job queue is empty, stopped requesting jobs", statusText(form));

                // with no job open it cancels nothing, and more jobs come again
                click(form, "&Close Options", "Finish &Current and Close");
                click(form, "&Close Options", "Get &More Jobs");
                until(delegate { return form.getCurrentJob() != null; });
                Assert.Equal("Job b", form.getCurrentJob().getJobStatus().externalId);

                // a STAT job opened over it and submitted gives it back with its audio
                IAudioPlayer player = form.getCdsEditorCtrl().GetAudioPlayer();
                // b's audio is loaded before the STAT job replaces it; after d is submitted b
                // returns and its audio loads again.
                until(delegate { return player.GetPlaybackLength() == 2000; });
                File.WriteAllText(jobs + "d.stat", "");
                // switchToStatJob is retried until the server has marked d as STAT.
                until(delegate { return connector.switchToStatJob(); });
                Assert.Equal("Job d", form.getCurrentJob().getJobStatus().externalId);
                click(form, "&Submit");
                until(delegate { return File.Exists(jobs + "d.edited.xml") && form.getCurrentJob() != null; });
                Assert.Equal("Job b", form.getCurrentJob().getJobStatus().externalId);
                until(delegate { return player.GetPlaybackLength() == 2000; });

                // the server refuses a job that another transcriber holds now; it is offered again
                File.WriteAllText(jobs + "b.assigned", "2/bob");
                click(form, "&Submit");
                until(delegate { return statusText(form).StartsWith("Submitting job Job b failed."); });
                Assert.Contains("Reason: User lost ownership", statusText(form));
                Assert.False(File.Exists(jobs + "b.edited.xml"));
                File.WriteAllText(jobs + "b.assigned", "2/alice");
                click(form, "&Resubmit");
                until(delegate { return File.Exists(jobs + "b.edited.xml"); });
                form.Close();
                // Closing disposes the window asynchronously, so the test waits for it before
                // stopping the server.
                until(delegate { return form.IsDisposed; });
            }
            finally
            {
                // The answering timer and the server are stopped even when an assertion fails.
                answers.Stop();
                server.stop();
            }
        }

        /// <summary>
        /// A job provider whose server hands out the given assignments.
        /// </summary>
        private class Provider : JobProvider
        {
            /// <summary>
            /// The assignments the next request returns; asked records the job count requested, and
            /// serialized chooses whether list requests run as transfers.
            /// </summary>
            public Assignment[] next = new Assignment[0];
            public bool serialized = true;
            public int asked;

            public Assignment[] getAssignments(int jobN) { asked = jobN; return next; }
            public bool doesOwnJob(ObjectId jobId) { return true; }
            public bool isJobReadyForSubmit(ObjectId jobId) { return true; }
            public void cancelJob(ObjectId jobId) { }
            public void logout() { }
            public bool shouldBeSerializedNetworkTransfer() { return serialized; }
            public void setCredentials(UserCredentials userCredentials) { }
        }

        private static Assignment[] assignments(params string[] names)
        {
            return Array.ConvertAll(names, delegate(string name) { return new Assignment(status(name)); });
        }

        /// <summary>
        /// Runs the queued request for assignments, as the transfer thread would, against these.
        /// </summary>
        private static void poll(JobListPollingServer list, NetworkTransferManager transfers, Provider provider, params string[] names)
        {
            // updateNow must queue exactly one GetAssignments transfer, found by type name; it is
            // run once by hand, since the manager is stopped, and removed.
            provider.next = assignments(names);
            list.updateNow();
            NetworkTransfer request = (NetworkTransfer)Assert.Single(Array.FindAll(transfers.getTransfers().ToArray(), delegate(object t) { return t.GetType().Name == "GetAssignments"; }));
            request.transferSomeMore();
            transfers.removeTransfer(request);
        }

        private static string downloads(NetworkTransferManager transfers)
        {
            // The job id extensions of every queued download, in the manager's order, e.g. "ab".
            string result = "";
            foreach (NetworkTransfer transfer in transfers.getTransfers())
            {
                if (transfer is JobDownload) result += ((JobDownload)transfer).getJobEdit().getJobStatus().jobId.extension;
            }
            return result;
        }

        [Fact]
        public void JobListKeepsTheServerOrderPrefetchesAheadAndSkipsJobsBeingSubmitted()
        {
            Provider provider = new Provider();
            NetworkTransferManager transfers = new NetworkTransferManager();
            // Stopped so transfers run only where poll steps them by hand.
            transfers.stopTransfers();
            JobListPollingServer list = new JobListPollingServer(provider, alice_, transfers);
            int changes = 0;
            list.highestPrioJobChanged += delegate { changes++; };

            // started, the list asks for the open job and one more, in one request at a time
            list.startJobDownloads();
            poll(list, transfers, provider, "a", "b", "c");
            // The open job and one prefetched job make 2.
            Assert.Equal(2, provider.asked);
            Assert.Equal("ab", downloads(transfers));
            JobEdit a = list.getHighestPrioJob();
            Assert.Equal("a", a.getJobStatus().jobId.extension);
            Assert.Equal("requesting jobs from server ...", list.getQueueStatusText());

            // a new order keeps the jobs and their downloads
            poll(list, transfers, provider, "b", "a");
            JobEdit b = list.getHighestPrioJob();
            Assert.Equal("b", b.getJobStatus().jobId.extension);
            Assert.Equal("ab", downloads(transfers));
            // Two changes: a became highest first, then b after the reordering.
            Assert.Equal(2, changes);

            // a job being submitted is not taken again while the server still lists it
            list.submitJob(b, null);
            // (the list's own prefetch thread may have queued a request for assignments beside it)
            Assert.Single(transfers.getTransfers().ToArray(), delegate(object t) { return t is JobUpload; });
            Assert.Same(a, list.getHighestPrioJob());
            poll(list, transfers, provider, "b", "c");
            Assert.Equal("c", list.getHighestPrioJob().getJobStatus().jobId.extension);
            Assert.Equal("ac", downloads(transfers));

            list.setPrefetchJobN(2);
            // With two prefetched, c stays highest and d and e are added; a's download stays
            // queued.
            poll(list, transfers, provider, "c", "d", "e", "f");
            Assert.Equal("acde", downloads(transfers));

            // stopped, it takes nothing and keeps what it has; an empty queue is told
            list.stopJobDownloads();
            // Stopped, the list takes neither g nor anything from an empty reply, but its status
            // reports the empty queue.
            poll(list, transfers, provider, "g");
            poll(list, transfers, provider);
            Assert.Equal("c", list.getHighestPrioJob().getJobStatus().jobId.extension);
            Assert.Equal("acde", downloads(transfers));
            Assert.Equal("job queue is empty, periodically checking server for more jobs ...", list.getQueueStatusText());

            // a provider that needs no serialized transfers is asked by the list's own thread
            Provider direct = new Provider();
            direct.serialized = false;
            direct.next = assignments("h");
            JobListPollingServer directList = new JobListPollingServer(direct, alice_, transfers);
            directList.startJobDownloads();
            until(delegate { return directList.getHighestPrioJob() != null; });
            directList.stopJobDownloads();
            Assert.Equal("acdeh", downloads(transfers));
        }

        /// <summary>
        /// The log is locked because the manager's thread writes it; calls_ counts steps left, and
        /// the first step adds insert_ to the manager at high priority once.
        /// </summary>
        private class Transfer : NetworkTransfer
        {
            public string name_;
            public int calls_ = 1;
            public ArrayList log_;
            public NetworkTransferManager insertInto_;
            public Transfer insert_;

            public Transfer(string name, ArrayList log) { name_ = name; log_ = log; }

            public override void transferSomeMore()
            {
                lock (log_) log_.Add(name_);
                calls_--;
                if (insert_ != null) insertInto_.addTransfer(insert_, NetworkTransferPriority.high);
                insert_ = null;
            }

            public override bool isTransferComplete() { return calls_ <= 0; }

            public override void pauseTransfer() { lock (log_) log_.Add(name_ + " paused"); }
        }

        [Fact]
        public void TransfersRunOneAtATimeByPriorityAndAHigherOnePausesTheRunningOne()
        {
            ArrayList log = new ArrayList();
            NetworkTransferManager transfers = new NetworkTransferManager();
            // Stopped so all four are queued before any runs.
            transfers.stopTransfers();
            Transfer low = new Transfer("low", log), normal1 = new Transfer("normal1", log), high = new Transfer("high", log), normal2 = new Transfer("normal2", log);
            transfers.addTransfer(low, NetworkTransferPriority.low);
            transfers.addTransfer(normal1, NetworkTransferPriority.normal);
            transfers.addTransfer(high, NetworkTransferPriority.high);
            transfers.addTransfer(normal2, NetworkTransferPriority.normal);
            // Ordered by priority, and by arrival within one: normal1 before normal2.
            Assert.Equal(new object[] { high, normal1, normal2, low }, transfers.getTransfers().ToArray());
            Assert.Empty(log);

            transfers.startTransfers();
            until(delegate { return transfers.getTransfers().Count == 0; });
            Assert.Equal(new object[] { "high", "normal1", "normal2", "low" }, log.ToArray());

            log.Clear();
            // A low transfer needing two steps adds a high one during its first; the manager
            // pauses it, runs the high one, then finishes it.
            Transfer longOne = new Transfer("long", log);
            longOne.calls_ = 2;
            longOne.insertInto_ = transfers;
            longOne.insert_ = new Transfer("urgent", log);
            transfers.addTransfer(longOne, NetworkTransferPriority.low);
            until(delegate { return transfers.getTransfers().Count == 0; });
            Assert.Equal(new object[] { "long", "long paused", "urgent", "long" }, log.ToArray());
        }

        [Fact]
        public void JobEditKeepsItsStateAndDocumentsOnDiskUntilTheyAreOld()
        {
            // The reservation time must come back unchanged from disk.
            DateTime reserved = new DateTime(2024, 3, 15, 10, 30, 0);
            JobEdit job = new JobEdit(status("x"), reserved);
            job.setOrigDocumentSet(documents("x", "<orig/>"));
            job.setFinalEditedDocumentSet(documents("x", "<edited/>"));
            job.setState(JobEdit.State.SubmitFailed);
            // A folder whose jobstate.dat cannot be read is skipped, so only x loads.
            Directory.CreateDirectory(root_ + "local/JobEdit/0/broken");
            File.WriteAllText(root_ + "local/JobEdit/0/broken/jobstate.dat", "not a job");

            JobEdit loaded = (JobEdit)Assert.Single(JobEdit.loadAllJobs());
            Assert.Equal(JobEdit.State.SubmitFailed, loaded.getState());
            Assert.Equal("Job x", loaded.getJobStatus().externalId);
            Assert.Equal(reserved, loaded.getReservationTime());
            Assert.Equal("<edited/>", loaded.getFinalEditedDocumentSet().documents[0].content);

            // the same document from the server keeps the edit; a newer one drops it and the autosave
            loaded.setOrigDocumentSet(documents("x", "<orig/>"));
            Assert.True(loaded.hasFinalEditedDocumentSet());
            File.WriteAllText(loaded.getAutoSaveFileName(), "snapshot");
            loaded.setOrigDocumentSet(documents("x", "<newer/>"));
            Assert.False(loaded.hasFinalEditedDocumentSet());
            Assert.False(File.Exists(loaded.getAutoSaveFileName()));

            // audio goes after a day, the job after a week
            string dir = job.getTmpFileRoot();
            File.WriteAllText(dir + "audio.wav", "audio");
            // A jobstate.dat two days old loses its audio while the job stays; at eight days the
            // whole folder goes.
            File.SetLastWriteTime(dir + "jobstate.dat", DateTime.Now.AddDays(-2));
            JobEdit.deleteOldCachedData();
            Assert.False(File.Exists(dir + "audio.wav"));
            Assert.Single(JobEdit.loadAllJobs());
            File.SetLastWriteTime(dir + "jobstate.dat", DateTime.Now.AddDays(-8));
            JobEdit.deleteOldCachedData();
            Assert.False(Directory.Exists(dir));
        }

        /// <summary>
        /// Plug-ins of a job with two addendums: its document, no models, normals or entities, and
        /// a whole audio stream per segment.
        /// </summary>
        private class AddendumPlugIns : DocumentProvider, DocumentModelProvider, NormalProvider, RelatedEntityProvider, AudioProvider
        {
            /// <summary>
            /// Records each job id asked for audio, in order; every stream is ten zero bytes.
            /// </summary>
            public ArrayList audioAsked = new ArrayList();

            public CdsDocumentSet getEditingDocument(ObjectId jobId) { return documents(jobId.extension, "<ClinicalDocument/>"); }
            public CdsDocumentSet getTypingDocument(ObjectId jobId) { return null; }
            public DocumentModels getDocumentModels(ObjectId documentId, System.Xml.XmlDocument cdaDocument) { return new DocumentModels(); }
            public NormalIterator getNormalIterator(ObjectId documentId, System.Xml.XmlDocument cdaDocument) { return null; }
            public RelatedEntityIterator getRelatedEntityIterator(ObjectId documentId, System.Xml.XmlDocument cdaDocument) { return null; }
            public Stream getAudio(ObjectId jobId) { audioAsked.Add(jobId.extension); return new MemoryStream(new byte[10]); }
            public ObjectId[] getAddendums(ObjectId jobId) { return new ObjectId[] { ObjectIdTools.construct("0", "add1"), ObjectIdTools.construct("0", "add2") }; }
            public void setCredentials(UserCredentials userCredentials) { }
        }

        [Fact]
        public void JobDownloadFetchesTheAudioOfTheJobAndOfEachAddendum()
        {
            PluginCache.setCredentials(new UserCredentials("carol", "pw"));
            AddendumPlugIns plugIns = new AddendumPlugIns();
            // The singleton's private provider fields are replaced so JobDownload fetches through
            // these plug-ins.
            foreach (string field in new string[] { "documentProvider_", "documentModelProvider_", "normalProvider_", "relatedEntityProvider_", "audioProvider_" })
                typeof(PluginCache).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PluginCache.getSingleton(), plugIns);
            JobEdit job = new JobEdit(status("x"), DateTime.Now);
            JobDownload download = new JobDownload(job);
            // At most 20 steps, so a download that never completes fails the assertion instead of
            // looping.
            for (int step = 0; step != 20 && !download.isTransferComplete(); ++step)
                download.transferSomeMore();
            Assert.True(download.isTransferComplete());
            // The job's audio first, then each addendum's; segments 1 and 2 are the addendums.
            Assert.Equal(new object[] { "x", "add1", "add2" }, plugIns.audioAsked.ToArray());
            Assert.True(job.isAudioStreamingComplete(1) && job.isAudioStreamingComplete(2));
            Assert.Equal(JobEdit.State.DownloadComplete, job.getState());
        }

        /// <summary>
        /// Reflection wraps exceptions in TargetInvocationException; rethrowing the inner one lets
        /// Assert.Throws see its own type.
        /// </summary>
        private static object call(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Creates a type of MainForm's assembly by name, unwrapping constructor exceptions the
        /// same way.
        /// </summary>
        private static object create(string type, params object[] arguments)
        {
            try
            {
                return Activator.CreateInstance(typeof(MainForm).Assembly.GetType(type), arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void PollingBacksOffOnFailuresAndSleepsInSlices()
        {
            // One failure doubles 30000 to 60000; two more reach 120000, where it stays since
            // 240000 exceeds the second argument. Success returns to 30000.
            object timer = create("Communicator2.SleepTimer", 30000, 120000);
            call(timer, "signalNextFailure");
            Assert.Equal(60000, call(timer, "getCurrentDuration"));
            call(timer, "signalNextFailure");
            call(timer, "signalNextFailure");
            Assert.Equal(120000, call(timer, "getCurrentDuration"));
            call(timer, "signalSuccess");
            Assert.Equal(30000, call(timer, "getCurrentDuration"));
            // Assert.Throws wants exactly Exception: a first argument of 0, or one above the
            // second, is refused.
            Assert.Throws<Exception>(() => create("Communicator2.SleepTimer", 0, 10));
            Assert.Throws<Exception>(() => create("Communicator2.SleepTimer", 20, 10));

            // Two sleeps of 100 return true; the third returns false, and the three together take
            // at least about the 250 given.
            object sleeper = create("Communicator2.TimeSlicedSleeper", 250);
            DateTime start = DateTime.Now;
            Assert.Equal(true, call(sleeper, "sleep", 100));
            Assert.Equal(true, call(sleeper, "sleep", 100));
            Assert.Equal(false, call(sleeper, "sleep", 100));
            Assert.InRange((DateTime.Now - start).TotalMilliseconds, 240, 2000);
        }
    }
}
