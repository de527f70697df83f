namespace DradeRo
{
  /// <summary>
  /// Summary description for Plugin.
  /// </summary>
  public interface Plugin
  {
    /// <summary>
    /// Called before the credential-dependent calls on derived interfaces.
    /// </summary>
    void setCredentials(UserCredentials userCredentials); 
  }
}
