using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using AnyModalCds;
using DradeRo;
using DradaTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The DradaTec plug-ins, as the client loads them, against the stand-in CDS server started on a
    /// free loopback port over a jobs folder made here.
    /// </summary>
    public class CdsServerTests : IDisposable
    {
        private const string CDA = "<ClinicalDocument xmlns='urn:hl7-org:v3' xmlns:mm='http://welrevan.com/cdaExtensions'><mm:worktype code='12_2'/></ClinicalDocument>";
        private readonly string root_ = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly byte[] audio_ = new byte[10000];
        private readonly CdsServer.Server server_;

        public CdsServerTests()
        {
            write("jobs/a.desc", "Lesson 1");
            write("jobs/a.xml", CDA);
            write("jobs/a-dm-1.xml", "<dm n='1'/>");
            write("jobs/a-dm-2.xml", "<dm n='2'/>");
            write("jobs/a-relEnt.xml", "<RelatedEntities><RelatedEntity><name><given>John</given><family>Smith</family><suffix>Jr</suffix></name>"
                + "<addr><streetAddressLine>1 Main St</streetAddressLine><city>Springfield</city></addr><ObjectId root='1.2' extension='77'/></RelatedEntity></RelatedEntities>");
            write("jobs/b.desc", "Lesson 2");
            write("jobs/b.xml", CDA);
            write("normals_examples/Chest.xml", "<normals><template><normal>Lungs clear.</normal></template></normals>");
            for (int i = 0; i < audio_.Length; i++) audio_[i] = (byte)(i % 251);
            File.WriteAllBytes(Path.Combine(root_, "jobs/a.wav"), audio_);
            // bundles are kept by id beside the exe; a fresh cache makes the client download them
            if (Directory.Exists(DradaTec.Util.getExeDir() + "/resourceCache")) Directory.Delete(DradaTec.Util.getExeDir() + "/resourceCache", true);

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Hashtable users = new Hashtable();
            users["alice"] = "secret";
            server_ = new CdsServer.Server(port, Path.Combine(root_, "jobs"), users);
            server_.start();
            ServerAccess.setCdsEndpoint("http://127.0.0.1:" + port + "/cds/", "demo");
        }

        public void Dispose()
        {
            server_.stop();
            Directory.Delete(root_, true);
        }

        internal void write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root_, path)));
            File.WriteAllText(Path.Combine(root_, path), text);
        }

        private bool exists(string job) { return File.Exists(Path.Combine(root_, "jobs", job)); }

        private string read(string job) { return File.ReadAllText(Path.Combine(root_, "jobs", job)); }

        internal static T plugin<T>(T plugin, string password = "secret")
        {
            ((Plugin)plugin).setCredentials(new UserCredentials("alice", password));
            return plugin;
        }

        internal static XmlDocument cda()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(CDA);
            return doc;
        }

        [Fact]
        public void CredentialVerifierChecksThePasswordAndKnowsTheTranscriber()
        {
            CredentialVerifier verifier = plugin<CredentialVerifier>(new CdsCredentialVerifier());
            Assert.Null(verifier.verifyCredentials());
            Assert.Equal("2/alice", ObjectIdTools.toString(verifier.getTranscriberObjectId()));
            Assert.Equal("Wrong login or password or domain.", plugin<CredentialVerifier>(new CdsCredentialVerifier(), "wrong").verifyCredentials());
        }

        [Fact]
        public void JobProvidersGetHoldRejectAndListTheFolderJobs()
        {
            JobProvider provider = plugin<JobProvider>(new JobProviderDefault());
            ObjectId a = Assert.Single(provider.getAssignments(1)).jobId;
            Assert.True(provider.doesOwnJob(a));
            provider.cancelJob(a);
            Assert.False(provider.doesOwnJob(a));
            Assert.Equal("2/alice", read("a.rejected").Trim());
            Assert.Equal(2, provider.getAssignments(2).Length);

            // Live offers the first job assigned within the day, Simple (through Fixed) all listed jobs
            Assert.Equal("Lesson 1", Assert.Single(plugin<JobProvider>(new JobProviderLive()).getAssignments(5)).jobStatus.externalId);
            Assert.Equal(2, plugin<JobProvider>(new JobProviderSimple()).getAssignments(5).Length);

            // logout gives back the held jobs that are not being submitted
            Assert.True(provider.isJobReadyForSubmit(a));
            provider.logout();
            Assert.True(exists("a.assigned"));
            Assert.False(exists("b.assigned"));

            // what the server lacks is answered as the plug-ins expect
            WorkflowService workflow = new ServerAccess(new UserCredentials("alice", "secret")).getWorkflowService();
            Assert.StartsWith("No such operation", Assert.Throws<SoapException>(() => workflow.getAssignment("2/alice")).Message);
        }

        [Fact]
        public void DocumentsAreServedAndSavedOrSplitIntoTheFolder()
        {
            ObjectId a = ObjectIdTools.construct("0/a");
            ObjectId b = ObjectIdTools.construct("0/b");
            CdsDocumentSet set = plugin<DocumentProvider>(new CdsDocumentProvider()).getEditingDocument(a);
            Assert.Equal(CDA, set.documents[0].content);
            Assert.Equal("1/a", ObjectIdTools.toString(set.documents[0].objectId));
            Assert.Equal(CDA, plugin<DocumentProvider>(new CdsLiveDocumentProvider()).getEditingDocument(b).documents[0].content);

            DocumentSubmitter submitter = plugin<DocumentSubmitter>(new CdsDocumentSubmitter());
            set.documents[0].content = "<edited/>";
            submitter.submitDocument(a, set);
            Assert.Equal("<edited/>", read("a.edited.xml"));

            CdsDocument second = new CdsDocument();
            second.content = "<second/>";
            set.jobId = b;
            set.documents = new CdsDocument[] { set.documents[0], second };
            submitter.submitDocument(b, set);
            Assert.Equal("<second/>", read("b.edited.2.xml"));
            Assert.Equal(new string[] { "Lesson 2_split1", "Lesson 2_split2" }, File.ReadAllLines(Path.Combine(root_, "jobs/b.split")));
        }

        [Fact]
        public void DocumentModelsAreListedAndTheDocumentsWorktypeSelected()
        {
            DocumentModels models = plugin<DocumentModelProvider>(new CdsDocumentModelProvider()).getDocumentModels(ObjectIdTools.construct("1/a"), cda());
            Assert.Equal(2, models.alternativeModels.Count);
            Assert.Equal("<dm n='2'/>", models.selectedModel.content);
            Assert.Equal("12_2", models.selectedModel.worktype.code);
        }

        [Fact]
        public void NormalsAndRelatedEntitiesComeAsResourceBundles()
        {
            NormalIterator normals = plugin<NormalProvider>(new CdsNormalProvider()).getNormalIterator(ObjectIdTools.construct("1/a"), cda());
            normals.reset();
            Assert.Equal("Chest", normals.getName());
            Assert.Equal("Lungs clear.", normals.getNormalNodeForName("Chest").InnerText);

            RelatedEntityIterator entities = plugin<RelatedEntityProvider>(new CdsRelatedEntityProvider()).getRelatedEntityIterator(ObjectIdTools.construct("1/a"), cda());
            RelatedEntityFields john = entities.nextEntity();
            Assert.Equal("John Smith, Jr", john.getFlatName());
            Assert.Equal("1 Main St, Springfield", john.address);
            Assert.Equal("1.2/77", john.objectId);
            Assert.Null(entities.nextEntity());

            // the downloads gave their connections back, and a second time the bundle is cached
            entities = plugin<RelatedEntityProvider>(new CdsRelatedEntityProvider()).getRelatedEntityIterator(ObjectIdTools.construct("1/a"), cda());
            Assert.Equal("Smith", entities.nextEntity().Last);
        }

        [Fact]
        public void AudioIsStreamedAndResumedWhereItPaused()
        {
            ThrottledStream audio = (ThrottledStream)plugin<AudioProvider>(new CdsAudioProvider()).getAudio(ObjectIdTools.construct("0/a"));
            audio.downloadNextChunk();
            audio.pauseDownload();
            while (!audio.isDownloadComplete()) audio.downloadNextChunk();
            byte[] bytes = new byte[audio_.Length + 1];
            Array.Resize(ref bytes, audio.Read(bytes, 0, bytes.Length));
            Assert.Equal(audio_, bytes);
        }
    }
}
