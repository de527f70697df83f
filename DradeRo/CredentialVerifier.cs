using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for CredentialVerifier.
  /// </summary>
  public interface CredentialVerifier : Plugin
  {
    // returns null if ok, else error message.
    // Only valid after you've set the credentials.
    string verifyCredentials();
    /// <summary>
    /// Like verifyCredentials, meaningful only after setCredentials.
    /// </summary>
    ObjectId getTranscriberObjectId();
  }
}
