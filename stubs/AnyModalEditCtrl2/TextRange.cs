// Stand-in for the text ranges and text pointers of the ActiveX document editor (ITextRange,
// ITextPointer). A pointer is a character position in a document's visible text; a range is two
// of them. Text edits and the bold, italic, underline and bookmark toggles change the document;
// the structural commands (sections, lists, indent, tables) are recorded in its change log.
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml;

namespace AnyModalEditCtrl2Lib
{
	internal class TextPointer : ITextPointer {
		private EditorDocument doc_;
		internal int pos_;
		// Set by MoveToBeginOfDocument: the document begins before a title at position 0.
		private bool atDocumentBegin_;

		internal TextPointer(EditorDocument doc, int pos) {
			doc_ = doc;
			pos_ = pos;
		}
		internal int offset() {
			return Math.Min(pos_, doc_.text().Length);
		}
		private bool moveTo(int pos) {
			atDocumentBegin_ = false;
			if(pos<0) {
				return false;
			}
			pos_ = pos;
			return true;
		}
		private bool isWordChar(int pos) {
			string text = doc_.text();
			return 0<=pos && pos<text.Length && !char.IsWhiteSpace(text[pos]);
		}
		private bool isWordBegin(int pos) {
			return isWordChar(pos) && !isWordChar(pos-1);
		}
		private bool isWordEnd(int pos) {
			return isWordChar(pos-1) && !isWordChar(pos);
		}
		/// <summary>
		/// The next position after pos (step 1) or before it (step -1) where the test holds, or -1.
		/// </summary>
		private int find(int pos, int step, Predicate<int> test) {
			for(pos+=step; 0<=pos && pos<=doc_.text().Length; pos+=step) {
				if(test(pos)) {
					return pos;
				}
			}
			return -1;
		}

		public void MoveTo(ITextPointer other) {
			pos_ = ((TextPointer)other).pos_;
			atDocumentBegin_ = ((TextPointer)other).atDocumentBegin_;
		}
		public void MoveToBeginOfDocument() {
			pos_ = 0;
			atDocumentBegin_ = true;
		}
		public void MoveToEndOfDocument() {
			moveTo(doc_.text().Length);
		}
		/// <summary>
		/// Without a further title the pointer goes to the end of the document and false is
		/// returned.
		/// </summary>
		public bool MoveToNextSectionTitleBegin() {
			int pos = offset();
			foreach(int start in doc_.sectionTitleStarts()) {
				if(start>pos || (start==pos && atDocumentBegin_)) {
					return moveTo(start);
				}
			}
			MoveToEndOfDocument();
			return false;
		}
		/// <summary>
		/// Without an earlier title the pointer goes to the begin of the document and false is
		/// returned.
		/// </summary>
		public bool MoveToPrevSectionTitleBegin() {
			int pos = offset();
			ArrayList starts = doc_.sectionTitleStarts();
			for(int i=starts.Count-1; i>=0; --i) {
				if((int)starts[i]<pos) {
					return moveTo((int)starts[i]);
				}
			}
			MoveToBeginOfDocument();
			return false;
		}
		public bool MoveToNextChar() {
			return offset()<doc_.text().Length && moveTo(offset()+1);
		}
		public bool MoveToPrevChar() {
			return moveTo(offset()-1);
		}
		public bool MoveToNextWordEnd() {
			return moveTo(find(offset(), 1, isWordEnd));
		}
		public bool MoveToPrevWordEnd() {
			return moveTo(find(offset(), -1, isWordEnd));
		}
		public bool MoveToNextWordBegin() {
			return moveTo(find(offset(), 1, isWordBegin));
		}
		public bool MoveToPrevWordBegin() {
			return moveTo(find(offset(), -1, isWordBegin));
		}
	}

	internal class TextRange : ITextRange {
		private CdsEditorCtrl ctrl_;
		private EditorDocument doc_;
		private TextPointer begin_;
		private TextPointer end_;

