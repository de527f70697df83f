using System.Xml;

namespace DradeRo
{
  /// <summary>
  /// Summary description for NormalIterator.
  /// </summary>
  public interface NormalIterator
  {
    void reset();
    /// <summary>
    /// Call reset first; stop when hasNormal returns false.
    /// </summary>
    void nextNormal();
    bool hasNormal();
    string getName();
    XmlNode getNormalNodeForName(string name);
  }
}
