/*
 * Fills the base class's job id list from the server on first demand and then leaves assignment
 * handling to the base class.
 */
using System;
using System.Collections;
using DradeRo;
using AnyModalCds;

namespace DradaTec {
  public class JobProviderSimple : JobProviderFixed {
    private static ArrayList getJobList(ServerAccess serverAccess) {
      WSJobControlImplService jobControl = serverAccess.getJobControl();

      DateTime end = DateTime.Now;
      // The query window covers the last 364 days.
      DateTime start = DateTime.Now; start = start.AddHours(-24*364);
      ObjectId [] activeTranscriptionist = null;
      TimeInterval timeInterval = TimeTools.constructInterval(start, end);

      ArrayList result = new ArrayList();
      // Up to 5 jobs per state, in the order assigned, in transcription, then ready, giving at
      // most 15 ids.
      addRange(result, jobControl.listJobs(timeInterval, JobState.ASSIGNED, activeTranscriptionist, 5));
      addRange(result, jobControl.listJobs(timeInterval, JobState.IN_TRANSCRIPTION, activeTranscriptionist, 5));
      addRange(result, jobControl.listJobs(timeInterval, JobState.READY_FOR_TRANSCRIPTION, activeTranscriptionist, 5));

      ArrayList jobIds = new ArrayList();

      foreach(JobStatus jobStatus in result) {
        jobIds.Add(ObjectIdTools.toString(jobStatus.jobId));
      }

      return jobIds;
    }

		public override Assignment[] getAssignments(int jobN) {
			// The list is fetched only while jobIds is null; later calls reuse it.
			if (jobIds==null)
				jobIds=getJobList(serverAccess);
			return base.getAssignments(jobN);
		}
    
    private static void addRange(ArrayList dst, JobStatus [] src) {
      // A null array from the server adds nothing.
      if (src!=null)
      dst.AddRange(src);
    }
  }
}