		internal TextRange(CdsEditorCtrl ctrl, EditorDocument doc, int begin, int end) {
			ctrl_ = ctrl;
			doc_ = doc;
			begin_ = new TextPointer(doc, begin);
			end_ = new TextPointer(doc, end);
		}
		private int first() {
			return Math.Min(begin_.offset(), end_.offset());
		}
		private int last() {
			return Math.Max(begin_.offset(), end_.offset());
		}
		/// <summary>
		/// Replaces the range's text; the range then holds the new text, and becomes the visible
		/// selection. Without a document there is nothing to edit.
		/// </summary>
		private void replace(string text, bool selectText) {
			if(doc_.xml_.DocumentElement==null) {
				return;
			}
			int begin = first();
			ctrl_.change(doc_);
			doc_.replace(begin, last(), text);
			begin_.pos_ = selectText ? begin : begin+text.Length;
			end_.pos_ = begin+text.Length;
			Select();
		}
		private void command(string name) {
			ctrl_.change(doc_);
			doc_.log("change", name);
			ctrl_.changed();
		}
		/// <summary>
		/// Whether every character of the range, or the character at an empty range, is inside an
		/// element that passes the test.
		/// </summary>
		private bool isIn(Predicate<XmlNode> test) {
			ArrayList nodes = new ArrayList();
			if(first()==last()) {
				nodes.Add(doc_.segmentAt(first()));
			} else {
				foreach(XmlNode node in doc_.nodes(first(), last(), false)) {
					nodes.Add(node);
				}
			}
			foreach(XmlNode node in nodes) {
				bool found = false;
				for(XmlNode parent = node==null ? null : node.ParentNode; parent!=null && !found; parent = parent.ParentNode) {
					found = test(parent);
				}
				if(!found) {
					return false;
				}
			}
			return nodes.Count>0;
		}
		private static bool hasStyle(XmlNode node, string style) {
			return node.LocalName=="content" && Array.IndexOf(((XmlElement)node).GetAttribute("styleCode").Split(' '), style)>=0;
		}
		private bool isStyled(string style) {
			return isIn(delegate(XmlNode node) { return hasStyle(node, style); });
		}
		/// <summary>
		/// Takes the style off the content elements around the range when all of it has the style,
		/// else wraps each of its text nodes in a content element with the style.
		/// </summary>
		private void toggleStyle(string style) {
			if(first()==last()) {
				return;
			}
			bool remove = isStyled(style);
			ctrl_.change(doc_);
			foreach(XmlText node in doc_.nodes(first(), last(), true)) {
				if(remove) {
					for(XmlNode parent = node.ParentNode; parent!=EditorDocument.block(node).ParentNode; parent = parent.ParentNode) {
						if(hasStyle(parent, style)) {
							string styles = (" "+((XmlElement)parent).GetAttribute("styleCode")+" ").Replace(" "+style+" ", " ").Trim();
							if(styles.Length==0) {
								((XmlElement)parent).RemoveAttribute("styleCode");
							} else {
								((XmlElement)parent).SetAttribute("styleCode", styles);
							}
						}
					}
				} else {
					XmlElement content = node.OwnerDocument.CreateElement("content", node.ParentNode.NamespaceURI);
					content.SetAttribute("styleCode", style);
					node.ParentNode.ReplaceChild(content, node);
					content.AppendChild(node);
				}
			}
			ctrl_.changed();
		}

