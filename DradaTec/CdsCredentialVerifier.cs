/*
 * Checks a user's server credentials and looks up the transcriber's object id, both through a
 * ServerAccess built from the credentials. setCredentials must run before the other two methods,
 * because both use the ServerAccess it stores. verifyCredentials returns null on success and
 * otherwise a message for the user.
 */
using System;
using System.Net;
using DradeRo;
using AnyModalCds;

namespace DradaTec
{
	public class CdsCredentialVerifier : CredentialVerifier, Plugin {
		void Plugin.setCredentials(UserCredentials userCredentials) {
			serverAccess_ = new ServerAccess(userCredentials);
		}
		
		string CredentialVerifier.verifyCredentials() {
			try {
				// A cheap getServiceVersion call serves as the probe: if it returns, the
				// credentials are taken as good, and any exception becomes a message.
				serverAccess_.getJobControl().getServiceVersion();
				return null;
			} catch (Exception ex) {
				// Name resolution failures and protocol errors, such as an HTTP rejection of the
				// login, get their own messages; any other web status is appended to a generic
				// one.
				if (ex is WebException) {
					WebException webEx = (WebException)ex;
					Logging.writeLogLine("ServerAccessConfigDialog credential check failed ["+webEx.Status+"]: "+ex);
					if (webEx.Status == WebExceptionStatus.NameResolutionFailure) {
						return "Server not found.\nYou may have lost network connection,\nor typed the wrong server name";
					}
					if (webEx.Status == WebExceptionStatus.ProtocolError) {
						return "Wrong login or password or domain.";
					}
					return "Connection problem\n"+webEx.Status;
				}
				Logging.writeLogLine("ServerAccessConfigDialog credential check failed: "+ex);
				return "Failed to connect to server.";
			}
		}

		ObjectId CredentialVerifier.getTranscriberObjectId() {
			string userName = serverAccess_.getUserId();
			// The lookup runs at most once per instance, and a failed call caches null, which is
			// not retried.
			if (!didCacheTranscriberObjectId) {
				try {
					welrevanTranscriberObjectID = serverAccess_.getWorkflowService().getWelreVanTranscriberObjectID(userName, "");
				} catch (Exception ex) {
					Logging.writeLogLine("cannot getTranscriberObjectId from Workflow:", ex);

					welrevanTranscriberObjectID = null;
				}
				didCacheTranscriberObjectId = true;
			}

			return ObjectIdTools.construct(welrevanTranscriberObjectID);
		}
		
		private string welrevanTranscriberObjectID;
		private bool didCacheTranscriberObjectId = false;

		ServerAccess serverAccess_;
	}
}
