/*
 * Fetches up to a fixed number of job assignments from the job provider as one queued network
 * transfer, passes them to any subscriber of onGetAssignments, and then reports itself complete;
 * JobListPollingServer subscribes its own handler and queues this transfer in serialized mode.
 */
using AnyModalCds;
using DradeRo;

namespace Communicator2
{
  class GetAssignments : NetworkTransfer
  {
    public event GetAssignmentsEventHandler onGetAssignments;
    public delegate void GetAssignmentsEventHandler(DradeRo.Assignment[] assignments);

    //------------------------
    public GetAssignments (AbstractJobList jobList, 
      JobProvider jobProvider, int jobN)
    {
      jobList_ = jobList;
      jobProvider_ = jobProvider;
      jobN_ = jobN;
    }

    //------------------------
    public override void transferSomeMore()
    {
      Logging.writeLogLine("calling getAssignments ...");

      // Runs on the transfer manager's thread; the handler, here
      // JobListPollingServer.onGetAssignments, runs on that same thread.
      Assignment[] assignments = jobProvider_.getAssignments(jobN_);
      
      if (onGetAssignments != null) {
        onGetAssignments(assignments);
      }
      Logging.writeLogLine("finished processing getAssignments results");

      // Set only after the handler returns; an exception leaves the transfer incomplete.
      complete_ = true;
    }

    //------------------------
    public override bool isTransferComplete()
    {
      return complete_;
    }

    //------------------------
    public AbstractJobList getJobList ()
    {
      // JobListPollingServer.updateNow compares this with itself so it does not queue a second
      // request for the same list.
      return jobList_;
    }
      
    //-------------------------------------
    private AbstractJobList jobList_;
    private JobProvider jobProvider_;
    /// <summary>
    /// Fixed at construction, so later changes to the list's desired count do not alter a request
    /// already queued.
    /// </summary>
    private int jobN_;
    private bool complete_ = false;
  }
}
