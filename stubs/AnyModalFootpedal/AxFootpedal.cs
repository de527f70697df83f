// Stand-in for the Windows Forms wrapper of the ActiveX footpedal (AxAnyModalFootpedal, the
// AxHost that aximp makes). There is no pedal hardware and no device to choose: a caller presses
// and releases a pedal button with Press and Release, which raise ButtonDown and ButtonUp while
// the pedal is started. The client's Footpedal reads button 0 as rewind, 1 as play, 2 as forward.
using System.Windows.Forms;

namespace AxAnyModalFootpedal
{
	public class AxFootpedal : AxHost {
		private bool started_;

		public event __Footpedal_ButtonDownEventHandler ButtonDown;
		public event __Footpedal_ButtonUpEventHandler ButtonUp;

		public AxFootpedal() : base("00000000-0000-0000-0000-000000000000") {
		}

		public virtual void LoadSettings() {
		}
		public virtual void SaveSettings() {
		}
		public virtual void StartFootpedal() {
			started_ = true;
		}
		public virtual void StopFootpedal() {
			started_ = false;
		}
		public virtual void showSelectionDialog() {
		}
		/// <summary>
		/// "none", as no pedal device is selected.
		/// </summary>
		public virtual string SelectedFootpedalName {
			get { return "none"; }
		}

		public void Press(int button) {
			if(started_ && ButtonDown!=null) {
				ButtonDown(this, new __Footpedal_ButtonDownEvent(button));
			}
		}
		public void Release(int button) {
			if(started_ && ButtonUp!=null) {
				ButtonUp(this, new __Footpedal_ButtonUpEvent(button));
			}
		}
	}

	public class __Footpedal_ButtonDownEvent {
		public int button;

		public __Footpedal_ButtonDownEvent(int button) {
			this.button = button;
		}
	}

	public delegate void __Footpedal_ButtonDownEventHandler(object sender, __Footpedal_ButtonDownEvent e);

	public class __Footpedal_ButtonUpEvent {
		public int button;

		public __Footpedal_ButtonUpEvent(int button) {
			this.button = button;
		}
	}

	public delegate void __Footpedal_ButtonUpEventHandler(object sender, __Footpedal_ButtonUpEvent e);
}
