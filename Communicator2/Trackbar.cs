/*
 * Custom-painted slider holding a position from 0 to a maximum. It lies horizontally when at least
 * as wide as tall and vertically otherwise. A left-button press or drag maps the pointer to a
 * position, clamps it, repaints and raises posChanged. setPos and setMax only repaint. Subclasses
 * can draw before the thumb through onBeforePaintThumb and recolour it through thumbColor_.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Communicator2
{
	public class Trackbar : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		public Trackbar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Only a changed value triggers a repaint; the current position is left as it is.
		/// </summary>
		public void setMax(int maximum)
		{
			if( maxPos_ != maximum )
			{
				maxPos_ = maximum;
				this.Invalidate();
			}
		}

		public int getMax()
		{
			return maxPos_;
		}

		/// <summary>
		/// Raises no posChanged, so code setting the position is not notified back.
		/// </summary>
		public void setPos(int pos)
		{
			if( pos_ != pos )
			{
				pos_ = pos;
				this.Invalidate();
			}
		}

		public int getPos()
		{
			return pos_;
		}

		#region " Custom Events "

		/// <summary>
		/// Raised only from mouse input, after the control is invalidated.
		/// </summary>
		public event System.EventHandler posChanged;

		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}






		#region Custom Trackbar

		/// <summary>
		/// Paints a frame over the whole control, then the thumb across its short side inset by
		/// thumbPadding_. A maximum below 1 draws the frame only, which also keeps the division by
		/// maxPos_ from running at zero.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics g = e.Graphics;
			Font f = new Font("Arial",10);
			int fheight = f.Height;
			f.Dispose();

			SolidBrush controlBrush=new SolidBrush(System.Drawing.SystemColors.Control);
			SolidBrush controlLightBrush=new SolidBrush(System.Drawing.SystemColors.ControlLightLight);
			SolidBrush controlDarkDarkBrush=new SolidBrush(System.Drawing.SystemColors.ControlDarkDark);
			SolidBrush thumbBrush=new SolidBrush(this.thumbColor_);
			Rectangle r = new Rectangle(0, 0, this.Width, this.Height);
			drawRect3d( g, r, controlLightBrush, controlBrush, controlDarkDarkBrush, true );

			SolidBrush blackBrush=new SolidBrush(Color.Black);
			// The brushes are released however the painting ends.
			try
			{
				// The hook runs even when the maximum is below 1.
				onBeforePaintThumb( e );
				if( this.maxPos_ < 1 )
					return;

				bool horizontal = Width>=Height;
				if( horizontal )
				{
					// Position maps onto the width as the mouse does, so the maximum is the last pixel;
					// with width 185, pos 50 and max 100 the thumb centre lands at x=92.
					int centerX = (this.Width-1) * this.pos_ / this.maxPos_;

					int thumbLeft = centerX - this.thumbWidth_/2;
					Rectangle thumbRect = new Rectangle( thumbLeft, this.thumbPadding_, thumbWidth_, this.Height-this.thumbPadding_*2 );
					drawRect3d( g, thumbRect, controlDarkDarkBrush, thumbBrush, controlLightBrush, true);
				}
				else
				{
					// Position 0 is at the bottom. Example: height 160, max 100 and pos 25 give
					// centerY 160*75/100 = 120 and a thumb top of 118.
					int centerY = this.Height * (this.maxPos_-this.pos_) / maxPos_;

					int thumbTop = centerY - this.thumbWidth_/2;
					Rectangle thumbRect = new Rectangle( this.thumbPadding_, thumbTop, this.Width-this.thumbPadding_*2, this.thumbWidth_ );
					drawRect3d( g, thumbRect, controlDarkDarkBrush, thumbBrush, controlLightBrush, true);
				}
			}
			finally
			{
				controlBrush.Dispose();
				controlLightBrush.Dispose();
				controlDarkDarkBrush.Dispose();
				thumbBrush.Dispose();
				blackBrush.Dispose();
			}
		}



		/// <summary>
		/// Draws after the frame and before the thumb; empty by default.
		/// </summary>
		virtual protected void onBeforePaintThumb(PaintEventArgs e)
		{
		}



		// helper that draws a 3d rect
		protected void drawRect3d( Graphics graphics, Rectangle thumbRect,
			SolidBrush brushControlDark, SolidBrush brushControl, SolidBrush brushControlLight, bool fill )
		{
			// Top and left edges use the fifth argument and right and bottom the third. The frame
			// passes dark-dark as the fifth argument, giving a sunken look; the thumb passes light
			// there, giving a raised look.
			if( fill )
				graphics.FillRectangle( brushControl, thumbRect.Left+1, thumbRect.Top+1, thumbRect.Width-2, thumbRect.Height-2 );
			graphics.FillRectangle( brushControlLight, thumbRect.Left, thumbRect.Top, thumbRect.Width-1, 1 );
			graphics.FillRectangle( brushControlLight, thumbRect.Left, thumbRect.Top, 1, thumbRect.Height-1 );
			// draw dark border on right and bottom
			graphics.FillRectangle( brushControlDark, thumbRect.Right-1, thumbRect.Top, 1, thumbRect.Height-1 );
			graphics.FillRectangle( brushControlDark, thumbRect.Left, thumbRect.Bottom-1, thumbRect.Width-1, 1 );
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				// Horizontal: x from 0 to Width-1 spans 0 to max; with width 185 and max 100, x=92
				// gives 9200/184 = 50. Vertical: with height 160, y=40 gives 120*100/159 = 75
				// after integer division.
				if( e.Button == MouseButtons.Left )
				{
					int oldPos = this.pos_;
					bool horizontal = Width>=Height;
					if( horizontal )
					{
						// A size of 1 pixel or less would divide by zero, so the position stays
						// unchanged.
						if( Width > 1 )
							this.pos_ = e.X * this.maxPos_ / (Width-1);
					}
					else
					{
						if( Height > 1)
							this.pos_ = (Height-e.Y) * this.maxPos_ / (Height-1);
					}
					// Clamping keeps drags beyond the control's edges within 0 to max.
					pos_ = Math.Max(0, Math.Min(pos_, maxPos_) );
					if( this.pos_ != oldPos )
					{
						this.Invalidate();
						if( posChanged != null )
							posChanged(this, System.EventArgs.Empty);
					}
				}
			}
			catch(Exception ex) { MessageBox.Show("Command failed. Please contact customer support.");
				// Errors are shown to the user and logged instead of escaping the event.
				Logging.writeLogLine(ex); }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A press jumps the thumb straight to the pointer.
			this.OnMouseMove(e);
		}

		#endregion




		#region " Component Designer generated code "

		private void InitializeComponent()
		{
			// 
			// PlaybackSlider
			// 
			this.Name = "PlaybackSlider";
			this.Size = new System.Drawing.Size(184, 160);

		}
		#endregion







		#region " Members "

		int pos_;
		/// <summary>
		/// Defaults: maximum 100, a thumb 4 pixels long along the track, set 2 pixels in from the
		/// edges across it.
		/// </summary>
		int maxPos_=100;
		int thumbWidth_=4;
		int thumbPadding_=2;
		protected Color thumbColor_ = System.Drawing.SystemColors.Control;

		#endregion
	}

}
