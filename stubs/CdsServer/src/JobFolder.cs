// Stand-in for the clinical document server (CDS): the jobs it serves, kept as files in the lesson
// layout that Communicator2 reads in lesson mode.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using AnyModalCds;
using ICSharpCode.SharpZipLib.Zip;

namespace CdsServer
{
	/// <summary>
	/// A job is &lt;name&gt;.desc (its external id) with &lt;name&gt;.xml (its CDA document),
	/// &lt;name&gt;.wav/.spx/.wma (audio), &lt;name&gt;-dm-1.xml, -dm-2.xml... (document models) and
	/// &lt;name&gt;-relEnt.xml (related entities); the normals are the normals_examples folder beside
	/// the jobs folder. The server writes &lt;name&gt;.assigned (the transcriber holding the job),
	/// &lt;name&gt;.rejected (one line per rejection), &lt;name&gt;.edited.xml, .edited.2.xml...
	/// (the submitted documents, which close the job) and &lt;name&gt;.split (the external ids of
	/// the split documents). Ids: job 0/name, document 1/name, transcriber 2/user, document model
	/// repository 3/name, bundle 4/kind/name/checksum.
	/// </summary>
	public class JobFolder
	{
		public const string NORMALS = "normals";
		public const string RELATED_ENTITIES = "relatedEntities";
		private const string HL7_NAMESPACE = "urn:hl7-org:v3";
		private const string MM_NAMESPACE = "http://welrevan.com/cdaExtensions";

		private string dir_;

		public JobFolder(string dir)
		{
			dir_ = Path.GetFullPath(dir);
		}

		public string[] listNames()
		{
			string[] names = Directory.GetFiles(dir_, "*.desc");
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = Path.GetFileNameWithoutExtension(names[i]);
			}
			Array.Sort(names, StringComparer.Ordinal);
			return names;
		}

		/// <summary>
		/// The job named by the extension of a job, document or repository id.
		/// </summary>
		public string getName(ObjectId id)
		{
			if (id == null || Array.IndexOf(listNames(), id.extension) < 0)
			{
				throw new Exception("no such job " + ObjectIdTools.toString(id));
			}
			return id.extension;
		}

		public string file(string name, string suffix)
		{
			return Path.Combine(dir_, name + suffix);
		}

		public bool isDone(string name)
		{
			return File.Exists(file(name, ".edited.xml"));
		}

		public string getAssignee(string name)
		{
			return File.Exists(file(name, ".assigned")) ? File.ReadAllText(file(name, ".assigned")).Trim() : null;
		}

		public JobStatus getStatus(string name)
		{
			JobStatus status = new JobStatus();
			status.jobId = ObjectIdTools.construct("0", name);
			status.documentId = ObjectIdTools.construct("1", name);
			status.externalId = File.ReadAllText(file(name, ".desc"));
			status.state = (int)(getAssignee(name) == null ? JobState.READY_FOR_TRANSCRIPTION : JobState.ASSIGNED);
			return status;
		}

