/*
 * Wraps an ActiveX foot pedal control and reports the pressed state of its rewind, play and
 * forward buttons to a single listener. The constructor wires the button events, loads saved
 * settings and starts the pedal. If wiring or starting fails, the wrapped control is set to null:
 * Start and Stop then do nothing, the name lookup returns "none" and showSelectionDialog throws.
 * Each button event updates the matching flag and passes all three flags to the listener.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Communicator2
{
	/// <summary>
	/// Summary description for Footpedal.
	/// </summary>
	public class Footpedal : System.Windows.Forms.UserControl
	{
		FootpedalListener listener_ = null;
		/// <summary>
		/// This is null when construction failed, and each public method that uses it tests for
		/// that first.
		/// </summary>
		private AxAnyModalFootpedal.AxFootpedal footpedal;
		private bool rewindPressed_;
		private bool playPressed_;
		private bool forwardPressed_;

		public Footpedal()
		{
			// This call is required by the Windows.Forms Designer.
			try
			{
				InitializeComponent();

				footpedal.ButtonDown += new AxAnyModalFootpedal.__Footpedal_ButtonDownEventHandler(footpedal_ButtonDown);
				footpedal.ButtonUp += new AxAnyModalFootpedal.__Footpedal_ButtonUpEventHandler(footpedal_ButtonUp);

				// A failure to load settings is logged, and the pedal is still started.
				try {
					footpedal.LoadSettings();
				}
				catch(Exception x) {
					Logging.writeLogLine(x);
				}

				footpedal.StartFootpedal();
			}
			catch(Exception x) {
				footpedal = null;
				Logging.writeLogLine(x);
			}
		}

		public void showSelectionDialog()
		{
			if(footpedal == null) {
				throw new Exception("The footpedal control is not installed on this machine.\nPlease contact customer support.");
			}
			// The pedal is stopped while the dialog is open and restarted after the choice has
			// been saved.
			footpedal.StopFootpedal();
			footpedal.showSelectionDialog();
			footpedal.SaveSettings();
			footpedal.StartFootpedal();
		}

		public void StartFootpedal() {
			if(footpedal != null) {
				footpedal.StartFootpedal();
			}
		}

		public void StopFootpedal() {
			if(footpedal != null) {
				footpedal.StopFootpedal();
			}
		}

		public string getSelectedFootpedalName() {
            if (footpedal != null) {
                return footpedal.SelectedFootpedalName;
            } else {
                return "none";
            }
		}

		public void addListener(FootpedalListener listener) {
			// Only one listener is supported; a second add throws until the first listener is
			// removed.
			if(listener_ != null) {
				throw new Exception("can only handle 1 footpedal listener");
			}
			listener_ = listener;
		}

		public void removeListener(FootpedalListener listener) {
			// Removing a listener other than the registered one leaves the registration unchanged.
			if(listener_ == listener) {
				listener_ = null;
			}
		}

		public void resetButtonStateToUp() {
			// Clears the flags without notifying the listener, so the next event is reported
			// starting from all buttons up.
			rewindPressed_ = playPressed_ = forwardPressed_ = false;
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Footpedal));
			this.footpedal = new AxAnyModalFootpedal.AxFootpedal();
			((System.ComponentModel.ISupportInitialize)(this.footpedal)).BeginInit();
			this.SuspendLayout();
			// 
			// footpedal
			// 
			this.footpedal.Enabled = true;
			this.footpedal.Location = new System.Drawing.Point(112, 88);
			this.footpedal.Name = "footpedal";
			this.footpedal.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("footpedal.OcxState")));
			this.footpedal.Size = new System.Drawing.Size(402, 143);
			this.footpedal.TabIndex = 0;
			// 
			// Footpedal
			// 
			this.Controls.Add(this.footpedal);
			this.Name = "Footpedal";
			this.Size = new System.Drawing.Size(520, 152);
			((System.ComponentModel.ISupportInitialize)(this.footpedal)).EndInit();
			this.ResumeLayout(false);

		}

		private void footpedal_ButtonDown(object sender, AxAnyModalFootpedal.__Footpedal_ButtonDownEvent e)
		{
			try {
				// The listener is copied to a local first, so a removeListener call between the
				// null check and the call cannot clear it.
				FootpedalListener listener = listener_;
				// With no listener the flags are not updated at all, so presses made in that time
				// are not remembered.
				if(listener == null) return;
				// Buttons 0, 1 and 2 mean rewind, play and forward. Any other number changes no
				// flag, but the listener is still called.
				switch(e.button) {
					case 0: rewindPressed_ = true; break;
					case 1: playPressed_ = true; break;
					case 2: forwardPressed_ = true; break;
				}
				listener.footpedalButtonStateChanged(rewindPressed_, playPressed_, forwardPressed_);
			} catch(Exception x) {
				Logging.writeLogLine(x);
			}
		}

		private void footpedal_ButtonUp(object sender, AxAnyModalFootpedal.__Footpedal_ButtonUpEvent e)
		{
			try {
				FootpedalListener listener = listener_;
				if(listener == null) return;
				switch(e.button) {
					case 0: rewindPressed_ = false; break;
					case 1: playPressed_ = false; break;
					case 2: forwardPressed_ = false; break;
				}
				listener.footpedalButtonStateChanged(rewindPressed_, playPressed_, forwardPressed_);
			} catch(Exception x) {
				Logging.writeLogLine(x);
			}
		}
	}
}
