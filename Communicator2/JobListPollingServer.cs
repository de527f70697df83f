using System;
using System.Collections;
using System.Threading;
using AnyModalCds;
using DradeRo;

namespace Communicator2
{
	/// <summary>
	/// get joblist for a certain user and present items of it to the user
	/// </summary>
	public class JobListPollingServer : AbstractJobList
	{
		//----------------------------------//----------------------------------//
    //--events
    //----------------------------------//----------------------------------//
    /// <summary>
    /// update notification for list-click.
    /// </summary>
    public event EventHandler highestPrioJobChanged;
    //----------------------------------//----------------------------------//
    //--function to provide job list
    //----------------------------------//----------------------------------//
    /// <summary>
    /// constructor
    /// </summary>
    public JobListPollingServer(JobProvider jobProvider, UserCredentials userCredentials,
      NetworkTransferManager networkTransferManager)
    {
      userCredentials_ = userCredentials;
      networkTransferManager_ = networkTransferManager;
      jobProvider_ = jobProvider;
      // Missing key keeps the default of 30 seconds; a non-numeric value makes int.Parse throw
      // here, in the constructor.
      string pollingIntervalString = System.Configuration.ConfigurationSettings.AppSettings
        ["JobList.PollingIntervalInSeconds"];
      if (pollingIntervalString != null) {
        pollingIntervalInSeconds_ = int.Parse(pollingIntervalString);
      }
    }

    //-- stop using our user account
    public void logout ()
    {
      jobProvider_.logout();
    }

    /// <summary>
    /// current transscriberfunction
    /// </summary>
    public string getTranscriberObjectId ()
    {
      ObjectId objectid = PluginCache.getSingleton().getCredentialVerifier().getTranscriberObjectId();
      return objectid == null ? null : ObjectIdTools.toString(objectid);
    }

    //----------------------------------//----------------------------------//
    //--functions to control pre-fetching into list
    //----------------------------------//----------------------------------//
    /// <summary>
    /// sets the number of jobs the list should keep at hand. maybe zero.
    /// </summary>
    public void setPrefetchJobN (int jobN)
    {
      lock (this) {
        prefetchJobN_ = jobN;
        setDesiredUnfinishedJobN();
        startPrefetchingIfNecessary();
      }
    }

    /// <summary>
    ///  gives the number of jobs the list should keep at hand.
    /// </summary>
    public int getPrefetchJobN ()
    {
      return prefetchJobN_;
    }

    public void startJobDownloads ()
    {
      lock (this) {
        wasJobDownloadStarted_ = true; // note last setting
        setDesiredUnfinishedJobN();
        startPrefetchingIfNecessary();
      }
    }
      
    public void stopJobDownloads ()
    {
      lock (this) {
        wasJobDownloadStarted_ = false; // note last setting
        setDesiredUnfinishedJobN();
      }
    }

    private void setDesiredUnfinishedJobN ()
    {
      lock (this) {
        // One job more than the prefetch count: the job being edited plus prefetchJobN_ waiting
        // ones. With prefetch 1 and downloads started this is 2; stopped downloads give 0, which
        // ends the worker thread at its next check.
        desiredUnfinishedJobN_ = wasJobDownloadStarted_ ? prefetchJobN_ + 1 : 0;
      }
    }

    /// <summary>
    /// return job with highest priority, or null if none present
    /// </summary>
    public JobEdit getHighestPrioJob ()
    {
      lock (this) {
        if (unfinishedJobs_.Count > 0) {
          return (JobEdit)unfinishedJobs_[0];
        }
        else {
          return null;
        }
      }
    }

    public void updateNow ()
    {
      // Separate mutex, not lock(this), so a slow server call does not block list readers that
      // take lock(this).
      lock (updateNowMutex_) {

        // In serialized mode at most one GetAssignments for this list is queued; a second request
        // is dropped rather than queued behind the first.
        if (jobProvider_.shouldBeSerializedNetworkTransfer()) {
          ArrayList transfers = networkTransferManager_.getTransfers();
          foreach (NetworkTransfer transfer in transfers) {
            if (transfer is GetAssignments) {
              GetAssignments ga = (GetAssignments)transfer;
              if (ga.getJobList() == this) {
                // we already asked for assignments for this jobList
                return;
              }
            }
          }

          GetAssignments assignmentsGetter =
            new GetAssignments(this, jobProvider_, desiredUnfinishedJobN_);
          assignmentsGetter.onGetAssignments += new GetAssignments.GetAssignmentsEventHandler(
            onGetAssignments);
          networkTransferManager_.addTransfer(assignmentsGetter, NetworkTransferPriority.high);
        }
        else {
          Assignment[] assignments = jobProvider_.getAssignments(desiredUnfinishedJobN_);
          // Direct mode runs the callback on the calling thread, usually the prefetch worker.
          onGetAssignments(assignments);
        }
      }
    }

