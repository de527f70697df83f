/*
 * Tracks which server jobs this transcriber has been handed and gives back the ones it has not
 * finished. setCredentials must run first, because it creates the ServerAccess and WorkflowService
 * used by every other member. getAssignments records each returned job id in assignedJobs_.
 * cancelJob and isJobReadyForSubmit drop ids from it, and logout rejects whatever is still
 * recorded. The transcriber object id is cached per user id.
 */
using System;
using DradeRo;
using AnyModalCds;
using System.Collections;
using System.Web.Services.Protocols;

namespace DradaTec
{
	/// <summary>
    /// Interfaces with the EvnoRex Server Job Provider to determine what jobs to work on.
	/// </summary>
    public class JobProviderDefault : JobProvider, Plugin
	{
	    /// <summary>
	    /// Starts true and is cleared for the life of this object the first time the server answers
	    /// the role-based call with a "no such operation" fault.
	    /// </summary>
	    private bool serverSupportsAssignmentsWithRole = true;

        private ServerAccess serverAccess;
		private WorkflowService workflowService;
		private string welrevanTranscriberObjectID;
		private string lastUserId;
		/// <summary>
		/// Used as a set of job id strings whose values are always null: jobs handed out and
		/// neither cancelled nor checked for submit.
		/// </summary>
		private Hashtable assignedJobs_ = new Hashtable();

		void Plugin.setCredentials(DradeRo.UserCredentials credentials)
		{
			serverAccess = new ServerAccess(credentials);
			workflowService = serverAccess.getWorkflowService();
		}

	    private string getTranscriberObjectId()
		{
			string userId = serverAccess.getUserId();
			// Refetches when nothing is cached yet or a different user is now logged in, so a user
			// switch never reuses the previous user's id.
			if (welrevanTranscriberObjectID == null || userId != lastUserId)
			{
				welrevanTranscriberObjectID = workflowService.getWelreVanTranscriberObjectID(userId, "");
				lastUserId = userId;
			}
			return welrevanTranscriberObjectID;
		}

        public DradeRo.Assignment[] getAssignments(int jobN)
	    {
            if (serverSupportsAssignmentsWithRole)
            {
                try
                {
                    return getAssignmentsWithRole(jobN);
                }
                catch (SoapException e)
                {
                    // The match is case-insensitive. Any other SOAP fault is rethrown, while this
                    // one falls through so the same call is still answered by
                    // getAssignmentsWithoutRole.
                    if (e.Message.ToLower().StartsWith("no such operation"))
                    {
                        serverSupportsAssignmentsWithRole = false;
                    }
                    else
                    {
                        throw e;
                    }
                }
            }
            return getAssignmentsWithoutRole(jobN);
	    }

        private DradeRo.Assignment[] getAssignmentsWithRole(int jobN)
        {
            // A null reply gives an empty array, unlike getAssignmentsWithoutRole, which returns
            // null for an empty reply.
            WelreVanAssignment[] assignments = workflowService.getAssignmentsWithRole(getTranscriberObjectId(), jobN);
		    ArrayList assignmentsForThisMachine = new ArrayList();
		    if (assignments != null)
		    {
			    foreach (WelreVanAssignment assignment in assignments)
                {
                    string jobId = assignment.SRTSProviderJobID;
                    // Guarded because Hashtable.Add throws on a duplicate key, and the same job
                    // can come back on later polls.
                    if (!assignedJobs_.ContainsKey(jobId))
                    {
                        assignedJobs_.Add(jobId, null);
                    }
                    DradeRo.Assignment transcriberAssignment = new DradeRo.Assignment(Util.getJobStatus(serverAccess, jobId));
                    transcriberAssignment.role = assignment.role;
                    transcriberAssignment.isSTAT = assignment.STAT;
                    assignmentsForThisMachine.Add(transcriberAssignment);
                }
            }
            return (DradeRo.Assignment[])(assignmentsForThisMachine.ToArray(typeof(DradeRo.Assignment)));
        }

        private DradeRo.Assignment[] getAssignmentsWithoutRole(int jobN)
	    {
		    string[] jobIds = null;
		    string assignments = workflowService.getAssignments2(getTranscriberObjectId(), jobN);
            if (assignments == null || assignments.Length == 0)
            {
                return null;
            }

            assignments = assignments.Trim();
            if (assignments.EndsWith(" "))
            {
                assignments = assignments.Substring(0, assignments.Length - 1);
            }
            // The reply is a space-separated id list; for example "j1 j2 " trims to "j1 j2" and
            // splits into two ids.
            jobIds = assignments.Split(' ');
            ArrayList assignmentsForThisMachine = new ArrayList();
            foreach (string jobId in jobIds)
            {
                if (!assignedJobs_.ContainsKey(jobId))
                {
                    assignedJobs_.Add(jobId, null);
                }
                assignmentsForThisMachine.Add(new DradeRo.Assignment(Util.getJobStatus(serverAccess, jobId)));
            }
            return (DradeRo.Assignment[])(assignmentsForThisMachine.ToArray(typeof(DradeRo.Assignment)));
        }

		public void cancelJob(AnyModalCds.ObjectId jobId_)
		{
			string jobId = ObjectIdTools.toString(jobId_);
			Logging.writeLogLine("calling rejectAssignments(" + getTranscriberObjectId() + ", " + jobId + ")");
			workflowService.rejectAssignments(getTranscriberObjectId(), new string[]{jobId});
			// Forgotten only after the reject call returns, so a failing call leaves the id to be
			// rejected again at logout.
			assignedJobs_.Remove(jobId);
		}

		public bool doesOwnJob(AnyModalCds.ObjectId jobId)
		{
			return verifyAssignment(jobId, false);
		}

		public bool isJobReadyForSubmit(AnyModalCds.ObjectId jobId_)
		{
			string jobId = ObjectIdTools.toString(jobId_);
			// Removed before verifying, so the job is not rejected at logout even if verification
			// returns false.
			assignedJobs_.Remove(jobId);
			return verifyAssignment(jobId_, true);
		}

		private bool verifyAssignment(ObjectId jobId_, bool isLastTestBeforeSubmit)
		{
			string jobId = ObjectIdTools.toString(jobId_);
			Logging.writeLogLine("calling verifyAssignment(" + getTranscriberObjectId() + ", " + jobId + ", " + isLastTestBeforeSubmit + ")");
			return workflowService.verifyAssignment(getTranscriberObjectId(), jobId, isLastTestBeforeSubmit);
		}

        public void logout()
		{
			workflowService.logout();
		    // Copies the keys, in Hashtable order, into a string array, the type rejectAssignments
		    // takes.
		    ICollection keys = assignedJobs_.Keys;
		    string[] keyArray = new string[keys.Count];
		    int n = 0;
		    foreach (String key in keys)
		    {
			    keyArray[n] = key;
			    ++n;
		    }
            Logging.writeLogLine("calling final rejectAssignments(" + getTranscriberObjectId() + ", " + arrayToString(keyArray) + ")");
		    workflowService.rejectAssignments(getTranscriberObjectId(), keyArray);
		}

		public bool shouldBeSerializedNetworkTransfer()
		{
			return true;
		}

		/// <summary>
		/// Used only for log text; for example {"a","b"} becomes "[a, b]" and an empty array gives
		/// "[]".
		/// </summary>
		private static string arrayToString(object[] array)
		{
			string result = "[";
			bool first = true;
			foreach (object o in array)
			{
				if (!first)
				{
					result += ", ";
				}
				first = false;
				result += o.ToString();
			}
			return result + "]";
		}
	}
}
