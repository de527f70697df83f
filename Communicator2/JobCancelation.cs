/*
 * Acts as a network transfer step that cancels one job through a JobProvider. The first
 * transferSomeMore call cancels the job by its id, marks the JobEdit as failed and cancelled, and
 * sets the completion flag so that later calls do nothing. onFailTransfer logs the job's external
 * id and job id together with the exception.
 */
using System;

using DradeRo;

using AnyModalCds;

namespace Communicator2
{
	/// <summary>
	/// Summary description for JobCancelation.
	/// </summary>
	public class JobCancelation:NetworkTransfer
	{
		JobEdit jobEdit_;
		JobProvider jobProvider_;
		bool isComplete_ = false;

		public JobCancelation(JobEdit job, JobProvider jobProvider)
		{
			jobEdit_ = job;
			jobProvider_ = jobProvider;
		}

		public JobEdit getJobEdit()
		{
			return jobEdit_;
		}


		public override void transferSomeMore()
		{
			if(isComplete_) return;

			jobProvider_.cancelJob(jobEdit_.getJobStatus().jobId);

			jobEdit_.setState(JobEdit.State.DownloadFailedAndCancelled);
			// Completion is set only after both steps succeed, so an exception from cancelJob
			// leaves the step incomplete.
			isComplete_ = true;
		}

		protected override void onFailTransfer(Exception ex)
		{
			Logging.writeLogLine(LogLvl.Event, "failed cancelling job" + 
				jobEdit_.getJobStatus().externalId, 
				Util.cdsObjectId2string(jobEdit_.getJobStatus().jobId), ex);
		}

		public override bool isTransferComplete()
		{
			return isComplete_;
		}

		public override void pauseTransfer()
		{
		}

		public void cancel() 
		{
		}

	}
}
