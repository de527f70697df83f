/*
 * Converts field values between the form stored in the clinical XML document and the form shown in
 * the editor. The base mapper passes values through unchanged in both directions. The gender
 * mapper normalises a typed letter to upper case, and the date mapper turns a yyyymmdd string into
 * mm/dd/yyyy and back. Callers use xmlForm2displayForm when loading and displayForm2xmlForm when
 * saving; only the second can throw on input it rejects.
 */
using System;

namespace Communicator2.Adt
{
	public class AdtDisplayFormMapper {
		public virtual string xmlForm2displayForm(string xmlForm) {
			return xmlForm;
		}
	
		public virtual string displayForm2xmlForm(string displayForm) {
			return displayForm;
		}
	}

	public class AdtGenderMapper: AdtDisplayFormMapper {
		public override string xmlForm2displayForm(string xmlForm) {
			return xmlForm;
		}
	
		public override string displayForm2xmlForm(string displayForm) {
			// Only M or F in either case, a single space or an empty string are accepted. The
			// blank forms both map to an empty string, so a cleared field stores no value.
			switch(displayForm) {
				case "M":
				case "m":
					return "M";
				case "F":
				case "f":
					return "F";
				case " ":
				case "":
					return "";
				default:
					throw new Exception("Sex must be one of those: F,M");
			}
		}
	}

	public class AdtDateMapper: AdtDisplayFormMapper {
		public override string xmlForm2displayForm(string xmlForm) {
		    return Xml2EditDate(xmlForm);
		}

		public override string displayForm2xmlForm(string displayForm) {
			return Edit2XmlDate(displayForm);
		}


		static string Xml2EditDate(string xmlDate) {
			// Non-digit input such as "2001-05-03" yields the placeholder 01/01/1000. An empty
			// string counts as all digits and falls through to the last branch, which returns an
			// empty string.
			if (!isAllDigits(xmlDate)) {
				return "01/01/1000";
			} else if (xmlDate.Length >= 8) {
				// For "20010503" this gives "05/03/2001"; any characters after the eighth are
				// dropped.
				return xmlDate.Substring(4,2) + "/" + xmlDate.Substring(6,2) + "/" + xmlDate.Substring(0,4);
			} else if (xmlDate.Length == 4) {
				// Four digits are taken as a year alone and shown as January 1 of that year.
				return "01/01/"+xmlDate.Substring(0,4) ;
			} else if (xmlDate.Length == 2) {
				return "01/01/"+xmlDate.Substring(0,2);
			} else {
				return "";
			}
		}

		public static string Edit2XmlDate(string editDate) {
			if (editDate.Length == 0) return editDate;
			string[] splitted = editDate.Split(new char[] {'/'});
			string month=null, day=null, year=null;
			bool isError = false;
			// Three slash-separated parts are read as month, day and year, so "5/3/2001" gives
			// month 5, day 3 and year 2001.
			if(splitted.Length == 3) {
				month = splitted[0];
				day = splitted[1];
				year = splitted[2];
			} else if(splitted.Length <= 1 && editDate.Length == 8 && isAllDigits(editDate)) {
				// maybe no slashes were inserted, they are auto-magiacally or manually
				// removed by the editing include in the ADT UI
				month = editDate.Substring(0,2);
				day = editDate.Substring(2,2);
				year = editDate.Substring(4,4);
			} else {
				isError = true;
			}
			if (!isError) {
				// int.Parse throws its own exception for an empty or non-numeric part, such as
				// "/3/2001", before the range checks run.
				int monthNum = int.Parse(month);
				int dayNum = int.Parse(day);
				int yearNum = int.Parse(year);
				// Each part is range-checked on its own, and the day bound does not depend on the
				// month.
				isError = isError || (monthNum<1 || monthNum>12);
				isError = isError || (dayNum<1 || dayNum>31);
				isError = isError || (yearNum<1880 || yearNum>2099);

				// Day and month are zero-padded only after validation, so "5/3/2001" returns
				// "20010503". The year is not padded.
				if(day.Length == 1) day = "0"+day;
				if(month.Length == 1) month = "0"+month;
			}

			if(isError) {
				throw new Exception("Date must be in the format mm/dd/yyyy or " +
					"mmddyyyy\nand between 1880 and 2099");
			} else {
				return year + month + day;
			}
		}

		static bool isAllDigits(string s) {
			foreach(char c in s) {
				if(c < '0' || c > '9') return false;
			}
			return true;
		}
	}
}
