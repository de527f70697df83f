namespace DradeRo
{
  /// <summary>
  /// Summary description for UserCredentials.
  /// </summary>
  public class UserCredentials
  {
    /// <summary>
    /// Holds the id and password exactly as given, with no checks.
    /// </summary>
    public UserCredentials(string id_, string password_)
    {
      id = id_;
      password = password_;
    }

    public string id;
    public string password;
  }
}
