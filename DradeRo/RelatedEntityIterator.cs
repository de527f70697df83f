namespace DradeRo
{
  /// <summary>
  /// Summary description for RelatedEntityIterator.
  /// </summary>
  public interface RelatedEntityIterator 
  {
    /// <summary>
    /// Starts iteration again from the first entity.
    /// </summary>
    void reset();
    RelatedEntityFields nextEntity(); // null when done
  }
}
