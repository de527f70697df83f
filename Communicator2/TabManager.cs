/*
 * Builds one tab control per job part, fills each with plug-in user controls listed in Tabs.xml
 * beside the executable, and keeps the View menu in step with them. tabControls_ is indexed by job
 * part, and the editor control's visible document index picks which set sits in the host panel.
 * updateViewSplitJobPartCommands both rebuilds the "Split Job Part" menu entries and swaps the
 * shown set, so it follows every change to the list. Save, enable and job-resource calls walk
 * every set and page, taking each page's first control as its plug-in. The "… View" tab commands
 * are made once, from the first set.
 */
using System;
using System.Windows.Forms;
using AnyModalEditCtrl2Lib;
using DradeRo;
using System.Collections;
using System.Xml;

namespace Communicator2
{
	public class TabManager
	{
		/// <summary>
		/// Fields are assigned before createTabs runs because each plug-in receives
		/// userCredentials_ and customControlListener_ while it is built; the first set then goes
		/// into the list and the host panel, and one View command is added per page.
		/// </summary>
		public TabManager(Panel tabControlHostPanel, ToolStripMenuItem viewMenuItem, ICdsEditorCtrl cdsEditCtrl_, UserCredentials userCredentials, CustomControlListener customControlListener )
		{
			tabControlHostPanel_ = tabControlHostPanel;
			viewMenuItem_ = viewMenuItem;
			cdsEditCtrl = cdsEditCtrl_;
			userCredentials_ = userCredentials;
			customControlListener_ = customControlListener;

			TabControl t = createTabs();
			// A TabControl's Controls are its pages, so this is the page count of the first set.
			tabN_ = t.Controls.Count;
			tabControls_.Add( t );
			tabControlHostPanel_.Controls.Add(t);

			createViewTabCommands(t);
		}

		/// <summary>
		/// Page count of the first set; later sets are built again from Tabs.xml.
		/// </summary>
		int tabN_;

		public int getTabN()
		{
			return tabN_;
		}

		/// <summary>
		/// Grows or trims the list to exactly jobPartN sets, then gives jobResources to every page
		/// of every remaining set. Example: 3 sets and jobPartN 1 leaves set 0, takes sets 1 and 2
		/// out, updates the menu and panel, then disposes both.
		/// </summary>
		public void createTabs(int jobPartN, JobResources jobResources)
		{
			while( tabControls_.Count < jobPartN )
				tabControls_.Add( createTabs() );
			// The removed sets, with their plug-in controls, are disposed once the host panel shows
			// a set that stays.
			ArrayList removedTabControls = new ArrayList();
			if( tabControls_.Count > jobPartN )
			{
				removedTabControls.AddRange(tabControls_.GetRange(jobPartN, tabControls_.Count-jobPartN));
				tabControls_.RemoveRange(jobPartN, tabControls_.Count-jobPartN);
			}

			foreach( TabControl tabControl in tabControls_ )
				setJobResources( tabControl, jobResources );
			// Runs after trimming, so the visible document index must be below jobPartN or the
			// lookup in the list fails.
			updateViewSplitJobPartCommands();
			foreach( TabControl removedTabControl in removedTabControls )
				removedTabControl.Dispose();
		}

		/// <summary>
		/// Takes each page's first control as the plug-in, as createTabs adds it; any other control
		/// there throws InvalidCastException.
		/// </summary>
		private void setJobResources(TabControl tabControl, JobResources jobResources)
		{
			for(int tabX=0; tabX != tabControl.TabPages.Count; tabX++)
			{
				CustomControl c = (CustomControl)tabControl.TabPages[tabX].Controls[0];
				c.setJobResources(jobResources);
			}
		}

		/// <summary>
		/// The new set goes right after jobPartX, shifting later parts up by one. Splitting part 0
		/// of 2 parts puts the new set at index 1 and moves the old part 1 to index 2. Only the new
		/// set receives jobResources.
		/// </summary>
		public void splitJob(int jobPartX, JobResources jobResources)
		{
			TabControl tabControl = createTabs();
			tabControls_.Insert( jobPartX+1, tabControl );

			setJobResources(tabControl, jobResources);
			updateViewSplitJobPartCommands();
		}

