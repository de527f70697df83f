/*
 * Reads and writes one value in an XML document. The location gets or sets the raw XML text, and
 * the mapper converts between that text and the form shown to the user. Validation runs the same
 * conversion and returns the exception message, or null when the input is accepted.
 */
using System;
using System.Xml;

namespace Communicator2.Adt
{
	/// <summary>
	/// A field in an ADT
	/// </summary>
	public class AdtField
	{
		private AdtDisplayFormMapper mapper_;
		private AdtLocation loc_;
		public AdtField(AdtLocation loc, AdtDisplayFormMapper mapper)
		{
			loc_ = loc;
			mapper_ = mapper;
		}

		public string getDisplayForm(XmlDocument doc)
		{
			string xmlForm = loc_.getText(doc);
			// A missing value returns null instead of a display form, and the caller treats that
			// as "no value".
			if (xmlForm == null) return null;
			return mapper_.xmlForm2displayForm(xmlForm);
		}

		public void setDisplayForm(XmlDocument doc, string displayForm)
		{
			if (!loc_.setText(doc, mapper_.displayForm2xmlForm(displayForm)))
				throw new Exception("cannot set CDA value to "+displayForm);
		}

		public virtual string isValidDisplayForm(string displayForm)
		{
			try
			{
				mapper_.displayForm2xmlForm(displayForm);
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return null;
		}

		public AdtDisplayFormMapper getAdtDisplayFormMapper()
		{
			return mapper_;
		}
	}
}
