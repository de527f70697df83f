/*
 * Sends an edited job back to the server through the job-control web service. A set holding
 * exactly one document is saved in place; any other count splits the job into new jobs, one per
 * document, with ids derived from the job's external id. setCredentials must run first, because it
 * creates the server access object that supplies the client.
 */
using AnyModalCds;
using DradeRo;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Diagnostics;

namespace DradaTec
{
  public class CdsDocumentSubmitter : DocumentSubmitter, Plugin
  {
    ServerAccess serverAccess_;
    
    void Plugin.setCredentials(UserCredentials userCredentials)
    {
      serverAccess_ = new ServerAccess(userCredentials);
    }
    
    void DocumentSubmitter.submitDocument(ObjectId jobId, CdsDocumentSet documentSet)
    {
      WSJobControlImplService jobControl = serverAccess_.getJobControl();
      if (documentSet.documents.Length == 1)
      {
				CdsDocument document = documentSet.documents[0];
				Trace.Assert(document != null);
				int saveTimeout = jobControl.Timeout;
				try
				{
					// The job-control client is cached and shared by ServerAccess, so the longer
					// 120000 ms limit is applied only for this call and the previous value is
					// restored in finally, even when the call throws.
					jobControl.Timeout = 120000;
          jobControl.saveEditedDocument(jobId, document);
				}
				finally
				{
					jobControl.Timeout = saveTimeout;
				}        
      }
      else
      {
				Job job = serverAccess_.getJobControl().getJob(jobId);
				int saveTimeout = jobControl.Timeout;
				try
				{
					jobControl.Timeout = 120000;
					jobControl.splitJob(documentSet, generateNewExternalIds(job.externalId, documentSet.documents.Length));
				}
				finally
				{
					jobControl.Timeout = saveTimeout;
				}
      }
    }
    
    string[] generateNewExternalIds(string prefix, int count)
    {
      string[] result = new string[count];
      for (int i = 0; i < count; ++i)
      {
        // For example, prefix "J7" and count 2 give "J7_split1" and "J7_split2"; numbering starts
        // at 1.
        result[i] = prefix + "_split" + (1 + i);
      }
      return result;
    }
  }
}
