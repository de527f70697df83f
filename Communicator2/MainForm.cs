/*
 * Runs the main editor window around the hosted ActiveX editor control, whose COM interface
 * cdsEditCtrl and audio player audioPlayer are taken from it right after InitializeComponent and
 * then used by nearly every method. Clicks on toolbar and menu items reach execUICommand, which
 * compares the item's Tag string with each command key in turn. loadJob puts a job's document set
 * into the editor as one XML string, with several documents wrapped under a CDASET root, then lays
 * any encrypted autosave snapshot over it, replays audio streaming events that fired earlier and
 * starts autosave. getCdaXml and saveCurrentJob read the edited documents back out and tag their
 * last log entry. A one-second timer keeps the time control, the downloaded mark and the play and
 * stop buttons in step with the player, and currentEditJob is the state most handlers test first.
 */
namespace Communicator2 {
	using DradeRo;
	using Communicator2.Adt;
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Configuration;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;
	using AnyModalEditCtrl2Lib;
	using AnyModalCds;
	using Microsoft.VisualBasic.Devices;

	/// <summary>
	/// Main editor window. It hosts the ActiveX document editor, sends every menu and toolbar
	/// command through its Tag, plays and streams job audio, and reacts to footpedal and custom
	/// control events.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form, FootpedalListener, DradeRo.CustomControlListener {
		/// <summary>
		/// Construction order matters: the editor control exists only after InitializeComponent,
		/// cdsEditCtrl and audioPlayer must be read from it before TabManager and the sliders use
		/// them, and the sliders subscribe only after their first values are set.
		/// </summary>
		public MainForm(DradeRo.UserCredentials userCredentials) {
			try {
				// A failure to restore the window position is only logged. The form still opens.
				loadScreenLocation();
			} catch (Exception e) {
				Logging.writeLogLine(e);
			}

			// This runs before InitializeComponent, which creates the editor's ActiveX control.
			Util.tryRegsvr32AnyModalEditCtrl2();

			// Creates the designer controls, including the placeholder labels toolStripTime,
			// toolStripSpeed and toolStripVolume that are replaced below by their Name keys.
			InitializeComponent();

			// Each custom control gets its size before replaceToolStripControl, which keeps the
			// size it was given.
			volumeSlider = new VolumeSlider();
			volumeSlider.Size = new System.Drawing.Size(50, 21);
			replaceToolStripControl("toolStripVolume", volumeSlider);

			playbackSpeedSlider = new PlaybackSpeedSlider();
			playbackSpeedSlider.Size = new System.Drawing.Size(50, 21);
			replaceToolStripControl("toolStripSpeed", playbackSpeedSlider);

			playbackTimeCtrl = new PlaybackTimeCtrl();
			playbackTimeCtrl.Size = new System.Drawing.Size(150, 24);
			replaceToolStripControl("toolStripTime", playbackTimeCtrl);

			// all commands from the UI...
			foreach(ToolStripItem item in mainToolStrip.Items) {
				// Every toolbar item goes through execUICommand. Items without a Tag are ignored
				// there.
				item.Click += new System.EventHandler(execUICommand);
			}

			// Menu items are walked recursively, so nested entries such as the table Insert and
			// Delete items also reach execUICommand; each top-level item of the menu strip is cast
			// to ToolStripMenuItem.
			foreach(ToolStripMenuItem menuItem in mainMenuStrip.Items) {
				attachClickHandlerRecursive(menuItem);
			}

			// A right click on either the toolbar or the menu bar opens the same context menu,
			// whose single item opens the shortcut customization dialog.
			this.mainToolStrip.ContextMenuStrip = contextMenuStripForMainMenu;
			this.mainMenuStrip.ContextMenuStrip = contextMenuStripForMainMenu;

			// This item belongs to the context menu, not to mainMenuStrip, and has no Tag, so it
			// gets its own handler instead of execUICommand.
			toolStripMenuItemCustomizeShortcuts.Click += new EventHandler(toolStripMenuItemCustomizeShortcuts_Click);

			// Kept only for getUserCredentials; TabManager receives the constructor argument
			// itself.
			this.userCredentials_ = userCredentials;

			// Only the exact value "yes" enables this. A missing key or any other value disables
			// it. The same rule holds for the other yes/no settings read below.
			setSplitJobsEnabled(ConfigurationSettings.AppSettings["EnableSplitJobs"] != null && ConfigurationSettings.AppSettings["EnableSplitJobs"] == "yes");
			// The designer gives this item no shortcut, so Ctrl+Backspace is assigned here; its
			// Tag DeleteLeftWord routes it to DeleteLeftWord on the visible selection.
			this.deleteLeftWordToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Back;	
		
			// Shortcuts saved in keyboardShortcuts.dat beside the exe replace the designer ones; a
			// missing file is skipped, and a read failure is only logged so the form still opens.
			try {
				loadUiLayout();
			} catch (Exception exception) {
				Logging.writeLogLine(exception);
			}

			// cdsEditCtrl is the COM interface of the hosted control cdsEditCtrl_. Later code uses
			// both.
			cdsEditCtrl = (AnyModalEditCtrl2Lib.ICdsEditorCtrl)cdsEditCtrl_.GetOcx();
			// The player is shared by all playback code and must be set before the volume slider
			// reads its PlaybackVolume below.
			audioPlayer = cdsEditCtrl.GetAudioPlayer();

			cdsEditCtrl.DisableDefaultEditKeyHandler = false;

			// TabManager receives the right panel of the split container, the View menu, the
			// editor interface, the credentials and this form.
			tabManager_ = new TabManager(splitContainer.Panel2, viewToolStripMenuItem, cdsEditCtrl, userCredentials, this);
			// Each tab that gains focus is logged into the document through tab_Enter while a job
			// is loaded.
			tabManager_.enterTab += new System.EventHandler(this.tab_Enter);

			// The editor stays hidden until loadJob calls showEditorAndTabs for a job that loaded.
			hideEditorAndTabs();

			// The TabManager was created without tabs, so the editor is moved out of the split
			// container straight into the content panel, and the split container is dropped.
			// hideEditorAndTabs and showEditorAndTabs use the same tab count test to show or hide
			// the editor directly.
			if(tabManager_.getTabN()==0) {
				toolStripContainer1.SuspendLayout();
				splitContainer.Panel1.Controls.Remove(cdsEditCtrl_);
				toolStripContainer1.ContentPanel.Controls.Add(cdsEditCtrl_);
				toolStripContainer1.ContentPanel.Controls.Remove(splitContainer);
				toolStripContainer1.ResumeLayout();
			}

			// Dragging the time control moves the player position through
			// playbackTimeCtrl_currentTimeChanged.
			playbackTimeCtrl.currentTimeChanged +=new EventHandler(playbackTimeCtrl_currentTimeChanged);

			// The speed is set before subscribing to the slider, so this initial 1.0 does not pass
			// through playbackSpeedSlider_posChanged.
			setPlaybackSpeed(1.0f);			
			playbackSpeedSlider.posChanged += new EventHandler(playbackSpeedSlider_posChanged);
	
			// The maximum of 100 is also the divisor in setVolumeAccordingToUI, which turns the
			// slider position into a volume from 0 to 1.
			volumeSlider.setMax(100);
			// The slider starts from the player's current volume on a 0 to 100 scale. Example:
			// 0.75 gives 75.
			volumeSlider.setPos((int)(audioPlayer.PlaybackVolume * 100.0f));
			// Subscribed after the initial position is set, for the same reason as the speed
			// slider.
			volumeSlider.posChanged+=new EventHandler(volumeSlider_posChanged);

			cdsEditCtrl.LogLevel = 1; // LOG_LEVEL_INFO
			// Cursor moves do not refresh the toolbar at once; they restart the 200 ms
			// cursorChangedEventTimer_ below.
			cdsEditCtrl_.CursorChangedEvent+=new EventHandler(this.cdsEditCtrl_CursorChangedEvent);

			cdsEditCtrl.ShowHeaderInformation = false; // hide dialog and docInfo
			cdsEditCtrl.ShowHiddenText = true;
			cdsEditCtrl_.KeyDownEvent+=new AxAnyModalEditCtrl2Lib._ICdsEditorEvents_KeyDownEventHandler(cdsEditCtrl__KeyDownEvent);

			// Each tick runs timer__Tick, which refreshes the lock indicators and playback display
			// and reports finished streaming to the player.
			timer_.Interval=1000;
			timer_.Tick+=new EventHandler(timer__Tick);
			timer_.Start();

			// This timer is not started here; cdsEditCtrl_CursorChangedEvent starts it on each
			// cursor move.
			cursorChangedEventTimer_.Interval=200;
			cursorChangedEventTimer_.Tick += new EventHandler(cursorChangedEventTimer__Tick);

			// Editing controls start disabled; loadJob enables them to match editable_ once a job
			// is in the editor.
			enableTextEditorToolbarButtons(false);

			try {
				// The options dialog is only constructed to read the stored settings. It is never
				// shown here, and a failure is swallowed.
				applyOptions(new OptionsDlg(footpedal));
			} catch (Exception ex) {
				ex.ToString();
			}

			// From here on, pedal changes arrive in FootpedalListener.footpedalButtonStateChanged.
			footpedal.addListener(this);

			// Decides whether the Subsection command toggles a CDA subsection or a plain
			// subsection.
			useCdaSubSections_ = ConfigurationSettings.AppSettings["UseCdaSubSections"]!=null && ConfigurationSettings.AppSettings["UseCdaSubSections"]=="yes";

			if (ConfigurationSettings.AppSettings["EnableTables"]==null || !(ConfigurationSettings.AppSettings["EnableTables"]=="yes")) {
				tableToolStripMenuItem.Visible=false;
			}

			bool needBlankLineAfterParagraph = 
				ConfigurationSettings.AppSettings["EmptyLineAtParagraphBreak"]!=null && 
				ConfigurationSettings.AppSettings["EmptyLineAtParagraphBreak"]=="yes";

			if(needBlankLineAfterParagraph) {
				// A vertical margin of 1em on each paragraph shows a blank line between
				// paragraphs.
				cdsEditCtrl.SetRenderStyle("P", "margin", "1em 0");
			}

			// Registers "field" as a bookmark kind and draws it as white text on a #666699
			// background.
			cdsEditCtrl.RegisterCustomBookmark("field");
			cdsEditCtrl.SetRenderStyle("field", "backgroundColor", "#666699");
			cdsEditCtrl.SetRenderStyle("field", "color", "white");

			// MinPauseSeconds is optional; without the key SetMinPauseSeconds is not called at
			// all.
			string textValue = ConfigurationSettings.AppSettings["MinPauseSeconds"];
			if (textValue!=null) {
				// int.Parse throws on a non-numeric value, and here that would abort the form's
				// construction.
				cdsEditCtrl.SetMinPauseSeconds(int.Parse(textValue));
			}

			string editableAnchorText = ConfigurationSettings.AppSettings["EnableAnchorEdit"];
			if(editableAnchorText!=null) {
				// A missing key leaves the control's own default. A present key enables only when
				// the value is "yes".
				cdsEditCtrl.EnableAnchorEdit(editableAnchorText=="yes");
			}

			// The help file is checked once here, so a help file that appears later stays
			// unreachable until the next start.
			this.helpToolStripMenuItem1.Enabled = System.IO.File.Exists(getHelpFile());
			// Both handlers act only when deactivateFootpedalWhenLoosingFocus was turned on.
			this.Activated +=new EventHandler(MainForm_Activated);
			this.Deactivate +=new EventHandler(MainForm_Deactivate);

			// SystemColors.Window follows the user's Windows color scheme, so the editor
			// background matches other text areas.
			Color backgroundColor = SystemColors.Window;
			// The window color is turned into a lowercase "#rrggbb" string. Example: R=240, G=240,
			// B=255 gives "#f0f0ff".
			string backgroundRgbStr = "#" + toTwoDigitHexString(backgroundColor.R) +
				 toTwoDigitHexString(backgroundColor.G) +
				 toTwoDigitHexString(backgroundColor.B);

			// The content area and h3 headings both get the window color.
			this.cdsEditCtrl_.SetRenderStyle("div.contentEditor", "background", backgroundRgbStr);
			this.cdsEditCtrl_.SetRenderStyle("h3", "backgroundColor", backgroundRgbStr);
		}
		/// <summary>
		/// Every byte gives exactly two lowercase hex digits, with a leading zero kept: 10 gives
		/// "0a".
		/// </summary>
		private string toTwoDigitHexString(byte num) {
			StringWriter writer = new StringWriter();

			// The high nibble is written first, then the low one. Example: 171 gives "ab".
			writer.Write(toHexDigit((num>>4)&15));
			writer.Write(toHexDigit( num    &15));

			return writer.ToString();
		}
		private char toHexDigit(int zeroToFifteen) {
			if (zeroToFifteen < 10) {
				return (char)('0'+zeroToFifteen);
			}

			// Values 10 to 15 map to 'a' to 'f'. Callers pass only 0 to 15.
			return (char)('a'+zeroToFifteen-10);
		}
		/// <summary>
		/// Refreshes the NUM and CAPS indicators on each editor key press, so a lock toggle shows
		/// without waiting for the one-second timer.
		/// </summary>
		private void cdsEditCtrl__KeyDownEvent(object sender, AxAnyModalEditCtrl2Lib._ICdsEditorEvents_KeyDownEvent e) {
			updateNumLockDisplay();
		}
		/// <summary>
		/// A new dialog is built each time from the current mainMenuStrip items, and the shortcuts
		/// it assigns go straight onto those items.
		/// </summary>
		private void toolStripMenuItemCustomizeShortcuts_Click(object sender, EventArgs e) {
			try {
				KeyboardShortcutCustomizationForm fm = new KeyboardShortcutCustomizationForm();
				fm.addToolStrip(this.mainMenuStrip);
				fm.ShowDialog();
				// The dialog may assign the clashing shortcuts again, so they are cleared
				// afterwards.
				eraseShortCutsAsTempWorkaround();
			} catch (Exception exception) {
				// The error is shown and logged; shortcuts assigned before the failure stay in
				// place.
				MessageBox.Show("Error:\n" + exception.Message);
				Logging.writeLogLine(exception);
			}
		}
		/// <summary>
		/// Each visited item gets execUICommand, including parents without a Tag such as Bookmark,
		/// which execUICommand returns from at once.
		/// </summary>
		private void attachClickHandlerRecursive(ToolStripMenuItem menuItem) {
			menuItem.Click += new EventHandler(execUICommand);

			foreach (ToolStripItem subItem in menuItem.DropDownItems) {
				// The exact type test means only plain ToolStripMenuItem children are walked.
				// Separators and subclasses are skipped.
				if (subItem.GetType() == typeof(ToolStripMenuItem)) {
					attachClickHandlerRecursive((ToolStripMenuItem)subItem);
				}
			}
		}
		/// <summary>
		/// Used by enableTextEditorToolbarButtons to switch a top-level menu and its plain submenu
		/// items together.
		/// </summary>
		private void enableMenuItemsRecursive(ToolStripMenuItem menuItem, bool enabled) {
			menuItem.Enabled = enabled;

			foreach (ToolStripItem subItem in menuItem.DropDownItems) {
				if (subItem.GetType()==typeof(ToolStripMenuItem)) {
					enableMenuItemsRecursive((ToolStripMenuItem)subItem, enabled);
				}
			}
		}
		public MenuStrip getMainMenu() {
			return mainMenuStrip;
		}
		public ToolStrip getToolbar() {
			return mainToolStrip;
		}
		/// <summary>
		/// Swaps a placeholder item for a custom control at the same index, so the designer's
		/// toolbar order holds.
		/// </summary>
		private void replaceToolStripControl(string stripItemKey, Control control) {
			ToolStripControlHost replacement = new ToolStripControlHost(control);
			// AutoSize is off so the Size given to the hosted control before the call is kept.
			replacement.AutoSize = false;
			// Mono lays a hosted control out at its preferred size whatever AutoSize says.
			control.MinimumSize = control.Size;
			// Mono gives a hosted control the toolbar's font, whose line is taller than the time
			// control's labels, and a label draws no line that it cannot show whole.
			control.Font = Control.DefaultFont;
			// The key is the designer Name of the placeholder label. If it is missing, IndexOfKey
			// returns -1 and RemoveAt throws. The replacement takes the same position.
			int index = mainToolStrip.Items.IndexOfKey(stripItemKey);
			mainToolStrip.Items.RemoveAt(index);
			mainToolStrip.Items.Insert(index, replacement); 
		}
		public DradeRo.UserCredentials getUserCredentials() {
			return userCredentials_;
		}
		public ICdsEditorCtrl getCdsEditorCtrl() {
			return cdsEditCtrl;
		}
		/// <summary>
		/// Raised with the XML node the editor reports; the editor event is wired only when
		/// ConceptDisplayEnabled is set.
		/// </summary>
		public event ConceptsDisplayedHandler ConceptsDisplayed;
		public delegate void ConceptsDisplayedHandler(object sender, ConceptEventArgs e);

