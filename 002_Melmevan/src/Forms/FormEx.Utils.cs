/*
 * Base form that persists window state through an optional FormStatusStore, saving it on close and
 * restoring it on load, under a key that defaults to the runtime type name. It adds opt-in close
 * on Escape, hide instead of close on user closing, and one static F1 help callback shared by
 * every instance. WndProc notes when activation came from a mouse click, and OnActivated then
 * replays that click on the tool strip item under the cursor.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Melmevan.Forms {
	public class FormEx : Form {

		/// <summary>
		/// WM_ACTIVATE carries the activation kind in the low word of wParam; WA_CLICKACTIVE means
		/// a mouse click caused it.
		/// </summary>
		protected const int WM_ACTIVATE = 0x0006;
		protected const int WA_CLICKACTIVE = 2;
		/// <summary>
		/// Set by WndProc on click activation and cleared by HandleFirstClickOnActived before it
		/// acts.
		/// </summary>
		protected bool _handleFirstClickOnActivated;

		public static Action HelpHandler { get; set; }

		/// <summary>
		/// ヘルプボタンにリンクさせるIDを自由に設定出来る仮想プロパティ
		/// </summary>
		public virtual int HelpId {
			get {
				return 0;
			}
		}

		/// <summary>
		/// ウィンドウの状態をAppConfigに保存する際のkey値の指定
		/// </summary>
		public virtual string RestoreKey { get; set; }

		/// <summary>
		/// ウィンドウの状態を入れ物は何でも構えないためストアで保存する
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual StatusStore FormStatusStore { get; set; }

		/// <summary>
		/// エスケープキー押下で閉じるかどうかを指定する
		/// </summary>
		public bool CloseOnEscapeKey { get; set; }

		/// <summary>
		///  UserCloseのときにフォームを閉じずに非表示にする
		/// </summary>
		public bool HideOnUserClose { get; set; }

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public FormEx() {

			//FormうんぬんはDesign時は逐行しない
			if (FormUtil.IsInDesignMode) {
				return;
			}

			//デフォルトでRestoreKey値にクラス名を設定
			RestoreKey = GetType().ToString();

			//Iconはとりあえず自分のEXEと同じにしておく
			Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
		}
		#region WndProcマクロ
		/// <summary>
		/// IntPtr値をint値として取得
		/// </summary>
		protected static int GetIntUnchecked(IntPtr value) {
			if (IntPtr.Size == 8) {
				// On 64-bit, only the low 32 bits are kept, e.g. 0x100000002 gives 2, where
				// ToInt32 would throw OverflowException for values outside the int range.
				return (int)(value.ToInt64() & 0xffffffff);
			}
			return value.ToInt32();
		}
		/// <summary>
		/// 低位側WORD値の取得
		/// </summary>
		protected static int Low16(IntPtr value) {
			// The short cast sign-extends, so a low word of 0xFFFF gives -1.
			return unchecked((short)GetIntUnchecked(value));
		}
		/// <summary>
		/// 高位側WORDの取得
		/// </summary>
		protected static int High16(IntPtr value) {
			return unchecked((short)(GetIntUnchecked(value) >> 16));
		}
		#endregion

		protected override void WndProc(ref Message m) {
			// Messages arriving after disposal are dropped without reaching base.WndProc.
			if (IsDisposed) {
				return;
			}
			if( m.Msg == WM_ACTIVATE){
				if(Low16(m.WParam) == WA_CLICKACTIVE){
					// Set before base.WndProc so code run during the base handling of this
					// activation can already see it.
					_handleFirstClickOnActivated = true;
				}
			}
			base.WndProc(ref m);
		}
		protected override void OnActivated(EventArgs e) {
			base.OnActivated(e);
			HandleFirstClickOnActived();
		}
		protected virtual void HandleFirstClickOnActived_del() {
			if (!_handleFirstClickOnActivated) {
				return;
			}

			Point p = Cursor.Position;
			Point p2 = this.PointToClient(p);
			Control c = GetChildAtPoint(p2);
			while (_handleFirstClickOnActivated && c != null) {
				ToolStrip ts = c as ToolStrip;
				if (ts == null) {
					p2 = c.PointToClient(p);
					c = c.GetChildAtPoint(p2);
					continue;
				}
				// c is the control that receives the first mouse click.
				_handleFirstClickOnActivated = false;
				p2 = ts.PointToClient(p);
				foreach (ToolStripItem tsi in ts.Items) {
					if (tsi == null) {
						continue;
					}
					if (tsi.Bounds.Contains(p2)) {
						ToolStripMenuItem mi = tsi as ToolStripMenuItem;
						if (mi != null) {
							mi.ShowDropDown();
						} else {
							tsi.PerformClick();
						}
						break;
					}
				}
			}
			_handleFirstClickOnActivated = false;
		}

		protected virtual void HandleFirstClickOnActived() {
			if (!_handleFirstClickOnActivated) {
				return;
			}
			// Cleared before any click is performed, so an activation re-entered from PerformClick
			// or ShowDropDown does not replay it again.
			_handleFirstClickOnActivated = false;
			Component c = FormUtil.FindComponentAtPoint(this);
			if (c == null) {
				return;
			}
			// ToolStripMenuItem is itself a ToolStripItem, so it must be tested first to open its
			// drop-down rather than click it; disabled items and other components are ignored.
			if (c is ToolStripMenuItem) {
				var tsmi = c as ToolStripMenuItem;
				if (tsmi.Enabled) {
					tsmi.ShowDropDown();
				}
			} else if (c is ToolStripItem) {
				var tsmi = c as ToolStripItem;
				if (tsmi.Enabled) {
					tsmi.PerformClick();
				}
			}
			_handleFirstClickOnActivated = false;
		}


		protected override void OnHelpRequested(HelpEventArgs hevent) {
			// base.OnHelpRequested is never called here, so HelpRequested subscribers are not
			// raised whether or not a handler is set.
			if (HelpHandler != null) {
				HelpHandler();
				hevent.Handled = true;
			}
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			// A hidden form closes without confirmation or saving state.
			if (!Visible) {
                // VBではVisible=falseでFormを表示しないようにしていたが
                // いくつかのケースで終了処理に入らなかった。
                // コードの修正では直しきれない可能性があることと
                // 似たケースは行わなくても大きな問題にはならないと判断し
                // 修正を行わない。
				base.OnFormClosing(e);
				return;
			}
			if(!ConfirmOnClosing(e)) {
				e.Cancel = true;
				return;
			}
			//ウィンドウの位置/大きさ/状態を保存、閉じるときに(フォームの)状態保存
			SaveFormStatus();

			// State is saved before this check, so hiding also saves it; only the UserClosing
			// reason is turned into a hide, other reasons close normally.
			if (e.CloseReason == CloseReason.UserClosing && HideOnUserClose) {
				e.Cancel = true;
				Hide();

			}
			// Still called after cancelling, so FormClosing subscribers see e.Cancel already true.
			base.OnFormClosing(e);
		}
		/// <summary>
		/// 指定した条件で閉じることを許可するか否かを返却する
		/// </summary>
		/// <returns></returns>
		protected virtual bool ConfirmOnClosing(FormClosingEventArgs e) {
			return true;
		}
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Runs after base.OnLoad, so Load handlers run before position and size are restored.
			RestoreFormStatus();
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// Escape is taken before child controls see it, and returning true marks the key
			// handled.
			if (CloseOnEscapeKey && keyData == Keys.Escape) {
				Close();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		/// <summary>
		/// ウィンドウの状態保存はOnFormClosingでこちらを呼び出す
		/// </summary>
		protected virtual void SaveFormStatus() {
			if (FormStatusStore == null) {
				return;
			}
			// SaveWindowState returns the store, which lets the position and size save chain on
			// it.
			FormStatusStore.SaveWindowState(RestoreKey, this) //ウィンドウの状態
				.SaveControlPosSize(RestoreKey, this); //親コントローラの位置/大きさ
		}

		/// <summary>
		/// ウィンドウの状態復元はOnLoadでこちらを呼び出す
		/// </summary>
		protected virtual void RestoreFormStatus() {
			if (IsDisposed) {
				return;
			}
			if (FormStatusStore == null) {
				// With no store, a CenterParent start position is applied by hand.
				if (StartPosition == FormStartPosition.CenterParent) {
					CenterToParent();
				}
				return;
			}
			FormStatusStore.RestoreWindowState(RestoreKey, this)  //ウィンドウの状態
				.RestoreControlPosSize(RestoreKey, this); //親コントローラの位置/大きさ
		}
	}
}
