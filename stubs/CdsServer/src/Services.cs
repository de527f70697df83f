// Stand-in for the clinical document server (CDS): the SOAP operations that the client calls. Each
// public method is one operation; its name, parameter names and types are those of the client
// proxies (AnyModalCds Services.cs, DradaTec WorkflowService.cs).
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using AnyModalCds;

namespace CdsServer
{
	public class JobControlService
	{
		private JobFolder folder_;

		public JobControlService(JobFolder folder)
		{
			folder_ = folder;
		}

		public string getServiceVersion()
		{
			return "1.30";
		}

		public void saveEditedDocument(ObjectId jobId, CdsDocument doc)
		{
			folder_.saveDocuments(folder_.getName(jobId), new CdsDocument[] { doc });
		}

		public Job getJob(ObjectId jobId)
		{
			Job job = new Job();
			job.externalId = folder_.getStatus(folder_.getName(jobId)).externalId;
			return job;
		}

		public void splitJob(CdsDocumentSet set, string[] newExternalIds)
		{
			string name = folder_.getName(set.jobId);
			folder_.saveDocuments(name, set.documents);
			File.WriteAllLines(folder_.file(name, ".split"), newExternalIds);
		}

		public CdsDocumentSet getEditingDocument(ObjectId jobId, ObjectId documentModelId)
		{
			return folder_.getDocumentSet(folder_.getName(jobId));
		}

		public CdsDocumentSet getTypingDocument(ObjectId jobId, ObjectId documentModelId)
		{
			return folder_.getDocumentSet(folder_.getName(jobId));
		}

		/// <summary>
		/// The job whose id, name or external id is given; null when there is none.
		/// </summary>
		public ObjectId getJobId(string jobIdString)
		{
			foreach (string name in folder_.listNames())
			{
				if ("0/" + name == jobIdString || name == jobIdString || folder_.getStatus(name).externalId == jobIdString) return ObjectIdTools.construct("0", name);
			}
			return null;
		}

		public JobStatus getStatus(ObjectId jobId)
		{
			return folder_.getStatus(folder_.getName(jobId));
		}

		public JobStatus[] listJobs(TimeInterval interval, JobState state, ObjectId[] activeTranscriptionist, int max)
		{
			return folder_.listJobs(interval, state, activeTranscriptionist, max);
		}
	}

	/// <summary>
	/// The &lt;Domain&gt;Wrapper workflow service. Transcriber ids are 2/&lt;user&gt;.
	/// </summary>
	public class WorkflowWrapperService
	{
		private JobFolder folder_;
		private Hashtable users_;

		public WorkflowWrapperService(JobFolder folder, Hashtable users)
		{
			folder_ = folder;
			users_ = users;
		}

		public void logout()
		{
		}

		public WireAssignment[] getAssignmentsWithRole(string welrevanPersonId, int numberOfJobs)
		{
			string[] jobIds = folder_.assign(welrevanPersonId, numberOfJobs);
			WireAssignment[] result = new WireAssignment[jobIds.Length];
			for (int i = 0; i < jobIds.Length; i++)
			{
				result[i] = new WireAssignment();
				result[i].SRTSProviderJobID = jobIds[i];
				result[i].role = "SREditor";
			}
			return result;
		}

		/// <summary>
		/// The assigned job ids separated by spaces.
		/// </summary>
		public string getAssignments2(string welrevanPersonId, int numberOfJobs)
		{
			return string.Join(" ", folder_.assign(welrevanPersonId, numberOfJobs));
		}

		public bool rejectAssignments(string welrevanPersonId, string[] welrevanJobIds)
		{
			bool result = true;
			foreach (string jobId in welrevanJobIds)
			{
				result &= folder_.reject(welrevanPersonId, folder_.getName(ObjectIdTools.construct(jobId)));
			}
			return result;
		}

		public bool verifyAssignment(string welrevanPersonId, string welrevanJobId, bool submitting)
		{
			string name = folder_.getName(ObjectIdTools.construct(welrevanJobId));
			return !folder_.isDone(name) && folder_.getAssignee(name) == welrevanPersonId;
		}

		public string getAudioDownloadEndPoint()
		{
			return Server.domainUrl;
		}

		public string getWelreVanTranscriberObjectID(string username, string rolename)
		{
			return users_.ContainsKey(username) ? "2/" + username : null;
		}
	}

	/// <summary>
	/// The wire form of DradaTec's WelreVanAssignment.
	/// </summary>
	[SoapType("WelreVanAssignment", "urn:cds")]
	public class WireAssignment
	{
		public string SRTSProviderJobID;
		public bool STAT;
		public long jobID;
		public string role;
	}

	public class DocumentModelRepositoryService
	{
		private JobFolder folder_;

		public DocumentModelRepositoryService(JobFolder folder)
		{
			folder_ = folder;
		}

		public int getCheckSum(ObjectId documentId)
		{
			return JobFolder.checkSum(folder_.getDocumentModelFiles(folder_.getName(documentId)));
		}

		public ObjectId getObjectId(ObjectId documentId)
		{
			return ObjectIdTools.construct("3", folder_.getName(documentId));
		}

		public CodedValue[] listAvailableWorktypes(ObjectId documentId)
		{
			string name = folder_.getName(documentId);
			CodedValue[] result = new CodedValue[folder_.getDocumentModelFiles(name).Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = new CodedValue();
				result[i].code = folder_.getWorktypeCode(name, i + 1);
			}
			return result;
		}

		/// <summary>
		/// The document model of the work type, null when the job has none; one customer only.
		/// </summary>
		public DocumentModel getMatchingCompleteModel(ObjectId documentId, CodedValue worktype, CodedValue customer)
		{
			string name = folder_.getName(documentId);
			string[] files = folder_.getDocumentModelFiles(name);
			for (int i = 0; i < files.Length; i++)
			{
				if (worktype == null || folder_.getWorktypeCode(name, i + 1) != worktype.code) continue;
				DocumentModel model = new DocumentModel();
				model.content = File.ReadAllText(files[i]);
				model.description = "worktype" + (i + 1);
				model.worktype = new CodedValue();
				model.worktype.code = worktype.code;
				model.objectId = ObjectIdTools.construct("3", name + "-dm-" + (i + 1));
				return model;
			}
			return null;
		}
	}

	/// <summary>
	/// NormalTextRepository and RelatedEntitySet: the resource bundles of a document.
	/// </summary>
	public class BundleRepositoryService
	{
		private JobFolder folder_;
		private string kind_;

		public BundleRepositoryService(JobFolder folder, string kind)
		{
			folder_ = folder;
			kind_ = kind;
		}

		public BundleDescriptor[] listBundles(ObjectId documentId)
		{
			return folder_.listBundles(kind_, documentId);
		}
	}
}
