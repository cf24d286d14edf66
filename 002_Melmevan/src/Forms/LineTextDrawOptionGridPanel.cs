/*
 * Shows one grid row per named LineTextDrawOption and lets the user edit its line style, width,
 * colour, font and font size in place. Each RowData wraps the option object given to
 * SetDataValueToForm, and its properties read and write through that object's line and text
 * options. SetFormValueToData copies row options back into the caller's list by position, so it
 * expects the list order used by the last SetDataValueToForm. The grid's edit notifications are
 * raised again as this control's own events.
 */
using Melmevan.Draw2d;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 罫線と文字の描画オプションを一覧で表示・編集するコントロールクラス
    /// </summary>
    public partial class LineTextDrawOptionGridPanel : UserControlEx
    {
        /// <summary>
        /// 行データ
        /// </summary>
        protected class RowData
        {
            /// <summary>種別</summary>
            public string Name { get; set; }
            /// <summary>描画オプション</summary>
            public LineTextDrawOption DrawOpt { get; protected set; }
            /// <summary>線色</summary>
            public virtual Color Color { get { return DrawOpt.LineDrawOption.Color; } set { DrawOpt.LineDrawOption.Color = value; } }
            /// <summary>線幅</summary>
            public virtual float LineWidth { get { return DrawOpt.LineDrawOption.Width; } set { DrawOpt.LineDrawOption.Width = value; } }
            /// <summary>線種</summary>
            public virtual LineStyle LineStyle { get { return DrawOpt.LineDrawOption.Style; } set { DrawOpt.LineDrawOption.Style = value; } }
            /// <summary>フォント属性</summary>
            public virtual FontAttrib FontAttrib { get { return DrawOpt.TextDrawOption.FontAttrib; } set { DrawOpt.TextDrawOption.FontAttrib = value; } }
            /// <summary>フォント属性の表示用サイズ</summary>
            public float FontAttribDispSize { get { return FontAttrib.DisplaySize; } set { FontAttrib.DisplaySize = value; } }

            /// <summary>コンストラクタ</summary>
            /// <param name="name">種別</param>
            /// <param name="drawOpt">描画オプション</param>
            public RowData(string name, LineTextDrawOption drawOpt)
            {
                Name = name;
                // The option is kept by reference, so grid edits reach it directly.
                DrawOpt = drawOpt;
            }
        }

        /// <summary>
        /// 編集中の値変更イベント
        /// </summary>
        public event EventHandler EditingValueChanged;

        /// <summary>
        /// セル編集終了イベント
        /// </summary>
        public event EventHandler CellEndEdit;

        /// <summary>
        /// タイトル設定・参照
        /// </summary>
        public string Title { get { return lblTitle.Text; } set { lblTitle.Text = value; } }

        /// <summary>
        /// 線種列の幅設定・参照
        /// </summary>
        public int LineStyleColWidth { get { return ColLineStyle.Width; } set { ColLineStyle.Width = value; } }

        /// <summary>
        /// スクロールバー表示有無設定・参照
        /// </summary>
        public System.Windows.Forms.ScrollBars ScrollBars { get { return dgvItem.ScrollBars; } set { dgvItem.ScrollBars = value; } }

        /// <summary>
        /// タイトルの表示有無設定・参照
        /// </summary>
        public bool TitleVisible
        {
            get { return lblTitle.Visible; }
            set
            {
                // Showing the title puts the grid under the label; hiding it moves the grid up to
                // the label's top. In both cases the control's height is set to end at the grid
                // bottom plus padding.
                lblTitle.Visible = value;
                if (value)
                {
                    dgvItem.Top = lblTitle.Bottom + dgvItem.Margin.Top;
                    Height = dgvItem.Bottom + Padding.Bottom;
                }
                else
                {
                    dgvItem.Top = lblTitle.Top;
                    Height = dgvItem.Bottom + Padding.Bottom;
                }
            }
        }

        /// <summary>
        /// グリッドの上部の座標設定・参照
        /// </summary>
        public int GridTop { get { return dgvItem.Top; } set { dgvItem.Top = value; } }

        /// <summary>
        /// 描画オプションの一覧グリッド
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataGridViewEx Grid { get { return dgvItem; } }

        /// <summary>
        /// 実データを保持するリスト
        /// </summary>
        private readonly BindingList<RowData> _rowDataes = new BindingList<RowData>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LineTextDrawOptionGridPanel()
        {
            InitializeComponent();

            // Columns bind by property name. The font column and the size column both read the
            // same FontAttrib, one whole and one as its display size.
            ColName.DataPropertyName = nameof(RowData.Name);
            ColLineStyle.DataPropertyName = nameof(RowData.LineStyle);
            ColLineWidth.DataPropertyName = nameof(RowData.LineWidth);
            ColLineColor.DataPropertyName = nameof(RowData.Color);
            // The line style column previews each row with that row's colour and width. Indexes
            // outside the list, such as headers, get black and width 0.
            ColLineStyle.LineColorGetter = rowIdx => rowIdx >= 0 && rowIdx < _rowDataes.Count ? _rowDataes[rowIdx].Color : Color.Black;
            ColLineStyle.LineWidthGetter = rowIdx => rowIdx >= 0 && rowIdx < _rowDataes.Count ? _rowDataes[rowIdx].LineWidth : 0;
            ColFont.DataPropertyName = nameof(RowData.FontAttrib);
            ColFontSize.DataPropertyName = nameof(RowData.FontAttribDispSize);

            // One header row, with the font header spanning the font and size columns.
            var exHeaders = new List<DataGridViewExColHeader>
            {
                new DataGridViewExColHeader() { Text = ColName.HeaderText, RowIdx = 0, RowCount = 1, MinColIdx = ColName.Index, MaxColIdx = ColName.Index },
                new DataGridViewExColHeader() { Text = ColLineStyle.HeaderText, RowIdx = 0, RowCount = 1, MinColIdx = ColLineStyle.Index, MaxColIdx = ColLineStyle.Index },
                new DataGridViewExColHeader() { Text = ColLineWidth.HeaderText, RowIdx = 0, RowCount = 1, MinColIdx = ColLineWidth.Index, MaxColIdx = ColLineWidth.Index },
                new DataGridViewExColHeader() { Text = ColLineColor.HeaderText, RowIdx = 0, RowCount = 1, MinColIdx = ColLineColor.Index, MaxColIdx = ColLineColor.Index },
                new DataGridViewExColHeader() { Text = ColFont.HeaderText, RowIdx = 0, RowCount = 1, MinColIdx = ColFont.Index, MaxColIdx = ColFontSize.Index },
            };
            // Set after InitializeComponent has added the columns, because the setter maps headers
            // to the existing columns.
            dgvItem.ExColHeaders = exHeaders;
            // Fixes the single header row at the designer's header height.
            dgvItem.ExColHeaderHeightDict = new Dictionary<int, int>() { { 0, dgvItem.ColumnHeadersHeight } };

            // Turned off before binding, so only the designer columns are shown.
            dgvItem.AutoGenerateColumns = false;
            dgvItem.DataSource = _rowDataes;

            dgvItem.DefaultCellStyle.ForeColor = Color.Black;
            dgvItem.DefaultCellStyle.BackColor = Color.White;
            dgvItem.DefaultCellStyle.SelectionForeColor = Color.Black;
            dgvItem.DefaultCellStyle.SelectionBackColor = Color.White;

            dgvItem.EditingValueChanged += DgvItem_EditingValueChanged;
            dgvItem.CellEndEdit += DgvItem_CellEndEdit;
        }

        /// <summary>
        /// グリッドのセル編集イベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void DgvItem_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // The whole grid is repainted, so the line style preview picks up colour or width
            // edits from other cells of the row.
            dgvItem.Invalidate();
            CellEndEdit?.Invoke(this, e);
        }

        /// <summary>
        /// グリッドのセル値変更イベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void DgvItem_EditingValueChanged(object sender, EventArgs e)
        {
            EditingValueChanged?.Invoke(this, e);
        }

        /// <summary>
        /// 値の設定(画面表示値⇒サーバ側サービスが受け渡すデータ)
        /// </summary>
        /// <param name="items">各項目設定項目</param>
        public virtual void SetFormValueToData(List<KeyValuePair<string, LineTextDrawOption>> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Matched by index. The items list must not be longer than the current rows.
                items[i].Value.CopyFrom(_rowDataes[i].DrawOpt);
            }
        }

        /// <summary>
        /// 値の設定(サーバ側サービスが受け渡すデータ⇒画面表示値)
        /// </summary>
        /// <param name="items">各項目設定項目</param>
        public virtual void SetDataValueToForm(List<KeyValuePair<string, LineTextDrawOption>> items)
        {
            _rowDataes.Clear();
            // The list is rebuilt, and the BindingList updates the bound grid.
            items.ForEach(i => _rowDataes.Add(new RowData(i.Key, i.Value)));
            int height = dgvItem.CalcHeightToShowAllRows(false);
            // This resizes the parent container, not this control, so the parent fits every row.
            // The control must already have a parent.
            dgvItem.Parent.Height = height + dgvItem.Top + dgvItem.Margin.Bottom + Padding.Bottom;
        }
    }
}
