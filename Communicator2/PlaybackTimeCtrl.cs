/*
 * Combines a PlaybackTimeSlider with two labels into a time bar whose public methods take and
 * return milliseconds. Setters pass each value to the slider. For current and maximum time, they
 * also show the value as minutes:seconds in the matching label. When the slider reports a position
 * change, the control raises its own currentTimeChanged event with itself as sender, and listeners
 * read the new value through getCurrentTime.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Communicator2
{
    public class PlaybackTimeCtrl : UserControl
    {
        private PlaybackTimeSlider playbackTimeSlider;
        private Label labelCurrentTime;
        private Label labelMaxTime;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public PlaybackTimeCtrl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Subscribing has to follow InitializeComponent, because playbackTimeSlider is null
            // until that call creates it.
            playbackTimeSlider.posChanged += new EventHandler(playbackTimeSlider_posChanged);
        }

        public void setMaxTime(int t)
        {
            playbackTimeSlider.setMaxTime(t);
            labelMaxTime.Text = formatMilliSecs(t);
        }

        public int getMaxTime()
        {
            return playbackTimeSlider.getMaxTime();
        }

        /// <summary>
        /// Handlers are added and removed under a lock on this control; the raise in
        /// playbackTimeSlider_posChanged reads currentTimeChanged_ without taking that lock.
        /// </summary>
        private EventHandler currentTimeChanged_;
        public event EventHandler currentTimeChanged
        {
            add
            {
                lock (this)
                {
                    currentTimeChanged_ += value;
                }
            }
            remove
            {
                lock (this)
                {
                    currentTimeChanged_ -= value;
                }
            }
        }

        public int getCurrentTime()
        {
            return playbackTimeSlider.getPos();
        }

        public void setCurrentTime(int t)
        {
            playbackTimeSlider.setCurrentTime(t);
            // Only this setter updates the current-time label. Moves that come from the slider
            // raise currentTimeChanged but leave the label text unchanged.
            labelCurrentTime.Text = formatMilliSecs(t);
        }

        public void setDownloadedTime(int t)
        {
            // The downloaded time goes to the slider alone, and no label shows it.
            playbackTimeSlider.setDownloadedTime(t);
        }

        /// <summary>
        /// Minutes are not capped at 60, so 3725000 ms gives 62:05. Seconds are zero-padded to two
        /// digits, and integer division drops any fraction of a second.
        /// </summary>
        private string formatMilliSecs(int ms)
        {
            int remainderSec = (ms / 1000) % 60;
            return
                (ms / 60000).ToString() +
                ":" + (remainderSec < 10 ? "0" : "") + remainderSec;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Fills the whole client area with the system control colour. The base OnPaint is not
            // called, so Paint handlers attached to this control are not raised.
            SolidBrush brush = new SolidBrush(SystemColors.Control);
            Rectangle r = new Rectangle(0, 0, this.Width, this.Height);
            g.FillRectangle(brush, r);
            brush.Dispose();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.playbackTimeSlider = new Communicator2.PlaybackTimeSlider();
            this.labelCurrentTime = new System.Windows.Forms.Label();
            this.labelMaxTime = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // playbackTimeSlider
            // 
            this.playbackTimeSlider.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.playbackTimeSlider.Location = new System.Drawing.Point(0, 2);
            this.playbackTimeSlider.Name = "playbackTimeSlider";
            this.playbackTimeSlider.Size = new System.Drawing.Size(153, 20);
            this.playbackTimeSlider.TabIndex = 0;
            // 
            // labelCurrentTime
            // 
            this.labelCurrentTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelCurrentTime.Location = new System.Drawing.Point(153, 0);
            this.labelCurrentTime.Name = "labelCurrentTime";
            this.labelCurrentTime.Size = new System.Drawing.Size(100, 16);
            this.labelCurrentTime.TabIndex = 1;
            // 
            // labelMaxTime
            // 
            this.labelMaxTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMaxTime.Location = new System.Drawing.Point(153, 12);
            this.labelMaxTime.Name = "labelMaxTime";
            this.labelMaxTime.Size = new System.Drawing.Size(38, 16);
            this.labelMaxTime.TabIndex = 2;
            // 
            // PlaybackTimeCtrl
            // 
            this.Controls.Add(this.playbackTimeSlider);
            this.Controls.Add(this.labelMaxTime);
            this.Controls.Add(this.labelCurrentTime);
            this.Name = "PlaybackTimeCtrl";
            this.Size = new System.Drawing.Size(184, 24);
            this.ResumeLayout(false);
        }
        #endregion

        private void playbackTimeSlider_posChanged(object sender, EventArgs e)
        {
            // The null check skips the call when nothing is subscribed. The sender and args from
            // the slider are replaced by this control and EventArgs.Empty.
            if (currentTimeChanged_ != null)
                currentTimeChanged_(this, EventArgs.Empty);
        }
    }
}
