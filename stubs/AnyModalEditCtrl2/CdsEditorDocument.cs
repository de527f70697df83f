// Stand-in for one document of the ActiveX document editor (the CdsEditorDocument object). It
// keeps the CDA document as loaded and applies the edits to it in a plain way: the visible text is
// the body's text nodes in order, with a line break where the next one is in another block, and
// text edits change those text nodes. Formatting wraps text in <content styleCode="...">.
using System;
using System.Collections;
using System.Text;
using System.Xml;

namespace AnyModalEditCtrl2Lib
{
	internal class EditorDocument : CdsEditorDocument {
		internal const string HL7_NAMESPACE = "urn:hl7-org:v3";
		// The client's Util.MM_NAMESPACE, in which the editor writes its change log.
		internal const string MM_NAMESPACE = "http://welrevan.com/cdaExtensions";

		internal XmlDocument xml_;
		internal int playbackStart_;
		private CdsEditorCtrl owner_;

		// The text and where each text node starts in it, kept until the XML changes.
		private ArrayList segments_;
		private int[] starts_;
		private ArrayList titleStarts_;
		private string text_;

		internal EditorDocument(XmlDocument xml, CdsEditorCtrl owner) {
			xml_ = xml;
			owner_ = owner;
			xml_.NodeChanged += new XmlNodeChangedEventHandler(xml__Changed);
			xml_.NodeInserted += new XmlNodeChangedEventHandler(xml__Changed);
			xml_.NodeRemoved += new XmlNodeChangedEventHandler(xml__Changed);
		}
		private void xml__Changed(object sender, XmlNodeChangedEventArgs e) {
			text_ = null;
		}

		public void SetDocumentModelAsXmlString(string content, string root, string extension) {
			// The stand-in has no templates to apply: it checks that the model is XML and records
			// its id in the change log.
			new XmlDocument().LoadXml(content);
			log("documentModel", root+"/"+extension);
		}

		/// <summary>
		/// Writes mm:propertyGroup[@name=group]/mm:property under the document root, replacing a
		/// property of the same key.
		/// </summary>
		public void AddProperty(string group, string key, string value, string type) {
			XmlElement groupEl = null;
			foreach(XmlNode node in xml_.DocumentElement.ChildNodes) {
				if(node.LocalName=="propertyGroup" && node.NamespaceURI==MM_NAMESPACE && ((XmlElement)node).GetAttribute("name")==group) {
					groupEl = (XmlElement)node;
				}
			}
			if(groupEl==null) {
				groupEl = (XmlElement)xml_.DocumentElement.AppendChild(xml_.CreateElement("mm", "propertyGroup", MM_NAMESPACE));
				groupEl.SetAttribute("name", group);
			}
			foreach(XmlNode node in groupEl.SelectNodes("*")) {
				if(((XmlElement)node).GetAttribute("key")==key) {
					groupEl.RemoveChild(node);
				}
			}
			XmlElement property = (XmlElement)groupEl.AppendChild(xml_.CreateElement("mm", "property", MM_NAMESPACE));
			property.SetAttribute("key", key);
			property.SetAttribute("value", value);
			property.SetAttribute("type", type);
		}

		/// <summary>
		/// The informationRecipient, authenticator and participant elements under the document
		/// root, as RelatedEntitiesDlg writes them, inside an informationRecipients element.
		/// </summary>
		public string GetRelatedEntities() {
			XmlDocument result = new XmlDocument();
			XmlNode entities = result.AppendChild(result.CreateElement("informationRecipients", HL7_NAMESPACE));
			foreach(XmlNode node in xml_.DocumentElement.ChildNodes) {
				if(node.LocalName=="informationRecipient" || node.LocalName=="authenticator" || node.LocalName=="participant") {
					entities.AppendChild(result.ImportNode(node, true));
				}
			}
			return result.OuterXml;
		}

		public int GetPlaybackStart() {
			return playbackStart_;
		}

