/*
 * Fetches a job's document from the server's job control service, preferring the editing document
 * and falling back to the typing document, and logs how long the fetch took. setCredentials must
 * run first.
 */
using System;
using AnyModalCds;
using DradeRo;

namespace DradaTec {
  public class CdsLiveDocumentProvider : DocumentProvider, Plugin {
    private ServerAccess serverAccess_;
    private int blockingGetEdtitingTimeout_;

    void Plugin.setCredentials(UserCredentials userCredentials) {
      serverAccess_ = new ServerAccess(userCredentials);
			// A non-numeric setting makes Convert.ToInt32 throw, which fails setCredentials.
			if (System.Configuration.ConfigurationSettings.AppSettings["BlockingGetEditingTimeout"]!=null)
			blockingGetEdtitingTimeout_=System.Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["BlockingGetEditingTimeout"]);
    }

    CdsDocumentSet DocumentProvider.getEditingDocument(ObjectId jobId) {
			DateTime before = DateTime.Now;
			Logging.writeLogLine("before getDocument "+before.ToLongTimeString());
			if (System.Configuration.ConfigurationSettings.AppSettings["NewLive"]!=null)
				System.Convert.ToBoolean(System.Configuration.ConfigurationSettings.AppSettings["NewLive"]);
      CdsDocumentSet documentSet=null;
			documentSet=serverAccess_.getJobControl().getEditingDocument(jobId, null);
			// When the server has no editing document, the typing document is used instead. The
			// cast is needed because explicitly implemented interface methods can only be called
			// through the interface.
			if (documentSet == null)
			  documentSet=((DocumentProvider)this).getTypingDocument(jobId);
			Logging.writeLogLine("*TIMING*GotDocument="+DateTime.Now.ToLongTimeString());
			DateTime after = DateTime.Now;
			Logging.writeLogLine("after getDocument "+after.ToLongTimeString());
			// The elapsed time covers the editing request plus any fallback request.
			TimeSpan elapsedspan = after.Subtract(before);
			Logging.writeLogLine("waited for "+elapsedspan.TotalMilliseconds+"ms for document");
      return documentSet;
    }

    CdsDocumentSet DocumentProvider.getTypingDocument(ObjectId jobId) {
      return serverAccess_.getJobControl().getTypingDocument(jobId, null);
    }
  }
}
