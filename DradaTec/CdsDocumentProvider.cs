/*
 * Fetches CDS document sets for a job from the server. setCredentials must run first: it builds
 * the ServerAccess that both getters use to obtain a fresh JobControl for the editing or typing
 * document.
 */
using DradeRo;
using DradaTec;
using AnyModalCds;

namespace DradaTec
{
    /// <summary>
    /// Talks to EvnoRexCds server to get a CDS document.
    /// </summary>
    public class CdsDocumentProvider : DocumentProvider, Plugin
    {
        /// <summary>
        /// Stays null until setCredentials runs, so a getter called earlier throws
        /// NullReferenceException.
        /// </summary>
        private ServerAccess serverAccess_;

        void Plugin.setCredentials(UserCredentials userCredentials)
        {
            serverAccess_ = new ServerAccess(userCredentials);
        }

        CdsDocumentSet DocumentProvider.getEditingDocument(ObjectId jobId)
        {
            JobControl jobControl = serverAccess_.getJobControl();
            return jobControl.getEditingDocument(jobId, null);
        }

        CdsDocumentSet DocumentProvider.getTypingDocument(ObjectId jobId)
        {
            JobControl jobControl = serverAccess_.getJobControl();
            return jobControl.getTypingDocument(jobId, null);
        }
    }
}
