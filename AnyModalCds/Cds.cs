/*
 * Defines the urn:cds data types that the SOAP clients send and receive, and two helpers that
 * build some of them from local data. Each data type is a set of public fields that XML
 * serialization reads and writes. PropertyTools turns an mm:property or mm:propertyGroup element
 * into a Property, whose value is either a typed scalar or, for a group, a Property array.
 * TimeTools writes a pair of DateTime values as an HL7 interval string that carries the local UTC
 * offset of each end.
 */
namespace AnyModalCds {
    using System;
    using System.Xml;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class ObjectId {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string extension;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string root;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class SimpleCode {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string code;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string codeSystem;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class CdsDocument {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string content;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId objectId;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class CdsDocumentSet {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CdsDocument[] documents;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId jobId;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class JobStatus {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId documentId;
        
        /// <summary>
        /// An int, so it has no IsNullable attribute and defaults to 0.
        /// </summary>
        public int expectedQuality;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string externalId;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId jobId;
        
        /// <summary>
        /// The numeric value of a JobState.
        /// </summary>
        public int state;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class Job {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string externalId;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public enum JobState {
        /// <summary>
        /// Members take the implicit values 0, 1 and 2 in declaration order, and these are the
        /// numbers JobStatus.state holds, so inserting or reordering members shifts them.
        /// </summary>
        READY_FOR_TRANSCRIPTION,
        ASSIGNED,
        IN_TRANSCRIPTION,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class Property {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string name;
        
        /// <summary>
        /// A plain value, or a Property[] for a property group.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public object value;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class Rate {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class PostalAddress {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class PartitionValue {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class EntityNamePart {
    }

    /// <summary>
    /// The job operations that a document provider needs; WSJobControlImplService implements it.
    /// </summary>
    public interface JobControl {
        CdsDocumentSet getEditingDocument(ObjectId jobId, ObjectId documentModelId);
        CdsDocumentSet getTypingDocument(ObjectId jobId, ObjectId documentModelId);
    }

    public class PropertyTools {
        /// <summary>
        /// The array is stored by reference, not copied, so later changes to it show in the group;
        /// a null array gives a group whose value is null.
        /// </summary>
        public static Property createPropertyGroup (string name, Property[] group) {
            Property prop = new Property ();
            prop.name = name;
            prop.value = group;
            return prop;
            }

        /// <summary>
        /// Reads an mm:property (key, value and type attributes, as MMextension.setProperty writes
        /// them) or an mm:propertyGroup (name attribute, nested properties). Any other element
        /// gives null.
        /// </summary>
        public static Property fromXml (XmlElement el) {
            if (el.LocalName == "propertyGroup") {
                // GetAttribute gives an empty string, not null, when the name attribute is
                // missing; the nested properties come from MMextension.getProperty on this
                // element.
                return createPropertyGroup (el.GetAttribute ("name"), MMextension.getProperty (el.OwnerDocument, el));
                }
            if (el.LocalName != "property") {
                return null;
                }
            Property prop = new Property ();
            prop.name = el.GetAttribute ("key");
            // HasAttribute tells a missing value apart from an empty one: null makes the Convert
            // calls below give 0 or false, while an empty string would make them throw
            // FormatException.
            string value = el.HasAttribute ("value") ? el.GetAttribute ("value") : null;
            switch (el.GetAttribute ("type")) {
                // Invariant culture makes "2.5" parse with a decimal point whatever the machine's
                // locale.
                case "Double": prop.value = Convert.ToDouble (value, System.Globalization.CultureInfo.InvariantCulture); break;
                case "Float": prop.value = Convert.ToSingle (value, System.Globalization.CultureInfo.InvariantCulture); break;
                // Text that does not parse as the named type throws FormatException out of
                // fromXml, since nothing here catches it; Boolean accepts True or False in any
                // letter case.
                case "Integer": prop.value = Convert.ToInt32 (value); break;
                case "Boolean": prop.value = Convert.ToBoolean (value); break;
                case "Time":
                    // The text is kept unparsed inside a Time object.
                    Time time = new Time ();
                    time.time = value;
                    prop.value = time;
                    break;
                case "ObjectId": prop.value = ObjectIdTools.construct (value); break;
                case "Null": prop.value = null; break;
                // Any other type name, or a missing type attribute (read as an empty string),
                // keeps the text as it is, or null when there was no value attribute.
                default: prop.value = value; break;
                }
            return prop;
            }
        }

    public class TimeTools {
        /// <summary>
        /// The interval in HL7 literal form, "[from;to]", each end in the layout of Time.
        /// </summary>
        public static TimeInterval constructInterval (DateTime from, DateTime to) {
            TimeInterval interval = new TimeInterval ();
            // Each end is 14 digits of local time followed by a sign and four offset digits, so an
            // interval has the shape [yyyyMMddHHmmss+hhmm;yyyyMMddHHmmss+hhmm].
            interval.interval = "[" + toTimeString (from) + ";" + toTimeString (to) + "]";
            return interval;
            }

        private static string toTimeString (DateTime t) {
            // The offset is taken for the instant t itself, so if a daylight saving change falls
            // between the two ends, they can carry different offsets.
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset (t);
            // TimeSpan custom formats print no sign, so the sign is written explicitly and
            // Duration supplies the absolute hours and minutes: an offset of minus five and a half
            // hours gives -0530.
            return t.ToString ("yyyyMMddHHmmss") + (offset < TimeSpan.Zero ? "-" : "+")
                + offset.Duration ().ToString ("hhmm");
            }
        }
}
