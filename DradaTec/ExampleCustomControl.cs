using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DradeRo;
using DradaTec;
using System.Xml;
using AnyModalEditCtrl2Lib;

namespace DradaTec
{
	/// <summary>
    /// This is an example of a custom control that can be added to the 
    /// EvnoRexEditCtrl.
    /// 
    /// A modified version of the TabPageComposite.dll must be installed to 
    /// support custom controls like this. The TabPageComposite.dll is located
    /// in the SDK as shipped. More custom controls can be written using this
    /// example as a guide.
	/// </summary>
	public class ExampleCustomControl : System.Windows.Forms.UserControl, CustomControl, Plugin
	{
        /// <summary>
        /// Designer-created fields; InitializeComponent sets them up.
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox samplePropertyTextBox;
        private System.Windows.Forms.Button InsertButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Stays null until setJobResources is called; the document save and Insert both depend on
        /// it.
        /// </summary>
        private JobResources jobResources_;

		public ExampleCustomControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.samplePropertyTextBox = new System.Windows.Forms.TextBox();
			this.InsertButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			this.label1.Text = "Sample Property";
			// 
			// samplePropertyTextBox
			// 
			this.samplePropertyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.samplePropertyTextBox.Location = new System.Drawing.Point(96, 5);
			this.samplePropertyTextBox.Name = "samplePropertyTextBox";
			this.samplePropertyTextBox.Size = new System.Drawing.Size(104, 20);
			this.samplePropertyTextBox.TabIndex = 1;
			this.samplePropertyTextBox.Text = "test";
			// 
			// InsertButton
			// 
			this.InsertButton.Location = new System.Drawing.Point(96, 32);
			this.InsertButton.Name = "InsertButton";
			this.InsertButton.Size = new System.Drawing.Size(104, 23);
			this.InsertButton.TabIndex = 2;
			this.InsertButton.Text = "Insert";
			this.InsertButton.Click += new System.EventHandler(this.InsertButton_Click);
			// 
			// ExampleCustomControl
			// 
			this.Controls.Add(this.InsertButton);
			this.Controls.Add(this.samplePropertyTextBox);
			this.Controls.Add(this.label1);
			this.Name = "ExampleCustomControl";
			this.Size = new System.Drawing.Size(208, 136);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// saveInClinicalDocument is not normally used. Instead
		/// use the version of it that accepts the document number.
		/// </summary>
		public void saveInClinicalDocument(XmlDocument cdaDocument)
		{
		    XmlNamespaceManager namespaceManager = Util.newCdsXmlNamespaceManager(cdaDocument);
			// Assumes the document already contains a customerADT element; if it does not, the
			// next line fails on a null node.
			XmlNode customerAdt = cdaDocument.SelectSingleNode("/hl7:ClinicalDocument/mm:customerADT", namespaceManager);
			// Looks for an existing property element keyed sampleProperty2 so repeated saves
			// update one element instead of adding more.
			XmlNode customProperty = customerAdt.SelectSingleNode("mm:property[@key='sampleProperty2']", namespaceManager);
			if (customProperty == null)
			{
				// The key attribute is set only on a newly created element.
				customProperty = cdaDocument.CreateElement("mm:property", Util.MM_NAMESPACE);
				customerAdt.AppendChild(customProperty);
				XmlAttribute keyAttribute = cdaDocument.CreateAttribute("key");
				keyAttribute.InnerText = "sampleProperty2";
				customProperty.Attributes.SetNamedItem(keyAttribute);
			}
			// The value attribute is replaced on every save with the current text box contents.
			XmlAttribute valueAttribute = cdaDocument.CreateAttribute("value");
			valueAttribute.InnerText = samplePropertyTextBox.Text;
			customProperty.Attributes.SetNamedItem(valueAttribute);
		}

		/// <summary>
		/// saveInClinicalDocument is a way for the custom control to add
		/// properties to the Context CDA document. The documentX is used
		/// to uniquely identify the document in case multiple documents are
		/// supported by the edit control.
		/// </summary>
		void CustomControl.saveInClinicalDocument(int documentX)
		{
			// documentX chooses which document in the set receives the property when the edit
			// control holds several.
			ICdsEditorDocument document = ((ICdsEditorDocumentSet) jobResources_.getEditCtrl().GetDocumentSet()).GetDocument(documentX);
			document.AddProperty("myGroup", "sampleProperty1", samplePropertyTextBox.Text, "String");
		}

		/// <summary>
		/// The EvnoRexTranscriber uses setCustomControlListener to provide the
		/// listener, which allows the custom control to notify the app when
		/// the document is changed.
		/// </summary>
		public void setCustomControlListener(CustomControlListener listener)
		{
		}

		/// <summary>
		/// jobResources allows the custom control to access the ICdsEditorEdit.
		/// </summary>
		public void setJobResources(JobResources jobResources)
		{
			jobResources_ = jobResources;
		}

		/// <summary>
		/// This method is an example of how the control may be set up
		/// to extract data from the CDS object provider.
		/// </summary>
		public void setMyValue(string val)
		{
			samplePropertyTextBox.Text = val;
		}

		/// <summary>
		/// This is an example of how the control may access the EvnoRex credentials.
		/// </summary>
		public void setCredentials(UserCredentials userCredentials)
		{
		}

		/// <summary>
		/// This is an example of how the control may use AMEditCtrl2 directly
		/// to make modifications.
		/// </summary>
		private void InsertButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				jobResources_.getEditCtrl().GetVisibleSelection().InsertText(this.samplePropertyTextBox.Text);
				// Gives focus back to the editor host after the text is inserted.
				jobResources_.getAxHost().Focus();
			}
			catch (Exception ex)
			{
				// A failure is shown to the user and logged rather than thrown out of the click
				// handler.
				MessageBox.Show("Command Failed: " + ex.Message);
				Logging.writeLogLine(ex);
			}
		}
	}
}
