/*
 * Static helpers shared across the application: document-set persistence, temporary paths,
 * recursive file listing, XML node creation under two fixed namespace prefixes, ObjectId and
 * document comparison, app-setting flags, and registration of the AnyModalEditCtrl2 COM library.
 * saveDocumentSet writes a document set as a sequence of BinaryFormatter records through a stream
 * from Crypt.encrypt. loadDocumentSet reads the records back in the same order through
 * Crypt.decrypt, using a binder that refuses every type but Int32. ObjectIds are stored as strings
 * through ObjectIdTools, so saving and loading depend on toString and construct round-tripping.
 * The executable directory and temp root are computed once and cached in static fields.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;


using AnyModalCds;

namespace Communicator2
{
    public class Util
    {
        public static readonly string HL7_NAMESPACE = "urn:hl7-org:v3";
        public static readonly string MM_NAMESPACE = "http://welrevan.com/cdaExtensions";

        /// <summary>
        /// Binds to the library's own registration export, so calling it has the effect of regsvr32
        /// on that DLL without starting a process.
        /// </summary>
        [DllImport("AnyModalEditCtrl2.dll", EntryPoint = "DllRegisterServer")]
        static extern int DllRegisterServer();

        /// <summary>
        /// getExeDir fills this field under exeDirLock_; null means it has not been computed yet.
        /// </summary>
        private static string exeDir_ = null;
        private static object exeDirLock_ = new object();

        /// <summary>
        /// Set on the first call to getTmpFileRoot and reused afterwards.
        /// </summary>
        private static string tmpFileRoot_;

        public static string cdsObjectId2string(ObjectId id)
        {
            return ObjectIdTools.toString(id);
        }

        public static ObjectId string2cdsObjectId(string s)
        {
            return ObjectIdTools.construct(s);
        }

        /// <summary>
        /// Counts every process whose main module path equals this one's, the current process
        /// included, so a result above 1 means another copy of the same executable is running. A
        /// process whose MainModule cannot be read throws and is left out of the count.
        /// </summary>
        public static bool isCopyOfRunningProcess()
        {
            Process thisProcess = Process.GetCurrentProcess();
            string thisFileName = thisProcess.MainModule.FileName;
            int processCount = 0;
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    if (p.MainModule.FileName == thisFileName)
                        processCount++;
                }
                catch (Exception)
                {
                    // must not have been running as admin... ignore the exception...
                }
            }
            return processCount > 1;
        }

        public static string getTmpFileRoot()
        {
            if (tmpFileRoot_ == null)
            {
                // A trailing backslash is appended so callers can concatenate file names directly.
                // The directory itself is not created here.
                tmpFileRoot_ = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Communicator\";
            }

            return tmpFileRoot_;
        }

        public static void createParentDirs(string fileName)
        {
            // Creates every missing directory on the path to fileName and leaves existing ones as
            // they are.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
        }

        public static string time2fileName(DateTime t)
        {
            // Fields are not zero-padded, so names vary in length and do not sort in time order as
            // text. Month and minute both use the letter m and are told apart only by position.
            return "y" + t.Year +
                   "m" + t.Month +
                   "d" + t.Day +
                   "h" + t.Hour +
                   "m" + t.Minute +
                   "s" + t.Second;
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack, scanning the most recently added
        /// directory next, instead of recursing. With a pattern, only matching files are returned.
        /// With null, all files plus every subdirectory path are returned. A missing root gives an
        /// empty list.
        /// </summary>
        public static ArrayList listFilesRec(string rootDir, string fileName)
        {
            ArrayList results = new ArrayList();

            if (!Directory.Exists(rootDir))
                return results;

            ArrayList dirs2Scan = new ArrayList();

            dirs2Scan.Add(rootDir);

            while (dirs2Scan.Count > 0)
            {
                string thisDir = (string)dirs2Scan[dirs2Scan.Count - 1];
                dirs2Scan.RemoveAt(dirs2Scan.Count - 1);

                // fileName is a Directory.GetFiles search pattern, so wildcards work here.
                string[] files = fileName != null ? Directory.GetFiles(thisDir, fileName) : Directory.GetFiles(thisDir);
                foreach (string f in files)
                    results.Add(f);

                string[] subdirs = Directory.GetDirectories(thisDir, "*");
                foreach (string d in subdirs)
                {
                    dirs2Scan.Add(d);

                    if (fileName == null)
                        results.Add(d);
                }
            }

            return results;
        }

        public static void saveDocumentSet(CdsDocumentSet ds,
            string fileName)
        {
            // The stream from Crypt.encrypt wraps the file stream. The inner saveDocumentSet
            // closes it in its finally block, and the using block disposes it again on exit.
            using (Stream stream = Crypt.encrypt(File.Open(fileName, FileMode.Create)))
            {
                saveDocumentSet(ds, stream);
            }
        }

        private static void saveDocumentSet(CdsDocumentSet ds,
            Stream stream)
        {
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();

                // The record order is the file format: job id string, document count (-1 for a
                // null array), then one objectId string and one content string per document.
                // loadDocumentSet reads them in exactly this order.
                formatter.Serialize(stream, cdsObjectId2string(ds.jobId));

                formatter.Serialize(stream, ds.documents != null ? ds.documents.Length : -1);

                if (ds.documents != null)
                {
                    foreach (CdsDocument d in ds.documents)
                    {
                        // Null objectId and null content are written as empty strings, which load
                        // turns back into null, so content that really was empty also loads as
                        // null.
                        formatter.Serialize(stream, d.objectId != null ? cdsObjectId2string(d.objectId) : string.Empty);
                        formatter.Serialize(stream, d.content != null ? d.content : string.Empty);
                    }
                }
            }
            finally
            {
                // Closing here also closes the caller's stream when serialization fails, before
                // the exception propagates.
                stream.Close();
            }
        }

        public static CdsDocumentSet loadDocumentSet(string fileName)
        {
            // A missing file returns null, while a saved set with no documents returns a set with
            // an empty array.
            if (!File.Exists(fileName))
                return null;

            // caller is responsible for verifying that file was previously encrypted by our code...
            using (Stream stream = Crypt.decrypt(File.Open(fileName, FileMode.Open)))
            {
                return loadDocumentSet(stream);
            }
        }

        private static CdsDocumentSet loadDocumentSet(Stream stream)
        {
            CdsDocumentSet res = new CdsDocumentSet();

            try
            {
                // document sets hold only strings and ints: strings need no type binding, the
                // boxed int of the count is bound to Int32
                BinaryFormatter formatter = new BinaryFormatter();
                // Any other record that needs a type lookup throws instead of loading a type named
                // in the file.
                formatter.Binder = new NoTypesSerializationBinder();

                // Each cast throws InvalidCastException if a record holds a different type than
                // expected at that position.
                res.jobId = string2cdsObjectId((string)formatter.Deserialize(stream));

                // A count of -1 leaves documents null, matching what save wrote for a null array.
                // Any other negative count makes the array allocation throw.
                int numDocs = (int)formatter.Deserialize(stream);

                if (numDocs != -1)
                {
                    res.documents = new CdsDocument[numDocs];
                    for (int i = 0; i < numDocs; i++)
                    {
                        CdsDocument d = new CdsDocument();
                        string s = (string)formatter.Deserialize(stream);
                        d.objectId = s != string.Empty ? string2cdsObjectId(s) : null;
                        d.content = (string)formatter.Deserialize(stream);
                        if (d.content == string.Empty)
                            d.content = null;
                        res.documents[i] = d;
                    }
                }
            }
            finally
            {
                stream.Close();
            }

            return res;
        }

        /// <summary>
        /// Throws for every type name but Int32, which Mono binds for the document count, so only
        /// records that need no other type binding can be read.
        /// </summary>
        private class NoTypesSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName,
                string typeName)
            {
                // Only the type's full name is compared; assemblyName is ignored.
                if (typeName == typeof(int).FullName) return typeof(int);
                throw new SerializationException("unexpected type in document set: " + typeName);
            }
        }

        public static void DeleteFileIfExists(string file)
        {
            if (File.Exists(file))
                File.Delete(file);
        }

        /// <summary>
        /// Walks upward from doomedDir and deletes each directory that holds no files. It stops at
        /// the first directory with files, or at one whose last path segment equals stopDir; that
        /// comparison is case-sensitive and uses the name only, not the full path. Directory.Delete
        /// without recursion throws if the directory still contains subdirectories.
        /// </summary>
        public static void DeleteEmptyParentDirsUntil(string doomedDir,
            string stopDir)
        {
            for (; ; )
            {
                string dirName = Path.GetFileName(doomedDir);

                if (dirName == stopDir)
                    // don't delete stopDir
                    return;

                string[] allFiles = Directory.GetFiles(doomedDir);

                if (allFiles.Length > 0)
                    // avoid recursive tendencies if there are any files here...
                    return;

                string parentDir = Directory.GetParent(doomedDir).FullName;

                Directory.Delete(doomedDir);

                doomedDir = parentDir;
            }
        }

        public static string getExeDir()
        {
            lock (exeDirLock_)
            {
                // The trailing separator is trimmed so callers append their own, as
                // installationContainsRegFreeComManifest does.
                if (exeDir_ == null)
                    exeDir_ = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
                return exeDir_;
            }
        }

        ////////////////////////////////////////////////////////////////
        // simple string obfuscation technique to avoid having user-
        // readable strings in our resouce bundles.

        public static string pseudoEncrypt(string text)
        {
            // XORs each UTF-16 code unit with 7. XOR with the same value undoes itself, so
            // pseudoDecrypt just calls this method again. For example, 'A' (65) becomes 'F' (70)
            // and then back to 'A'.
            StringWriter sw = new StringWriter();
            foreach (char c in text)
                sw.Write((char)(c ^ 7));
            return sw.ToString();
        }

        public static string pseudoDecrypt(string text)
        {
            return pseudoEncrypt(text);
        }

        ////////////////////////////////////////////////////////////////
        // Xml util functions

        public static XmlNode createXmlNodeAndParents(XmlDocument doc,
            string xpath)
        {
            // The hl7 and mm prefixes are valid in xpath only because this manager declares them.
            XmlNamespaceManager nsMgr = newCdsXmlNamespaceManager(doc);

            // 1st find node and then make its parents - move up path till node is found...

            string missingSubpath = "";
            XmlNode parent = null;
            // Strips trailing steps from xpath one at a time until an existing node is found,
            // collecting the stripped steps in order. For a/b/c where only a exists, the loop ends
            // with parent = a and missingSubpath = b/c.
            for (; ; )
            {
                parent = doc.SelectSingleNode(xpath, nsMgr);
                if (parent != null) 
                    break;

                int removalPos = xpath.LastIndexOf('/');
                // Throws when even the first step matches nothing, so at least one ancestor must
                // already exist.
                if (removalPos == -1)
                    throw new Exception("cannot create XmlNode " + xpath);

                missingSubpath = xpath.Substring(removalPos + 1) +
                        (missingSubpath.Length == 0 ? "" : "/") + missingSubpath;

                xpath = xpath.Substring(0, removalPos);
            }

            while (missingSubpath.Length > 0)
            {
                int slashPos = missingSubpath.IndexOf('/');

                string childName = (slashPos != -1) ? missingSubpath.Substring(0, slashPos) : missingSubpath;

                // Each new element takes its parent's namespace URI and loses any prefix, so the
                // step hl7:b under an hl7 element becomes b in that namespace.
                XmlNode child = doc.CreateElement(stripNamespacePrefix(childName), parent.NamespaceURI);

                parent.AppendChild(child);
                parent = child;

                if (slashPos == -1)
                    // no more slashes found...
                    break;

                missingSubpath = missingSubpath.Substring(slashPos + 1);
            }

            // Returns the deepest node: the existing node when nothing was missing, otherwise the
            // last element created.
            return parent;
        }

        private static string stripNamespacePrefix(string xmlNodeName)
        {
            int colon = xmlNodeName.LastIndexOf(':');
            if (colon != -1)
                return xmlNodeName.Substring(colon + 1);
            else
                return xmlNodeName;
        }

        public static XmlNamespaceManager newCdsXmlNamespaceManager(XmlDocument doc)
        {
            XmlNamespaceManager res = new XmlNamespaceManager(doc.NameTable);
            res.AddNamespace("hl7", HL7_NAMESPACE);
            res.AddNamespace("mm", MM_NAMESPACE);
            return res;
        }
        
        public static bool equals(ObjectId a, ObjectId b)
        {
            // Two nulls count as equal, and exactly one null counts as unequal. After that,
            // a.extension and a.root must be non-null for Equals to be called on them.
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                return true;

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;

            return a.extension.Equals(b.extension) && a.root.Equals(b.root);
        }

        public static bool equals(CdsDocumentSet a,
            CdsDocumentSet b)
        {
            // Documents are compared pairwise by position, so the same documents in a different
            // order are unequal. Both sets need non-null documents arrays.
            if (a.documents.Length != b.documents.Length)
                return false;

            for (int i = 0 ; i != a.documents.Length ; i++)
                if (!equals(a.documents[i], b.documents[i]))
                    return false;

            return true;
        }

        public static bool equals(CdsDocument a, CdsDocument b)
        {
            // Equals is called on a.content, so a.content must not be null. The objectIds go
            // through the null-aware overload above.
            return a.content.Equals(b.content) &&
                equals(a.objectId, b.objectId);
        }

        public static bool areStatJobsEnabled()
        {
            // Only the exact, case-sensitive value yes turns the flag on. A missing key or any
            // other value leaves it off.
            string setting = System.Configuration.ConfigurationSettings.AppSettings["StatJobsEnabled"];
            return (setting != null && setting == "yes");
        }

        public static bool isStatJobPollingEnabled()
        {
            string setting = System.Configuration.ConfigurationSettings.AppSettings["StatJobPollingEnabled"];
            // Uses the same rule as areStatJobsEnabled, applied to its own key.
            return (setting != null && setting == "yes");
        }

        public static void tryRegsvr32AnyModalEditCtrl2()
        {
            // Registration is skipped only when both conditions hold: OS version 5.1 or later, and
            // the reg-free manifest present beside the executable.
            if (hostOperatingSystemIsAtLeastWindowsXP() &&
                installationContainsRegFreeComManifest())
            {
                Logging.writeLogLine("Not registering AME DLL: reg-free COM appears to be enabled");
                return;
            }

            try
            {
                // Any failure, including a DLL that cannot be loaded when the call is made, is
                // logged at debug level and swallowed, so the caller continues.
                int res = DllRegisterServer();
                Logging.writeLogLine("AnyModalEditCtrl2.dll:DllRegisterServer returned " + res);
            }
            catch (Exception e)
            {
                Logging.writeLogLine(LogLvl.Debug,
                    "tryRegsvr32AnyModalEditCtrl2 failed, ignoring exception: " + e.Message,
                    null, null);
            }
        }

        private static bool hostOperatingSystemIsAtLeastWindowsXP()
        {
            OperatingSystem os = System.Environment.OSVersion;

            Logging.writeLogLine("System.Environment.OSVersion=" + os.Version.Major + "." + os.Version.Minor);

            // Versions 5.0 and below give false; for example, 5.1 and 6.0 both give true.
            return
                (os.Version.Major == 5 && os.Version.Minor >= 1) || // Windows XP ver 5.1
                (os.Version.Major > 5); // Vista or Windows 7 or later
        }

        private static bool installationContainsRegFreeComManifest()
        {
            // getExeDir has no trailing separator, so a forward slash is added here, and Windows
            // file APIs accept it.
            string manifestFile = getExeDir() + "/AnyModalEditCtrl2.RegFreeCom.manifest";

            bool found = File.Exists(manifestFile);
            
            Logging.writeLogLine("AME manifest file " + (found ? "detected " : "missing ") + manifestFile);

            return found;
        }

        public static void ensureNoUnknownAttribs(XmlNode node,
            string[] allowedAttribNames)
        {
            // Attribute names are compared case-sensitively, prefix included, and the first
            // unknown name throws.
            foreach (XmlNode n in node.Attributes)
            {
                if (!contains(allowedAttribNames, n.Name))
                    throw new Exception("unknown XML attrib " + n.Name);
            }
        }

        /// <summary>
        /// Linear scan using string ==, which is ordinal and case-sensitive; a null array throws.
        /// </summary>
        public static bool contains(string[] array, string val)
        {
            foreach (string s in array)
                if (s == val)
                    return true;
            return false;
        }

        public static BinaryFormatter newCustomBinaryFormatter()
        {
            BinaryFormatter res = new BinaryFormatter();
            // Formatters returned here resolve types by simple assembly name, unlike the
            // restrictive binder used for document sets.
            res.Binder = new ShortNameSerializationBinder();
            return res;
        }
    }
}
