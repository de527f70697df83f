using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Communicator2
{
	/// <summary>
	/// remembers the windowstate and position in a file for the next start of communicator
	/// </summary>
	class FormScreenLocation
	{
		//-------------------------------------
		/// <summary>
		/// re-open main window at previous location
		/// </summary>
    public static void load(Form form, string locationFileName)
    {
			if (!File.Exists(locationFileName)) {
				return;
			}
			NameValueCollection location = Config.load(locationFileName);
			// Any stored value other than "Maximized", including Minimized, restores as Normal.
			form.WindowState = location.Get("WindowState") == "Maximized" ?
				  FormWindowState.Maximized : FormWindowState.Normal;
			if (form.WindowState != FormWindowState.Maximized) {
				// Stored bounds are read only for a normal window; a missing or non-numeric key
				// makes int.Parse throw.
				int width = int.Parse(location.Get("DesktopBounds.Width"));
				int height = int.Parse(location.Get("DesktopBounds.Height"));

				int x = int.Parse(location.Get("DesktopBounds.X"));
				int y = int.Parse(location.Get("DesktopBounds.Y"));

				//-- secure office wanted window position on next main screen = for small screen res./lost window
				Rectangle mainScreenBounds = Screen.GetBounds(new Point(x, y));

				// Only a position right of the screen found for that point is reset to its
				// top-left corner.
				if (x > mainScreenBounds.X + mainScreenBounds.Width) {
					x = mainScreenBounds.X;
					y = mainScreenBounds.Y;
				}

				form.StartPosition = FormStartPosition.Manual;
				form.DesktopBounds = new Rectangle(x, y, width, height);
			}
		}

		//-------------------------------------
		/// <summary>
		/// store window size and location for next session
		/// </summary>
    public static void save(Form form, string locationFileName)
		{
			NameValueCollection location = new NameValueCollection();
			location.Add("WindowState", form.WindowState.ToString());
      // Forces the window to Normal first, so DesktopBounds below are the restored bounds, not the
      // maximized ones. This changes the live form.
      if (form.WindowState != FormWindowState.Normal) {
        form.WindowState = FormWindowState.Normal;
      }
			location.Add("DesktopBounds.Y", form.DesktopBounds.Y.ToString());
			location.Add("DesktopBounds.X", form.DesktopBounds.X.ToString());
			location.Add("DesktopBounds.Width", form.DesktopBounds.Width.ToString());
			location.Add("DesktopBounds.Height", form.DesktopBounds.Height.ToString());
			
			Config.save(locationFileName, location);
		}
  }
}
