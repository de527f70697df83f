/*
 * Hands out assigned jobs from the server, remembering in memory which jobs were finished. The
 * first getAssignments call looks back 24 hours, keeps only the first listed job, and records the
 * time of the call. Later calls list jobs assigned since that first call. They return the
 * remembered job first, until it is completed, and then the new jobs in reverse of the server's
 * order. Both cancelJob and isJobReadyForSubmit mark a job completed, so it is no longer handed
 * out.
 */
using System;
using System.Collections;
using DradeRo;
using AnyModalCds;

namespace DradaTec {
	public class JobProviderLive : JobProvider, Plugin {
		private DateTime firstTimeWeAskedForJobs_ = DateTime.Now;
		private ServerAccess serverAccess_;
		private bool didAskForJobsBefore_;
		private string firstJobId_;
		private Hashtable completedJobIds_ = new Hashtable();

		void Plugin.setCredentials(UserCredentials credentials) {
			this.serverAccess_ = new ServerAccess(credentials);
		}
		public Assignment [] getAssignments(int jobN) {
			WSJobControlImplService jobControl = serverAccess_.getJobControl();

			DateTime now = DateTime.Now;
			DateTime assignmentIntervalStart;
			if (didAskForJobsBefore_) {
				assignmentIntervalStart=firstTimeWeAskedForJobs_;
			} else {
				assignmentIntervalStart=DateTime.Now;
				assignmentIntervalStart=assignmentIntervalStart.AddHours(-24);
			}
			ObjectId [] activeTranscriptionist = null;
			TimeInterval timeInterval = TimeTools.constructInterval(assignmentIntervalStart, now);

			// Each call asks for at most 100 assigned jobs.
			JobStatus [] jobs = jobControl.listJobs(timeInterval, JobState.ASSIGNED, activeTranscriptionist, 100);

			if (!didAskForJobsBefore_) {
				didAskForJobsBefore_=true;
				firstTimeWeAskedForJobs_=now;
				firstJobId_=(jobs!=null && jobs.Length>0)?ObjectIdTools.toString(jobs[0].jobId):null;
				// All other jobs from the first call are dropped; only the first job's id
				// survives.
				jobs=null;
			}

			ArrayList result = new ArrayList();
			if (firstJobId_!=null && !completedJobIds_.Contains(firstJobId_))
				result.Add(new Assignment(Util.getJobStatus(serverAccess_, firstJobId_)));
			if (jobs!=null && jobs.Length>0) {
				// Walks the list backwards, so the last job the server listed comes first.
				for (int i=jobs.Length-1; i>=0; i--) {
					JobStatus job=jobs[i];
					if (!completedJobIds_.Contains(ObjectIdTools.toString(job.jobId)))
						result.Add(new Assignment(job));
				}
			}
			return (Assignment []) result.ToArray(typeof(Assignment));
		}
		public void cancelJob(ObjectId jobId) {
			jobWasCompleted(jobId);
		}
		public bool doesOwnJob(ObjectId jobId) {
			return true;
		}
		public bool isJobReadyForSubmit(ObjectId jobId) {
			jobWasCompleted(jobId);
			return true;
		}
		public void logout() {
		}
		public bool shouldBeSerializedNetworkTransfer() {
			return true;
		}
		private void jobWasCompleted(ObjectId jobId_) {
			string jobId=ObjectIdTools.toString(jobId_);
			// The Hashtable serves as a set of job id strings. Completing the same job twice
			// leaves it listed once.
			if (!completedJobIds_.Contains(jobId))
				completedJobIds_.Add(jobId, null);
		}
	}
}
