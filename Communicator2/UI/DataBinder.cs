using System.Windows.Forms;
using System.Xml;

namespace Communicator2.UI {
  /// <summary>
  /// Each implementation decides which control event triggers the transfer of data to and from the
  /// XML node.
  /// </summary>
  public interface DataBinder {

    /**
     * Binds this control to the data, using the kind of activity triggered by the control.
     * The trigger is the event, e.g. a checkbox being checked or a textbox text being changed; but how to bind the data
     * upon this trigger is up to this function.
     * 
     * @param dataBindingNode A node containing the xml tag(s) that provide data values for this control.  For most controls, the
     *             contents of this node are usually: foo_id_94783, foo_code_shortcut, blah_text, etc.
     */
    void bind(Control control, XmlNode dataBindingNode);

  }
}
