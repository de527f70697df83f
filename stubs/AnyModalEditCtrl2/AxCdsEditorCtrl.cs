// Stand-in for the Windows Forms wrapper of the ActiveX document editor (AxAnyModalEditCtrl2Lib,
// the AxHost that aximp makes). GetOcx gives the stand-in editor of CdsEditorCtrl.cs, and a
// read-only rich text box inside shows the visible document's text. Mono's AxHost cannot create
// its window, so the window members run Control's own implementation instead.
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

		public event EventHandler CursorChangedEvent;
		public event _ICdsEditorEvents_KeyDownEventHandler KeyDownEvent;
		/// <summary>
		/// The stand-in recognises no concepts, so this is never raised.
		/// </summary>
		public event _ICdsEditorEvents_ConceptsDisplayedEventHandler ConceptsDisplayed { add { } remove { } }

		public AxCdsEditorCtrl() : base("00000000-0000-0000-0000-000000000000") {
			view_.ReadOnly = true;
			view_.Dock = DockStyle.Fill;
			view_.KeyDown += new KeyEventHandler(view__KeyDown);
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
			view_.Lines = ocx_.visibleText().Split('\n');
			if(ocx_.fontSize_>0 && view_.Font.Size!=ocx_.fontSize_) {
				view_.Font = new Font(view_.Font.FontFamily, ocx_.fontSize_);
			}
			if(CursorChangedEvent!=null) {
				CursorChangedEvent(this, EventArgs.Empty);
			}
		}
		private void view__KeyDown(object sender, KeyEventArgs e) {
			if(KeyDownEvent!=null) {
				KeyDownEvent(this, new _ICdsEditorEvents_KeyDownEvent());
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
