/*
 * Converts between arrays of Property objects and property XML in a fixed extension namespace,
 * parses and formats ObjectId root/extension pairs, and provides a minimal logger.
 * MMextension.getProperty walks an element's children and rebuilds properties and property groups,
 * recursing into nested groups. setProperty goes the other way, appending mm:property and
 * mm:propertyGroup elements to a node of the caller's document. ObjectIdTools turns
 * "root/extension" text into an ObjectId and back, rejecting roots with non-digit characters.
 * Logger hands one shared writer to every caller and stays silent until configureOutput supplies
 * one.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;

namespace AnyModalCds
{
	internal class MMextension {
		/// <summary>
		/// The private constructor means the class can't be instantiated; it is used only through
		/// its static members.
		/// </summary>
		private MMextension() {
			}
		
		// MM can transfer a HashMap for propertyGroup
		public static Property[] getProperty (XmlDocument dom, XmlNode node) {
			// Returns null only for a null node. A node with no matching children yields an empty
			// array.
			if (node == null) {
				return null;
				}
			
			XmlNodeList children = node.ChildNodes;
			ArrayList properties = new ArrayList ();
			for (int i=0; i<children.Count; i++) {
				XmlNode child = children.Item (i);
				// Text, comment and whitespace nodes are skipped. Elements are matched by local
				// name only, so their namespace is not checked, and elements with any other name
				// are ignored.
				if (child.NodeType == XmlNodeType.Element) {
					if (child.LocalName == "propertyGroup") {
						string key = ((XmlElement) child).GetAttribute ("name");
						// Group members are read by recursing on the group element, so groups nest
						// to any depth. GetAttribute returns an empty string as the name when the
						// attribute is absent.
						Property[] set = getProperty (dom, child);
						Property group = PropertyTools.createPropertyGroup (key, set);
						properties.Add (group);
						// This trace goes straight to the console, not through Logger, so it
						// appears regardless of configureOutput.
						Console.WriteLine ("propertyGroup " + key);
						}
					else if (child.LocalName == "property") {
						XmlElement childel = (XmlElement) child;
						Property prop = PropertyTools.fromXml (childel);
						Console.WriteLine ("!property " + prop.name);
						properties.Add (prop);
						}
					}
				}
					
			return (Property[]) properties.ToArray (typeof (Property));
			}
		

		// MM can transfer a Hashmap for properyGroup
		// value of MM type PropertyGroup
		public static void setProperty (XmlDocument dom, XmlNode node, Property[] props) {
			// Each non-null entry adds at most one child to node, in array order. node must belong
			// to dom, because the elements are created by dom and AppendChild rejects nodes from
			// another document.
			foreach (Property prop in props ) {
				if (prop == null) {
					continue;
					}
				string key = prop.name;
				object val = prop.value;
				
				// A key of __GROUP__ marks a group passed as XML text in value. That text is
				// parsed into a separate document, its root's name attribute becomes the group
				// name, and each child element is converted with PropertyTools.fromXml and written
				// back through a recursive call. An empty group still yields a propertyGroup
				// element carrying only its name.
				if (key == "__GROUP__") {
					// decompose and rebuild a property group
					XmlDocument group = new XmlDocument ();
					// The cast throws InvalidCastException for a non-string value, and LoadXml
					// throws XmlException on malformed text. Either stops the loop with earlier
					// entries already appended to node.
					group.LoadXml ((string) val);
					XmlElement groupel = group.DocumentElement;
					string groupname = groupel.GetAttribute ("name");
					
					// build output element
					XmlElement propel = dom.CreateElement ("mm", "propertyGroup", MMNS);
					XmlAttribute keyatt = dom.CreateAttribute ("name");
					keyatt.Value = groupname;
					propel.Attributes.Append (keyatt);

					// decompose contents
					XmlNodeList contents = groupel.ChildNodes;
					ArrayList props2 = new ArrayList (contents.Count);
					for (int j=0; j<contents.Count; j++) {
						XmlNode cur = contents.Item (j);
						if (cur != null && cur.NodeType == XmlNodeType.Element) {
							XmlElement curel = (XmlElement) cur;
							Property member = PropertyTools.fromXml (curel);
							if (member != null) {
								props2.Add (member);
								}
							}
						}
					if (props2.Count > 0) {
						Property[] grouparr = (Property[])
							props2.ToArray (typeof (Property));
						setProperty(dom, propel, grouparr);
						}
					
					// append it 						
					node.AppendChild (propel);
					}
				else if (val is Property[]) {
					// A nested Property[] becomes a group only with a non-empty key. With a null
					// or empty key the whole nested array produces no output.
					if (key != null && key.Length > 0) {
						// make a property group
						XmlElement propel = dom.CreateElement ("mm", "propertyGroup",
															   MMNS);
						XmlAttribute keyatt = dom.CreateAttribute ("name");
						keyatt.Value = key;
						propel.Attributes.Append (keyatt);
						setProperty (dom, propel, (Property[]) val);
						
						node.AppendChild (propel);
						}
					}
				else {
					// Groups carry their name in a name attribute, but single properties use a key
					// attribute, which is left out when the key is null or empty.
					XmlElement propel = dom.CreateElement ("mm", "property", MMNS);
					if (key != null && key.Length > 0) {
						XmlAttribute keyatt = dom.CreateAttribute ("key");
						keyatt.Value = key;
						propel.Attributes.Append (keyatt);
						}
					
					String value = null;
					string typearg = null;
					// Maps the value's type to a type attribute. For example, the double 2.5 gives
					// value="2.5" type="Double" under any machine culture, and both int and long
					// are tagged Integer. A value of an unlisted type leaves both attributes off,
					// so the element carries only its key.
					if (val == null) {
						value = null;
						// A null value gets type="Null" and no value attribute. This keeps it
						// apart from an empty string, which is written as value="" type="String".
						typearg = "Null";
						}
					else if (val is double) {
						// The invariant culture gives the same decimal separator on every
						// machine.
						value = Convert.ToString ((double) val, CultureInfo.InvariantCulture);
						typearg = "Double";
						}
					else if (val is float) {
						value = Convert.ToString ((float) val, CultureInfo.InvariantCulture);
						typearg = "Float";
						}
					else if (val is int) {
						value = Convert.ToString ((int) val);
						typearg = "Integer";
						}
					else if (val is long) {
						value = Convert.ToString ((long) val);
						typearg = "Integer";
						}
					else if (val is bool) {
						// Convert.ToString gives "True" or "False", with a capital first letter.
						value = Convert.ToString ((bool) val);
						typearg = "Boolean";
						}
					else if (val is string) {
						value = (string)val;
						typearg = "String";
						}
					else if (val is Time) {
						value = ((Time)val).time;
						typearg = "Time";
						}
					else if (val is ObjectId) {
						value = ObjectIdTools.toString((ObjectId)val);
						typearg = "ObjectId";
						}

					if (value != null) {
						XmlAttribute valatt = dom.CreateAttribute ("value");
						valatt.Value = value;
						propel.Attributes.Append (valatt);
						}
					if (typearg != null) {
						XmlAttribute typeatt = dom.CreateAttribute("type");
						typeatt.Value = typearg;
						propel.Attributes.Append (typeatt);
						}
					
					node.AppendChild (propel);
					}
				}
			}
		/// <summary>
		/// Namespace URI of every mm: element that setProperty creates. getProperty does not check
		/// it when reading.
		/// </summary>
		public static readonly string MMNS = "http://vendor.example/cdaExtensions";
		}
		
	public class ObjectIdTools {
		/// <summary>
		/// Both contruct overloads forward their arguments unchanged to construct.
		/// </summary>
		public static ObjectId contruct (string root, string extension) {
			return construct (root, extension);
			}
		/// <summary>
		/// Only the root is checked, and a null root passes. The extension is stored as given,
		/// including null.
		/// </summary>
		public static ObjectId construct (string root, string extension) {
			validateRoot (root);
			ObjectId oid = new ObjectId ();
			oid.root = root;
			oid.extension = extension;
			return oid;
			}
		
		public static ObjectId contruct (string oid) {
			return construct (oid);
			}
		/// <summary>
		/// Splits at the first '/'. "1.2.3/abc" gives root "1.2.3" and extension "abc"; "/abc"
		/// gives a null root; "1.2.3/" gives an empty extension; no slash gives a null extension.
		/// Later slashes stay in the extension, so "1.2/a/b" has extension "a/b".
		/// </summary>
		public static ObjectId construct (string oid) {
			if (oid == null) {
				return null;
				}
			
			string root;
			string ext;
			int slash = oid.IndexOf ('/');
			if (slash == -1) {
				root = oid;
				ext = null;
				}
			else {
				root = oid.Substring (0, slash);
				if (root.Length == 0) {
					root = null;
					}
				ext = oid.Substring (slash+1);
				}
			validateRoot (root);
			
			ObjectId ret = new ObjectId ();
			ret.root = root;
			ret.extension = ext;
			return ret;
			}
		
		/// <summary>
		/// Accepts null. Since only leading or trailing dots and non-digit characters are rejected,
		/// an empty string and a root such as "1..2" both pass. Char.IsDigit accepts any Unicode
		/// decimal digit, not only 0-9.
		/// </summary>
		private static void validateRoot (string root) {
			if (root != null) {
				if (root.StartsWith (".") || root.EndsWith (".")) {
					throw new ArgumentException
						("Root must be a digit sequence separated with '.', got "
						 + root);
					}
				
				String[] parts = root.Split ('.');
				foreach (string part in parts) {
					foreach (char chr in part.ToCharArray ()) {
						if (! Char.IsDigit (chr)) {
							throw new ArgumentException ("Illegal character '"
								+ chr + "' in root "+ root);
							}
						}
					}
				}
			
			}
		/// <summary>
		/// Applies the same digit-and-dot test as validateRoot but returns false instead of
		/// throwing. Unlike validateRoot, it also rejects null and the empty string.
		/// </summary>
		public static bool isValidRoot (string root) {
			if (root == null || root.Length == 0) {
				return false;
				}
			
			if (root.StartsWith (".") || root.EndsWith (".")) {
				return false;
				}
			else {
				String[] parts = root.Split ('.');
				foreach (String part in parts) {
					foreach (char chr in part.ToCharArray ()) {
						if (! Char.IsDigit (chr)) {
							return false;
							}
						}
					}
				return true;
				}
			}
		
		/// <summary>
		/// Null parts print as empty text, so toString(construct("1.2")) is "1.2/". Parsing that
		/// back gives extension "" rather than null.
		/// </summary>
		public static string toString (ObjectId oid) {
			if (oid == null) {
				return null;
				}
			
			string root = oid.root;
			string ext = oid.extension;
			if (root == null) {
				root = "";
				}
			if (ext == null) {
				ext = "";
				}
			return root + "/" + ext;
			}
		} 
		
/** Logging service.
 */
