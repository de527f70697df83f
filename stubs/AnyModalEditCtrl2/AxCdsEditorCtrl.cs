// Stand-in for the Windows Forms wrapper of the ActiveX document editor (AxAnyModalEditCtrl2Lib,
// the AxHost that aximp makes). GetOcx gives the stand-in editor of CdsEditorCtrl.cs, and a
// rich text box inside shows the visible document's text with the editor's selection. The rich
// text box moves the caret; the keys that edit go to the editor, which changes the document.
// Mono's AxHost cannot create its window, so the window members run Control's own implementation
// instead.
using System;
using System.Drawing;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using AnyModalEditCtrl2Lib;

namespace AxAnyModalEditCtrl2Lib
{
	public class AxCdsEditorCtrl : AxHost {
		private CdsEditorCtrl ocx_ = new CdsEditorCtrl();
		private RichTextBox view_ = new RichTextBox();
		// Set while the view takes the editor's text and selection, which are then not handed back.
		private bool showing_;

		public event EventHandler CursorChangedEvent;
		public event _ICdsEditorEvents_KeyDownEventHandler KeyDownEvent;
		/// <summary>
		/// The stand-in recognises no concepts, so this is never raised.
		/// </summary>
		public event _ICdsEditorEvents_ConceptsDisplayedEventHandler ConceptsDisplayed { add { } remove { } }

		public AxCdsEditorCtrl() : base("00000000-0000-0000-0000-000000000000") {
			view_.Dock = DockStyle.Fill;
			view_.KeyDown += new KeyEventHandler(view__KeyDown);
			view_.KeyPress += new KeyPressEventHandler(view__KeyPress);
			view_.SelectionChanged += new EventHandler(view__SelectionChanged);
			Controls.Add(view_);
			ocx_.Changed += new EventHandler(ocx__Changed);
		}

		/// <summary>
		/// The editor: an ICdsEditorCtrl.
		/// </summary>
		public new object GetOcx() {
			return ocx_;
		}
		public virtual void SetRenderStyle(string selector, string styleAttribName, string styleAttribValue) {
			ocx_.SetRenderStyle(selector, styleAttribName, styleAttribValue);
		}
		public virtual void GrammarCheck() {
		}
		public virtual void EnableConceptDisplay(bool enable) {
		}

