using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Communicator2 {

	/// <summary>
	/// Lists the menu commands, the items with a command id in their Tag as
	/// KeyboardShortcutSerializer saves them, with their shortcuts. The user presses a key
	/// combination and assigns it to the selected command, which takes it from any other command
	/// that had it, or removes the command's shortcut. Changes apply to the menu at once; "Save
	/// toolbar layout and shortcuts" keeps them for the next start.
	/// </summary>
	public class KeyboardShortcutCustomizationForm : Form {
		private ArrayList items_ = new ArrayList();
		private ArrayList names_ = new ArrayList();
		private ListBox commandListBox_ = new ListBox();
		private TextBox keyTextBox_ = new TextBox();
		private Keys keys_ = Keys.None;
		private TypeConverter keysConverter_ = TypeDescriptor.GetConverter(typeof(Keys));

		public KeyboardShortcutCustomizationForm() {
			commandListBox_.SetBounds(8, 8, 424, 260);
			Controls.Add(commandListBox_);
			Label label = new Label();
			label.SetBounds(8, 280, 104, 20);
			label.Text = "Press shortcut:";
			Controls.Add(label);
			keyTextBox_.SetBounds(112, 276, 144, 20);
			keyTextBox_.ReadOnly = true;
			keyTextBox_.KeyDown += new KeyEventHandler(keyTextBox__KeyDown);
			Controls.Add(keyTextBox_);
			UI.ControlUtil.addButton(this, "Assign", 264, 276, 80, DialogResult.None).Click += new EventHandler(assignButton_Click);
			UI.ControlUtil.addButton(this, "Remove", 352, 276, 80, DialogResult.None).Click += new EventHandler(removeButton_Click);
			Button closeButton = UI.ControlUtil.addButton(this, "Close", 352, 308, 80, DialogResult.None);
			closeButton.DialogResult = DialogResult.OK;
			CancelButton = closeButton;
			Text = "Customize Shortcuts";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(440, 340);
		}

		public void addToolStrip(ToolStrip strip) {
			foreach (ToolStripItem item in strip.Items) {
				addItem(item, "");
			}
			updateList();
		}

		private void addItem(ToolStripItem item, string path) {
			ToolStripMenuItem menuItem = item as ToolStripMenuItem;
			if (menuItem == null) {
				return;
			}
			string name = path + menuItem.Text.Replace("&", "");
			if (menuItem.Tag is string) {
				items_.Add(menuItem);
				names_.Add(name);
				commandListBox_.Items.Add(name);
			}
			foreach (ToolStripItem subItem in menuItem.DropDownItems) {
				addItem(subItem, name + " > ");
			}
		}

		/// <summary>
		/// Each line shows the menu path, then the shortcut, e.g. "Format > Bold    Ctrl+B".
		/// </summary>
		private void updateList() {
			for (int i = 0; i != items_.Count; ++i) {
				Keys keys = ((ToolStripMenuItem)items_[i]).ShortcutKeys;
				commandListBox_.Items[i] = names_[i] + (keys == Keys.None ? "" : "    " + keysConverter_.ConvertToString(keys));
			}
		}

		private void keyTextBox__KeyDown(object sender, KeyEventArgs e) {
			keys_ = e.KeyData;
			keyTextBox_.Text = keysConverter_.ConvertToString(keys_);
			e.Handled = e.SuppressKeyPress = true;
		}

		private void assignButton_Click(object sender, EventArgs e) {
			if (commandListBox_.SelectedIndex == -1 || keys_ == Keys.None) {
				return;
			}
			try {
				foreach (ToolStripMenuItem item in items_) {
					if (item.ShortcutKeys == keys_) {
						item.ShortcutKeys = Keys.None;
					}
				}
				((ToolStripMenuItem)items_[commandListBox_.SelectedIndex]).ShortcutKeys = keys_;
			} catch (Exception ex) {
				MessageBox.Show(keyTextBox_.Text + " cannot be a shortcut:\n" + ex.Message);
			}
			updateList();
		}

		private void removeButton_Click(object sender, EventArgs e) {
			if (commandListBox_.SelectedIndex != -1) {
				((ToolStripMenuItem)items_[commandListBox_.SelectedIndex]).ShortcutKeys = Keys.None;
				updateList();
			}
		}
	}
}
