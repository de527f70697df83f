using System;
using System.Globalization;
using System.Xml;

namespace Communicator2.Adt
{
	/// <summary>
	/// The whole years from one HL7 time stamp to another (yyyy[mm[dd]]..., e.g. a birth time and
	/// the document's effective time give the patient's age). The value is derived, so setText
	/// only accepts the value that it already has.
	/// </summary>
	public class AdtTimeDelta : AdtLocation
	{
		private AdtLocation from_;
		private AdtLocation to_;

		public AdtTimeDelta(AdtLocation from, AdtLocation to)
		{
			from_ = from;
			to_ = to;
		}

		public override string getText(XmlDocument doc)
		{
			DateTime from, to;
			if (!parseTime(from_.getText(doc), out from) || !parseTime(to_.getText(doc), out to))
				return null;
			int years = to.Year - from.Year;
			if (to.Month < from.Month || (to.Month == from.Month && to.Day < from.Day))
				years--;
			return years.ToString();
		}

		public override bool setText(XmlDocument doc, string xmlForm)
		{
			return xmlForm == getText(doc);
		}

		/// <summary>
		/// A missing month or day counts as the first one: "1970" is 1 January 1970.
		/// </summary>
		private static bool parseTime(string ts, out DateTime time)
		{
			time = DateTime.MinValue;
			if (ts == null)
				return false;
			int digits = 0;
			while (digits < ts.Length && digits < 8 && char.IsDigit(ts[digits]))
				digits++;
			if (digits < 4)
				return false;
			string date = (ts.Substring(0, digits) + "0101").Substring(0, 8);
			return DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
		}
	}
}