		private void ocx__Changed(object sender, EventArgs e) {
			showing_ = true;
			if(view_.Text!=ocx_.visibleText()) {
				view_.Text = ocx_.visibleText();
			}
			if(ocx_.fontSize_>0 && view_.Font.Size!=ocx_.fontSize_) {
				view_.Font = new Font(view_.Font.FontFamily, ocx_.fontSize_);
			}
			if(view_.SelectionStart!=ocx_.selectionBegin_ || view_.SelectionLength!=ocx_.selectionEnd_-ocx_.selectionBegin_) {
				view_.Select(ocx_.selectionBegin_, ocx_.selectionEnd_-ocx_.selectionBegin_);
			}
			showing_ = false;
			if(CursorChangedEvent!=null) {
				CursorChangedEvent(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// A click or a caret key of the view moves the editor's selection.
		/// </summary>
		private void view__SelectionChanged(object sender, EventArgs e) {
			if(!showing_) {
				ocx_.selectVisible(view_.SelectionStart, view_.SelectionStart+view_.SelectionLength);
			}
		}
		/// <summary>
		/// The view keeps the caret keys; the others are the editor's, which edits with the keys
		/// of its default handler unless that is disabled.
		/// </summary>
		private void view__KeyDown(object sender, KeyEventArgs e) {
			if(KeyDownEvent!=null) {
				KeyDownEvent(this, new _ICdsEditorEvents_KeyDownEvent());
			}
			if(e.KeyCode>=Keys.PageUp && e.KeyCode<=Keys.Down) {
				return;
			}
			e.Handled = true;
			e.SuppressKeyPress = ocx_.DisableDefaultEditKeyHandler || editKey(e.KeyData);
		}
		private bool editKey(Keys keys) {
			if(keys==Keys.Back) {
				ITextRange selection = ocx_.GetVisibleSelection();
				if(selection.GetText().Length==0) {
					selection.GetBegin().MoveToPrevChar();
				}
				selection.InsertText("");
			} else if(keys==Keys.Delete) {
				ocx_.Delete();
			} else if(keys==(Keys.Control|Keys.Z)) {
				ocx_.Undo();
			} else if(keys==(Keys.Control|Keys.Y)) {
				ocx_.Redo();
			} else if(keys==(Keys.Control|Keys.X)) {
				ocx_.Cut();
			} else if(keys==(Keys.Control|Keys.C)) {
				ocx_.Copy();
			} else if(keys==(Keys.Control|Keys.V)) {
				ocx_.Paste();
			} else if(keys==(Keys.Control|Keys.A)) {
				ocx_.SelectAll();
			} else {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Mono may give the focus to a container around the editor, as when the window is
		/// activated again, and the container does not pass it on: the view takes it.
		/// </summary>
		private void parent_GotFocus(object sender, EventArgs e) {
			view_.Focus();
		}
		/// <summary>
		/// A typed character replaces the selection; Enter breaks the line.
		/// </summary>
		private void view__KeyPress(object sender, KeyPressEventArgs e) {
			e.Handled = true;
			if(e.KeyChar=='\r' || e.KeyChar>=' ') {
				ocx_.GetVisibleSelection().InsertText(e.KeyChar=='\r' ? "\n" : e.KeyChar.ToString());
			}
		}

		// Control's own implementations, called without the virtual dispatch to AxHost's.
		private static Action<Control> createHandle_ = (Action<Control>)controlMethod("CreateHandle", typeof(Action<Control>));
		private static Action<Control, EventArgs> onHandleCreated_ = (Action<Control, EventArgs>)controlMethod("OnHandleCreated", typeof(Action<Control, EventArgs>));
		private static Action<Control, bool> setVisibleCore_ = (Action<Control, bool>)controlMethod("SetVisibleCore", typeof(Action<Control, bool>));
		private delegate void WndProcCall(Control control, ref Message m);
		private static WndProcCall wndProc_ = (WndProcCall)controlMethod("WndProc", typeof(WndProcCall));
		private delegate Rectangle ScaledBoundsCall(Control control, Rectangle bounds, SizeF factor, BoundsSpecified specified);
		private static ScaledBoundsCall getScaledBounds_ = (ScaledBoundsCall)controlMethod("GetScaledBounds", typeof(ScaledBoundsCall));

		private static Delegate controlMethod(string name, Type delegateType) {
			MethodInfo method = typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
			ParameterInfo[] parameters = method.GetParameters();
			Type[] types = new Type[1+parameters.Length];
			types[0] = typeof(Control);
			for(int i=0; i!=parameters.Length; ++i) {
				types[i+1] = parameters[i].ParameterType;
			}
			DynamicMethod call = new DynamicMethod(name, method.ReturnType, types, typeof(AxCdsEditorCtrl), true);
			ILGenerator il = call.GetILGenerator();
			for(int i=0; i!=types.Length; ++i) {
				il.Emit(OpCodes.Ldarg, i);
			}
			il.Emit(OpCodes.Call, method);
			il.Emit(OpCodes.Ret);
			return call.CreateDelegate(delegateType);
		}
		protected override void CreateHandle() {
			createHandle_(this);
		}
		protected override void OnHandleCreated(EventArgs e) {
			onHandleCreated_(this, e);
			for(Control parent = Parent; parent!=null; parent = parent.Parent) {
				parent.GotFocus += new EventHandler(parent_GotFocus);
			}
		}
		protected override void SetVisibleCore(bool value) {
			setVisibleCore_(this, value);
		}
		protected override Rectangle GetScaledBounds(Rectangle bounds, SizeF factor, BoundsSpecified specified) {
			return getScaledBounds_(this, bounds, factor, specified);
		}
		protected override void WndProc(ref Message m) {
			wndProc_(this, ref m);
		}
		protected override void OnLostFocus(EventArgs e) {
		}
		/// <summary>
		/// Focus goes on to the rich text box, where the keys are handled.
		/// </summary>
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			view_.Focus();
		}
		protected override bool ProcessMnemonic(char charCode) {
			return false;
		}
	}

	public class _ICdsEditorEvents_KeyDownEvent {
	}

	public delegate void _ICdsEditorEvents_KeyDownEventHandler(object sender, _ICdsEditorEvents_KeyDownEvent e);

	public class _ICdsEditorEvents_ConceptsDisplayedEvent {
		public object xmlDomNode;
	}

	public delegate void _ICdsEditorEvents_ConceptsDisplayedEventHandler(object sender, _ICdsEditorEvents_ConceptsDisplayedEvent e);
}
