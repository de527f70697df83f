/*
 * A trackbar that draws nine evenly spaced tick marks across its vertical centre before the thumb
 * is painted, in a dark system colour.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel;

namespace Communicator2
{
	/// <summary>
	/// paint a slider which range is volume 0-100 and the thumbvalue is in steps of 12.5
	/// </summary>
    public class VolumeSlider : Trackbar
	{
		public VolumeSlider()
		{
			InitializeComponent();
			thumbColor_ = SystemColors.ControlDark;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void onBeforePaintThumb(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			SolidBrush brushGray =
				new SolidBrush(SystemColors.ControlDarkDark);
			Pen penGray = new Pen(brushGray, 1);


			int markY = Height / 2;

			for (int x = 0; x <= 8 ; ++x) {
				// Spreads marks from x=2 to Width-2; for Width 100 they fall at 2, 14, 26 and so
				// on up to 98.
				int markX = 2 + (Width - 4) * x / 8;

				g.DrawLine(penGray, new Point(markX, markY-2), new Point(markX, markY+2));
			}
			// Pen and brush are created on every paint, so they are released here each time.
			penGray.Dispose();
			brushGray.Dispose();
		}


		/// <summary>
		/// Builds the component container and loads a 16x16 image list from the resource entry
		/// named for imageList1.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VolumeSlider));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			// 
			// imageList1
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// VolumeSlider
			// 
			this.Name = "VolumeSlider";
		}

		private System.Windows.Forms.ImageList imageList;
		private System.ComponentModel.IContainer components;
	}
}