    private void onGetAssignments (DradeRo.Assignment[] assignments)
    {
      if (assignments == null) {
        assignments = new Assignment[0];
      }
      // Logs "empty" once per empty streak; the flag also drives getQueueStatusText.
      if (assignments.Length == 0) {
        if (!didLogEmptyJobQueueMsg_) {
          Logging.writeLogLine(LogLvl.Event, "job queue is empty");
          didLogEmptyJobQueueMsg_ = true;
        }
      }
      else {
        didLogEmptyJobQueueMsg_ = false;
      }

      //-- prefetch new jobs
      ArrayList newUnfinishedJobs = new ArrayList();

      foreach (Assignment assignment in assignments) {
        ObjectId jobId = assignment.jobId;

        // Caps the new list at desiredUnfinishedJobN_; with a desired count of 0 no assignment is
        // taken.
        if (newUnfinishedJobs.Count >= desiredUnfinishedJobN_) {
          break;
        }
        Logging.writeLogLine("jobIdPrefetcherThreadFunc got jobid=" + Util.cdsObjectId2string(jobId));

        //-- download not finished, job
        JobEdit jobToReuse = null;
        lock (this) {
          // Reuses the existing JobEdit so a download in progress is neither restarted nor
          // duplicated.
          foreach (JobEdit unfinishedJob in unfinishedJobs_) {
            if (Util.equals(unfinishedJob.getJobStatus().jobId, jobId)) {
              jobToReuse = unfinishedJob;
            }
          }
          //-- check for edited, stale jobs
          bool hasEditedJobs = false;
          // A locally finished job the server still assigns is skipped, so it is not downloaded
          // again while its submit or cancel is still pending.
          foreach (JobEdit finishedJob in finishedJobs_) {
            if (Util.equals(finishedJob.getJobStatus().jobId, jobId)) {
              if (finishedJob.getState() == JobEdit.State.EditComplete
                || finishedJob.getState() == JobEdit.State.SubmitFailed // user does not want to discard job
                || finishedJob.getState() == JobEdit.State.DownloadFailed)
              {
                hasEditedJobs = true;
              }
            }
          }
          if (hasEditedJobs) {
            // finished job is still lingering around,
            // assume this is a transient condition, so skip old jobs now
            Logging.writeLogLine("ignoring pending job " + Util.cdsObjectId2string(jobId));
            continue; // continue foreach outer loop
          }
        } // end lock

        //-- starting fetching info, start async transfer
        if (jobToReuse == null) {

          JobEdit job = new JobEdit(assignment.jobStatus, DateTime.Now);
          job.isTypingJob = assignment.isTypingJob;
          job.isSTAT = assignment.isSTAT;
          // Fresh JobEdit is cleared of cached resources before its download is queued.
          job.discardCachedResources(); // remove M3 junk
          networkTransferManager_.addTransfer(new JobDownload(job), NetworkTransferPriority.normal);
          jobToReuse = job;
        }

        newUnfinishedJobs.Add(jobToReuse);
      }
      //-- merge our just downloaded new job list to our current list
      JobEdit oldTopJob = getHighestPrioJob();

      lock (this) {
        //-- consider a country miles - do not destroy existing jobs
        if (newUnfinishedJobs.Count > 0) { // one day you come back and find a an empty joblist ...
          unfinishedJobs_ = newUnfinishedJobs;
        }
      }
      JobEdit newTopUnfinishedJob = getHighestPrioJob();
      // signal job change to GUI
      if (newTopUnfinishedJob != oldTopJob) {
        if (highestPrioJobChanged != null) {
          highestPrioJobChanged(this, System.EventArgs.Empty);
        }
      }
    }