class Logger {
	private static Object sync_ = new Object ();
	/// <summary>
	/// Null until configureOutput is called, so by default every log call is dropped.
	/// </summary>
	private static TextWriter out_ = null;
	
	/// <summary>
	/// The single instance that getLogger returns for every category.
	/// </summary>
	private static Logger default_ = new Logger ();
	
	private Logger () {
		}
	
	public void debug (string txt) {
		debug (txt, null);
		}
	
	public void debug (string txt, Exception e) {
		log (txt, e);
		}
	
	public void info (string txt) {
		info (txt, null);
		}
	
	public void info (string txt, Exception e) {
		log (txt, e);
		}
	
	public void error (string txt) {
		error (txt, null);
		}
	
	public void error (string txt, Exception e) {
		log (txt, e);
		}
	
	
	/// <summary>
	/// Every level ends here and is written the same way, with no level tag. Only the exception's
	/// stack trace is appended, not its message.
	/// </summary>
	private void log (string txt, Exception e) {
		string msg = txt;
		if (e != null) {
			msg += "\n" + e.StackTrace;
			}
		// The writer is read once under the lock, so a concurrent configureOutput affects the next
		// call, not this one. The flush makes each line visible immediately.
		TextWriter output = getOutput ();
		if (output != null) {
			output.WriteLine (msg);
			output.Flush ();
			}
		}
	
	
	//=== STATIC METHODS ===
	
	public static Logger getLogger (Type category) {
		return default_;
		}
	
	/** Setup TextWriter output for a new log standard. This allows
	 * unit test to trace remote calls on the side. No rotation is
	 * provided, careful!
	 * @param output output text writer. If null, disable logging.
	 * @return previous output.
	 */
	static public TextWriter configureOutput (TextWriter output) {
		TextWriter prev;
		// The lock makes storing the new writer and capturing the previous one a single step, so a
		// caller can restore the previous writer afterwards.
		lock (sync_) {
			prev = out_;
			out_ = output;
			}
		return prev;
		}

	private static TextWriter getOutput () {
		TextWriter res;
		lock (sync_) {
			res = out_;
			}
		return res;
		}
	
	
	}
}
