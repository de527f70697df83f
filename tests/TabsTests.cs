/*
 * xUnit tests that write one lesson job to a fresh temp directory, load it into a shown MainForm,
 * and drive the form's tabs to check the CDA XML the form reports back. xUnit builds a new
 * instance for each test, so the constructor runs before every test and Dispose runs after it, and
 * no test shares a form or directory with another. The helpers find controls by type name anywhere
 * in the control tree, bring a control's tab to the front, and read private fields by reflection.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Communicator2;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tabs of the shipped Tabs.xml on a lesson job, loaded as App does it.
    /// </summary>
    public class TabsTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own directory because the Guid is formatted as 32 hex digits with
        /// no hyphens.
        /// </summary>
        private string dir_ = Path.Combine(Path.GetTempPath(), "tabs" + Guid.NewGuid().ToString("N"));
        private MainForm form_;

        public TabsTests()
        {
            Directory.CreateDirectory(dir_);
            // The document date is 20240315 and the birth date is 19700316, one day short of the
            // birthday. The age asserted later is therefore 53, not 2024 − 1970 = 54.
            File.WriteAllText(Path.Combine(dir_, "1.xml"),
                "<ClinicalDocument xmlns='urn:hl7-org:v3' xmlns:mm='http://welrevan.com/cdaExtensions'>" +
                "<effectiveTime value='20240315'/>" +
                "<recordTarget><patientRole><id root='1.2' extension='MRN-4711'/><patient>" +
                "<name><given>John</given><family>Smith</family></name>" +
                "<administrativeGenderCode code='M'/><birthTime value='19700316'/></patient></patientRole></recordTarget>" +
                "<participant typeCode='ATND' functionCode='ATTPHYS'><associatedEntity><associatedPerson>" +
                "<name><given>Ann</given><family>Lee</family></name></associatedPerson></associatedEntity></participant>" +
                "<mm:customerADT><mm:property key='LocationDescription' value='Ward 3'/></mm:customerADT>" +
                "<component><structuredBody><section><title>HISTORY</title><text>Seen today.</text></section></structuredBody></component>" +
                "</ClinicalDocument>");
            File.WriteAllText(Path.Combine(dir_, "1-dm-1.xml"), "<model/>");
            File.WriteAllText(Path.Combine(dir_, "1-dm-2.xml"), "<model/>");
            // The XML comment placed before RelatedEntity is the node the second test expects to
            // be skipped. The extension rj1 is matched later as the recipient's id and the
            // authenticator's id.
            File.WriteAllText(Path.Combine(dir_, "1-relEnt.xml"),
                "<RelatedEntities><!-- referring doctors --><RelatedEntity><name><given>Mary</given><family>Jones</family><suffix>MD</suffix></name>" +
                "<addr><streetAddressLine>1 Main St</streetAddressLine><city>Springfield</city><state>IL</state><postalCode>62701</postalCode></addr>" +
                "<ObjectId root='2.16' extension='rj1'/></RelatedEntity></RelatedEntities>");

            // Showing the form makes its controls live, so tab selection, layout and DoEvents act
            // on real windows.
            form_ = new MainForm(null);
            form_.Show();
            AnyModalCds.ObjectId jobId = new AnyModalCds.ObjectId();
            jobId.root = "0";
            jobId.extension = "1";
            // Setup fails here if the job cannot be loaded, so no test runs against an empty form.
            Assert.True(form_.loadJob(JobSelectionDialog.createJobEdit(jobId, "lesson 1", Path.Combine(dir_, "1.xml"))));
            // Lets pending window messages be handled before a test touches the controls.
            Application.DoEvents();
        }

        public void Dispose()
        {
            // The form is closed before the job's files are deleted, and the delete is recursive.
            form_.Close();
            Directory.Delete(dir_, true);
        }

        [Fact]
        public void AdtEditorShowsThePatientWritesAnEditedFieldBackAndSetsTheChosenWorkType()
        {
            Control adtEditor = find(form_, "AdtEditor");
            Communicator2.UI.TextBox name = (Communicator2.UI.TextBox)find(adtEditor, "TextBox");
            Assert.Equal("Smith, John", name.Text);
            // The third TextBox is expected to show the birth date as MM/dd/yyyy, and the fourth
            // the derived age.
            Assert.Equal("03/16/1970", find(adtEditor, "TextBox", 3).Text);
            Assert.Equal("53", find(adtEditor, "TextBox", 4).Text);
            // The XML checks below expect the "family, given" text to be split at the comma.
            name.Text = "Doe, Jane";

            Communicator2.UI.Select workType = (Communicator2.UI.Select)find(adtEditor, "Select");
            // The items are copied into an ArrayList so they can be compared as an array.
            Assert.Equal(new object[] { "worktype1", "worktype2" }, new ArrayList(workType.Items).ToArray());
            // Selecting a work type is expected to log exactly one more documentModel entry.
            int modelsSet = countDocumentModelsSet();
            workType.SelectedIndex = 1;
            Assert.Equal(modelsSet + 1, countDocumentModelsSet());

            XmlDocument doc = form_.getCdaXml()[0];
            Assert.Equal("Jane", select(doc, "//hl7:patient/hl7:name/hl7:given").InnerText);
            Assert.Equal("Doe", select(doc, "//hl7:patient/hl7:name/hl7:family").InnerText);
            Assert.Equal("worktype2", select(doc, "/hl7:ClinicalDocument/mm:worktype/@displayName").Value);
        }

        [Fact]
        public void RelatedEntitiesDlgAddsARecipientLookedUpInTheJobsEntitiesToTheDocument()
        {
            // the comment before the job's entity is passed over
            DradeRo.RelatedEntityIterator entities = form_.getCurrentJob().getRelatedEntityIterator();
            entities.reset();
            // The first entity returned must be the real entry, not the comment before it.
            Assert.Equal("Mary", entities.nextEntity().First);
            Control dialog = show(find(form_, "RelatedEntitiesDlg"));
            DataGridView recipients = field<DataGridView>(dialog, "listboxDocRcps");
            // Row 0 holds the attending participant that was already in the document.
            Assert.Equal("Ann Lee", recipients.Rows[0].Cells[1].Value);
            button(dialog, "addButton").PerformClick();
            // The address of a copy recipient shows below the list, where the dialog was resized to.
            Assert.True(field<TextBox>(dialog, "textBoxAddress").Top > recipients.Bottom);
            // Only a prefix of the entity's name is typed, and the lookup must find the full
            // entity.
            field<TextBox>(dialog, "textBoxName").Text = "Mar";
            button(dialog, "buttonLookup").PerformClick();
            button(dialog, "okButton").PerformClick();
            // Checking this box is what the authenticator assertion below depends on.
            field<CheckBox>(dialog, "checkBoxIncludeSignature").Checked = true;

            XmlDocument doc = form_.getCdaXml()[0];
            Assert.NotNull(doc.SelectSingleNode("/*/participant[@typeCode='ATND']"));
            XmlNode participant = doc.SelectSingleNode("/*/participant[@typeCode='IRCP']");
            // Given name, family name and suffix are expected to be joined as "given family,
            // suffix".
            Assert.Equal("Mary Jones, MD", participant.SelectSingleNode("associatedEntity/associatedPerson/name").InnerText);
            Assert.Equal("rj1", participant.SelectSingleNode("associatedEntity/id/@extension").Value);
            Assert.NotNull(doc.SelectSingleNode("/*/authenticator/assignedEntity/id[@extension='rj1']"));
        }

        [Fact]
        public void ExampleCustomControlInsertsItsValueFromTabsXmlAndSavesIt()
        {
            Control example = show(find(form_, "ExampleCustomControl"));
            ((Button)example.Controls["InsertButton"]).PerformClick();
            // The value must reach the editor's saved text as well as the ADT properties checked
            // below.
            Assert.Contains("example value", form_.getCdsEditorCtrl().SaveDocumentAsXmlString(0));

            XmlDocument doc = form_.getCdaXml()[0];
            Assert.Equal("example value", select(doc, "//mm:customerADT/mm:property[@key='sampleProperty2']/@value").Value);
            Assert.Equal("example value", select(doc, "//mm:propertyGroup[@name='myGroup']/mm:property[@key='sampleProperty1']/@value").Value);
        }

        private int countDocumentModelsSet()
        {
            XmlDocument doc = new XmlDocument();
            // The editor's first document is saved to a string and parsed again so the log entries
            // can be counted.
            doc.LoadXml(form_.getCdsEditorCtrl().SaveDocumentAsXmlString(0));
            return doc.SelectNodes("//mm:logEntry[@type='documentModel']", Util.newCdsXmlNamespaceManager(doc)).Count;
        }

        private static XmlNode select(XmlDocument doc, string xpath)
        {
            // The paths use the prefixes hl7 and mm, which are resolved through this namespace
            // manager.
            return doc.SelectSingleNode(xpath, Util.newCdsXmlNamespaceManager(doc));
        }

        /// <summary>
        /// The nth control (from 1, depth first) under root whose type is named typeName.
        /// </summary>
        private static Control find(Control root, string typeName, int n = 1)
        {
            ArrayList found = new ArrayList();
            collect(root, typeName, found);
            // n counts from 1, so find(x, "TextBox", 3) returns found[2]. An n past the number of
            // matches throws from the ArrayList indexer.
            return (Control)found[n - 1];
        }

        private static void collect(Control root, string typeName, ArrayList found)
        {
            foreach (Control child in root.Controls)
            {
                // Only the simple type name is compared, so same-named types from different
                // namespaces all match.
                if (child.GetType().Name == typeName)
                    found.Add(child);
                // The walk recurses even into matched controls, so a match comes before its own
                // descendants.
                collect(child, typeName, found);
            }
        }

        private static Control show(Control tab)
        {
            ((TabControl)tab.Parent.Parent).SelectedTab = (TabPage)tab.Parent;
            Application.DoEvents();
            return tab;
        }

        private static T field<T>(Control control, string name)
        {
            // The lookup covers only non-public instance fields visible on the control's runtime
            // type. A name that is not found gives null, and GetValue then throws.
            return (T)control.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        private static Button button(Control control, string name)
        {
            return field<Button>(control, name);
        }
    }
}
