/*
 * Supplies a job's audio as a stream that downloads from the server in chunks. setCredentials must
 * run first, because it creates the server access that every later call uses. The download end
 * point is resolved once, on the first getAudio call, and then kept for later calls.
 */
using System;
using System.IO;
using System.Web;
using DradeRo;
using AnyModalCds;

namespace DradaTec {
  public class CdsAudioProvider : AudioProvider, Plugin {
    private ServerAccess serverAccess_;
    private string audioDownloadEndPoint_;

    void Plugin.setCredentials(UserCredentials userCredentials) {
      serverAccess_ = new ServerAccess(userCredentials);
    }

    Stream AudioProvider.getAudio(ObjectId jobId) {
      if (audioDownloadEndPoint_==null) {
				string askServerSetting=System.Configuration.ConfigurationSettings.AppSettings["CdsAudioProvider.getAudioDownloadEndPoint"];
				// A missing setting counts as yes. Any other value skips the server query and
				// falls back to the domain prefix.
				if ((askServerSetting==null) || (askServerSetting=="yes") ) {
					try {
						audioDownloadEndPoint_=serverAccess_.getWorkflowService().getAudioDownloadEndPoint();
					} catch (System.Exception e) {
						// A SOAP fault whose message starts with "No such operation" is logged and
						// falls through to the default end point. Every other error propagates.
						if ((e is System.Web.Services.Protocols.SoapException) && e.Message.StartsWith("No such operation"))
							Logging.writeLogLine("using default audio download end point", e);
						else
							throw e;
          }
				}
      	// Tested again because the query may have been skipped, may have hit the tolerated fault,
      	// or may have returned null.
      	if (audioDownloadEndPoint_==null) // (keep this test distinct from the previous one!!)
        	audioDownloadEndPoint_=serverAccess_.getDomainUrlPrefix();
      }

      return new ReconnectingHttpDownloadStream(getAudioStreamUrl(jobId), serverAccess_.getNetworkCredential());
    }

    ObjectId [] AudioProvider.getAddendums(ObjectId jobId) {
      return null;
    }

    private string getAudioStreamUrl(ObjectId jobId) {
      // The job id is URL-encoded so that it cannot break the query string.
      string url=audioDownloadEndPoint_+"/streaming?jobId="+HttpUtility.UrlEncode(Util.cdsObjectId2string(jobId));
      return url;
    }
  }
}
