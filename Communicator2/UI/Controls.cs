/*
 * Windows Forms subclasses that report a preferred size and set up their layout through
 * IControlLayoutInformation. The group box stretches each child over its inner area and sizes
 * itself around its largest child; the text box derives its height from a line count.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Communicator2.UI
{
  public class GroupBox : System.Windows.Forms.GroupBox, IControlLayoutInformation
  {
    private const int innerPadding = 6;
		
    //-----
    public GroupBox()
    {}
		
    #region IControlLayoutInformation overrides
    //-----
    void IControlLayoutInformation.myInitLayout()
    {
      foreach (Control control in this.Controls) {
        control.SuspendLayout();
        // Every child gets the same inset rectangle and all four anchors, so children overlap and
        // resize with the box.
        control.Location = new Point(this.DisplayRectangle.X + innerPadding, this.DisplayRectangle.Y + innerPadding);
        control.Size     = new Size(this.DisplayRectangle.Width - 2 * innerPadding, this.DisplayRectangle.Height - 2 * innerPadding);
        control.Anchor   = AnchorStyles.Left |AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
        control.ResumeLayout();
      }
      base.InitLayout();
    }

    //-----
    Size IControlLayoutInformation.getPreferredSize()
    {
      Size maxControlSize = new Size(0, 0);
      foreach (Control control in this.Controls)
      {
        maxControlSize = ControlUtil.Max(maxControlSize, ControlUtil.getControlPreferredSize(control));
      }
      // The largest child plus padding on both sides plus the frame (outer size minus display
      // area); a 100x20 child gives 112x32 plus the frame.
      return new Size(maxControlSize.Width  +  2 * innerPadding + this.Width - this.DisplayRectangle.Width,
                      maxControlSize.Height +  2 * innerPadding + this.Height - this.DisplayRectangle.Height);
    }
    #endregion
  }

  public class TextBox : System.Windows.Forms.TextBox, IControlLayoutInformation
  {
    public TextBox()
    {}
    public int Lines
    {
      get {return lineN;}
      // More than one line turns Multiline on; one or fewer turns it off.
      set {lineN = value;
            this.Multiline = lineN > 1;
          }
    }
    Size IControlLayoutInformation.getPreferredSize()
    {
      // Equals lineN times PreferredHeight, so 3 lines at 20 px give 60; width 1 leaves the width
      // to the layout.
      return new Size(1, this.PreferredHeight + (lineN - 1) * this.PreferredHeight);
    }
    void IControlLayoutInformation.myInitLayout()
    {}
    private int lineN = 1;
  }
}
