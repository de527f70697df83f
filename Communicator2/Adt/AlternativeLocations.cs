using System;
using System.Xml;

namespace Communicator2.Adt
{
	/// <summary>
	/// A value that documents keep in one of several places: it is read from the first
	/// alternative that holds it and written back to that same alternative.
	/// </summary>
	public class AlternativeLocations : AdtLocation
	{
		private AdtLocation[] alternatives_;

		public AlternativeLocations(AdtLocation[] alternatives)
		{
			alternatives_ = alternatives;
		}

		public override string getText(XmlDocument doc)
		{
			foreach (AdtLocation loc in alternatives_)
			{
				string text = loc.getText(doc);
				if (text != null)
					return text;
			}
			return null;
		}

		public override bool setText(XmlDocument doc, string xmlForm)
		{
			foreach (AdtLocation loc in alternatives_)
			{
				if (loc.getText(doc) != null)
					return loc.setText(doc, xmlForm);
			}
			return false;
		}
	}
}