		public bool IsSection() {
			return isIn(delegate(XmlNode node) { return node.LocalName=="title" && node.ParentNode.LocalName=="section"; });
		}
		public bool IsList() {
			return isIn(delegate(XmlNode node) { return node.LocalName=="item"; });
		}
		public bool IsBookmark() {
			return isStyled("Bookmark");
		}
		public bool IsBold() {
			return isStyled("Bold");
		}
		public bool IsItalic() {
			return isStyled("Italics");
		}
		public bool IsUnderline() {
			return isStyled("Underline");
		}
		/// <summary>
		/// Inserts the fragment's text, its blocks on lines of their own, and selects it.
		/// </summary>
		public void InsertCdsFragmentAsXmlString(string xml) {
			XmlDocument fragment = new XmlDocument();
			fragment.LoadXml(xml);
			replace(new EditorDocument(fragment, ctrl_).text(), true);
		}
		/// <summary>
		/// The range's text as an hl7 text element with one paragraph a line.
		/// </summary>
		public string GetCdsFragmentAsXmlString() {
			XmlDocument fragment = new XmlDocument();
			XmlNode text = fragment.AppendChild(fragment.CreateElement("text", EditorDocument.HL7_NAMESPACE));
			foreach(string line in GetText().Split('\n')) {
				text.AppendChild(fragment.CreateElement("paragraph", EditorDocument.HL7_NAMESPACE)).InnerText = line;
			}
			return fragment.OuterXml;
		}
		/// <summary>
		/// Replaces the range with the text and leaves the caret after it.
		/// </summary>
		public void InsertText(string text) {
			replace(text, false);
		}
		public void ReplaceText(string text) {
			replace(text, true);
		}
		public string GetText() {
			return doc_.text().Substring(first(), last()-first());
		}
		public ITextPointer GetBegin() {
			return begin_;
		}
		public ITextPointer GetEnd() {
			return end_;
		}
		public void Select() {
			ctrl_.select(doc_, first(), last());
		}
		public void ToggleSection() {
			command("ToggleSection");
		}
		public void ToggleSubSection() {
			command("ToggleSubSection");
		}
		public void ToggleCdaSubSection() {
			command("ToggleCdaSubSection");
		}
		public void ToggleList() {
			command("ToggleList");
		}
		public void ToggleBookmark() {
			toggleStyle("Bookmark");
		}
		public void ToggleBold() {
			toggleStyle("Bold");
		}
		public void ToggleItalic() {
			toggleStyle("Italics");
		}
		public void ToggleUnderline() {
			toggleStyle("Underline");
		}
		/// <summary>
		/// Upper case when the range has a lower case letter, else lower case.
		/// </summary>
		public void ToggleCase() {
			string text = GetText();
			replace(text==text.ToUpper() ? text.ToLower() : text.ToUpper(), true);
		}
		public void IndentSelection() {
			command("IndentSelection");
		}
		public void OutdentSelection() {
			command("OutdentSelection");
		}
		/// <summary>
		/// Deletes from the begin of the word before the range to the range's end.
		/// </summary>
		public void DeleteLeftWord() {
			end_.pos_ = last();
			begin_.pos_ = first();
			begin_.MoveToPrevWordBegin();
			replace("", false);
		}
		/// <summary>
		/// Deletes from the range's begin to the end of the word after the range's end.
		/// </summary>
		public void DeleteRightWord() {
			begin_.pos_ = first();
			end_.pos_ = last();
			end_.MoveToNextWordEnd();
			replace("", false);
		}
		public void InsertTable(int rows, int columns, string style) {
			command("InsertTable "+rows+" "+columns+" "+style);
		}
		public void InsertTableRowBelow() {
			command("InsertTableRowBelow");
		}
		public void InsertTableRowAbove() {
			command("InsertTableRowAbove");
		}
		public void InsertTableColumnLeft() {
			command("InsertTableColumnLeft");
		}
		public void InsertTableColumnRight() {
			command("InsertTableColumnRight");
		}
		public void DeleteTableRows() {
			command("DeleteTableRows");
		}
		public void DeleteTableColumns() {
			command("DeleteTableColumns");
		}
		public void DeleteTable() {
			command("DeleteTable");
		}
		/// <summary>
		/// Replaces the range with the bookmark text, marked as a bookmark; the audio position is
		/// recorded in the change log.
		/// </summary>
		public void InsertBookmark(string text, int playbackPos, int duration) {
			replace(text, true);
			toggleStyle("Bookmark");
			doc_.log("change", "InsertBookmark "+playbackPos+" "+duration+" "+text);
			begin_.pos_ = last();
			Select();
		}
		/// <summary>
		/// One space between words, AutoCapSpacesAfterPeriod spaces after a sentence's end, and a
		/// capital letter after it.
		/// </summary>
		public void NormalizeSpacesAndAutoCap() {
			string text = Regex.Replace(GetText(), " {2,}", " ");
			string spaces = new string(' ', Math.Max(1, ctrl_.AutoCapSpacesAfterPeriod));
			text = Regex.Replace(text, "([.?!]) +(\\w)", delegate(Match m) { return m.Groups[1].Value+spaces+m.Groups[2].Value.ToUpper(); });
			if(text!=GetText()) {
				replace(text, true);
			}
		}
	}
}
