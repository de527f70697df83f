/*
 * Hosts a form built from an XML UI specification and binds its fields to a clinical document.
 * setJobResources picks a spec file, preferring a customer-specific variant beside the executable.
 * It rebuilds the control tree only when the chosen file changes, then loads values from the
 * document through a CdaDataBinder and gives the document models to the binder's work type
 * selector, if there is one. saveInClinicalDocument writes the values and the work type back.
 * setUiFileName must be called before setJobResources, and setJobResources before saving, because
 * the binder is created there.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using DradeRo;

using AnyModalCds;

namespace Communicator2
{
	/// <summary>
	/// Summary description for AdtEditor.
	/// </summary>
	public class AdtEditor : System.Windows.Forms.UserControl, DradeRo.CustomControl, DradeRo.Plugin
	{
		private System.ComponentModel.Container components;
		Control rootControl;
		DradeRo.CustomControlListener listener;
		string uiFileName_ = null;
		/// <summary>
		/// Path of the spec that was last built; setJobResources compares against it to skip
		/// rebuilding the same UI.
		/// </summary>
		string currentLoadedUiFileName_ = null;
		/// <summary>
		/// A new binder is created for every rebuild and passed to the UI builder, so it stays null
		/// until setJobResources has run once.
		/// </summary>
		Communicator2.Adt.CdaDataBinder cdaDataBinder;

		public AdtEditor()
		{
			InitializeComponent();
		}

		#region Plugin implementation

		void DradeRo.Plugin.setCredentials(UserCredentials userCredentials)
		{
		}

		#endregion
		#region CustomControl implementation

		void DradeRo.CustomControl.setJobResources(DradeRo.JobResources jobResources)
		{
			XmlDocument doc = jobResources.getCdsDocument();
			DocumentModels docModels = jobResources.getDocumentModels();

			string customerName = getCustomerName(doc);
			if(customerName == null) customerName = "";
			// uiFileName_ is joined onto the exe directory, so the null check looks at uiFileName_
			// itself.
			string uiFileName = Util.getExeDir() + "\\" + uiFileName_;
			if(uiFileName_ == null) {
				throw new Exception("AdtEditor.UiFileName property has not been set");
			}
			string customerUiFileName = Util.getExeDir() + "\\" + combineFileNameWithCustomerName(uiFileName_, customerName);
			// The customer name becomes part of a file name, so a name with characters invalid in
			// file names never selects a custom file. With "adt.xml" and customer "North", the
			// candidate is adt_North.xml.
			if(customerName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) == -1 &&
				System.IO.File.Exists(customerUiFileName)) {
				uiFileName = customerUiFileName;
			}

			// A rebuild replaces the controls and the binder, so the work type handler is attached
			// only to the new selector.
			if(uiFileName != currentLoadedUiFileName_) {
				cdaDataBinder = new Communicator2.Adt.CdaDataBinder();
				buildUI(uiFileName);
				
				Communicator2.Adt.WorkTypeSelector wtSelect = 
					cdaDataBinder.getWorkTypeSelector();
				if(wtSelect != null) {
					wtSelect.workTypeChanged += new EventHandler(workTypeChanged);
				}

				currentLoadedUiFileName_ = uiFileName;
			}


			// Values are read on every call, even when the existing UI is reused.
			cdaDataBinder.readValuesFromClinicalDocument(doc);

			// use the document model passed in the job resources for AdtEditor
			DocumentModel selectedModel = docModels.selectedModel; 

			// Failures while passing document models to the selector are logged and not rethrown,
			// so the values already loaded stay in place.
			try {
				Communicator2.Adt.WorkTypeSelector wtSelect = 
					cdaDataBinder.getWorkTypeSelector();

				if(wtSelect != null) {
					wtSelect.setAlternativeDocumentModels(
						docModels.alternativeModels);
				
					if(selectedModel != null) {
						wtSelect.setDocumentModel(selectedModel);
					}
				}
			} 
			catch(Exception x) {
				Logging.writeLogLine(x);
			}
		}

		void DradeRo.CustomControl.saveInClinicalDocument(
			int documentX)
		{
		}

		void DradeRo.CustomControl.saveInClinicalDocument(
			XmlDocument doc)
		{
			// Relies on the binder that setJobResources created.
			cdaDataBinder.saveValuesInClinicalDocument(doc);

			Communicator2.Adt.WorkTypeSelector wtSelect = 
				cdaDataBinder.getWorkTypeSelector();
			if(wtSelect != null) {
				wtSelect.saveWorktypeInClinicalDocument(doc);
			}
		}

		void DradeRo.CustomControl.setCustomControlListener(
			DradeRo.CustomControlListener l)
		{
			listener = l;
		}

		#endregion

		#region Worktype change

		/// <summary>
		/// Converts the selector's event into a listener call. The cast expects
		/// WorkTypeChangedEventArgs, and any exception is only logged.
		/// </summary>
		private void workTypeChanged(object sender, EventArgs e)
		{
			try {
				if(listener != null) {
					DocumentModel docModel = 
						((Communicator2.Adt.WorkTypeChangedEventArgs) e).
							documentModel;
					listener.workTypeChanged(docModel);
				}
			}
			catch(Exception x) {
				Logging.writeLogLine(x);
			}
		}
		#endregion

		public void setUiFileName(string uiFileName)
		{
			this.uiFileName_ = uiFileName;
		}

		void buildUI(XmlNode rootNode) {
			// The new tree is built before the old controls are removed.
			rootControl = new Communicator2.UI.Builder(cdaDataBinder).buildControl(rootNode);

			this.SuspendLayout();

			rootControl.Dock = DockStyle.Fill;
			// The old controls are copied out before Clear so that each one can be disposed after
			// it has left the collection.
			Control[] oldControls = new Control[Controls.Count];
			Controls.CopyTo(oldControls, 0);
			Controls.Clear();
			foreach (Control oldControl in oldControls) {
				oldControl.Dispose();
			}
			this.Controls.Add(rootControl);
			this.ResumeLayout();
		}

		void buildUI(string xmlSpecFileName) {
			XmlDocument doc = new XmlDocument();
			doc.Load(xmlSpecFileName);
			XmlNode rootNode = doc.DocumentElement;

			buildUI(rootNode);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Size = new System.Drawing.Size(300, 300);
			this.Text = "AdtEditor";
		}
		#endregion

		static string getCustomerName(XmlDocument xmlDoc) {
			XmlNamespaceManager nsMgr = Util.newCdsXmlNamespaceManager(xmlDoc);
			// Reads the value attribute of the CustomerDescription property under customerADT.
			// When the node is missing, the text "unknown customer" is returned and then becomes
			// part of the candidate file name.
			XmlNode customerNameNode = xmlDoc.SelectSingleNode("/hl7:ClinicalDocument/mm:customerADT//mm:property[@key='CustomerDescription']/@value", nsMgr);
			if(customerNameNode == null) return "unknown customer";
			return customerNameNode.InnerText.Trim();
		}

		static string combineFileNameWithCustomerName(string uiFileName, string customerName) {
			// The name is split at the last dot, so "ui.adt.xml" with customer "North" becomes
			// "ui.adt_North.xml".
			int dot = uiFileName.LastIndexOf(".");
			if(dot != -1) {
				return uiFileName.Substring(0, dot) + "_" + customerName + uiFileName.Substring(dot);
			} else {
				// Without an extension "_" and the customer name are appended.
				return uiFileName + "_" + customerName;
			}
		}
	}
}
