using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DradeRo;

namespace Communicator2 {

	/// <summary>
	/// Lets the user pick one of the job's normals (text templates) by name. The names come from
	/// the job's normal iterator; the chosen normal's "normal" element is read only when asked for.
	/// </summary>
	public class NormalDlg : Form {
		private NormalIterator normalIterator_;
		private ListBox normalListBox_ = new ListBox();

		public NormalDlg() {
			normalListBox_.SetBounds(8, 8, 344, 238);
			normalListBox_.DoubleClick += new EventHandler(normalListBox__DoubleClick);
			Controls.Add(normalListBox_);
			AcceptButton = UI.ControlUtil.addButton(this, "OK", 8, 256, 168, DialogResult.OK);
			CancelButton = UI.ControlUtil.addButton(this, "Cancel", 184, 256, 168, DialogResult.Cancel);
			Text = "Insert Normal";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 285);
		}

		public void setNormalIterator(NormalIterator it) {
			normalIterator_ = it;
		}

		/// <summary>
		/// Without an iterator, as before any job is loaded, the list is empty.
		/// </summary>
		public void refreshNormalList() {
			normalListBox_.Items.Clear();
			if (normalIterator_ == null) {
				return;
			}
			for (normalIterator_.reset(); normalIterator_.hasNormal(); normalIterator_.nextNormal()) {
				normalListBox_.Items.Add(normalIterator_.getName());
			}
			if (normalListBox_.Items.Count > 0) {
				normalListBox_.SelectedIndex = 0;
			}
		}

		public XmlNode getSelectedNormal() {
			if (normalListBox_.SelectedItem == null) {
				throw new Exception("no normal selected");
			}
			return normalIterator_.getNormalNodeForName((string)normalListBox_.SelectedItem);
		}

		private void normalListBox__DoubleClick(object sender, EventArgs e) {
			DialogResult = DialogResult.OK;
		}
	}
}