		protected virtual void OnConceptsDisplayed(ConceptEventArgs e) {
			if (ConceptsDisplayed != null) {
				ConceptsDisplayed(this, e);
			}
		}

		/// <summary>
		/// Raised after each ToggleSection call, whether from a menu item, the toolbar or another
		/// caller.
		/// </summary>
		public event SectionToggledHandler SectionToggled;
		public delegate void SectionToggledHandler(object sender, System.EventArgs e);

		protected virtual void OnSectionToggled(System.EventArgs e) {
			if (SectionToggled != null) {
				SectionToggled(this, e);
			}
		}

		/// <summary>
		/// Hides or shows the split and merge entries with their separator; execUICommand tests the
		/// same flag, so a shortcut to a hidden entry still does nothing.
		/// </summary>
		public void setSplitJobsEnabled(bool enabled) {
			this.splitJobsEnabled_ = enabled;
			toolStripSeparatorSplitJob.Visible = enabled;
			splitJobToolStripMenuItem.Visible = enabled;
			mergeJobToolStripMenuItem.Visible = enabled;
		}
		public void SetUserId(string userName, string userOid) {
			cdsEditCtrl.SetUserId(userName, userOid);
		}
		public void setAutoCapSpacesAfterPeriod(int n) {
			cdsEditCtrl.AutoCapSpacesAfterPeriod = n;
		}
		/// <summary>
		/// editable_ is kept because loadJob applies it again to each job it loads.
		/// </summary>
		public void setEditable(bool editable) {
			editable_ = editable;
			cdsEditCtrl.Editable = editable_;
			tabManager_.enableTabs(editable);
			enableTextEditorToolbarButtons(editable);
		}
		public bool getEditable() {
			return editable_;
		}
		/// <summary>
		/// Toolbar items are switched together except Options; of the menus, only those in the list
		/// below are switched, so Tools and Help stay enabled apart from Measure Typing Speed,
		/// which is listed by itself.
		/// </summary>
		private void enableTextEditorToolbarButtons(bool enabled) {
			this.textEditorToolbarButtonsEnabled_ = enabled;

			foreach(ToolStripItem item in mainToolStrip.Items) {
				// Options stays reachable even with no job loaded.
				item.Enabled = enabled || item==toolStripButtonOption; // the option button is always enabled.
			}

			ToolStripMenuItem[] menuBar = new System.Windows.Forms.ToolStripMenuItem[]
				{editToolStripMenuItem,viewToolStripMenuItem,insertToolStripMenuItem,formatToolStripMenuItem,playbackToolStripMenuItem,tableToolStripMenuItem,measureTypingSpeedToolStripMenuItem};

			foreach(ToolStripMenuItem item in menuBar) {
				enableMenuItemsRecursive(item, enabled);
			}

			// Tabs follow the same flag, and the default tab is activated again on each call.
			tabManager_.enableTabs(enabled);
			tabManager_.activateDefaultTab();

			// Enabling reads the selection at once so the toggle buttons show its state straight
			// away.
			if(enabled) {
				updateEditButtonStatus();
			}
		}
		/// <summary>
		/// Reflects the selection's formatting on the toolbar toggle buttons; it runs after each
		/// command and 200 ms after the last cursor move.
		/// </summary>
		private void updateEditButtonStatus() {
			// Selection state is not queried while editing is disabled, for example when no job is
			// loaded.
			if(!textEditorToolbarButtonsEnabled_) {
				return;
			}

			// One visible selection is fetched and asked all six questions.
			AnyModalEditCtrl2Lib.ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			this.toolStripButtonToggleSection.Checked = selection.IsSection();

			bool selectionIsList = selection.IsList();
			this.toolStripButtonToggleList.Checked = selectionIsList;
			this.toolStripButtonBookmark.Checked = selection.IsBookmark();
			this.toolStripButtonBold.Checked = selection.IsBold();
			this.toolStripButtonItalic.Checked = selection.IsItalic();
			this.toolStripButtonUnderline.Checked = selection.IsUnderline();

			// Indent and outdent are offered only inside a list. This matches the IsList test in
			// execUICommand.
			this.increaseIndentToolStripMenuItem.Enabled = this.toolStripButtonIndent.Enabled = selectionIsList;
			this.decreaseIndentToolStripMenuItem.Enabled = this.toolStripButtonDedent.Enabled = selectionIsList;
		}
		/// <summary>
		/// The parameterless form asks the user through normalDlg, the string form inserts given
		/// XML, and both end in the private overload.
		/// </summary>
		private void insertNormal() {
			try {
				this.normalDlg.refreshNormalList();

				// Only OK inserts; cancelling leaves the document unchanged.
				if (this.normalDlg.ShowDialog() == DialogResult.OK) {
					XmlNode normalNode = normalDlg.getSelectedNormal();
					// The dialog must hand back a "normal" element. A prolog is then prepended
					// before it is inserted.
					Trace.Assert(normalNode.Name=="normal");

					// add xml header to make proper xml document of it
					string xmlDoc = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"+normalNode.OuterXml;
					insertNormal(cdsEditCtrl, xmlDoc);
				} 
			}catch(Exception exception) {
				// This overload shows the exception text, while the public string overload shows a
				// fixed message.
				MessageBox.Show("Failed to insert normal:\n"+exception.Message);
				Logging.writeLogLine(exception);
			}
		}
		/// <summary>
		/// Used by insertUnselectedNormal and ReplaceCurrentSectionWithXml; errors are shown and
		/// logged, not thrown, so those callers carry on after a failed insert.
		/// </summary>
		public void insertNormal(string xml) {
			try {
				insertNormal(cdsEditCtrl, xml);
			}catch(Exception exception) {
				MessageBox.Show("Failed to insert normal.\nPlease contact customer support.");
				Logging.writeLogLine(exception);
			}
		}
		/// <summary>
		/// The fragment goes in at the visible selection of the visible document.
		/// </summary>
		private void insertNormal(AnyModalEditCtrl2Lib.ICdsEditorCtrl cdsEditCtrl, string doc) {
			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			selection.InsertCdsFragmentAsXmlString(doc);
		}
		/// <summary>
		/// Unlike the failure path of loadJob, this leaves the window title as it was.
		/// </summary>
		public void reset() {
			autoSave_.stop();
			closeAudioStreams();
			this.cdsEditCtrl.Reset();
			this.currentEditJob = null;
			hideEditorAndTabs();
			enableTextEditorToolbarButtons(false);
			this.Focus();
		}
		/// <summary>
		/// The streams were opened by audioStreamingStarted, one for each segment of the job.
		/// </summary>
		private void closeAudioStreams() {
			foreach(ManagedIStream stream in loadedAudioStreams_) {
				stream.Close();
			}
			// The list is replaced rather than cleared, after every stream in it is closed.
			loadedAudioStreams_ = new ArrayList();
		}
		public JobEdit getCurrentJob() {
			return currentEditJob;
		}
		/// <summary>
		/// Returns false when the download failed or any loading step threw; then the editor is
		/// back in its empty state and no job is current.
		/// </summary>
		public bool loadJob(JobEdit jobEdit) {
			Logging.writeLogLine("loadJobIntoEditor " + Util.cdsObjectId2string(jobEdit.getJobStatus().jobId));

			// The outgoing author's speed is stored before currentAuthorId_ is replaced by the new
			// job's author.
			saveCurrentAuthorSpeed();

			bool success = true;

			// A job whose download failed is refused before anything touches the editor.
			if(success && jobEdit.getState()==JobEdit.State.DownloadFailed) {
				success = false;
			}

			if (success) {
				try {
					// currentEditJob is set first, so the replayed audio handlers and
					// getDefaultAuthorSpeed below see this job; the failure path sets it back to
					// null.
					this.currentEditJob = jobEdit;
					// The furthest played position starts again for each job.
					maxPlaybackPos_ = 0;
					CdsDocumentSet origDocSet = jobEdit.getOrigDocumentSet();
					CdsDocumentSet finalEditedDocSet = jobEdit.getFinalEditedDocumentSet();
					if (finalEditedDocSet!=null) {
						origDocSet = finalEditedDocSet;
					}
					// This is true only when a final edited set exists, because origDocSet was
					// just replaced by it. If finalEditedDocSet is null, origDocSet is non-null
					// and the two references differ.
					bool lastSavedCopyExists = origDocSet==finalEditedDocSet;
					// The count comes from the chosen set, so a saved set with a different number
					// of documents loads with its own count of tabs.
					int xmlDocN = origDocSet.documents.Length;
					Trace.Assert(xmlDocN>0);

					// A single document comes from the job as it is. With more than one, the first
					// is parsed here with whitespace preserved, and later documents are loaded
					// into the same instance.
					XmlDocument xmlDoc = xmlDocN==1 ? jobEdit.getXmlDocument(origDocSet.documents[0]) : loadXmlDoc(origDocSet.documents[0].content);
					// mm:log children of the root are dropped before loading, for each document of
					// the set.
					stripOldLogs(xmlDoc);

					if(xmlDocN>1) {
						XmlNode[] xmlBodyNodes = new XmlNode[xmlDocN];
						xmlBodyNodes[0] = xmlDoc.DocumentElement;
						for(int index=1; index!=xmlDocN; ++index) {
							CdsDocument cdsDoc = origDocSet.documents[index];
							// The same XmlDocument is reloaded for every document. Each earlier
							// root element stays owned by this document, so it can be appended
							// under the new CDASET root without ImportNode.
							xmlDoc.LoadXml(cdsDoc.content);
							stripOldLogs(xmlDoc);
							xmlBodyNodes[index] = xmlDoc.DocumentElement;
						}
						// All documents are wrapped under a single CDASET root in the order of the
						// set, with document 0 first.
						xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><CDASET/>");
						foreach (XmlNode node in xmlBodyNodes) {
							xmlDoc.DocumentElement.AppendChild(node);
						}
					}

					// The editor gets the whole set as one string: a single document, or a CDASET
					// with one child for each document.
					cdsEditCtrl.LoadDocumentSetAsXmlString(xmlDoc.OuterXml);

					string snapshotFileName = jobEdit.getAutoSaveFileName();
					bool snapshotExists = false;
					// An autosave snapshot, if present, is loaded over the document set that was
					// just loaded. The snapshot file is decrypted while it is read.
					if (File.Exists(snapshotFileName)) {
						try {
							// The file is closed by its own using too, since closing the decrypting
							// stream of a corrupt snapshot throws before it closes the file.
							using (FileStream snapshotStream = new FileStream(snapshotFileName, FileMode.Open))
							using (ManagedIStream snapshotFile = new ManagedIStream(Crypt.decrypt(snapshotStream))) {
								cdsEditCtrl.LoadSnapshotFromStream(snapshotFile);
								snapshotFile.Close();
							}
							// Set only after the snapshot loaded without error, so the log line at
							// the end says auto-saved only for a snapshot that was applied.
							snapshotExists = true;
							Logging.writeLogLine("LoadSnapshot succeeded");
						} catch (Exception exception) {
							Logging.writeLogLine("LoadSnapshot failed: " + exception.ToString());
							// If the snapshot fails partway, the editor is cleared and reloaded
							// from the plain XML, so no half-applied snapshot remains.
							cdsEditCtrl.Reset();
							// The fallback loads the XmlDocument object rather than the string
							// used above; both hold the same content.
							cdsEditCtrl.LoadDocumentSet(xmlDoc);
						}
					}
	
					// Playback stops before this job's audio is attached, so nothing keeps playing
					// from the previous job.
					audioPlayer.PlaybackStop();

					// Audio events that fired before this job was shown are replayed here in
					// segment order. Segment 0 is the main audio, and segment N is addendum N-1.
					// The loop stops at the first segment that has not started, or that has
					// started but not completed. The live events are subscribed only after this
					// replay.
					if(jobEdit.isAudioStreamingStarted(0)) {
						int addendumsN = jobEdit.getAddendums().Length;
						int segmentsN = 1+addendumsN;
						for(
							int segmentX=0; 
							segmentX!=segmentsN; 
							++segmentX) {
								if(!jobEdit.isAudioStreamingStarted(segmentX)) {
									break;
								}
								// The live handler is called directly, with the same EventArgsInt
								// the job's events carry.
								this.jobEdit_audioStreamingStartedEvent(jobEdit, new EventArgsInt(segmentX));

								if(!jobEdit.isAudioStreamingComplete(segmentX)) {
									break;
								}
								this.jobEdit_audioStreamingCompleteEvent(jobEdit, new EventArgsInt(segmentX));
							}
						jobEdit.audioStreamingCompleteEvent += new EventHandler(this.jobEdit_audioStreamingCompleteEvent);
						jobEdit.audioStreamingStartedEvent += new EventHandler(this.jobEdit_audioStreamingStartedEvent);
					} else {
						Logging.writeLogLine("No audio audio loaded into editor");
					}

					// createTabs gets the number of documents in the loaded set and the job
					// resources built from this job and both editor interfaces.
					DradeRo.JobResources jobResources = new JobResourcesFromJobEdit(jobEdit, this.cdsEditCtrl_, this.cdsEditCtrl);
					this.tabManager_.createTabs(origDocSet.documents.Length, jobResources);

					// Dictionaries are set for each job from the app settings; a missing key
					// leaves out that call.
					string dictionaryPath = ConfigurationSettings.AppSettings["SpellCheckerMainDictionary"];
					string userDictionaryPath = ConfigurationSettings.AppSettings["SpellCheckerUserDictionary"];
					if(dictionaryPath!=null) {
						cdsEditCtrl.SetSpellCheckerMainDictionary(dictionaryPath);        				
					}
					if(userDictionaryPath!=null) {
						cdsEditCtrl.SetSpellCheckerUserDictionary(userDictionaryPath);        					
					}

					// List styles are set only when both levels are configured; a single level
					// alone is ignored.
					string defaultListStyle1 = ConfigurationSettings.AppSettings["DefaultListStyleCode1stLevel"];
					string defaultListStyle2 = ConfigurationSettings.AppSettings["DefaultListStyleCode2ndLevel"];
					if(defaultListStyle1!=null && defaultListStyle2!=null) {
						cdsEditCtrl.SetDefaultListStyles(defaultListStyle1, defaultListStyle2);
					}

					// editable_ holds the last setEditable value, or true when it was never
					// called.
					cdsEditCtrl.Editable = editable_;
					this.cdsEditCtrl_.Focus();

					// Autosave starts only after the document and any snapshot are loaded. It
					// writes to the same file the snapshot was read from.
					autoSave_.start(this.cdsEditCtrl, snapshotFileName);

					// The optimized playback state carries over from the toolbar button to the new
					// job.
					setOptimizedPlaybackSpeed(cdsEditCtrl, toolStripButtonOptimizedPlayback.Checked);

					enableTextEditorToolbarButtons(editable_);

					// A model is applied only when it has an id and content; otherwise no model is
					// set here.
					DocumentModel dm = jobEdit.getDocumentModels().selectedModel;
					if (dm!=null && dm.objectId!=null && dm.content!=null) {
						setDocumentModel(dm);
					}

					normalDlg.setNormalIterator(jobEdit.getNormalIterator());

					string externalId = jobEdit.getJobStatus().externalId;
					if (externalId!=null && externalId.Length > 0) {
						// The title changes only when the job has a non-empty external id.
						// Otherwise it is left as it was.
						this.Text = "AnyModal Edit : " + externalId + (jobEdit.isSTAT ? " STAT" : "");
					}

					// The editor and tabs are shown only now, after content, audio and tabs are in
					// place.
					showEditorAndTabs();
					this.cdsEditCtrl_.Focus();
					this.logSomeOptionsInDocument();

					{
						// The status line names customer, work type and author, read from document
						// 0 only.
						CdsDocument cdsDoc = origDocSet.documents[0];
						string customerName = jobEdit.getCustomerName(cdsDoc);
						// Without a selected model the status line shows "unknown work type".
						string workTypeName = dm==null ? "unknown work type" : WorkTypeSelector.documentModel2displayForm(dm);
						string authorName = jobEdit.getAuthorName(cdsDoc);
						setStatusBarText("document loaded : " + customerName + " / " + workTypeName + " / " + authorName);
					}

					try {
						// A missing author id or a failed lookup keeps the current speed, and is
						// only logged.
						setPlaybackSpeed(getDefaultAuthorSpeed());
					} catch(Exception exeption) {
						Logging.writeLogLine(exeption);
					}

					// The log wording depends on what existed at load. A snapshot gives "continued
					// editting auto-saved job", a saved copy without a snapshot gives "continued
					// editting suspended job", and neither gives "started editting job".
					bool continuing = lastSavedCopyExists || snapshotExists;
					Logging.writeLogLine(LogLvl.Event,
						(continuing ? "continued" : "started") + " editting " +
						(continuing ? (snapshotExists ? "auto-saved " : "suspended ") : "") +
						"job " + jobEdit.getJobStatus().externalId,
						Util.cdsObjectId2string(jobEdit.getJobStatus().jobId));

				}catch(Exception exception) {
					// The failure is logged as an Event with the job id and exception, and the
					// cleanup below runs.
					Logging.writeLogLine(LogLvl.Event,
						"failed loading job "+jobEdit.getJobStatus().externalId+" into editor, skipping it",
						Util.cdsObjectId2string(jobEdit.getJobStatus().jobId),
						exception);

					success = false;
				}
			}

			// After a failure the editor returns to its empty state: no job, no autosave, no
			// audio, controls disabled and the default title.
			if (!success) {
				this.currentEditJob = null;
				autoSave_.stop();
				closeAudioStreams();
				cdsEditCtrl.Reset();
				enableTextEditorToolbarButtons(false);
				hideEditorAndTabs();
				this.Text = "AnyModal Edit";
			}

			return success;
		}

