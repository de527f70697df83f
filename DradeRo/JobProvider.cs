using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for JobProvider.
  /// </summary>
  public interface JobProvider : Plugin
  {
    /// <summary>
    /// The meaning of jobN is not defined here.
    /// </summary>
    Assignment[] getAssignments(int jobN);
    bool doesOwnJob(ObjectId jobId); // valic after you've set user credentials
    bool isJobReadyForSubmit(ObjectId jobId); // valic after you've set user credentials
    void cancelJob(ObjectId jobId);
    void logout(); // delete the token, etc.
    /// <summary>
    /// When true, network reads and writes must not run in several threads at once.
    /// </summary>
    bool shouldBeSerializedNetworkTransfer(); // true for P3 source provider, false if we can read/write network in multiple threads.  Returned results are only valid after you've done setCredentials().
  }
}
