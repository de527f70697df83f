using System.Xml;
using System.Windows.Forms;
using EvnoRexCds;
using EvnoRexEditCtrl2Lib;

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