		#region author speed
		/// <summary>
		/// Throws when the assignedAuthor id is missing or lacks a root or extension attribute;
		/// loadJob catches this and keeps the current speed.
		/// </summary>
		private float getDefaultAuthorSpeed() {
			// The author id is always read from document 0 of the original set, not from the
			// edited copy. Both the root and extension attributes are read.
			XmlDocument xmlDoc = this.currentEditJob.getXmlDocument(this.currentEditJob.getOrigDocumentSet().documents[0]);
			XmlNamespaceManager manager = Util.newCdsXmlNamespaceManager(xmlDoc);
			XmlNode idNode = xmlDoc.SelectSingleNode("/hl7:ClinicalDocument/hl7:author/hl7:assignedAuthor/hl7:id", manager);
			if (idNode==null) {
				throw new Exception("no assignedAuthor node");
			}

			// A missing attribute leaves its node null, and reading Value below then throws.
			XmlNode rootNode = idNode.SelectSingleNode("@root", manager);
			XmlNode extensionNode = idNode.SelectSingleNode("@extension", manager);
			// The id becomes a string through ObjectIdTools.toString, and that string is the key
			// of the speed store.
			ObjectId authorId = new ObjectId();
			authorId.root = rootNode.Value;
			authorId.extension = extensionNode.Value;

			if (authorPlaybackSpeedDataBase_==null) {
				// The speed store is created at the first lookup, next to the executable.
				authorPlaybackSpeedDataBase_ = new AuthorPlaybackSpeedDataBase(Util.getExeDir()+"/authorPlaybackSpeeds.dat");
			}

			// The id is set before the lookup, so the speed is saved under this author on the next
			// switch or close even if the lookup throws. saveCurrentAuthorSpeed relies on the
			// store existing whenever this id is non-null.
			currentAuthorId_ = ObjectIdTools.toString(authorId);
			return authorPlaybackSpeedDataBase_.getSpeedForAuthor(currentAuthorId_);
		}
		/// <summary>
		/// Called when a new job loads and when the form closes; failures are logged so they never
		/// stop either.
		/// </summary>
		private void saveCurrentAuthorSpeed() {
			try {
				// Nothing is saved before a job has given a readable author id.
				if(currentAuthorId_!=null) {
					// The slider's speed: the player's may still be the footpedal's forward or rewind
					// speed.
					authorPlaybackSpeedDataBase_.setSpeedForAuthor(currentAuthorId_, playbackSpeedSlider.getSpeed());
				}
			}catch(Exception exception) {
				Logging.writeLogLine(exception);
			}
		}
		#endregion author

		#region doc mod
		/// <summary>
		/// Applies the model to the visible document only, not to the whole set; loadJob and
		/// workTypeChanged call it.
		/// </summary>
		public void setDocumentModel(AnyModalCds.DocumentModel docModel) {
			string rootStr = docModel.objectId.root;
			string extensionStr = docModel.objectId.extension;
			string content = docModel.content;

			GetActiveDocumentObj().SetDocumentModelAsXmlString(content, rootStr, extensionStr);
		}
		#endregion documentModel

		/// <summary>
		/// PreserveWhitespace keeps the text nodes between elements, so the first document reaches
		/// the editor with its original spacing.
		/// </summary>
		private XmlDocument loadXmlDoc(string xml) {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.PreserveWhitespace = true;
			xmlDoc.LoadXml(xml);
			return xmlDoc;
		}
		/// <summary>
		/// The visible document index picks the document that RewindToBegin and setDocumentModel
		/// act on.
		/// </summary>
		private CdsEditorDocument GetActiveDocumentObj() {
			CdsEditorDocumentSet docSetObj = (CdsEditorDocumentSet)cdsEditCtrl.GetDocumentSet();
			int docIndex = cdsEditCtrl.GetVisibleDocumentIndex();
			return ((CdsEditorDocument)docSetObj.GetDocument(docIndex));
		}
		/// <summary>
		/// The test compares the prefixed name, so a log element written with another prefix is
		/// kept.
		/// </summary>
		static private void stripOldLogs(XmlDocument doc) {
			// Only mm:log elements directly under the root are removed. Nested ones are kept.
			XmlNode node = doc.DocumentElement.FirstChild;
			while (node!=null) {
				// The next sibling is taken before removal, because a removed node no longer links
				// to its siblings.
				XmlNode next = node.NextSibling;
				if (node.Name=="mm:log") {
					node.ParentNode.RemoveChild(node);
				}
				node = next;
			}
		}
		/// <summary>
		/// Used on each document the editor saves in getCdaXml, before the text is parsed.
		/// </summary>
		private string asciifyXml(string xml) {
			StringWriter buf = new StringWriter();
			StringReader xmlStream = new StringReader(xml);
			while(true) {
				int intVal = xmlStream.Read();
				if(intVal==-1) {
					break;
				}
				char chr = (char)intVal;
				// Characters from 128 up are written as numeric character references, so the XML
				// text is plain ASCII. Example: "é" becomes "&#233;".
				if('\0'<=chr && chr<128) {
					buf.Write(chr);
				} else {
					buf.Write("&#");
					buf.Write(intVal);
					buf.Write(";");
				}
			}
			return buf.ToString();
		}
		/// <summary>
		/// Throws when no job is loaded; tabManager_.saveInClinicalDocument runs once before the
		/// documents are read and again with the finished XmlDocuments.
		/// </summary>
		public XmlDocument[] getCdaXml() {
			if(currentEditJob==null) {
				throw new Exception("no document loaded");
			}

			tabManager_.saveInClinicalDocument();

			// The count comes from the editor, which can differ from the job's original set after
			// split or merge.
			int docN = ((CdsEditorDocumentSet)cdsEditCtrl.GetDocumentSet()).GetDocumentCount();
			XmlDocument[] doc = new XmlDocument[docN];
			for(int docX=0; docX!=docN; ++docX) {
				// Each document is saved from the editor as a string and made ASCII before it is
				// parsed.
				string xml = asciifyXml( cdsEditCtrl.SaveDocumentAsXmlString(docX) );

				XmlDocument cdaDoc = new XmlDocument();
				cdaDoc.PreserveWhitespace = true;
				cdaDoc.LoadXml(xml);
				// The dataEnterer id is added only after setTranscriptionistId was called with a
				// non-null id.
				if (transcriptionistId!=null) {
					XmlNode idNode = Util.createXmlNodeAndParents(cdaDoc, "/hl7:ClinicalDocument/hl7:dataEnterer/hl7:assignedEntity/hl7:id");
					XmlAttribute rootAttrib = cdaDoc.CreateAttribute("root");
					rootAttrib.Value = transcriptionistId.root;
					XmlAttribute extensionAttrib = cdaDoc.CreateAttribute("extension");
					extensionAttrib.Value = transcriptionistId.extension;
					extensionAttrib.Value = transcriptionistId.extension;
					// Appending an attribute whose name is already on the element replaces the old
					// one, so repeated saves keep one root and one extension.
					idNode.Attributes.Append(rootAttrib);
					idNode.Attributes.Append(extensionAttrib);
				}

				XmlNamespaceManager manager = Util.newCdsXmlNamespaceManager(cdaDoc);
				// .//mm:log finds the first mm:log anywhere in the document, in document order.
				XmlNode logNode = cdaDoc.SelectSingleNode(".//mm:log", manager);
				if (logNode!=null) {
					// Only the last mm:logEntry child of the first mm:log is tagged. The walk goes
					// backwards past the whitespace nodes kept by PreserveWhitespace.
					XmlNode updateNode = logNode.LastChild;
					while(updateNode!=null) {
						if(updateNode.Name=="mm:logEntry") {
							break;
						}
						updateNode=updateNode.PreviousSibling;
					}
					if (updateNode!=null) {
						XmlAttribute roleAttrib = cdaDoc.CreateAttribute("role");
						// bool.ToString writes isSTAT as "True" or "False".
						roleAttrib.Value = currentEditJob.isTypingJob ? "typing" : "editing";
						updateNode.Attributes.Append(roleAttrib);
						XmlAttribute isStatAttrib = cdaDoc.CreateAttribute("isSTAT");
						isStatAttrib.Value = currentEditJob.isSTAT.ToString();
						updateNode.Attributes.Append(isStatAttrib);
						XmlAttribute clientApplicationAttrib = cdaDoc.CreateAttribute("clientApplication");
						clientApplicationAttrib.Value = "WelreVan Workstation";
						updateNode.Attributes.Append(clientApplicationAttrib);
					}
				}

				doc[docX] = cdaDoc;
			}
			tabManager_.saveInClinicalDocument(doc);
			return doc;
		}
		/// <summary>
		/// Set through setTranscriptionistId; while null, getCdaXml adds no dataEnterer id.
		/// </summary>
		private ObjectId transcriptionistId;
		public void setTranscriptionistId(ObjectId id) {
			this.transcriptionistId = id;
		}
		public void SaveSnapshot() {
			autoSave_.stop();
			// Autosave is left stopped after this save. loadJob starts it again.
			autoSave_.saveSnapshot();
		}
		/// <summary>
		/// Reports the editor's dirty flag for the whole document set.
		/// </summary>
		public bool wasCurrentJobModified() {
			return ((CdsEditorDocumentSet)cdsEditCtrl.GetDocumentSet()).IsDirty();
		}
		/// <summary>
		/// Playback stops and a last snapshot is written before the new set is stored on the job.
		/// </summary>
		public void saveCurrentJob(XmlDocument[] cdaXml) {
			// A job must be loaded; the assertion reports it otherwise.
			Trace.Assert(currentEditJob!=null);

			audioPlayer.PlaybackStop();
			autoSave_.stop();
			autoSave_.saveSnapshot(); // just to be sure

			CdsDocumentSet origDocSet = currentEditJob.getOrigDocumentSet();
			// A new set is built, so the job's original set stays as loaded.
			CdsDocumentSet cdsDocSet = new CdsDocumentSet();
			cdsDocSet.jobId = origDocSet.jobId;
			cdsDocSet.documents = new CdsDocument[cdaXml.Length];

			for(int docX=0; docX!=cdsDocSet.documents.Length; ++docX) {
				string xml = cdaXml[docX].OuterXml;
				cdsDocSet.documents[docX] = new CdsDocument();
				// The new documents carry no object id. Only the job id is copied from the
				// original set.
				cdsDocSet.documents[docX].objectId = null;
				cdsDocSet.documents[docX].content = xml;
			}
			// loadJob prefers this final set over the original on the next load of the job.
			currentEditJob.setFinalEditedDocumentSet(cdsDocSet);
		}
		/// <summary>
		/// getCdaXml throws when no job is loaded, so this overload does too.
		/// </summary>
		public void saveCurrentJob() {
			saveCurrentJob(getCdaXml());
		}

