using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Communicator2 {
	public class PlaybackTimeSlider : Trackbar
	{
		private System.ComponentModel.Container components = null;

		private int downloadedTime_;

		public PlaybackTimeSlider()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		public void setMaxTime(int t)
		{
			setMax( t );
		}

		public int getMaxTime()
		{
			return getMax();
		}

		public void setCurrentTime(int t)
		{
			setPos( t );
		}

		/// <summary>
		/// Repaints only when the value changes.
		/// </summary>
		public void setDownloadedTime( int t )
		{
			if( downloadedTime_ != t )
			{
				downloadedTime_ = t;
				Invalidate();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		#region Component Designer generated code
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint( e );
		}

		protected override void onBeforePaintThumb( PaintEventArgs e )
		{
			Graphics g = e.Graphics;

			int max = getMax();

			// Shade only while part is still missing; max > 0 guards the division below.
			if( downloadedTime_ < max && max > 0 && Enabled )
			{
				SolidBrush sbDown = new SolidBrush( Color.Salmon );

				// Pixel where downloaded audio ends, e.g. width 168, max 1000, downloaded 250
				// gives 168*250/1000 = 42. Multiplying first keeps precision under integer
				// division, in long so that an hour of milliseconds times the width fits.
				int downX = (int)((long)Width * downloadedTime_ / getMax());
				// Fills the not-yet-downloaded span to the right edge, leaving a one-pixel border.
				g.FillRectangle( sbDown, downX, 1, (Width - downX - 1), Height - 2 );
				sbDown.Dispose();
			}

			SolidBrush sbLight = new SolidBrush( SystemColors.ControlLight );
			SolidBrush sbDark = new SolidBrush( SystemColors.ControlDark );
			SolidBrush sbDarkDark = new SolidBrush( SystemColors.ControlDarkDark );

			// Centres a 4-pixel sunken groove vertically, drawn after the shading so it stays on
			// top.
			int y = Height/2 -2;
			Rectangle rectTotal = new Rectangle( 2, y, Width-4, 4 );
			drawRect3d( g, rectTotal, sbLight, sbDark, sbDarkDark, true );
			sbLight.Dispose();
			sbDark.Dispose();
			sbDarkDark.Dispose();
		}

		private void InitializeComponent()
		{
			// 
			// PlaybackTimeSlider
			// 
			this.Name = "PlaybackTimeSlider";
			this.Size = new System.Drawing.Size(168, 32);
		}

		#endregion
	}
}
