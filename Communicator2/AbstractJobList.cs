/*
 * Declares the contract for a job list: callers submit, cancel and check ownership of jobs, read
 * the highest-priority job and subscribe to its change event, and start or stop downloads.
 */
using System;

namespace Communicator2
{
  public delegate void JobUploadFailureDelegate(JobEdit job, Exception ex);

  public interface AbstractJobList
  {
    JobEdit getHighestPrioJob();

    event EventHandler highestPrioJobChanged;

    void updateNow();
    
    /// <summary>
    /// On a failed upload, errorCallback receives the job and the exception.
    /// </summary>
    void submitJob(JobEdit job, JobUploadFailureDelegate errorCallback);
    
    string getQueueStatusText();
    
    bool areAllJobUploadsComplete();
		
    void cancelJob(JobEdit job);

    void cancelUnfinishedJobsExceptForCurrent(JobEdit job);

    /** returns true if we submitted the job sometime in the past */
    bool doesOwnJob(JobEdit job);
    
    void deleteOldCachedData();
    
    void logout();

    void setPrefetchJobN(int jobN);

    void startJobDownloads();

    void stopJobDownloads();

    string getTranscriberObjectId();

  }
}
