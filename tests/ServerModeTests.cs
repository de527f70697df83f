/*
 * Runs the client's server-mode start and its plug-ins against the CDS server and jobs folder that
 * a CdsServerTests instance provides for the span of its using block. The login test invokes
 * App.startServerMode by reflection while a WinForms timer acts as the user: it fills the login
 * dialog, presses OK and records and closes each message box. It then checks the main form, its
 * File menu, the saved config and that a serialized login keeps no password. The other tests check
 * the assembly that plug-ins loaded by location come from, the sorting of related entities, ageing
 * in ResourceBundleCache and checksum invalidation in DocumentModelCache.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using AnyModalCds;
using Communicator2;
using DradeRo;
using DradaTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Server mode's start and the plug-ins as the client loads them, against the stand-in CDS
    /// server and jobs folder of CdsServerTests; the rules the plug-ins rest on that those tests
    /// leave out.
    /// </summary>
    public class ServerModeTests
    {
        /// <summary>
        /// Config file the login dialog saves to in the working directory; it is deleted before and
        /// after the login test so no earlier login is prefilled and none is left behind.
        /// </summary>
        private const string CONFIG = "ServerAccessConfigDialog.config";

        [Fact]
        public void LoginStaysUntilTheServerAcceptsThenServerModeStartsWithTheJobProvidersFileMenu()
        {
            using (new CdsServerTests())
            {
                // the endpoint CdsServerTests set, typed without its trailing slash
                string prefix = new DradaTec.ServerAccess(new UserCredentials("", "")).getServerUrlPrefix().TrimEnd('/');
                // Binding to port 0 lets the OS pick a free port, and stopping the listener leaves
                // that port closed, so the second attempt is refused at once (ConnectFailure)
                // rather than timing out.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                string closedPort = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
                probe.Stop();
                // One entry per login, in order, as URL and password: an empty URL, a closed port,
                // a wrong password, then the right one; the first three each yield one message,
                // asserted below.
                Queue attempts = new Queue(new string[][] {
                    new string[] { "", "secret" },
                    new string[] { "http://127.0.0.1:" + closedPort + "/cds/", "secret" },
                    new string[] { prefix, "wrong" },
                    new string[] { prefix, "secret" } });
                ArrayList messages = new ArrayList();
                File.Delete(CONFIG);
                // no job left on this machine by another run is offered for resubmission
                FieldInfo localRoot = typeof(Communicator2.Util).GetField("tmpFileRoot_", BindingFlags.Static | BindingFlags.NonPublic);
                // A fresh random folder under the temp path, with a trailing slash, becomes the
                // local job root; it is reset to null in the finally block.
                localRoot.SetValue(null, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/");

                // plays the user: fills in the login dialog and presses OK, reads and closes each message
                Timer user = new Timer();
                user.Interval = 50;
                bool waiting = false;
                // Each tick handles at most one form and returns right after closing or filling
                // it, because closing a form changes Application.OpenForms while it is being
                // enumerated.
                user.Tick += delegate {
                    foreach (Form open in Application.OpenForms)
                    {
                        // A message box is recognised by its private msgbox_text field; clearing
                        // waiting afterwards lets the next login dialog take the next attempt.
                        FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            messages.Add(text.GetValue(open));
                            open.Close();
                            waiting = false;
                            return;
                        }
                    }
                    foreach (Form open in Application.OpenForms)
                    {
                        // a login that never passes gives up
                        if (open is ServerAccessConfigDialog && !waiting && attempts.Count == 0)
                        {
                            open.Close();
                            return;
                        }
                        if (open is ServerAccessConfigDialog && !waiting && attempts.Count > 0)
                        {
                            string[] attempt = (string[])attempts.Dequeue();
                            ArrayList boxes = new ArrayList();
                            // The text boxes are taken in Controls order, which must be URL,
                            // domain, user and password to match the typed array.
                            foreach (Control control in open.Controls)
                                if (control is TextBox)
                                    boxes.Add(control);
                            string[] typed = { attempt[0], "demo", "alice", attempt[1] };
                            for (int i = 0; i != typed.Length; ++i)
                                ((TextBox)boxes[i]).Text = typed[i];
                            waiting = true;
                            // BeginInvoke posts the click so it runs after this Tick returns
                            // instead of nested inside it; waiting stops the same dialog being
                            // filled again while the server call runs.
                            open.BeginInvoke(new MethodInvoker(((Button)open.AcceptButton).PerformClick));
                            return;
                        }
                    }
                };
                user.Start();
                MainForm form;
                try
                {
                    // What App.Main does behind the expiry check when App.config names a JobProvider.
                    MethodInfo startServerMode = typeof(App).GetMethod("startServerMode", BindingFlags.NonPublic | BindingFlags.Static);
                    // The argument is an assembly#type location naming the job provider.
                    form = (MainForm)startServerMode.Invoke(null, new object[] { "DradaTec.dll#DradaTec.JobProviderDefault" });
                }
                finally
                {
                    // Stopping the timer in finally keeps it from acting on later forms even when
                    // startServerMode throws.
                    user.Stop();
                }
                try
                {
                    // Three messages for the three failed attempts; the fourth, accepted login
                    // shows none.
                    Assert.Equal(new object[] {
                        "Failed to connect to server.",
                        "Connection problem\nConnectFailure",
                        "Wrong login or password or domain." }, messages.ToArray());
                    Assert.NotNull(form);
                    Assert.Equal("alice", form.getUserCredentials().id);
                    object editor = form.getCdsEditorCtrl();
                    // The editor's private userOid_ is expected as "2/alice".
                    Assert.Equal("2/alice", editor.GetType().GetField("userOid_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor));
                    ArrayList fileMenu = new ArrayList();
                    // The first main-menu item is the File menu; its items are the job provider's.
                    foreach (ToolStripItem item in ((ToolStripMenuItem)form.getMainMenu().Items[0]).DropDownItems)
                        fileMenu.Add(item.Text);
                    Assert.Equal(new object[] { "&Submit", "&Resubmit", "&Close Options" }, fileMenu.ToArray());
                    // kept for the next start
                    Assert.Equal(prefix, DradaTec.Config.load(CONFIG)["serverUrlPrefix"]);
                    Assert.Equal("demo", DradaTec.Config.load(CONFIG)["domain"]);
                    // a remembered login (Communicator2.ServerAccess) writes no password
                    SerializationInfo login = new SerializationInfo(typeof(Communicator2.ServerAccess), new FormatterConverter());
                    foreach (string[] value in new string[][] { new[] { "userId", "alice" }, new[] { "userPwd", "secret" }, new[] { "serverUrlPrefix", prefix }, new[] { "domain", "demo" } })
                        login.AddValue(value[0], value[1]);
                    login.AddValue("version", 0);
                    SerializationInfo written = new SerializationInfo(typeof(Communicator2.ServerAccess), new FormatterConverter());
                    new Communicator2.ServerAccess(login, new StreamingContext()).GetObjectData(written, new StreamingContext());
                    Assert.Equal("alice", written.GetString("userId"));
                    // The user id survives the round trip but the password is written as null.
                    Assert.Null(written.GetString("userPwd"));
                }
                finally
                {
                    // form can be null only if startServerMode returned null, which the NotNull
                    // assert above would already have failed.
                    if (form != null)
                        form.Dispose();
                    File.Delete(CONFIG);
                    localRoot.SetValue(null, null);
                }
            }
        }

        private static object load(string location)
        {
            // Parses an assembly#type location and creates the plug-in with alice's credentials.
            return PluginLoader.getInstance(PluginLoader.parseLocationString(location), new UserCredentials("alice", "secret"));
        }

        [Fact]
        public void PlugInsLoadedByNameShareTheClientsDradaTecAndItsServerEndpoint()
        {
            using (new CdsServerTests())
            {
                // Credentials are set before the singleton is fetched and its getters called.
                PluginCache.setCredentials(new UserCredentials("alice", "secret"));
                PluginCache cache = PluginCache.getSingleton();
                object[] plugins = { cache.getCredentialVerifier(), cache.getDocumentProvider(), cache.getDocumentModelProvider(),
                    cache.getNormalProvider(), cache.getRelatedEntityProvider(), cache.getAudioProvider(), cache.getDocumentSubmitter(),
                    load("DradaTec.dll#DradaTec.CdsLiveDocumentProvider"), load("DradaTec.dll#DradaTec.JobProviderDefault"),
                    load("DradaTec.dll#DradaTec.JobProviderLive"), load("DradaTec.dll#DradaTec.JobProviderSimple"), load("DradaTec.dll#DradaTec.JobProviderFixed") };
                ArrayList names = new ArrayList();
                foreach (object plugin in plugins)
                {
                    // Each plug-in's type must come from the very assembly object the tests
                    // reference, not a second load of DradaTec.dll, so static state such as the
                    // server endpoint is shared.
                    Assert.Same(typeof(DradaTec.ServerAccess).Assembly, plugin.GetType().Assembly);
                    names.Add(plugin.GetType().Name);
                }
                Assert.Equal(new object[] { "CdsCredentialVerifier", "CdsDocumentProvider", "CdsDocumentModelProvider", "CdsNormalProvider",
                    "CdsRelatedEntityProvider", "CdsAudioProvider", "CdsDocumentSubmitter", "CdsLiveDocumentProvider",
                    "JobProviderDefault", "JobProviderLive", "JobProviderSimple", "JobProviderFixed" }, names.ToArray());
                // A null result from verifyCredentials is taken as the server accepting
                // alice/secret.
                Assert.Null(cache.getCredentialVerifier().verifyCredentials());
                // plugins[8] is JobProviderDefault; asking for two assignments yields two from the
                // jobs folder.
                Assert.Equal(2, ((JobProvider)plugins[8]).getAssignments(2).Length);
            }
        }

        [Fact]
        public void RelatedEntitiesComeSortedByLastThenFirstNameWithTabsLinefeedsAndBackslashesKept()
        {
            using (CdsServerTests server = new CdsServerTests())
            {
                // &#9; and &#10; decode to a tab and a linefeed, and "\\" is one literal
                // backslash; all three must come through in the address unchanged.
                server.write("jobs/b-relEnt.xml", "<RelatedEntities>"
                    + "<RelatedEntity><name><given>John</given><family>Smith</family></name></RelatedEntity>"
                    + "<RelatedEntity><name><given>Zoe</given><family>Adams</family></name><addr><streetAddressLine>1&#9;Main\\St&#10;Rear</streetAddressLine></addr></RelatedEntity>"
                    + "<RelatedEntity><name><given>Anna</given><family>Smith</family></name></RelatedEntity></RelatedEntities>");
                RelatedEntityIterator entities = CdsServerTests.plugin<RelatedEntityProvider>(new CdsRelatedEntityProvider())
                    .getRelatedEntityIterator(ObjectIdTools.construct("1/b"), CdsServerTests.cda());
                // Adams sorts first by last name; the two Smiths follow by first name, Anna before
                // John, though John comes first in the XML.
                RelatedEntityFields adams = entities.nextEntity();
                Assert.Equal("Zoe Adams", adams.getFlatName());
                Assert.Equal("1\tMain\\St\nRear", adams.address);
                Assert.Equal("Anna Smith", entities.nextEntity().getFlatName());
                Assert.Equal("John Smith", entities.nextEntity().getFlatName());
                // Null after the last entity marks the end of iteration.
                Assert.Null(entities.nextEntity());
            }
        }

        [Fact]
        public void ResourceBundleCacheErasesFilesUnusedForTwoWeeksAndTheFoldersTheyLeaveEmpty()
        {
            ResourceBundleCache cache = ResourceBundleCache.getInstance("erase");
            string[] names = { "4/a/old", "4/b/old", "4/b/new", "4/c/used" };
            foreach (string name in names)
            {
                string fileName = cache.getCacheFileName(ObjectIdTools.construct(name));
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                File.WriteAllText(fileName, name);
                // Every file but 4/b/new is backdated 15 days, past the two-week limit.
                if (name != "4/b/new")
                    File.SetLastWriteTime(fileName, DateTime.Now.AddDays(-15));
            }
            // looking a file up keeps it
            Assert.True(cache.hasCachedFile(ObjectIdTools.construct("4/c/used")));

            // The hasCachedFile lookup above counts as use, so 4/c/used survives; folder a held
            // only an old file and goes entirely, while b keeps its new file.
            ResourceBundleCache.eraseOldEntries();
            // The folder of any id's cache file under 4 is the common parent of a, b and c.
            string root = Path.GetDirectoryName(cache.getCacheFileName(ObjectIdTools.construct("4/x")));
            Assert.False(Directory.Exists(root + "/a"));
            Assert.False(File.Exists(root + "/b/old"));
            Assert.True(File.Exists(root + "/b/new"));
            Assert.True(File.Exists(root + "/c/used"));
            // Removes the parent of root, clearing everything the test created.
            Directory.Delete(Path.GetDirectoryName(root), true);
        }

        [Fact]
        public void DocumentModelCacheDropsTheWorktypeModelsOfARepositoryWhoseChecksumChanged()
        {
            DocumentModelCache cache = new DocumentModelCache();
            // A random repository id keeps any entry from another run from matching.
            ObjectId repository = ObjectIdTools.construct("3/" + Path.GetRandomFileName());
            CodedValue worktype = new CodedValue();
            worktype.code = "12_2";
            DocumentModel model = new DocumentModel();
            model.content = "<dm/>";
            model.worktype = worktype;

            cache.setRepositoryCheckSum(repository, 1);
            cache.setDocumentModel(repository, worktype, model);
            // Setting the same checksum again keeps the stored model.
            cache.setRepositoryCheckSum(repository, 1);
            DocumentModel cached = cache.getDocumentModel(repository, worktype);
            Assert.Equal("<dm/>", cached.content);
            Assert.Equal("12_2", cached.worktype.code);
            // The cached worktype carries only what was set: code 12_2 and no code system.
            Assert.Null(cached.worktype.codeSystem);

            // A different checksum drops the repository's worktype models, so the lookup returns
            // null.
            cache.setRepositoryCheckSum(repository, 2);
            Assert.Null(cache.getDocumentModel(repository, worktype));
        }
    }
}
