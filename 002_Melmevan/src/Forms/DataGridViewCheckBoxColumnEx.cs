/*
 * Provides a checkbox column whose cells hold a bool Value that is toggled by a click or the Space
 * key. Each cell shows that value as a drawn checkbox, as the column's TrueValue or FalseValue
 * text, or as nothing when ShowAsBlank returns true. The column holds those shared settings, and
 * every CheckBoxCellEx reads them through its owning column each time it formats or paints.
 * Toggling goes through SetChecked, which writes Value between BeginEdit and EndEdit on the grid.
 * The editing control is collapsed to zero size and hidden, so the cell's own painting stays
 * visible. ColSortInfo, a column index plus a direction, is the entry type DataGridViewEx keeps
 * for multi-column sorting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// ソートインフォクラス
    /// </summary>
    public class ColSortInfo
    {
        /// <summary>列番号</summary>
        public int Index { get; set; }
        /// <summary>昇順か</summary>
        public bool Asc { get; set; } = true;
    }

    /// <summary>
    /// チェックボックス列のカスタムクラス
    /// </summary>
    public class DataGridViewCheckBoxColumnEx : DataGridViewColumn
    {
        /// <summary>ブランク表示する場合のブランク判定条件式</summary>
        public virtual Func<int, int, bool> ShowAsBlank { get; set; }

        /// <summary>
        /// defaultコンストラクタ
        /// </summary>
        public DataGridViewCheckBoxColumnEx()
        {
            // Every new cell in this column is a CheckBoxCellEx. InvertAll and the cell code cast
            // to that type, so the template must not be replaced by another cell type.
            CellTemplate = new CheckBoxCellEx();
            // Automatic sort mode lets a header click sort the grid by this column.
            SortMode = DataGridViewColumnSortMode.Automatic;
        }

        /// <summary>
        /// The base Clone copies only the base column properties, so ShowAsBlank, FalseValue and
        /// TrueValue are copied here.
        /// </summary>
        public override object Clone()
        {
            var result = (DataGridViewCheckBoxColumnEx)base.Clone();
            result.ShowAsBlank = ShowAsBlank;
            result.FalseValue = FalseValue;
            result.TrueValue = TrueValue;
            return result;
        }

        /// <summary>
        /// TemplateのCellに存在する値
        /// </summary>
        public object FalseValue { get; set; }

        /// <summary>
        /// TemplateのCellに存在する値
        /// </summary>
        public object TrueValue { get; set; }

        /// <summary>
        /// 表示行すべてのチェックをすべて反転
        /// </summary>
        public virtual void InvertAll()
        {
            // An empty grid returns here, because the next step reads row 0.
            if (DataGridView.RowCount == 0)
                return;

            // The first row alone decides the new state for every row. A checked first row makes
            // all rows unchecked, and a false or null first row makes all rows checked. Example:
            // values [true, false, null] give value = false, and all three rows are set to false.
            // A non-bool first value throws on the cast.
            var first = DataGridView.Rows[0].Cells[Index].Value;
            var value = !(first != null && (bool)first);
            // SetChecked skips read-only cells by itself, so those rows keep their value.
            // DataGridViewEx.IsCellEditable is not consulted on this path.
            for (int rowIdx = 0; rowIdx < DataGridView.RowCount; rowIdx++)
            {
                ((CheckBoxCellEx)DataGridView.Rows[rowIdx].Cells[Index]).SetChecked(rowIdx, value);
            }
            // EndEdit closes any edit still open, and Invalidate repaints every row whose value
            // was changed.
            DataGridView.EndEdit();
            DataGridView.Invalidate();
        }

        /// <summary>
        /// チェックボックスコントロールを編集する機能を実装するクラス
        /// </summary>
        public class CheckBoxCellEditingControl : CheckBox, IDataGridViewEditingControl
        {
            //列で使用されているDataGridView。
            public DataGridView EditingControlDataGridView { get; set; }
            //編集コントロールの値。
            //これは、チェックボックスの値の場合に真か偽であることが望ましい。
            public object EditingControlFormattedValue
            {
                // The getter returns the box's Checked state. The setter casts, so a non-bool
                // formatted value throws InvalidCastException.
                get { return this.Checked; }
                set { this.Checked = (bool)value; }
            }
            //編集コントロールが使用されている行。
            public int EditingControlRowIndex { get; set; }
            //編集コントロールの値が変更されたか。常に変更ありとする。
            public bool EditingControlValueChanged { get { return true; } set { } }
            //編集パネル上のカーソル。矢印カーソルとする。
            public Cursor EditingPanelCursor { get { return Cursors.Arrow; } }
            //値変更時に編集コントロールの位置を変更しない。
            public bool RepositionEditingControlOnValueChange { get { return false; } }
            //セルスタイルは適用しない。
            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle cellStyle) { }
            //スペースキーのみ編集コントロールで処理する。
            public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
            {
                // Only Space is claimed by the control. Arrows, Tab and other keys stay with the
                // grid for navigation.
                if (keyData == (Keys.Space))
                    return true;
                else
                    return false;
            }
            //チェック状態を書式設定された値として返す。
            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
            {
                return this.Checked;
            }
            //編集の準備は不要。
            public void PrepareEditingControlForEdit(bool selectAll) { }
            /// <summary>
            /// The control paints only a white rectangle and never draws its own glyph. The
            /// checkbox the user sees is always the one painted by CheckBoxCellEx.Paint.
            /// </summary>
            protected override void OnPaint(PaintEventArgs pevent)
            {
                //コントロール全体を白色で塗りつぶす
                pevent.Graphics.FillRectangle(Brushes.White, ClientRectangle);
            }
        }

        /// <summary>
        /// チェックボックスを操作するクラス
        /// </summary>
        public class CheckBoxCellEx : DataGridViewCell
        {
            /// <summary>
            /// 所属する列
            /// </summary>
            protected DataGridViewCheckBoxColumnEx ColEx => DataGridView.Columns[ColumnIndex] as DataGridViewCheckBoxColumnEx;

            /// <summary>
            /// チェックがつかないときの値
            /// </summary>
            public object FalseValue => ColEx.FalseValue;

            /// <summary>
            /// チェックがつくときの値
            /// </summary>
            public object TrueValue => ColEx.TrueValue;

            /// <summary>
            /// 同名変数の非推奨化対策
            /// マウスで編集されているかどうかを確認するためにセルの値を取得
            /// </summary>
            [Browsable(false),
             EditorBrowsable(EditorBrowsableState.Advanced)]
            public object EditedFormattedValue => FormattedValue;

            ~CheckBoxCellEx()
            {
            }

            /// <summary>
            /// マウスクリックイベントハンドラ
            /// </summary>
            /// <param name="e">イベント引数</param>
            protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
            {
                // When the cell is not editable, the click is ignored completely, including the
                // base handling.
                if (!IsEditable(e.RowIndex))
                    return;

                // The value is flipped before the base call, so CellMouseClick handlers already
                // see the new state.
                InverseChecked(e.RowIndex);
                base.OnMouseClick(e);
            }

            /// <summary>
            /// 編集可能判定
            /// </summary>
            /// <param name="rowIdx">行番号</param>
            /// <returns>編集可能な場合true</returns>
            protected virtual bool IsEditable(int rowIdx)
            {
                // DataGridViewCell.ReadOnly is also true when the row, the column or the grid is
                // read-only.
                if (ReadOnly)
                    return false;

                // Only a DataGridViewEx can veto editing per cell through IsCellEditable. On any
                // other grid, ReadOnly is the only test.
                if (DataGridView is DataGridViewEx
                    && !(DataGridView as DataGridViewEx).IsCellEditable(rowIdx, ColumnIndex))
                    return false;

                return true;
            }

            /// <summary>
            /// キー押下イベントのハンドラ
            /// </summary>
            /// <param name="e">イベント引数</param>
            /// <param name="rowIndex">行番号</param>
            protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
            {
                // Space toggles the cell only when it is editable. Handled stops the grid from
                // processing the key further. On a non-editable cell, Space is swallowed and is
                // not passed to the base either.
                if (e.KeyCode == Keys.Space)
                { // 半角SP押下時（一覧は"全角"となっているが半角SPのようだ...）
                    if (IsEditable(rowIndex))
                    {
                        InverseChecked(rowIndex);
                        e.Handled = true;
                    }
                }
                else
                {
                    base.OnKeyDown(e, rowIndex);
                }
            }

            /// <summary>
            /// チェック状態を反転させる
            /// </summary>
            /// <param name="rowIndex">行番号</param>
            private void InverseChecked(int rowIndex)
            {
                // This tests the cell's own RowIndex, which is negative for a shared or template
                // cell, not the rowIndex parameter that is passed on to SetChecked.
                if (RowIndex < 0) return;
                // Throws if Value is not a bool. A null Value counts as unchecked.
                SetChecked(rowIndex, !(Value != null && (bool)Value));
            }

            /// <summary>
            /// 表示文字列取得
            /// </summary>
            /// <param name="value">値</param>
            /// <param name="rowIndex">行番号</param>
            /// <param name="cellStyle">セルのスタイル</param>
            /// <param name="valueTypeConverter">値の型コンバーター</param>
            /// <param name="formattedValueTypeConverter">表示文字の型コンバーター</param>
            /// <param name="context">コンテキスト</param>
            /// <returns>表示文字列</returns>
            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                // The cast assumes the cell lives in a DataGridViewCheckBoxColumnEx; any other
                // owning column throws here.
                var colEx = (DataGridViewCheckBoxColumnEx)OwningColumn;
                // The order of the tests matters: a blank result wins over the text values. With a
                // TrueValue set, true gives TrueValue and false or null gives FalseValue, which
                // may itself be null. Only when no TrueValue is set does the base formatting run.
                if (colEx.ShowAsBlank != null &&
                    colEx.ShowAsBlank(rowIndex, colEx.Index))
                {
                    // 表示文字をブランクにして返す。
                    return "";
                }
                else if (TrueValue != null)
                {
                    // こちらを通っている..
                    return value != null && (bool)value ? TrueValue : FalseValue;
                }
                else
                {
                    return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
                }
            }

            /// <summary>
            /// 編集用のUIを返す
            /// </summary>
            public override Type EditType => typeof(CheckBoxCellEditingControl);

            /// <summary>
            /// チェック状態を変更する
            /// !!!こちらを通るのはSetValue()とかで逃げているため!!!
            /// </summary>
            /// <param name="rowIndex">行番号</param>
            /// <param name="value">チェック状態</param>
            public virtual void SetChecked_(int rowIndex, bool value)
            {
                // A cell not yet added to a grid has no DataGridView, so nothing is done.
                if (DataGridView == null)
                    return;
                if (ReadOnly || rowIndex < 0)
                    return;
                // This matches SetChecked step for step, except that EndEdit receives the Commit
                // error context.
                DataGridView.BeginEdit(false);
                Value = value;
                DataGridView.EndEdit(DataGridViewDataErrorContexts.Commit);
            }

            /// <summary>
            /// チェック状態を変更する
            /// </summary>
            /// <param name="rowIndex">行番号</param>
            /// <param name="value">チェック状態</param>
            public virtual void SetChecked(int rowIndex, bool value)
            {
                // A detached cell, a read-only cell or a negative row index leaves the value
                // unchanged without any error.
                if (DataGridView == null)
                    return;
                if (ReadOnly || rowIndex < 0)
                    return;
                // Value is written while an edit is open on the current cell, and EndEdit then
                // closes that edit.
                DataGridView.BeginEdit(false);
                Value = value;
                DataGridView.EndEdit();
            }

            /// <summary>
            /// 編集用のオブジェクトのポジションを要求
            /// </summary>
            /// <param name="cellBounds">-</param>
            /// <param name="cellClip">-</param>
            /// <param name="cellStyle">-</param>
            /// <param name="singleVerticalBorderAdded">-</param>
            /// <param name="singleHorizontalBorderAdded">-</param>
            /// <param name="isFirstDisplayedColumn">-</param>
            /// <param name="isFirstDisplayedRow">-</param>
            /// <returns>編集用オブジェクトのポジション</returns>
            public override Rectangle PositionEditingPanel(
                Rectangle cellBounds,
                Rectangle cellClip,
                DataGridViewCellStyle cellStyle,
                bool singleVerticalBorderAdded,
                bool singleHorizontalBorderAdded,
                bool isFirstDisplayedColumn,
                bool isFirstDisplayedRow)
            {
                // The base rectangle is computed first and then collapsed to zero width and
                // height.
                var ret = base.PositionEditingPanel(
                    cellBounds, cellClip, cellStyle,
                    singleVerticalBorderAdded, singleHorizontalBorderAdded,
                    isFirstDisplayedColumn, isFirstDisplayedRow);

                //かんたん見えなくする。
                ret.Width = 0;
                // The zero size and the hidden editing panel keep the editing control from
                // covering the painted cell. Toggling is done by OnMouseClick and OnKeyDown, not
                // by that control.
                ret.Height = 0;
                DataGridView.EditingPanel.Visible = false;
                return ret;
            }

            /// <summary>
            /// 描画メソッド
            /// </summary>
            /// <param name="g">グラフィックスオブジェクト</param>
            /// <param name="clipBounds">範囲</param>
            /// <param name="cellBounds">セル範囲</param>
            /// <param name="rowIndex">行番号</param>
            /// <param name="cellState">セルのステータス</param>
            /// <param name="value">値</param>
            /// <param name="formattedValue">表示値</param>
            /// <param name="errorText">エラー文字列</param>
            /// <param name="cellStyle">セルのスタイル</param>
            /// <param name="advancedBorderStyle">罫線の情報</param>
            /// <param name="paintParts">描画セルを構成しているパーツ</param>
            protected override void Paint(
                Graphics g,
                Rectangle clipBounds,
                Rectangle cellBounds,
                int rowIndex,
                DataGridViewElementStates cellState,
                object value, object formattedValue, string errorText,
                DataGridViewCellStyle cellStyle,
                DataGridViewAdvancedBorderStyle advancedBorderStyle,
                DataGridViewPaintParts paintParts)
            {
                // The background and the grid line are painted first, so the checkbox or text is
                // drawn on top of them.
                DataGridViewCellDrawUtil.RefreshBackGround(this, g, cellStyle, cellBounds);

                // 罫線
                DataGridViewCellDrawUtil.DrawCellGridLine(this, g, cellStyle, cellBounds);

                // チェックボックス
                var colEx = (DataGridViewCheckBoxColumnEx)OwningColumn;
                // When ShowAsBlank returns true, only the background and the grid line remain.
                // This matches the empty text returned by GetFormattedValue.
                if (colEx.ShowAsBlank != null &&
                    colEx.ShowAsBlank(rowIndex, ColumnIndex))
                {
                    // なにもしない
                }
                else if (value != null && (bool)value)
                {
                    // The checked and unchecked branches test different members. A TrueValue of
                    // "Yes" with a null FalseValue shows the text "Yes" when checked and an empty
                    // checkbox glyph when unchecked.
                    if (TrueValue == null)
                    { // TrueValueの指定がなければ従来通り
                        DataGridViewCellDrawUtil.DrawCheckBox(this, g, cellBounds, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
                    }
                    else
                    { // !!! こっちを通る..
                        DataGridViewCellDrawUtil.DrawText(this, g, cellStyle, cellBounds, TrueValue.ToString());
                    }
                }
                else
                {
                    // A null or false value counts as unchecked. FalseValue text replaces the
                    // glyph only when FalseValue is set.
                    if (FalseValue == null)
                    {
                        DataGridViewCellDrawUtil.DrawCheckBox(this, g, cellBounds, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                    }
                    else
                    {
                        DataGridViewCellDrawUtil.DrawText(this, g, cellStyle, cellBounds, FalseValue.ToString());
                    }
                }
            }
        }
    }
}
