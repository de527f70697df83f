/*
 * Tests for the ADT classes of Communicator2. Each test parses its own copy of the Cda constant
 * and then checks one part of the code: reading and writing through the location types (XPath,
 * customer property, person name, alternatives, time delta), the date and gender mappers, the
 * field builder's refusal of bad bindings, and the layout builder tying WinForms controls to the
 * document through a CdaDataBinder. Steps inside a test depend on the writes made just before
 * them. The tests share no state apart from the two constants. The last test creates files in a
 * temp folder and in the exe folder, and removes them in its finally block.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Communicator2;
using Communicator2.Adt;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules that the ADT fields of the AdtEditor tab rest on: where each location reads and
    /// writes its value in the CDA document, the display mappers and the layout builders.
    /// </summary>
    public class AdtTests
    {
        /// <summary>
        /// The expected values in the tests come from this text: effectiveTime 20240315, birthTime
        /// 19700316, the name parts, the top-level CustomerDescription Acme and Room 12 in group
        /// visit. Changing any of them breaks the age, name, room and layout assertions.
        /// </summary>
        private const string Cda =
            "<ClinicalDocument xmlns='urn:hl7-org:v3' xmlns:mm='http://welrevan.com/cdaExtensions'>" +
            "<effectiveTime value='20240315'/>" +
            "<recordTarget><patientRole><patient>" +
            "<name><prefix>Mr.</prefix><given>John</given><given>Q</given><family>Smith</family></name>" +
            "<birthTime value='19700316'/></patient></patientRole></recordTarget>" +
            "<mm:customerADT><mm:property key='CustomerDescription' value='Acme'/>" +
            "<mm:propertyGroup name='visit'><mm:property key='Room' value='12'/></mm:propertyGroup></mm:customerADT>" +
            "</ClinicalDocument>";

        private const string Patient = "/hl7:ClinicalDocument/hl7:recordTarget/hl7:patientRole/hl7:patient/";

        /// <summary>
        /// A new parse on each call means a write made in one test never reaches another test.
        /// </summary>
        private static XmlDocument newDocument()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Cda);
            return doc;
        }

        [Fact]
        public void XpathLocationReadsAndWritesOnlyANodeThatIsThere()
        {
            XmlDocument doc = newDocument();
            XpathAdtLocation birthTime = new XpathAdtLocation(Patient + "hl7:birthTime/@value");
            // The attribute value is read as is, and a successful setText reads back at once.
            Assert.Equal("19700316", birthTime.getText(doc));
            Assert.True(birthTime.setText(doc, "19710101"));
            Assert.Equal("19710101", birthTime.getText(doc));

            // The Cda document has no administrativeGenderCode, so this path matches nothing.
            XpathAdtLocation missing = new XpathAdtLocation(Patient + "hl7:administrativeGenderCode/@code");
            Assert.Null(missing.getText(doc));
            // setText on a missing node returns false and creates nothing.
            Assert.False(missing.setText(doc, "F"));
            // An AdtField turns that refused write into an exception. Assert.Throws in xUnit
            // matches the exact type, so this and the later Throws checks need a plain Exception,
            // not a subclass.
            Assert.Throws<Exception>(() => new AdtField(missing, new AdtGenderMapper()).setDisplayForm(doc, "f"));
        }

        [Fact]
        public void CustomerLocationFindsItsGroupCreatesMissingPropertiesAndDeletesTheEmptyValue()
        {
            XmlDocument doc = newDocument();
            Assert.Equal("12", new CustomerAdtLocation("Room", "visit", null).getText(doc));
            // Room exists only inside group visit, so a location with no group reads it as null.
            Assert.Null(new CustomerAdtLocation("Room", null, null).getText(doc));

            // The third argument is what getText gives when the property is missing: "" here,
            // where the null passed at 512 gave null.
            CustomerAdtLocation bed = new CustomerAdtLocation("Bed", "visit", "");
            Assert.Equal("", bed.getText(doc));
            // The property is created inside the visit group that already exists. The next two
            // lines check its place and value.
            Assert.True(bed.setText(doc, "B"));
            XmlNamespaceManager ns = Util.newCdsXmlNamespaceManager(doc);
            Assert.Equal("B", doc.SelectSingleNode("//mm:propertyGroup[@name='visit']/mm:property[@key='Bed']/@value", ns).Value);
            // Writing the empty string removes the property element; it does not leave value=''.
            Assert.True(bed.setText(doc, ""));
            Assert.Null(doc.SelectSingleNode("//mm:property[@key='Bed']", ns));

            // Neither group stay nor property Ward exists. setText creates both, and a fresh
            // location object reads the value back.
            Assert.True(new CustomerAdtLocation("Ward", "stay", null).setText(doc, "3"));
            Assert.Equal("3", new CustomerAdtLocation("Ward", "stay", null).getText(doc));
        }

        [Fact]
        public void NameLocationShowsFamilyFirstAndWritesThePartsKeepingTheOthers()
        {
            XmlDocument doc = newDocument();
            CdaNameLocation name = new CdaNameLocation(Patient + "hl7:name");
            // The display form is family, a comma, then the given names joined by spaces. The
            // prefix Mr. is not shown.
            Assert.Equal("Smith, John Q", name.getText(doc));
            // The part after the second comma is the suffix, and "Jane Ann" becomes two given
            // parts.
            Assert.True(name.setText(doc, "Doe, Jane Ann, Jr"));
            Assert.Equal("Doe, Jane Ann, Jr", name.getText(doc));
            XmlNode nameNode = doc.SelectSingleNode(Patient + "hl7:name", Util.newCdsXmlNamespaceManager(doc));
            // The concatenated text shows the prefix kept in front, the new given, family and
            // suffix parts in that order, and the old parts gone.
            Assert.Equal("Mr.JaneAnnDoeJr", nameNode.InnerText);
            // The new suffix element is created in the HL7 namespace, not the empty one, so XPath
            // with the hl7 prefix still finds it.
            Assert.Equal(Util.HL7_NAMESPACE, nameNode.LastChild.NamespaceURI);

            XmlDocument plain = new XmlDocument();
            plain.LoadXml("<name> Ann Lee </name>");
            // A name element with bare text and no part elements reads as that text, trimmed.
            Assert.Equal("Ann Lee", CdaNameLocation.personNameXml2string(plain.DocumentElement));
            // Cda has no author, so no name node exists there and setText returns false without
            // creating one.
            Assert.False(new CdaNameLocation("/hl7:ClinicalDocument/hl7:author/hl7:name").setText(doc, "Lee, Ann"));
        }

        [Fact]
        public void AlternativesReadTheFirstThatHoldsAValueAndWriteItBackThere()
        {
            XmlDocument doc = newDocument();
            // hl7:room is missing from the document, so the read falls through to the customer
            // property.
            AlternativeLocations room = new AlternativeLocations(new AdtLocation[] {
                new XpathAdtLocation(Patient + "hl7:room"), new CustomerAdtLocation("Room", "visit", null) });
            Assert.Equal("12", room.getText(doc));
            // The write goes to the alternative that supplied the value. A separate customer
            // location confirms 14 there.
            Assert.True(room.setText(doc, "14"));
            Assert.Equal("14", new CustomerAdtLocation("Room", "visit", null).getText(doc));

            // When no alternative holds a value, the read gives null and the write is refused.
            AlternativeLocations none = new AlternativeLocations(new AdtLocation[] { new XpathAdtLocation(Patient + "hl7:room") });
            Assert.Null(none.getText(doc));
            Assert.False(none.setText(doc, "1"));
        }

        [Fact]
        public void TimeDeltaCountsWholeYearsAndTakesNoOtherValue()
        {
            XmlDocument doc = newDocument();
            XpathAdtLocation birthTime = new XpathAdtLocation(Patient + "hl7:birthTime/@value");
            // Age in whole years from the first location's date to the second's.
            AdtTimeDelta age = new AdtTimeDelta(birthTime, new XpathAdtLocation("/hl7:ClinicalDocument/hl7:effectiveTime/@value"));
            // The birthday of 2024 is a day after the document's time.
            Assert.Equal("53", age.getText(doc));
            birthTime.setText(doc, "197003");
            // With only a year and a month, the result is 54, so a missing day does not put the
            // birthday after 15 March.
            Assert.Equal("54", age.getText(doc));
            // setText succeeds only for the age the field already gives; 20 is refused.
            Assert.True(age.setText(doc, "54"));
            Assert.False(age.setText(doc, "20"));
            birthTime.setText(doc, "unknown");
            // A birth time that does not parse as a date gives null rather than an error.
            Assert.Null(age.getText(doc));
        }

        [Fact]
        public void DateMapperShowsMonthDayYearAndRefusesADateOutOfRange()
        {
            AdtDateMapper date = new AdtDateMapper();
            // The display form is zero-padded MM/DD/YYYY.
            Assert.Equal("03/16/1970", date.xmlForm2displayForm("19700316"));
            // A year alone fills in month and day as 01.
            Assert.Equal("01/01/1970", date.xmlForm2displayForm("1970"));
            // Input may be unpadded M/D/YYYY or eight digits MMDDYYYY, and both give the same
            // YYYYMMDD.
            Assert.Equal("19700316", date.displayForm2xmlForm("3/16/1970"));
            Assert.Equal("19700316", date.displayForm2xmlForm("03161970"));
            Assert.Equal("", date.displayForm2xmlForm(""));
            // Month 13 is refused, as is the year 1870, as is the ISO form with dashes.
            Assert.Throws<Exception>(() => date.displayForm2xmlForm("13/01/1970"));
            Assert.Throws<Exception>(() => date.displayForm2xmlForm("01/01/1870"));
            Assert.Throws<Exception>(() => date.displayForm2xmlForm("1970-03-16"));
        }

        [Fact]
        public void GenderMapperTakesEitherCaseAndBlankButNoOtherSex()
        {
            AdtGenderMapper gender = new AdtGenderMapper();
            // Lower case maps to upper case M or F, and a blank maps to the empty string.
            Assert.Equal("M", gender.displayForm2xmlForm("m"));
            Assert.Equal("F", gender.displayForm2xmlForm("F"));
            Assert.Equal("", gender.displayForm2xmlForm(" "));
            Assert.Throws<Exception>(() => gender.displayForm2xmlForm("X"));
        }

        [Fact]
        public void FieldBuilderRefusesAMalformedDataBinding()
        {
            // Each binding must be refused: no location, a location without src, a group on an
            // XPath location, any child node (even a comment) inside a customer location, a time
            // delta with one location, an XmlLocation element, and an AdtTimeMapper element.
            string[] malformed = {
                "<DataBinding/>",
                "<DataBinding><XpathAdtLocation/></DataBinding>",
                "<DataBinding><XpathAdtLocation src='/a' group='g'/></DataBinding>",
                "<DataBinding><CustomerAdtLocation src='a'><!-- note --></CustomerAdtLocation></DataBinding>",
                "<DataBinding><AdtTimeDelta><XpathAdtLocation src='/a'/></AdtTimeDelta></DataBinding>",
                "<DataBinding><XmlLocation src='/a'/></DataBinding>",
                "<DataBinding><XpathAdtLocation src='/a'/><AdtTimeMapper/></DataBinding>",
            };
            foreach (string xml in malformed)
            {
                XmlDocument layout = new XmlDocument();
                layout.LoadXml(xml);
                Assert.Throws<Exception>(() => AdtFieldBuilder.build(layout.DocumentElement));
            }
        }

        [Fact]
        public void LayoutTableLinesUpTheCellsOfItsRowsAndSelectKeepsAnUnknownValue()
        {
            XmlDocument layout = new XmlDocument();
            layout.LoadXml(
                "<TableLayoutPanel IdenticalRowHeights='true'>" +
                "<Row><Label Text='Name'/><TextBox Lines='3'><DataBinding><CdaNameLocation src='" + Patient + "hl7:name'/></DataBinding></TextBox></Row>" +
                "<Row><Label Text='Room number'/><Select><Option Value='12' Text='twelve'/>" +
                "<DataBinding><CustomerAdtLocation src='Room' group='visit'/></DataBinding></Select></Row>" +
                "<Row><Label Text='Bed'/><TextBox><DataBinding><CustomerAdtLocation src='Bed'/></DataBinding></TextBox></Row>" +
                "</TableLayoutPanel>");
            CdaDataBinder binder = new CdaDataBinder();
            // The builder registers each DataBinding with the binder, which later reads and saves
            // values for the bound controls.
            TableLayoutPanel table = (TableLayoutPanel)new Communicator2.UI.Builder(binder).buildControl(layout.DocumentElement);
            // One row per Row element, and two columns: label and bound control.
            Assert.Equal(2, table.ColumnCount);
            Assert.Equal(3, table.RowCount);
            // IdenticalRowHeights makes the one-line Bed row as tall as the three-line name row.
            Assert.Equal(table.RowStyles[0].Height, table.RowStyles[2].Height);
            Control select = table.GetControlFromPosition(1, 1);
            Assert.Equal("Room number", table.GetControlFromPosition(0, 1).Text);

            XmlDocument doc = newDocument();
            // 14 is not among the Select's options.
            new CustomerAdtLocation("Room", "visit", null).setText(doc, "14");
            binder.readValuesFromClinicalDocument(doc);
            // The Select shows the unknown value 14 instead of dropping it or picking an option.
            Assert.Equal("14", select.Text);
            // The Bed box, whose location finds no property, comes out disabled.
            Assert.False(table.GetControlFromPosition(1, 2).Enabled);
            table.GetControlFromPosition(1, 0).Text = "Doe, Jane";
            // After saving, the unknown room value is written back unchanged, the edited name is
            // stored, and Bed is still absent.
            binder.saveValuesInClinicalDocument(doc);
            Assert.Equal("14", new CustomerAdtLocation("Room", "visit", null).getText(doc));
            Assert.Equal("Doe, Jane", new CdaNameLocation(Patient + "hl7:name").getText(doc));
            Assert.Null(new CustomerAdtLocation("Bed", null, null).getText(doc));
        }

        [Fact]
        public void ValidatingASelectChecksTheOptionValueThatSavingWritesNotItsText()
        {
            XmlDocument layout = new XmlDocument();
            layout.LoadXml("<Select><Option Value='F' Text='Female'/><Option Value='M' Text='Male'/>" +
                "<DataBinding><CustomerAdtLocation src='Sex' group='visit'/><AdtGenderMapper/></DataBinding></Select>");
            CdaDataBinder binder = new CdaDataBinder();
            Control select = new Communicator2.UI.Builder(binder).buildControl(layout.DocumentElement);
            XmlDocument doc = newDocument();
            // The document stores M, the option value, not the text Male.
            new CustomerAdtLocation("Sex", "visit", null).setText(doc, "M");
            binder.readValuesFromClinicalDocument(doc);
            // Invoking the protected OnValidating through reflection raises Validating without a
            // form or focus change.
            typeof(Control).GetMethod("OnValidating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(select, new object[] { new CancelEventArgs() });
            // This reads the binder's private errorProvider field by name, so renaming that field
            // breaks the test.
            ErrorProvider errors = (ErrorProvider)typeof(CdaDataBinder).GetField("errorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(binder);
            // No error means validation ran the gender mapper on the option value M, not on the
            // text Male, which that mapper would reject.
            Assert.Equal("", errors.GetError(select));
            // The Select displays the option text that belongs to the stored value.
            Assert.Equal("Male", select.Text);
        }

        [Fact]
        public void AdtEditorUsesTheLayoutOfTheDocumentsCustomerWhenThereIsOne()
        {
            // A unique folder per run keeps runs from sharing the job file.
            string dir = Path.Combine(Path.GetTempPath(), "adt" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The variant sits next to the executable, named after the Acme value of
            // CustomerDescription in Cda.
            string variant = Util.getExeDir() + "/AdtEditor_Acme.xml";
            File.WriteAllText(Path.Combine(dir, "1.xml"), Cda);
            File.WriteAllText(variant,
                "<GroupBox Title='Acme'><TextBox><DataBinding><CustomerAdtLocation src='Room' group='visit'/></DataBinding></TextBox></GroupBox>");
            try
            {
                AnyModalCds.ObjectId jobId = new AnyModalCds.ObjectId();
                jobId.root = "0";
                jobId.extension = "1";
                JobEdit job = JobSelectionDialog.createJobEdit(jobId, "lesson 1", Path.Combine(dir, "1.xml"));
                AdtEditor editor = new AdtEditor();
                // Only the base name AdtEditor.xml is given. The assertions below show that the
                // editor used the Acme variant instead.
                editor.setUiFileName("AdtEditor.xml");
                ((DradeRo.CustomControl)editor).setJobResources(new JobResourcesFromJobEdit(job, null, null));
                // The GroupBox Title becomes the control's Text, and its TextBox shows Room 12
                // from group visit.
                Assert.Equal("Acme", editor.Controls[0].Text);
                Assert.Equal("12", editor.Controls[0].Controls[0].Text);
            }
            finally
            {
                // The variant is deleted even when an assertion fails, so other tests that load
                // AdtEditor.xml do not get the Acme layout.
                File.Delete(variant);
                Directory.Delete(dir, true);
            }
        }
    }
}