		/// <summary>
		/// The set after jobPartX is the part merged away; jobPartX keeps its own set and page
		/// state.
		/// </summary>
		public void mergeJob(int jobPartX)
		{
			if( jobPartX+1 >= tabControls_.Count )
				// cant merge last jobpart with nothing
				return;
			TabControl removedTabControl = (TabControl)tabControls_[jobPartX+1];
			tabControls_.RemoveAt( jobPartX+1 );

			updateViewSplitJobPartCommands();
			// Disposed once the host panel shows a set that stays.
			removedTabControl.Dispose();
		}

		/// <summary>
		/// Set i is saved as job part i, so the list order must match the document order.
		/// </summary>
		public void saveInClinicalDocument()
		{
			for(int splitJobX=0; splitJobX != tabControls_.Count; splitJobX++)
			{
				TabControl tabControl = (TabControl)tabControls_[splitJobX];
				for(int tabX=0; tabX != tabControl.TabPages.Count; tabX++)
				{
					CustomControl cc = (CustomControl)tabControl.TabPages[tabX].Controls[0];
					cc.saveInClinicalDocument( splitJobX );
				}
			}
		}

		/// <summary>
		/// docs is read in parallel with the sets; it needs at least as many entries as there are
		/// sets, or indexing throws.
		/// </summary>
		public void saveInClinicalDocument(XmlDocument[] docs)
		{
			for(int splitJobX=0; splitJobX != tabControls_.Count; splitJobX++)
			{
				TabControl tabControl = (TabControl)tabControls_[splitJobX];
				XmlDocument doc = docs[splitJobX];
				for(int tabX=0; tabX != tabControl.TabPages.Count; tabX++)
				{
					CustomControl cc = (CustomControl)tabControl.TabPages[tabX].Controls[0];
					cc.saveInClinicalDocument( doc );
				}
			}
		}

		/// <summary>
		/// Selects, in the visible set, the first tab flagged ActivateAfterLoadingJob="yes";
		/// nothing happens when no tab is flagged.
		/// </summary>
		public void activateDefaultTab()
		{
			if( tabToActivateAfterLoadingJob_ != -1 )
				activateTab( tabToActivateAfterLoadingJob_ );
		}

		/// <summary>
		/// Only the plug-in inside each page is enabled or disabled; the pages and tab headers keep
		/// their own state.
		/// </summary>
		public void enableTabs(bool enabled)
		{
			foreach( TabControl tabControl in tabControls_ )
				for(int tabX=0; tabX != tabControl.TabPages.Count; tabX++)
					tabControl.TabPages[tabX].Controls[0].Enabled = enabled;
		}

		/// <summary>
		/// tabX counts pages of the visible set; SelectTab throws when it is out of range.
		/// </summary>
		private void activateTab(int tabX)
		{
			TabControl t = (TabControl)tabControls_[ getActiveSplitJobIndex() ];
			t.SelectTab(tabX);
		}

		/// <summary>
		/// The editor's visible document index doubles as the index into tabControls_, so document
		/// i and set i must stay paired.
		/// </summary>
		private int getActiveSplitJobIndex()
		{
			return cdsEditCtrl.GetVisibleDocumentIndex();
		}

		/// <summary>
		/// -1 means no flagged tab. The first createTabs call that finds a flag sets it, and later
		/// calls leave it as is. It counts only &lt;Tab&gt; nodes, because comments are skipped
		/// before tabX advances.
		/// </summary>
		int tabToActivateAfterLoadingJob_ = -1;

