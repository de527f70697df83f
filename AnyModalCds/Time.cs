/*
 * Holds a timestamp as compact digit text and gives Time six comparison operators, which parse
 * both operands into a private struct on every call. The text is read as four year digits, then
 * two digits each for month, day, hour and minute, optional seconds, an optional fraction after a
 * dot, and finally a sign with four offset digits. Comparison runs field by field from year down
 * to offset, without adjusting either value by its offset.
 */
namespace AnyModalCds {
    using System;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class Time {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string time;

		private struct timeUnits {
			private int year;
			private int month;
			private int day;
			private int hour;
			private int minute;
			private int sec;
			private int subsec;
			private int offset;

			/// <summary>
			/// The length decides the layout: 17 characters means no seconds, more than 17 adds
			/// seconds, and a dot adds length minus 19 characters of fraction. Tracing
			/// "yyyyMMddhhmmss.123+0100" (23 characters): addSubSecMask is 4, subsec "123" is
			/// padded to 123000000, the sign sits at index 18, and offset "0100" reads as 100.
			/// </summary>
			public timeUnits(string tStr) {
				int addSecMask = 0;
				int addSubSecMask = 0;
				if (tStr.Length > 17) {
					addSecMask = 2;
					}
				if (tStr.IndexOf('.') >= 0) {
					addSubSecMask = (tStr.Length - 19);
					}
				bool neg = (tStr.Substring(12+addSecMask+addSubSecMask, 1)=="-");
				year = Convert.ToInt16(tStr.Substring(0, 4));
				month = Convert.ToInt16(tStr.Substring(4, 2));
				day = Convert.ToInt16(tStr.Substring(6, 2));
				hour = Convert.ToInt16(tStr.Substring(8, 2));
				minute = Convert.ToInt16(tStr.Substring(10, 2));
				if (addSecMask > 0) {
					sec = Convert.ToInt16(tStr.Substring(12, 2));
					}
				else {
					sec = 0;
					}
				if (addSubSecMask > 0) {
					// Padding to nine digits puts every precision on one scale, so ".5" and ".500"
					// both give 500000000.
					subsec = Convert.ToInt32(tStr.Substring(15, addSubSecMask - 1).PadRight(9, '0'));
					}
				else {
					subsec = 0;
					}
				offset = Convert.ToInt16(tStr.Substring(13+addSecMask+addSubSecMask, 4));
				if (neg) {
					offset = offset * -1;
					}
				}

			/// <summary>
			/// Returns -1, 0 or 1 from the first field that differs, taken in the listed order.
			/// Offset comes last, so hour 12 at +0100 still sorts after hour 11 at +0000.
			/// </summary>
			private static int compare(timeUnits a, timeUnits b) {
				int[] left = { a.year, a.month, a.day, a.hour, a.minute, a.sec, a.subsec, a.offset };
				int[] right = { b.year, b.month, b.day, b.hour, b.minute, b.sec, b.subsec, b.offset };
				for (int i = 0; i < left.Length; i++) {
					if (left[i] != right[i]) {
						return (left[i] < right[i]) ? -1 : 1;
						}
					}
				return 0;
				}
			
			public static bool operator==(timeUnits a, timeUnits b) {
				if (
						a.year != b.year || a.month != b.month || a.day != b.day 
					 || a.hour != b.hour || a.minute != b.minute || a.sec != b.sec
					 || a.subsec != b.subsec || a.offset != b.offset
					 ) {
					return false;
					}
				return true;
				}
			public static bool operator!=(timeUnits a, timeUnits b) {
				return !(a == b);
				}

			public static bool operator<(timeUnits a, timeUnits b) {
				return compare(a, b) < 0;
				}
			public static bool operator<=(timeUnits a, timeUnits b) {
				return compare(a, b) <= 0;
				}
			public static bool operator>(timeUnits a, timeUnits b) {
				return compare(a, b) > 0;
				}
			public static bool operator>=(timeUnits a, timeUnits b) {
				return compare(a, b) >= 0;
				}
			}

		/// <summary>
		/// Each operator parses both strings anew. A null operand or null time string throws, and
		/// text shorter than the layout makes Substring throw.
		/// </summary>
		public static bool operator==(Time a, Time b) {
			return (new timeUnits(a.time) == new timeUnits(b.time));
			}
		public static bool operator!=(Time a, Time b) {
			return (new timeUnits(a.time) != new timeUnits(b.time));
			}
		public static bool operator<(Time a, Time b) {
			return (new timeUnits(a.time) < new timeUnits(b.time));
			}
		public static bool operator<=(Time a, Time b) {
			return (new timeUnits(a.time) <= new timeUnits(b.time));
			}
		public static bool operator>(Time a, Time b) {
			return (new timeUnits(a.time) > new timeUnits(b.time));
			}
		public static bool operator>=(Time a, Time b) {
			return (new timeUnits(a.time) >= new timeUnits(b.time));
			}
    }
}
