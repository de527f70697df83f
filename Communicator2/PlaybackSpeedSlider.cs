/*
 * Converts between a playback speed and a slider position out of 100, and draws a tick scale
 * beneath the thumb.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Communicator2
{
	/// <summary>
	/// Maps playback speed onto a 0..100 slider in two straight pieces: 0.5x..1x fills 0..50 and
	/// 1x..2x fills 50..100.
	/// </summary>
	public class PlaybackSpeedSlider : Trackbar
	{
		private System.Windows.Forms.ImageList imageList;
		private System.ComponentModel.IContainer components;

		public PlaybackSpeedSlider()
		{
			InitializeComponent();
			// The mapping in setSpeed and getSpeed assumes a maximum of exactly 100.
			setMax(100);
			thumbColor_ = SystemColors.ControlDark;
		}

        public void setSpeed(float speed)
        {
            // map 0.5..1.0..2.0 <-> 0..50..100
            int pos = (int)(speed >= 1 ? 50 + (speed-1) * 50 : (speed - 0.5) * 100);
            setPos(pos);
        }

        public float getSpeed()
        {
            int pos = getPos();
            // Inverse of setSpeed: position 25 gives 0.5 + 0.25 = 0.75, and position 75 gives 1 +
            // 25/50 = 1.5.
            if (pos < 50)
                return 0.5f + (pos / 100f);
            else
                return 1 + (pos - 50) / 50f;
        }

		 
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Draws a baseline with five tick marks at 0, 25, 50, 75 and 100 percent of the width,
        /// before the thumb is painted on top.
        /// </summary>
        protected override void onBeforePaintThumb(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			SolidBrush brush = new SolidBrush(SystemColors.ControlDarkDark);
			Pen pen = new Pen(brush, 1.0f);
			int y = this.Height - 2;
			g.DrawLine(pen, new Point(2, y), new Point(Width - 2, y));
			for (int c = 0; c <= 4; c++)
			{
				// Multiplying before dividing keeps integer precision; with Width 104, tick 2
				// lands at 2 + 100*2/4 = 52.
				int x = 2 + (Width - 4) * c / 4;
				g.DrawLine(pen, new Point(x, y), new Point(x, y-3));
			}
			pen.Dispose();
			brush.Dispose();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PlaybackSpeedSlider));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			
			this.Name = "PlaybackSpeedSlider";
		}
		#endregion
	}
}