    public bool doesOwnJob (JobEdit job)
    {
      return jobProvider_.doesOwnJob(job.getJobStatus().jobId);
    }

    public void submitJob (JobEdit job, JobUploadFailureDelegate errorCallback)
    {
      // State is set before finishJob so the job counts as edited if the server still assigns it.
      job.setState(JobEdit.State.EditComplete);
      finishJob(job);
      JobUpload jobUpload =
        new JobUpload(job, errorCallback, jobProvider_);
      networkTransferManager_.addTransfer(jobUpload, NetworkTransferPriority.high);

      startPrefetchingIfNecessary();
    }

    public void cancelJob (JobEdit job)
    {
      job.setState(JobEdit.State.DownloadFailed);
      networkTransferManager_.addTransfer(new JobCancelation(job, jobProvider_), NetworkTransferPriority.high);
      finishJob(job);

      startPrefetchingIfNecessary();
    }

    private void finishJob (JobEdit job)
    {
      // Running downloads for this job are cancelled before it is closed.
      stopDownloadsFor(job);
      JobEdit oldTopJob = getHighestPrioJob();

      lock (this) {
        finishedJobs_.Add(job);
        unfinishedJobs_.Remove(job);
        job.close();

        // Wakes the worker out of its sliced sleep so a replacement job is requested at once.
        getMoreJobsAsap_ = true;
      }
      JobEdit newTopUnfinishedJob = getHighestPrioJob();
      // signal job change to GUI
      if (newTopUnfinishedJob != oldTopJob) {
        if (highestPrioJobChanged != null) {
          highestPrioJobChanged(this, System.EventArgs.Empty);
        }
      }
    }

    public void cancelUnfinishedJobsExceptForCurrent (JobEdit currentJob)
    {
      ArrayList jobsToCancel;
      lock (this) {
        // Swaps the list under the lock; the server cancels happen outside it, so slow network
        // calls do not hold the list.
        jobsToCancel = unfinishedJobs_;

        unfinishedJobs_ = new ArrayList();
        if (currentJob != null) { // with no job open, every unfinished job is cancelled
          unfinishedJobs_.Add(currentJob);
        }
        jobsToCancel.Remove(currentJob);
      }

      foreach (JobEdit job in jobsToCancel) {
        job.setState(JobEdit.State.DownloadFailed);
        jobProvider_.cancelJob(job.getJobStatus().jobId);
        stopDownloadsFor(job);
      }

      startPrefetchingIfNecessary();
    }
      
    /// <summary>
    /// returns true if all jobs have been submitted, used for last call
    /// </summary>
    public bool areAllJobUploadsComplete ()
    {
      // Any queued JobUpload, finished or not, counts as outstanding.
      foreach (NetworkTransfer transfer in networkTransferManager_.getTransfers()) {
        if (transfer is JobUpload) {
          return false;
        }
      }
      return true;
    }
      
    /// <summary>
    /// deletes leftover data from last crash
    /// </summary>
    public void deleteOldCachedData ()
    {
      JobEdit.deleteOldCachedData();
    }

    //----------------------------------//----------------------------------//
    //--- helper functions
    //----------------------------------//----------------------------------//
    private void startPrefetchingIfNecessary ()
    {
      lock (this) {
        // At most one prefetch thread; workerThread is cleared only by the thread itself when it
        // ends.
        if (unfinishedJobs_.Count < desiredUnfinishedJobN_
          && workerThread == null)
        {
          workerThread = new Thread(new ThreadStart(jobIdPrefetcherThreadFunc));
          workerThread.Name = "JobID prefetcher";
          workerThread.Priority = ThreadPriority.BelowNormal;
          workerThread.Start();
        }
      }
    }

    private void stopDownloadsFor (JobEdit job)
    {
      // Removes each matching download from the manager before cancelling it.
      ArrayList transfers = networkTransferManager_.getTransfers();
      foreach (NetworkTransfer transfer in transfers) {
        if (transfer is JobDownload) {
          JobDownload jobDownload = (JobDownload)transfer;
          if (jobDownload.getJobEdit() == job) {
            networkTransferManager_.removeTransfer(jobDownload);
            jobDownload.cancel();
          }
        }
      }
    }

