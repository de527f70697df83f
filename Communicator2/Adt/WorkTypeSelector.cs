/*
 * Keeps a combo box and a list of alternative DocumentModels in step, so that box item i shows
 * model i, and writes the chosen model's worktype into an HL7 clinical document.
 * setAlternativeDocumentModels fills both the list and the box. It must run before the other
 * instance methods, which read the list's Count. A change of selection in the box is forwarded as
 * workTypeChanged with the chosen model. saveWorktypeInClinicalDocument reads the current
 * selection and writes it into the document.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using AnyModalCds;

namespace Communicator2.Adt
{
    public class WorkTypeSelector
    {
        public event EventHandler workTypeChanged;

        public WorkTypeSelector(ComboBox box)
        {
            comboBoxWorkType = box;
            comboBoxWorkType.SelectedIndexChanged += new System.EventHandler(comboBoxWorkType_SelectedIndexChanged);
        }
        
        public void setDocumentModel(DocumentModel dm)
        {
            // The list yields object, so == compares identity here: an equal but distinct model is
            // not found and throws.
            for (int i = 0; i != alternativeDocumentModels_.Count; i++)
            {
                if (alternativeDocumentModels_[i] == dm)
                {
                    comboBoxWorkType.SelectedIndex = i;
                    return;
                }
            }
            throw new Exception("document model is not in list of alternatives");
        }
        
        public DocumentModel getDocumentModel()
        {
            int idx = comboBoxWorkType.SelectedIndex;
            // Returns null both for no selection (index -1) and for an index beyond the list.
            if (idx < 0 || idx >= alternativeDocumentModels_.Count)
                return null;
            return (DocumentModel)alternativeDocumentModels_[idx];
        }

        public void setAlternativeDocumentModels(ArrayList dms)
        {
            alternativeDocumentModels_ = dms;
            // An empty list disables the box. saveWorktypeInClinicalDocument likewise treats an
            // empty list as nothing to choose.
            comboBoxWorkType.Enabled = dms.Count > 0;
            comboBoxWorkType.Items.Clear();
            // Items are added in list order, which keeps box index and list index equal.
            foreach (DocumentModel dm in dms)
            {
                comboBoxWorkType.Items.Add(documentModel2displayForm(dm));
            }
        }

        public void saveWorktypeInClinicalDocument(XmlDocument doc)
        {
            DocumentModel dm = getDocumentModel();
            // A missing selection is an error for the user only when there was something to
            // choose. With no alternatives the document is left unchanged.
            if (dm == null || dm.worktype == null)
            {
                if (alternativeDocumentModels_.Count > 0)
                    throw new Exception("Please select a worktype before submitting the job.");
                return;
            }
            
            XmlNode clinicalDocument = doc.SelectSingleNode("/hl7:ClinicalDocument", Util.newCdsXmlNamespaceManager(doc));
            // Documents without an hl7:ClinicalDocument root are left unchanged without an error.
            if (clinicalDocument == null)
            {
                return;
            }
            
            XmlNode worktype = clinicalDocument.SelectSingleNode("mm:worktype", Util.newCdsXmlNamespaceManager(doc));
            // When absent, the mm:worktype element is created in the MM namespace and appended as
            // the last child of the root.
            if (worktype == null)
            {
                worktype = doc.CreateNode(XmlNodeType.Element, "mm:worktype", Util.MM_NAMESPACE);
                clinicalDocument.AppendChild(worktype);
            }
            
            XmlAttribute codeAttrib = (XmlAttribute)worktype.SelectSingleNode("@code", Util.newCdsXmlNamespaceManager(doc));
            XmlAttribute codeSystemAttrib = (XmlAttribute)worktype.SelectSingleNode("@codeSystem", Util.newCdsXmlNamespaceManager(doc));
            XmlAttribute displayNameAttrib = (XmlAttribute)worktype.SelectSingleNode("@displayName", Util.newCdsXmlNamespaceManager(doc));

            if (codeAttrib == null)
            {
                codeAttrib = doc.CreateAttribute("code");
                worktype.Attributes.Append(codeAttrib);
            }
            // codeSystem is filled only when the attribute is newly created, so an existing value
            // is kept. code and displayName are always overwritten below.
            if (codeSystemAttrib == null)
            {
                codeSystemAttrib = doc.CreateAttribute("codeSystem");
                codeSystemAttrib.Value = "WorktypeContext";
                worktype.Attributes.Append(codeSystemAttrib);
            }
            if (displayNameAttrib == null)
            {
                displayNameAttrib = doc.CreateAttribute("displayName");
                worktype.Attributes.Append(displayNameAttrib);
            }
            
            codeAttrib.Value = dm.worktype.code;
            displayNameAttrib.Value = documentModel2displayForm(dm);
        }

        public static string documentModel2displayForm(DocumentModel dm)
        {
            // Falls back in order: worktype displayName, model description, worktype code, then
            // "?". For example, a model without description whose worktype has no displayName and
            // code "X1" yields "X1". dm.worktype itself must not be null.
            string result = dm.worktype.displayName;
            if (result == null && dm.description != null)
                result = dm.description;
            if (result == null && dm.worktype.code != null)
                result = dm.worktype.code;
            if (result == null)
                result = "?";
            return result;
        }
        
        private void comboBoxWorkType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Raised only when there is a subscriber and the index maps to a model, so an
                // index of -1 raises nothing. Exceptions from handlers are logged instead of being
                // passed back to the combo box.
                if (workTypeChanged != null)
                {
                    int idx = comboBoxWorkType.SelectedIndex;
                    if (0 <= idx && idx < alternativeDocumentModels_.Count)
                    {
                        workTypeChanged(this, new WorkTypeChangedEventArgs((DocumentModel)alternativeDocumentModels_[idx]));
                    }
                }
            }
            catch (Exception exc)
            {
                Logging.writeLogLine(exc);
            }
        }

        private ComboBox comboBoxWorkType;
        private ArrayList alternativeDocumentModels_;
    }
    
    public class WorkTypeChangedEventArgs : EventArgs
    {
        public DocumentModel documentModel;
        
        public WorkTypeChangedEventArgs(DocumentModel dm)
        {
            documentModel = dm;
        }
    }
    
}
