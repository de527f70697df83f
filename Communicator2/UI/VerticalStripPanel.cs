using System;
using System.Drawing;
using System.Windows.Forms;


namespace Communicator2.UI
{
	/// <summary>
	/// Summary description for VerticalStripPanel.
	/// </summary>
	public class VerticalStripPanel : Panel, IControlLayoutInformation
	{
		const int padding = 2;

		public VerticalStripPanel()
		{
		}

	    void IControlLayoutInformation.myInitLayout() {
			// Children are stacked top to bottom at their preferred heights, 2 pixels apart and
			// inset 2 pixels from the edges, stretched to the panel width.
			int y = padding;
			int controlCount = Controls.Count;
			// iterate through all controls and size them head to toe
			for (int i = 0; i != controlCount; ++i) {
				Control ctrl = Controls[i];
				Size preferredSize = ControlUtil.getControlPreferredSize(ctrl);
				// horzitontal stretch
				ctrl.SuspendLayout();
				ctrl.Location = new Point(padding, y);
				ctrl.Width = Width - 2 * padding;
				ctrl.Height = preferredSize.Height;
				ctrl.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
				ctrl.ResumeLayout();
                
				y += preferredSize.Height + padding;
			}
			InitLayout();
	    }

	    System.Drawing.Size IControlLayoutInformation.getPreferredSize()
	    {
	        Size preferredSize = new Size(4,4);
		    foreach(Control ctrl in Controls) {
				Size childSize = ControlUtil.getControlPreferredSize(ctrl);
				// The width is the widest child plus the insets on both sides; the height adds each
				// child plus padding to the 4 pixel base.
				preferredSize = new Size(Math.Max(childSize.Width + 2 * padding, preferredSize.Width), padding + childSize.Height + preferredSize.Height);
			}
	        return preferredSize;
	    }
	}
}
