/*
 * Binds form controls to values in a clinical XML document. bind is called once per control while
 * the UI is built: ordinary controls get an AdtField and a validator, and at most one Select
 * becomes the work-type selector. readValuesFromClinicalDocument fills each mapped control from
 * the document and disables controls that have no value. saveValuesInClinicalDocument writes the
 * enabled, editable controls back. Validation shows conversion errors next to the control and
 * rewrites accepted input into its normalized display form.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;

namespace Communicator2.Adt
{
	public class CdaDataBinder : Communicator2.UI.DataBinder
	{
		/// <summary>
		/// The only attribute the binding node may carry; any other attribute is rejected by
		/// ensureNoUnknownAttribs.
		/// </summary>
		private static String[] dataBindingAttribNames = {"Type"};

		private WorkTypeSelector workTypeSelector_;

		/// <summary>
		/// Maps each bound control to its AdtField; both the read and save loops walk these keys.
		/// </summary>
		private IDictionary control2adtField = new ListDictionary();

		private ErrorProvider errorProvider = new ErrorProvider();

		public CdaDataBinder()
		{
		}

		///////////////////////////////////////////
		//
		// implements Communicator2.UI.DataBinder
		//
		///////////////////////////////////////////
		void Communicator2.UI.DataBinder.bind(Control control, XmlNode dataBindingNode)
		{
			Util.ensureNoUnknownAttribs(dataBindingNode, dataBindingAttribNames);
			XmlAttribute typeAttrib = dataBindingNode.Attributes["Type"];
			// A binding node without a Type attribute is treated as an AdtField binding.
			String type = (typeAttrib != null ? typeAttrib.Value : "AdtField");
			if (type == "AdtField")
			{
				// Assigning by index replaces any field already stored for the same control.
				control2adtField[control] = AdtFieldBuilder.build(dataBindingNode);
				// add validator
				control.Validating+=new CancelEventHandler(this.control_Validating);
			}
			else if (type == "WorkTypeSelector")
			{
				if (!(control is Communicator2.UI.Select)) throw new Exception("WorkTypeSelector can only be used on Select object");
				if (workTypeSelector_ != null) throw new Exception("at most 1 WorkTypeSelector is allowed in the UI");
				workTypeSelector_ = new WorkTypeSelector((Communicator2.UI.Select) control);
			}
			else throw new Exception("DataBinding.Type must be AdtField or WorkTypeSelector");
		}

		public void readValuesFromClinicalDocument(XmlDocument doc)
		{
			foreach (Control control in control2adtField.Keys)
			{
				AdtField adtField = (AdtField) control2adtField[control];
				bool isSet = false;
				if (adtField != null)
				{
					string val = adtField.getDisplayForm(doc);
					if (val != null)
					{
						setControlValue(control, val);
						isSet = true;
					}
				}
				// A control whose document value is missing is cleared and disabled, and
				// saveValuesInClinicalDocument then skips it because it is disabled.
				if (!isSet) disableControl(control);
			}
		}

		private void setControlValue(Control control, string val)
		{
			if (control is TextBox)
			{
				// Text boxes show the value without leading or trailing whitespace.
				control.Text = val.Trim();
			}
			else if (control is CheckBox)
			{
				((CheckBox) control).Checked = string2bool(val);
			}
			else if (control is RadioButton)
			{
				((RadioButton) control).Checked = string2bool(val);
			}
			else if (control is Communicator2.UI.Select)
			{
				((Communicator2.UI.Select) control).setOptionByValue(val);
			}
			else throw new Exception("cannot set adt value for "+control.GetType().Name);
			// Re-enables a control that an earlier read may have disabled.
			control.Enabled = true;			
		}

		public WorkTypeSelector getWorkTypeSelector()
		{
			return workTypeSelector_;
		}

		private void disableControl(Control control)
		{
			if (control is TextBox)
			{
				control.Text = "";
			}
			else if (control is CheckBox)
			{
				((CheckBox) control).Checked = false;
			}
			else if (control is RadioButton)
			{
				((RadioButton) control).Checked = false;
			}
			else if (control is ComboBox)
			{
				// Combo boxes are cleared through their Text property rather than through an
				// option.
				control.Text = "";
			}
			else throw new Exception("cannot disable "+control.GetType().Name);
			control.Enabled = false;			
		}

		private string getControlValue(Control control)
		{
			if (control is TextBox)
			{
				return control.Text;
			}
			else if (control is CheckBox)
			{
				return ((CheckBox) control).Checked?"true":"false";
			}
			else if (control is RadioButton)
			{
				return ((RadioButton) control).Checked?"true":"false";
			}
			else if (control is ComboBox)
			{
				// Any bound ComboBox is cast to Select here, so bound combo boxes must be Select
				// instances.
				return ((Communicator2.UI.Select)control).getOptionValue();
			}
			else throw new Exception("cannot get adt value from "+control.GetType().Name);
		}

		private static bool string2bool(string val)
		{
			// Matching is exact and case-sensitive: "true" gives true, "false" or "" gives false,
			// and anything else, for example "True", throws.
			if (val == "true") return true;
			if (val == "false" || val == "") return false;
			throw new Exception("expected true/false instead of '"+val+"'");
		}

		public void saveValuesInClinicalDocument(XmlDocument doc)
		{
			foreach (Control control in control2adtField.Keys)
			{
				// Disabled controls, meaning values that were missing on read, and read-only text
				// boxes are never written back.
				if (!control.Enabled || isReadOnly(control)) continue;
				
				AdtField adtField = (AdtField) control2adtField[control];
				if (adtField != null)
				{
					string val = getControlValue(control);
					try
					{
						adtField.setDisplayForm(doc, val);
					}
					catch (Exception ex)
					{
						// The message is wrapped with the offending value, and the original
						// exception is kept as the inner exception.
						throw new Exception("Error in ADT field with content '"+val+"'\n"+ex.Message, ex);
					}
				}
			}
		}

		private static bool isReadOnly(Control control)
		{
			return control is TextBox && ((TextBox) control).ReadOnly;
		}

		private void control_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		    // Declared outside the try block so the catch block can still attach the error to the
		    // control.
		    Control c = null;
			try
			{
				c = (Control)sender;
				AdtField adt = (AdtField) control2adtField[c];
				// The value that saving writes: the checked state of a check box or radio button,
				// the option value of a select, the text of a text box.
				string val = getControlValue(c);
				string msg = adt.isValidDisplayForm(val);
				errorProvider.SetIconAlignment(c, ErrorIconAlignment.MiddleLeft);
				// A null message counts as valid and clears any earlier error icon on the control.
				this.errorProvider.SetError(c, msg);
				if (msg != null)
				{
					// show the error, but let the user leave the field
					e.Cancel = false;
					return;
				}
				// normalize display form
				AdtDisplayFormMapper mapper = adt.getAdtDisplayFormMapper();
				// Round-trips the accepted value through the XML form so the control shows the
				// mapper's canonical spelling; the control is only rewritten when that spelling
				// differs.
				string normalized = mapper.xmlForm2displayForm(mapper.displayForm2xmlForm(val));
				if (val != normalized)
					setControlValue(c, normalized);

			}
			catch (Exception ex)
			{
				// Any other failure, such as an unmapped sender or a conversion that throws while
				// normalizing, is logged and shown on the control, and leaving the field is still
				// allowed.
				Logging.writeLogLine(ex);
				if (c != null)
				{
					errorProvider.SetIconAlignment(c, ErrorIconAlignment.MiddleLeft);
					this.errorProvider.SetError(c, ex.Message);
				}
			}
		}
	}
}
