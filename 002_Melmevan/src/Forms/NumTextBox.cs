/*
 * Turns NumericUpDown into a right-aligned numeric text box: spin buttons hidden, editor widened,
 * values clamped to Minimum..Maximum and shown with thousands separators and an optional custom
 * minus symbol. Reading Value parses the editor text, except when the box is disabled or forced to
 * show DisabledText; then LastValue is returned. Writing Value clamps, records PreValue and
 * LastValue, and formats the text under SettingData, so ValueChanged fires at most once at the
 * end. KeyUp reformats the text while typing, and losing focus commits it. The foreground colour
 * marks values that differ from StandardValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Melmevan.Forms {
	public class NumTextBox : NumericUpDown {
		static readonly string PositiveInfinity = "+∞";
		static readonly string NegativeInfinity = "-∞";
		#region property
		bool upDownVisible = false;
		/// <summary>
		/// Controls[0] is the spin-button part of NumericUpDown; hiding it is what leaves only the
		/// text editor visible.
		/// </summary>
		public bool UpDownVisible {
			get { return upDownVisible; }
			set {
				upDownVisible = value;
				Controls[0].Visible = upDownVisible;
			}
		}

		public event EventHandler MinimumChanged;
		public event EventHandler MaximumChanged;

		/// <summary>
		/// 前回値
		/// </summary>
		protected decimal PreValue { get; set; }

		/// <summary>
		/// The getter reads the editor text rather than base.Value, so it reflects typing that has
		/// not yet been committed.
		/// </summary>
		public decimal Value {
			get { return ParseEditorValue(); }
			set {
				SettingData = true;

				decimal newValue = LimitValue(value);
				base.Value = newValue;
				// PreValue takes the previous LastValue before LastValue is overwritten; reversing
				// these two lines would make PreValue equal the new value and suppress the change
				// event.
				PreValue = LastValue;
				LastValue = newValue;

				Text = ForceDisaledText || EnableDisabledText && !Enabled
					? DisabledText
					: FormatValue(LastValue, this.DecimalPlaces);

				UpdateForeColor();

				SettingData = false;

				// ValueChanged fires only on a real change, after SettingData is cleared so
				// OnValueChanged does not discard it.
				if (PreValue.CompareTo(LastValue) != 0) {
					OnValueChanged(EventArgs.Empty);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int IntValue {
			get { return (int)Value; }
			set { Value = value; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long LongValue {
			get { return (long)Value; }
			set { Value = value; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double DoubleValue {
			get {
				if (this.Editor.Text == PositiveInfinity) return Double.PositiveInfinity;
				if (this.Editor.Text == NegativeInfinity) return Double.NegativeInfinity;

				return (double)Value;
			}
			// An infinite value only writes the infinity text; base.Value and LastValue stay
			// unchanged, and the getter recognises the infinity text before parsing.
			set {
				if (Double.IsPositiveInfinity(value)) {
					if (!this.ForceDisaledText) {
						this.Editor.Text = "+∞";
					}
				}
				else if (Double.IsNegativeInfinity(value)) {
					if (!ForceDisaledText) {
						this.Editor.Text = "-∞";
					}
				}
				else {
					Value = (decimal)value;
				}
				// With ForceDisaledText set, DisabledText always wins, even over a finite value
				// that was just formatted.
				if (ForceDisaledText) {
					this.Editor.Text = DisabledText;
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float FloatValue {
			get {
				if (this.Editor.Text == PositiveInfinity) return Single.PositiveInfinity;
				if (this.Editor.Text == NegativeInfinity) return Single.NegativeInfinity;

				return (float)Value;
			}
			set {
				if (Single.IsInfinity(value)) {
					this.Editor.Text = Single.IsPositiveInfinity(value) ? PositiveInfinity : NegativeInfinity;
				}
				else {
					Value = (decimal)value;
				}
			}
		}
		/// <summary>
		/// Always reports false and ignores assignment.
		/// </summary>
		public bool HistoryEnabled {
			get { return false; }
			set { }
		}

		new public decimal Minimum {
			get { return base.Minimum; }
			set {
				// The change is measured before assigning, so MinimumChanged fires only when the
				// bound actually moves.
				var changed = base.Minimum.CompareTo(value) != 0;
				base.Minimum = value;
				if (changed) {
					FireMinimumChanged();
				}
			}
		}
		new public decimal Maximum {
			get { return base.Maximum; }
			set {
				var changed = base.Maximum.CompareTo(value) != 0;
				base.Maximum = value;
				if (changed) {
					FireMaximumChanged();
				}
			}
		}
		/// <summary>
		/// 常にDisabledTextを表示するかどうか指定する
		/// </summary>
		public bool ForceDisaledText { get; set; }

		/// <summary>
		/// Disable時にDisableTextを表示するかどうか設定する
		/// </summary>
		public bool EnableDisabledText { get; set; }
		/// <summary>
		/// 文字色の表示を切り替えるための規定値を指定する
		/// </summary>
		public decimal StandardValue {
			get { return standardValue; }
			set { standardValue = value; UpdateForeColor(); }
		}
		/// <summary>
		/// 規定値と異なる場合、色を反転させるかどうか指定する
		/// </summary>
		public bool StandardValueEnabled {
			get { return standardValueEnabled; }
			set { standardValueEnabled = value; UpdateForeColor(); }
		}
		/// <summary>
		/// 前回値
		/// </summary>
		protected decimal LastValue { get; set; }

		public bool Enabled {
			get { return this._enabled; }
			set {
				this._enabled = value;

				base.Enabled = value;
				// When disabling with EnableDisabledText, the current value is cached in LastValue
				// first, because the editor is about to show DisabledText and ParseEditorValue
				// returns LastValue while disabled.
				if (EnableDisabledText && value == false) {
					LastValue = base.Value;
					Editor.Text = DisabledText;
				}
				else {
					Editor.Text = FormatValue(LastValue, this.DecimalPlaces);
				}
			}
		}

		new public ImeMode ImeMode {
			get { return System.Windows.Forms.ImeMode.Disable; }
			set { base.ImeMode = System.Windows.Forms.ImeMode.Disable; }
		}
		/// <summary>
		/// Controls[1] is the text editor of NumericUpDown; this returns null when fewer than two
		/// child controls exist.
		/// </summary>
		protected TextBox Editor {
			get {
				var controls = this.Controls;
				if (controls != null && controls.Count >= 2) {
					return controls[1] as TextBox;
				}
				return null;
			}
		}
		protected bool SettingData { get; set; }
		#endregion

		public NumTextBox() {
			this.SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer |
				ControlStyles.OptimizedDoubleBuffer, true);

			this.ImeMode = ImeMode.Disable;
			this.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// The int range is the default, so values outside it clamp; the Minimum and Maximum
			// setters raise their change events here.
			this.Minimum = int.MinValue;
			this.Maximum = int.MaxValue;
			this.DecimalPlaces = 0;
			this.UpDownVisible = false;
			this.ThousandsSeparator = true;
			// This reads through ParseEditorValue, which clamps the editor's initial text into the
			// int range just set.
			PreValue = this.Value;

			KeyUp += this.NumTextBox_KeyUp;
			TextChanged += new EventHandler(NumTextBox_TextChanged);
		}

		virtual public bool EnableUpdown { get; set; }
		public Padding Margin {
			get { return new Padding(0); }
			set { }
		}

		protected override void OnValueChanged(EventArgs e) {
			// While SettingData is true, value changes caused by the class's own text and value
			// updates are swallowed.
			if (SettingData) {
				return;
			}
			base.OnValueChanged(e);
		}

		virtual public void SelectAll() {
			this.Select(0, this.Text.Length);
		}

		virtual public void InitText(string txt, bool selectAll) {
			var val = ParseValue(txt);
			// Text such as "-" or "-0" parses to zero, but the editor keeps a bare "-" so the user
			// can go on typing a negative number.
			if (val == decimal.Zero && txt.StartsWith("-")) {
				Editor.Text = "-";
			}
			else {
				Editor.Text = val.ToString();
			}
			if (selectAll) {
				SelectAll();
			}
			else {
				this.Select(this.Editor.Text.Length, 0);
			}
		}

		public override string Text {
			get { return this.Editor.Text; }
			set {
				if (this.Editor == null) return;

				this.Editor.Text = SetDispMinusSymble(value);

				LastValue = ParseEditorValue();
			}
		}
		public string MinusSymble { get; set; } = "-";
		public bool SelectAllOnEnter { get; set; } = true;

		protected virtual void NumTextBox_TextChanged(object sender, EventArgs e) {
			if(SettingData) {
				return;
			}
			OnValueChanged(e);
		}

		public string DisabledText { get; set; } = "-";

		public Color StandardValueColor { get; set; } = Color.Black;
		public Color NotStandardValueColor { get; set; } = Color.Red;
		protected bool ShouldSelectAllOnMouseDown { get; set; }
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (ShouldSelectAllOnMouseDown) {
				if (ShouldSelectAllOnMouseDown) SelectAll();
				ShouldSelectAllOnMouseDown = false;
			}
		}
		protected override void OnMouseWheel(MouseEventArgs e) {
			if (EnableUpdown == false) return;

			base.OnMouseWheel(e);
		}
		protected override void OnEnter(EventArgs e) {
			base.OnEnter(e);
			// If focus arrives through a mouse press, selecting all is deferred to OnMouseDown, so
			// it happens after the click that focused the box has been handled.
			if (SelectAllOnEnter && Control.MouseButtons != MouseButtons.None) {
				ShouldSelectAllOnMouseDown = true;
			}
			else {
				SelectAll();
			}
		}
		private void NumTextBox_KeyUp(object sender, KeyEventArgs e) {
			switch (e.KeyCode) {
			case Keys.ShiftKey:
			case Keys.ControlKey:
			case Keys.Left:
			case Keys.Right:
			case Keys.Shift:
			case Keys.Control:
				return;
			// Enter commits the typed text through the Value setter, which clamps, formats and may
			// raise ValueChanged; the reformatting below still runs.
			case Keys.Return:
				Value = ParseEditorValue();
				break;
			}
			decimal value = ParseEditorValue();
			decimal val = LimitValue(value);
			// A lone minus, or "0-", is normalised to MinusSymble with the caret after it, so
			// typing can continue.
			if (Editor.Text == "0-" || Editor.Text == "-") {
				Editor.Text = MinusSymble;
				Editor.SelectionStart = 1;     //カーソルの位置
			}
			else if (val != value || val.CompareTo(LastValue) != 0) {
				// After Backspace or Delete empties the box to a zero value, the text is left
				// empty rather than refilled with "0".
				if (!(e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete) || (Editor.Text != "" || val != decimal.Zero)) {
					// The caret is measured from the end because separators are inserted before
					// it; with the caret one character from the end and a 6-character result, it
					// lands at position 5.
					int pos1 = Editor.Text.Length - Editor.SelectionStart;
					var pos2 = Editor.Text.IndexOf(".");
					// The typed decimal places are kept while editing; "12.50" has the point at 2,
					// giving 5 - 2 - 1 = 2 places.
					int length = pos2 == -1 ? 0 : Math.Max(0, Editor.Text.Length - pos2 - 1);
					string valStr = FormatValue(val, length);
					// A trailing point the user has just typed is put back, so "12." is not
					// reduced to "12" mid-entry.
					if (Editor.Text.Length > 0 && Editor.Text.Last() == '.') {
						valStr = valStr + '.';
					}

					valStr = SetDispMinusSymble(valStr);

					Editor.Text = valStr;

					int pos = Math.Max(0, Editor.Text.Length - pos1);
					Editor.SelectionStart = pos;       //カーソルの位置
				}
				LastValue = val;
			}
			else {
				// The value is in range and unchanged, but leading zeros such as "007" are
				// collapsed to the formatted value, with the caret moved to the end.
				if (Editor.Text.StartsWith("00")) {
					Editor.Text = FormatValue(val, this.DecimalPlaces);
					Editor.SelectionStart = Editor.Text.Length;
				}
			}
			UpdateForeColor();
		}

		virtual protected string FormatValue(decimal correctedValue, int decimalPlaces) {
			string valStr = null;
			// With thousands separators on, formatting goes through a double conversion and uses
			// decimalPlaces for the fraction; otherwise the decimal's own ToString is used.
			if (ThousandsSeparator) {
				valStr = Util.Format((double)correctedValue, decimalPlaces, this.ThousandsSeparator, decimalPlaces, false);
			}
			else {
				valStr = correctedValue.ToString();
			}

			valStr = SetDispMinusSymble(valStr);

			return valStr;
		}
		/// <summary>
		/// Clamps to the bounds; with Maximum 100, 150 becomes 100.
		/// </summary>
		virtual protected decimal LimitValue(decimal newValue) {
			var val = newValue;
			if (newValue.CompareTo(Maximum) > 0) val = Maximum;
			else if (newValue.CompareTo(Minimum) < 0) val = Minimum;

			return val;
		}

		/// <summary>
		/// 前回値に戻す
		/// </summary>
		virtual public void SetByPreValue() {
			Value = this.PreValue;
		}
		/// <summary>
		/// 現在値を前回値に設定する
		/// </summary>
		virtual public void InitPreValue() {
			PreValue = Value;
		}

		protected decimal _value;
		private bool standardValueEnabled;
		private decimal standardValue;
		protected bool _enabled = true;

		/// <summary>
		/// A disabled box, or one that always shows DisabledText, takes its value from LastValue,
		/// not from the editor.
		/// </summary>
		protected decimal ParseEditorValue() {
			if (!Enabled || ForceDisaledText) {
				return LastValue;
			}
			string text = RestoreMinusSymble(Editor.Text);

			return ParseValue(text);
		}

		protected decimal ParseValue(string txt) {
			decimal newValue = 0;
			// Unparsable text leaves 0, which is then clamped; with Minimum 5, text "abc" yields
			// 5.
			decimal.TryParse(txt, out newValue);

			return Math.Min(Math.Max(Minimum, newValue), Maximum);
		}

		protected virtual string RestoreMinusSymble(string txt) {
			if (this.ThousandsSeparator == true) {
				// Only leading commas are trimmed here; separators inside the number are left to
				// decimal.TryParse.
				txt = txt.TrimStart(new char[] { ',' });
			}
			if (MinusSymble != "-") {
				if (MinusSymble?.Length > 0 && txt.StartsWith(MinusSymble)) {
					// Every occurrence of MinusSymble is replaced, not only the leading one.
					txt = txt.Replace(MinusSymble, "-");
				}
			}
			return txt;
		}

		protected virtual string SetDispMinusSymble(string newText) {
			if (MinusSymble != "-") {
				if (MinusSymble?.Length >= 0 && newText.StartsWith("-")) {
					newText = newText.Replace("-", MinusSymble);
				}
			}
			return newText;
		}
		
		protected override void OnLostFocus(EventArgs e) {
			if(this.ReadOnly || Enabled == false) {
				return;
			}
			// An emptied box commits zero but stays visually blank.
			if (string.IsNullOrEmpty(this.Editor.Text) == true) {
				Value = decimal.Zero;
				this.Editor.Text = "";
			} else {
				Value = ParseEditorValue();
			}
		}

		virtual public void UpdateForeColor() {
			if (!StandardValueEnabled) {
				ForeColor = StandardValueColor;
				return;
			}
			Color color = StandardValueColor;
			// Compares the parsed current value, not LastValue, with StandardValue; the box is
			// repainted only when the colour actually changes.
			if (ParseEditorValue().CompareTo(this.StandardValue) != 0) {
				color = NotStandardValueColor;
			}

			if (ForeColor != color) {
				ForeColor = color;
				Invalidate();
			}
		}

		/// <summary>
		/// UpDownを非表示にしてTextBoxを可動にしましょう
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		protected override void OnTextBoxResize(object source, EventArgs e) {
			// When the spin buttons are visible, the base sizing is kept; otherwise the editor is
			// widened over the space they would take.
			if(UpDownVisible == true) {
				base.OnTextBoxResize(source, e);
				return;
			}
			UpdateEditorWidth();
		}
		protected void UpdateEditorWidth() {
			// Without the spin buttons the editor spans the full client width, leaving the same
			// margin on both sides.
			this.Editor.Width = this.ClientSize.Width - this.Editor.Left * 2;
		}

		protected override void OnPaint(PaintEventArgs e) {
			if (UpDownVisible != true) {
				// Without spin buttons, the whole client area is first cleared to the window
				// colour before the base paint runs.
				e.Graphics.Clear(SystemColors.Window);
			}
			base.OnPaint(e);
		}

		protected void FireMinimumChanged() {
			MinimumChanged?.Invoke(this, EventArgs.Empty);
		}

		protected void FireMaximumChanged() {
			MaximumChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