    //----------------------------------//----------------------------------//
    // worker thread for the list
    //----------------------------------//----------------------------------//
    // sleeps as long as there is no need to pre-fetch jobs.
    // otherwise, implements intelligent adaptive polling of the webservice to get new job Ids,
    // and initiate GetJobDescriptions() jobs
    private void jobIdPrefetcherThreadFunc ()
    {
      // polling interval from xml, or default
      SleepTimer sleepTimer = new SleepTimer(1000 * pollingIntervalInSeconds_,
        120 * 1000); // poll at least 2 mins

      bool isStatJobMode = Util.areStatJobsEnabled() && Util.isStatJobPollingEnabled();
      LoggingNoRepeat loggingNoRepeat = new LoggingNoRepeat();

      Logging.writeLogLine("job prefetching started");

      //-- main loop, is never exited. is ended by this.workerThread = null when done.
      while (true) {

        //-- check server for new jobs
        try {
          updateNow();
          // works now:
          sleepTimer.signalSuccess();
        }
        catch (Exception ex) {
          loggingNoRepeat.writeLogLine(LogLvl.Event, "Error getting assignments: " + ex.Message, ex.ToString());
          sleepTimer.signalNextFailure();
        }

        //-- sleep, but don't wait forever at once - others need a lock. so do it a bit at a time
        TimeSlicedSleeper sleeper =
          new TimeSlicedSleeper(sleepTimer.getCurrentDuration());
        bool exitLoop = false;

        // Sleeps in 1 s slices so the exit check and the getMoreJobsAsap_ wake-up are seen within
        // about a second.
        do {
          lock (this) {
            // check whether worker-thread should exit, stop prefetch thread to save resources
            if (unfinishedJobs_.Count >= desiredUnfinishedJobN_) {
              // In STAT mode the thread keeps polling even when the list is full, unless downloads
              // are stopped.
              if (!isStatJobMode || desiredUnfinishedJobN_ == 0) {

                loggingNoRepeat.writeLogLine(LogLvl.Event
                  , "successfully prefetched "
                  + unfinishedJobs_.Count + " job" + (unfinishedJobs_.Count == 1 ? "" : "s"), null);
                // Cleared under the same lock startPrefetchingIfNecessary uses, so a new thread
                // can start right after this one returns.
                this.workerThread = null;
                return; // end thread
              }
            }
            exitLoop = getMoreJobsAsap_;
            getMoreJobsAsap_ = false;
          } // lock
        }
        while (sleeper.sleep(1000) && exitLoop == false);
      }
    }

    //----------------------------------//----------------------------------//
    private bool isServerQueueEmpty ()
    {
      return didLogEmptyJobQueueMsg_;
    }

    public string getQueueStatusText ()
    {
      return isServerQueueEmpty() ?
        "job queue is empty, periodically checking server for more jobs ..."
        : "requesting jobs from server ...";
    }

    //----------------------------------//----------------------------------//
    //--- member variables
		//----------------------------------//----------------------------------//
    private Object updateNowMutex_ = new object ();
    //-- setting
    int pollingIntervalInSeconds_ = 30;
		int prefetchJobN_ = 1;

		/// <summary>
		/// jobs that can be edited, are talked to, and such, in proper order
		/// </summary>
		ArrayList finishedJobs_ = new ArrayList();
		ArrayList unfinishedJobs_ = new ArrayList();

    //-- fetching management ---
		bool didLogEmptyJobQueueMsg_ = false;
    bool getMoreJobsAsap_ = false;

    // worker thread
    Thread workerThread;
    private bool wasJobDownloadStarted_ = false;
    private int desiredUnfinishedJobN_ = 0;
    #region NetworkTransferMangement
	//-- async job-provider transfers ---
	private NetworkTransferManager networkTransferManager_;
    #endregion

    // session
    private JobProvider jobProvider_;
    UserCredentials userCredentials_;

    class CompareJobsByReservationTime : IComparer
    {
      public int Compare (Object x, Object y)
      {
        JobEdit jobX = (JobEdit)x;
        JobEdit jobY = (JobEdit)y;

        // Never returns 0, so equal reservation times order by argument position.
        return (jobX.getReservationTime() < jobY.getReservationTime()) ? -1 : 1;
      }
    }

	}
}
