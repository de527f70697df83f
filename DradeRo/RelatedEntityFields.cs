/*
 * Holds a related entity's name parts, address and object id, and joins the names for display.
 */
namespace DradeRo
{
  /// <summary>
  /// Summary description for RelatedEntityFields.
  /// </summary>
  public class RelatedEntityFields
  {
    public string First { get { return first_; } set { first_ = value; } }
    public string Last { get { return last_; } set { last_ = value; } } 
    public string Suffix { get { return suffix_; } set { suffix_ = value; } }
    public string address, objectId;

    public string getFlatName()
    {
      // First "Ann", Last "Lee", Suffix "MD" gives "Ann Lee, MD"; the space appears only when both
      // names are non-empty.
      return First + (First.Length > 0 && Last.Length > 0 ? " " : "") + Last + (Suffix.Length > 0 ? ", " + Suffix : "");
    }

    private string first_, last_, suffix_;
  }
}
