/*
 * A DataGridView column for entering decimal numbers. Each cell formats its value through one
 * hidden NumTextBox owned by the column, which is set to the column's bounds, decimal places and
 * minus symbol, and cells are edited in a NumTextBox-based editing control. NumCell records the
 * key that started editing, so the editor can begin with that digit or sign; a mouse click clears
 * the record. Delegates on the column, each called with row and column index, decide whether a
 * cell is drawn blank or with DisabledText instead of its value. SuspendEvent is held while a cell
 * loads the editor, so the loading does not mark the cell dirty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Melmevan.Forms {
    public class DataGridViewNumTextBoxColumn : DataGridViewTextBoxColumn, IDisabledTextEnabledColumn {
        /// <summary>
        /// Editing control the grid hosts for NumCell; changes to its Value mark the current cell
        /// dirty and are also reported to a DataGridViewEx host.
        /// </summary>
        public class NumEditCtrl : NumTextBox, IDataGridViewEditingControl {
            /// <summary>
            /// While true, ValueChanged handling returns at once; NumCell.InitializeEditingControl
            /// holds it true while it loads style, text and bounds.
            /// </summary>
            public bool SuspendEvent {
                get;
                set;
            }

            public DataGridView EditingControlDataGridView {
                get;
                set;
            }

            public NumEditCtrl()
            : base() {
                ValueChanged += NumEditCtrl_ValueChanged;
                KeyDown += NumEditCtrl_KeyDown;
                Margin = new Padding();
            }

            private void NumEditCtrl_KeyDown(object sender, KeyEventArgs e) {
                // Cancelling the grid's edit discards what was typed and restores the cell's
                // stored value.
                if (e.KeyCode == Keys.Escape) {
                    EditingControlDataGridView.CancelEdit();
                }
            }

            private void NumEditCtrl_ValueChanged(object sender, EventArgs e) {
                // Skipped during initialization so that loading the initial text is not taken as a
                // user change.
                if (SuspendEvent) {
                    return;
                }
                // Both flags are needed for the grid to treat the cell as modified and commit the
                // editor's value when editing ends.
                this.EditingControlValueChanged = true;
                this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
                // A plain DataGridView receives only the dirty notice; DataGridViewEx is also told
                // which control changed.
                if (EditingControlDataGridView is DataGridViewEx) {
                    (EditingControlDataGridView as DataGridViewEx).NotifyEditingValueChanged(sender);
                }
            }
            private void NumEditCtrl_TextChanged(object sender, EventArgs e) {
                if (SuspendEvent) {
                    return;
                }
                this.EditingControlValueChanged = true;
                this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
                if (EditingControlDataGridView is DataGridViewEx) {
                    (EditingControlDataGridView as DataGridViewEx).NotifyEditingValueChanged(sender);
                }
            }
            #region IDataGridViewEditingControl メンバ

            /// <summary>
            /// The getter hands back the displayed Text; the setter goes through the column's
            /// Parse, so null or non-numeric input sets Value to 0.
            /// </summary>
            public object EditingControlFormattedValue {
                get {
                    return Text;
                }
                set {
                    Value = Parse(value);
                }
            }

            public int EditingControlRowIndex {
                get;
                set;
            }

            public bool EditingControlValueChanged {
                get;
                set;
            }

            public Cursor EditingPanelCursor {
                get { return base.Cursor; }
            }

            /// <summary>
            /// The grid never moves or resizes the editor because its value changed.
            /// </summary>
            public bool RepositionEditingControlOnValueChange {
                get { return false; }
            }

            /// <summary>
            /// Only back colour, fore colour and font are taken from the cell style; alignment and
            /// padding are not applied.
            /// </summary>
            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle) {
                this.BackColor = dataGridViewCellStyle.BackColor;
                this.ForeColor = dataGridViewCellStyle.ForeColor;
                this.Font = dataGridViewCellStyle.Font;
            }

            /// <summary>
            /// Return, Escape and F2 go back to the grid for its own handling; every other key,
            /// arrows included, stays in the control, so arrows move the caret rather than the
            /// current cell.
            /// </summary>
            public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey) {
                switch (keyData) {
                    case Keys.Return:
                    case Keys.Escape:
                    case Keys.F2:
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Uses Value rather than Text, so the grid receives the control's numeric value, which
            /// ParseFormattedValue then reads back.
            /// </summary>
            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) {
                return Value.ToString();
            }
            /// <summary>
            /// selectAll is ignored: when editing began with a numeric key the text is replaced by
            /// that character, otherwise the existing text is selected.
            /// </summary>
            public void PrepareEditingControlForEdit(bool selectAll) {
                if (!UpdateFirstText()) {
                    Select(0, Text.Length);
                }
            }

            /// <summary>
            /// Returns true only when the key that opened the editor is a top-row or numpad digit,
            /// a minus, subtract or decimal key, and InitText accepts its character. For example,
            /// pressing NumPad5 on a cell stores that key in KeyEntersEditMode, and the editor
            /// starts with that character in place of the old value. Shift state is read at this
            /// moment, not when the key was pressed.
            /// </summary>
            protected virtual bool UpdateFirstText() {
                KeyEventArgs enterKey = (this.EditingControlDataGridView.CurrentCell as NumCell).EnterKeyEvent;
                if (enterKey == null) {
                    return false;
                }
                Keys k = enterKey.KeyCode;
                if (k >= Keys.D0 && k <= Keys.D9
                || k >= Keys.NumPad0 && k <= Keys.NumPad9
                || k == Keys.OemMinus || k == Keys.Subtract || k == Keys.Decimal) {
                    string ch = Util.GetCharsFromKeys(k, (Control.ModifierKeys & Keys.Shift) != 0);
                    // If InitText throws, the exception is discarded and the caller falls back to
                    // selecting the existing text.
                    try {
                        InitText(ch, false);
                        return true;
                    } catch { }
                }
                return false;
            }

            #endregion
        }

        public class NumCell : DataGridViewTextBoxCell {
            /// <summary>
            /// Set for every key the grid offers in KeyEntersEditMode and cleared on mouse click;
            /// NumEditCtrl.UpdateFirstText reads it when the editor is prepared.
            /// </summary>
            public KeyEventArgs EnterKeyEvent {
                get;
                protected set;
            }
            public NumCell()
            : base() {
                this.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            }

            public override Type EditType {
                get {
                    return typeof(DataGridViewNumTextBoxColumn.NumEditCtrl);
                }
            }

            /// <summary>
            /// SuspendEvent is raised before the border, style, text and bounds are set and lowered
            /// only afterwards, so none of these assignments marks the cell dirty.
            /// </summary>
            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle) {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                NumEditCtrl ctrl = (DataGridViewNumTextBoxColumn.NumEditCtrl)(this.DataGridView.EditingControl);
                ctrl.ImeMode = ImeMode.Disable;

                var dgvCol = (DataGridViewNumTextBoxColumn)this.OwningColumn;
                ctrl.SuspendEvent = true;
                ctrl.BorderStyle = BorderStyle.None;
                dgvCol.ApplyNumStyle(ctrl);
                // initialFormattedValue is the string built by GetFormattedValue, so the editor
                // opens showing the same formatted text as the cell.
                ctrl.Text = initialFormattedValue as string;
                ctrl.Minimum = dgvCol.MinValue;
                ctrl.Maximum = dgvCol.MaxValue;
                ctrl.Select(0, ctrl.Text.Length);
                ctrl.SuspendEvent = false;
                ctrl.Invalidate();
            }
            public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow) {
                base.PositionEditingControl(setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
                NumEditCtrl ctrl = (DataGridViewNumTextBoxColumn.NumEditCtrl)(this.DataGridView.EditingControl);
                // Centres the editor vertically in the cell: a cell 24 high with a control 18 high
                // gives Top = (24 - 18) / 2 = 3.
                ctrl.Top = (cellBounds.Height - ctrl.Height) / 2;
            }
            /// <summary>
            /// Stores the key even when the base call returns false, so only the latest key offered
            /// remains.
            /// </summary>
            public override bool KeyEntersEditMode(KeyEventArgs e) {
                this.EnterKeyEvent = e;
                return base.KeyEntersEditMode(e);
            }

            protected override void OnMouseClick(DataGridViewCellMouseEventArgs e) {
                // A click-started edit must not reuse an older key, or the editor would open with
                // a stray character instead of selecting the text.
                EnterKeyEvent = null;
                base.OnMouseClick(e);
            }

            /// <summary>
            /// ShowAsBlank takes priority and yields an empty string; otherwise the value goes
            /// through the column's shared NumTextBox via FormatValue.
            /// </summary>
            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context) {

                var col = (DataGridViewNumTextBoxColumn)this.OwningColumn;
                if (col.ShowAsBlank != null && col.ShowAsBlank(rowIndex, col.Index)) {
                    return "";
                } else {
                    return ((DataGridViewNumTextBoxColumn)this.OwningColumn).FormatValue(value);
                }
            }
            /// <summary>
            /// Style and converters are ignored; empty or non-numeric text parses to 0.
            /// </summary>
            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter) {
                return Parse(formattedValue);
            }

            /// <summary>
            /// Background and grid line are drawn by the helper first, then one text string. The
            /// priority is ShowAsBlank, then DisabledText, then the formatted value; a null value
            /// draws as empty text.
            /// </summary>
            protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
                DataGridViewCellDrawUtil.RefreshBackGround(this, g, cellStyle, cellBounds);
                DataGridViewCellDrawUtil.DrawCellGridLine(this, g, cellStyle, cellBounds);

                var col = (DataGridViewNumTextBoxColumn)this.OwningColumn;
                var showVal = formattedValue;
                if (col.ShowAsBlank != null && col.ShowAsBlank(rowIndex, this.ColumnIndex)) {
                    showVal = "";
                } else {
                    showVal = IsShowAsDisabledText(rowIndex, col) ? col.DisabledText : formattedValue;
                }
                var showText = showVal == null ? "" : showVal.ToString();
                DataGridViewCellDrawUtil.DrawText(this, g, cellStyle, cellBounds, showText);

            }
            /// <summary>
            /// The force delegate alone is enough; otherwise the cell must be both disabled and
            /// allowed disabled text. Any delegate left null counts as false, so a disabled cell
            /// without IsCellEnableDisabledText still shows its number.
            /// </summary>
            private bool IsShowAsDisabledText(int rowIndex, DataGridViewNumTextBoxColumn col) {
                if (col.IsCellForceDisaledText != null && col.IsCellForceDisaledText(rowIndex, this.ColumnIndex)) {
                    return true;
                }
                if (col.IsCellDisabled != null && col.IsCellDisabled(rowIndex, this.ColumnIndex)) {
                    if (col.IsCellEnableDisabledText != null && col.IsCellEnableDisabledText(rowIndex, this.ColumnIndex)) {
                        return true;
                    }
                }
                return false;
            }

        }

        /// <summary>
        /// A null value is read as "0", and when TryParse fails, result is left at 0, so "" and
        /// "abc" both give 0. Parsing uses the current culture.
        /// </summary>
        protected static decimal Parse(object value) {
            decimal result;
            var s = value == null ? "0" : value.ToString();
            decimal.TryParse(s, out result);
            return result;
        }

        private static StringFormat StrFmt {
            get;
            set;
        } = new StringFormat {
            Alignment = StringAlignment.Far,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
        };

        /// <summary>
        /// Each of these delegates takes row index and column index; they are hidden from designer
        /// serialization because delegates cannot be written into designer code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<int, int, bool> IsCellDisabled { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<int, int, bool> IsCellForceDisaledText { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<int, int, bool> IsCellEnableDisabledText { get; set; }

        /// <summary>
        /// 小数桁数。
        /// </summary>
        public virtual int DecimalPlaces {
            get;
            set;
        }

        /// <summary>
        /// When this returns true the cell's formatted value is empty and nothing is painted as its
        /// text.
        /// </summary>
        public virtual Func<int, int, bool> ShowAsBlank { get; set; }

        /// <summary>
        /// The bounds default to the full decimal range and are applied both to the editor and to
        /// the formatting box.
        /// </summary>
        public virtual decimal MaxValue {
            get;
            set;
        } = decimal.MaxValue;

        public virtual decimal MinValue {
            get;
            set;
        } = decimal.MinValue;

        /// <summary>
        /// Text painted instead of the value when IsShowAsDisabledText holds.
        /// </summary>
        public virtual string DisabledText {
            get; set;
        } = "-";

        public virtual string MinusSymble {
            get;
            set;
        } = "-";

        /// <summary>
        /// One box per column, never shown; FormatValue sets it up again on every call, so changes
        /// to the column's settings apply to the next formatted cell.
        /// </summary>
        protected NumTextBox FmtNumBox {
            get;
            set;
        } = new NumTextBox();


        /// <summary>
        /// The NumCell template makes every new cell in this column a NumCell; values are
        /// right-aligned and not wrapped.
        /// </summary>
        public DataGridViewNumTextBoxColumn()
        : base() {
            this.CellTemplate = new NumCell();
            this.DefaultCellStyle = new DataGridViewCellStyle {
                WrapMode = DataGridViewTriState.False,
                Alignment = DataGridViewContentAlignment.MiddleRight,
            };
        }

        /// <summary>
        /// Shared by the editor in InitializeEditingControl and by FmtNumBox in FormatValue, so
        /// both show numbers the same way.
        /// </summary>
        public virtual void ApplyNumStyle(NumTextBox numBox) {
            numBox.Maximum = MaxValue;
            numBox.Minimum = MinValue;
            numBox.MinusSymble = MinusSymble;
            numBox.DecimalPlaces = DecimalPlaces;
        }

        /// <summary>
        /// Returns whatever text NumTextBox shows for the parsed value under this column's bounds,
        /// decimal places and minus symbol.
        /// </summary>
        public virtual string FormatValue(object value) {
            ApplyNumStyle(FmtNumBox);
            FmtNumBox.Value = Parse(value);
            var s = FmtNumBox.Text;
            return s;
        }

        /// <summary>
        /// The bounds, decimal places, delegates, DisabledText and MinusSymble are copied here.
        /// </summary>
        public override object Clone() {
            // base.Clone only copies DataGridViewColumn properties, so the grid's column copies
            // would otherwise lose these settings. Delegates are shared, not duplicated; FmtNumBox
            // is not copied, and the clone gets its own box from its initializer.
            var result = (DataGridViewNumTextBoxColumn)base.Clone();
            result.MaxValue = MaxValue;
            result.MinValue = MinValue;
            result.DecimalPlaces = DecimalPlaces;
            result.MinusSymble = MinusSymble;
            result.DisabledText = DisabledText;
            result.ShowAsBlank = ShowAsBlank;
            result.IsCellDisabled = IsCellDisabled;
            result.IsCellForceDisaledText = IsCellForceDisaledText;
            result.IsCellEnableDisabledText = IsCellEnableDisabledText;
            return result;
        }


    }
}