		/// <summary>
		/// The open jobs in the given state, held by one of the transcribers (any when null), whose
		/// .desc (ready) or .assigned (assigned) file was written within the interval.
		/// </summary>
		public JobStatus[] listJobs(TimeInterval interval, JobState state, ObjectId[] transcribers, int max)
		{
			string[] ends = interval.interval.Trim('[', ']').Split(';');
			ArrayList result = new ArrayList();
			foreach (string name in listNames())
			{
				JobStatus status = getStatus(name);
				DateTime time = File.GetLastWriteTime(file(name, state == JobState.ASSIGNED ? ".assigned" : ".desc"));
				time = time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond));
				if (result.Count < max && !isDone(name) && status.state == (int)state
					&& (transcribers == null || Array.Exists(transcribers, delegate(ObjectId t) { return ObjectIdTools.toString(t) == getAssignee(name); }))
					&& time >= parseTime(ends[0]) && time <= parseTime(ends[1]))
				{
					result.Add(status);
				}
			}
			return (JobStatus[])result.ToArray(typeof(JobStatus));
		}

		private static DateTime parseTime(string time)
		{
			return DateTimeOffset.ParseExact(time.Insert(time.Length - 2, ":"), "yyyyMMddHHmmsszzz", CultureInfo.InvariantCulture).LocalDateTime;
		}

		/// <summary>
		/// The open jobs the transcriber holds, topped up with free ones, which become theirs, up to
		/// count jobs in name order.
		/// </summary>
		public string[] assign(string transcriber, int count)
		{
			ArrayList result = new ArrayList();
			foreach (string name in listNames())
			{
				string assignee = getAssignee(name);
				if (transcriber == null || result.Count >= count) break;
				if (isDone(name) || (assignee != null && assignee != transcriber)) continue;
				if (assignee == null) File.WriteAllText(file(name, ".assigned"), transcriber);
				result.Add("0/" + name);
			}
			return (string[])result.ToArray(typeof(string));
		}

		/// <summary>
		/// Returns a held job to the pool and records the rejection; false when the transcriber did
		/// not hold the open job.
		/// </summary>
		public bool reject(string transcriber, string name)
		{
			if (isDone(name) || getAssignee(name) != transcriber) return false;
			File.Delete(file(name, ".assigned"));
			File.AppendAllText(file(name, ".rejected"), transcriber + Environment.NewLine);
			return true;
		}

		public CdsDocumentSet getDocumentSet(string name)
		{
			CdsDocument document = new CdsDocument();
			document.content = File.ReadAllText(file(name, ".xml"), Encoding.UTF8);
			document.objectId = ObjectIdTools.construct("1", name);
			CdsDocumentSet set = new CdsDocumentSet();
			set.documents = new CdsDocument[] { document };
			set.jobId = ObjectIdTools.construct("0", name);
			return set;
		}

		/// <summary>
		/// Saves the documents as lesson mode does: &lt;name&gt;.edited.xml, then .edited.2.xml and
		/// so on.
		/// </summary>
		public void saveDocuments(string name, CdsDocument[] documents)
		{
			for (int i = 0; i < documents.Length; i++)
			{
				File.WriteAllText(file(name, ".edited." + (i == 0 ? "" : (i + 1) + ".") + "xml"), documents[i].content, new UTF8Encoding(false));
			}
		}

		public byte[] getAudio(ObjectId jobId)
		{
			string name = getName(jobId);
			foreach (string extension in new string[] { ".wav", ".spx", ".wma" })
			{
				if (File.Exists(file(name, extension))) return File.ReadAllBytes(file(name, extension));
			}
			return null;
		}

		/// <summary>
		/// The document models, numbered from 1 up to the first gap.
		/// </summary>
		public string[] getDocumentModelFiles(string name)
		{
			ArrayList result = new ArrayList();
			while (File.Exists(file(name, "-dm-" + (result.Count + 1) + ".xml")))
			{
				result.Add(file(name, "-dm-" + (result.Count + 1) + ".xml"));
			}
			return (string[])result.ToArray(typeof(string));
		}

		/// <summary>
		/// The work type code of document model n: "location_n", the location taken from the
		/// document's own mm:worktype code "location_worktype", else 0.
		/// </summary>
		public string getWorktypeCode(string name, int n)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(file(name, ".xml"));
			XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
			namespaces.AddNamespace("hl7", HL7_NAMESPACE);
			namespaces.AddNamespace("mm", MM_NAMESPACE);
			XmlNode code = document.SelectSingleNode("/hl7:ClinicalDocument/mm:worktype/@code", namespaces);
			string[] parts = code == null ? new string[0] : code.Value.Split('_');
			return (parts.Length == 2 ? parts[0] : "0") + "_" + n;
		}

		public static int checkSum(string[] files)
		{
			int sum = files.Length;
			foreach (string f in files)
			{
				foreach (byte b in File.ReadAllBytes(f))
				{
					sum = sum * 31 + b;
				}
			}
			return sum;
		}

		public string[] getBundleFiles(string kind, string name)
		{
			if (kind == RELATED_ENTITIES)
			{
				return File.Exists(file(name, "-relEnt.xml")) ? new string[] { file(name, "-relEnt.xml") } : new string[0];
			}
			string normals = Path.Combine(Path.GetDirectoryName(dir_), "normals_examples");
			string[] files = Directory.Exists(normals) ? Directory.GetFiles(normals, "*.xml") : new string[0];
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		public BundleDescriptor[] listBundles(string kind, ObjectId documentId)
		{
			string name = getName(documentId);
			string[] files = getBundleFiles(kind, name);
			if (files.Length == 0) return new BundleDescriptor[0];
			BundleDescriptor bundle = new BundleDescriptor();
			bundle.serviceId = ObjectIdTools.construct("4", kind);
			bundle.objectId = ObjectIdTools.construct("4", kind + "/" + name + "/" + checkSum(files));
			return new BundleDescriptor[] { bundle };
		}

		/// <summary>
		/// The zip of a bundle that listBundles named, null when its files have changed since.
		/// Normals: one entry per normal, its comment the normal's name and its text
		/// &lt;normalText&gt;&lt;content&gt;the normal element as escaped text&lt;/content&gt;.
		/// Related entities: one entry, &lt;relatedEntities&gt; with a &lt;relatedEntity&gt; per
		/// entity of the -relEnt.xml file.
		/// </summary>
		public byte[] getBundle(ObjectId objectId)
		{
			string[] parts = objectId.extension.Split('/');
			string name = getName(ObjectIdTools.construct("4", parts[1]));
			string[] files = getBundleFiles(parts[0], name);
			if (files.Length == 0 || checkSum(files).ToString() != parts[2]) return null;
			MemoryStream result = new MemoryStream();
			ZipOutputStream zip = new ZipOutputStream(result);
			foreach (string f in files)
			{
				ZipEntry entry = new ZipEntry(Path.GetFileName(f));
				entry.Comment = Path.GetFileNameWithoutExtension(f);
				zip.PutNextEntry(entry);
				XmlDocument source = new XmlDocument();
				source.XmlResolver = null;
				source.PreserveWhitespace = parts[0] == NORMALS;
				source.Load(f);
				XmlWriter writer = XmlWriter.Create(zip);
				if (parts[0] == NORMALS)
				{
					writer.WriteStartElement("normalText");
					writer.WriteElementString("content", source.SelectSingleNode("/normals/template/normal").OuterXml);
					writer.WriteEndElement();
				}
				else
				{
					writeRelatedEntities(writer, source);
				}
				writer.Flush();
			}
			zip.Finish();
			return result.ToArray();
		}

		/// <summary>
		/// From the entities that LegacyDirectoryRelatedEntityIterator reads (name/given, family,
		/// suffix; addr/streetAddressLine, city, state, postalCode; ObjectId root and extension) to
		/// the HL7 name and address parts of a bundle.
		/// </summary>
		private static void writeRelatedEntities(XmlWriter writer, XmlDocument source)
		{
			writer.WriteStartElement("relatedEntities");
			foreach (XmlElement entity in source.SelectNodes("/RelatedEntities/*"))
			{
				writer.WriteStartElement("relatedEntity");
				XmlElement id = (XmlElement)entity.SelectSingleNode("ObjectId");
				if (id != null)
				{
					writer.WriteStartElement("objectId");
					writer.WriteElementString("root", id.GetAttribute("root"));
					writer.WriteElementString("extension", id.GetAttribute("extension"));
					writer.WriteEndElement();
				}
				writer.WriteStartElement("name");
				writer.WriteStartElement("names");
				writePart(writer, entity, "name/given", "entityNamePart", "partType", "GIV");
				writePart(writer, entity, "name/family", "entityNamePart", "partType", "FAM");
				writePart(writer, entity, "name/suffix", "entityNamePart", "partType", "SFX");
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteStartElement("address");
				writer.WriteStartElement("address");
				writePart(writer, entity, "addr/streetAddressLine", "addresspart", "parttype", "SAL");
				writePart(writer, entity, "addr/city", "addresspart", "parttype", "CTY");
				writePart(writer, entity, "addr/state", "addresspart", "parttype", "STA");
				writePart(writer, entity, "addr/postalCode", "addresspart", "parttype", "ZIP");
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private static void writePart(XmlWriter writer, XmlElement entity, string path, string element, string typeElement, string type)
		{
			XmlNode node = entity.SelectSingleNode(path);
			if (node == null) return;
			writer.WriteStartElement(element);
			writer.WriteElementString("text", node.InnerText);
			writer.WriteElementString(typeElement, type);
			writer.WriteEndElement();
		}
	}
}