		/// <summary>
		/// The split container is always hidden; the editor itself is hidden only in the no-tab
		/// layout, where it sits outside the split container.
		/// </summary>
		private void hideEditorAndTabs() {
			splitContainer.Visible = false;
			if(tabManager_.getTabN()==0) {
				cdsEditCtrl_.Visible = false;
			}
		}
		private void showEditorAndTabs() {
			this.splitContainer.Visible = true;
			if(tabManager_.getTabN()==0) {
				this.cdsEditCtrl_.Visible = true;
				this.cdsEditCtrl_.SuspendLayout();
				// Undocking, shrinking to 0x0 and docking to Fill again makes the layout recompute
				// the editor's bounds after it was hidden.
				this.cdsEditCtrl_.Dock =DockStyle.None;
				this.cdsEditCtrl_.Size = new System.Drawing.Size(0,0);
				this.cdsEditCtrl_.Dock =DockStyle.Fill;
				this.cdsEditCtrl_.ResumeLayout();
			}
		}
		/// <summary>
		/// base.OnClosing runs first so Closing handlers can cancel before anything is stopped.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);
			// Cleanup runs only if closing was not cancelled. Errors while saving the speed or
			// stopping the pedal never block the close.
			if(!e.Cancel) {
				// Autosave and the timer stop first, so neither runs while the form goes away.
				autoSave_.stop();
				this.timer_.Stop();
				try {
					saveCurrentAuthorSpeed();
					footpedal.StopFootpedal();
				} catch(Exception) {
				}
			}
		}
		/// <summary>
		/// The reader is closed even when loadKeyBindings throws; the constructor catches and logs
		/// that error.
		/// </summary>
		public void loadUiLayout() {
			string fileName = getLayoutFileName();
			if(!File.Exists(fileName)) {
				// Without a saved file, the designer shortcuts stay as they are.
				return;
			}

			TextReader reader = new StreamReader(new FileStream(fileName, FileMode.Open));
			try {
				KeyboardShortcutSerializer.loadKeyBindings(this.mainMenuStrip, reader);
			} finally {
				reader.Close();
			}

			// Loaded bindings may bring back the shortcuts that clash with the editor, so they are
			// cleared again.
			eraseShortCutsAsTempWorkaround();
		}
		/// <summary>
		/// Writes mainMenuStrip's shortcuts to the file that loadUiLayout reads at start.
		/// </summary>
		private void saveUiLayout() {
			// FileMode.Create overwrites any earlier layout file.
			TextWriter writer = new StreamWriter(new FileStream(getLayoutFileName(), FileMode.Create));
			try {
				KeyboardShortcutSerializer.saveKeyBindings(this.mainMenuStrip, writer);
			} finally {
				writer.Close();
			}
		}
		/// <summary>
		/// Kept beside the exe, like the author speed and screen location files.
		/// </summary>
		private string getLayoutFileName() {
			return Util.getExeDir()+"/keyboardShortcuts.dat";
		}
		/// <summary>
		/// An exception in a tick is logged, and the next tick a second later tries again.
		/// </summary>
		private void timer__Tick(object sender, System.EventArgs e) {
			try {
				updateNumLockDisplay();

				if(currentEditJob!=null) {
					if(currentEditJob.getState()==JobEdit.State.DownloadFailed) {
						setStatusBarText("failed downloading complete audio file from server");
					}
					// Every state other than downloading, including a failed download, tells the
					// player that streaming is complete. This repeats on every tick.
					if(currentEditJob.getState()!=JobEdit.State.DownloadingAudio) {
						audioPlayer.AudioStreamingComplete();
					}
				}

				// Audio figures are read only while the time control is enabled.
				if(playbackTimeCtrl.Enabled) {
					int playbackDownloaded = audioPlayer.GetPlaybackLengthDownloaded();
					// Both the downloaded length and the reported length are read, and the larger
					// one is used. Either may be ahead of the other while streaming.
					int playbackMax = System.Math.Max(playbackDownloaded, audioPlayer.GetPlaybackLength());
					playbackTimeCtrl.setMaxTime(playbackMax);
					int playbackPos = audioPlayer.GetPlaybackPos();
					playbackTimeCtrl.setCurrentTime(playbackPos);
					if(audioPlayer.IsPlaying()) {
						// The furthest position only advances while audio is actually playing.
						// Dragging the time control forward does not count as having listened to
						// that part.
						maxPlaybackPos_ = System.Math.Max(maxPlaybackPos_, playbackPos);
					}

					bool audioStreamingComplete = currentEditJob!=null && currentEditJob.isAudioStreamingComplete();
					if(!audioStreamingComplete) {
						// While audio is still streaming, the downloaded mark is held at no more
						// than 90% of the total length, so it reaches the end only once streaming
						// is complete. Example: total 60000, downloaded 58000, shown 54000.
						playbackDownloaded = System.Math.Min(playbackDownloaded, playbackMax*9/10);
					}
					playbackTimeCtrl.setDownloadedTime(playbackDownloaded);
				}

				// The two buttons are only toggled while playback controls are enabled. When
				// editing is disabled, both stay disabled.
				if(toolStripButtonStop.Enabled || toolStripButtonPlay.Enabled) {
					bool isPlaying = audioPlayer.IsPlaying();
					toolStripButtonStop.Enabled = isPlaying;
					toolStripButtonPlay.Enabled = !isPlaying;
				}
			} catch(Exception exception) {
				Logging.writeLogLine(exception);
			}
		}
		/// <summary>
		/// An off lock draws its label in SystemColors.Control instead of ControlText, so the label
		/// fades out while keeping its place.
		/// </summary>
		private void updateNumLockDisplay() {
			this.toolStripStatusNumLock.ForeColor = keyboard.NumLock ? System.Drawing.SystemColors.ControlText : System.Drawing.SystemColors.Control;
			this.toolStripStatusCapsLock.ForeColor = keyboard.CapsLock ? System.Drawing.SystemColors.ControlText : System.Drawing.SystemColors.Control;
		}
		/// <summary>
		/// currentEditJob must be set; callers use this with getMaxPlaybackPos to judge how much
		/// audio was heard.
		/// </summary>
		public bool didPlayTillEndOfAudio() {
			if(this.currentEditJob.getState()==JobEdit.State.DownloadingAudio) {
				return false;
			}
			int playbackMax = System.Math.Max(audioPlayer.GetPlaybackLengthDownloaded(), audioPlayer.GetPlaybackLength());
			// Playback counts as reaching the end when the furthest position played is within 1000
			// units of the full length. Example: length 60000, furthest position 59200, result
			// true. While audio is still downloading the result is always false.
			return maxPlaybackPos_+1000 >= playbackMax;
		}
		public int getMaxPlaybackPos() {
			return maxPlaybackPos_;
		}
		/// <summary>
		/// Each if block is tested in turn; a key matches at most one block, and an unknown key
		/// runs nothing but still refreshes the buttons.
		/// </summary>
		private void execUICommand(object sender, System.EventArgs e) {
			try {
				Command command = new Command();
				// The item's Tag is the command key. A menu item and a toolbar button can share a
				// key, for example "Section".
				command.Key = (string)((ToolStripItem)sender).Tag;

				if(command.Key==null) {
					return;
				}

				// Goes through ToggleSection so SectionToggled is raised as well.
				if (command.Key=="Section" && command.IsEnabled) {
					ToggleSection();
				}
				if (command.Key=="Subsection" && command.IsEnabled) {
					if(this.useCdaSubSections_) {
						this.cdsEditCtrl.GetVisibleSelection().ToggleCdaSubSection();
					} else {
						this.cdsEditCtrl.GetVisibleSelection().ToggleSubSection();						
					}
				}
				if (command.Key=="List" && command.IsEnabled) {
					cdsEditCtrl.GetVisibleSelection().ToggleList();
				}
				if (command.Key=="Bookmark" && command.IsEnabled) {
					cdsEditCtrl.GetVisibleSelection().ToggleBookmark();
				}
				if (command.Key=="Bold" && command.IsEnabled) {
					cdsEditCtrl.GetVisibleSelection().ToggleBold();
				}
				if (command.Key=="Italic" && command.IsEnabled) {
					cdsEditCtrl.GetVisibleSelection().ToggleItalic();
				}
				if (command.Key=="Underline" && command.IsEnabled) {
					cdsEditCtrl.GetVisibleSelection().ToggleUnderline();
				}
				if (command.Key=="Indent" &&  command.IsEnabled && cdsEditCtrl.GetVisibleSelection().IsList()) {
					cdsEditCtrl.GetVisibleSelection().IndentSelection();
				}
				if (command.Key=="Outdent" && command.IsEnabled && cdsEditCtrl.GetVisibleSelection().IsList()) {
					cdsEditCtrl.GetVisibleSelection().OutdentSelection();
				}
				if(command.Key=="RewindToBegin" && command.IsEnabled) {
					// The start position comes from the visible document, not from the whole set.
					int pos = GetActiveDocumentObj().GetPlaybackStart();
					audioPlayer.SetPlaybackPos(pos);
				}
				if(command.Key=="Rewind" && command.IsEnabled) {
					// The position is clamped at 0. Example: position 300 with a step of 500 goes
					// to 0.
					audioPlayer.SetPlaybackPos(System.Math.Max(audioPlayer.GetPlaybackPos()-rewindAndForwardTime_, 0));
				}
				if(command.Key=="Forward" && command.IsEnabled) {
					// The position is clamped at the time control's maximum, which the one-second
					// timer refreshes.
					audioPlayer.SetPlaybackPos(System.Math.Min(audioPlayer.GetPlaybackPos()+rewindAndForwardTime_, playbackTimeCtrl.getMaxTime()));
				}
				if(command.Key=="StopPlayback" && command.IsEnabled) {
					this.footpedal.resetButtonStateToUp();
					audioPlayer.PlaybackStop();
				}
				if(command.Key=="TogglePlayback" && command.IsEnabled) {
					if(audioPlayer.IsPlaying()) {
						audioPlayer.PlaybackStop();
					} else {
						// Starting goes through PlaybackStart, which steps back and restores
						// direction, speed and volume.
						this.PlaybackStart();
					}
				}
				if(command.Key=="StartPlayback" && command.IsEnabled) {
					this.PlaybackStart();
				}
				if(command.Key=="ToggleMute" && command.IsEnabled) {
					toggleMute();
				}
				if (command.Key=="PlaySlower" && command.IsEnabled) {
					// Each step divides the speed by 1.15, with a floor of 0.5. Example: 1.0 goes
					// to 0.870, 0.756, 0.658, 0.572, then 0.5.
					setPlaybackSpeed(Math.Max(0.5f, playbackSpeedSlider.getSpeed()/1.15f));
				}
				if (command.Key=="PlayFaster" && command.IsEnabled) {
					// Each step multiplies the speed by 1.15, with a ceiling of 3.0. Example: 1.0
					// goes to 1.15, then 1.3225.
					setPlaybackSpeed(Math.Min(3.0f, playbackSpeedSlider.getSpeed()*1.15f));
				}
				if (command.Key=="PlayNormal" && command.IsEnabled) {
					setPlaybackSpeed(1.0f);
				}
				if(command.Key=="Options" && command.IsEnabled) {
					// A new options dialog is made each time, and only OK applies its values.
					OptionsDlg optionsDlg = new OptionsDlg(footpedal);
					if (optionsDlg.ShowDialog()==DialogResult.OK) {
						applyOptions(optionsDlg);
					}
				}
				if(command.Key=="OptimizePlayback" && command.IsEnabled) {
					toggleOptimizedPlayback();
				}
				if(command.Key=="Spellcheck" && command.IsEnabled) {
					// The result of SpellCheck is not used here.
					SpellCheck();
				}
				if(command.Key=="SaveUiLayout" && command.IsEnabled) {
					saveUiLayout();
				}
				// From About on, commands run without the IsEnabled check.
				if(command.Key=="About") {
					AboutDlg aboutDlg = new AboutDlg();
					aboutDlg.ShowDialog();
				}
				if(command.Key=="AttachCursorToPlaybackHighlighter") {
					cdsEditCtrl.AttachCaretToHighlight();
				}
				if(command.Key=="DeleteLeftWord") {
					cdsEditCtrl.GetVisibleSelection().DeleteLeftWord();
				}
				if(command.Key=="DeleteRightWord") {
					cdsEditCtrl.GetVisibleSelection().DeleteRightWord();
				}
				if(command.Key=="ToggleCase") {
					cdsEditCtrl.GetVisibleSelection().ToggleCase();
				}
				if(command.Key=="MovePlaybackHighlighterToCursor") {
					cdsEditCtrl.MoveHighlightToCaret();
				}
				if(command.Key=="Undo") {
					cdsEditCtrl.Undo();
				}
				if(command.Key=="Redo") {
					cdsEditCtrl.Redo();
				}
				if(command.Key=="Cut") {
					cdsEditCtrl.Cut();
				}
				if(command.Key=="Copy") {
					cdsEditCtrl.Copy();
				}
				if(command.Key=="Paste") {
					cdsEditCtrl.Paste();
				}
				if(command.Key=="Delete") {
					cdsEditCtrl.Delete();
				}
				if(command.Key=="SelectAll") {
					cdsEditCtrl.SelectAll();
				}
				if(command.Key=="Find") {
					cdsEditCtrl.Find();
				}
				if(command.Key=="InsertNormal") {
					insertNormal();
				}
				if(command.Key=="ViewLog") {
					// The dialog reads the log file as it stands when it opens.
					LogViewDlg dlg = new LogViewDlg();
					dlg.ShowDialog();
				}
				if(command.Key=="EditorView") {
					cdsEditCtrl_.Focus();
				}
				if(command.Key=="BadSoundFile") {
					// Each of these bookmark commands marks the current playback position; see
					// insertBookmark.
					insertBookmark("[Bad/ Incomplete Sound File]");
				}
				if(command.Key=="DictationUnclear") {
					insertBookmark("[Dictation Unclear]");
				}
				if(command.Key=="SplitJobBookmark") {
					insertBookmark("[Split Job]");
				}
				if(command.Key=="MeasureTypingSpeed") {
					new BenchmarkTypingSpeed(cdsEditCtrl_).run();
				}

				if(command.Key=="Help") {
					showHelp();
				}

				if (command.Key=="TableInsertTable") {
					// A new table has 2 rows and 2 columns.
					cdsEditCtrl.GetVisibleSelection().InsertTable(2, 2, "");
				}
				if (command.Key=="TableInsertRowBelow") {
					cdsEditCtrl.GetVisibleSelection().InsertTableRowBelow();
				}
				if (command.Key=="TableInsertRowAbove") {
					cdsEditCtrl.GetVisibleSelection().InsertTableRowAbove();
				}
				if (command.Key=="TableInsertColumnLeft") {
					cdsEditCtrl.GetVisibleSelection().InsertTableColumnLeft();
				}
				if (command.Key=="TableInsertColumnRight") {
					cdsEditCtrl.GetVisibleSelection().InsertTableColumnRight();
				}
				if (command.Key=="TableDeleteRow") {
					cdsEditCtrl.GetVisibleSelection().DeleteTableRows();
				}
				if (command.Key=="TableDeleteColumn") {
					cdsEditCtrl.GetVisibleSelection().DeleteTableColumns();
				}
				if (command.Key=="TableDeleteTable") {
					cdsEditCtrl.GetVisibleSelection().DeleteTable();
				}

				// Split and merge do nothing unless split jobs are enabled, even when reached
				// through a shortcut.
				if(command.Key=="SplitJobCmd" && this.splitJobsEnabled_) {
					splitJob();
				}

				if(command.Key=="MergeJobCmd" && this.splitJobsEnabled_) {
					mergeJob();
				}

				// After any command, the toggle buttons are refreshed from the new selection.
				updateEditButtonStatus();
			} catch(Exception exception) {
				// A failing command is shown and logged, and the toggle buttons are then not
				// refreshed for it.
				MessageBox.Show("Command failed:\n"+exception.Message);
				Logging.writeLogLine(exception);
			}
		}
		private void splitJob() {
			cdsEditCtrl.SplitDocument();
			JobResources jobResources = new JobResourcesFromJobEdit(currentEditJob, this.cdsEditCtrl_, this.cdsEditCtrl);
			// The new tab goes at the visible document index, read after the split.
			tabManager_.splitJob(cdsEditCtrl.GetVisibleDocumentIndex(), jobResources);
		}
		/// <summary>
		/// The visible document is joined to the next one, then TabManager gets the visible index.
		/// </summary>
		private void mergeJob() {
			cdsEditCtrl.JoinToNextDocument();
			tabManager_.mergeJob(cdsEditCtrl.GetVisibleDocumentIndex());
		}

		#region mute
		/// <summary>
		/// The new state is the inverse of the button's checked state, which serves as the mute
		/// flag.
		/// </summary>
		private void toggleMute() {
			bool newMute = !toolStripButtonMute.Checked;
			setMute(newMute);
		}
		/// <summary>
		/// Button, icon and player volume change together; setVolumeAccordingToUI reads the button
		/// back.
		/// </summary>
		private void setMute(bool isMute) {
			toolStripButtonMute.Checked = isMute;
			toolStripButtonMute.Image = isMute ? global::Communicator2.Properties.Resources.muted : global::Communicator2.Properties.Resources.notMuted;
			setVolumeAccordingToUI();
		}
		#endregion mute

		#region optimized playback
		private void toggleOptimizedPlayback() {
			bool newState = !optimizedPlaybackToolStripMenuItem.Checked;
			// The menu item and the toolbar button are kept in the same checked state, with the
			// menu item as the source.
			toolStripButtonOptimizedPlayback.Checked = optimizedPlaybackToolStripMenuItem.Checked = newState;
			setOptimizedPlaybackSpeed(cdsEditCtrl, newState);
		}
		#endregion optimized playback

		#region playback speed
		/// <summary>
		/// Both must be set: PlaybackStart and saveCurrentAuthorSpeed read the speed back from the
		/// slider, not from the player.
		/// </summary>
		private void setPlaybackSpeed(float speed) {
			audioPlayer.PlaybackSpeed = speed;
			playbackSpeedSlider.setSpeed(speed);			
		}
		#endregion playback

		#region contextHelp
		public void showHelp() {
			Help.ShowHelp(this, getHelpFile());
		}
		private string getHelpFile() {
			// The help file is looked up beside the exe.
			return Util.getExeDir()+"\\AnyModalClient.chm";
		}
		#endregion

		#region subsections
		private bool useCdaSubSections_;
		public bool UseCdaSubSections {
			get { return useCdaSubSections_; }
			set { useCdaSubSections_ = value; }
		}
		#endregion subsections

		/// <summary>
		/// The bookmark carries the current playback position of the editor's player.
		/// </summary>
		private void insertBookmark(string text) {
			int playbackPos = cdsEditCtrl.GetAudioPlayer().GetPlaybackPos();
			cdsEditCtrl.GetVisibleSelection().InsertBookmark(text, playbackPos, 500);
		}
		#region Options
		private static char[] separators = {' ','\n' };
		/// <summary>
		/// Called at construction and after OK in the options dialog, so the fields hold the last
		/// applied options.
		/// </summary>
		private void applyOptions(OptionsDlg dlg) {
			cdsEditCtrl.HighlightOnPlayback = dlg.getShowPlaybackHighlighter();
			cdsEditCtrl.ConfidenceThreshold = dlg.getConfidenceThreshold();
			cdsEditCtrl.SetFontSize(dlg.getFontSize());
			AutoAttachCaretToHighlightOnStartPlayback = dlg.getAutoAttachHighlighter();
			// Step used by the Rewind and Forward commands.
			this.rewindAndForwardTime_ = dlg.getRewindAndForwardTime();
			ignoreRecognizedCCs_ = dlg.getIgnoreRecognizedCCs();
			forceSpellingCheck_ = dlg.getForceSpellingCheck();
			// How far PlaybackStart steps back before playing.
			autoRewindTime_ = dlg.getAutoRewindTime();
			// Speed used while one footpedal forward or rewind pedal is down.
			forwardAndRewindSpeed_ = dlg.getForwardAndRewindSpeed();
			cdsEditCtrl.SpellCheckOnTheFly = dlg.getCheckSpellingDuringTyping();
			silentFootpedalRewind_ = dlg.getSilentFootpedalRewind();
			if(currentEditJob!=null) {
				logSomeOptionsInDocument();
			}
		}
		private void logSomeOptionsInDocument() {
			// Writes two playback option values into the loaded document's change log. It runs
			// after a job loads, and after options are applied while a job is open.
			cdsEditCtrl.LogDocumentChangeEvent("SetConfigOption AutoAttachCaretToHighlightOnStartPlayback " + AutoAttachCaretToHighlightOnStartPlayback.ToString());
			cdsEditCtrl.LogDocumentChangeEvent("SetConfigOption HighlightOnPlayback " + cdsEditCtrl.HighlightOnPlayback);
		}
		#endregion

		#region spell check

		/// <summary>
		/// True until ForceSpellCheck or applyOptions changes it; callers read it through
		/// getForceSpellCheck.
		/// </summary>
		private bool forceSpellingCheck_ = true;

		public void ForceSpellCheck(bool force) {
			forceSpellingCheck_ = force;
		}
		public bool getForceSpellCheck() {
			return forceSpellingCheck_;
		}
		/// <summary>
		/// Returns what SpellCheck2 reports, and shows the message when that is true.
		/// </summary>
		public bool SpellCheck() {
			bool foundWrongSpelling = cdsEditCtrl.SpellCheck2();

			if(foundWrongSpelling) {
				System.Windows.Forms.MessageBox.Show("Spell check complete");
			}
			return foundWrongSpelling;
		}
		#endregion spell check

		private void PlaybackStart() {
			// Playback always resumes a little before the current position, never below 0.
			// Example: position 4000 with the default rewind of 1000 restarts at 3000. Direction,
			// speed and volume are restored from the UI, because footpedal forward and rewind
			// override all three.
			audioPlayer.SetPlaybackPos(Math.Max(audioPlayer.GetPlaybackPos()-autoRewindTime_, 0));
			audioPlayer.RewindPlayback = false;			
			audioPlayer.PlaybackSpeed = playbackSpeedSlider.getSpeed();
			setVolumeAccordingToUI();
			audioPlayer.PlaybackStart();
			if(this.AutoAttachCaretToHighlightOnStartPlayback) {
				cdsEditCtrl.AttachCaretToHighlight();
			}
		}
		private void setOptimizedPlaybackSpeed(AnyModalEditCtrl2Lib.ICdsEditorCtrl cdsEditCtrl, bool optimized) {
			// In optimized mode silence plays at 10x. Otherwise it plays at normal speed.
			audioPlayer.SilenceSpeed = optimized ? 10.0f : 1.0f;
		}

		#region event handlers
		/// <summary>
		/// Errors from setting the position are dropped without logging.
		/// </summary>
		private void playbackTimeCtrl_currentTimeChanged(object sender, EventArgs e) {
			try {
				audioPlayer.SetPlaybackPos(playbackTimeCtrl.getCurrentTime());
			} catch(Exception) {
			}
		}
		/// <summary>
		/// Slider changes go to the player only; the speed is stored for the author from the slider
		/// when the job changes or the form closes.
		/// </summary>
		private void playbackSpeedSlider_posChanged(object sender, EventArgs e) {
			try {
				audioPlayer.PlaybackSpeed = playbackSpeedSlider.getSpeed();
			} catch(Exception exception) {
				Logging.writeLogLine(exception);
			}
		}
		private void volumeSlider_posChanged(object sender, EventArgs e) {
			try {
				bool isMute = toolStripButtonMute.Checked;
				if(isMute) {
					// Moving the volume slider always unmutes.
					setMute(false);
				}
				setVolumeAccordingToUI();
			} catch(Exception exception) {
				Logging.writeLogLine(exception);
			}
		}
		private void setVolumeAccordingToUI() {
			bool isMute = toolStripButtonMute.Checked;
			// Volume is the slider's position divided by its maximum of 100. Example: 35 gives
			// 0.35. When muted it is 0.
			audioPlayer.PlaybackVolume = isMute ? 0 : ((float)volumeSlider.getPos())/((float)volumeSlider.getMax());
		}
		#endregion event handlers

		#region status bar

		/// <summary>
		/// Furthest position heard while playing the current job; reset to 0 in loadJob and used by
		/// didPlayTillEndOfAudio.
		/// </summary>
		private int maxPlaybackPos_;

		public void setStatusBarText(string text) {
			toolStripStatusLabel.Text = text;
		}
		#endregion status bar

		private void cdsEditCtrl_CursorChangedEvent(object sender, System.EventArgs e) {
			try {
				// Restarting the 200 ms timer on every cursor move gives one toolbar refresh, 200
				// ms after the last move in a burst.
				cursorChangedEventTimer_.Stop();
				cursorChangedEventTimer_.Start();
			} catch(Exception exception) {
				Logging.writeLogLine(exception);
			}
		}
		private void cursorChangedEventTimer__Tick(object sender, System.EventArgs e) {
			try {
				// The timer is stopped first so each burst gives exactly one tick.
				cursorChangedEventTimer_.Stop();
				updateEditButtonStatus();
			} catch(Exception exception) {
				Logging.writeLogLine(exception);
			}
		}
		public Footpedal Footpedal {
			get { return this.footpedal; }
		}

		#region footpedal
		/// <summary>
		/// Pedal forward and rewind play at this speed, 5 by default.
		/// </summary>
		private int forwardAndRewindSpeed_ = 5;
		private int rewindAndForwardTime_ = 500;
		
		/// <summary>
		/// When true, pedal forward and rewind play with volume 0.
		/// </summary>
		private bool silentFootpedalRewind_;
		private bool ignoreRecognizedCCs_;
		private int autoRewindTime_ = 1000;
		/// <summary>
		/// Pedal states arrive as a full snapshot of all three buttons, not as single presses.
		/// </summary>
		void FootpedalListener.footpedalButtonStateChanged(bool rewindPressed, bool playPressed, bool forwardPressed) {
			// Fast forward or rewind runs only while exactly one of those two pedals is down. With
			// both down, the play pedal decides. With nothing pressed, playback stops.
			if(forwardPressed && !rewindPressed) {
				// The player keeps this direction and speed until PlaybackStart sets them again
				// from the UI.
				audioPlayer.RewindPlayback = false;
				audioPlayer.PlaybackSpeed = forwardAndRewindSpeed_;
				if(silentFootpedalRewind_) {
					// With silent rewind on, volume stays at 0 until the next PlaybackStart
					// restores it from the UI.
					audioPlayer.PlaybackVolume = 0;
				}
				audioPlayer.PlaybackStart();
				cdsEditCtrl.LogDocumentChangeEvent("FootpedalFwdPressed");
			}else if(rewindPressed && !forwardPressed) {
				audioPlayer.RewindPlayback = true;
				audioPlayer.PlaybackSpeed = forwardAndRewindSpeed_;
				if(silentFootpedalRewind_) {
					audioPlayer.PlaybackVolume = 0;
				}
				audioPlayer.PlaybackStart();
				cdsEditCtrl.LogDocumentChangeEvent("FootpedalRwdPressed");
			}else if(playPressed) {
				this.PlaybackStart();			
				cdsEditCtrl.LogDocumentChangeEvent("FootpedalPlayPressed");
			}else {
				// Releasing all pedals stops playback; the next play press goes through
				// PlaybackStart, which steps back autoRewindTime_.
				audioPlayer.PlaybackStop();
			}
		}
		#endregion footpedal

		#region shortcuts

		// needed due to bug with nested menus and shortcuts as they seem to be
		// activated even when the containng top level menu isn't visible. This
		// show up especially when changing shortcut to the same as one of these.
		private void eraseShortCutsAsTempWorkaround() {
			// These are Undo, Redo, Cut, Copy, Paste, Delete and Select All; their commands still
			// run from the menu without a shortcut.
			ToolStripMenuItem[] itemsWhichClashWithUIForm = new ToolStripMenuItem[] {undoToolStripMenuItem,redoToolStripMenuItem,cutToolStripMenuItem,copyToolStripMenuItem,pasteToolStripMenuItem,deleteToolStripMenuItem,selectAllToolStripMenuItem};
			foreach(ToolStripMenuItem item in itemsWhichClashWithUIForm) {
				item.ShortcutKeys = Keys.None;
			}
		}
		#endregion shortcuts

		#region custom control forwarding
		/// <summary>
		/// A new work type from the custom control applies its model to the visible document.
		/// </summary>
		void DradeRo.CustomControlListener.workTypeChanged(AnyModalCds.DocumentModel dm) {
			this.setDocumentModel(dm);
		}
		#endregion

		#region get/set multiple audio streaming
		private void jobEdit_audioStreamingCompleteEvent(object sender, EventArgs e) {
			// The casts expect a JobEdit sender and EventArgsInt arguments, as loadJob passes when
			// it replays events.
			EventArgsInt intEvent = (EventArgsInt)e;
			JobEdit jobEdit = (JobEdit)sender;
			// Handlers stay attached to every job that was ever loaded. Events from a job that is
			// no longer current are ignored.
			if(jobEdit!=this.currentEditJob) {
				return;
			}

			int segmentX = intEvent.val;
			audioStreamingComplete(jobEdit, segmentX);
		}
		private void audioStreamingComplete(JobEdit jobEdit, int segmentX) {
			int addendumsN = jobEdit.getAddendums().Length;
			int segmentsN = 1+addendumsN;
			int nextSegment = 1+segmentX;
			// Only completion of the last segment tells the player that streaming is over.
			// Example: 2 addendums give 3 segments, and only segment 2 completing triggers it.
			if(nextSegment>=segmentsN) {
				this.audioPlayer.AudioStreamingComplete();
			}
		}

		private void jobEdit_audioStreamingStartedEvent(object sender, EventArgs e) {
			EventArgsInt intEvent = (EventArgsInt)e;
			JobEdit jobEdit = (JobEdit)sender;
			// Same rule as the completion handler: events from a job that is no longer current are
			// ignored.
			if(jobEdit!=this.currentEditJob) {
				return;
			}
			int segmentX = intEvent.val;
			audioStreamingStarted(jobEdit, segmentX);
		}
		/// <summary>
		/// Each segment's stream is asked from the job and wrapped so the player can read it.
		/// </summary>
		private void audioStreamingStarted(JobEdit jobEdit, int segmentX) {
			ManagedIStream managedStream = new ManagedIStream(jobEdit.getAudioStream(segmentX));
			// Each stream is kept so closeAudioStreams can close it on reset or on a failed load.
			loadedAudioStreams_.Add(managedStream);
		
			// Segment 0 replaces the player's audio. Every later segment is appended as addendum
			// audio.
			if(segmentX==0) {
				audioPlayer.LoadAudioFromStream(managedStream);
			} else {
				audioPlayer.LoadAddendumAudioFromStream(managedStream);				
			}
		}
		#endregion get/set multiple audio streaming

		/// <summary>
		/// sender is the tab's UserControl, and its Name is what gets logged.
		/// </summary>
		private void tab_Enter(object sender, EventArgs e) {
			try {
				UserControl userControl = (UserControl)sender;
				// Focus changes are logged only while a job is loaded.
				if(this.cdsEditCtrl!=null && this.currentEditJob!=null) {
					this.cdsEditCtrl.LogFocusChangeEvent(userControl.Name);
				}
			} catch(Exception exception) {
				Logging.writeLogLine(exception);
			}
		}

		private void MainForm_Activated(object sender, EventArgs e) {
			// The footpedal follows form activation only when that option was turned on.
			if(this.deactivateFootpedalWhenLoosingFocus_) {
				footpedal.StartFootpedal();
			}
		}
		private void MainForm_Deactivate(object sender, EventArgs e) {
			if(this.deactivateFootpedalWhenLoosingFocus_) {
				footpedal.StopFootpedal();
			}
		}
		/// <summary>
		/// Set by callers and read by the Activated and Deactivate handlers.
		/// </summary>
		public void deactivateFootpedalWhenLoosingFocus(bool b) {
			this.deactivateFootpedalWhenLoosingFocus_ = b;
		}
		/// <summary>
		/// Low-confidence text is red, and only text that is also relevant is underlined.
		/// </summary>
		public void highlightConfidence() {
			cdsEditCtrl.SetRenderStyle("SPAN.lowConfidence", "color", "red");
			cdsEditCtrl.SetRenderStyle("SPAN.lowConfidenceAndIsRelevant", "color", "red");
			cdsEditCtrl.SetRenderStyle("SPAN.lowConfidence", "textDecoration", "none");
			cdsEditCtrl.SetRenderStyle("SPAN.lowConfidenceAndIsRelevant", "textDecoration", "underline");
		}
		/// <summary>
		/// Turns on relevant-text highlighting and shows that text red and underlined.
		/// </summary>
		public void highlightRelevant() {
			cdsEditCtrl.HighlightRelevantText = true;
			cdsEditCtrl.SetRenderStyle("SPAN.isRelevant", "color", "red");
			cdsEditCtrl.SetRenderStyle("SPAN.isRelevant", "textDecoration", "underline");
		}
		public bool RelevantTextEnabled { set { cdsEditCtrl.HighlightRelevantText = value; } }
		/// <summary>
		/// Each style is also echoed to the console before it goes to the editor.
		/// </summary>
		public void SetRenderStyle(string tagName, string styleAttribName, string styleAttrivValue) {
			System.Console.WriteLine("SetRenderStyle " + tagName + " " + styleAttribName + " " + styleAttrivValue);
			cdsEditCtrl.SetRenderStyle(tagName, styleAttribName, styleAttrivValue);
		}
		/// <summary>
		/// Spaces and capitals are normalized on the selection the insert leaves, then unselect
		/// collapses it.
		/// </summary>
		public void insertUnselectedNormal(string xml) {
			insertNormal(xml);
			cdsEditCtrl.GetVisibleSelection().NormalizeSpacesAndAutoCap();
			unselect();
		}
		public void unselect() {
			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			ITextPointer begin = selection.GetBegin();
			ITextPointer end = selection.GetEnd();
			// The selection collapses to its end, which leaves the caret after the inserted text.
			begin.MoveTo(end);
			selection.Select();
		}
		/// <summary>
		/// The range is stretched from document start to end to read all its text; Select is not
		/// called.
		/// </summary>
		public string getDocumentText() {
			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			ITextPointer begin = selection.GetBegin();
			ITextPointer end = selection.GetEnd();
			begin.MoveToBeginOfDocument();
			end.MoveToEndOfDocument();
			return selection.GetText();
		}

		public ArrayList GetSectionsAsText() {
			ArrayList sections = new ArrayList();
			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			ITextPointer selBegin = selection.GetBegin();
			ITextPointer selEnd = selection.GetEnd();
			selBegin.MoveToBeginOfDocument();
			selEnd.MoveTo(selBegin);
			// Each entry runs from one section title to the next. Text before the first title is
			// not included. With no titles the list is empty.
			while (selBegin.MoveToNextSectionTitleBegin()) {
				selEnd.MoveTo(selBegin);
				selEnd.MoveToNextSectionTitleBegin();

				sections.Add(selection.GetText());
			}
			return sections;
		}

		public string GetCurrentSectionsAsXml() {
			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			ITextPointer selEnd = selection.GetEnd();
			ITextPointer selBegin = selection.GetEnd();
			selEnd.MoveToPrevSectionTitleBegin();
			selBegin.MoveToNextSectionTitleBegin();

			return selection.GetCdsFragmentAsXmlString();
		}

		public void ReplaceCurrentSectionWithXml(string xmlFragment) {
			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			ITextPointer selEnd = selection.GetEnd();
			ITextPointer selBegin = selection.GetEnd();
			selEnd.MoveToPrevSectionTitleBegin();
			selBegin.MoveToNextSectionTitleBegin();
			selection.Select();
			insertNormal(xmlFragment);
			selection = cdsEditCtrl.GetVisibleSelection();
			selection.GetEnd().MoveTo(selection.GetBegin());
			// After the replacement, the selection collapses to its start.
			selection.Select();
		}
		/// <summary>
		/// Searches from the document start.
		/// </summary>
		public bool findAndSelect(string text) {
			return findAndSelect(text, true);
		}
		/// <summary>
		/// Collapses the selection to its end, leaving the caret after it.
		/// </summary>
		public void MoveCursorToRight() {
			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			ITextPointer selBegin = selection.GetBegin();
			ITextPointer selEnd = selection.GetEnd();
			selBegin.MoveTo(selEnd);
			selection.Select();
		}
		/// <summary>
		/// A window of exactly text.Length characters slides forward one character at a time. It
		/// starts at the document start, or at the current selection's end. It returns false when
		/// the window can no longer move.
		/// </summary>
		public bool findAndSelectChars(string text, bool fromBegin, bool extendSelection) {
			// With an empty text the empty window at the start point matches at once.
			int nChars = text.Length;

			// Two selection objects are taken; oldSelection is read only when extending.
			ITextRange oldSelection = cdsEditCtrl.GetVisibleSelection();
			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			ITextPointer selBegin = selection.GetBegin();
			ITextPointer selEnd = selection.GetEnd();

			if(fromBegin) {
				selEnd.MoveToBeginOfDocument();
			}

			// Begin joins end, so the window starts empty at the search start.
			selBegin.MoveTo(selEnd);

			while(true) {
				string cur = selection.GetText();
				// The window is grown or shrunk until its text has exactly nChars characters,
				// since one pointer step may not add exactly one character.
				while(cur.Length<nChars) {
					if(!selEnd.MoveToNextChar()) {
						return false;
					}
					cur = selection.GetText();
				}
				while(cur.Length>nChars) {
					if(!selEnd.MoveToPrevChar()) {
						return false;
					}
					cur = selection.GetText();
				}

				if(cur==text) {
					if(extendSelection) {
						// Extending selects from the old selection's start, then pulls each end
						// inward by one character.
						selection.GetBegin().MoveTo(oldSelection.GetBegin());
						selection.GetBegin().MoveToNextChar();
						selection.GetEnd().MoveToPrevChar();
					}
					selection.Select();
					return true;
				}
				// Both ends step one character, then the length check runs again for the new
				// window.
				if(!selBegin.MoveToNextChar()) {
					return false;
				}
				selEnd.MoveToNextChar();
			}
		}
		/// <summary>
		/// Example: searching "Dr. Smith," matches the document words "dr smith", since case and
		/// the marks . : , ; are ignored.
		/// </summary>
		public bool findAndSelect(string text, bool fromBegin) {
			// The search words are split on any whitespace. The document words are split only on
			// space and newline.
			string[] words = text.Trim().Split(null);

			ITextRange selection = cdsEditCtrl.GetVisibleSelection();
			ITextPointer selBegin = selection.GetBegin();
			ITextPointer selEnd = selection.GetEnd();

			// Either way the window starts as one word: the next word end and the begin of that
			// word.
			if(fromBegin) {
				selEnd.MoveToBeginOfDocument();				
				selEnd.MoveToNextWordEnd();
				selBegin.MoveTo(selEnd);
				selBegin.MoveToPrevWordBegin();
			} else {
				selEnd.MoveToNextWordEnd();				
				selBegin.MoveTo(selEnd);
				selBegin.MoveToPrevWordBegin();
			}
			
			// The document window is widened or narrowed to the same word count as the search. It
			// then moves forward one word at a time until the words match, ignoring case and . : ,
			// ;
			while(true) {
				// Document text splits on space and newline only, so two spaces in a row give an
				// empty entry that counts toward the word total.
				string[] windowWords = getWords(selection.GetText());
				while(windowWords.Length<words.Length) {
					if(!selEnd.MoveToNextWordEnd()) {
						return false;
					}
					windowWords = getWords(selection.GetText());
				}
				while(windowWords.Length>words.Length) {
					if(!selEnd.MoveToPrevWordEnd()) {
						return false;
					}
					windowWords = getWords(selection.GetText());
				}
			
				if(isEqualIgnoringPunctAndCase(windowWords, words)) {
					selection.Select();
					return true;
				}
				// The window moves one word forward at both ends, and its word count is checked
				// again.
				if(!selBegin.MoveToNextWordBegin()) {
					return false;
				}
				selEnd.MoveToNextWordEnd();
			}
		}
		private string[] getWords(string text) {
			return text.Split(separators);
		}
		/// <summary>
		/// Returns -1 at the end of input, otherwise the next character that is not . : , or ;.
		/// </summary>
		private int getNextCharIgnoringPunct(TextReader reader) {
			while(true) {
				int chr = reader.Read();
				if(chr==-1) {
					return chr;
				}
				// These four marks are skipped anywhere in a word. Example: "dr." equals "dr", and
				// "a,b" equals "ab".
				if(chr=='.' || chr==':' || chr==',' || chr==';') {
					continue;
				}
				return chr;
			}			
		}
		private char lowercase(char c) {
			if('A'<=c || c<='Z') {
				return (char)(c-'A'+'a');
			}
			return c;
		}
		/// <summary>
		/// Both words are lowercased first, then compared character by character with the four
		/// marks skipped: "Smith," equals "smith".
		/// </summary>
		private bool isEqualIgnoringPunctAndCase(string w1, string w2) {
			TextReader r1 = new StringReader(w1.ToLower());
			TextReader r2 = new StringReader(w2.ToLower());
			while(true) {
				int chr1 = getNextCharIgnoringPunct(r1);
				int chr2 = getNextCharIgnoringPunct(r2);
				// Words are equal only when both run out at the same time.
				if(chr1==-1 || chr2==-1) {
					return chr1==-1 && chr2==-1;
				}
				if(lowercase((char)chr1)!=lowercase((char)chr2)) {
					return false;
				}
			}
		}
		/// <summary>
		/// Word lists must have the same length and match pairwise in order.
		/// </summary>
		private bool isEqualIgnoringPunctAndCase(string[] seq1, string[] seq2) {
			if(seq1.Length!=seq2.Length) {
				return false;
			}
			for(int n=0; n!=seq1.Length; ++n) {
				if(!isEqualIgnoringPunctAndCase(seq1[n], seq2[n])) {
					return false;
				}
			}
			return true;
		}
		public void replaceText(AnyModalEditCtrl2Lib.ITextRange range, string text) {
			range.ReplaceText(text);
		}
		public void ToggleBold() {
			cdsEditCtrl.GetVisibleSelection().ToggleBold();
		}
		public void ToggleItalic() {
			cdsEditCtrl.GetVisibleSelection().ToggleItalic();
		}
		public void ToggleUnderline() {
			cdsEditCtrl.GetVisibleSelection().ToggleUnderline();
		}
		/// <summary>
		/// Only this toggle raises an event; the other Toggle methods do not.
		/// </summary>
		public void ToggleSection() {
			cdsEditCtrl.GetVisibleSelection().ToggleSection();
			OnSectionToggled(System.EventArgs.Empty);
		}
		public void ToggleSubSection() {
			cdsEditCtrl.GetVisibleSelection().ToggleSubSection();
		}
		public void ToggleList() {
			cdsEditCtrl.GetVisibleSelection().ToggleList();
		}
		/// <summary>
		/// Stored as screenLocation.xml beside the exe and read back by loadScreenLocation in the
		/// constructor.
		/// </summary>
		public void saveScreenLocation() {
			FormScreenLocation.save(this, getScreenLocationFileName());
		}
		public AxAnyModalEditCtrl2Lib.AxCdsEditorCtrl EditCtrl { get { return cdsEditCtrl_; } }
		public void loadScreenLocation() {
			FormScreenLocation.load(this, getScreenLocationFileName());
		}
		private string getScreenLocationFileName() {
			return Util.getExeDir()+"/screenLocation.xml";
		}
		public void checkGrammar() {
			cdsEditCtrl_.GrammarCheck();
		}
		/// <summary>
		/// A new engine is made for each call, so nothing registered carries over between scripts.
		/// </summary>
		public void executeScript(string script, object app) {
			IScriptEngine scriptEngine = new ScriptEngineClass();
			// The script sees the passed object under the name "app".
			scriptEngine.registerObject("app", app);
			scriptEngine.executeScript(script);
		}
		public AnyModalEditCtrl2Lib.ICdsEditorCtrl getEditorCtrl() {
			return this.cdsEditCtrl;
		}
		public AxAnyModalEditCtrl2Lib.AxCdsEditorCtrl getAxEditorCtrl() {
			return this.cdsEditCtrl_;
		}
		/// <summary>
		/// Wraps the editor's concept node in ConceptEventArgs for ConceptsDisplayed subscribers.
		/// </summary>
		private void cdsEditCtrl__ConceptsDisplayed(object sender, AxAnyModalEditCtrl2Lib._ICdsEditorEvents_ConceptsDisplayedEvent e) {
			OnConceptsDisplayed(new ConceptEventArgs(e.xmlDomNode));
		}
		public bool ConceptDisplayEnabled {
			set {
				cdsEditCtrl_.EnableConceptDisplay(value);
				// Removed first, so setting it again adds the handler only once.
				cdsEditCtrl_.ConceptsDisplayed-=new AxAnyModalEditCtrl2Lib._ICdsEditorEvents_ConceptsDisplayedEventHandler(cdsEditCtrl__ConceptsDisplayed);
				cdsEditCtrl_.ConceptsDisplayed+=new AxAnyModalEditCtrl2Lib._ICdsEditorEvents_ConceptsDisplayedEventHandler(cdsEditCtrl__ConceptsDisplayed);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.cdsEditCtrl_ = new AxAnyModalEditCtrl2Lib.AxCdsEditorCtrl();
			this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteLeftWordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteRightWordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparatorSplitJob = new System.Windows.Forms.ToolStripSeparator();
			this.splitJobToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mergeJobToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.normalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.bookmarkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.badIncompleteSoundFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dictationUnclearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitJobnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.formatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.subsectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.listToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.bookmarkToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.boldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.italicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.underlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toggleCaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.decreaseIndentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.increaseIndentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.playbackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rewindToBeginToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rewindToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startPlaybackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.forwardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopPlaybackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.togglePlaybackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.playSlowerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.normalSpeedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.playFasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optimizedPlaybackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.attachCursorToPlaybackHighlighterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.movePlaybackHighlighterToCursorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.checkSpellingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.measureTypingSpeedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolbarLayoutAndShortcutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.tableToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.rowAboveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rowBelowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.columnLeftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.columnRightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.tableToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.rowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.columnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.mainToolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonToggleSection = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonToggleList = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonBookmark = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonBold = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonItalic = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonUnderline = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonDedent = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonIndent = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonSpellCheck = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripTime = new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSpeed = new System.Windows.Forms.ToolStripLabel();
			this.toolStripButtonSpeedOne = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonOptimizedPlayback = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripVolume = new System.Windows.Forms.ToolStripLabel();
			this.toolStripButtonMute = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonRwdToBegin = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonRewind = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonPlay = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonForward = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonStop = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonOption = new System.Windows.Forms.ToolStripButton();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusNumLock = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusCapsLock = new System.Windows.Forms.ToolStripStatusLabel();
			this.contextMenuStripForMainMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemCustomizeShortcuts = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cdsEditCtrl_)).BeginInit();
			this.mainMenuStrip.SuspendLayout();
			this.mainToolStrip.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.contextMenuStripForMainMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			this.toolStripContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			// 
			// toolStripContainer1.BottomToolStripPanel
			// 
			this.toolStripContainer1.BottomToolStripPanelVisible = false;
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer);
			this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(755, 408);
			this.toolStripContainer1.LeftToolStripPanelVisible = false;
			this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.RightToolStripPanelVisible = false;
			this.toolStripContainer1.Size = new System.Drawing.Size(755, 457);
			this.toolStripContainer1.TabIndex = 0;
			this.toolStripContainer1.Text = "toolStripContainer1";
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.mainMenuStrip);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.mainToolStrip);
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.cdsEditCtrl_);
			this.splitContainer.Size = new System.Drawing.Size(755, 408);
			this.splitContainer.SplitterDistance = 487;
			this.splitContainer.TabIndex = 0;
			// 
			// cdsEditCtrl_
			// 
			this.cdsEditCtrl_.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cdsEditCtrl_.Enabled = true;
			this.cdsEditCtrl_.Location = new System.Drawing.Point(0, 0);
			this.cdsEditCtrl_.Name = "cdsEditCtrl_";
			this.cdsEditCtrl_.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("cdsEditCtrl_.OcxState")));
			this.cdsEditCtrl_.Size = new System.Drawing.Size(487, 408);
			this.cdsEditCtrl_.TabIndex = 0;
			// 
			// mainMenuStrip
			// 
			this.mainMenuStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.insertToolStripMenuItem,
            this.formatToolStripMenuItem,
            this.playbackToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.tableToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
			this.mainMenuStrip.Name = "mainMenuStrip";
			this.mainMenuStrip.Size = new System.Drawing.Size(755, 24);
			this.mainMenuStrip.TabIndex = 0;
			this.mainMenuStrip.Text = "Menu";
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripSeparator1,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator2,
            this.selectAllToolStripMenuItem,
            this.findToolStripMenuItem,
            this.toolStripSeparator3,
            this.deleteLeftWordToolStripMenuItem,
            this.deleteRightWordToolStripMenuItem,
            this.toolStripSeparatorSplitJob,
            this.splitJobToolStripMenuItem,
            this.mergeJobToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
			this.editToolStripMenuItem.Text = "&Edit";
			// 
			// undoToolStripMenuItem
			// 
			this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
			this.undoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z;
			this.undoToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.undoToolStripMenuItem.Tag = "Undo";
			this.undoToolStripMenuItem.Text = "&Undo";
			// 
			// redoToolStripMenuItem
			// 
			this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
			this.redoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y;
			this.redoToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.redoToolStripMenuItem.Tag = "Redo";
			this.redoToolStripMenuItem.Text = "&Redo";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(235, 6);
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X;
			this.cutToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.cutToolStripMenuItem.Tag = "Cut";
			this.cutToolStripMenuItem.Text = "Cu&t";
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.copyToolStripMenuItem.Tag = "Copy";
			this.copyToolStripMenuItem.Text = "&Copy";
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V;
			this.pasteToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.pasteToolStripMenuItem.Tag = "Paste";
			this.pasteToolStripMenuItem.Text = "Paste";
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.deleteToolStripMenuItem.Tag = "Delete";
			this.deleteToolStripMenuItem.Text = "&Delete";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(235, 6);
			// 
			// selectAllToolStripMenuItem
			// 
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A;
			this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.selectAllToolStripMenuItem.Tag = "SelectAll";
			this.selectAllToolStripMenuItem.Text = "Select A&ll";
			// 
			// findToolStripMenuItem
			// 
			this.findToolStripMenuItem.Name = "findToolStripMenuItem";
			this.findToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F;
			this.findToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.findToolStripMenuItem.Tag = "Find";
			this.findToolStripMenuItem.Text = "&Find";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(235, 6);
			// 
			// deleteLeftWordToolStripMenuItem
			// 
			this.deleteLeftWordToolStripMenuItem.Name = "deleteLeftWordToolStripMenuItem";
			this.deleteLeftWordToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.deleteLeftWordToolStripMenuItem.Tag = "DeleteLeftWord";
			this.deleteLeftWordToolStripMenuItem.Text = "Delete L&eft Word";
			// 
			// deleteRightWordToolStripMenuItem
			// 
			this.deleteRightWordToolStripMenuItem.Name = "deleteRightWordToolStripMenuItem";
			this.deleteRightWordToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Delete;
			this.deleteRightWordToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.deleteRightWordToolStripMenuItem.Tag = "DeleteRightWord";
			this.deleteRightWordToolStripMenuItem.Text = "Delete R&ight Word";
			// 
			// toolStripSeparatorSplitJob
			// 
			this.toolStripSeparatorSplitJob.Name = "toolStripSeparatorSplitJob";
			this.toolStripSeparatorSplitJob.Size = new System.Drawing.Size(235, 6);
			// 
			// splitJobToolStripMenuItem
			// 
			this.splitJobToolStripMenuItem.Name = "splitJobToolStripMenuItem";
			this.splitJobToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.splitJobToolStripMenuItem.Tag = "SplitJobCmd";
			this.splitJobToolStripMenuItem.Text = "&Split Job";
			// 
			// mergeJobToolStripMenuItem
			// 
			this.mergeJobToolStripMenuItem.Name = "mergeJobToolStripMenuItem";
			this.mergeJobToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.mergeJobToolStripMenuItem.Tag = "MergeJobCmd";
			this.mergeJobToolStripMenuItem.Text = "&Merge Job";
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editorToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(46, 20);
			this.viewToolStripMenuItem.Text = "&View";
			// 
			// editorToolStripMenuItem
			// 
			this.editorToolStripMenuItem.Name = "editorToolStripMenuItem";
			this.editorToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D0;
			this.editorToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.editorToolStripMenuItem.Tag = "EditorView";
			this.editorToolStripMenuItem.Text = "Editor";
			// 
			// insertToolStripMenuItem
			// 
			this.insertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.normalToolStripMenuItem,
            this.bookmarkToolStripMenuItem});
			this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
			this.insertToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
			this.insertToolStripMenuItem.Text = "&Insert";
			// 
			// normalToolStripMenuItem
			// 
			this.normalToolStripMenuItem.Name = "normalToolStripMenuItem";
			this.normalToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.normalToolStripMenuItem.Tag = "InsertNormal";
			this.normalToolStripMenuItem.Text = "&Normal";
			// 
			// bookmarkToolStripMenuItem
			// 
			this.bookmarkToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.badIncompleteSoundFileToolStripMenuItem,
            this.dictationUnclearToolStripMenuItem,
            this.splitJobnToolStripMenuItem});
			this.bookmarkToolStripMenuItem.Name = "bookmarkToolStripMenuItem";
			this.bookmarkToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.bookmarkToolStripMenuItem.Text = "&Bookmark";
			// 
			// badIncompleteSoundFileToolStripMenuItem
			// 
			this.badIncompleteSoundFileToolStripMenuItem.Name = "badIncompleteSoundFileToolStripMenuItem";
			this.badIncompleteSoundFileToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.badIncompleteSoundFileToolStripMenuItem.Tag = "BadSoundFile";
			this.badIncompleteSoundFileToolStripMenuItem.Text = "&Bad/Incomplete Sound File";
			// 
			// dictationUnclearToolStripMenuItem
			// 
			this.dictationUnclearToolStripMenuItem.Name = "dictationUnclearToolStripMenuItem";
			this.dictationUnclearToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.dictationUnclearToolStripMenuItem.Tag = "DictationUnclear";
			this.dictationUnclearToolStripMenuItem.Text = "&Dictation Unclear";
			// 
			// splitJobnToolStripMenuItem
			// 
			this.splitJobnToolStripMenuItem.Name = "splitJobnToolStripMenuItem";
			this.splitJobnToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.splitJobnToolStripMenuItem.Tag = "SplitJobBookmark";
			this.splitJobnToolStripMenuItem.Text = "&Split Job";
			// 
			// formatToolStripMenuItem
			// 
			this.formatToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sectionToolStripMenuItem,
            this.subsectionToolStripMenuItem,
            this.listToolStripMenuItem,
            this.bookmarkToolStripMenuItem1,
            this.toolStripSeparator4,
            this.boldToolStripMenuItem,
            this.italicToolStripMenuItem,
            this.underlineToolStripMenuItem,
            this.toggleCaseToolStripMenuItem,
            this.toolStripSeparator5,
            this.decreaseIndentToolStripMenuItem,
            this.increaseIndentToolStripMenuItem});
			this.formatToolStripMenuItem.Name = "formatToolStripMenuItem";
			this.formatToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
			this.formatToolStripMenuItem.Text = "F&ormat";
			// 
			// sectionToolStripMenuItem
			// 
			this.sectionToolStripMenuItem.Name = "sectionToolStripMenuItem";
			this.sectionToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N;
			this.sectionToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.sectionToolStripMenuItem.Tag = "Section";
			this.sectionToolStripMenuItem.Text = "&Section";
			// 
			// subsectionToolStripMenuItem
			// 
			this.subsectionToolStripMenuItem.Name = "subsectionToolStripMenuItem";
			this.subsectionToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.N;
			this.subsectionToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.subsectionToolStripMenuItem.Tag = "Subsection";
			this.subsectionToolStripMenuItem.Text = "Subsec&tion";
			// 
			// listToolStripMenuItem
			// 
			this.listToolStripMenuItem.Name = "listToolStripMenuItem";
			this.listToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L;
			this.listToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.listToolStripMenuItem.Tag = "List";
			this.listToolStripMenuItem.Text = "&List";
			// 
			// bookmarkToolStripMenuItem1
			// 
			this.bookmarkToolStripMenuItem1.Name = "bookmarkToolStripMenuItem1";
			this.bookmarkToolStripMenuItem1.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B;
			this.bookmarkToolStripMenuItem1.Size = new System.Drawing.Size(252, 22);
			this.bookmarkToolStripMenuItem1.Tag = "Bookmark";
			this.bookmarkToolStripMenuItem1.Text = "Book&mark";
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(249, 6);
			// 
			// boldToolStripMenuItem
			// 
			this.boldToolStripMenuItem.Name = "boldToolStripMenuItem";
			this.boldToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.boldToolStripMenuItem.Tag = "Bold";
			this.boldToolStripMenuItem.Text = "&Bold";
			// 
			// italicToolStripMenuItem
			// 
			this.italicToolStripMenuItem.Name = "italicToolStripMenuItem";
			this.italicToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.italicToolStripMenuItem.Tag = "Italic";
			this.italicToolStripMenuItem.Text = "&Italic";
			// 
			// underlineToolStripMenuItem
			// 
			this.underlineToolStripMenuItem.Name = "underlineToolStripMenuItem";
			this.underlineToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.underlineToolStripMenuItem.Tag = "Underline";
			this.underlineToolStripMenuItem.Text = "&Underline";
			// 
			// toggleCaseToolStripMenuItem
			// 
			this.toggleCaseToolStripMenuItem.Name = "toggleCaseToolStripMenuItem";
			this.toggleCaseToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U;
			this.toggleCaseToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.toggleCaseToolStripMenuItem.Tag = "ToggleCase";
			this.toggleCaseToolStripMenuItem.Text = "Toggle &Case";
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(249, 6);
			// 
			// decreaseIndentToolStripMenuItem
			// 
			this.decreaseIndentToolStripMenuItem.Name = "decreaseIndentToolStripMenuItem";
			this.decreaseIndentToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.M;
			this.decreaseIndentToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.decreaseIndentToolStripMenuItem.Tag = "Outdent";
			this.decreaseIndentToolStripMenuItem.Text = "&Decrease Indent";
			// 
			// increaseIndentToolStripMenuItem
			// 
			this.increaseIndentToolStripMenuItem.Name = "increaseIndentToolStripMenuItem";
			this.increaseIndentToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M;
			this.increaseIndentToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
			this.increaseIndentToolStripMenuItem.Tag = "Indent";
			this.increaseIndentToolStripMenuItem.Text = "I&ncrease Indent";
			// 
			// playbackToolStripMenuItem
			// 
			this.playbackToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rewindToBeginToolStripMenuItem,
            this.rewindToolStripMenuItem,
            this.startPlaybackToolStripMenuItem,
            this.forwardToolStripMenuItem,
            this.stopPlaybackToolStripMenuItem,
            this.togglePlaybackToolStripMenuItem,
            this.toolStripSeparator6,
            this.playSlowerToolStripMenuItem,
            this.normalSpeedToolStripMenuItem,
            this.playFasterToolStripMenuItem,
            this.optimizedPlaybackToolStripMenuItem,
            this.toolStripSeparator7,
            this.attachCursorToPlaybackHighlighterToolStripMenuItem,
            this.movePlaybackHighlighterToCursorToolStripMenuItem});
			this.playbackToolStripMenuItem.Name = "playbackToolStripMenuItem";
			this.playbackToolStripMenuItem.Size = new System.Drawing.Size(65, 20);
			this.playbackToolStripMenuItem.Text = "&Playback";
			// 
			// rewindToBeginToolStripMenuItem
			// 
			this.rewindToBeginToolStripMenuItem.Name = "rewindToBeginToolStripMenuItem";
			this.rewindToBeginToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F5;
			this.rewindToBeginToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.rewindToBeginToolStripMenuItem.Tag = "RewindToBegin";
			this.rewindToBeginToolStripMenuItem.Text = "Rewind to &Begin";
			// 
			// rewindToolStripMenuItem
			// 
			this.rewindToolStripMenuItem.Name = "rewindToolStripMenuItem";
			this.rewindToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.rewindToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.rewindToolStripMenuItem.Tag = "Rewind";
			this.rewindToolStripMenuItem.Text = "&Rewind";
			// 
			// startPlaybackToolStripMenuItem
			// 
			this.startPlaybackToolStripMenuItem.Name = "startPlaybackToolStripMenuItem";
			this.startPlaybackToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.startPlaybackToolStripMenuItem.Tag = "StartPlayback";
			this.startPlaybackToolStripMenuItem.Text = "&Start Playback";
			// 
			// forwardToolStripMenuItem
			// 
			this.forwardToolStripMenuItem.Name = "forwardToolStripMenuItem";
			this.forwardToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F7;
			this.forwardToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.forwardToolStripMenuItem.Tag = "Forward";
			this.forwardToolStripMenuItem.Text = "&Forward";
			// 
			// stopPlaybackToolStripMenuItem
			// 
			this.stopPlaybackToolStripMenuItem.Name = "stopPlaybackToolStripMenuItem";
			this.stopPlaybackToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.stopPlaybackToolStripMenuItem.Tag = "StopPlayback";
			this.stopPlaybackToolStripMenuItem.Text = "St&op Playback";
			// 
			// togglePlaybackToolStripMenuItem
			// 
			this.togglePlaybackToolStripMenuItem.Name = "togglePlaybackToolStripMenuItem";
			this.togglePlaybackToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F6;
			this.togglePlaybackToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.togglePlaybackToolStripMenuItem.Tag = "TogglePlayback";
			this.togglePlaybackToolStripMenuItem.Text = "&Toggle Playback";
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(364, 6);
			// 
			// playSlowerToolStripMenuItem
			// 
			this.playSlowerToolStripMenuItem.Name = "playSlowerToolStripMenuItem";
			this.playSlowerToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E;
			this.playSlowerToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.playSlowerToolStripMenuItem.Tag = "PlaySlower";
			this.playSlowerToolStripMenuItem.Text = "Play Slower";
			// 
			// normalSpeedToolStripMenuItem
			// 
			this.normalSpeedToolStripMenuItem.Name = "normalSpeedToolStripMenuItem";
			this.normalSpeedToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R;
			this.normalSpeedToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.normalSpeedToolStripMenuItem.Tag = "PlayNormal";
			this.normalSpeedToolStripMenuItem.Text = "Normal Speed";
			// 
			// playFasterToolStripMenuItem
			// 
			this.playFasterToolStripMenuItem.Name = "playFasterToolStripMenuItem";
			this.playFasterToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T;
			this.playFasterToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.playFasterToolStripMenuItem.Tag = "PlayFaster";
			this.playFasterToolStripMenuItem.Text = "Play Faster";
			// 
			// optimizedPlaybackToolStripMenuItem
			// 
			this.optimizedPlaybackToolStripMenuItem.Name = "optimizedPlaybackToolStripMenuItem";
			this.optimizedPlaybackToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.F;
			this.optimizedPlaybackToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.optimizedPlaybackToolStripMenuItem.Tag = "OptimizePlayback";
			this.optimizedPlaybackToolStripMenuItem.Text = "O&ptimize Playback";
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(364, 6);
			// 
			// attachCursorToPlaybackHighlighterToolStripMenuItem
			// 
			this.attachCursorToPlaybackHighlighterToolStripMenuItem.Name = "attachCursorToPlaybackHighlighterToolStripMenuItem";
			this.attachCursorToPlaybackHighlighterToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space;
			this.attachCursorToPlaybackHighlighterToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.attachCursorToPlaybackHighlighterToolStripMenuItem.Tag = "AttachCursorToPlaybackHighlighter";
			this.attachCursorToPlaybackHighlighterToolStripMenuItem.Text = "&Attach Cursor to Playback Highlighter";
			// 
			// movePlaybackHighlighterToCursorToolStripMenuItem
			// 
			this.movePlaybackHighlighterToCursorToolStripMenuItem.Name = "movePlaybackHighlighterToCursorToolStripMenuItem";
			this.movePlaybackHighlighterToCursorToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Space;
			this.movePlaybackHighlighterToCursorToolStripMenuItem.Size = new System.Drawing.Size(367, 22);
			this.movePlaybackHighlighterToCursorToolStripMenuItem.Tag = "MovePlaybackHighlighterToCursor";
			this.movePlaybackHighlighterToCursorToolStripMenuItem.Text = "&Move Playback Highlighter to Cursor";
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkSpellingToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.viewLogToolStripMenuItem,
            this.measureTypingSpeedToolStripMenuItem,
            this.saveToolbarLayoutAndShortcutsToolStripMenuItem});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
			this.toolsToolStripMenuItem.Text = "&Tools";
			// 
			// checkSpellingToolStripMenuItem
			// 
			this.checkSpellingToolStripMenuItem.Name = "checkSpellingToolStripMenuItem";
			this.checkSpellingToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F9;
			this.checkSpellingToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
			this.checkSpellingToolStripMenuItem.Tag = "Spellcheck";
			this.checkSpellingToolStripMenuItem.Text = "Check S&pelling";
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
			this.optionsToolStripMenuItem.Tag = "Options";
			this.optionsToolStripMenuItem.Text = "&Options";
			// 
			// viewLogToolStripMenuItem
			// 
			this.viewLogToolStripMenuItem.Name = "viewLogToolStripMenuItem";
			this.viewLogToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
			this.viewLogToolStripMenuItem.Tag = "ViewLog";
			this.viewLogToolStripMenuItem.Text = "View &Log";
			// 
			// measureTypingSpeedToolStripMenuItem
			// 
			this.measureTypingSpeedToolStripMenuItem.Name = "measureTypingSpeedToolStripMenuItem";
			this.measureTypingSpeedToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
			this.measureTypingSpeedToolStripMenuItem.Tag = "MeasureTypingSpeed";
			this.measureTypingSpeedToolStripMenuItem.Text = "Measure Typing Speed";
			// 
			// saveToolbarLayoutAndShortcutsToolStripMenuItem
			// 
			this.saveToolbarLayoutAndShortcutsToolStripMenuItem.Name = "saveToolbarLayoutAndShortcutsToolStripMenuItem";
			this.saveToolbarLayoutAndShortcutsToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
			this.saveToolbarLayoutAndShortcutsToolStripMenuItem.Tag = "SaveUiLayout";
			this.saveToolbarLayoutAndShortcutsToolStripMenuItem.Text = "&Save Toolbar Layout && Shortcuts";
			// 
			// tableToolStripMenuItem
			// 
			this.tableToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertToolStripMenuItem1,
            this.deleteToolStripMenuItem1});
			this.tableToolStripMenuItem.Name = "tableToolStripMenuItem";
			this.tableToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
			this.tableToolStripMenuItem.Text = "T&able";
			// 
			// insertToolStripMenuItem1
			// 
			this.insertToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tableToolStripMenuItem2,
            this.rowAboveToolStripMenuItem,
            this.rowBelowToolStripMenuItem,
            this.columnLeftToolStripMenuItem,
            this.columnRightToolStripMenuItem});
			this.insertToolStripMenuItem1.Name = "insertToolStripMenuItem1";
			this.insertToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
			this.insertToolStripMenuItem1.Text = "&Insert";
			// 
			// tableToolStripMenuItem2
			// 
			this.tableToolStripMenuItem2.Name = "tableToolStripMenuItem2";
			this.tableToolStripMenuItem2.Size = new System.Drawing.Size(207, 22);
			this.tableToolStripMenuItem2.Tag = "TableInsertTable";
			this.tableToolStripMenuItem2.Text = "&Table";
			// 
			// rowAboveToolStripMenuItem
			// 
			this.rowAboveToolStripMenuItem.Name = "rowAboveToolStripMenuItem";
			this.rowAboveToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
			this.rowAboveToolStripMenuItem.Tag = "TableInsertRowAbove";
			this.rowAboveToolStripMenuItem.Text = "Row &Above";
			// 
			// rowBelowToolStripMenuItem
			// 
			this.rowBelowToolStripMenuItem.Name = "rowBelowToolStripMenuItem";
			this.rowBelowToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Insert;
			this.rowBelowToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
			this.rowBelowToolStripMenuItem.Tag = "TableInsertRowBelow";
			this.rowBelowToolStripMenuItem.Text = "Row &Below";
			// 
			// columnLeftToolStripMenuItem
			// 
			this.columnLeftToolStripMenuItem.Name = "columnLeftToolStripMenuItem";
			this.columnLeftToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
			this.columnLeftToolStripMenuItem.Tag = "TableInsertColumnLeft";
			this.columnLeftToolStripMenuItem.Text = "Column &Left";
			// 
			// columnRightToolStripMenuItem
			// 
			this.columnRightToolStripMenuItem.Name = "columnRightToolStripMenuItem";
			this.columnRightToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Insert;
			this.columnRightToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
			this.columnRightToolStripMenuItem.Tag = "TableInsertColumnRight";
			this.columnRightToolStripMenuItem.Text = "Column &Right";
			// 
			// deleteToolStripMenuItem1
			// 
			this.deleteToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tableToolStripMenuItem1,
            this.rowToolStripMenuItem,
            this.columnsToolStripMenuItem});
			this.deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
			this.deleteToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
			this.deleteToolStripMenuItem1.Text = "&Delete";
			// 
			// tableToolStripMenuItem1
			// 
			this.tableToolStripMenuItem1.Name = "tableToolStripMenuItem1";
			this.tableToolStripMenuItem1.Size = new System.Drawing.Size(131, 22);
			this.tableToolStripMenuItem1.Tag = "TableDeleteTable";
			this.tableToolStripMenuItem1.Text = "Table";
			// 
			// rowToolStripMenuItem
			// 
			this.rowToolStripMenuItem.Name = "rowToolStripMenuItem";
			this.rowToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
			this.rowToolStripMenuItem.Tag = "TableDeleteRow";
			this.rowToolStripMenuItem.Text = "&Rows";
			// 
			// columnsToolStripMenuItem
			// 
			this.columnsToolStripMenuItem.Name = "columnsToolStripMenuItem";
			this.columnsToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
			this.columnsToolStripMenuItem.Tag = "TableDeleteColumn";
			this.columnsToolStripMenuItem.Text = "&Columns";
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.helpToolStripMenuItem1});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(43, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.aboutToolStripMenuItem.Tag = "About";
			this.aboutToolStripMenuItem.Text = "&About";
			// 
			// helpToolStripMenuItem1
			// 
			this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
			this.helpToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
			this.helpToolStripMenuItem1.Tag = "Help";
			this.helpToolStripMenuItem1.Text = "&Help";
			// 
			// mainToolStrip
			// 
			this.mainToolStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonToggleSection,
            this.toolStripButtonToggleList,
            this.toolStripSeparator8,
            this.toolStripButtonBookmark,
            this.toolStripButtonBold,
            this.toolStripButtonItalic,
            this.toolStripButtonUnderline,
            this.toolStripSeparator9,
            this.toolStripButtonDedent,
            this.toolStripButtonIndent,
            this.toolStripSeparator10,
            this.toolStripButtonSpellCheck,
            this.toolStripSeparator11,
            this.toolStripTime,
            this.toolStripSeparator12,
            this.toolStripSpeed,
            this.toolStripButtonSpeedOne,
            this.toolStripButtonOptimizedPlayback,
            this.toolStripSeparator13,
            this.toolStripVolume,
            this.toolStripButtonMute,
            this.toolStripSeparator14,
            this.toolStripButtonRwdToBegin,
            this.toolStripButtonRewind,
            this.toolStripButtonPlay,
            this.toolStripButtonForward,
            this.toolStripButtonStop,
            this.toolStripSeparator15,
            this.toolStripButtonOption});
			this.mainToolStrip.Location = new System.Drawing.Point(3, 24);
			this.mainToolStrip.Name = "mainToolStrip";
			this.mainToolStrip.Size = new System.Drawing.Size(589, 25);
			this.mainToolStrip.TabIndex = 1;
			// 
			// toolStripButtonToggleSection
			// 
			this.toolStripButtonToggleSection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonToggleSection.Image = global::Communicator2.Properties.Resources.header;
			this.toolStripButtonToggleSection.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonToggleSection.Name = "toolStripButtonToggleSection";
			this.toolStripButtonToggleSection.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonToggleSection.Tag = "Section";
			this.toolStripButtonToggleSection.Text = "Toggle Section";
			// 
			// toolStripButtonToggleList
			// 
			this.toolStripButtonToggleList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonToggleList.Image = global::Communicator2.Properties.Resources.list;
			this.toolStripButtonToggleList.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonToggleList.Name = "toolStripButtonToggleList";
			this.toolStripButtonToggleList.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonToggleList.Tag = "List";
			this.toolStripButtonToggleList.Text = "Toggle List";
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonBookmark
			// 
			this.toolStripButtonBookmark.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonBookmark.Image = global::Communicator2.Properties.Resources.bookmark;
			this.toolStripButtonBookmark.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonBookmark.Name = "toolStripButtonBookmark";
			this.toolStripButtonBookmark.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonBookmark.Tag = "Bookmark";
			this.toolStripButtonBookmark.Text = "Toggle Bookmark";
			// 
			// toolStripButtonBold
			// 
			this.toolStripButtonBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonBold.Image = global::Communicator2.Properties.Resources.bold;
			this.toolStripButtonBold.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonBold.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonBold.Name = "toolStripButtonBold";
			this.toolStripButtonBold.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonBold.Tag = "Bold";
			this.toolStripButtonBold.Text = "Toggle Bold";
			// 
			// toolStripButtonItalic
			// 
			this.toolStripButtonItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonItalic.Image = global::Communicator2.Properties.Resources.italic;
			this.toolStripButtonItalic.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonItalic.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonItalic.Name = "toolStripButtonItalic";
			this.toolStripButtonItalic.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonItalic.Tag = "Italic";
			this.toolStripButtonItalic.Text = "Toggle Italic";
			// 
			// toolStripButtonUnderline
			// 
			this.toolStripButtonUnderline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonUnderline.Image = global::Communicator2.Properties.Resources.underline;
			this.toolStripButtonUnderline.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonUnderline.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonUnderline.Name = "toolStripButtonUnderline";
			this.toolStripButtonUnderline.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonUnderline.Tag = "Underline";
			this.toolStripButtonUnderline.Text = "Toggle Underline";
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonDedent
			// 
			this.toolStripButtonDedent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDedent.Image = global::Communicator2.Properties.Resources.decIndent;
			this.toolStripButtonDedent.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonDedent.Name = "toolStripButtonDedent";
			this.toolStripButtonDedent.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonDedent.Tag = "Outdent";
			this.toolStripButtonDedent.Text = "Outdent";
			// 
			// toolStripButtonIndent
			// 
			this.toolStripButtonIndent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonIndent.Image = global::Communicator2.Properties.Resources.incIndent;
			this.toolStripButtonIndent.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonIndent.Name = "toolStripButtonIndent";
			this.toolStripButtonIndent.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonIndent.Tag = "Indent";
			this.toolStripButtonIndent.Text = "Indent";
			// 
			// toolStripSeparator10
			// 
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			this.toolStripSeparator10.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonSpellCheck
			// 
			this.toolStripButtonSpellCheck.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSpellCheck.Image = global::Communicator2.Properties.Resources.spell;
			this.toolStripButtonSpellCheck.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonSpellCheck.Name = "toolStripButtonSpellCheck";
			this.toolStripButtonSpellCheck.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonSpellCheck.Tag = "Spellcheck";
			this.toolStripButtonSpellCheck.Text = "Check Spelling";
			// 
			// toolStripSeparator11
			// 
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			this.toolStripSeparator11.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripTime
			// 
			this.toolStripTime.Name = "toolStripTime";
			this.toolStripTime.Size = new System.Drawing.Size(31, 22);
			this.toolStripTime.Text = "time";
			// 
			// toolStripSeparator12
			// 
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			this.toolStripSeparator12.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripSpeed
			// 
			this.toolStripSpeed.Name = "toolStripSpeed";
			this.toolStripSpeed.Size = new System.Drawing.Size(40, 22);
			this.toolStripSpeed.Text = "speed";
			// 
			// toolStripButtonSpeedOne
			// 
			this.toolStripButtonSpeedOne.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSpeedOne.Image = global::Communicator2.Properties.Resources._1;
			this.toolStripButtonSpeedOne.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonSpeedOne.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonSpeedOne.Name = "toolStripButtonSpeedOne";
			this.toolStripButtonSpeedOne.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonSpeedOne.Tag = "PlayNormal";
			this.toolStripButtonSpeedOne.Text = "Normal Speed";
			// 
			// toolStripButtonOptimizedPlayback
			// 
			this.toolStripButtonOptimizedPlayback.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonOptimizedPlayback.Image = global::Communicator2.Properties.Resources.flash;
			this.toolStripButtonOptimizedPlayback.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonOptimizedPlayback.Name = "toolStripButtonOptimizedPlayback";
			this.toolStripButtonOptimizedPlayback.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonOptimizedPlayback.Tag = "OptimizePlayback";
			this.toolStripButtonOptimizedPlayback.Text = "Optimized Playback";
			// 
			// toolStripSeparator13
			// 
			this.toolStripSeparator13.Name = "toolStripSeparator13";
			this.toolStripSeparator13.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripVolume
			// 
			this.toolStripVolume.Name = "toolStripVolume";
			this.toolStripVolume.Size = new System.Drawing.Size(46, 22);
			this.toolStripVolume.Text = "volume";
			// 
			// toolStripButtonMute
			// 
			this.toolStripButtonMute.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonMute.Image = global::Communicator2.Properties.Resources.notMuted;
			this.toolStripButtonMute.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonMute.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonMute.Name = "toolStripButtonMute";
			this.toolStripButtonMute.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonMute.Tag = "ToggleMute";
			this.toolStripButtonMute.Text = "Toggle Mute";
			// 
			// toolStripSeparator14
			// 
			this.toolStripSeparator14.Name = "toolStripSeparator14";
			this.toolStripSeparator14.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonRwdToBegin
			// 
			this.toolStripButtonRwdToBegin.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonRwdToBegin.Image = global::Communicator2.Properties.Resources.rewindToBegin;
			this.toolStripButtonRwdToBegin.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonRwdToBegin.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonRwdToBegin.Name = "toolStripButtonRwdToBegin";
			this.toolStripButtonRwdToBegin.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonRwdToBegin.Tag = "RewindToBegin";
			this.toolStripButtonRwdToBegin.Text = "Rewind to Begin";
			// 
			// toolStripButtonRewind
			// 
			this.toolStripButtonRewind.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonRewind.Image = global::Communicator2.Properties.Resources.rwd;
			this.toolStripButtonRewind.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonRewind.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonRewind.Name = "toolStripButtonRewind";
			this.toolStripButtonRewind.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonRewind.Tag = "Rewind";
			this.toolStripButtonRewind.Text = "Rewind";
			// 
			// toolStripButtonPlay
			// 
			this.toolStripButtonPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonPlay.Image = global::Communicator2.Properties.Resources.play;
			this.toolStripButtonPlay.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonPlay.Name = "toolStripButtonPlay";
			this.toolStripButtonPlay.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonPlay.Tag = "StartPlayback";
			this.toolStripButtonPlay.Text = "Start Playback";
			// 
			// toolStripButtonForward
			// 
			this.toolStripButtonForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonForward.Image = global::Communicator2.Properties.Resources.fwd;
			this.toolStripButtonForward.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonForward.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonForward.Name = "toolStripButtonForward";
			this.toolStripButtonForward.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonForward.Tag = "Forward";
			this.toolStripButtonForward.Text = "Forward";
			// 
			// toolStripButtonStop
			// 
			this.toolStripButtonStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonStop.Image = global::Communicator2.Properties.Resources.stop;
			this.toolStripButtonStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripButtonStop.ImageTransparentColor = System.Drawing.Color.White;
			this.toolStripButtonStop.Name = "toolStripButtonStop";
			this.toolStripButtonStop.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonStop.Tag = "StopPlayback";
			this.toolStripButtonStop.Text = "Stop Playback";
			// 
			// toolStripSeparator15
			// 
			this.toolStripSeparator15.Name = "toolStripSeparator15";
			this.toolStripSeparator15.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonOption
			// 
			this.toolStripButtonOption.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonOption.Image = global::Communicator2.Properties.Resources.prop;
			this.toolStripButtonOption.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonOption.Name = "toolStripButtonOption";
			this.toolStripButtonOption.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonOption.Tag = "Options";
			this.toolStripButtonOption.Text = "Options";
			// 
			// toolStripStatusLabel
			// 
			this.toolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(664, 18);
			this.toolStripStatusLabel.Spring = true;
			this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripStatusNumLock,
            this.toolStripStatusCapsLock});
			this.statusStrip1.Location = new System.Drawing.Point(0, 459);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(755, 23);
			this.statusStrip1.TabIndex = 1;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusNumLock
			// 
			this.toolStripStatusNumLock.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusNumLock.ForeColor = System.Drawing.SystemColors.ControlText;
			this.toolStripStatusNumLock.Name = "toolStripStatusNumLock";
			this.toolStripStatusNumLock.Size = new System.Drawing.Size(36, 18);
			this.toolStripStatusNumLock.Text = "NUM";
			// 
			// toolStripStatusCapsLock
			// 
			this.toolStripStatusCapsLock.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusCapsLock.Name = "toolStripStatusCapsLock";
			this.toolStripStatusCapsLock.Size = new System.Drawing.Size(40, 18);
			this.toolStripStatusCapsLock.Text = "CAPS";
			// 
			// contextMenuStripForMainMenu
			// 
			this.contextMenuStripForMainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCustomizeShortcuts});
			this.contextMenuStripForMainMenu.Name = "contextMenuStrip1";
			this.contextMenuStripForMainMenu.Size = new System.Drawing.Size(154, 26);
			// 
			// toolStripMenuItemCustomizeShortcuts
			// 
			this.toolStripMenuItemCustomizeShortcuts.Name = "toolStripMenuItemCustomizeShortcuts";
			this.toolStripMenuItemCustomizeShortcuts.Size = new System.Drawing.Size(153, 22);
			this.toolStripMenuItemCustomizeShortcuts.Text = "Customize...";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(755, 482);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.toolStripContainer1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.mainMenuStrip;
			this.Name = "MainForm";
			this.Text = "AnyModal Edit";
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.cdsEditCtrl_)).EndInit();
			this.mainMenuStrip.ResumeLayout(false);
			this.mainMenuStrip.PerformLayout();
			this.mainToolStrip.ResumeLayout(false);
			this.mainToolStrip.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.contextMenuStripForMainMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// COM interface of the editor, taken from cdsEditCtrl_ in the constructor and used by most
		/// editor calls.
		/// </summary>
		private ICdsEditorCtrl cdsEditCtrl;
		private AnyModalEditCtrl2Lib.IAudioPlayer audioPlayer;
		private TabManager tabManager_;
		/// <summary>
		/// True by default; setEditable changes it and loadJob applies it to each job.
		/// </summary>
		private bool editable_ = true;
		private DocModelDlg docModelDlg = new DocModelDlg();
		private NormalDlg normalDlg = new NormalDlg();
		/// <summary>
		/// Streams opened for the current job's audio segments; closeAudioStreams closes and
		/// replaces the list.
		/// </summary>
		private ArrayList loadedAudioStreams_ = new ArrayList();
		/// <summary>
		/// Started by loadJob with the job's snapshot file; stopped by reset, SaveSnapshot,
		/// saveCurrentJob, OnClosing and a failed load.
		/// </summary>
		private AutoSave autoSave_ = new AutoSave();
		private System.Windows.Forms.Timer timer_ = new System.Windows.Forms.Timer();
		private System.Windows.Forms.Timer cursorChangedEventTimer_ = new System.Windows.Forms.Timer();
		/// <summary>
		/// Gives the Num Lock and Caps Lock states for the status bar.
		/// </summary>
		Keyboard keyboard = new Microsoft.VisualBasic.Devices.Keyboard();
		private bool splitJobsEnabled_;
		/// <summary>
		/// The job in the editor, or null; most handlers check it before acting.
		/// </summary>
		JobEdit currentEditJob;
		/// <summary>
		/// Created at the first author lookup in getDefaultAuthorSpeed.
		/// </summary>
		private AuthorPlaybackSpeedDataBase authorPlaybackSpeedDataBase_;
		/// <summary>
		/// Author whose speed is saved on the next job switch or close; null until an author id is
		/// read.
		/// </summary>
		private string currentAuthorId_ ;
		/// <summary>
		/// Set from options; when true, PlaybackStart attaches the caret to the playback
		/// highlighter.
		/// </summary>
		public bool AutoAttachCaretToHighlightOnStartPlayback;
		private bool deactivateFootpedalWhenLoosingFocus_;
		private DradeRo.UserCredentials userCredentials_;
		private PlaybackTimeCtrl playbackTimeCtrl;
		private PlaybackSpeedSlider playbackSpeedSlider;
		private VolumeSlider volumeSlider;
		/// <summary>
		/// The last flag given to enableTextEditorToolbarButtons; updateEditButtonStatus checks it.
		/// </summary>
		private bool textEditorToolbarButtonsEnabled_;
		/// <summary>
		/// Created with the form; the constructor adds this form as its listener and hands it to
		/// each OptionsDlg.
		/// </summary>
		private Footpedal footpedal = new Footpedal();

		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.MenuStrip mainMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem findToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem deleteLeftWordToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteRightWordToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editorToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem normalToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem bookmarkToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem badIncompleteSoundFileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem dictationUnclearToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem splitJobnToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem formatToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sectionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem subsectionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem listToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem bookmarkToolStripMenuItem1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem boldToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem italicToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem underlineToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toggleCaseToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem decreaseIndentToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem increaseIndentToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem playbackToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem tableToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rewindToBeginToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rewindToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem startPlaybackToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem stopPlaybackToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem forwardToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem togglePlaybackToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripMenuItem playSlowerToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem normalSpeedToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem playFasterToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem optimizedPlaybackToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripMenuItem attachCursorToPlaybackHighlighterToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem movePlaybackHighlighterToCursorToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem checkSpellingToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem measureTypingSpeedToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveToolbarLayoutAndShortcutsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem tableToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem rowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem columnsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem tableToolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem rowAboveToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rowBelowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem columnLeftToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem columnRightToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
		private System.Windows.Forms.ToolStrip mainToolStrip;
		private System.Windows.Forms.ToolStripButton toolStripButtonToggleSection;
		private System.Windows.Forms.ToolStripButton toolStripButtonToggleList;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
		private System.Windows.Forms.ToolStripButton toolStripButtonBookmark;
		private System.Windows.Forms.ToolStripButton toolStripButtonBold;
		private System.Windows.Forms.ToolStripButton toolStripButtonItalic;
		private System.Windows.Forms.ToolStripButton toolStripButtonUnderline;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
		private System.Windows.Forms.ToolStripButton toolStripButtonDedent;
		private System.Windows.Forms.ToolStripButton toolStripButtonIndent;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
		private System.Windows.Forms.ToolStripButton toolStripButtonSpellCheck;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
		private System.Windows.Forms.ToolStripLabel toolStripTime;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
		private System.Windows.Forms.ToolStripLabel toolStripSpeed;
		private System.Windows.Forms.ToolStripButton toolStripButtonSpeedOne;
		private System.Windows.Forms.ToolStripButton toolStripButtonOptimizedPlayback;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
		private System.Windows.Forms.ToolStripLabel toolStripVolume;
		private System.Windows.Forms.ToolStripButton toolStripButtonMute;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
		private System.Windows.Forms.ToolStripButton toolStripButtonRewind;
		private System.Windows.Forms.ToolStripButton toolStripButtonPlay;
		private System.Windows.Forms.ToolStripButton toolStripButtonForward;
		private System.Windows.Forms.ToolStripButton toolStripButtonStop;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
		private System.Windows.Forms.ToolStripButton toolStripButtonOption;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButtonRwdToBegin;
		private AxAnyModalEditCtrl2Lib.AxCdsEditorCtrl cdsEditCtrl_;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparatorSplitJob;
		private System.Windows.Forms.ToolStripMenuItem splitJobToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mergeJobToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripForMainMenu;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCustomizeShortcuts;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusNumLock;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusCapsLock;
	}
}
