using System;
using System.Collections;
using System.Configuration;
using AnyModalCds;
using DradeRo;

namespace DradaTec
{
	/**
	* This JobProvider always pertends we have a predetermined list of jobs and they are
	* available (even when they're not.) The first time getAssignments() is called, within the
	* same run of the executable, it will read the field JobProviderFixed.jobIds from the config
	* file, which should be a list of jobIds separated by semicolons, not spaces.
	*/
	public class JobProviderFixed : JobProvider, Plugin
  {
    protected ServerAccess serverAccess;

		void Plugin.setCredentials(UserCredentials credentials)
		{
			serverAccess = new ServerAccess(credentials);
		}
    
    protected ArrayList jobIds;
    private ArrayList processedJobs = new ArrayList();
    /// <summary>
    /// Returns at most jobN assignments, skipping jobs already cancelled or readied for submit in
    /// this run.
    /// </summary>
    public virtual Assignment[] getAssignments(int jobN)
    {
			if (jobIds == null)
			{
        string jobs = ConfigurationSettings.AppSettings["JobProviderFixed.jobIds"];
        // The config key read is JobProviderFixed.jobIds even though the message names another
        // key.
        if (jobs == null) { throw new Exception("config property JobProviderSimple.jobIds is not set"); }
        jobIds = new ArrayList();
        // Entries are split on ';' only, so spaces stay part of the id and an empty entry results
        // from a trailing ';'.
        jobIds.AddRange(jobs.Split(';'));
			}

			ArrayList assignments = new ArrayList();
			foreach(string jobIdString in jobIds)
			{
				if (assignments.Count >= jobN)
				{
					break;
				}
				ObjectId jobId = null;
				// Use jobId lookup for CDS servers 1.30 and later.
				jobId = serverAccess.getJobControl().getJobId(jobIdString);
				// Use hackish parsing for CDS version earlier than 1.30.
				if (jobId == null || jobId.root == null || jobId.extension == null)
				{
					jobId = ObjectIdTools.construct(jobIdString);
				}
				if (!processedJobs.Contains(ObjectIdTools.toString(jobId)))
				{
					JobStatus jobStatus = serverAccess.getJobControl().getStatus(jobId);
					assignments.Add(new Assignment(jobStatus));
				}
			}
			return (Assignment[])assignments.ToArray(typeof(Assignment));
    }
    
    public void cancelJob(ObjectId jobId)
    {
      removeJobFromAssignments(jobId);
    }
    
    public bool doesOwnJob(ObjectId jobId)
    {
    	return true;
    }

    /// <summary>
    /// Marks the job processed so later getAssignments calls no longer return it.
    /// </summary>
    public bool isJobReadyForSubmit(ObjectId jobId)
    {
      removeJobFromAssignments(jobId);
      return true;
    }

		public void logout()
		{
      // noop
		}
		
		public bool shouldBeSerializedNetworkTransfer()
		{
      return false;
		}
    
    private void removeJobFromAssignments(ObjectId jobId)
    {
      processedJobs.Add(ObjectIdTools.toString(jobId));
    }
	}
}