		/// <summary>
		/// Loads Tabs.xml afresh on each call. The root must be &lt;TabPanel&gt;, and each
		/// non-comment child must be a &lt;Tab&gt; with Text and Class; a missing Text or Class
		/// throws NullReferenceException. Class is resolved through PluginLoader and must give an
		/// object that is both a CustomControl and a UserControl. Every other attribute names a
		/// setter, called by reflection. Any failure throws and no set is returned.
		/// </summary>
		TabControl createTabs()
		{
			TabControl tc = new System.Windows.Forms.TabControl();
			tc.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			tc.Dock = DockStyle.Fill;

			XmlDocument doc = new XmlDocument();
			doc.Load( Util.getExeDir()+"\\Tabs.xml" );

			if( doc.DocumentElement.Name != "TabPanel" )
			{
				throw new Exception("expected root element <TabPanel>");
			}

			int tabX=0;
			foreach( XmlNode tabNode in doc.DocumentElement.ChildNodes )
			{
				if( tabNode is XmlComment )
					continue;
				if( tabNode.Name != "Tab" )
					throw new Exception("expected node <Tab> under <TabPanel>");
				String tabText = tabNode.Attributes["Text"].Value;
				String cls = tabNode.Attributes["Class"].Value;
				Object objectInstance = PluginLoader.getInstance( PluginLoader.parseLocationString(cls), userCredentials_ );

				if( ! (objectInstance is CustomControl ) )
					throw new Exception("plugin "+cls+" doesnt implement DradeRo.CustomControl");
				if( ! (objectInstance is UserControl ) )
					throw new Exception("plugin "+cls+" doesnt implement System.Windows.Forms.UserControl");

				CustomControl customControl = (CustomControl)objectInstance;
				customControl.setCustomControlListener( customControlListener_ );
				UserControl userControl = (UserControl)objectInstance;

				userControl.Dock = DockStyle.Fill;
				// The plug-in is named after its tab text.
				userControl.Name = tabText;

				// Focus entering any plug-in raises enterTab with the plug-in as sender.
				userControl.Enter+=new EventHandler(tab_Enter);

				XmlAttribute activateAfterLoadingJobAttr = tabNode.Attributes["ActivateAfterLoadingJob"];
				// Example: with flags on the second and fourth <Tab>, index 1 is kept.
				if( tabToActivateAfterLoadingJob_ == -1 && activateAfterLoadingJobAttr != null && activateAfterLoadingJobAttr.Value == "yes" )
					tabToActivateAfterLoadingJob_ = tabX;

				foreach( XmlAttribute attr in tabNode.Attributes )
				{
					switch( attr.Name )
					{
						case "Class": case "Text": case "ActivateAfterLoadingJob":
							// these dont set properties
							continue;
						default:
						{
							// treat them as accessor method
							System.Reflection.MethodInfo method = objectInstance.GetType().GetMethod("set"+attr.Name);
							if( method == null )
								throw new Exception("plugin '"+cls+"' lacks set"+attr.Name);

							method.Invoke(objectInstance, new Object[]{attr.Value});
							continue;
						}
					}
				}

				// add the tab page
				TabPage t = new System.Windows.Forms.TabPage();
				t.Text = tabText;

				t.Controls.Add(userControl);
				tc.TabPages.Add(t);

				tabX++;
			}

			return tc;
		}

		/// <summary>
		/// Handler exceptions are logged in tab_Enter and go no further.
		/// </summary>
		public event System.EventHandler enterTab;

		private void tab_Enter(object sender, System.EventArgs e)
		{
			try
			{
				if (enterTab != null)
					enterTab(sender, e);
			}
			catch(Exception ex) { Logging.writeLogLine(ex); }
		}

		#region " View menu commands "

		/// <summary>
		/// Marks where the split-job-part entries begin; every View item after it is counted as
		/// one, so nothing else may follow it in the menu.
		/// </summary>
		ToolStripSeparator viewSplitJobSeparator;
		ViewTabCommand[] viewTabCommands_;

		Panel tabControlHostPanel_;
		ToolStripMenuItem viewMenuItem_;
		ICdsEditorCtrl cdsEditCtrl;
		UserCredentials userCredentials_;
		CustomControlListener customControlListener_;

