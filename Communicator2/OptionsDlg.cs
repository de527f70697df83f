/*
 * Builds the form one row at a time: each addCheckBox or addNumber call reads its stored value
 * from the registry key opened in the constructor, creates a control at the current y_, and files
 * it in controls_ under its registry value name. The public getters and the save in OnClosed find
 * the controls by those same names, so a name is the only link between a row, its getter and its
 * stored value. The footpedal row and the buttons come after the option rows, and the form's
 * height follows from the final y_. The footpedal row is not in controls_ and is never written
 * here; its label shows what footpedal_ reports.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Communicator2 {

	/// <summary>
	/// The user's editing and playback options, kept in the same registry key as the other editor
	/// options (RelatedEntityDlg). They are read when the dialog is created, so MainForm can apply
	/// them without showing it, and written back when the user leaves the dialog with OK. Times
	/// are in milliseconds; a value missing from the registry takes the default given here.
	/// </summary>
	public class OptionsDlg : Form {
		/// <summary>
		/// Opened read-only in the constructor and created or opened for writing in OnClosed, under
		/// HKEY_CURRENT_USER.
		/// </summary>
		private const string registryKeyNameForOptions = "Software\\VB and VBA Program Settings\\AnyModalEditCtrl\\Options";

		private Footpedal footpedal_;
		/// <summary>
		/// Maps each registry value name to its CheckBox or NumericUpDown; OnClosed tells the two
		/// kinds apart by the control's type.
		/// </summary>
		private Hashtable controls_ = new Hashtable();
		private Label footpedalLabel_ = new Label();
		/// <summary>
		/// Top of the next row: each option row adds 26 and the footpedal row 40.
		/// </summary>
		private int y_ = 8;

		public OptionsDlg(Footpedal footpedal) {
			footpedal_ = footpedal;
			// Null when the key does not exist yet, as before the first save; every add call then
			// takes its default.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKeyNameForOptions);
			try {
				addCheckBox(key, "ShowPlaybackHighlighter", "Show playback highlighter", true);
				addCheckBox(key, "AutoAttachHighlighter", "Attach cursor to highlighter when playback starts", false);
				addCheckBox(key, "CheckSpellingDuringTyping", "Check spelling during typing", true);
				addCheckBox(key, "ForceSpellingCheck", "Force spelling check before submitting", true);
				addCheckBox(key, "IgnoreRecognizedCCs", "Ignore recognized CCs", false);
				addCheckBox(key, "SilentFootpedalRewind", "Silent footpedal rewind and forward", false);
				addNumber(key, "ConfidenceThreshold", "Confidence threshold", 0, 100, 50);
				addNumber(key, "FontSize", "Font size", 6, 72, 10);
				addNumber(key, "RewindAndForwardTime", "Rewind and forward step (ms)", 0, 60000, 500);
				addNumber(key, "AutoRewindTime", "Rewind when playback starts (ms)", 0, 60000, 1000);
				addNumber(key, "ForwardAndRewindSpeed", "Footpedal rewind and forward speed", 1, 20, 5);
			} finally {
				if (key != null) {
					key.Close();
				}
			}

			// With the six check boxes and five numbers, y_ is 8 + 11 * 26 = 294 here, so the
			// footpedal row sits at 294.
			footpedalLabel_.SetBounds(8, y_ + 4, 250, 20);
			footpedalLabel_.Text = "Footpedal: " + footpedal_.getSelectedFootpedalName();
			Controls.Add(footpedalLabel_);
			Button selectButton = UI.ControlUtil.addButton(this, "Select...", 262, y_, 80, DialogResult.None);
			selectButton.Click += new EventHandler(selectButton_Click);
			y_ += 40;
			AcceptButton = UI.ControlUtil.addButton(this, "OK", 182, y_, 80, DialogResult.OK);
			CancelButton = UI.ControlUtil.addButton(this, "Cancel", 262, y_, 80, DialogResult.Cancel);

			Text = "Options";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			// 294 + 40 puts the buttons at 334, so the client area is 366 high.
			ClientSize = new Size(350, y_ + 32);
		}

		/// <summary>
		/// These read the controls, not the registry, so they give the loaded or default values
		/// until the user changes a control.
		/// </summary>
		public bool getShowPlaybackHighlighter() { return getBool("ShowPlaybackHighlighter"); }
		public bool getAutoAttachHighlighter() { return getBool("AutoAttachHighlighter"); }
		public bool getCheckSpellingDuringTyping() { return getBool("CheckSpellingDuringTyping"); }
		public bool getForceSpellingCheck() { return getBool("ForceSpellingCheck"); }
		public bool getIgnoreRecognizedCCs() { return getBool("IgnoreRecognizedCCs"); }
		public bool getSilentFootpedalRewind() { return getBool("SilentFootpedalRewind"); }
		public int getConfidenceThreshold() { return getInt("ConfidenceThreshold"); }
		public int getFontSize() { return getInt("FontSize"); }
		public int getRewindAndForwardTime() { return getInt("RewindAndForwardTime"); }
		public int getAutoRewindTime() { return getInt("AutoRewindTime"); }
		public int getForwardAndRewindSpeed() { return getInt("ForwardAndRewindSpeed"); }

		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			// Only OK saves; Cancel or closing the window leaves the registry as it was.
			if (DialogResult != DialogResult.OK) {
				return;
			}
			RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKeyNameForOptions);
			try {
				foreach (DictionaryEntry entry in controls_) {
					// A check box is saved as bool.ToString, "True" or "False", which
					// bool.TryParse in addCheckBox reads back; a number is saved as its decimal
					// digits.
					object value = entry.Value is CheckBox ? (object)((CheckBox)entry.Value).Checked : (object)getInt((string)entry.Key);
					key.SetValue((string)entry.Key, value.ToString());
				}
			} finally {
				key.Close();
			}
		}

		private bool getBool(string name) {
			return ((CheckBox)controls_[name]).Checked;
		}

		private int getInt(string name) {
			// The name must be one given to addNumber; a check box name fails the cast and an
			// unknown name gives null.
			return (int)((NumericUpDown)controls_[name]).Value;
		}

		/// <summary>
		/// A stored value that does not parse counts as missing.
		/// </summary>
		private void addCheckBox(RegistryKey key, string name, string text, bool defaultValue) {
			CheckBox checkBox = new CheckBox();
			checkBox.SetBounds(8, y_, 334, 20);
			checkBox.Text = text;
			bool value;
			// GetValue as string is null for a missing value or one stored as another registry
			// type, such as a DWORD, so both fall back to the default.
			checkBox.Checked = key != null && bool.TryParse(key.GetValue(name) as string, out value) ? value : defaultValue;
			add(name, checkBox);
		}

		private void addNumber(RegistryKey key, string name, string text, int min, int max, int defaultValue) {
			Label label = new Label();
			label.SetBounds(8, y_ + 2, 250, 20);
			label.Text = text;
			Controls.Add(label);
			NumericUpDown number = new NumericUpDown();
			number.SetBounds(262, y_, 80, 20);
			// Minimum and Maximum are set before Value because NumericUpDown checks Value against
			// them.
			number.Minimum = min;
			number.Maximum = max;
			int value;
			number.Value = key != null && int.TryParse(key.GetValue(name) as string, out value) ? value : defaultValue;
			add(name, number);
		}

		private void add(string name, Control control) {
			controls_[name] = control;
			Controls.Add(control);
			// Every option row is 26 high whatever its control, so label rows and check box rows
			// line up the same.
			y_ += 26;
		}

		private void selectButton_Click(object sender, EventArgs e) {
			try {
				// An error from the selection dialog is shown and logged, and the label keeps the
				// previous name because the update after it is skipped.
				footpedal_.showSelectionDialog();
				footpedalLabel_.Text = "Footpedal: " + footpedal_.getSelectedFootpedalName();
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
				Logging.writeLogLine(ex);
			}
		}
	}
}
