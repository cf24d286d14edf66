/*
 * Makes cells of a DataGridViewEx look and act like hyperlinks. When the mouse enters a cell that
 * IsLinkCell accepts, the block of rows and columns reported by the grid's range getters is
 * recorded as hovered, repainted, and the cursor becomes LinkCursor; leaving repaints and clears
 * that block. Before each cell paints, link cells get the normal link color and hovered cells an
 * underlined font in the hover color. Underlined fonts are cached by source font text and size and
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>Grid上のセル内に描かれたテキスト部分がクリックできてURLにリンクする機能を提供する</summary>
    public class DataGridViewCellHyperLink
    {
        /// <summary>リンク色</summary>
        public Color LinkNormalColor { get; set; }
        /// <summary>リンク上のカーソル位置の色</summary>
        public Color LinkHoverColor { get; set; }
        /// <summary>リンク機能の有効有無</summary>
        public bool IsLinkEnabled { get { return IsLinkCell != null; } }
        /// <summary>リンク対象DataGridView</summary>
        protected DataGridViewEx Grid { get; set; }
        /// <summary>カーソルのある行范囲</summary>
        protected int[] HovingRows { get; set; }
        /// <summary>カーソルのある列范囲</summary>
        protected int[] HovingCols { get; set; }

        /// <summary>既定のリンク色を使ってリンク機能を有効にする</summary>
        /// <param name="grid">リンク機能を提供するDataGridView</param>
        public DataGridViewCellHyperLink(DataGridViewEx grid)
            : this(grid, Color.FromArgb(51, 155, 213), Color.Red)
        {
        }
        /// <summary>カーソルがセル外に出た時にセットするカーソル</summary>
        public Cursor NormalCursor { get; set; } = Cursors.Arrow;
        /// <summary>カーソルがリンク上に移動した時にセットするカーソル</summary>
        public Cursor LinkCursor { get; set; } = Cursors.Hand;
        /// <summary>カーソルがコンテンツのあるセルに移動した時にセットするカーソル</summary>
        public Cursor ExistActionCursor { get; set; } = CursorsEx.Instance.BlackArrow;
        /// <summary>リンク機能が提供される行列範囲を判定する機能</summary>
        public Func<int, int, bool> IsLinkCell { get; set; } = (r, c) => false;
        /// <summary>コンテンツが存在するセル行列範囲を判定する機能</summary>
        public Func<int, int, bool> ExistActionCell { get; set; } = (r, c) => false;

        /// <summary>元フォントごとのリンク用フォント</summary>
        protected Dictionary<string, Dictionary<float, Font>> LinkFontDict { get; set; } = new Dictionary<string, Dictionary<float, Font>>();
        /// <summary>指定したリンク色を使ってリンク機能を有効にする</summary>
        /// <param name="grid">リンク機能を提供するDataGridView</param>
        /// <param name="linkNormalColor">正常時リンク色</param>
        /// <param name="linkHoverColor">カーソルフォーカス時リンク色</param>
        public DataGridViewCellHyperLink(DataGridViewEx grid, Color linkNormalColor, Color linkHoverColor)
        {
            this.Grid = grid;
            this.LinkNormalColor = linkNormalColor;
            this.LinkHoverColor = linkHoverColor;
            grid.CellMouseEnter += Grid_CellMouseEnter;
            grid.CellMouseLeave += Grid_CellMouseLeave;
            // All behavior comes from these three grid events; nothing else in the class is called
            // by the grid.
            grid.BeforePaintCell += Grid_BeforePaintCell;
        }

        /// <summary>CellにHyperlink機能が提供されているときはその行列に対して指定の色を設定する</summary>
        void Grid_BeforePaintCell(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (IsLinkCell(e.RowIndex, e.ColumnIndex))
            {
                e.CellStyle.ForeColor = LinkNormalColor;
                e.CellStyle.SelectionForeColor = LinkNormalColor;
            }
            // HovingRows and HovingCols are always set and cleared together, so testing one for
            // null covers both; bounds are inclusive, e.g. rows {2,3} with cols {1,1} mark cells
            // (2,1) and (3,1).
            if (this.HovingRows != null
                && HovingRows[0] <= e.RowIndex && e.RowIndex <= HovingRows[1]
                && HovingCols[0] <= e.ColumnIndex && e.ColumnIndex <= HovingCols[1])
            {
                // Runs after the link-color step, so the hover color overrides the normal one on
                // hovered cells.
                e.CellStyle.Font = GetLinkFont(e);
                e.CellStyle.ForeColor = this.LinkHoverColor;
                e.CellStyle.SelectionForeColor = this.LinkHoverColor;
            }
        }

        /// <summary>セル書式のフォントに下線を付けたリンク用フォントを返す</summary>
        private Font GetLinkFont(DataGridViewCellPaintingEventArgs e)
        {
            return GetLinkFont(e.CellStyle.Font);
        }

        /// <summary>
        /// Two-level cache: the outer key is the source font's ToString text, the inner key its
        /// size, and each entry holds an underlined copy.
        /// </summary>
        public Font GetLinkFont(Font srcFont)
        {
            var size2Font = default(Dictionary<float, Font>);
            string skey = srcFont.ToString();
            if (!LinkFontDict.TryGetValue(skey, out size2Font))
            {
                size2Font = new Dictionary<float, Font>();
                LinkFontDict[skey] = size2Font;
            }

            var linkFont = default(Font);
            if (!size2Font.TryGetValue(srcFont.Size, out linkFont))
            {
                // Keeps the source font's existing style bits and adds Underline, e.g. Bold
                // becomes Bold|Underline.
                linkFont = new Font(srcFont, srcFont.Style | FontStyle.Underline);
                size2Font[srcFont.Size] = linkFont;
            }
            return linkFont;
        }

        void Grid_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Repaints the old hovered block before clearing the ranges, because UpdateCell reads
            // them; with nothing hovered there is nothing to repaint.
            if (this.HovingRows != null)
            {
                this.UpdateCell(e);
                this.HovingRows = null;
                this.HovingCols = null;
            }
        }

        /// <summary>Cursorのある行列を再描画する</summary>
        private void UpdateCell(DataGridViewCellEventArgs e)
        {
            VisitHovingCells((r, c) =>
            {
                // InvalidateCell takes the column first, so the visitor's (row, column) pair is
                // swapped here.
                Grid.InvalidateCell(c, r);
            });
        }

        private void VisitHovingCells(Action<int, int> visitor)
        {
            // Index 0 is the first and index 1 the last row or column, both inclusive.
            for (int r = HovingRows[0]; r <= HovingRows[1]; r++)
            {
                for (int c = HovingCols[0]; c <= HovingCols[1]; c++)
                {
                    visitor(r, c);
                }
            }
        }

        void Grid_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (IsLinkCell(e.RowIndex, e.ColumnIndex))
            {
                // The range getters take column then row; both ranges are set before UpdateCell so
                // the repaint sees the new block.
                this.HovingCols = Grid.DataCellColRangeGetter(e.ColumnIndex, e.RowIndex);
                this.HovingRows = Grid.DataCellRowRangeGetter(e.ColumnIndex, e.RowIndex);
                UpdateCell(e);
                // The cursor is assigned only when it differs, avoiding redundant sets on every
                // cell entered.
                if (Grid.Cursor != LinkCursor) Grid.Cursor = LinkCursor;
            }
            else
            {
                // No repaint is needed here, since leaving the previous link block already
                // invalidated it and cleared the ranges.
                this.HovingRows = null;
                this.HovingCols = null;
                // Priority is link cursor, then the content cursor for cells ExistActionCell
                // accepts, then the normal cursor.
                if (ExistActionCell(e.RowIndex, e.ColumnIndex))
                {
                    if (Grid.Cursor != ExistActionCursor) Grid.Cursor = ExistActionCursor;
                }
                else
                {
                    if (Grid.Cursor != NormalCursor) Grid.Cursor = NormalCursor;
                }
            }
        }
    }
}
