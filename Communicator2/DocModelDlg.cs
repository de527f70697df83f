using System.Windows.Forms;

namespace Communicator2 {

	/// <summary>
	/// The document model window of the main form. The work type, and with it the document model,
	/// is chosen on the AdtEditor tab (WorkTypeSelector), so nothing opens this window.
	/// </summary>
	public class DocModelDlg : Form {
		public DocModelDlg() {
			Text = "Document Model";
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
