/*
 * Holds the local state of one editing job and keeps it in a per-job folder named from the job id.
 * Only the ids, external id, expected quality, server state, reservation time and the local State
 * go into the binary jobstate.dat file. The constructor and every setState call rewrite that file.
 * Document sets live in separate .dat files that are loaded lazily, while parsed XML, iterators,
 * document models and audio streams stay in memory only. Audio is tracked per segment: segment 0
 * plus one per addendum, each with started and complete flags whose events fire once. Static
 * helpers reload every saved job and age out cached files.
 */
using DradeRo;

using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.Xml;

using AnyModalCds;

namespace Communicator2 {
	[Serializable] public class JobEdit : ISerializable {		
		public bool isTypingJob = false;
		public bool isSTAT = false;

		public enum State {
			NotDownloaded, Downloading, DownloadingAudio,
			DownloadComplete, EditComplete, Submitting, Submitted,
			Discarded, DownloadFailed, SubmitFailed,
			DownloadFailedAndCancelled
		}

		private State state_ = State.NotDownloaded;

		private NormalIterator normalIterator_;
		private RelatedEntityIterator relatedEntityIterator_;

		public event System.EventHandler jobStateChanged;

		public event System.EventHandler audioStreamingCompleteEvent;
		public event System.EventHandler audioStreamingStartedEvent;

		public JobStatus getJobStatus() { return jobStatus_; }
		public DateTime getReservationTime() { return reservationTime_; }

		// from the server:
		private JobStatus jobStatus_;
		private DateTime reservationTime_;
		private CdsDocumentSet origDocumentSet_;
		private CdsDocumentSet finalDocumentSet_;
		private DocumentModels documentModels_;

		// downloaded from content server
		private bool[] isAudioStreamingComplete_ = new bool[1];
		/// <summary>
		/// The three segment arrays share one length, addendums plus one, set by setAddendums;
		/// until then only segment 0 exists.
		/// </summary>
		private bool[] isAudioStreamingStarted_ = new bool[1];
		private Stream[] audioStreams_ = new Stream[1];

        // parsed documents, cached by their content
        private Hashtable cdsDocument2xmlDocumentCache = new Hashtable();

		/// <summary>
		/// Parses the content on first request and returns the same XmlDocument instance for every
		/// later call with equal content text. A change made to the returned document is therefore
		/// seen by later lookups. Whitespace is kept as in the source.
		/// </summary>
		public XmlDocument getXmlDocument(CdsDocument cdsDocument) {
			XmlDocument xmlDoc = (XmlDocument)cdsDocument2xmlDocumentCache[cdsDocument.content];
			if (xmlDoc == null) {
				xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.LoadXml(cdsDocument.content);
				cdsDocument2xmlDocumentCache[cdsDocument.content] = xmlDoc;
			}
			return xmlDoc;
		}

		public string getCustomerName(CdsDocument cdsDocument) {
			// Each lookup in these getters parses or reuses the document and queries one node with
			// the prefixes from Util.newCdsXmlNamespaceManager. When no node matches, it falls
			// back to a fixed unknown text; only the customer name is trimmed.
			XmlDocument xmlDoc = getXmlDocument(cdsDocument);
			XmlNamespaceManager nsMgr = Util.newCdsXmlNamespaceManager(xmlDoc);
			XmlNode node = xmlDoc.SelectSingleNode("/hl7:ClinicalDocument/mm:customerADT//mm:property[@key='CustomerDescription']/@value", nsMgr);
			if (node == null) { return "unknown customer"; }
			return node.InnerText.Trim();
		}
	
		public string getAuthorName(CdsDocument cdsDocument) {
			System.Xml.XmlDocument xmlDoc = getXmlDocument(cdsDocument);
			XmlNamespaceManager nsMgr = Util.newCdsXmlNamespaceManager(xmlDoc);
			XmlNode node = xmlDoc.SelectSingleNode("/hl7:ClinicalDocument/hl7:author/hl7:assignedAuthor/hl7:assignedAuthorChoice/hl7:Person/hl7:name", nsMgr);
			if (node == null) { return "unknown author"; }
			return Adt.CdaNameLocation.personNameXml2string(node);
		}

		public string getAuthorSpecialty(CdsDocument cdsDocument) {
			System.Xml.XmlDocument xmlDoc = getXmlDocument(cdsDocument);
			System.Xml.XmlNamespaceManager nsMgr = Util.newCdsXmlNamespaceManager(xmlDoc);
			System.Xml.XmlNode node = xmlDoc.SelectSingleNode("/hl7:ClinicalDocument/mm:customerADT//mm:property[@key='AuthorSpecialty']/@value", nsMgr);
			if (node == null) { return "unknown specialty"; }
			return node.InnerText;
		}
	
		public string getLocation(CdsDocument cdsDocument) {
			System.Xml.XmlDocument xmlDoc = getXmlDocument(cdsDocument);
			System.Xml.XmlNamespaceManager nsMgr = Util.newCdsXmlNamespaceManager(xmlDoc);
			System.Xml.XmlNode node = xmlDoc.SelectSingleNode("/hl7:ClinicalDocument/mm:customerADT//mm:property[@key='LocationDescription']/@value", nsMgr);
			if (node == null) { return "unknown location"; }
			return node.InnerText;
		}

		public string getDepartment(CdsDocument cdsDocument) {
			System.Xml.XmlDocument xmlDoc = getXmlDocument(cdsDocument);
			System.Xml.XmlNamespaceManager nsMgr = Util.newCdsXmlNamespaceManager(xmlDoc);
			System.Xml.XmlNode node = xmlDoc.SelectSingleNode("/hl7:ClinicalDocument/mm:customerADT//mm:property[@key='dictatorDepartment']/@value", nsMgr);
			if (node == null) { return "unknown department"; }
			return node.InnerText;
		}

		public JobEdit(JobStatus jobStatus, DateTime reservationTime) {
			this.reservationTime_ = reservationTime;
			this.jobStatus_ = jobStatus;
			// Writes jobstate.dat at once, so a job is on disk as soon as it exists. jobStatus_
			// must be set first because the folder name comes from its jobId.
			save();
		}

		/// <summary>
		/// Drops in-memory references only; the files stay on disk, so getOrigDocumentSet reloads
		/// the original set later.
		/// </summary>
		public void close() {
			normalIterator_ = null;
			relatedEntityIterator_ = null;
			origDocumentSet_ = null;
			documentModels_ = null;
		}

        public void discardCachedResources() {
		// Segment 0 is audio.wav. i counts up to the first missing audioN.wav, then the loop
		// deletes from there down to 1. With audio1 and audio2 present, i stops at 3 and the loop
		// deletes 3 (absent), 2 and 1. A file after a gap in the numbering is not reached.
		int i = 1;

		Util.DeleteFileIfExists(getAudioFileName(0));
		while (File.Exists(getAudioFileName(i))) { i++; }
		for (; i > 0; i--) {
			Util.DeleteFileIfExists(getAudioFileName(i));
		}
        }

        public void setState(State s) {
			if (state_ != s) {
				state_ = s;
				if (jobStateChanged != null) { jobStateChanged(this, EventArgs.Empty); }
			}
			// Saved even when the state is unchanged, which also refreshes the file time that
			// deleteOldCachedData ages by.
			save(); // dont worry about overhead: file is small
		}

		public State getState() { return state_; }

		public CdsDocumentSet getOrigDocumentSet() {
			// Loaded from disk on first use and cached; returns null while no file exists.
			if (origDocumentSet_ == null) {
				string documentFilename = getOrigDocumentFileName();
				if (File.Exists(documentFilename)) {
					origDocumentSet_ = Util.loadDocumentSet(documentFilename);
				}
			}
			return origDocumentSet_;
		}

		public CdsDocumentSet getFinalEditedDocumentSet() {
			if (finalDocumentSet_ == null) {
				string documentFilename = getFinalDocumentFileName();
				if (File.Exists(documentFilename)) {
					finalDocumentSet_ = Util.loadDocumentSet(documentFilename);
				}
			}
			return finalDocumentSet_;
		}

		public bool hasFinalEditedDocumentSet() {
			// Answers without loading or caching the file.
			return (finalDocumentSet_ != null || File.Exists(getFinalDocumentFileName()));
		}

		public void setDocumentModels(DocumentModels dms) { documentModels_ = dms; }
		public DocumentModels getDocumentModels() {
			// Created empty on demand; document models are never written to jobstate.dat, so a
			// reloaded job starts with a new one.
			if (documentModels_ == null) { documentModels_ = new DocumentModels(); }
			return documentModels_;
		}
	
		public void setNormalIterator(NormalIterator iter) { normalIterator_ = iter; }
		public NormalIterator getNormalIterator() { return normalIterator_; }
		public void setRelatedEntityIterator(RelatedEntityIterator iter) { relatedEntityIterator_ = iter; }
		public RelatedEntityIterator getRelatedEntityIterator() { return relatedEntityIterator_; }

		public void setOrigDocumentSet(CdsDocumentSet ds) {
			try {
				// Loads the saved copy first so the comparison below is against what is on disk. A
				// load failure is only logged and leaves origDocumentSet_ null, which counts as a
				// change.
				getOrigDocumentSet();
			} catch(Exception e) {
				Logging.writeLogLine(e);
			}
			// the server may have returned a new version of the document
			// discard any saved data
			if (origDocumentSet_ == null || !Util.equals(origDocumentSet_, ds)) {
				origDocumentSet_ = ds;
				Util.saveDocumentSet(origDocumentSet_, getOrigDocumentFileName());
				// Loaded here only so the log line can tell whether an edited document is being
				// thrown away.
				getFinalEditedDocumentSet();
				if (finalDocumentSet_ != null) {
					Logging.writeLogLine(LogLvl.Debug, "Discarding saved document and autosave "+jobStatus_.externalId+" because server has a newer document version.", null, null);
				}
				Util.DeleteFileIfExists(getAutoSaveFileName());
				Util.DeleteFileIfExists(getFinalDocumentFileName());
				finalDocumentSet_ = null;
			}
		}

		public void setFinalEditedDocumentSet(CdsDocumentSet ds) {
			finalDocumentSet_ = ds;
			// Null clears the edited version: the file is removed, and hasFinalEditedDocumentSet
			// then returns false.
			if (ds == null) {
				Util.DeleteFileIfExists(getFinalDocumentFileName());
			} else {
				Util.saveDocumentSet(finalDocumentSet_, getFinalDocumentFileName());
			}
		}

		private string getAudioFileName(int segmentX) {
			// Segment 0 maps to audio.wav and segment n to audioN.wav, so 2 gives the root plus
			// audio2.wav.
			return this.getTmpFileRoot()+"audio"+(segmentX==0?"":segmentX.ToString())+".wav";
		}

		public Stream getAudioStream(int segmentX) {
			return audioStreams_[segmentX];
		}	

		public void audioStreamingComplete(int segmentX) {
			// The event fires only on the first completion of a segment. A segmentX at or past the
			// array length throws IndexOutOfRangeException.
			bool raiseEvent = !isAudioStreamingComplete_[segmentX];
			isAudioStreamingComplete_[segmentX] = true;
			if (raiseEvent && audioStreamingCompleteEvent != null) {
				audioStreamingCompleteEvent(this, new EventArgsInt(segmentX));
			}
		}

		public bool isAudioStreamingComplete(int segmentX) {
			return isAudioStreamingComplete_[segmentX];
		}

		public bool isAudioStreamingComplete() {
			// Only the last segment's flag decides: with two addendums this returns segment 2's
			// flag whatever segments 0 and 1 report.
			return (isAudioStreamingComplete_.Length<=0)||(isAudioStreamingComplete_[isAudioStreamingComplete_.Length-1]);
		}

		public void audioStreamingStarted(int segmentX, Stream audioDownloadStream) {
			// A repeated call replaces the stored stream but does not raise the event again.
			audioStreams_[segmentX] = audioDownloadStream;
			bool raiseEvent = !isAudioStreamingStarted_[segmentX];
			isAudioStreamingStarted_[segmentX] = true;
			if (raiseEvent && audioStreamingStartedEvent != null) {
				audioStreamingStartedEvent(this, new EventArgsInt(segmentX));
			}
		}

		public bool isAudioStreamingStarted(int segmentX) {
			// Unlike the other segment accessors, this one checks bounds and reports false for an
			// unknown segment.
			if (segmentX >= isAudioStreamingStarted_.Length) { return false; }
			return isAudioStreamingStarted_[segmentX];
		}

		private string getOrigDocumentFileName() {
			return getTmpFileRoot()+"origDocument.dat";
		}
		private string getFinalDocumentFileName() {
			return getTmpFileRoot()+"finalDocument.dat";
		}
		public string getAutoSaveFileName() {
			return getTmpFileRoot()+"autoSave.xc";
		}

		public static ArrayList loadAllJobs() {
			ArrayList jobs = new ArrayList();

			// Each jobstate.dat under the JobEdit root is one job. A file that fails to load is
			// logged and skipped, so the list can be shorter than the file count.
			ArrayList filelist = Util.listFilesRec(Util.getTmpFileRoot()+"JobEdit/", "jobstate.dat");

			foreach(string fileName in filelist) {
				try {
					JobEdit job = load(fileName);
					jobs.Add(job);
				} catch (Exception e) {
					Logging.writeLogLine("loadAllJobs failed for "+fileName+" "+e.ToString());
				}
			}

			 return jobs;
		}
		public static void deleteOldCachedData() {
			ArrayList filelist = Util.listFilesRec(Util.getTmpFileRoot()+"JobEdit/", "jobstate.dat");

			TimeSpan dt;
			string dirname;

			foreach(string fileName in filelist) {
				try {
					// Age comes from jobstate.dat's last write, which save refreshes. A job last
					// saved 3 days ago loses only its audio; one last saved 8 days ago loses its
					// audio and state files.
					dt = DateTime.Now - new FileInfo(fileName).LastWriteTime;
					dirname = Path.GetDirectoryName(fileName);

					if (dt.TotalDays > 1) { // after one day, delete old audio files

						Util.DeleteFileIfExists(dirname+"/audio.wav");
						int i = 1;
						// Same count-up-then-delete walk as discardCachedResources, so deletion
						// stops at the first gap in the numbering.
						while(File.Exists(dirname+"/audio"+i.ToString()+".wav")) { i++; }
						for(; i>=1; i--) {
							Util.DeleteFileIfExists(dirname+"/audio"+i.ToString()+".wav");
						}
						
					}
					if (dt.TotalDays > 7) { // after a week, delete state dir
						Util.DeleteFileIfExists(fileName);
						Util.DeleteFileIfExists(dirname+"/finalDocument.dat");
						Util.DeleteFileIfExists(dirname+"/origDocument.dat");
						Util.DeleteFileIfExists(dirname+"/autoSave.xc");
						Util.DeleteEmptyParentDirsUntil(dirname, "JobEdit");
					}
				} catch (Exception e) {
					// A failure is logged per job and the loop goes on with the next file.
					Logging.writeLogLine("deleteOldCachedData failed: "+e.ToString());
				}
			}
		}
		
		public string getTmpFileRoot() {
			// Every per-job file lives under this folder, keyed by the jobId string, so the id
			// must be set before any file name is built.
			return Util.getTmpFileRoot()+"JobEdit/"+Util.cdsObjectId2string(jobStatus_.jobId)+"/";
		}

		private void save() {
			string stateFileName = getTmpFileRoot()+"jobstate.dat";
			Util.createParentDirs(stateFileName);
			// FileMode.Create truncates an existing state file. The bytes go through the stream
			// Crypt.encrypt returns, and load reads them back through Crypt.decrypt.
			Stream stream = Crypt.encrypt(new FileStream(stateFileName, FileMode.Create));
			try {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(stream, this);
			} finally {
					stream.Close(); // dont delete file when exception is thrown
			}
		}

		public static JobEdit load(string fileName) {
			Stream stream = Crypt.decrypt(File.Open(fileName, FileMode.Open));
			try {
				// Deserializing calls the JobEdit(SerializationInfo, StreamingContext)
				// constructor, which rebuilds only the fields GetObjectData wrote.
				BinaryFormatter bf = Util.newCustomBinaryFormatter();
				return (JobEdit)bf.Deserialize(stream);
			} finally {
					stream.Close();
			}
		}

		// ISerializable methods
		public JobEdit(SerializationInfo info, StreamingContext ctxt) {
			// Accepts versions 0 and 1. Any other version throws, which loadAllJobs logs before
			// skipping the file.
			int version = (int)info.GetValue("version", typeof(int));
			if (0 > version || version > 1) { // check for protocol version
				throw new Exception("JobEdit unexpected serialization version number "+version);
			}
			jobStatus_ = new JobStatus();
			jobStatus_.jobId = Util.string2cdsObjectId((string)info.GetValue("JobId", typeof(string)));			
			jobStatus_.documentId = Util.string2cdsObjectId((string)info.GetValue("DocumentId", typeof(string)));			
			jobStatus_.externalId = (string)info.GetValue("ExternalId", typeof(string));			
			// Version 1, which GetObjectData writes, holds ExpectedQuality; an older file keeps the
			// JobStatus default.
			if (version >= 1) {
				jobStatus_.expectedQuality = (int)info.GetValue("ExpectedQuality", typeof(int));
			}
			jobStatus_.state = (int)info.GetValue("JobStatus.State", typeof(int));
			reservationTime_ = (DateTime)info.GetValue("ReservationTime", typeof(DateTime));
			// Fields not read here keep their initializers: no addendums, single-segment audio
			// arrays and no cached documents.
			state_ = (State)info.GetValue("This.State", typeof(State));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			// Raise this and widen the range check in the reading constructor whenever keys are
			// added; the key strings must match those read there.
			int version = 1;
			info.AddValue("version",version); // version of this GetObjectData
			info.AddValue("JobId",Util.cdsObjectId2string(jobStatus_.jobId));
			info.AddValue("DocumentId",Util.cdsObjectId2string(jobStatus_.documentId));
			info.AddValue("ExternalId",jobStatus_.externalId);
			info.AddValue("ExpectedQuality",jobStatus_.expectedQuality);
			info.AddValue("JobStatus.State",jobStatus_.state);
			info.AddValue("ReservationTime",reservationTime_);
			info.AddValue("This.State", state_);
		}

		private ObjectId[] addendums_ = new ObjectId[0];

		public void setAddendums(ObjectId[] addendums) {
			addendums_ = addendums;
			// One slot per addendum plus segment 0, so two addendums give length 3 for segments 0
			// to 2. All flags and streams are reset, so this must run before any audio for the job
			// starts.
			int len = addendums.Length+1;
			isAudioStreamingComplete_ = new bool[len];
			isAudioStreamingStarted_ = new bool[len];
			audioStreams_ = new Stream[len];
		}		

		public ObjectId[] getAddendums() {
			return addendums_;
		}

		public override string ToString() {
			// Prefers the external id for display and falls back to the jobId string.
			if (jobStatus_.externalId == null) {
				return Util.cdsObjectId2string(jobStatus_.jobId);
			} else {
				return jobStatus_.externalId;
			}
		}

	} // end of class
} // end of namespace
