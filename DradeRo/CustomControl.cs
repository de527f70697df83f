using System.Xml;
using System.Windows.Forms;
using AnyModalCds;
using AnyModalEditCtrl2Lib;

namespace DradeRo
{
  /// <summary>
  /// Summary description for CustomControl.
  /// </summary>
  public interface CustomControl : Plugin
  {
    // Only valid after you've set the job resources.
    void setCustomControlListener(CustomControlListener listener);
    /// <summary>
    /// Must be called before setCustomControlListener is valid.
    /// </summary>
    void setJobResources(JobResources jobResources);
    /// <summary>
    /// Overload taking an int index instead of an XML document.
    /// </summary>
    void saveInClinicalDocument(int documentX);
    void saveInClinicalDocument(XmlDocument cdaDocument);
  }
}
