/*
 * Declares plain data classes that XmlSerializer maps to and from elements in the urn:cds
 * namespace. Apart from one checked property, they hold no behaviour. A reference-typed field
 * marked IsNullable=true is written as an element with xsi:nil="true" when null, rather than being
 * left out. The int and bool fields have no attribute and are always written, reading back as 0 or
 * false when absent. DocumentModel.content is the only member that rejects input, and the check
 * applies both to direct assignment and to deserialization.
 */
namespace AnyModalCds {
    
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class EntityName {
        
        /// <summary>
        /// Because the attribute sits on an array, each entry becomes a sibling entityNamePart
        /// element with no wrapping list element. A null entry inside the array is written as a nil
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("entityNamePart", IsNullable=true)]
        public EntityNamePart[] entityNamePart;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string use;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class CodeSystem {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string description;
        
        /// <summary>
        /// A bool can't be null, so there is no IsNullable setting: the element is always written,
        /// and it reads back as false when missing.
        /// </summary>
        public bool extensible;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string name;
        
        /// <summary>
        /// Written as a nested ObjectId element with its own members, not as the root/extension
        /// text that ObjectIdTools.toString builds.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId objectId;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string version;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class AuthorProfile : PartitionValue {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PostalAddress address;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CodedValue authorSpeciality;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string nativeLanguage;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class AddressPart {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string partType;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string text;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class WorkQualification {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string proficiency;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CodedValue qualification;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Rate rate;
        
        public int typeOfWork;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class TimeInterval {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string interval;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class NormalTextDescriptor {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string description;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string name;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId objectId;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class NormalText {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string content;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string description;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string name;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId objectId;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class CodedValue : SimpleCode {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string displayName;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class CdsEndpoint {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string URI;
        
        /// <summary>
        /// availability and identifier are ints, so both are always serialized and read back as 0
        /// when their element is missing. No range is checked here.
        /// </summary>
        public int availability;
        
        public int identifier;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string systemVersion;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class DocumentModel {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CodedValue authorSpeciality;
        
        /// <summary>
        /// Carries the time string unparsed. It is split into fields only when two Time values are
        /// compared with an operator.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Time created;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string description;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId objectId;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CodedValue worktype;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string author;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string reasonForChange;
        
        /// <summary>
        /// Backing store for content. Being private, it is not serialized itself, so every read and
        /// write goes through the checking property below.
        /// </summary>
        private string content_;
        
        /// <summary>
        /// XmlSerializer calls this setter while deserializing. A document whose content fails the
        /// check therefore cannot be read back, and the serializer call fails with the
        /// ArgumentException wrapped in its own exception.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string content {
            get {
                return this.content_;
            }
            set {
                // Null, empty and whitespace-only strings are stored unchanged without calling the
                // validator; for example, "   " is kept as "   ". Only text containing a non-space
                // character reaches validateDocumentModelContent.
                if ((((value == null) 
                            || (value.Trim().Length == 0)) 
                            || (AnyModalCds.tools.DocumentModelTools.validateDocumentModelContent(value) == true))) {
                    this.content_ = value;
                }
                else {
                    // On rejection content_ keeps its previous value, so a failed assignment
                    // leaves the object unchanged.
                    throw new System.ArgumentException("DocumentModel.content is not valid");
                }
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:cds")]
    public class BundleDescriptor {
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Time creationDate;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId objectId;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ObjectId serviceId;
    }
}
