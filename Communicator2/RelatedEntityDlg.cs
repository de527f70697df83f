/*
 * A modal dialog for picking information recipients from an XML address database and adding them
 * to a document's recipient list. Both lists are XML nodes owned by one XmlDocument, and each list
 * box is rebuilt from its node's children so that list positions match child positions. The caller
 * passes in the document's recipients with setDocEntities and reads them back with getDocEntities.
 * OK snapshots the current list and Cancel restores the last snapshot. The path of the last loaded
 * database file is kept in the current user's registry and reloaded the first time the form loads.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace Communicator2
{
    public class RelatedEntityDlg : Form
    {
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER, used both to store and to read back the value
        /// LocalRelatedEntityFile.
        /// </summary>
        private const string registryKeyNameForOptions = "Software\\VB and VBA Program Settings\\AnyModalEditCtrl\\Options";
        private System.Windows.Forms.Label DatabaseLabel;
        private System.Windows.Forms.Label DocumentLabel;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button LoadButton;
        private System.Windows.Forms.TextBox DatabaseTextBox;
        private System.Windows.Forms.ListBox DatabaseListBox;
        private System.Windows.Forms.ListBox DocumentListBox;
        private System.Windows.Forms.TextBox DocumentTextBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button AddButton;
        private System.Windows.Forms.Button RemoveButton;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Root of the loaded database, whose RelatedEntity children are listed, in order, in
        /// DatabaseListBox.
        /// </summary>
        private XmlNode databaseEntities;
        /// <summary>
        /// Live informationRecipients element being edited; getDocEntities hands out this same
        /// node, not a copy.
        /// </summary>
        private XmlNode documentEntities;
        /// <summary>
        /// Snapshot taken by setDocEntities and OK, which Cancel copies back into documentEntities.
        /// </summary>
        private XmlNode lastDocumentEntities;
        /// <summary>
        /// Limits the registry-driven database load to the first OnLoad call.
        /// </summary>
        private bool didLoadOnce;
        public RelatedEntityDlg()
        {
            InitializeComponent();
            DatabaseListBox.KeyPress += DatabaseListBox_KeyPress;
            // This document owns every node the dialog handles, so nodes cloned from the database
            // can be appended to documentEntities without importing them.
            System.Xml.XmlDocument doc = new XmlDocument();
            documentEntities = doc.CreateElement("informationRecipients");
            databaseEntities = doc.CreateElement("RelatedEntities");
            lastDocumentEntities = documentEntities.Clone();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Communicator2.RelatedEntityDlg));
            this.DatabaseTextBox = new System.Windows.Forms.TextBox();
            this.DatabaseListBox = new System.Windows.Forms.ListBox();
            this.DatabaseLabel = new System.Windows.Forms.Label();
            this.DocumentListBox = new System.Windows.Forms.ListBox();
            this.DocumentTextBox = new System.Windows.Forms.TextBox();
            this.DocumentLabel = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.AddButton = new System.Windows.Forms.Button();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.LoadButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            //DatabaseTextBox
            //
            this.DatabaseTextBox.Location = new System.Drawing.Point(8, 320);
            this.DatabaseTextBox.Multiline = true;
            this.DatabaseTextBox.Name = "DatabaseTextBox";
            this.DatabaseTextBox.Size = new System.Drawing.Size(216, 72);
            this.DatabaseTextBox.TabIndex = 0;
            this.DatabaseTextBox.Text = "";
            //
            //DatabaseListBox
            //
            this.DatabaseListBox.Location = new System.Drawing.Point(8, 24);
            this.DatabaseListBox.Name = "DatabaseListBox";
            this.DatabaseListBox.Size = new System.Drawing.Size(216, 290);
            this.DatabaseListBox.TabIndex = 1;
            this.DatabaseListBox.SelectedIndexChanged += DatabaseListBox_SelectedIndexChanged;
            //
            //DatabaseLabel
            //
            this.DatabaseLabel.Location = new System.Drawing.Point(8, 8);
            this.DatabaseLabel.Name = "DatabaseLabel";
            this.DatabaseLabel.Size = new System.Drawing.Size(216, 16);
            this.DatabaseLabel.TabIndex = 2;
            this.DatabaseLabel.Text = "Database";
            //
            //DocumentListBox
            //
            this.DocumentListBox.Location = new System.Drawing.Point(264, 24);
            this.DocumentListBox.Name = "DocumentListBox";
            this.DocumentListBox.Size = new System.Drawing.Size(216, 290);
            this.DocumentListBox.TabIndex = 3;
            this.DocumentListBox.SelectedIndexChanged += DocumentListBox_SelectedIndexChanged;
            //
            //DocumentTextBox
            //
            this.DocumentTextBox.Location = new System.Drawing.Point(264, 320);
            this.DocumentTextBox.Multiline = true;
            this.DocumentTextBox.Name = "DocumentTextBox";
            this.DocumentTextBox.Size = new System.Drawing.Size(216, 72);
            this.DocumentTextBox.TabIndex = 4;
            this.DocumentTextBox.Text = "";
            //
            //DocumentLabel
            //
            this.DocumentLabel.Location = new System.Drawing.Point(264, 8);
            this.DocumentLabel.Name = "DocumentLabel";
            this.DocumentLabel.Size = new System.Drawing.Size(208, 16);
            this.DocumentLabel.TabIndex = 5;
            this.DocumentLabel.Text = "Document";
            //
            //OkButton
            //
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(264, 400);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(104, 24);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "OK";
            this.OkButton.Click += OkButton_Click;
            //
            //AddButton
            //
            this.AddButton.Location = new System.Drawing.Point(232, 128);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(24, 24);
            this.AddButton.TabIndex = 7;
            this.AddButton.Text = "->";
            this.AddButton.Click += AddButton_Click;
            //
            //RemoveButton
            //
            this.RemoveButton.Location = new System.Drawing.Point(232, 160);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(24, 24);
            this.RemoveButton.TabIndex = 8;
            this.RemoveButton.Text = "<-";
            this.RemoveButton.Click += RemoveButton_Click;
            //
            //cancelButton
            //
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(376, 400);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(104, 24);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += cancelButton_Click;
            //
            //LoadButton
            //
            this.LoadButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.LoadButton.Location = new System.Drawing.Point(8, 400);
            this.LoadButton.Name = "LoadButton";
            this.LoadButton.Size = new System.Drawing.Size(104, 24);
            this.LoadButton.TabIndex = 10;
            this.LoadButton.Text = "Load";
            this.LoadButton.Click += LoadButton_Click;
            //
            //RelatedEntityDlg
            //
            this.AcceptButton = this.OkButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(488, 429);
            this.Controls.Add(this.LoadButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.RemoveButton);
            this.Controls.Add(this.AddButton);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.DocumentLabel);
            this.Controls.Add(this.DocumentTextBox);
            this.Controls.Add(this.DocumentListBox);
            this.Controls.Add(this.DatabaseLabel);
            this.Controls.Add(this.DatabaseListBox);
            this.Controls.Add(this.DatabaseTextBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RelatedEntityDlg";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Information Recipient";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Asserts the element name, then imports a deep copy into the shared document, so later
        /// edits don't touch the caller's node. It resets the Cancel snapshot and redisplays the
        /// list.
        /// </summary>
        public void setDocEntities(System.Xml.XmlNode informationRecipients)
        {
            System.Diagnostics.Trace.Assert(informationRecipients.Name == "informationRecipients");

            documentEntities = documentEntities.OwnerDocument.ImportNode(informationRecipients, true);
            lastDocumentEntities = documentEntities.Clone();
            updateDocumentListBox();
        }
        public XmlNode getDocEntities()
        {
            return documentEntities;
        }
        /// <summary>
        /// The button's DialogResult closes the dialog; this handler also makes the current list
        /// the state that Cancel returns to.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            lastDocumentEntities = documentEntities.Clone();
            this.Hide();
        }
        /// <summary>
        /// On a successful load, the chosen path is saved to the registry for OnLoad to reuse. Any
        /// failure is logged and reported, and the registry is left unchanged.
        /// </summary>
        private void LoadButton_Click(object sender, EventArgs e)
        {
            try {
                OpenFileDialog getFileToLoad = new OpenFileDialog();
                getFileToLoad.Title = "Load Address Database";
                getFileToLoad.Filter = "XML Files (*.xml)|*.xml";

                if (getFileToLoad.ShowDialog(this) == DialogResult.OK) {
                    LoadFromFile(getFileToLoad.FileName);
                    Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registryKeyNameForOptions);
                    if ((registryKey != null)) {
                        registryKey.SetValue("LocalRelatedEntityFile", getFileToLoad.FileName);
                        registryKey.Close();
                    }
                }
                getFileToLoad.Dispose();
            } catch (Exception ex) {
                Logging.writeLogLine(ex);
                MessageBox.Show("load failed, please try a different file");
            }
        }
        private void LoadFromFile(string fileName)
        {
            // Load replaces the shared document's contents. documentEntities survives because it
            // is never attached to the document tree.
            System.Xml.XmlDocument doc = documentEntities.OwnerDocument;
            doc.PreserveWhitespace = false;
            doc.Load(fileName);
            DatabaseLabel.Text = "";
            System.Xml.XmlNode hcpListNode = doc.SelectSingleNode("/RelatedEntities");
            if (hcpListNode == null) {
                // The label goes back to the list that stays.
                UpdateDatabaseListBox();
                throw new Exception("That's not a valid information recipient database");
            }
            //on exception, restore db state by
            //processing the old nodelist to rebuild the display list
            try {
                // The list is rebuilt before the field is assigned. If a malformed entry throws
                // here, databaseEntities still holds the previous root, and the catch redisplays
                // that root.
                UpdateDatabaseListBox(hcpListNode);
                databaseEntities = hcpListNode;
            } catch (Exception ex) {
                UpdateDatabaseListBox();
                throw ex;
            }
        }
        private void UpdateDatabaseListBox()
        {
            UpdateDatabaseListBox(databaseEntities);
        }
        private void UpdateDatabaseListBox(System.Xml.XmlNode entities)
        {
            updateListBox(entities, DatabaseListBox);
            DatabaseLabel.Text = "Database: (" + DatabaseListBox.Items.Count + " entries)";
        }
        private void updateDocumentListBox()
        {
            updateListBox(documentEntities, DocumentListBox);
        }
        /// <summary>
        /// Each entry shows as "family given, suffix". For example, family "F", given "G" and an
        /// empty suffix give "F G, ". An entry missing any of the three name parts throws and
        /// leaves the list partly filled.
        /// </summary>
        private void updateListBox(XmlNode nodeList, ListBox listbox)
        {
            listbox.Items.Clear();
            ListBox.ObjectCollection items = listbox.Items;
            if ((nodeList != null)) {
                for (XmlNode entity = nodeList.FirstChild; entity != null;
                entity = entity.NextSibling) {
                    System.Diagnostics.Trace.Assert(
                    entity.Name == "RelatedEntity" || entity.Name == "informationRecipient");
                    // Database entries keep the name directly, while document recipients nest it
                    // under intendedRecipient/informationRecipient.
                    XmlNode hcpNameNode = entity.SelectSingleNode
                    (entity.Name == "RelatedEntity" ? "name" :
                    "intendedRecipient/informationRecipient/name");

                    string info =
                    hcpNameNode.SelectSingleNode("family").InnerText + " " +
                    hcpNameNode.SelectSingleNode("given").InnerText + ", " +
                    hcpNameNode.SelectSingleNode("suffix").InnerText;
                    items.Add(info);
                }
            }
        }
        /// <summary>
        /// Returns the position among entities' children of the first entity whose root and
        /// extension attributes both equal those of idNode, or -1 if none match. It reads ObjectId
        /// for database entries and intendedRecipient/id for recipients. A missing attribute on any
        /// entry checked makes it throw.
        /// </summary>
        private int getEntityIndexById(System.Xml.XmlNode entities, System.Xml.XmlNode idNode)
        {
            System.Diagnostics.Trace.Assert(
                entities.Name == "RelatedEntities" || entities.Name == "informationRecipients");
            string pid_root = idNode.SelectSingleNode("@root").InnerText;
            string pid_ext = idNode.SelectSingleNode("@extension").InnerText;
            System.Xml.XmlNode entityNode = entities.FirstChild;
            int index = 0;
            while (entityNode != null) {
                System.Xml.XmlNode oidNode = entityNode.SelectSingleNode
                (entityNode.Name == "RelatedEntity" ? "ObjectId" : "intendedRecipient/id");
                if (oidNode.SelectSingleNode
                ("@root").InnerText == pid_root && oidNode.SelectSingleNode
                ("@extension").InnerText == pid_ext) {
                    return index;
                }
                entityNode = entityNode.NextSibling;
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Deep-clones every child node and attribute of src onto dst, so the new id carries the
        /// ObjectId's root and extension.
        /// </summary>
        private void cloneAndAppendChildNodes(XmlNode dst, XmlNode src)
        {
            for (XmlNode srcchild = src.FirstChild; srcchild != null; srcchild = srcchild.NextSibling) {
                dst.AppendChild(srcchild.Clone());
            }
            foreach (XmlAttribute attr in src.Attributes) {
                dst.Attributes.Append((XmlAttribute)attr.Clone());
            }
        }
        /// <summary>
        /// Copies the selected database entry into a new informationRecipient. Nothing happens if
        /// there is no selection or the entry's id is already in the document.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            try {
                int index = DatabaseListBox.SelectedIndex;
                // A SelectedIndex of -1 means no selection, and the upper bound keeps the
                // ChildNodes lookup in range.
                if (0 > index | index >= databaseEntities.ChildNodes.Count) {
                    return;
                }
                XmlNode entityToAdd = databaseEntities.ChildNodes[index];
                if (getEntityIndexById(documentEntities, entityToAdd.SelectSingleNode("ObjectId")) != -1) {
                    return;
                }
                XmlDocument doc = documentEntities.OwnerDocument;
                // Builds informationRecipient/intendedRecipient holding an inner
                // informationRecipient with the cloned name, followed by an id element.
                XmlNode informationRecipient = doc.CreateElement("informationRecipient");
                documentEntities.AppendChild(informationRecipient);
                XmlNode intendedRecipient = doc.CreateElement("intendedRecipient");
                informationRecipient.AppendChild(intendedRecipient);
                XmlNode informationRecipient2 = doc.CreateElement("informationRecipient");
                intendedRecipient.AppendChild(informationRecipient2);
                XmlNode name = entityToAdd.SelectSingleNode("name").Clone();
                informationRecipient2.AppendChild(name);
                XmlNode administrativeGenderCode = doc.CreateElement("administrativeGenderCode");
                name.AppendChild(administrativeGenderCode);
                XmlNode birthTime = doc.CreateElement("birthTime");
                name.AppendChild(birthTime);
                XmlNode id = doc.CreateElement("id");
                cloneAndAppendChildNodes(id, entityToAdd.SelectSingleNode("ObjectId"));
                intendedRecipient.AppendChild(id);
                updateDocumentListBox();
                // The new recipient is the last child, so selecting the last item shows its
                // details.
                DocumentListBox.SelectedIndex = DocumentListBox.Items.Count - 1;
            } catch (Exception) {
                // After a failure, rebuilding from the XML makes the list match whatever nodes
                // were appended.
                updateDocumentListBox();
            }
        }
        private void RemoveButton_Click(object sender, EventArgs e)
        {
            try {
                int index = DocumentListBox.SelectedIndex;
                if (0 > index | index >= documentEntities.ChildNodes.Count) {
                    return;
                }
                // Clearing first means the selection-change handler runs while the XML and the
                // list still have equal counts, which its assertion checks.
                DocumentListBox.ClearSelected();
                // The node and the list item are removed at the same index, which keeps the two
                // lists aligned without a full rebuild.
                documentEntities.RemoveChild(documentEntities.ChildNodes[index]);
                DocumentListBox.Items.RemoveAt(index);
            } catch (Exception) {
                updateDocumentListBox();
            }
        }
        /// <summary>
        /// Reloads the database file remembered in the registry. A missing or unreadable file is
        /// only logged, so the dialog opens with an empty database.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!didLoadOnce) {
                didLoadOnce = true;
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryKeyNameForOptions);
                if (key != null) {
                    string dbfile = (string)key.GetValue("LocalRelatedEntityFile");
                    if (dbfile != null) {
                        try {
                            LoadFromFile(dbfile);
                        } catch (System.Exception ex) {
                            Logging.writeLogLine(ex);
                        }
                    }
                    key.Close();
                }
            }
        }
        /// <summary>
        /// Clones the snapshot, so repeated Cancels always return to the same state.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            documentEntities = lastDocumentEntities.Clone();
            updateDocumentListBox();
        }
        /// <summary>
        /// Formats as "given family", adds ", suffix" only when the suffix is not blank, then puts
        /// each non-blank street line on its own line. The last line is "city, state postalCode".
        /// </summary>
        private string entityNode2text(XmlNode nameNode, XmlNode addrNode)
        {
            string info = nameNode.SelectSingleNode("given").InnerText + " " + nameNode.SelectSingleNode("family").InnerText;
            string suffix = nameNode.SelectSingleNode("suffix").InnerText;
            if (suffix.Trim().Length > 0) {
                info += ", " + suffix;
            }
            foreach (XmlNode line in addrNode.SelectNodes("streetAddressLine")) {
                string streetAddrLine = line.InnerText.Trim();
                if ((streetAddrLine.Length > 0)) {
                    info += "\r\n" + streetAddrLine;
                }
            }
            return info + "\r\n" +
                                 addrNode.SelectSingleNode("city").InnerText.Trim() + ", " +
                                 addrNode.SelectSingleNode("state").InnerText.Trim() + " " +
                                 addrNode.SelectSingleNode("postalCode").InnerText.Trim();
        }
        /// <summary>
        /// Throws when the entry lacks name or addr, which the callers catch.
        /// </summary>
        private string entityNode2text(XmlNode relatedEntity)
        {
            return entityNode2text(relatedEntity.SelectSingleNode("name"), relatedEntity.SelectSingleNode("addr"));
        }
        private void DatabaseListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try {
                // Relies on the list having been built from databaseEntities, so indexes line up
                // one-to-one.
                System.Diagnostics.Trace.Assert(databaseEntities.ChildNodes.Count == DatabaseListBox.Items.Count);
                int index = DatabaseListBox.SelectedIndex;
                DatabaseTextBox.Text = (0 > index || index >= DatabaseListBox.Items.Count) ? "" :
                                       entityNode2text(databaseEntities.ChildNodes[index]);
            } catch (Exception) {
                // An entry without a full address shows none, not the previous entry's.
                DatabaseTextBox.Text = "";
            }
        }
        private void DocumentListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try {
                System.Diagnostics.Trace.Assert(documentEntities.ChildNodes.Count == DocumentListBox.Items.Count);
                int index = DocumentListBox.SelectedIndex;
                // Looks up the recipient's id among the database entries. An unmatched id shows a
                // fixed message instead of an address, and a match shows the database entry's name
                // and address.
                DocumentTextBox.Text = (0 > index || index >= DocumentListBox.Items.Count) ? "" :
                ((-1 == getEntityIndexById(databaseEntities, documentEntities.ChildNodes[index].SelectSingleNode("intendedRecipient/id"))) ?
                 "address not in data base" :
                 entityNode2text(
            databaseEntities.ChildNodes[getEntityIndexById(databaseEntities,
                    documentEntities.ChildNodes[index].SelectSingleNode("intendedRecipient/id"))]));
            } catch (Exception) {
                // A recipient or entry that cannot be shown shows nothing, not the previous one.
                DocumentTextBox.Text = "";
            }
        }
        string searchStringForDBlist = "";
        int lastFoundListIndexInDBList;
        DateTime timeOfLastKeyPressInDBList = DateTime.Now;
        /// <summary>
        /// Type-ahead search on letters only. Letters typed less than one second apart extend the
        /// search text, while a longer gap starts over with the new letter. For example, "s" then
        /// "m" within a second searches for "sm". FindString from -1 scans from the top for the
        /// first item beginning with that text. With no match, the last found index is reselected
        /// if it is still in range. Marking letters as handled stops the list box's own one-letter
        /// jump. Other keys are left to the default handling.
        /// </summary>
        private void DatabaseListBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            try {
                char key = e.KeyChar;
                if ('a' <= key && key <= 'z' || 'A' <= key && key <= 'Z') {
                    DateTime now = DateTime.Now;
                    TimeSpan dt = now - timeOfLastKeyPressInDBList;
                    TimeSpan resetTime = new TimeSpan(0, 0, 1);
                    searchStringForDBlist = (dt < resetTime) ? (searchStringForDBlist + key) : ("" + key);
                    int index = DatabaseListBox.FindString(searchStringForDBlist, -1);
                    if (index >= 0) {
                        this.DatabaseListBox.SelectedIndex = index;
                        this.lastFoundListIndexInDBList = index;
                    } else if (lastFoundListIndexInDBList < DatabaseListBox.Items.Count) {
                        this.DatabaseListBox.SelectedIndex = lastFoundListIndexInDBList;
                    }
                    timeOfLastKeyPressInDBList = now;
                    e.Handled = true;
                }
            } catch (Exception) {
            }
        }
    }
    /// <summary>
    /// Pairs a participant XML node with a signature-line flag. isJobCopyRecipient is true only
    /// when the node's typeCode attribute exists and equals "IRCP".
    /// </summary>
    public class RelatedEntity
    {
        public XmlNode participant;
        public bool includeSignatureLine;
        public RelatedEntity(XmlNode participant_, bool includeSignatureLine_)
        {
            participant = participant_;
            includeSignatureLine = includeSignatureLine_;
        }
        public bool isJobCopyRecipient()
        {
            XmlNode jobCopyAttr = participant.SelectSingleNode("./@typeCode");
            return jobCopyAttr != null && jobCopyAttr.Value == "IRCP";
        }
    }
}
