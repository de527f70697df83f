/*
 * Sends one edited job to the backend as a network transfer, checking once whether the user may
 * still submit it. On its first call transferSomeMore asks the job provider whether the job is
 * ready for submit; if not, it discards the job and reports through the failure callback,
 * otherwise it submits the final edited document set and marks the job Submitted. Either path then
 * marks the transfer complete. Exceptions from submission are left to the caller, and
 * onFailTransfer logs them, sets SubmitFailed and passes them to the callback.
 */
using System;
using DradeRo;

namespace Communicator2
{
  /// <summary>
	/// send job to a backend. throw various exceptions on errors.
	/// </summary>
  public class JobUpload : NetworkTransfer
  {
    //-------------------------------------
    public JobUpload (JobEdit job, JobUploadFailureDelegate failureCallback,
      JobProvider jobProvider)
    {
      job_ = job;
      failureCallback_ = failureCallback;
      jobProvider_ = jobProvider;
    }

    //-------------------------------------
    public override void transferSomeMore()
    {
      if (!didAlrdyCallVerifyAssignment_) { // last job reservation time may not match better anymore

        if (jobProvider_ != null) {
          // With no job provider, ownership is never checked and the job goes straight to
          // submission.
          userLostOwnership_ = !jobProvider_.isJobReadyForSubmit(job_.getJobStatus().jobId);
        }
        // Set before acting on the result, so a later call after a failed submit skips the
        // ownership check and keeps the first answer.
        didAlrdyCallVerifyAssignment_ = true;
        if (userLostOwnership_) {
          job_.setState(JobEdit.State.Discarded);
          Logging.writeLogLine(LogLvl.Event,
            "discarding edited job " + job_.getJobStatus().externalId + " because user lost ownership"
              , Util.cdsObjectId2string(job_.getJobStatus().jobId));
              if (failureCallback_ != null) {
                failureCallback_(job_, new Exception("User lost ownership"));
              }
        }
      }
      if (!userLostOwnership_) {
        job_.setState(JobEdit.State.Submitting);
        // this may might throw exception, but let the caller handle that:
        DradeRo.DocumentSubmitter documentSubmitter =
          PluginCache.getSingleton().getDocumentSubmitter();
        documentSubmitter.submitDocument(job_.getJobStatus().jobId, job_.getFinalEditedDocumentSet()); // takes document set
          job_.setState(JobEdit.State.Submitted);
        Logging.writeLogLine(LogLvl.Event,
          "completed submitting job " + job_.getJobStatus().externalId
            , Util.cdsObjectId2string(job_.getJobStatus().jobId));
        }
        
        // Reached on both paths, so a discarded job also ends the transfer; if submitDocument
        // throws, this line is skipped and the transfer stays incomplete.
        isComplete_ = true;
      }

      protected override void onFailTransfer(Exception ex)
      {
        Logging.writeLogLine(LogLvl.Event,
          "failed submitting job" + job_.getJobStatus().externalId
            , Util.cdsObjectId2string(job_.getJobStatus().jobId), ex);
        job_.setState(JobEdit.State.SubmitFailed);
        if (failureCallback_ != null) {
          failureCallback_(job_, ex);
        }
      }

      //-------------------------------------
      public override bool isTransferComplete()
      {
        return isComplete_;
      }

      //-------------------------------------
      private JobEdit job_;
      private bool isComplete_ = false;
      
      private bool didAlrdyCallVerifyAssignment_ = false;
      private bool userLostOwnership_ = false;
      private JobUploadFailureDelegate failureCallback_ = null;

      private JobProvider jobProvider_;
    }
}