		/// <summary>
		/// The body: hl7:structuredBody, or the root when there is none.
		/// </summary>
		internal XmlNode body() {
			XmlNamespaceManager ns = new XmlNamespaceManager(xml_.NameTable);
			ns.AddNamespace("hl7", HL7_NAMESPACE);
			XmlNode node = xml_.SelectSingleNode("/hl7:ClinicalDocument/hl7:component/hl7:structuredBody", ns);
			return node!=null ? node : xml_.DocumentElement;
		}
		private static void collect(XmlNode node, ArrayList segments) {
			foreach(XmlNode child in node.ChildNodes) {
				if(child.NodeType==XmlNodeType.Text) {
					segments.Add(child);
				} else if(child.NodeType==XmlNodeType.Element && child.NamespaceURI!=MM_NAMESPACE) {
					collect(child, segments);
				}
			}
		}
		/// <summary>
		/// The element a text node is a line of: its nearest ancestor that is not inline markup.
		/// </summary>
		internal static XmlNode block(XmlNode node) {
			node = node.ParentNode;
			while(node.LocalName=="content" || node.LocalName=="sub" || node.LocalName=="sup") {
				node = node.ParentNode;
			}
			return node;
		}
		private void update() {
			if(text_!=null) {
				return;
			}
			segments_ = new ArrayList();
			if(xml_.DocumentElement!=null) {
				collect(body(), segments_);
			}
			starts_ = new int[segments_.Count];
			titleStarts_ = new ArrayList();
			StringBuilder text = new StringBuilder();
			XmlNode lastBlock = null;
			for(int i=0; i!=segments_.Count; ++i) {
				XmlText node = (XmlText)segments_[i];
				// Empty text nodes are left where they are, between lines.
				if(node.Length>0 && block(node)!=lastBlock) {
					if(lastBlock!=null) {
						text.Append('\n');
					}
					lastBlock = block(node);
					if(lastBlock.LocalName=="title" && lastBlock.ParentNode.LocalName=="section") {
						titleStarts_.Add(text.Length);
					}
				}
				starts_[i] = text.Length;
				text.Append(node.Value);
			}
			text_ = text.ToString();
		}
		internal string text() {
			update();
			return text_;
		}
		/// <summary>
		/// The text node that position pos is in or at the end of, or null in a document without text.
		/// </summary>
		internal XmlText segmentAt(int pos) {
			update();
			for(int i=0; i!=segments_.Count; ++i) {
				if(pos<=starts_[i]+((XmlText)segments_[i]).Length) {
					return (XmlText)segments_[i];
				}
			}
			return segments_.Count==0 ? null : (XmlText)segments_[segments_.Count-1];
		}
		/// <summary>
		/// Where each section title starts in the text.
		/// </summary>
		internal ArrayList sectionTitleStarts() {
			update();
			return titleStarts_;
		}

		/// <summary>
		/// Replaces the text from begin to end with text, which goes into the text node that begin
		/// is in.
		/// </summary>
		internal void replace(int begin, int end, string text) {
			update();
			ArrayList segments = segments_;
			int[] starts = starts_;
			XmlText target = null;
			int targetPos = 0;
			for(int i=0; i!=segments.Count; ++i) {
				XmlText node = (XmlText)segments[i];
				int length = node.Length;
				if(target==null && starts[i]<=begin && begin<=starts[i]+length) {
					target = node;
					targetPos = begin-starts[i];
				}
				int from = Math.Max(begin, starts[i])-starts[i];
				int to = Math.Min(end, starts[i]+length)-starts[i];
				if(from<to) {
					node.DeleteData(from, to-from);
				}
			}
			if(target==null) {
				target = (XmlText)body().AppendChild(xml_.CreateTextNode(""));
			}
			target.InsertData(targetPos, text);
		}

		/// <summary>
		/// The text nodes that hold text from begin to end; with split, split so that they hold
		/// exactly that text.
		/// </summary>
		internal ArrayList nodes(int begin, int end, bool split) {
			update();
			ArrayList segments = segments_;
			int[] starts = starts_;
			ArrayList result = new ArrayList();
			for(int i=0; i!=segments.Count; ++i) {
				XmlText node = (XmlText)segments[i];
				int from = Math.Max(begin, starts[i])-starts[i];
				int to = Math.Min(end, starts[i]+node.Length)-starts[i];
				if(from<to && split) {
					if(to<node.Length) {
						node.SplitText(to);
					}
					result.Add(from>0 ? node.SplitText(from) : node);
				} else if(from<to) {
					result.Add(node);
				}
			}
			return result;
		}

		/// <summary>
		/// Appends an mm:logEntry to the document's mm:log, which is made under the root when
		/// missing.
		/// </summary>
		internal void log(string type, string text) {
			XmlNode log = null;
			foreach(XmlNode node in xml_.DocumentElement.ChildNodes) {
				if(node.LocalName=="log" && node.NamespaceURI==MM_NAMESPACE) {
					log = node;
				}
			}
			if(log==null) {
				log = xml_.DocumentElement.AppendChild(xml_.CreateElement("mm", "log", MM_NAMESPACE));
			}
			XmlElement entry = (XmlElement)log.AppendChild(xml_.CreateElement("mm", "logEntry", MM_NAMESPACE));
			entry.SetAttribute("time", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
			entry.SetAttribute("type", type);
			if(owner_.userName_!=null) {
				entry.SetAttribute("user", owner_.userName_);
				entry.SetAttribute("userOid", owner_.userOid_);
			}
			entry.InnerText = text;
		}
	}
}
