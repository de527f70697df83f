// Stand-in for the ActiveX document editor's control object (ICdsEditorCtrl, with its document
// set) and its script engine. It holds the loaded set of CDA documents, the visible one and its
// selection, and does the edits in the plain way of EditorDocument and TextRange. Rendering,
// spell and grammar checking, the playback highlighter and scripting are the engine's and are
// left out: their settings are only kept.
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace AnyModalEditCtrl2Lib
{
	internal class CdsEditorCtrl : ICdsEditorCtrl, CdsEditorDocumentSet {
		private ArrayList documents_ = new ArrayList();
		private int visible_;
		internal int selectionBegin_;
		internal int selectionEnd_;
		private bool dirty_;
		// Entries are { document index, document XML } from before each change.
		private ArrayList undo_ = new ArrayList();
		private ArrayList redo_ = new ArrayList();
		private string clipboard_;
		private AudioPlayer audioPlayer_ = new AudioPlayer();
		internal string userName_;
		internal string userOid_;
		internal int fontSize_;

		/// <summary>
		/// Raised after the documents, the visible document or the selection changed.
		/// </summary>
		internal event EventHandler Changed;

		public bool DisableDefaultEditKeyHandler { get; set; }
		public int LogLevel { get; set; }
		public bool ShowHeaderInformation { get; set; }
		public bool ShowHiddenText { get; set; }
		public int AutoCapSpacesAfterPeriod { get; set; }
		public bool Editable { get; set; }
		public bool HighlightOnPlayback { get; set; }
		public int ConfidenceThreshold { get; set; }
		public bool SpellCheckOnTheFly { get; set; }
		public bool HighlightRelevantText { get; set; }

		public IAudioPlayer GetAudioPlayer() {
			return audioPlayer_;
		}
		public void SetRenderStyle(string selector, string styleAttribName, string styleAttribValue) {
		}
		public void RegisterCustomBookmark(string name) {
		}
		public void SetMinPauseSeconds(int seconds) {
		}
		public void EnableAnchorEdit(bool enable) {
		}
		public void SetSpellCheckerMainDictionary(string path) {
		}
		public void SetSpellCheckerUserDictionary(string path) {
		}
		public void SetDefaultListStyles(string level1, string level2) {
		}
		public void AttachCaretToHighlight() {
		}
		public void MoveHighlightToCaret() {
		}
		/// <summary>
		/// The stand-in has no spell checker, so its check always runs to the end.
		/// </summary>
		public bool SpellCheck2() {
			return true;
		}
		public void SetFontSize(int size) {
			fontSize_ = size;
			changed();
		}
		/// <summary>
		/// The user named in the change log entries.
		/// </summary>
		public void SetUserId(string userName, string userOid) {
			userName_ = userName;
			userOid_ = userOid;
		}

		internal void changed() {
			if(Changed!=null) {
				Changed(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Called before each change of a document: keeps it for Undo and marks the set dirty.
		/// </summary>
		internal void change(EditorDocument doc) {
			undo_.Add(new object[] { documents_.IndexOf(doc), doc.xml_.OuterXml });
			redo_.Clear();
			dirty_ = true;
		}
		internal void select(EditorDocument doc, int begin, int end) {
			if(doc==visibleDocument()) {
				selectionBegin_ = begin;
				selectionEnd_ = end;
				changed();
			}
		}
		internal void selectVisible(int begin, int end) {
			select(visibleDocument(), begin, end);
		}
		private EditorDocument visibleDocument() {
			return documents_.Count==0 ? null : (EditorDocument)documents_[visible_];
		}
		internal string visibleText() {
			return documents_.Count==0 ? "" : visibleDocument().text();
		}
		private static XmlDocument parse(string xml) {
			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			doc.LoadXml(xml);
			return doc;
		}
		/// <summary>
		/// A document of its own for the element.
		/// </summary>
		private EditorDocument newDocument(XmlNode root) {
			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			doc.AppendChild(doc.ImportNode(root, true));
			return new EditorDocument(doc, this);
		}
		private void load(ArrayList documents, int visible, bool dirty) {
			documents_ = documents;
			visible_ = visible;
			selectionBegin_ = selectionEnd_ = 0;
			dirty_ = dirty;
			undo_.Clear();
			redo_.Clear();
			changed();
		}

		public void Reset() {
			audioPlayer_.clear();
			load(new ArrayList(), 0, false);
		}
		/// <summary>
		/// A CDASET root holds the documents of the set; any other root is the only document.
		/// </summary>
		public void LoadDocumentSetAsXmlString(string xml) {
			XmlElement root = parse(xml).DocumentElement;
			ArrayList documents = new ArrayList();
			if(root.Name=="CDASET") {
				foreach(XmlNode node in root.ChildNodes) {
					if(node.NodeType==XmlNodeType.Element) {
						documents.Add(newDocument(node));
					}
				}
			} else {
				documents.Add(newDocument(root));
			}
			load(documents, 0, false);
		}
		public void LoadDocumentSet(object xmlDocument) {
			LoadDocumentSetAsXmlString(((XmlDocument)xmlDocument).OuterXml);
		}
		/// <summary>
		/// The snapshot is a snapshot element, UTF-8, with the visible index and the dirty flag,
		/// holding a document element with the playback start around each document.
		/// </summary>
		public void SaveSnapshotToStream(object stream) {
			XmlDocument snapshot = new XmlDocument();
			snapshot.PreserveWhitespace = true;
			XmlElement root = (XmlElement)snapshot.AppendChild(snapshot.CreateElement("snapshot"));
			root.SetAttribute("visible", visible_.ToString());
			root.SetAttribute("dirty", dirty_.ToString());
			foreach(EditorDocument doc in documents_) {
				XmlElement element = (XmlElement)root.AppendChild(snapshot.CreateElement("document"));
				element.SetAttribute("playbackStart", doc.playbackStart_.ToString());
				element.AppendChild(snapshot.ImportNode(doc.xml_.DocumentElement, true));
			}
			Streams.write(stream, Encoding.UTF8.GetBytes(snapshot.OuterXml));
		}
		public void LoadSnapshotFromStream(object stream) {
			XmlElement root = parse(Encoding.UTF8.GetString(Streams.readAll(stream))).DocumentElement;
			ArrayList documents = new ArrayList();
			foreach(XmlElement element in root.SelectNodes("document")) {
				EditorDocument doc = newDocument(element.SelectSingleNode("*"));
				doc.playbackStart_ = int.Parse(element.GetAttribute("playbackStart"));
				documents.Add(doc);
			}
			load(documents, int.Parse(root.GetAttribute("visible")), bool.Parse(root.GetAttribute("dirty")));
		}

		public ICdsEditorDocumentSet GetDocumentSet() {
			return this;
		}
		public int GetDocumentCount() {
			return documents_.Count;
		}
		public ICdsEditorDocument GetDocument(int index) {
			return (ICdsEditorDocument)documents_[index];
		}
		/// <summary>
		/// Whether the documents were edited since they were loaded.
		/// </summary>
		public bool IsDirty() {
			return dirty_;
		}
		public object GetVisibleDocument() {
			return visibleDocument();
		}
		public int GetVisibleDocumentIndex() {
			return visible_;
		}
		public void SetVisibleDocumentIndex(int index) {
			if(index<0 || index>=documents_.Count) {
				throw new ArgumentOutOfRangeException("index");
			}
			visible_ = index;
			selectionBegin_ = selectionEnd_ = 0;
			changed();
		}
		public string SaveDocumentAsXmlString(int documentIndex) {
			return ((EditorDocument)documents_[documentIndex]).xml_.OuterXml;
		}
		/// <summary>
		/// A copy of the visible selection; its pointers move it, and Select makes it visible.
		/// Without a document it is in an empty one, which takes no edits.
		/// </summary>
		public ITextRange GetVisibleSelection() {
			EditorDocument doc = documents_.Count==0 ? new EditorDocument(new XmlDocument(), this) : visibleDocument();
			return new TextRange(this, doc, selectionBegin_, selectionEnd_);
		}

		public void Undo() {
			undoRedo(undo_, redo_);
		}
		public void Redo() {
			undoRedo(redo_, undo_);
		}
		private void undoRedo(ArrayList from, ArrayList to) {
			if(from.Count==0) {
				return;
			}
			object[] entry = (object[])from[from.Count-1];
			from.RemoveAt(from.Count-1);
			int index = (int)entry[0];
			EditorDocument doc = (EditorDocument)documents_[index];
			to.Add(new object[] { index, doc.xml_.OuterXml });
			documents_[index] = new EditorDocument(parse((string)entry[1]), this);
			((EditorDocument)documents_[index]).playbackStart_ = doc.playbackStart_;
			dirty_ = true;
			changed();
		}
		/// <summary>
		/// Cut, Copy and Paste use a clipboard of the editor's own.
		/// </summary>
		public void Cut() {
			Copy();
			GetVisibleSelection().InsertText("");
		}
		public void Copy() {
			clipboard_ = GetVisibleSelection().GetText();
		}
		public void Paste() {
			if(clipboard_!=null) {
				GetVisibleSelection().InsertText(clipboard_);
			}
		}
		/// <summary>
		/// Deletes the selection, or the character after the caret.
		/// </summary>
		public void Delete() {
			ITextRange selection = GetVisibleSelection();
			if(selection.GetText().Length==0) {
				selection.GetEnd().MoveToNextChar();
			}
			selection.InsertText("");
		}
		public void SelectAll() {
			ITextRange selection = GetVisibleSelection();
			selection.GetBegin().MoveToBeginOfDocument();
			selection.GetEnd().MoveToEndOfDocument();
			selection.Select();
		}
		/// <summary>
		/// Asks for a text and selects its next occurrence after the selection, ignoring case.
		/// </summary>
		public void Find() {
			Form form = new Form();
			TextBox textBox = new TextBox();
			Button button = new Button();
			form.Text = "Find";
			form.ClientSize = new Size(300, 30);
			textBox.SetBounds(5, 5, 200, 20);
			button.SetBounds(210, 4, 85, 22);
			button.Text = "Find Next";
			button.DialogResult = DialogResult.OK;
			form.Controls.Add(textBox);
			form.Controls.Add(button);
			form.AcceptButton = button;
			if(form.ShowDialog()!=DialogResult.OK || textBox.Text.Length==0) {
				return;
			}
			int found = visibleText().IndexOf(textBox.Text, Math.Min(selectionEnd_, visibleText().Length), StringComparison.OrdinalIgnoreCase);
			if(found>=0) {
				select(visibleDocument(), found, found+textBox.Text.Length);
			}
		}

		/// <summary>
		/// The visible document ends at the selection, and the rest becomes the next document,
		/// whose playback starts at the player's position. The first part stays visible.
		/// </summary>
		public void SplitDocument() {
			EditorDocument doc = visibleDocument();
			int pos = Math.Min(selectionBegin_, doc.text().Length);
			EditorDocument rest = new EditorDocument((XmlDocument)doc.xml_.CloneNode(true), this);
			rest.replace(0, pos, "");
			rest.playbackStart_ = audioPlayer_.GetPlaybackPos();
			doc.replace(pos, doc.text().Length, "");
			documents_.Insert(visible_+1, rest);
			load(documents_, visible_, true);
		}
		/// <summary>
		/// The body of the next document is appended to the visible one's; the last document has
		/// no next.
		/// </summary>
		public void JoinToNextDocument() {
			if(visible_+1>=documents_.Count) {
				return;
			}
			EditorDocument doc = visibleDocument();
			EditorDocument next = (EditorDocument)documents_[visible_+1];
			XmlNode body = doc.body();
			foreach(XmlNode node in next.body().ChildNodes) {
				body.AppendChild(doc.xml_.ImportNode(node, true));
			}
			documents_.RemoveAt(visible_+1);
			load(documents_, visible_, true);
		}

		/// <summary>
		/// Both go into the visible document's change log, the mm:log.
		/// </summary>
		public void LogDocumentChangeEvent(string text) {
			if(documents_.Count!=0) {
				visibleDocument().log("change", text);
			}
		}
		public void LogFocusChangeEvent(string controlName) {
			if(documents_.Count!=0) {
				visibleDocument().log("focus", controlName);
			}
		}
	}

	/// <summary>
	/// Stand-in for the editor's script engine, which has no script language to run a script in.
	/// </summary>
	public class ScriptEngineClass : IScriptEngine {
		public void registerObject(string name, object obj) {
		}
		public void executeScript(string script) {
		}
	}
}
