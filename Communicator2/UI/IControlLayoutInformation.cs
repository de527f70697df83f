using System.Drawing;
using System.Windows.Forms;

namespace Communicator2.UI
{

  /**
   * Some controls, specifically the CodingButton, dynamically create their spew of child buttons, which are
   * not laid out during the initComponent phase, because the control doesnt know about its window yet.  Thus
   * CodingButtonPanel objects need to add additional layout information *after* initComponent, hence this interface.
   */
  public interface IControlLayoutInformation {
    /// <summary>
    /// Layout code reads this size after child buttons exist, so the result may change once
    /// myInitLayout has run.
    /// </summary>
    Size getPreferredSize() ;
    /// <summary>
    /// Called only after initComponent, when the control's window is known.
    /// </summary>
    void myInitLayout();
  }

}