		/// <summary>
		/// Alt+1 to Alt+9 and Alt+0 for parts 1 to 10; later parts get no shortcut.
		/// </summary>
		static Keys[] viewSplitJobPartShortCuts =
			{
				Keys.D1|Keys.Alt,
				Keys.D2|Keys.Alt,
				Keys.D3|Keys.Alt,
				Keys.D4|Keys.Alt,
				Keys.D5|Keys.Alt,
				Keys.D6|Keys.Alt,
				Keys.D7|Keys.Alt,
				Keys.D8|Keys.Alt,
				Keys.D9|Keys.Alt,
				Keys.D0|Keys.Alt
			};

		/// <summary>
		/// Ctrl+digit for the first ten tabs in Tabs.xml order.
		/// </summary>
		static Keys[] activateTabShortcuts =
			{
				Keys.D1|Keys.Control,
				Keys.D2|Keys.Control,
				Keys.D3|Keys.Control,
				Keys.D4|Keys.Control,
				Keys.D5|Keys.Control,
				Keys.D6|Keys.Control,
				Keys.D7|Keys.Control,
				Keys.D8|Keys.Control,
				Keys.D9|Keys.Control,
				Keys.D0|Keys.Control
			};

		/// <summary>
		/// The click handler parses the part number back out of the menu text after this prefix, so
		/// text and parsing must stay in step.
		/// </summary>
		string viewSplitJobPartCmdPrefix="Split Job Part ";

		/// <summary>
		/// Brings the entries after the separator in line with the editor's document count, checks
		/// the visible one, then puts the visible set in the host panel. With one document or none,
		/// no entries or separator are kept.
		/// </summary>
		void updateViewSplitJobPartCommands()
		{
			int docN = cdsEditCtrl.GetDocumentSet().GetDocumentCount();
			int visDocX = cdsEditCtrl.GetVisibleDocumentIndex();

			// create a separator if not yet done
			if( viewSplitJobSeparator == null )
				viewSplitJobSeparator = new ToolStripSeparator();

			// Entries present, counted as the items after the separator; 0 while the separator is
			// not in the menu.
			int nexistingN=0;
			int splitJobPartCmd0 = viewMenuItem_.DropDownItems.IndexOf( viewSplitJobSeparator );
			if( splitJobPartCmd0 != -1 )
				nexistingN = viewMenuItem_.DropDownItems.Count - splitJobPartCmd0 - 1;

			// adust the amount of split job part commands
			if( docN > nexistingN && docN > 1 )
			{
				// make some, adding the separator first if it is not in the menu
				if( splitJobPartCmd0 == -1 )
				{
					splitJobPartCmd0 = viewMenuItem_.DropDownItems.Count;
					viewMenuItem_.DropDownItems.Add( viewSplitJobSeparator );
				}
				// Example: with none existing and docN 3, the separator is appended, then Split
				// Job Part 1, 2 and 3 with Alt+1 to Alt+3.
				for( int jobPartX=nexistingN; jobPartX != docN; jobPartX++ )
				{
					ToolStripMenuItem submenu = new System.Windows.Forms.ToolStripMenuItem();
					submenu.Text = viewSplitJobPartCmdPrefix + (jobPartX+1);
					submenu.Click += new System.EventHandler(viewSplitJobPartCommand_Click);
					if( jobPartX < viewSplitJobPartShortCuts.Length )
						submenu.ShortcutKeys = viewSplitJobPartShortCuts[jobPartX];
					viewMenuItem_.DropDownItems.Add(submenu);
				}
			}
			else if( docN < nexistingN )
			{
				// remove some, including the separator if docN<=1
				int firstToRemove = splitJobPartCmd0 + ( docN <= 1 ? 0 : 1 + docN );

				while( viewMenuItem_.DropDownItems.Count > firstToRemove )
					viewMenuItem_.DropDownItems.RemoveAt( firstToRemove );
			}

			// synchronize which menu item is checked
			if( splitJobPartCmd0 != -1 )
			{
				// The entry at offset visDocX after the separator is checked and all others are
				// cleared.
				for( int itemX=splitJobPartCmd0+1; itemX < viewMenuItem_.DropDownItems.Count; itemX++ )
				{
					((ToolStripMenuItem)viewMenuItem_.DropDownItems[itemX]).Checked = ( itemX - (splitJobPartCmd0+1) == visDocX );
				}
			}

			// The visible index must be valid in tabControls_ here.
			TabControl t = (TabControl)tabControls_[ getActiveSplitJobIndex() ];

			if( ! tabControlHostPanel_.Controls.Contains( t ) )
			{
				// The panel holds a single set, so its selected index is carried over to keep the
				// user on the same tab.
				if( tabControlHostPanel_.Controls.Count > 0 )
				{
					// remember the old tab page
					int oldTabX = ((TabControl)tabControlHostPanel_.Controls[0]).SelectedIndex;

					// make the current page active, to help it set some things that need to be set once
					t.SelectTab( oldTabX );
				}

				// switch tab controls
				tabControlHostPanel_.Controls.Clear();
				tabControlHostPanel_.Controls.Add(t);
			}
		}

