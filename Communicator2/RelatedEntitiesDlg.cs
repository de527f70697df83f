/*
 * Lets the user list, edit, add, delete and look up the related entities of a clinical document,
 * held as participant XML. setJobResources loads the editor's related-entities XML, and
 * setDocEntities turns it into RelatedEntity items in documentEntities, whose order matches the
 * rows of listboxDocRcps. The edit fields show the selected item, and every edit rebuilds that
 * item with getEntity and writes it back. Lookup mode swaps in a grid filled from the
 * RelatedEntityIterator: OK copies the chosen row into the fields and Cancel restores the earlier
 * values. Two counters mute the change handlers while the code itself updates controls, and
 * saveInClinicalDocument writes the list back through getDocEntities.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml;
using AnyModalCds;
using DradeRo;
using AnyModalEditCtrl2Lib;

namespace Communicator2
{
   public class RelatedEntitiesDlg : System.Windows.Forms.UserControl, CustomControl, Plugin
   {
      private System.Windows.Forms.Button addButton;
      private System.Windows.Forms.Button deleteButton;
      private ComboBox comboBoxRole;
      private TextBox textBoxName;
      private TextBox textBoxAddress;
      private TextBox textBoxId;
      private CheckBox checkBoxIncludeSignature;
      private System.Windows.Forms.Label label3;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.Label label4;
      private Button cancelButton;
      private Button okButton;
      private Button buttonLookup;
      private DataGridView listboxDbRcps;
      private DataGridView listboxDocRcps;
      private DataGridViewTextBoxColumn RoleColumn;
      private DataGridViewTextBoxColumn NameColumn;
      private DataGridViewTextBoxColumn FirstColumn;
      private DataGridViewTextBoxColumn LastColumn;
      private DataGridViewTextBoxColumn SuffixColumn;
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;
      private JobResources jobResources_;
      private GridEXCoolerSelection gridEXCoolerSelection_;

      #region CustomControl Members

      void Plugin.setCredentials(UserCredentials userCredentials) {
      }

      /// <summary>
      /// Takes the job's entity iterator for Lookup and loads the current entities from the
      /// editor's visible document. The default HL7 v3 namespace declaration is cut from the text
      /// so that the unprefixed XPath used later, such as associatedEntity/associatedPerson/name,
      /// matches the elements; those paths would find nothing in a namespace.
      /// </summary>
      void CustomControl.setJobResources(JobResources jobResources) {

         jobResources_ = jobResources;
         setRelatedEntityIterator(jobResources.getRelatedEntityIterator());
         XmlDocument infoRcpXml = new XmlDocument();
         infoRcpXml.PreserveWhitespace = true;
         string sXml = ((ICdsEditorDocument)jobResources_.getEditCtrl().GetVisibleDocument()).GetRelatedEntities();
         sXml = sXml.Replace("xmlns=\"urn:hl7-org:v3\"","");
         // An empty string stands for no related entities: an empty list.
         if (sXml.Length > 0) 
            infoRcpXml.LoadXml(sXml);
         else
            infoRcpXml.LoadXml("<informationRecipients/>");
         // The assertion below expects the document's last top-level node to be the
         // informationRecipients element.
         XmlNode informationRecipients = infoRcpXml.LastChild;
         // Only informationRecipient children are removed here. Participant and authenticator
         // children go on to setDocEntities, which needs the authenticators to restore the
         // signature-line flag.
         const bool removeOldEntities = true;
         if (removeOldEntities) {
            Trace.Assert(informationRecipients.Name == "informationRecipients");
            for (XmlNode participant = informationRecipients.FirstChild, next; participant != null; participant = next) {
               // NextSibling is read before RemoveChild because a removed node has no siblings any
               // more, and the loop would stop after the first removal.
               next = participant.NextSibling;
               if (participant.Name == "informationRecipient")
                  informationRecipients.RemoveChild(participant);
            }
         }
         setDocEntities(informationRecipients);
      }

      void CustomControl.saveInClinicalDocument(int documentX) {
      }

      /// <summary>
      /// Replaces the informationRecipient, authenticator and participant children of the document
      /// element with the current list. The old children are removed before getDocEntities runs, so
      /// if it throws for an empty name the document is left without them. The new nodes belong to
      /// this control's own XmlDocument and must be imported before they can be appended.
      /// </summary>
      void CustomControl.saveInClinicalDocument(XmlDocument doc) {
         for (XmlNode oldParticipant=doc.DocumentElement.FirstChild,next; oldParticipant != null; oldParticipant = next) {
            next = oldParticipant.NextSibling;
            // note that there seem to be no participants in any of our current documents!
            if (oldParticipant.Name == "informationRecipient" || oldParticipant.Name == "authenticator" || oldParticipant.Name == "participant")
               doc.DocumentElement.RemoveChild(oldParticipant);
         }
         foreach (XmlNode participant in getDocEntities())
            doc.DocumentElement.AppendChild(doc.ImportNode(participant, true));
      }

      void CustomControl.setCustomControlListener(CustomControlListener listener) {
      }

      #endregion CustomControl Members

      /// <summary>
      /// Starts as none so that the constructor's first setUiLayout(showAndEditRcps) counts as a
      /// change and runs updateButtonStates.
      /// </summary>
      UiLayout uiLayout = UiLayout.none;

      /// <summary>
      /// RelatedEntity items in the same order as the rows of listboxDocRcps; a grid row index is
      /// used directly as an index into this list.
      /// </summary>
      ArrayList documentEntities = new ArrayList();

      // mapping of name used in informationRecipient to name used in participant
      NameValueCollection informationRecipient2participantNameMapping = new NameValueCollection();

      /// <summary>
      /// Renames a participant tree into the authenticator form that getDocEntities writes for a
      /// signature line and that hasMatchingAuthenticator looks for; names without an entry are
      /// kept.
      /// </summary>
      NameValueCollection participant2authenticatorNameMapping = new NameValueCollection();
      /// <summary>
      /// These are counters rather than flags, so nested detach calls, such as addButton_Click
      /// detaching and then updateListboxDocRcps detaching again, re-enable the handlers only when
      /// the outermost attach runs. Each handler returns early while its counter is above zero, so
      /// every detach needs a matching attach, which is why the attaches sit in finally blocks.
      /// </summary>
      int listboxDocRcps_SelectedIndexChanged_disabled;
      int editFieldChangeListeners_disabled;

      public RelatedEntitiesDlg()
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();
         // The sizes are taken after InitializeComponent and before any resize, so OnLayout can
         // measure every later size against them.
         designedSize_ = ClientSize;
         foreach (Control control in Controls)
            designedBounds_[control] = control.Bounds;

         doc = new XmlDocument();
         this.listboxDocRcps.SelectionChanged += new System.EventHandler(listboxDocRcps_SelectionChanged);
         this.listboxDbRcps.SelectionChanged += new System.EventHandler(this.listBoxDbRcps_SelectionChanged);

         // The role table. Its last entry, CC / Job Copy Recipient, is the role that
         // addButton_Click and getEntity fall back to, and the only one
         // fillRoleComboBoxWithRemainingRoles never removes, so it has to stay last.
         allRoles_ = new RelatedEntityRole[]{
            new RelatedEntityRole("ATT", "Attending Physician", "ATND", "ATTPHYS"),
            new RelatedEntityRole("CP", "Consulting Physician", "CON"),
            new RelatedEntityRole("ADM", "Admitting Physician", "ADM", "ADMPHYS"),
            new RelatedEntityRole("PA", "Physician Assistant", "SPRF"),
            new RelatedEntityRole("AN", "Anesthesiologist", "PRF", "ANEST"),
            new RelatedEntityRole("REF", "Referring Physician", "REF"),
            new RelatedEntityRole("PCP", "Primary Care Physician", "PRCP", "PCP"),
            new RelatedEntityRole("CC", "Job Copy Recipient", "IRCP"),
         };

         participant2authenticatorNameMapping["participant"] = "authenticator";
         participant2authenticatorNameMapping["associatedEntity"] = "assignedEntity";
         participant2authenticatorNameMapping["associatedPerson"] = "assignedPerson";

         informationRecipient2participantNameMapping["intendedRecipient"] = "associatedEntity";
         informationRecipient2participantNameMapping["informationRecipient"] = "associatedPerson";

         comboBoxRole.SelectedIndexChanged += new EventHandler(comboBoxRole_SelectedIndexChanged);
         textBoxName.TextChanged += new EventHandler(textBox_TextChanged);
         textBoxAddress.TextChanged += new EventHandler(textBox_TextChanged);
         checkBoxIncludeSignature.CheckedChanged += new System.EventHandler(this.checkBoxIncludeSignature_CheckedChanged);

         // With nothing selected yet this only clears the fields; setUiLayout then sets the
         // initial visibility.
         updateEditFieldsForCurrentDocRcp();
         setUiLayout(UiLayout.showAndEditRcps);

         gridEXCoolerSelection_ = new GridEXCoolerSelection(this.listboxDbRcps, this.LastColumn.Index);
      }

      private RelatedEntityRole[] allRoles_;

      private System.Drawing.Size designedSize_;
      /// <summary>
      /// Designed bounds keyed by child control, filled once in the constructor.
      /// </summary>
      private Hashtable designedBounds_ = new Hashtable();

      /// <summary>
      /// Keeps every child at its designed distances from the edges it is anchored to. Mono moves
      /// no hidden anchored child when this control is resized, and the controls that only some
      /// layouts show would stay behind at their designed places.
      /// </summary>
      protected override void OnLayout(LayoutEventArgs e) {
         base.OnLayout(e);
         // Example: growing the control by 100 in width and 50 in height gives dw 100 and dh 50.
         // comboBoxRole, anchored Bottom, Left and Right at 33,129 and 172 wide, then becomes 272
         // wide and moves down to y 179.
         int dw = ClientSize.Width - designedSize_.Width, dh = ClientSize.Height - designedSize_.Height;
         foreach (Control control in Controls) {
            // Nothing is recorded yet while InitializeComponent lays the children out.
            if (!designedBounds_.Contains(control))
               continue;
            System.Drawing.Rectangle bounds = (System.Drawing.Rectangle)designedBounds_[control];
            // A control anchored on both sides stretches by the width change, one anchored on the
            // right only moves by it, and one anchored on the left only keeps its designed place;
            // height follows the same rule with top and bottom.
            if ((control.Anchor & AnchorStyles.Right) != 0) {
               if ((control.Anchor & AnchorStyles.Left) != 0) bounds.Width += dw; else bounds.X += dw;
            }
            if ((control.Anchor & AnchorStyles.Bottom) != 0) {
               if ((control.Anchor & AnchorStyles.Top) != 0) bounds.Height += dh; else bounds.Y += dh;
            }
            control.Bounds = bounds;
         }
      }

      // quick and dirty
      private void fillRoleComboBoxWithRemainingRoles(RelatedEntity currentRcp, ArrayList allRcps) {

         comboBoxRole.Items.Clear();
         foreach (RelatedEntityRole role in allRoles_)
            comboBoxRole.Items.Add(role);
         foreach (RelatedEntity rcp in allRcps) {
            if (rcp != currentRcp) {
               RelatedEntityRole role = tryFindRole(rcp.participant.Attributes);
               if (role != null && role.shortDisplayForm != "CC")
                  comboBoxRole.Items.Remove(role);
            }
         }
         Trace.Assert(comboBoxRole.Items.Count >= 1);
      }

      private void attachListboxDocRcpsSelectedIndexChangedListener() {
         --listboxDocRcps_SelectedIndexChanged_disabled;
      }

      private void detachListboxDocRcpsSelectedIndexChangedListener() {
         ++listboxDocRcps_SelectedIndexChanged_disabled;
      }

      private void attachEditFieldChangeListeners() {
         --editFieldChangeListeners_disabled;
      }

      private void detachEditFieldChangeListeners() {
         ++editFieldChangeListeners_disabled;
      }

      /// <summary>
      /// A role change can show or hide the address box and enable the signature check box, so
      /// button states are refreshed before the entity is rewritten.
      /// </summary>
      private void comboBoxRole_SelectedIndexChanged(object sender, EventArgs e) {
         if (editFieldChangeListeners_disabled > 0)
            return;
         try {
            updateButtonStates();
            copyEditFieldsToDocRcps();
         } catch (Exception ex) {
            Logging.writeLogLine(ex);
         }
      }

      private void textBox_TextChanged(object sender, EventArgs e) {
         if (editFieldChangeListeners_disabled > 0)
            return;
         try {
            copyEditFieldsToDocRcps();
         } catch (Exception ex) {
            Logging.writeLogLine(ex);
         }
      }

      /// <summary>
      /// Replaces the selected entity with a new one built only from the edit fields, as getEntity
      /// describes, and rebuilds the grid so its Role and Name columns follow. Nothing happens when
      /// no row is selected.
      /// </summary>
      private void copyEditFieldsToDocRcps() {
         int index = getSelectedIndex(listboxDocRcps);
         bool found = index != -1;
         if (!found)
            return;
         documentEntities[index] = getEntity();
         updateListboxDocRcps();
      }

      private void setUiLayout(UiLayout newLayout) {
         if (uiLayout != newLayout) {
            uiLayout = newLayout;
            updateButtonStates();
         }
      }

      /// <summary>
      /// Sets visibility and enablement from the layout, from whether a document recipient is
      /// selected, and from the selected role. In showAndEditRcps, Lookup, Add and Delete show and
      /// OK/Cancel hide. In lookupRcp the database grid replaces the document grid and OK/Cancel
      /// show. The address box shows in lookup, or in edit mode for a selected Job Copy Recipient.
      /// OK needs a selected document recipient because it writes into that one.
      /// </summary>
      private void updateButtonStates() {
         var selectedIndex = getSelectedIndex(listboxDocRcps);
         bool rcpsSelected = selectedIndex != -1;
         RelatedEntityRole role = (RelatedEntityRole)comboBoxRole.SelectedItem;
         listboxDocRcps.Visible = uiLayout != UiLayout.lookupRcp;
         listboxDbRcps.Visible = uiLayout == UiLayout.lookupRcp;
         comboBoxRole.Enabled = uiLayout == UiLayout.showAndEditRcps && rcpsSelected;
         textBoxName.Enabled = uiLayout == UiLayout.showAndEditRcps && rcpsSelected;
         textBoxAddress.Visible = 
            label2.Visible =
            (uiLayout == UiLayout.showAndEditRcps 
            && rcpsSelected 
            && role != null 
            && role.displayForm == "Job Copy Recipient" 
            || uiLayout == UiLayout.lookupRcp);
         textBoxAddress.Enabled = uiLayout == UiLayout.showAndEditRcps;
         textBoxId.Enabled = false;
         okButton.Visible = uiLayout != UiLayout.showAndEditRcps;
         okButton.Enabled = rcpsSelected;
         cancelButton.Visible = uiLayout != UiLayout.showAndEditRcps;
         buttonLookup.Visible = uiLayout == UiLayout.showAndEditRcps;
         buttonLookup.Enabled = true;
         addButton.Visible = uiLayout == UiLayout.showAndEditRcps;
         deleteButton.Visible = uiLayout == UiLayout.showAndEditRcps;
         deleteButton.Enabled = rcpsSelected;
         checkBoxIncludeSignature.Enabled = uiLayout == UiLayout.showAndEditRcps 
            && role != null 
            && role.displayForm == "Job Copy Recipient";
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if(components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
      }

      #region Component Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         this.addButton = new System.Windows.Forms.Button();
         this.deleteButton = new System.Windows.Forms.Button();
         this.comboBoxRole = new System.Windows.Forms.ComboBox();
         this.textBoxName = new System.Windows.Forms.TextBox();
         this.textBoxAddress = new System.Windows.Forms.TextBox();
         this.textBoxId = new System.Windows.Forms.TextBox();
         this.checkBoxIncludeSignature = new System.Windows.Forms.CheckBox();
         this.label3 = new System.Windows.Forms.Label();
         this.label1 = new System.Windows.Forms.Label();
         this.label2 = new System.Windows.Forms.Label();
         this.label4 = new System.Windows.Forms.Label();
         this.buttonLookup = new System.Windows.Forms.Button();
         this.cancelButton = new System.Windows.Forms.Button();
         this.okButton = new System.Windows.Forms.Button();
         this.listboxDbRcps = new System.Windows.Forms.DataGridView();
         this.FirstColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.LastColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.SuffixColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.listboxDocRcps = new System.Windows.Forms.DataGridView();
         this.RoleColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         ((System.ComponentModel.ISupportInitialize)(this.listboxDbRcps)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.listboxDocRcps)).BeginInit();
         this.SuspendLayout();
         // 
         // addButton
         // 
         this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.addButton.Location = new System.Drawing.Point(75, 272);
         this.addButton.Name = "addButton";
         this.addButton.Size = new System.Drawing.Size(59, 24);
         this.addButton.TabIndex = 70;
         this.addButton.Text = "Add";
         this.addButton.Click += new System.EventHandler(this.addButton_Click);
         // 
         // deleteButton
         // 
         this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.deleteButton.Enabled = false;
         this.deleteButton.Location = new System.Drawing.Point(145, 272);
         this.deleteButton.Name = "deleteButton";
         this.deleteButton.Size = new System.Drawing.Size(59, 24);
         this.deleteButton.TabIndex = 80;
         this.deleteButton.Text = "Delete";
         this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
         // 
         // comboBoxRole
         // 
         this.comboBoxRole.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
               | System.Windows.Forms.AnchorStyles.Right)));
         this.comboBoxRole.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.comboBoxRole.Location = new System.Drawing.Point(33, 129);
         this.comboBoxRole.Name = "comboBoxRole";
         this.comboBoxRole.Size = new System.Drawing.Size(172, 21);
         this.comboBoxRole.TabIndex = 10;
         // 
         // textBoxName
         // 
         this.textBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
               | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxName.Location = new System.Drawing.Point(33, 155);
         this.textBoxName.MaxLength = 50;
         this.textBoxName.Name = "textBoxName";
         this.textBoxName.Size = new System.Drawing.Size(172, 20);
         this.textBoxName.TabIndex = 20;
         // 
         // textBoxAddress
         // 
         this.textBoxAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
               | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxAddress.Location = new System.Drawing.Point(33, 179);
         this.textBoxAddress.MaxLength = 90;
         this.textBoxAddress.Multiline = true;
         this.textBoxAddress.Name = "textBoxAddress";
         this.textBoxAddress.Size = new System.Drawing.Size(172, 45);
         this.textBoxAddress.TabIndex = 30;
         this.textBoxAddress.Text = "1\r\n2\r\n3";
         // 
         // textBoxId
         // 
         this.textBoxId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
               | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxId.Enabled = false;
         this.textBoxId.Location = new System.Drawing.Point(33, 229);
         this.textBoxId.MaxLength = 0;
         this.textBoxId.Name = "textBoxId";
         this.textBoxId.Size = new System.Drawing.Size(172, 20);
         this.textBoxId.TabIndex = 40;
         this.textBoxId.Visible = false;
         // 
         // checkBoxIncludeSignature
         // 
         this.checkBoxIncludeSignature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.checkBoxIncludeSignature.Location = new System.Drawing.Point(33, 249);
         this.checkBoxIncludeSignature.Name = "checkBoxIncludeSignature";
         this.checkBoxIncludeSignature.Size = new System.Drawing.Size(155, 24);
         this.checkBoxIncludeSignature.TabIndex = 50;
         this.checkBoxIncludeSignature.Text = "include signature line";
         // 
         // label3
         // 
         this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.label3.Location = new System.Drawing.Point(0, 134);
         this.label3.Name = "label3";
         this.label3.Size = new System.Drawing.Size(40, 16);
         this.label3.TabIndex = 9;
         this.label3.Text = "Role";
         // 
         // label1
         // 
         this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.label1.Location = new System.Drawing.Point(0, 159);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(40, 16);
         this.label1.TabIndex = 19;
         this.label1.Text = "Name";
         // 
         // label2
         // 
         this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.label2.Location = new System.Drawing.Point(0, 182);
         this.label2.Name = "label2";
         this.label2.Size = new System.Drawing.Size(32, 16);
         this.label2.TabIndex = 29;
         this.label2.Text = "Addr";
         // 
         // label4
         // 
         this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.label4.Location = new System.Drawing.Point(0, 234);
         this.label4.Name = "label4";
         this.label4.Size = new System.Drawing.Size(48, 16);
         this.label4.TabIndex = 24;
         this.label4.Text = "ID";
         this.label4.Visible = false;
         // 
         // buttonLookup
         // 
         this.buttonLookup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.buttonLookup.Location = new System.Drawing.Point(5, 272);
         this.buttonLookup.Name = "buttonLookup";
         this.buttonLookup.Size = new System.Drawing.Size(59, 24);
         this.buttonLookup.TabIndex = 60;
         this.buttonLookup.Text = "Lookup";
         this.buttonLookup.Click += new System.EventHandler(this.buttonLookup_Click);
         // 
         // cancelButton
         // 
         this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cancelButton.Location = new System.Drawing.Point(145, 272);
         this.cancelButton.Name = "cancelButton";
         this.cancelButton.Size = new System.Drawing.Size(59, 24);
         this.cancelButton.TabIndex = 80;
         this.cancelButton.Text = "Cancel";
         this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
         // 
         // okButton
         // 
         this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.okButton.Location = new System.Drawing.Point(77, 272);
         this.okButton.Name = "okButton";
         this.okButton.Size = new System.Drawing.Size(59, 24);
         this.okButton.TabIndex = 70;
         this.okButton.Text = "OK";
         this.okButton.Click += new System.EventHandler(this.okButton_Click);
         // 
         // listboxDbRcps
         // 
         this.listboxDbRcps.AllowUserToAddRows = false;
         this.listboxDbRcps.AllowUserToDeleteRows = false;
         this.listboxDbRcps.AllowUserToResizeRows = false;
         this.listboxDbRcps.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
               | System.Windows.Forms.AnchorStyles.Left)
               | System.Windows.Forms.AnchorStyles.Right)));
         this.listboxDbRcps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.listboxDbRcps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FirstColumn,
            this.LastColumn,
            this.SuffixColumn});
         this.listboxDbRcps.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
         this.listboxDbRcps.Location = new System.Drawing.Point(2, 3);
         this.listboxDbRcps.MultiSelect = false;
         this.listboxDbRcps.Name = "listboxDbRcps";
         this.listboxDbRcps.ReadOnly = true;
         this.listboxDbRcps.RowHeadersVisible = false;
         this.listboxDbRcps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
         this.listboxDbRcps.Size = new System.Drawing.Size(208, 117);
         this.listboxDbRcps.TabIndex = 81;
         // 
         // FirstColumn
         // 
         this.FirstColumn.HeaderText = "First";
         this.FirstColumn.Name = "FirstColumn";
         this.FirstColumn.ReadOnly = true;
         // 
         // LastColumn
         // 
         this.LastColumn.HeaderText = "Last";
         this.LastColumn.Name = "LastColumn";
         this.LastColumn.ReadOnly = true;
         // 
         // SuffixColumn
         // 
         this.SuffixColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
         this.SuffixColumn.HeaderText = "Suffix";
         this.SuffixColumn.Name = "SuffixColumn";
         this.SuffixColumn.ReadOnly = true;
         // 
         // listboxDocRcps
         // 
         this.listboxDocRcps.AllowUserToAddRows = false;
         this.listboxDocRcps.AllowUserToDeleteRows = false;
         this.listboxDocRcps.AllowUserToResizeRows = false;
         this.listboxDocRcps.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
               | System.Windows.Forms.AnchorStyles.Left)
               | System.Windows.Forms.AnchorStyles.Right)));
         this.listboxDocRcps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.listboxDocRcps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RoleColumn,
            this.NameColumn});
         this.listboxDocRcps.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
         this.listboxDocRcps.Location = new System.Drawing.Point(2, 3);
         this.listboxDocRcps.MultiSelect = false;
         this.listboxDocRcps.Name = "listboxDocRcps";
         this.listboxDocRcps.ReadOnly = true;
         this.listboxDocRcps.RowHeadersVisible = false;
         this.listboxDocRcps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
         this.listboxDocRcps.Size = new System.Drawing.Size(208, 117);
         this.listboxDocRcps.TabIndex = 82;
         // 
         // RoleColumn
         // 
         this.RoleColumn.HeaderText = "Role";
         this.RoleColumn.Name = "RoleColumn";
         this.RoleColumn.ReadOnly = true;
         // 
         // NameColumn
         // 
         this.NameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
         this.NameColumn.HeaderText = "Name";
         this.NameColumn.Name = "NameColumn";
         this.NameColumn.ReadOnly = true;
         // 
         // RelatedEntitiesDlg
         // 
         this.Controls.Add(this.listboxDbRcps);
         this.Controls.Add(this.listboxDocRcps);
         this.Controls.Add(this.buttonLookup);
         this.Controls.Add(this.cancelButton);
         this.Controls.Add(this.okButton);
         this.Controls.Add(this.deleteButton);
         this.Controls.Add(this.addButton);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.checkBoxIncludeSignature);
         this.Controls.Add(this.textBoxId);
         this.Controls.Add(this.textBoxAddress);
         this.Controls.Add(this.textBoxName);
         this.Controls.Add(this.comboBoxRole);
         this.Controls.Add(this.label3);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.label4);
         this.Name = "RelatedEntitiesDlg";
         this.Size = new System.Drawing.Size(211, 299);
         ((System.ComponentModel.ISupportInitialize)(this.listboxDbRcps)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.listboxDocRcps)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion

      /// <summary>
      /// Imports the element into this control's own document, so its nodes and those that
      /// getEntity and cloneAndRename create later share one owner and can be appended to each
      /// other. Each participant child becomes a RelatedEntity whose signature-line flag is true
      /// when a matching authenticator sibling exists. Other children add nothing, apart from the
      /// informationRecipient case below. The grid and edit fields are then rebuilt.
      /// </summary>
      public void setDocEntities(XmlNode informationRecipients) {

         Trace.Assert(informationRecipients.Name == "informationRecipients");
         informationRecipients = doc.ImportNode(informationRecipients, true);
         XmlNode rcp = informationRecipients.FirstChild;
         documentEntities.Clear();
         while (rcp != null) {
            if (rcp.Name == "participant")
               documentEntities.Add(new RelatedEntity(rcp, hasMatchingAuthenticator(informationRecipients, rcp)));
            else if (rcp.Name == "informationRecipient") {
               // An informationRecipient holding intendedRecipient/informationRecipient becomes a
               // CC participant. A new participant with typeCode IRCP wraps a copy of
               // intendedRecipient renamed to associatedEntity, with its inner
               // informationRecipient renamed to associatedPerson, and it gets no signature line.
               // An informationRecipient without that inner element is dropped.
               XmlNode bullshitInfoRcp = rcp.SelectSingleNode("intendedRecipient/informationRecipient");
               if (bullshitInfoRcp != null) {
                  // *** this is a bug in the CDS coming from CDSView:
                  XmlNode participant = doc.CreateElement("participant");
                  participant.AppendChild(cloneAndRename(bullshitInfoRcp.ParentNode, informationRecipient2participantNameMapping));
                  XmlAttribute typeCode = doc.CreateAttribute("typeCode");
                  typeCode.Value = "IRCP";
                  participant.Attributes.Append(typeCode);
                  documentEntities.Add(new RelatedEntity(participant, false));
                  // ***
               }
            }
            rcp = rcp.NextSibling;
         }
         updateListboxDocRcps();
         updateEditFieldsForCurrentDocRcp();
      }

      /// <summary>
      /// Builds a fresh informationRecipients element with a deep copy of each entity's participant
      /// in list order. A copy is followed by its authenticator form when the entity asks for a
      /// signature line and is a job copy recipient. The first descendant name element of each copy
      /// must hold non-blank text, so a freshly added, unnamed recipient blocks saving until it is
      /// named or deleted.
      /// </summary>
      public XmlNode getDocEntities()
      {

         XmlNode informationRecipients = doc.CreateElement("informationRecipients");

         foreach (RelatedEntity entity in documentEntities) {
            XmlNode node = entity.participant.CloneNode(true);
            informationRecipients.AppendChild(node);
            // Unfortunately, there are current EvnoRex CDS EnglishGenerators that can't handle empty names.  
            // Check for that case here:
            string name = node.SelectSingleNode(".//name").InnerText;
            if (name.Trim().Length == 0)
               throw new Exception("This document contains a provider with empty name.\n" +
                  "Please choose a non-empty name or delete the provider\n" +
                  "from the list (see 'Providers' tab).");
            if (entity.includeSignatureLine && entity.isJobCopyRecipient()) {
               XmlNode signer = cloneAndRename(node, participant2authenticatorNameMapping);
               // Only top-level attributes such as typeCode and functionCode are dropped; deeper
               // ones, like those of an id element, stay. hasMatchingAuthenticator does the same,
               // so the flag is found again on the next load.
               signer.Attributes.RemoveAll();
               informationRecipients.AppendChild(signer);
            }
         }
         return informationRecipients;
      }

      private static int getSelectedIndex(DataGridView table) {
         // Returns -1 when no row is selected; with MultiSelect off there is at most one selected
         // row.
         return table.SelectedRows.Count <= 0 ? -1 : table.SelectedRows[0].Index;
      }

      /// <summary>
      /// Both counters go up so that clearing and refilling the grid does not run
      /// listboxDocRcps_SelectionChanged, which would reload the edit fields in the middle of an
      /// edit. The previous selected index is restored if it is still in range. findRole throws for
      /// a participant whose role is not in the table, which leaves the grid partly filled, and the
      /// finally block still re-enables the handlers.
      /// </summary>
      private void updateListboxDocRcps() {
         detachEditFieldChangeListeners();
         detachListboxDocRcpsSelectedIndexChangedListener();
         try {
            int selectedIndex = getSelectedIndex(listboxDocRcps);
            listboxDocRcps.Rows.Clear();
            foreach (RelatedEntity rcp in documentEntities) {
               XmlNode participant = rcp.participant;
               Trace.Assert(participant.Name == "participant");
               // Expects the participant/associatedEntity/associatedPerson/name shape that
               // getEntity and setDocEntities produce.
               XmlNode name = participant.SelectSingleNode("associatedEntity/associatedPerson/name");
               Trace.Assert(name != null);
               string flatName = getInnerTextForNames(name);
               if (flatName.Trim().Length == 0)
                  flatName = "(no name)";
               string role = findRole(participant.Attributes).shortDisplayForm;
               listboxDocRcps.Rows.Add(new object[] { role, flatName });
               participant = participant.NextSibling;
            }

            if (0 <= selectedIndex && selectedIndex < listboxDocRcps.RowCount)
               selectRow(listboxDocRcps.Rows[selectedIndex]);
         } finally {
            attachEditFieldChangeListeners();
            attachListboxDocRcpsSelectedIndexChangedListener();
         }
      }

      /// <summary>
      /// Adds an empty recipient with the last role in the list, which is CC. If the combo has
      /// never been filled, SelectedIndex becomes -1 and getEntity falls back to the last table
      /// entry, also CC. The new row is selected and the fields are reloaded, which also fills the
      /// role list. Errors are shown to the user and logged.
      /// </summary>
      private void addButton_Click(object sender, System.EventArgs e) {
         detachListboxDocRcpsSelectedIndexChangedListener();
         detachEditFieldChangeListeners();
         try {
            clearEditFields();
            comboBoxRole.SelectedIndex = comboBoxRole.Items.Count - 1;
            documentEntities.Add(getEntity());
            updateListboxDocRcps();
            selectRow(listboxDocRcps.Rows[listboxDocRcps.RowCount - 1]);
            updateEditFieldsForCurrentDocRcp();
         } catch (Exception ex) {
            MessageBox.Show("Error: " + ex.Message);
            Logging.writeLogLine(ex);
         } finally {
            attachEditFieldChangeListeners();
            attachListboxDocRcpsSelectedIndexChangedListener();
         }
      }

      /// <summary>
      /// Selects the row, makes its first cell current and scrolls only when the row is outside the
      /// visible range. Example: with rows 5 to 8 displayed, row 10 becomes the first displayed
      /// row, while row 6 causes no scroll.
      /// </summary>
      private void selectRow(DataGridViewRow row) {
         row.Selected = true;
         DataGridView table = row.DataGridView;
         table.CurrentCell = row.Cells[0];
         if (table.FirstDisplayedScrollingRowIndex > row.Index || row.Index >= table.FirstDisplayedScrollingRowIndex + table.DisplayedRowCount(false))
            table.FirstDisplayedScrollingRowIndex = row.Index;
      }

      /// <summary>
      /// Removes the selected entity and selects the row now at the same index, or the last row if
      /// the removed one was last; with three rows, deleting index 2 selects Min(2, 1) = 1. The
      /// explicit call to listboxDocRcps_SelectionChanged, after the handlers are re-enabled, loads
      /// the edit fields for the new selection or clears them when the list is empty.
      /// </summary>
      private void deleteButton_Click(object sender, System.EventArgs e) {
         detachEditFieldChangeListeners();
         detachListboxDocRcpsSelectedIndexChangedListener();
         try {
            int index = getSelectedIndex(listboxDocRcps);
            if (0 <= index && index < documentEntities.Count) {
               documentEntities.RemoveAt(index);
               updateListboxDocRcps();
               if (listboxDocRcps.RowCount > 0)
                  selectRow(listboxDocRcps.Rows[Math.Min(index, listboxDocRcps.RowCount - 1)]);
            }
         } catch (Exception ex) {
            MessageBox.Show("Error: " + ex.Message);
            Logging.writeLogLine(ex);
         } finally {
            attachEditFieldChangeListeners();
            attachListboxDocRcpsSelectedIndexChangedListener();
            listboxDocRcps_SelectionChanged(null, null);
         }
      }

      /// <summary>
      /// Owner document for every entity node. It is only created, never loaded, and serves to
      /// import, create and clone nodes.
      /// </summary>
      private XmlDocument doc;

      /// <summary>
      /// Builds the authenticator form of the participant the same way getDocEntities does, and
      /// reports whether any child of informationRecipients equals it under isSameXmlTree. This is
      /// how a saved signature line is recognised on reload.
      /// </summary>
      private bool hasMatchingAuthenticator(XmlNode informationRecipients, XmlNode participant) {
         XmlNode authenticator = cloneAndRename(participant, participant2authenticatorNameMapping);
         authenticator.Attributes.RemoveAll();
         for (XmlNode rcp = informationRecipients.FirstChild; rcp != null; rcp = rcp.NextSibling) {
            if (isSameXmlTree(authenticator, rcp))
               return true;
         }
         return false;
      }

      /// <summary>
      /// Deep copy that renames each element through the mapping, keyed by qualified name and
      /// keeping the namespace; attributes, text and other nodes are cloned unchanged. New nodes
      /// are created in src's own document. Example: participant/associatedEntity/associatedPerson
      /// with participant2authenticatorNameMapping gives
      /// authenticator/assignedEntity/assignedPerson.
      /// </summary>
      private static XmlNode cloneAndRename(XmlNode src, NameValueCollection mapping) {
         if (src.NodeType == XmlNodeType.Element) {
            string newName = mapping[src.Name];
            if (newName == null)
               newName = src.Name;
            XmlNode dst = src.OwnerDocument.CreateNode(src.NodeType, newName, src.NamespaceURI);
            for (XmlNode child = src.FirstChild; child != null; child = child.NextSibling)
               dst.AppendChild(cloneAndRename(child, mapping));
            foreach (XmlAttribute attrib in src.Attributes)
               dst.Attributes.Append((XmlAttribute)cloneAndRename(attrib, mapping));
            return dst;
         }
         return src.CloneNode(true);
      }

      /// <summary>
      /// Structural equality that ignores the order of differently named siblings. Node type and
      /// name must match, and attribute and text nodes also compare values. Attributes are matched
      /// by name. Children must be equal in number, and each left child is compared with the first
      /// right child of the same name. Example: &lt;a&gt;&lt;b/&gt;&lt;c/&gt;&lt;/a&gt; equals
      /// &lt;a&gt;&lt;c/&gt;&lt;b/&gt;&lt;/a&gt; but not &lt;a&gt;&lt;b/&gt;&lt;/a&gt;.
      /// </summary>
      private static bool isSameXmlTree(XmlNode lhs, XmlNode rhs) {

         if (lhs.NodeType != rhs.NodeType)
            return false;

         if (lhs.Name != rhs.Name)
            return false;

         if ((lhs.NodeType == XmlNodeType.Attribute || lhs.NodeType == XmlNodeType.Text) && lhs.Value != rhs.Value)
            return false;

         XmlAttributeCollection lhsAttribs = lhs.Attributes, rhsAttribs = rhs.Attributes;
         if (lhsAttribs != null && rhsAttribs != null) {
            if (lhsAttribs.Count != rhsAttribs.Count)
               return false;
            foreach (XmlAttribute attrib in lhsAttribs) {
               XmlNode match = rhsAttribs.GetNamedItem(attrib.Name);
               if (match == null || !isSameXmlTree(attrib, match))
                  return false;
            }
         } else if (lhsAttribs != null || rhsAttribs != null)
            return false;

         XmlNodeList lhsChildren = lhs.ChildNodes;
         XmlNodeList rhsChildren = rhs.ChildNodes;
         if (lhsChildren != null && rhsChildren != null) {
            if (lhsChildren.Count != rhsChildren.Count)
               return false;
            foreach (XmlNode child in lhsChildren) {
               XmlNode match = getNamedItem(rhsChildren, child.Name);
               if (match == null || !isSameXmlTree(child, match))
                  return false;
            }
         } else if (lhsChildren != null || rhsChildren != null)
            return false;

         return true;
      }

      /// <summary>
      /// Linear search returning the first node with that name, or null.
      /// </summary>
      private static XmlNode getNamedItem(XmlNodeList nodes, string nodeName) {
         foreach (XmlNode node in nodes) {
            if (node.Name == nodeName)
               return node;
         }
         return null;
      }

      /// <summary>
      /// Acts only in lookup mode. It remembers the looked-up name, address and id so that
      /// getEntity adds the id while these fields stay unchanged, returns to edit mode, and writes
      /// the fields into the selected document entity.
      /// </summary>
      private void okButton_Click(object sender, System.EventArgs e) {
         try {
            if (uiLayout == UiLayout.lookupRcp) {
               nameFromLookup = textBoxName.Text;
               addrFromLookup = textBoxAddress.Text;
               idFromLookup = textBoxId.Text;
               setUiLayout(UiLayout.showAndEditRcps);
               copyEditFieldsToDocRcps();
            }
         } catch (Exception ex) {
            MessageBox.Show("Failed: " + ex.Message);
            Logging.writeLogLine(ex);
         }
      }

      /// <summary>
      /// Puts back the name, address and id saved when Lookup was clicked and writes them into the
      /// selected entity, so it gets its pre-lookup values again.
      /// </summary>
      private void cancelButton_Click(object sender, System.EventArgs e) {
         try {
            if (uiLayout == UiLayout.lookupRcp) {
               setUiLayout(UiLayout.showAndEditRcps);
               restoreSavedEditBoxValues();
               copyEditFieldsToDocRcps();
            }
         } catch (Exception ex) {
            MessageBox.Show("Error: " + ex.Message);
            Logging.writeLogLine(ex);
         }
      }

      /// <summary>
      /// Snapshot of the edit boxes taken by buttonLookup_Click. A null savedName means there is
      /// nothing to restore, and a restore clears it so it happens only once.
      /// </summary>
      private string savedName;
      private string savedAddr;
      private string savedId;

      private void saveEditBoxValues() {
         savedName = textBoxName.Text;
         savedAddr = textBoxAddress.Text;
         savedId = textBoxId.Text;
      }

      private void restoreSavedEditBoxValues() {
         if (savedName != null) {
            textBoxName.Text = savedName;
            textBoxAddress.Text = savedAddr;
            textBoxId.Text = savedId;
            savedName = null;
         }
      }

      /// <summary>
      /// Builds a participant from the edit fields. It gets typeCode, plus functionCode when the
      /// role has one, then associatedEntity/associatedPerson/name, and an addr only for the CC
      /// role. An id element goes under associatedEntity only when name and address still equal the
      /// values from the last lookup or load and that id text is not empty. Example: after a
      /// recipient with an id is loaded, changing one letter of its name drops the id from the
      /// rebuilt entity.
      /// </summary>
      private RelatedEntity getEntity()
      {
         // A document node's NamespaceURI is empty, so every node here is created without a
         // namespace, which matches the namespace-free XPath used elsewhere.
         string ns = this.doc.NamespaceURI;
         XmlDocument doc = this.doc;
         XmlNode participant = doc.CreateNode(XmlNodeType.Element, "participant", ns);
         XmlNode associatedEntity = doc.CreateNode(XmlNodeType.Element, "associatedEntity", ns);
         XmlNode associatedPerson = doc.CreateNode(XmlNodeType.Element, "associatedPerson", ns);
         XmlNode nameNode = doc.CreateNode(XmlNodeType.Element, "name", ns);
         XmlNode addr = doc.CreateNode(XmlNodeType.Element, "addr", ns);

         nameNode.InnerText = textBoxName.Text;
         addr.InnerText = textBoxAddress.Text;

         participant.AppendChild(associatedEntity);
         RelatedEntityRole role = (RelatedEntityRole)comboBoxRole.SelectedItem;
         // No selected role, as right after clearEditFields, falls back to the last table entry,
         // CC.
         if (role == null)
            role = allRoles_[allRoles_.Length - 1];
         XmlAttribute typeCode = doc.CreateAttribute("typeCode");
         typeCode.Value = role.typeCode;
         participant.Attributes.Append(typeCode);
         if (role.functionCode != null) {
            XmlAttribute functionCode = doc.CreateAttribute("functionCode");
            functionCode.Value = role.functionCode;
            participant.Attributes.Append(functionCode);
         }
         associatedEntity.AppendChild(associatedPerson);
         associatedPerson.AppendChild(nameNode);
         if (role.shortDisplayForm == "CC")
            associatedPerson.AppendChild(addr);
         if (nameFromLookup == textBoxName.Text && addrFromLookup == textBoxAddress.Text && idFromLookup != null && idFromLookup.Length > 0) {
            XmlNode idNode = doc.CreateNode(XmlNodeType.Element, "id", ns);
            XmlAttribute root = doc.CreateAttribute("root");
            XmlAttribute extension = doc.CreateAttribute("extension");
            ObjectId objId = Util.string2cdsObjectId(idFromLookup);
            root.Value = objId.root;
            extension.Value = objId.extension;
            idNode.Attributes.Append(root);
            idNode.Attributes.Append(extension);
            associatedEntity.AppendChild(idNode);
         }
         return new RelatedEntity(participant, checkBoxIncludeSignature.Checked);
      }

      /// <summary>
      /// Shows the selected entity in the edit fields with the change handlers muted, so filling
      /// them does not write back. The lookup values are set to the loaded ones, which lets
      /// getEntity keep an existing id until name or address is edited. The role list is refilled
      /// before the role is selected, since refilling clears the items. With no valid selection the
      /// fields are cleared.
      /// </summary>
      private void updateEditFieldsForCurrentDocRcp() {
         detachEditFieldChangeListeners();
         try {
            int index = getSelectedIndex(listboxDocRcps);
            if (0 <= index && index < documentEntities.Count) {
               RelatedEntity rcp = (RelatedEntity)documentEntities[index];
               XmlNode participant = rcp.participant;
               Trace.Assert(participant.Name == "participant");
               XmlNode associatedEntity = participant.SelectSingleNode("associatedEntity");
               XmlNode associatedPerson = associatedEntity.SelectSingleNode("associatedPerson");
               textBoxName.Text = getInnerTextForNames(associatedPerson.SelectSingleNode("name"));
               textBoxAddress.Text = getInnerText(associatedPerson.SelectSingleNode("addr"));
               textBoxId.Text = idNode2Text(associatedEntity.SelectSingleNode("id"));
               nameFromLookup = textBoxName.Text;
               addrFromLookup = textBoxAddress.Text;
               idFromLookup = textBoxId.Text;
               checkBoxIncludeSignature.Checked = rcp.includeSignatureLine;
               fillRoleComboBoxWithRemainingRoles(rcp, documentEntities);
               comboBoxRole.SelectedItem = findRole(participant.Attributes);
            } else
               clearEditFields();
            updateButtonStates();
         } catch (Exception ex) {
            Logging.writeLogLine(ex);
         } finally {
            attachEditFieldChangeListeners();
         }
      }

      /// <summary>
      /// Empties all fields and forgets the lookup values, so the next getEntity adds no id.
      /// </summary>
      private void clearEditFields()
      {
         detachEditFieldChangeListeners();
         comboBoxRole.SelectedIndex = -1;
         textBoxName.Clear();
         textBoxAddress.Clear();
         textBoxId.Clear();
         nameFromLookup = null;
         addrFromLookup = null;
         idFromLookup = null;
         checkBoxIncludeSignature.Checked = false;
         attachEditFieldChangeListeners();
      }

      /// <summary>
      /// Matches the participant's typeCode and functionCode against the table, and a missing
      /// functionCode attribute matches only roles that have none. Example: typeCode PRF with
      /// functionCode ANEST gives the AN role, while PRF alone gives null. A participant without a
      /// typeCode attribute throws NullReferenceException.
      /// </summary>
      private RelatedEntityRole tryFindRole(XmlAttributeCollection attribs) {
         XmlAttribute typeCodeAttrib = (XmlAttribute)attribs.GetNamedItem("typeCode");
         XmlAttribute funcCodeAttrib = (XmlAttribute)attribs.GetNamedItem("functionCode");
         foreach (RelatedEntityRole role in allRoles_)
            if (role.typeCode == typeCodeAttrib.Value && role.functionCode == (funcCodeAttrib == null ? null : funcCodeAttrib.Value))
               return role;
         return null;
      }

      /// <summary>
      /// Same lookup, but an unknown pair throws; updateListboxDocRcps lets that propagate.
      /// </summary>
      private RelatedEntityRole findRole(XmlAttributeCollection attribs) {
         RelatedEntityRole role = tryFindRole(attribs);
         if (role == null)
            throw new Exception("no role matching typeCode,functionCode");
         return role;
      }

      private string getInnerText(XmlNode node) {
         return node == null ? "" : node.InnerText;
      }

      /// <summary>
      /// Joins the name parts as given, middle, family and suffix. Example: given John, given Paul,
      /// family Smith and suffix Jr give "John Paul Smith, Jr". Without both a given and a family
      /// part, the element's whole inner text is returned, so a name holding plain text shows as
      /// written.
      /// </summary>
      private string getInnerTextForNames(XmlNode node) {

         if (node == null)
            return "";

         string given = getInnerText(node.SelectSingleNode("given"));
         string middle = getInnerText(node.SelectSingleNode("middle"));
         string family = getInnerText(node.SelectSingleNode("family"));
         string suffix = getInnerText(node.SelectSingleNode("suffix"));

         // temp fix: take the middle name from a second given name when there is no middle
         if (middle.Length == 0) {
            XmlNodeList givenNames = node.SelectNodes("given");
            if (givenNames.Count >= 2)
               middle = getInnerText(givenNames[1]);
         }
         if (given.Length > 0 && family.Length > 0)
            return given + (middle.Length > 0 ? " " + middle : "") + " " + family + (suffix.Length > 0 ? ", " + suffix : "");
         return node.InnerText;
      }

      /// <summary>
      /// Same parts in last-name-first order; the example above gives "Smith, John Paul, Jr".
      /// </summary>
      private string getInnerTextForNames_LastNameFirst(XmlNode node) {

         if (node == null)
            return "";

         string given = getInnerText(node.SelectSingleNode("given"));
         string middle = getInnerText(node.SelectSingleNode("middle"));
         string family = getInnerText(node.SelectSingleNode("family"));
         string suffix = getInnerText(node.SelectSingleNode("suffix"));

         // temp fix: take the middle name from a second given name when there is no middle
         if (middle.Length == 0) {
            XmlNodeList givenNames = node.SelectNodes("given");
            if (givenNames.Count >= 2)
               middle = getInnerText(givenNames[1]);
         }
         if (given.Length > 0 && family.Length > 0)
            return family + ", " + given + (middle.Length > 0 ? " " + middle : "") + (suffix.Length > 0 ? ", " + suffix : "");
         return node.InnerText;
      }

      /// <summary>
      /// Shows an id as root/extension. An id lacking either attribute throws
      /// NullReferenceException, which updateEditFieldsForCurrentDocRcp catches and logs.
      /// </summary>
      private string idNode2Text(XmlNode idNode) {
         if (idNode == null)
            return "";
         return idNode.Attributes.GetNamedItem("root").Value + "/" + idNode.Attributes.GetNamedItem("extension").Value;
      }

      /// <summary>
      /// Saves the fields for Cancel and loads the database list while databaseEntities is null. It
      /// then preselects the first row whose name begins with the typed name and switches to lookup
      /// mode. If loading throws, the message is shown and the dialog stays in edit mode.
      /// </summary>
      private void buttonLookup_Click(object sender, System.EventArgs e) {
         try {
            saveEditBoxValues();
            if (databaseEntities == null) {
               try {
                  updateListBoxDbRcps();
               } catch (Exception ex) {
                  Logging.writeLogLine(ex);
                  MessageBox.Show("Cannot load entity database:\n" + ex.Message);
                  return;
               }
            }
            if (textBoxName.Text.Length > 0)
               lookupByName(textBoxName.Text);
            setUiLayout(UiLayout.lookupRcp);
            listboxDbRcps.Focus();
         } catch (Exception ex) {
            MessageBox.Show("Error: " + ex.Message);
            Logging.writeLogLine(ex);
         }
      }

      /// <summary>
      /// Selects the first database row whose flat name starts with the text, using the case- and
      /// culture-sensitive string StartsWith. If no row matches, the current selection is kept.
      /// </summary>
      public void lookupByName(string flatName) {
         foreach (DataGridViewRow row in listboxDbRcps.Rows) {
            RelatedEntityFields fields = (RelatedEntityFields)row.Tag;
            string rowFlatName = fields.getFlatName();
            if (rowFlatName.StartsWith(flatName)) {
               selectRow(row);
               break;
            }
         }
      }

      private RelatedEntityIterator relatedEntityIterator_;
      ArrayList databaseEntities;

      /// <summary>
      /// A new iterator drops the cached list so the next Lookup reads it again, and the dialog
      /// returns to edit mode.
      /// </summary>
      public void setRelatedEntityIterator(RelatedEntityIterator relatedEntityIterator) {
         relatedEntityIterator_ = relatedEntityIterator;
         databaseEntities = null;
         setUiLayout(UiLayout.showAndEditRcps);
      }

      /// <summary>
      /// Reads every entity from the iterator after a reset, then rebuilds the database grid,
      /// keeping each RelatedEntityFields in its row's Tag for lookupByName and
      /// listBoxDbRcps_SelectionChanged. The first row is selected when there is one. With no
      /// iterator the list is empty.
      /// </summary>
      private void updateListBoxDbRcps() {
         databaseEntities = new ArrayList();
         if (relatedEntityIterator_ != null) {
            relatedEntityIterator_.reset();
            for (; ; ) {
               RelatedEntityFields entity = relatedEntityIterator_.nextEntity();
               if (entity == null)
                  break;
               databaseEntities.Add(entity);
            }
         }
         listboxDbRcps.Rows.Clear();
         foreach (RelatedEntityFields fields in databaseEntities) {
            listboxDbRcps.Rows.Add(new object[] { fields.First, fields.Last, fields.Suffix });
            listboxDbRcps.Rows[listboxDbRcps.Rows.Count - 1].Tag = fields;
         }
         if (databaseEntities.Count > 0)
            selectRow(listboxDbRcps.Rows[0]);
         // ### dirty hack, the control doesn't fully initialize until we force the mouse pointer to
         // go over the listbox; until then, for instance, it doesn't allow the 'ENTER' key to be 
         // used for selecting the last row after return from sorting.
         {
            // A Windows Forms timer ticks on the UI thread, every 100 ms by default, and keeps
            // calling focusTimer_Tick until Focus succeeds.
            Timer timer = new Timer();
            timer.Tick += new EventHandler(focusTimer_Tick);
            timer.Enabled = true;
         }
         // ### end dirty hack
      }

      /// <summary>
      /// Copies the chosen database row into the edit boxes with the change handlers muted, so
      /// browsing does not touch the document entity; only OK writes it. OK is enabled only when a
      /// document recipient is also selected, since that is the entity OK overwrites.
      /// </summary>
      private void listBoxDbRcps_SelectionChanged(object sender, System.EventArgs e) {
         detachEditFieldChangeListeners();
         try {
            bool rowsSelected = listboxDbRcps.SelectedRows.Count > 0;
            if (rowsSelected) {
               RelatedEntityFields fields = (RelatedEntityFields)listboxDbRcps.SelectedRows[0].Tag;
               textBoxName.Text = fields.getFlatName();
               textBoxAddress.Text = fields.address;
               textBoxId.Text = fields.objectId;
            } else {
               textBoxName.Clear();
               textBoxAddress.Clear();
               textBoxId.Clear();
            }
            bool recipientsSelected = getSelectedIndex(listboxDocRcps) != -1;
            okButton.Enabled = rowsSelected && recipientsSelected;
         } catch (Exception ex) {
            Logging.writeLogLine(ex);
         } finally {
            attachEditFieldChangeListeners();
         }
      }

      /// <summary>
      /// A toggle rewrites the selected entity so that its includeSignatureLine follows the check
      /// box.
      /// </summary>
      private void checkBoxIncludeSignature_CheckedChanged(object sender, System.EventArgs e) {
         if (editFieldChangeListeners_disabled > 0)
            return;
         try {
            copyEditFieldsToDocRcps();
         } catch (Exception ex) {
            Logging.writeLogLine(ex);
         }
      }

      /// <summary>
      /// Reloads the edit fields for the newly selected document row, unless a rebuild has muted
      /// this handler.
      /// </summary>
      private void listboxDocRcps_SelectionChanged(object sender, System.EventArgs e) {
         try {
            if (listboxDocRcps_SelectedIndexChanged_disabled > 0)
               return;
            updateEditFieldsForCurrentDocRcp();
         } catch (Exception ex) {
            Logging.writeLogLine(ex);
         }
      }

      /// <summary>
      /// Retries on each tick and stops its timer once the database grid accepts focus.
      /// </summary>
      private void focusTimer_Tick(object sender, EventArgs e) {
         if (listboxDbRcps.Focus())
            ((Timer)sender).Enabled = false;
      }

      /// <summary>
      /// Name, address and id as last loaded or looked up; getEntity adds an id element only while
      /// the fields still equal these.
      /// </summary>
      private string nameFromLookup;
      private string addrFromLookup;
      private string idFromLookup;

      /// <summary>
      /// The two working layouts, plus none as the starting value before the first setUiLayout.
      /// </summary>
      private enum UiLayout {
         showAndEditRcps = 0,
         lookupRcp = 1,
         none = 2,
      }

   }
}
