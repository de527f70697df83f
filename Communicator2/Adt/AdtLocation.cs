using System;
using System.Xml;

namespace Communicator2.Adt
{
	/// <summary>
	/// Where an ADT value lives in the CDA document. getText gives the value in its XML form, or
	/// null when the document does not hold it; setText writes it and returns false when the
	/// location cannot take it.
	/// </summary>
	public abstract class AdtLocation
	{
		public abstract string getText(XmlDocument doc);

		public abstract bool setText(XmlDocument doc, string xmlForm);
	}
}
