using System.Windows.Forms;
using System.Drawing;
using System;


namespace Communicator2.UI
{
    ///<summary>Collection of GUI-related API functions.</summary>
    internal class ControlUtil
    {
        private static StringFormat genericTextFormat = new StringFormat();

        /// <summary>
        /// Trailing spaces are measured so text ending in spaces gets its full width.
        /// </summary>
        static ControlUtil()
        {
            genericTextFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
        }

        ///<summary>Adds a button with the given text, bounds (height 24) and dialog result to parent.</summary>
        public static Button addButton(Control parent, string text, int x, int y, int width, DialogResult result)
        {
            Button button = new Button();
            button.SetBounds(x, y, width, 24);
            button.Text = text;
            button.DialogResult = result;
            parent.Controls.Add(button);
            return button;
        }

        ///<summary>Return the minimal bounding box that holds this control's contents.</summary>
        public static Size getControlPreferredSize(Control control)
        {
            if (!control.HasChildren)
            {
                Type controlType = control.GetType();
                if (controlType == typeof(Button))
                    return GetButtonPreferredSize(control);
                if (controlType == typeof(System.Windows.Forms.TextBox))
                    return GetTextBoxPreferredSize((System.Windows.Forms.TextBox)control);
                if (controlType == typeof(Label) || controlType == typeof(LinkLabel))
                    return GetLabelPreferredSize(control);
                if (controlType == typeof(CheckBox))
                    return GetCheckBoxPreferredSize(control);
                if (controlType == typeof(RadioButton))
                    return GetCheckBoxPreferredSize(control);
            }

            IControlLayoutInformation layoutInformation = (control as IControlLayoutInformation);
            if (layoutInformation != null)
                return layoutInformation.getPreferredSize();

            throw new System.Exception("cannot determine control's preferred size: " + control.GetType().Name);
        }

        private static Size GetButtonPreferredSize(Control control)
        {
            // A button is never smaller than 75x23.
            return Max(GetSingleLinePreferredSize(control, SystemInformation.Border3DSize.Width + 6, SystemInformation.Border3DSize.Height + 2), new Size(75, 23));
        }

        private static Size GetTextBoxPreferredSize(System.Windows.Forms.TextBox control)
        {
            // Height comes from the text box's own PreferredHeight; only the width is measured.
            return new Size(GetSingleLinePreferredSize(control, SystemInformation.Border3DSize.Width + 6, SystemInformation.Border3DSize.Height).Width, control.PreferredHeight);
        }

        private static Size GetCheckBoxPreferredSize(Control control)
        {
            return GetSingleLinePreferredSize(control, SystemInformation.Border3DSize.Width + 6, SystemInformation.Border3DSize.Height);
        }

        private static Size GetLabelPreferredSize(Control control)
        {
            return GetSingleLinePreferredSize(control, 0, 0);
        }

        /// <summary>
        /// The margins are added on both sides, e.g. widthMargin 8 adds 16 to the width.
        /// int.MaxValue as the width keeps the text on a single line.
        /// </summary>
        private static Size GetSingleLinePreferredSize(Control control, int widthMargin, int heightMargin)
        {
            Size size;
            using (Graphics g = control.CreateGraphics())
            {
                size = System.Drawing.Size.Ceiling(g.MeasureString(control.Text, control.Font, int.MaxValue, genericTextFormat));
            }

            size.Width += widthMargin * 2;
            size.Height += heightMargin * 2;

            return size;
        }

        /// <summary>
        /// Return a new Size whose height and width values are the Max of the corresponding values from 
        /// the 2 input Size parameters.
        /// </summary>
        /// <param name="a">First Size to compare</param>
        /// <param name="b">Second Size to compare</param>
        /// <returns>New Size object representing the maximal extents of the inputs.</returns>
        public static Size Max(Size a, Size b)
        {
            return new System.Drawing.Size(Math.Max(a.Width, b.Width), Math.Max(a.Height, b.Height));
        }

        /// <summary>
        /// Return a new Size whose height and width values are the Min of the corresponding values from 
        /// the 2 input Size parameters.
        /// </summary>
        /// <param name="a">First Size to compare</param>
        /// <param name="b">Second Size to compare</param>
        /// <returns>New Size object representing the minimal extents of the inputs.</returns>
        public static Size Min(Size a, Size b)
        {
            return new System.Drawing.Size(Math.Min(a.Width, b.Width), Math.Min(a.Height, b.Height));
        }

        public static void performLayout(Control control)
        {
            if (control is IControlLayoutInformation)
                ((IControlLayoutInformation)control).myInitLayout();
        }
    }
}