		/// <summary>
		/// One TabControl per job part; the index is the job part index.
		/// </summary>
		ArrayList tabControls_ = new ArrayList();

		/// <summary>
		/// "Split Job Part 2" parses to index 1. Indexes outside the editor's document count are
		/// ignored. Parse and other errors are shown to the user and logged.
		/// </summary>
		private void viewSplitJobPartCommand_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem menu = (ToolStripMenuItem)sender;
				String cmd = menu.Text;
				if( cmd.StartsWith(viewSplitJobPartCmdPrefix) )
				{
					int newDocN = Int32.Parse( cmd.Substring( viewSplitJobPartCmdPrefix.Length ) ) -1;
					if( 0 <= newDocN &&
						newDocN < cdsEditCtrl.GetDocumentSet().GetDocumentCount() )
					{
						cdsEditCtrl.SetVisibleDocumentIndex( newDocN );
						updateViewSplitJobPartCommands();
					}
				}
			}
			catch(Exception ex) { MessageBox.Show("Command failed: "+ex.Message);
				Logging.writeLogLine(ex.ToString()); }
		}

		/// <summary>
		/// Built from the first set only. Each command's text is "&lt;tab text&gt; View" and its
		/// index i equals the page index.
		/// </summary>
		private void createViewTabCommands(TabControl t)
		{
			// create menu commands
			int i = 0;
			ArrayList commands = new ArrayList();
			for(int tabX=0; tabX != t.TabPages.Count; tabX++)
			{
				ToolStripMenuItem cmd = new System.Windows.Forms.ToolStripMenuItem();
				cmd.Text = t.TabPages[tabX].Text+" View";
				cmd.Click += new System.EventHandler(activateTabCommand_Click);

				if( i < activateTabShortcuts.Length )
					cmd.ShortcutKeys = activateTabShortcuts[i];

				viewMenuItem_.DropDownItems.Add( cmd );
				commands.Add( new ViewTabCommand( cmd, i) );
				i++;
			}
			viewTabCommands_ = (ViewTabCommand[])commands.ToArray(typeof(ViewTabCommand));
		}

		/// <summary>
		/// The command is found by menu text, so with duplicate tab texts the first match wins.
		/// </summary>
		private void activateTabCommand_Click(object sender, System.EventArgs e)
		{
			try
			{
				String cmd = ((ToolStripMenuItem)sender).Text;
				foreach( ViewTabCommand vc in viewTabCommands_ )
				{
					if( cmd == vc.cmd.Text )
					{
						activateTab( vc.tabX );
						break;
					}
				}
			} catch(Exception ex) { MessageBox.Show("Command failed: "+ex.Message);
				Logging.writeLogLine(ex.ToString()); }
		}

		#endregion
	}

	/// <summary>
	/// Pairs a View menu item with the page index it selects.
	/// </summary>
	class ViewTabCommand
	{
		public ViewTabCommand(ToolStripMenuItem cmd_, int tabX_)
		{
			cmd = cmd_;
			tabX = tabX_;
		}

		public ToolStripMenuItem cmd;
		public int tabX;
	}
}
