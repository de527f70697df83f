// Stand-in for the type library of the ActiveX document editor (AnyModalEditCtrl2.dll, the
// interop assembly AnyModalEditCtrl2Lib): the interfaces the client calls, with the called
// members only. ActiveX and COM do not run under Mono; the plain classes behind these interfaces
// are in CdsEditorCtrl.cs, AudioPlayer.cs and TextRange.cs.
namespace AnyModalEditCtrl2Lib
{
	public interface ICdsEditorCtrl {
		IAudioPlayer GetAudioPlayer();
		bool DisableDefaultEditKeyHandler { get; set; }
		int LogLevel { get; set; }
		bool ShowHeaderInformation { get; set; }
		bool ShowHiddenText { get; set; }
		void SetRenderStyle(string selector, string styleAttribName, string styleAttribValue);
		void RegisterCustomBookmark(string name);
		void SetMinPauseSeconds(int seconds);
		void EnableAnchorEdit(bool enable);
		void SetUserId(string userName, string userOid);
		int AutoCapSpacesAfterPeriod { get; set; }
		bool Editable { get; set; }
		ITextRange GetVisibleSelection();
		void Reset();
		void LoadDocumentSetAsXmlString(string xml);
		/// <summary>stream: a System.Runtime.InteropServices.ComTypes.IStream or a System.IO.Stream.</summary>
		void LoadSnapshotFromStream(object stream);
		void SaveSnapshotToStream(object stream);
		/// <summary>xmlDocument: an XmlDocument whose root is a CDASET or a single document.</summary>
		void LoadDocumentSet(object xmlDocument);
		void SetSpellCheckerMainDictionary(string path);
		void SetSpellCheckerUserDictionary(string path);
		void SetDefaultListStyles(string level1, string level2);
		ICdsEditorDocumentSet GetDocumentSet();
		object GetVisibleDocument();
		int GetVisibleDocumentIndex();
		void SetVisibleDocumentIndex(int index);
		string SaveDocumentAsXmlString(int documentIndex);
		void AttachCaretToHighlight();
		void MoveHighlightToCaret();
		void Undo();
		void Redo();
		void Cut();
		void Copy();
		void Paste();
		void Delete();
		void SelectAll();
		void Find();
		void SplitDocument();
		void JoinToNextDocument();
		bool HighlightOnPlayback { get; set; }
		int ConfidenceThreshold { get; set; }
		void SetFontSize(int size);
		bool SpellCheckOnTheFly { get; set; }
		void LogDocumentChangeEvent(string text);
		void LogFocusChangeEvent(string controlName);
		bool SpellCheck2();
		bool HighlightRelevantText { get; set; }
	}

	public interface ICdsEditorDocumentSet {
		int GetDocumentCount();
		ICdsEditorDocument GetDocument(int index);
		bool IsDirty();
	}

	public interface CdsEditorDocumentSet : ICdsEditorDocumentSet {
	}

	public interface ICdsEditorDocument {
		void SetDocumentModelAsXmlString(string content, string root, string extension);
		void AddProperty(string group, string key, string value, string type);
		string GetRelatedEntities();
		int GetPlaybackStart();
	}

	public interface CdsEditorDocument : ICdsEditorDocument {
	}

	public interface ITextPointer {
		void MoveTo(ITextPointer other);
		void MoveToBeginOfDocument();
		void MoveToEndOfDocument();
		bool MoveToNextSectionTitleBegin();
		bool MoveToPrevSectionTitleBegin();
		bool MoveToNextChar();
		bool MoveToPrevChar();
		bool MoveToNextWordEnd();
		bool MoveToPrevWordEnd();
		bool MoveToNextWordBegin();
		bool MoveToPrevWordBegin();
	}

	public interface ITextRange {
		bool IsSection();
		bool IsList();
		bool IsBookmark();
		bool IsBold();
		bool IsItalic();
		bool IsUnderline();
		void InsertCdsFragmentAsXmlString(string xml);
		string GetCdsFragmentAsXmlString();
		void InsertText(string text);
		void ReplaceText(string text);
		string GetText();
		ITextPointer GetBegin();
		ITextPointer GetEnd();
		void Select();
		void ToggleSection();
		void ToggleSubSection();
		void ToggleCdaSubSection();
		void ToggleList();
		void ToggleBookmark();
		void ToggleBold();
		void ToggleItalic();
		void ToggleUnderline();
		void ToggleCase();
		void IndentSelection();
		void OutdentSelection();
		void DeleteLeftWord();
		void DeleteRightWord();
		void InsertTable(int rows, int columns, string style);
		void InsertTableRowBelow();
		void InsertTableRowAbove();
		void InsertTableColumnLeft();
		void InsertTableColumnRight();
		void DeleteTableRows();
		void DeleteTableColumns();
		void DeleteTable();
		void InsertBookmark(string text, int playbackPos, int duration);
		void NormalizeSpacesAndAutoCap();
	}

	/// <summary>
	/// Positions and lengths are in milliseconds.
	/// </summary>
	public interface IAudioPlayer {
		float PlaybackVolume { get; set; }
		float PlaybackSpeed { get; set; }
		float SilenceSpeed { get; set; }
		bool RewindPlayback { get; set; }
		void PlaybackStart();
		void PlaybackStop();
		void AudioStreamingComplete();
		int GetPlaybackLengthDownloaded();
		int GetPlaybackLength();
		int GetPlaybackPos();
		void SetPlaybackPos(int pos);
		bool IsPlaying();
		/// <summary>stream: a System.Runtime.InteropServices.ComTypes.IStream or a System.IO.Stream.</summary>
		void LoadAudioFromStream(object stream);
		void LoadAddendumAudioFromStream(object stream);
	}

	public interface IScriptEngine {
		void registerObject(string name, object obj);
		void executeScript(string script);
	}
}
