/*
 * Extends DataGridView with owner-drawn cells, merged data cells, multi-row column headers,
 * multi-column sorting, row reordering (drag and drop, Ctrl+X then Ctrl+V, ExchangeRow), bulk
 * edits of selected rows, keyword highlighting, automatic row heights, and Excel or CSV export.
 * OnCellPainting hands each cell to one of four nested CellDrawer objects, chosen by the signs of
 * the row and column indexes. Merged ranges come from DataCellRowRangeGetter and
 * DataCellColRangeGetter, which return inclusive [first, last] pairs; selection, arrow keys and
 * drawing all use them. Row reordering rewrites the bound DataSource list, not the Rows
 * collection.
 */
#nullable disable
namespace Melmevan.Forms;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using ClosedXML.Excel;
using Melmevan.Events;

public class DataGridViewEx : DataGridView
{
    /// <summary>
    /// Raised only by ExchangeRow, with the two swapped row indexes.
    /// </summary>
    public event EventHandler<TagEventArgs<int[]>> RowExChanged;
    /// <summary>
    /// Both events wrap the drawer call in OnCellPainting. BeforePaintCell sees the style after the
    /// selection-based colouring and can still change it before the cell is drawn.
    /// </summary>
    public event EventHandler<DataGridViewCellPaintingEventArgs>
        BeforePaintCell, AfterCellPainted;
    /// <summary>
    /// Raised by EndChangeRowVisible with the rows that became visible since BeginChangRowVisible.
    /// </summary>
    public event EventHandler<List<DataGridViewRow>> RowExtended;
    /// <summary>
    /// Raised by MoveRows only after the data order actually changed.
    /// </summary>
    public event EventHandler RowOrderChanged;
    /// <summary>
    /// Raised only when NotifyEditingValueChanged is called, never by the grid itself.
    /// </summary>
    public event EventHandler EditingValueChanged;
    /// <summary>
    /// In AdjustNextCurrentCell a handler may change AdjustedRowIndex and AdjustedColumnIndex to
    /// redirect the move. The args raised from AdjustCurrentCellByKeyboardMove hold the old cell
    /// and are not read back.
    /// </summary>
    public event EventHandler<DataGridViewBeforeSetCurrentCellEventArgs> BeforeCurrentCellChanged;

    /// <summary>
    /// Turns on merged-cell behaviour: arrow keys jump over whole ranges, selection spreads to the
    /// full range, and data cells are drawn by DrawMultiCell. SetCellSelected and IsCellSelected
    /// call both range getters without a null check, so the getters must be set before this is
    /// enabled.
    /// </summary>
    public virtual bool AllowMultiDataCell { get; set; } = false;
    public bool RowNumberVisible { get; set; }
    /// <summary>
    /// Decides which selected row's value seeds the editor when several rows were selected at the
    /// start of an edit; see OnEditingControlShowing.
    /// </summary>
    public bool FirstSelectCellAsBase { get; set; }
    /// <summary>
    /// The height of any column header row that has no entry in ExColHeaderHeightDict.
    /// </summary>
    public virtual int HeaderRowHeight { get; set; }
    public ScrollBar VScrollBar => VerticalScrollBar;
    public ScrollBar HScrollBar => HorizontalScrollBar;

    /// <summary>
    /// When null, every cell gets the end ellipsis; see IsCellEndEllipsisEnabled.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Func<int, int, bool> EndEllipsisEnabler { get; set; }
    /// <summary>
    /// The headers are kept in a list of DataGridViewExColHeader, each covering rows RowIdx to
    /// RowIdx+RowCount-1 and columns MinColIdx to MaxColIdx.
    /// </summary>
    private List<DataGridViewExColHeader> exColHeaders;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<DataGridViewExColHeader> ExColHeaders
    {
        get => exColHeaders;
        // Assigning the list rebuilds ColExHeaderDict from the current Columns, so assign it only
        // after the columns exist. Changing the list in place requires a call to
        // UpdateExHeaderRowInfo.
        set { exColHeaders = value; InitExHeaderRowInfo(); }
    }

    /// <summary>
    /// Maps a header row index to its pixel height.
    /// </summary>
    private Dictionary<int, int> exColHeaderHeightDict;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Dictionary<int, int> ExColHeaderHeightDict
    {
        get => exColHeaderHeightDict;
        // Only assigning a new dictionary recalculates ColumnHeadersHeight. Changing entries in
        // place does not, which is why ZoomRowHeight calls UpdateColumnHeadersHeight itself.
        set { exColHeaderHeightDict = value; UpdateColumnHeadersHeight(); }
    }

    /// <summary>
    /// Called as (colIdx, rowIdx) and returns the inclusive [firstRow, lastRow] of the merged range
    /// that contains the cell. The column getter below returns [firstCol, lastCol] in the same way.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public CellRangeGetter DataCellRowRangeGetter { get; set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public CellRangeGetter DataCellColRangeGetter { get; set; }

    public string SortInfo
    {
        get
        {
            // In multi-sort mode the text lists every saved entry in ColSortInfoes order, with the
            // most recent click last. Example: entries for columns "Name" asc and "Date" desc give
            // "Name asc,Date desc".
            if (AllowMultiColSort && ColSortInfoes.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < ColSortInfoes.Count; i++)
                {
                    if (i > 0)
                        sb.Append(",");
                    var column = Columns[ColSortInfoes[i].Index];
                    sb.Append(column.HeaderText).Append(ColSortInfoes[i].Asc ? " asc" : " desc");
                }
                return sb.ToString();
            }
            else
            {
                // Otherwise only the first column that shows a sort glyph is reported, and an
                // empty string means no column shows one.
                for (int i = 0; i < Columns.Count; i++)
                {
                    switch (Columns[i].HeaderCell.SortGlyphDirection)
                    {
                        case SortOrder.None: break;
                        case SortOrder.Ascending:
                            return Columns[i].HeaderText + " asc";
                        case SortOrder.Descending:
                            return Columns[i].HeaderText + " desc";
                    }
                }
                return "";
            }
        }
    }

    /// <summary>
    /// This clears the existing list in place and resets every glyph. ClearColClickInfoes replaces
    /// the list and leaves the glyphs unchanged.
    /// </summary>
    public virtual void ClearSortInfoes()
    {
        ColSortInfoes.Clear();
        for (int i = 0; i < ColumnCount; i++)
        {
            Columns[i].HeaderCell.SortGlyphDirection = SortOrder.None;
        }
    }

    public bool AllowMultiColSort { get; set; }

    public bool AllowSingleClickEdit { get; set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DataGridViewCellHyperLink CellHyperLink { get; set; }

    public bool HideLastRowBottomLine { get; set; }

    /// <summary>
    /// Despite the name, the whole grid is invalidated, not just the row.
    /// </summary>
    public bool AllowInvalidateRowOnCurrentChanged { get; set; }

    /// <summary>
    /// Both pen getters are called as (columnIndex, rowIndex). The drawers change the returned
    /// pen's Width on every call (AdjustGridLineWidth), so a getter that shares one pen sees its
    /// width changed.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Func<int, int, Pen> CellBottomLinePenGetter { get; set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Func<int, int, Pen> CellRightLinePenGetter { get; set; }

    /// <summary>
    /// frozen  index  column   的index
    /// </summary>
    public int FrozenColumnIndex
    {
        // Returns the index of the last column in the frozen leading block, or -1 when column 0 is
        // not frozen; a grid whose columns are all frozen gives its last column.
        get
        {
            // Example: frozen flags [true, true, false] give 1, and [false, ...] gives -1.
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!Columns[i].Frozen)
                {
                    return i - 1;
                }
            }
            return Columns.Count - 1;
        }
    }

    /// <summary>
    /// The index of the deepest column header row: 0 for a single row, 1 when some header ends in
    /// the second row. ExportToExcel starts the data at MaxHeaderRowIdx+1 rows below the header
    /// start.
    /// </summary>
    protected virtual int MaxHeaderRowIdx { get; set; }

    /// <summary>
    /// Maps a column index to the headers that span it, in the order set by
    /// DataGridViewExColHeader.DefSorter.
    /// </summary>
    protected Dictionary<int, List<DataGridViewExColHeader>> ColExHeaderDict { get; set; }

    #region protecteds

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new int FirstDisplayedScrollingRowIndex
    {
        get => base.FirstDisplayedScrollingRowIndex;
        set
        {
            if (RowCount > 0)
            {
                // The value is clamped into [0, RowCount-1], and the call is ignored when there
                // are no rows. Example: with 5 rows, 9 becomes 4 and -3 becomes 0. This lets Sort
                // restore an offset that no longer fits.
                base.FirstDisplayedScrollingRowIndex = Math.Max(0, Math.Min(value, RowCount - 1));
            }
        }
    }

    /// <summary>
    /// 可视的最后行
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int LastVisibleRowIndex
    {
        get
        {
            // Scans from the end. Returns -1 when no row is visible.
            for (int i = RowCount - 1; i >= 0; i--)
            {
                if (Rows[i].Visible)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// 可视的最后列
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int LastVisibleColumnIndex
    {
        get
        {
            // Scans by column index, not by DisplayIndex. Returns -1 when no column is visible.
            for (int i = ColumnCount - 1; i >= 0; i--)
            {
                if (Columns[i].Visible)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Overwritten on every KeyDown before any other key handling.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public KeyEventArgs LastKeyEventArgs { get; set; }

    /// <summary>
    /// Set after Enter (when BeforeCurrentCellChanged has handlers) and after every end of edit.
    /// The next current-cell change that does not come from a mouse click is then routed through
    /// AdjustNextCurrentCell.
    /// </summary>
    protected bool ShouldTryAdjustCurrentCell { get; set; }

    /// <summary>
    /// Each part of the grid is painted by one of these four drawers; see OnCellPainting for how
    /// one is chosen.
    /// </summary>
    protected CellDrawer RowHeaderDrawImpl { get; set; }
    protected CellDrawer LTHeaderDrawImpl { get; set; }
    protected CellDrawer ColHeaderDrawImpl { get; set; }
    protected CellDrawer DataCellDrawImpl { get; set; }
    #endregion

    public DataGridViewEx()
    {
        // UserPaint with double buffering avoids flicker, because most cells are painted by the
        // drawers with e.Handled set.
        SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer
                , true);

        CellHyperLink = new DataGridViewCellHyperLink(this);

        // The initial header height becomes the default height of each extra header row.
        HeaderRowHeight = ColumnHeadersHeight;

        RowHeaderDrawImpl = new RowHeaderDrawer(this);
        LTHeaderDrawImpl = new LTHeaderDrawer(this);
        ColHeaderDrawImpl = new ColHeaderDrawer(this);
        DataCellDrawImpl = new DataCellDrawer(this);

        // These handlers are subscribed once, here. Drag handlers are added later by
        // EnableUserDragRow, and row-height handlers by AllowAutoAdjustRowHeight.
        ColumnAdded += OnGridExColumnAdded;
        KeyDown += DataGridViewEx_KeyDown;
        MouseWheel += DataGridViewEx_MouseWheel;
        CellMouseClick += DataGridViewEx_CellMouseClick;

        CellBottomLinePenGetter = GetDefaultCellLinePen;
        CellRightLinePenGetter = GetDefaultCellLinePen;
    }

    protected Pen _defaultCellLinePen;
    public Pen GetDefaultCellLinePen(int colIdx, int rowIdx)
    {
        // The pen is created from GridColor at the first call and kept, so a later GridColor
        // change does not reach it.
        _defaultCellLinePen ??= new Pen(new SolidBrush(GridColor));
        return _defaultCellLinePen;
    }

    public bool EnableDisabledText { get; set; } = true;

    /// <summary>
    /// Only text, combo and numeric text columns start editing on a single click, on Enter or on
    /// typing. Header indexes (negative) and non-editable cells return false.
    /// </summary>
    public virtual bool IsColumnAutoStartEditable(int rowIdx, int colIdx)
    {
        if (rowIdx < 0 || colIdx < 0)
            return false;
        if (!IsCellEditable(rowIdx, colIdx))
            return false;
        DataGridViewColumn curCol = Columns[colIdx];
        if (curCol is DataGridViewTextBoxExColumn
            || curCol is DataGridViewTextBoxColumn
            || curCol is DataGridViewComboBoxColumn
            || curCol is DataGridViewNumTextBoxColumn)
            return true;
        return false;
    }

    public virtual void MarkKeyword(string keyword, Color keywordBgColor)
    {
        // Equal keywords, or both null or empty, change nothing. The keyword is only stored here
        // and drawn during the next paint; this method does not invalidate the grid.
        if (Keyword == keyword || string.IsNullOrEmpty(Keyword) && string.IsNullOrEmpty(keyword))
            return;
        Keyword = keyword;
        KeywordBgColor = keywordBgColor;
    }

    public void NotifyEditingValueChanged(object sender)
    {
        // Nothing in the grid raises this event; callers invoke NotifyEditingValueChanged to
        // forward a change from an editing control.
        EditingValueChanged?.Invoke(sender, EventArgs.Empty);
    }

    void DataGridViewEx_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        // With AllowSingleClickEdit, one click on a text, combo or numeric cell opens the editor
        // with its text selected.
        if (AllowSingleClickEdit && IsColumnAutoStartEditable(e.RowIndex, e.ColumnIndex))
            BeginEdit(true);
    }

    protected override void OnCurrentCellChanged(EventArgs e)
    {
        base.OnCurrentCellChanged(e);
        // Used when cell appearance depends on the current cell, for example row highlighting.
        if (AllowInvalidateRowOnCurrentChanged)
            Invalidate();
    }

    #region rows drag/drop
    /// <summary>
    /// The dragEventHdlAdded flag keeps the handlers from being added twice. Removing handlers that
    /// were never added has no effect. AllowDrop doubles as the switch that OnMouseDown and
    /// OnCellMouseClick test for Ctrl+drag.
    /// </summary>
    public void EnableUserDragRow(bool enabled)
    {
        if (enabled)
        {
            if (!dragEventHdlAdded)
            {
                MouseMove += DataGridViewEx_MouseMove;
                DragOver += DataGridViewEx_DragOver;
                DragDrop += DataGridViewEx_DragDrop;
            }
        }
        else
        {
            MouseMove -= DataGridViewEx_MouseMove;
            DragOver -= DataGridViewEx_DragOver;
            DragDrop -= DataGridViewEx_DragDrop;
        }
        AllowDrop = enabled;
        dragEventHdlAdded = enabled;
    }

    private void DataGridViewEx_DragDrop(object sender, DragEventArgs e)
    {
        // Only Move drops from DataGridViewEx_DragOver are accepted.
        if (e.Effect != DragDropEffects.Move)
            return;
        var dstPos = PointToClient(new Point(e.X, e.Y));
        // The drop point arrives in screen coordinates and is converted before the hit test.
        var ht = HitTest(dstPos.X, dstPos.Y);
        if (ht == null)
            return;
        // A drop outside the data rows gives -1, which MoveRows rejects.
        int dstIdx = ht.RowIndex;
        if (DraggingRows.Count > 0)
        {
            // The dragged rows are placed just before the row they were dropped on; see MoveRows.
            MoveRows(DraggingRows, dstIdx);
            DraggingRows.Clear();
        }
        if (SelectedRowsOnCellMouseDown.Count > 0)
        {
            SelectedRowsOnCellMouseDown.Clear();
        }
    }

    private void DataGridViewEx_DragOver(object sender, DragEventArgs e)
    {
        // Only a drag that this grid started (DraggingRows is not empty) is shown as a move.
        // Anything else gets None.
        if (DraggingRows.Count > 0)
        {
            e.Effect = DragDropEffects.Move;
        }
        else
        {
            e.Effect = DragDropEffects.None;
        }
    }

    private bool dragEventHdlAdded;

    private void DataGridViewEx_MouseMove(object sender, MouseEventArgs e)
    {
        // A drag starts only with the left button down, rows recorded by PrepareDragMove and no
        // drag already running.
        bool hasSelected = SelectedRowsOnCellMouseDown.Count > 0;
        bool dragging = DraggingRows.Count > 0;
        bool mouseLeftDown = (e.Button & MouseButtons.Left) != 0;
        if (mouseLeftDown && hasSelected && !dragging)
        {
            DraggingRows.AddRange(SelectedRowsOnCellMouseDown);
            var ht = HitTest(e.X, e.Y);
            // The row under the pointer joins the drag even when it was not selected, and it is
            // selected to show that.
            if (ht != null && ht.RowIndex >= 0 && !DraggingRows.Contains(ht.RowIndex))
            {
                DraggingRows.Add(ht.RowIndex);
                Rows[ht.RowIndex].Selected = true;
            }
            DraggingRows.Sort();
            // DoDragDrop blocks until the drop or cancel. DataGridViewEx_DragDrop clears
            // DraggingRows while this call is still running.
            DoDragDrop(DraggingRows, DragDropEffects.Move);
        }
        else if (((!mouseLeftDown) || (!hasSelected)) && dragging)
        {
            // Releasing the button or losing the recorded rows ends a drag that is still marked as
            // running.
            DraggingRows.Clear();
        }
    }

    #region mouse click

    protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
    {
        // OnMouseDown skips the base when Ctrl is held on a drag-enabled grid, so the cell
        // mouse-down processing is run here, on click, before the click itself.
        if (AllowDrop && ((ModifierKeys & Keys.Control) != 0))
        {
            base.OnCellMouseDown(e);
        }
        base.OnCellMouseClick(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Ctrl+press on a drag-enabled grid keeps the current selection and only records it for a
        // drag.
        if (AllowDrop && ((ModifierKeys & Keys.Control) != 0))
        {
            PrepareDragMove(e);
        }
        else
        {
            base.OnMouseDown(e);
        }
    }

    /// <summary>
    /// Replaced by the list from PrepareDragMove on each Ctrl+press. DraggingRows holds the rows of
    /// the running drag in ascending order.
    /// </summary>
    protected List<int> SelectedRowsOnCellMouseDown { get; set; } = new List<int>();
    protected List<int> DraggingRows { get; set; } = new List<int>();

    protected virtual void PrepareDragMove(MouseEventArgs e)
    {
        // A stale drag list from an earlier press is dropped first.
        if (DraggingRows.Count > 0)
        {
            DraggingRows.Clear();
        }
        var ht = HitTest(e.X, e.Y);
        if (ht == null || ht.RowIndex < 0)
        {
            return;
        }
        // The rows that have at least one selected cell, in ascending order.
        var selRows = GetSelectedRows(true);
        // Pressing on a row outside the selection forgets the recorded rows, so the mouse move
        // starts no drag.
        if (!selRows.Contains(ht.RowIndex))
        {
            SelectedRowsOnCellMouseDown?.Clear();
            return;
        }
        SelectedRowsOnCellMouseDown = selRows;
    }
    #endregion

    protected virtual void DataGridViewEx_MouseWheel(object sender, MouseEventArgs e)
    {
        // Shift+wheel scrolls horizontally. It returns early when EnableShiftMouseWheel is off or
        // the horizontal bar is hidden.
        if ((ModifierKeys & Keys.Shift) != 0)
        {
            if (!EnableShiftMouseWheel)
                return;
            if (!HScrollBar.Visible)
                return;
            // The new offset is the bar value plus the wheel delta, clamped to the bar's range.
            // Example: value 200 and delta -120 give 80, and value 50 and delta -120 give the
            // minimum.
            var offset = Math.Min(HScrollBar.Maximum, Math.Max(HScrollBar.Minimum, HScrollBar.Value + e.Delta));
            HorizontalScrollingOffset = offset;
            PerformLayout();
        }
    }
    #endregion

    /// <summary>
    /// DataSource must be a BindingList&lt;T&gt; of the same T. Out-of-range indexes return without
    /// any change.
    /// </summary>
    public virtual void ExchangeRow<T>(int row1, int row2)
    {
        if (row1 < 0 || row2 < 0 || row1 >= RowCount || row2 >= RowCount)
            return;
        DataGridViewCell curCell = CurrentCell;

        var datasource = (DataSource as BindingList<T>);
        // The items are swapped through the list indexer, so each assignment reaches the bound
        // rows through the list's change events.
        T tmp = datasource[row2];
        datasource[row2] = datasource[row1];
        datasource[row1] = tmp;
        datasource.RaiseListChangedEvents = true;

        // 保留单元格选择
        if (SelectedCells.Count > 0)
        {
            // Only the first selected cell's column has its selection swapped between the two
            // rows.
            int colIdx = SelectedCells[0].ColumnIndex;
            bool tmpSel = Rows[row2].Cells[colIdx].Selected;
            Rows[row2].Cells[colIdx].Selected = Rows[row1].Cells[colIdx].Selected;
            Rows[row1].Cells[colIdx].Selected = tmpSel;
        }

        // 保留当前单元格选择
        if (curCell != null)
        {
            // The current cell follows its item to the other row, in the same column.
            if (curCell.RowIndex == row1)
            {
                CurrentCell = Rows[row2].Cells[curCell.ColumnIndex];
            }
            else if (curCell.RowIndex == row2)
            {
                CurrentCell = Rows[row1].Cells[curCell.ColumnIndex];
            }
        }

        RowExChanged?.Invoke(this, new TagEventArgs<int[]>(new int[] { row1, row2 }));
    }

    /// <summary>
    /// Order of steps: record the key, let a merged-cell arrow move run (it may change CurrentCell
    /// and set Handled), then handle the special keys.
    /// </summary>
    private void DataGridViewEx_KeyDown(object sender, KeyEventArgs e)
    {
        LastKeyEventArgs = e;
        if (AllowMultiDataCell)
            AdjustCurrentCellByKeyboardMove(e);
        if (CurrentCell == null)
            return;
        switch (e.KeyCode)
        {
            case Keys.Enter:
                // Enter opens the editor when allowed. Otherwise, if a BeforeCurrentCellChanged
                // handler exists, it arms ShouldTryAdjustCurrentCell so the resulting move goes
                // through that handler.
                if (AllowEditOnEnter && IsColumnAutoStartEditable(CurrentCell.RowIndex, CurrentCell.ColumnIndex))
                {
                    BeginEdit(true);
                    e.Handled = true;
                    return;
                }
                if (BeforeCurrentCellChanged != null)
                {
                    ShouldTryAdjustCurrentCell = true;
                    return;
                }
                break;
            case Keys.X:
                // Setting InCutMode takes a snapshot of the selected row ranges. The key is marked
                // handled and the grid repainted only when something was cut.
                if (e.Control && !IsCurrentCellInEditMode && AllowRowCut)
                {
                    InCutMode = true;
                    if (CutRowRanges.Count > 0)
                    {
                        e.Handled = true;
                        Invalidate();
                        return;
                    }
                }
                break;
            case Keys.V:
                // Ctrl+V moves the cut rows to just before the current row. Cut mode ends only
                // when MoveRows succeeds; pasting onto a row inside the cut leaves cut mode on.
                if (e.Control && !IsCurrentCellInEditMode && CutRowRanges.Count > 0
                    && CurrentCell != null && CurrentCell.RowIndex >= 0
                    && MoveRows(CutRowRanges, CurrentCell.RowIndex))
                {
                    InCutMode = false;
                    e.Handled = true;
                    Invalidate();
                    return;
                }
                break;
            case Keys.Escape:
                // Escape leaves cut mode and repaints to remove the dashed borders. Without cut
                // mode, the key goes to the normal handling.
                if (InCutMode)
                {
                    InCutMode = false;
                    e.Handled = true;
                    Invalidate();
                    return;
                }
                break;
            default:
                // Only keys from D0 up start typing into a cell; the first typed character replaces
                // the cell value before the editor opens, and a failed assignment is ignored.
                if (!e.Control && e.KeyCode >= Keys.D0
                    && IsColumnAutoStartEditable(CurrentCell.RowIndex, CurrentCell.ColumnIndex))
                {
                    string chars = Util.GetCharsFromKeys(e.KeyCode, e.Shift);
                    if (!string.IsNullOrEmpty(chars) && !chars.StartsWith("\\u"))
                    {
                        try
                        {
                            CurrentCell.Value = chars;
                            BeginEdit(false);
                            e.Handled = true;
                        }
                        catch { }
                    }
                }
                break;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Func<int, int, bool> ShouldCheckKeyword { get; set; } = (rowIdx, colIdx) => false;

    public string Keyword { get; set; }

    public Color KeywordBgColor { get; set; }

    public bool KeywordCaseSensitive { get; set; }

    public bool AllowRowCut { get; set; }

    /// <summary>
    /// Setting true takes a new snapshot of the selected row ranges each time, even if cut mode was
    /// already on. OnCellBeginEdit sets it false.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool InCutMode
    {
        get => _inCutMode;
        set
        {
            _inCutMode = value;
            if (value)
            {
                _cutRowRanges = GetSelectedRowRange();
            }
            else
            {
                // Leaving cut mode clears the list in place, while entering it replaces the list.
                // A list obtained earlier from CutRowRanges is therefore emptied when cut mode
                // ends.
                _cutRowRanges.Clear();
            }
        }
    }

    /// <summary>
    /// Inclusive [first, last] row ranges in ascending order, as built by GetSelectedRowRange.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<int[]> CutRowRanges => _cutRowRanges;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Pen CutBorderPen { get; set; } = new Pen(Brushes.Blue, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };

    protected List<int[]> _cutRowRanges = new List<int[]>();
    protected bool _inCutMode;
    /// <summary>
    /// When true, OnCellEndEdit copies the edited value to the other rows selected at the start of
    /// the edit.
    /// </summary>
    public bool AllowMultiCellEdited { get; set; } = true;
    public bool EnableShiftMouseWheel { get; set; } = true;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<ColSortInfo> ColSortInfoes { get; set; } = new List<ColSortInfo>();

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual Func<int, int, Color> NormalColorGetter { get; set; } = (rowIdx, colIdx) => Color.Black;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual Func<int, int, Color> NormalBgColorGetter { get; set; } = (rowIdx, colIdx) => Color.White;

    /// <summary>
    /// Combined with a cell's background through Util.AndColor for unselected cells in rows that
    /// contain a selected cell.
    /// </summary>
    public Color SelectedRowColor = Color.FromArgb(202, 248, 251);

    public bool AllowSelectionBackgroundColor { get; set; } = true;

    public bool AllowEditOnEnter { get; set; } = true;

    /// <summary>
    /// Expands inclusive ranges into single row indexes. Example: [[2,4],[7,7]] gives [2,3,4,7].
    /// </summary>
    public virtual bool MoveRows(List<int[]> rowRngs, int insertIdx)
    {
        List<int> rows = new List<int>();
        foreach (var rng in rowRngs)
        {
            for (int i = rng[0]; i < rng[1]; i++)
            {
                rows.Add(i);
            }
            rows.Add(rng[1]);
        }
        return MoveRows(rows, insertIdx);
    }

    /// <summary>
    /// Rebuilds the order as: unmoved items before dstRowIdx, then the moved items in ascending
    /// order, then unmoved items from dstRowIdx on. Example with items A to F, moving rows [1,2] to
    /// 4 gives A D B C E F. The moved items then sit at indexes 2 and 3.
    /// </summary>
    public virtual bool MoveRows(List<int> curRowIndexes, int dstRowIdx)
    {
        // An empty list, a target of -1, or a target inside the moved set is refused. The list is
        // sorted later, so the caller's list is reordered as a side effect.
        if (curRowIndexes.Count == 0 || dstRowIdx == -1 || curRowIndexes.Contains(dstRowIdx))
            return false;

        // DataSource must implement IList; the new order is written back through its indexer.
        var data = DataSource as System.Collections.IList;
        var tmpLst = new List<object>();
        var movedRowIdxInTmpLst = new List<int>();
        for (int i = 0; i < dstRowIdx; i++)
        {
            if (curRowIndexes.Contains(i))
                continue;
            tmpLst.Add(data[i]);
        }

        curRowIndexes.Sort();
        foreach (int curIdx in curRowIndexes)
        {
            movedRowIdxInTmpLst.Add(tmpLst.Count);
            tmpLst.Add(data[curIdx]);
        }

        for (int i = dstRowIdx; i < data.Count; i++)
        {
            if (curRowIndexes.Contains(i))
                continue;
            tmpLst.Add(data[i]);
        }

        bool changed = false;
        for (int i = 0; i < data.Count; i++)
        {
            // Only slots whose object reference differs are written, and layout is suspended at
            // the first such write.
            if (data[i] != tmpLst[i])
            {
                if (!changed)
                {
                    SuspendLayout();
                    changed = true;
                }
                data[i] = tmpLst[i];
            }
        }
        // If nothing changed, it returns false with no layout suspension, selection change or
        // event.
        if (!changed)
            return false;

        // The current cell moves to the first moved item, keeping its column. CurrentCell must not
        // be null here.
        CurrentCell = Rows[movedRowIdxInTmpLst[0]].Cells[CurrentCell.ColumnIndex];
        for (int i = 0; i < Rows.Count; i++)
        {
            // Afterwards exactly the moved rows are selected.
            Rows[i].Selected = movedRowIdxInTmpLst.Contains(i);
        }
        ResumeLayout();

        RowOrderChanged?.Invoke(this, EventArgs.Empty);
        return true;
    }

    protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
    {
        // An edit ended by Escape, or a grid with AllowMultiCellEdited off, leaves the other
        // selected rows unchanged.
        if (!EscPressed && AllowMultiCellEdited)
            ApplyEditResultToSelectedCells(e);
        base.OnCellEndEdit(e);
        // Arms the current-cell adjustment so the move that follows an edit (such as Enter) can be
        // redirected by BeforeCurrentCellChanged.
        ShouldTryAdjustCurrentCell = true;
        Invalidate(true);
    }

    /// <summary>
    /// Mouse clicks are never redirected and they clear the flag. Keyboard and code moves made
    /// while the flag is set go through AdjustNextCurrentCell. rlt stays false if the lambda does
    /// not reach its assignment.
    /// </summary>
    protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
    {
        bool rlt = false;
        Util.TryTo(() => {
            if (ShouldTryAdjustCurrentCell && !throughMouseClick)
                rlt = AdjustNextCurrentCell(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
            else
            {
                ShouldTryAdjustCurrentCell = false;
                rlt = base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
            }
        });
        return rlt;
    }

    protected virtual bool AdjustNextCurrentCell(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
    {
        // Without a handler, the move proceeds unchanged and the flag is not cleared. It stays
        // armed until a mouse click or a move while a handler exists.
        if (BeforeCurrentCellChanged == null)
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);

        ShouldTryAdjustCurrentCell = false;
        // Handlers may change AdjustedRowIndex and AdjustedColumnIndex. The whole merged range
        // around the adjusted cell is selected before the move, which needs both range getters.
        var e = new DataGridViewBeforeSetCurrentCellEventArgs(rowIndex, columnIndex, false);
        BeforeCurrentCellChanged?.Invoke(this, e);
        SetCellSelected(e.AdjustedColumnIndex, e.AdjustedRowIndex, true);
        return base.SetCurrentCellAddressCore(e.AdjustedColumnIndex, e.AdjustedRowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
    }

    protected virtual void AdjustCurrentCellByKeyboardMove(KeyEventArgs e)
    {
        // Runs only with both range getters set. Otherwise the grid's normal arrow handling
        // applies.
        if (CurrentCell == null || DataCellRowRangeGetter == null || DataCellColRangeGetter == null)
            return;
        int preColIdx = CurrentCell.ColumnIndex, preRowIdx = CurrentCell.RowIndex;
        int curColIdx = CurrentCell.ColumnIndex, curRowIdx = CurrentCell.RowIndex;
        int[] curRowRng = DataCellRowRangeGetter.Invoke(CurrentCell.ColumnIndex, CurrentCell.RowIndex);
        int[] curColRng = DataCellColRangeGetter.Invoke(CurrentCell.ColumnIndex, CurrentCell.RowIndex);
        // The pre* indexes are the current cell's own, so this check passes whenever the getters
        // return a range that contains the cell.
        bool isPreCellInSameRng = IsPreCellInSameRng(preColIdx, preRowIdx, curRowRng, curColRng);
        switch (e.KeyCode)
        {
            case Keys.Up:
                if (!isPreCellInSameRng)
                    return;
                // Up searches upward from the row above the range start for a visible cell in the
                // current column, and stays put if none is found. Example: range rows [3,5] with
                // row 2 hidden moves to row 1.
                for (int ni = curRowRng[0] - 1; ni >= 0; ni--)
                {
                    if (Rows[ni].Cells[curColIdx].Visible)
                    {
                        curRowIdx = ni;
                        break;
                    }
                }
                break;
            case Keys.Down:
                if (!isPreCellInSameRng)
                    return;
                // Down does the same, starting below the range end.
                for (int ni = curRowRng[1] + 1; ni < Rows.Count; ni++)
                {
                    if (Rows[ni].Cells[curColIdx].Visible)
                    {
                        curRowIdx = ni;
                        break;
                    }
                }
                break;
            case Keys.Left:
                if (!isPreCellInSameRng)
                    return;
                // Left and Right search the current row in the same way, past the range's first or
                // last column.
                for (int ni = curColRng[0] - 1; ni >= 0; ni--)
                {
                    if (Rows[curRowIdx].Cells[ni].Visible)
                    {
                        curColIdx = ni;
                        break;
                    }
                }

                break;
            case Keys.Right:
                if (!isPreCellInSameRng)
                    return;
                for (int ni = curColRng[1] + 1; ni < Columns.Count; ni++)
                {
                    if (Rows[curRowIdx].Cells[ni].Visible)
                    {
                        curColIdx = ni;
                        break;
                    }
                }

                break;
            default:
                // Keys other than the four arrows return without setting Handled.
                return;
        }

        if (curColIdx != CurrentCell.ColumnIndex || curRowIdx != CurrentCell.RowIndex)
        {
            // The event carries the old cell's address and is only a notification. The CurrentCell
            // assignment then passes through SetCurrentCellAddressCore.
            BeforeCurrentCellChanged?.Invoke(this, new DataGridViewBeforeSetCurrentCellEventArgs(CurrentCell.RowIndex, CurrentCell.ColumnIndex, false));
            CurrentCell = Rows[curRowIdx].Cells[curColIdx];
        }
        // Handled is set for all four arrows, even when no cell beyond the range was found.
        e.Handled = true;
    }

    private static bool IsPreCellInSameRng(int preColIdx, int preRowIdx, int[] rowRng, int[] colRng)
    {
        // All bounds are inclusive: row 5 lies inside [3,5].
        return preRowIdx >= rowRng[0] && preRowIdx <= rowRng[1] && preColIdx >= colRng[0] && preColIdx <= colRng[1];
    }

    protected override void OnCellStateChanged(DataGridViewCellStateChangedEventArgs e)
    {
        // Any state change of a data cell in merged mode spreads that cell's Selected value over
        // its whole range. SettingCellSelected stops the recursion, because SetCellSelected's own
        // changes raise this event again.
        if (!SettingCellSelected && AllowMultiDataCell && e.Cell.RowIndex >= 0)
        {
            var curCell = Rows[e.Cell.RowIndex].Cells[e.Cell.ColumnIndex];
            var selected = curCell.Selected;
            SetCellSelected(e.Cell.ColumnIndex, e.Cell.RowIndex, selected);
        }
        base.OnCellStateChanged(e);
    }

    protected bool SettingCellSelected { get; set; }

    /// <summary>
    /// Clicking the column of the last entry flips its direction and keeps it last. Any other
    /// column drops its older entries and is appended as ascending. Example: [A asc, B asc], click
    /// B gives [A asc, B desc], then click A gives [B desc, A asc].
    /// </summary>
    public virtual void SaveColClickInfoes(int columnIndex)
    {
        if (ColSortInfoes.Count > 0)
        {
            var lastInfo = ColSortInfoes[ColSortInfoes.Count - 1];
            if (lastInfo.Index == columnIndex)
            {
                ColSortInfoes.RemoveAt(ColSortInfoes.Count - 1);
                if (lastInfo.Asc)
                {
                    lastInfo.Asc = false;
                }
                else
                {
                    lastInfo.Asc = true;
                }
                ColSortInfoes.Add(lastInfo);
                return;
            }
        }
        for (int i = 0; i < ColSortInfoes.Count; i++)
        {
            if (ColSortInfoes[i].Index == columnIndex)
            {
                ColSortInfoes.RemoveAt(i);
            }
        }
        var colSortInfo = new ColSortInfo();
        colSortInfo.Index = columnIndex;
        colSortInfo.Asc = true;
        ColSortInfoes.Add(colSortInfo);
    }

    public void ClearColClickInfoes()
    {
        // Replaces the list instead of clearing it. Glyphs are not reset; see ClearSortInfoes.
        ColSortInfoes = new List<ColSortInfo>();
    }

    public virtual void SetCellSelected(int colIdx, int rowIdx, bool selected)
    {
        // While the flag is set, OnCellStateChanged ignores the changes made here.
        SettingCellSelected = true;
        int[] rowRng = DataCellRowRangeGetter.Invoke(colIdx, rowIdx);
        int[] colRng = DataCellColRangeGetter.Invoke(colIdx, rowIdx);
        for (int i = rowRng[0]; i <= rowRng[1]; i++)
        {
            // Rows and columns past the grid's counts end the loops, so an oversized range is cut
            // off.
            if (i >= Rows.Count)
                break;
            for (int j = colRng[0]; j <= colRng[1]; j++)
            {
                if (j >= Columns.Count)
                    break;
                var curCell = Rows[i].Cells[j];
                // Cells already in the target state are not assigned, so they raise no state
                // change.
                if (curCell.Selected != selected)
                    curCell.Selected = selected;
            }
        }
        SettingCellSelected = false;
        Invalidate();
    }

    /// <summary>
    /// Tells whether cell lies inside the merged range of (colIdx, rowIdx). A null cell gives
    /// false.
    /// </summary>
    public virtual bool IsSameRange(int colIdx, int rowIdx, DataGridViewCell cell)
    {
        if (cell == null)
            return false;
        int[] rowRng = DataCellRowRangeGetter.Invoke(colIdx, rowIdx);
        if (rowRng[0] > cell.RowIndex)
            return false;
        if (rowRng[1] < cell.RowIndex)
            return false;
        int[] colRng = DataCellColRangeGetter.Invoke(colIdx, rowIdx);
        if (colRng[0] > cell.ColumnIndex)
            return false;
        if (colRng[1] < cell.ColumnIndex)
            return false;
        return true;
    }

    public virtual void SetRowVisisble(int rowIdx, bool visible)
    {
        // The current cell is released first, so the row does not change visibility while it holds
        // the current cell.
        if (CurrentCell != null && CurrentCell.RowIndex == rowIdx)
        {
            CurrentCell = null;
        }
        if (rowIdx < 0 || rowIdx >= RowCount)
        {
            return;
        }
        Rows[rowIdx].Visible = visible;
    }

    public static StringFormat ConvertContentAling2StrFmt(DataGridViewContentAlignment alignment)
    {
        // Built once for every alignment value, including NotSet, and shared by all grids. Callers
        // get the cached StringFormat, not a copy.
        if (align2StrFmtDict == null)
        {
            align2StrFmtDict = new Dictionary<DataGridViewContentAlignment, StringFormat>();
            foreach (DataGridViewContentAlignment i in Enum.GetValues(typeof(DataGridViewContentAlignment)))
            {
                var strs = Cnv2VHAlignmen(i);
                align2StrFmtDict[i] = new StringFormat() { Alignment = strs[1], LineAlignment = strs[0] };
            }
        }
        if (align2StrFmtDict.ContainsKey(alignment))
            return align2StrFmtDict[alignment];
        // Reached only for values outside the enum. NotSet is in the cache and maps to middle-left
        // through the default of Cnv2VHAlignmen.
        return new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
    }


    private static StringAlignment[] Cnv2VHAlignmen(DataGridViewContentAlignment contentAlignment)
    {
        // The result is [vertical (LineAlignment), horizontal (Alignment)]. Example: BottomRight
        // gives [Far, Far], and any unlisted value gives [Center, Near].
        StringAlignment[] rlt = new StringAlignment[]
        {
            StringAlignment.Center,
            StringAlignment.Near
        };
        switch (contentAlignment)
        {
            case DataGridViewContentAlignment.BottomCenter:
                rlt[0] = StringAlignment.Far;
                rlt[1] = StringAlignment.Center;
                break;
            case DataGridViewContentAlignment.BottomLeft:
                rlt[0] = StringAlignment.Far;
                rlt[1] = StringAlignment.Near;
                break;
            case DataGridViewContentAlignment.BottomRight:
                rlt[0] = StringAlignment.Far;
                rlt[1] = StringAlignment.Far;
                break;
            case DataGridViewContentAlignment.MiddleCenter:
                rlt[0] = StringAlignment.Center;
                rlt[1] = StringAlignment.Center;
                break;
            case DataGridViewContentAlignment.MiddleLeft:
                rlt[0] = StringAlignment.Center;
                rlt[1] = StringAlignment.Near;
                break;
            case DataGridViewContentAlignment.MiddleRight:
                rlt[0] = StringAlignment.Center;
                rlt[1] = StringAlignment.Far;
                break;
            case DataGridViewContentAlignment.TopCenter:
                rlt[0] = StringAlignment.Near;
                rlt[1] = StringAlignment.Center;
                break;
            case DataGridViewContentAlignment.TopLeft:
                rlt[0] = StringAlignment.Near;
                rlt[1] = StringAlignment.Near;
                break;
            case DataGridViewContentAlignment.TopRight:
                rlt[0] = StringAlignment.Near;
                rlt[1] = StringAlignment.Far;
                break;
        }
        return rlt;
    }

    public static TextFormatFlags ConvertContentAling2TextFormatFlags(DataGridViewContentAlignment alignment)
    {
        // Top and Left are the zero flags, so TopLeft and every unlisted value give Default.
        switch (alignment)
        {
            case DataGridViewContentAlignment.BottomCenter:
                return TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
            case DataGridViewContentAlignment.BottomLeft:
                return TextFormatFlags.Bottom;
            case DataGridViewContentAlignment.BottomRight:
                return TextFormatFlags.Bottom | TextFormatFlags.Right;
            case DataGridViewContentAlignment.MiddleCenter:
                return TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
            case DataGridViewContentAlignment.MiddleLeft:
                return TextFormatFlags.VerticalCenter;
            case DataGridViewContentAlignment.MiddleRight:
                return TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
            case DataGridViewContentAlignment.TopCenter:
                return TextFormatFlags.HorizontalCenter;
            case DataGridViewContentAlignment.TopLeft:
                return TextFormatFlags.Default;
            case DataGridViewContentAlignment.TopRight:
                return TextFormatFlags.Right;
            default:
                return TextFormatFlags.Default;
        }
    }

    public virtual bool IsCellSelected(int rowIdx, int colIdx)
    {
        // In merged mode, a cell counts as selected when any cell of its range is selected.
        // Headers (row < 0) and non-merged grids scan SelectedCells.
        if (AllowMultiDataCell && rowIdx >= 0)
        {
            int[] rowRng = DataCellRowRangeGetter.Invoke(colIdx, rowIdx);
            int[] colRng = DataCellColRangeGetter.Invoke(colIdx, rowIdx);
            return IsCellSelected(rowRng, colRng);
        }
        else
        {
            var arr = SelectedCells;
            foreach (DataGridViewCell cell in arr)
            {
                if (cell.RowIndex == rowIdx && cell.ColumnIndex == colIdx)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public virtual bool IsCellSelected(int[] rowRng, int[] colRng)
    {
        var arr = SelectedCells;
        foreach (DataGridViewCell cell in arr)
        {
            if (cell.RowIndex >= rowRng[0] && cell.RowIndex <= rowRng[1]
                && cell.ColumnIndex >= colRng[0] && cell.ColumnIndex <= colRng[1])
                return true;
        }
        return false;
    }

    public override void Sort(DataGridViewColumn dataGridViewColumn, ListSortDirection direction)
    {
        // Without a current cell, position (0,0) is used, so that cell becomes current after the
        // sort.
        int rIdx = CurrentCell?.RowIndex ?? 0;
        int cIdx = CurrentCell?.ColumnIndex ?? 0;
        int rOffset = FirstDisplayedScrollingRowIndex;
        int cOffset = FirstDisplayedScrollingColumnIndex;
        // The current cell is released before the data is rearranged. Afterwards the same row and
        // column position is made current again, not the same item.
        CurrentCell = null;
        // Multi-column sort ignores direction. It records the click, detaches DataSource while the
        // source sorts itself by ColSortInfoes, and reattaches it so the rows are rebuilt.
        if (AllowMultiColSort && DataSource is IMultiColSortableDataSource dataSource)
        {
            // 处理多列排序
            SaveColClickInfoes(dataGridViewColumn.Index);
            var sort = DataSource as IMultiColSortableDataSource;
            DataSource = null;
            sort.Sort(ColSortInfoes);
            DataSource = sort;
        }
        else
        {
            base.Sort(dataGridViewColumn, direction);
        }
        SelectCell(rIdx, cIdx, rOffset, cOffset);
    }

    public virtual void SelectCell(int selRowIdx, int selColIdx, int firstRowIndex, int firstColumnIndex)
    {
        // A negative index, including the -1 scroll offsets of an empty grid, skips the restore
        // entirely.
        if (selRowIdx < 0 || selColIdx < 0 || firstRowIndex < 0 || firstColumnIndex < 0)
        {
            return;
        }
        CurrentCell = Rows[selRowIdx].Cells[selColIdx];
        // The row offset goes through the clamping FirstDisplayedScrollingRowIndex setter above.
        FirstDisplayedScrollingRowIndex = firstRowIndex;
        FirstDisplayedScrollingColumnIndex = firstColumnIndex;
    }

    public virtual void SelectCell(object selData, int selColIdx)
    {
        if (selData == null || selColIdx < 0)
        {
            return;
        }
        for (int i = 0; i < RowCount; i++)
        {
            // Matches by reference; only the first matching row becomes current.
            if (Rows[i].DataBoundItem == selData)
            {
                CurrentCell = Rows[i].Cells[selColIdx];
                return;
            }
        }
    }

    public bool AllowAutoAdjustRowHeight
    {
        get => _allowAutoAdjustRowHeight;
        set
        {
            _allowAutoAdjustRowHeight = value;
            // True subscribes row-height adjustment to rebinding, end of edit and resizing. False
            // removes those three handlers.
            if (value)
            {
                DataBindingComplete += AdjustRowHeightOnDataBindingComplete;
                CellEndEdit += AdjustRowHeightOnCellEndEdit;
                SizeChanged += AdjustRowOnSizeChanged;
            }
            else
            {
                DataBindingComplete -= AdjustRowHeightOnDataBindingComplete;
                CellEndEdit -= AdjustRowHeightOnCellEndEdit;
                SizeChanged -= AdjustRowOnSizeChanged;
            }
        }
    }

    private void AdjustRowOnSizeChanged(object sender, EventArgs e)
    {
        AdjustRowHeight();
    }

    protected virtual void AdjustRowHeightOnCellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        AdjustRowHeight();
    }

    protected virtual void AdjustRowHeightOnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
    {
        AdjustRowHeight();
    }

    private bool _allowAutoAdjustRowHeight;

    public virtual void AdjustRowHeight()
    {
        if (Rows.Count == 0)
            return;
        // An exception in any row stops the loop silently, so the rows after it keep their old
        // heights.
        try
        {
            for (int i = 0; i < Rows.Count; i++)
            {
                AdjustRowHeight(i);
            }

        }
        catch { }
    }

    public virtual void AdjustRowHeight(int rowIdx)
    {
        var curRow = Rows[rowIdx];
        // Starts from the template height, so a row can shrink back to it when its content becomes
        // shorter.
        int height = RowTemplate.Height;
        // 根据内容动态调整行高，解决行样式不一致问题
        for (int i = 0; i < ColumnCount; i++)
        {
            var curCol = Columns[i];
            if (!curCol.Visible)
                continue;
            // Checkbox columns without TrueValue or FalseValue draw a glyph and do not change the
            // height. Hidden columns and null values are skipped too.
            if (curCol is DataGridViewCheckBoxColumnEx exCol
                && exCol.TrueValue == null && exCol.FalseValue == null)
                continue;
            var cell = curRow.Cells[i];
            var val = cell.Value;
            if (val == null)
                continue;
            // The font comes from the cell style, then the column's default style, then the grid
            // font.
            var font = cell.Style?.Font;
            font ??= curCol.DefaultCellStyle?.Font;
            font ??= Font;

            // 列宽
            int width = curCol.Width;
            var sz = Util.CalcWrappedTextSizeToShow(val.ToString(), font, width, 0);
            // The wrapped text height plus 6 pixels of margin. Example: template 21 and text 30
            // high give 36.
            height = (int)Math.Max(sz.Height + 6, height);
        }
        if (height != curRow.Height)
            curRow.Height = height;
    }

    /// <summary>
    /// 放大缩小行高
    /// </summary>
    /// <param name="rate"></param>
    public void ZoomRowHeight(float rate)
    {
        // Heights are rounded up. Example: rate 1.5 turns 23 into 35 (34.5 rounded up).
        HeaderRowHeight = (int)Math.Ceiling(HeaderRowHeight * rate);
        if (ExColHeaderHeightDict != null)
        {
            foreach (int curIdx in ExColHeaderHeightDict.Keys.ToList())
            {
                // Dictionary entries also get one extra pixel: 23 at rate 1.5 becomes 36.
                ExColHeaderHeightDict[curIdx] = (int)Math.Ceiling(ExColHeaderHeightDict[curIdx] * rate)+1;
            }
        }
        UpdateColumnHeadersHeight();

        RowTemplate.Height = (int)Math.Ceiling(RowTemplate.Height * rate);
        for (int i = 0; i < RowCount; i++)
        {
            Rows[i].Height = (int)Math.Ceiling(Rows[i].Height * rate);
        }
    }

    /// <summary>
    /// 溢出文本以... 结尾显示
    /// </summary>
    protected static StringFormat ColHeaderFmt { get; set; } = new StringFormat()
    {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter
    };

    /// <summary>
    /// Cache for ConvertContentAling2StrFmt, shared by every grid instance.
    /// </summary>
    private static Dictionary<DataGridViewContentAlignment, StringFormat> align2StrFmtDict;

    /// <summary>
    /// 计算要显示出所有行需要的高度
    /// </summary>
    /// <param name="checkScrollBar">是否检查横向滚动条出现之后，高度还需要增加</param>
    /// <returns></returns>
    public virtual int CalcHeightToShowAllRows(bool checkScrollBar)
    {
        return CalcHeightToShowMaxRows(Rows.Count, checkScrollBar);
    }

    /// <summary>
    /// 计算要显示出最大行数的行需要的高度
    /// </summary>
    /// <param name="maxRowCnt"></param>
    /// <param name="checkScrollBar"></param>
    /// <returns></returns>
    public virtual int CalcHeightToShowMaxRows(int maxRowCnt, bool checkScrollBar)
    {
        // The requested count is capped at the real row count before measuring.
        int showRowCnt = Math.Min(Rows.Count, maxRowCnt);
        return CalcHeightToShowRows(showRowCnt, checkScrollBar);
    }

    public virtual int CalcHeightToShowRows(int cnt, bool checkScrollBar)
    {
        // Starts from the header height, or 1 pixel when headers are hidden.
        int rlt = (ColumnHeadersVisible ? ColumnHeadersHeight 
            : 1);
        // 数据行
        int showRowCnt = Math.Min(cnt, RowCount);
        for (int i = 0; i < showRowCnt; i++)
        {
            if (Rows[i].Visible)
            {
                // Hidden rows among the first cnt rows add nothing.
                rlt += (Rows[i].Height + Rows[i].DividerHeight);
            }
        }

        if (showRowCnt < cnt)
        {
            // Requested rows beyond RowCount are counted at the template height. After the cap
            // above this happens only when a caller passes cnt directly.
            rlt += (cnt - showRowCnt) * RowTemplate.Height;
        }

        // 去掉最后一行的行间距
        if (showRowCnt < RowCount)
        {
            // One pixel is removed when not all rows are shown. Example: 23 header, three shown
            // rows of 21 out of five gives 23 + 63 - 1 = 85, before scrollbar and border.
            rlt--;
        }

        // 如果横向滚动条出现了，再加一个横向滚动条的高度
        if (checkScrollBar && CalcWidthToShowAllColumns(false) > Width)
        {
            rlt += SystemInformation.HorizontalScrollBarHeight;
        }

        // The border is counted on both sides.
        rlt += FormUtil.GetBorderSize(BorderStyle).Height * 2;
        return rlt;
    }

    /// <summary>
    /// 计算要显示出所有列需要的宽度
    /// </summary>
    /// <param name="checkScrollBar">是否检查横向滚动条出现之后，高度还需要增加</param>
    /// <returns></returns>
    public virtual int CalcWidthToShowAllColumns(bool checkScrollBar)
    {
        // Starts from the row header width when it is visible, then adds each visible column's
        // width.
        int rlt = (RowHeadersVisible ? RowHeadersWidth : 0);
        for (int i = 0; i < Columns.Count; i++)
        {
            var curCol = Columns[i];
            if (curCol.Visible)
            {
                rlt += curCol.Width;
            }
        }

        // 如果纵向滚动条出现了，再加一个纵向滚动条的宽度
        if (checkScrollBar && CalcHeightToShowAllRows(false) > Height)
        {
            rlt += SystemInformation.VerticalScrollBarWidth;
        }

        rlt += FormUtil.GetBorderSize(BorderStyle).Width * 2;
        return rlt;
    }

    public virtual void ExportToExcel(IXLWorksheet xlSheet,
        Func<int, int, object, object> converter = null,
        Dictionary<int, string> colFmtDict = null,
        int startX = 1, int startY = 1,
        bool withHeader = true,
        bool autoXlColWidth = true)
    {
        // Widths are set on sheet columns 1 to n by grid index, whatever startX is.
        if (autoXlColWidth)
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                var curCol = Columns[i];
                xlSheet.Column(i + 1).Width = Excel.XlUtils.PixelToMm(curCol.Width) * 2.0 / 3;
            }
        }
        // Without formats, each numeric text column gets thousands grouping plus its decimal
        // places. Example: DecimalPlaces 2 gives "###,##0.00".
        if (colFmtDict == null)
        {
            colFmtDict = new Dictionary<int, string>();
            for (int i = 0; i < Columns.Count; i++)
            {
                var curCol = Columns[i] as DataGridViewNumTextBoxColumn;
                if (curCol != null)
                {
                    string fmtStr = "###,##0";
                    if (curCol.DecimalPlaces > 0)
                    {
                        fmtStr += ".";
                        for (int j = 0; j < curCol.DecimalPlaces; j++)
                        {
                            fmtStr += "0";
                        }
                    }
                    colFmtDict[i] = fmtStr;
                }
            }
        }
        if (converter == null)
            converter = ObjToXlValue;
        int rowIdx = startY, colIdx = startX;
        if (withHeader)
        {
            // Plain headers take one sheet row. Multi-row headers use their own row offsets. Data
            // then starts MaxHeaderRowIdx+1 rows below startY.
            if (ExColHeaders == null || ExColHeaders.Count == 0)
                ExportColHeadersToExcel(xlSheet, rowIdx, colIdx);
            else
                ExportExColHeadersToExcel(xlSheet, rowIdx, colIdx);
            colIdx = startX;
            rowIdx = rowIdx + MaxHeaderRowIdx + 1;
        }

        // A custom row list wins; otherwise every visible row is exported, in index order.
        var rowIdxs = GetExportToExcelRows == null ? GetDefualtExportToExcelRows() : GetExportToExcelRows();
        foreach (int rIdx in rowIdxs)
        {
            var curRow = Rows[rIdx];
            for (int i = 0; i < Columns.Count; i++)
            {
                object cellVal = curRow.Cells[i].Value;
                // Hidden columns are still written, so sheet columns line up with grid column
                // indexes.
                object val = converter(rIdx, i, cellVal);
                var cell = xlSheet.Cell(rowIdx, colIdx++);
                // The converted value is written as its ToString text, and null becomes an empty
                // string.
                cell.Value = (val?.ToString()) ?? "";
                if (colFmtDict.ContainsKey(i))
                {
                    // Columns with a format entry are right-aligned and given that number format.
                    cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                    cell.Style.NumberFormat.Format = colFmtDict[i];
                }
            }
            rowIdx++;
            colIdx = startX;
        }
    }


    public Func<List<int>> GetExportToExcelRows { get; set; }
    protected List<int> GetDefualtExportToExcelRows()
    {
        var rlt = new List<int>();
        for (int i = 0; i < RowCount; i++)
        {
            if (Rows[i].Visible)
                rlt.Add(i);
        }
        return rlt;
    }

    protected virtual int ExportColHeadersToExcel(IXLWorksheet xlSheet, int rowIdx, int colIdx)
    {
        for (int i = 0; i < Columns.Count; i++)
        {
            // One header cell per grid column, centred and wrapped.
            var xlH = xlSheet.Cell(rowIdx, colIdx++); //行,列
            xlSheet.Range(xlH, xlH).Style.Alignment
                .SetHorizontal(XLAlignmentHorizontalValues.Center)
                .Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            xlSheet.Range(xlH, xlH).Style.Alignment.WrapText = true;
            xlSheet.Range(xlH, xlH).Value = Columns[i].HeaderText;
        }

        return colIdx;
    }

    protected virtual void ExportExColHeadersToExcel(IXLWorksheet xlSheet, int rowIdx, int colIdx)
    {
        foreach (var curCell in ExColHeaders)
        {
            if (!curCell.Visible) continue;
            // Each visible header is placed at its row offset and its first grid column index, so
            // hidden grid columns still take sheet columns, matching the data export.
            var xlH = xlSheet.Cell(rowIdx + curCell.RowIdx, colIdx + curCell.MinColIdx); //行,列   
            xlH.Value = curCell.Text;
            var injX = xlH;
            // A header spanning more than one row or column is merged from its first cell to its
            // last row and MaxColIdx.
            if (curCell.RowCount > 1 || curCell.ColCount > 1)
            {
                injX = xlSheet.Cell(rowIdx + curCell.RowIdx + curCell.RowCount - 1, colIdx + curCell.MaxColIdx);
                xlSheet.Range(xlH, injX).Merge();
            }

            xlSheet.Range(xlH, injX).Style.Alignment
                .SetHorizontal(XLAlignmentHorizontalValues.Center)
                .Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            xlSheet.Range(xlH, injX).Style.Alignment.WrapText = true;
        }
    }

    public virtual void ExportToCsv(CsvFileWriter writer,
        Func<int, int, object, object> converter = null,
        bool withHeader = true)
    {
        // The header row lists every column, including hidden ones, while data rows skip hidden
        // rows.
        if (withHeader)
        {
            List<string> fields = new List<string>();
            for (int i = 0; i < Columns.Count; i++)
            {
                fields.Add(Columns[i].HeaderText);
            }
            writer.WriteRow(fields);
        }
        if (converter == null)
            converter = ObjToXlValue;
        for (int i = 0; i < Rows.Count; i++)
        {
            var curRow = Rows[i];
            if (!curRow.Visible) continue;
            var fields = new List<string>();
            for (int j = 0; j < Columns.Count; j++)
            {
                var val = curRow.Cells[j].Value;
                val = converter(i, j, val);
                // A custom converter must not return null, because its result's ToString is called
                // here.
                fields.Add(val.ToString());
            }
            writer.WriteRow(fields);
        }
    }

    public virtual object ObjToXlValue(int rowIdx, int colIdx, object val)
    {
        // Fonts become "family size" text, using FontAttrib's display size.
        if (val is Font font)
        {
            return string.Format("{0} {1}", font.FontFamily.Name, new FontAttrib(font).DisplaySize);
        }
        if (val is Color color)
        {
            // Colours become "(R G B)". Example: pure red gives "(255 0 0)".
            return string.Format("({0} {1} {2})", color.R, color.G, color.B);
        }
        var col = Columns[colIdx];
        if (col is IDisabledTextEnabledColumn disableCol)
        {
            // The column's DisabledText replaces the value when the cell is forced to show it, or
            // when disabled text is enabled for the cell and the cell is disabled.
            if (disableCol.IsCellForceDisaledText?.Invoke(rowIdx, colIdx) == true
                || (disableCol.IsCellEnableDisabledText(rowIdx, colIdx)
                    && disableCol.IsCellDisabled?.Invoke(rowIdx, colIdx) == true))
            {
                return disableCol.DisabledText;
            }
        }
        // Null values become an empty string, so a result of this converter is never null.
        return val ?? "";
    }

    protected virtual void EditingCtrl_ColorSelected(object sender, EventArgs e)
    {
        CommitEdit(DataGridViewDataErrorContexts.Commit);
    }

    protected virtual void EditingCtrl_CheckedChanged(object sender, EventArgs e)
    {
        CommitEdit(DataGridViewDataErrorContexts.Commit);
    }

    /// <summary>
    /// Runs for every added column, including designer columns, since this is subscribed before
    /// InitializeComponent adds them. The column delegates point at the grid's virtual methods, so
    /// subclass overrides reach the columns.
    /// </summary>
    protected void OnGridExColumnAdded(object sender, DataGridViewColumnEventArgs e)
    {
        // 添加IsCellDisable
        if (e.Column is IDisabledTextEnabledColumn disabledCol)
        {
            disabledCol.IsCellDisabled = IsCellDisabled;
            disabledCol.IsCellForceDisaledText = IsCellForceDisaledText;
            disabledCol.IsCellEnableDisabledText = IsCellEnableDisaledText;
        }
    }

    /// <summary>
    /// 获取当前被选中的行
    /// </summary>
    /// <param name="cellSelected">true:已选中单元格为依据</param>
    /// <returns></returns>
    public List<int> GetSelectedRows(bool cellSelected)
    {
        // A HashSet removes duplicates, because several selected cells can share a row.
        HashSet<int> rlt = new HashSet<int>();
        if (cellSelected) // 已选中单元格为依据
        {
            for (int i = 0; i < SelectedCells.Count; i++)
            {
                rlt.Add(SelectedCells[i].RowIndex);
            }
        }
        else// 已选中行为依据
        {
            for (int i = 0; i < SelectedRows.Count; i++)
            {
                rlt.Add(SelectedRows[i].Index);
            }
        }
        List<int> lstRlt = new List<int>(rlt);
        // Ascending order. Example: cells selected in rows 5, 2 and 5 give [2, 5].
        lstRlt.Sort();
        return lstRlt;
    }

    public List<int[]> GetSelectedRowRange()
    {
        var rowInfoes = new List<int[]>();
        var rows = GetSelectedRows(true);
        int[] lastRng = null;
        for (int i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            // A new range starts whenever a row does not follow the last one. Example: rows
            // [1,2,3,6,8,9] give [[1,3],[6,6],[8,9]].
            if (lastRng == null || lastRng[1] + 1 != row)
            {
                lastRng = new int[] { row, row };
                rowInfoes.Add(lastRng);
            }
            else
            {
                lastRng[1] = row;
            }
        }
        return rowInfoes;
    }

    public virtual bool ExistCellSelectedInRow(int rowIndex)
    {
        if (rowIndex < 0)
            return false;
        // Without a current cell, the scan starts at column 0. The result is true if any cell in
        // the row is selected.
        int colIdx = CurrentCell?.ColumnIndex ?? 0;
        var curRow = Rows[rowIndex];
        var cellCollection = curRow.Cells;
        if (cellCollection[colIdx].Selected)
            return true;
        for (int i = 0; i < colIdx; i++)
        {
            if (cellCollection[i].Selected)
                return true;
        }
        for (int i = colIdx + 1; i < cellCollection.Count; i++)
        {
            if (cellCollection[i].Selected)
                return true;
        }

        return false;
    }

    protected bool IsDataCell(DataGridViewCellPaintingEventArgs e)
    {
        return (e.ColumnIndex >= 0) && !(e.RowIndex < 0);
    }

    protected bool IsDataCell(DataGridViewCellEventArgs e)
    {
        return (e.ColumnIndex >= 0) && !(e.RowIndex < 0);
    }

    protected virtual void ApplyEditResultToSelectedCells(DataGridViewCellEventArgs e)
    {
        // Uses the rows captured in OnCellBeginEdit, not the selection at the end of the edit.
        var rowIdxes = SelRowIndexesBeginEdit;
        if (rowIdxes == null || rowIdxes.Count < 1)
            return;
        ApplyEditResultTo(rowIdxes, e);
    }

    protected virtual void ApplyEditResultTo(List<int> idxes, DataGridViewCellEventArgs e)
    {
        int colIdx = e.ColumnIndex;
        object newValue = Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
        for (int i = 0; i < idxes.Count; i++)
        {
            var idx = idxes[i];
            // The edited row already holds the value. Rows whose cell in this column is not
            // editable keep their value.
            if (idx == e.RowIndex)
                continue;
            if (!IsCellEditable(idx, e.ColumnIndex))
                continue;
            ApplyEditResultTo(idx, colIdx, newValue);
        }
    }

    protected virtual void ApplyEditResultTo(int rowIdx, int colIdx, object newValue)
    {
        // Writes Value directly, without an edit session, and repaints only that row.
        Rows[rowIdx].Cells[colIdx].Value = newValue;
        InvalidateRow(rowIdx);
    }

    protected virtual bool IsCellEndEllipsisEnabled(int rowIdx, int colIdx)
    {
        if (EndEllipsisEnabler == null)
        {
            // No enabler means every cell gets the end ellipsis.
            return true;
        }
        return EndEllipsisEnabler(rowIdx, colIdx);
    }

    #region 单元格是否可编辑
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Func<int, int, bool> CanEditCell { get; set; }

    /// <summary>
    /// Read-only cells are not disabled. A cell is disabled only when it is writable by column but
    /// CanEditCell refuses it. Example: a ReadOnly column gives false, and an open column with
    /// CanEditCell returning false gives true.
    /// </summary>
    public virtual bool IsCellDisabled(int rowIdx, int colIdx)
    {
        if (IsReadOnly(rowIdx, colIdx))
            return false;
        return !IsCellEditable(rowIdx, colIdx);
    }

    public virtual bool IsCellEditable(int rowIdx, int colIdx)
    {
        if (IsReadOnly(rowIdx, colIdx))
            return false;
        // A null CanEditCell means every cell of a non-read-only column is editable.
        return CanEditCell == null || CanEditCell(rowIdx, colIdx);
    }

    public virtual bool IsReadOnly(int rowIdx, int colIdx)
    {
        // Only the column's ReadOnly flag counts; rowIdx is not used here.
        return Columns[colIdx].ReadOnly;
    }
    #endregion

    public virtual bool IsCellForceDisaledText(int rowIdx, int colIdx)
    {
        // The defaults never force the disabled text but always allow it, so a cell shows it only
        // when IsCellDisabled is true.
        return false;
    }

    public virtual bool IsCellEnableDisaledText(int rowIdx, int colIdx)
    {
        return true;
    }
    #region 编辑模式

    // 编辑开始时已经被选中的索引
    protected List<int> SelRowIndexesBeginEdit { get; set; }
    /// <summary>
    /// Holds whether the last key seen by ProcessDialogKey was Escape.
    /// </summary>
    protected bool EscPressed { get; set; }


    protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
    {
        // The selection is captured first, so edits can later be copied to all rows selected at
        // this moment. Beginning an edit also ends cut mode.
        SelRowIndexesBeginEdit = GetSelectedRows(true);
        EscPressed = false;
        InCutMode = false;
        // 如果单元格设置为 disable 则 取消编辑
        if (IsCellEditable(e.RowIndex, e.ColumnIndex))
            base.OnCellBeginEdit(e);
        else
            e.Cancel = true;
    }

    protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
    {
        base.OnEditingControlShowing(e);
        // Checkbox columns keep their own value handling and skip the seeding below.
        if (CurrentCell.OwningColumn is DataGridViewCheckBoxColumnEx
            || CurrentCell.OwningColumn is DataGridViewCheckBoxColumn)
            return;
        int rowIdx = CurrentCell.RowIndex;
        // 编辑开始时已经被选中的索引
        if (SelRowIndexesBeginEdit.Count > 1)
        {
            var curSelRowIndexes = GetSelectedRows(true);
            rowIdx = FirstSelectCellAsBase && CurrentCell.RowIndex != curSelRowIndexes[0] ?
                curSelRowIndexes[0] : curSelRowIndexes[curSelRowIndexes.Count - 1];
        }
        int colIdx = CurrentCell.ColumnIndex;
        if (CurrentCell is DataGridViewComboBoxCellEx)
        {
            (CurrentCell as DataGridViewComboBoxCellEx).SetEditingControlValue(Rows[rowIdx].Cells[colIdx].Value);
            return;
        }
        var backupBgColor = e.CellStyle.BackColor;
        var backupVal = Rows[rowIdx].Cells[colIdx].FormattedValue; // 使用FormattedValue而不是Value,保持编辑控件背景色为当前单元格背景色
        e.CellStyle.BackColor = backupBgColor;
        (e.Control as IDataGridViewEditingControl).EditingControlFormattedValue = backupVal;
        // Marks the cell dirty, so the seeded value is committed at end of edit even if the user
        // types nothing.
        NotifyCurrentCellDirty(true);
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        // Recorded before the base call, so the OnCellEndEdit run by an Escape cancel already sees
        // EscPressed.
        EscPressed = keyData == Keys.Escape;
        return base.ProcessDialogKey(keyData);
    }

    #endregion

    #region 显示/隐藏行

    /// <summary>
    /// One visibility flag per row, by index, taken by BeginChangRowVisible.
    /// </summary>
    protected List<bool> BakInfoBeforeChangeRowVisible { get; set; } = new List<bool>();

    public virtual void BeginChangRowVisible()
    {
        BakInfoBeforeChangeRowVisible = new List<bool>();
        for (int i = 0; i < Rows.Count; i++)
        {
            BakInfoBeforeChangeRowVisible.Add(Rows[i].Visible);
        }
    }

    public virtual void EndChangeRowVisible()
    {
        var list = new List<DataGridViewRow>();
        for (int i = 0; i < Rows.Count; i++)
        {
            // Rows past the snapshot count as previously hidden. Example: snapshot [true, false],
            // and now rows 1 and 2 are visible, so both are reported.
            if (i >= BakInfoBeforeChangeRowVisible.Count
                || !BakInfoBeforeChangeRowVisible[i])
            {
                if (Rows[i].Visible)
                {
                    list.Add(Rows[i]);
                }
            }
        }

        // The event is raised only when at least one row became visible.
        if (list.Count > 0)
        {
            RowExtended?.Invoke(this, list);
        }

    }

    #endregion
    protected static bool IsRowHeader(DataGridViewCellPaintingEventArgs e)
    {
        // Row header: column < 0, row >= 0. Column header: column >= 0, row < 0. Top-left corner:
        // both < 0.
        return (e.ColumnIndex < 0) && !(e.RowIndex < 0);
    }

    protected static bool IsColHeader(DataGridViewCellPaintingEventArgs e)
    {
        return (e.ColumnIndex >= 0) && (e.RowIndex < 0);
    }

    protected static bool IsLeftTopHeader(DataGridViewCellPaintingEventArgs e)
    {
        return (e.ColumnIndex < 0) && e.RowIndex < 0;
    }

    #region SuperColHeader

    public virtual void UpdateExHeaderRowInfo()
    {
        // Call this after changing ExColHeaders in place or after columns change.
        InitExHeaderRowInfo();
    }

    protected virtual void InitExHeaderRowInfo()
    {
        MaxHeaderRowIdx = 0;
        ColExHeaderDict = new Dictionary<int, List<DataGridViewExColHeader>>();
        foreach (DataGridViewColumn col in Columns)
        {
            var sublst = FindHeaderContains(col);
            ColExHeaderDict[col.Index] = sublst;
            // A header's last row is RowIdx + RowCount - 1. Example: RowIdx 0 and RowCount 2 make
            // MaxHeaderRowIdx 1.
            sublst.ForEach(i => MaxHeaderRowIdx = Math.Max(MaxHeaderRowIdx, i.RowIdx + i.RowCount - 1));
        }
        UpdateColumnHeadersHeight();
    }

    protected virtual void UpdateColumnHeadersHeight()
    {
        // The header height is fixed to the sum of every header row's height. Auto-size is turned
        // off so the grid does not replace it.
        ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        ColumnHeadersHeight = GetExColHeaderTopHeight(MaxHeaderRowIdx + 1);
    }

    protected virtual int GetExColHeaderHeight(int rowIdx)
    {
        // Rows without a dictionary entry use HeaderRowHeight.
        if (ExColHeaderHeightDict != null && ExColHeaderHeightDict.ContainsKey(rowIdx))
            return ExColHeaderHeightDict[rowIdx];
        return HeaderRowHeight;
    }

    protected virtual int GetExColHeaderHeight(DataGridViewExColHeader header)
    {
        int rlt = 0;
        // Sums the heights of the rows the header spans.
        for (int i = 0, rowIdx = header.RowIdx; i < header.RowCount; ++i, ++rowIdx)
        {
            rlt += GetExColHeaderHeight(rowIdx);
        }
        return rlt;
    }

    protected virtual int GetExColHeaderTopHeight(int rowIdx)
    {
        int rlt = 0;
        // Sums the rows above rowIdx. Example: entries {0: 23} and HeaderRowHeight 20 give 43 for
        // rowIdx 2.
        for (int i = 0; i < rowIdx; i++)
        {
            rlt += GetExColHeaderHeight(i);
        }
        return rlt;
    }

    protected virtual List<DataGridViewExColHeader> FindHeaderContains(DataGridViewColumn col)
    {
        List<DataGridViewExColHeader> rlt = new List<DataGridViewExColHeader>();
        // A null ExColHeaders gives an empty list.
        ExColHeaders?.ForEach(i =>
        {
            // MinColIdx and MaxColIdx are inclusive.
            if (i.MinColIdx <= col.Index && col.Index <= i.MaxColIdx)
                rlt.Add(i);
        });
        rlt.Sort(DataGridViewExColHeader.DefSorter);

        return rlt;
    }

    #endregion

    #region DrawCell

    #region CellDrawers

    protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
    {
        // Colours from the getters and the selection tint are applied before BeforePaintCell, so
        // handlers can override them.
        if (IsDataCell(e))
        {
            UpdateDataCellColorBySelectStatus(e);
        }
        BeforePaintCell?.Invoke(this, e);

        // 修改选择行背景色
        if (!AllowSelectionBackgroundColor)
        {
            // With the selection background turned off, selected cells keep their normal
            // background. The foreground is inverted if it would otherwise match that background.
            e.CellStyle.SelectionBackColor = e.CellStyle.BackColor;
            if (Util.IsSameColor(e.CellStyle.SelectionForeColor, e.CellStyle.SelectionBackColor, true))
            {
                e.CellStyle.SelectionForeColor = Util.XorColor(e.CellStyle.SelectionBackColor);
            }
        }

        // Exactly one drawer paints each cell, chosen by the signs of the indexes tested in
        // IsRowHeader, IsColHeader and IsLeftTopHeader.
        if (IsRowHeader(e))
        {
            RowHeaderDrawImpl.Draw(e);
        }
        else if (IsColHeader(e))
        {
            ColHeaderDrawImpl.Draw(e);
        }
        else if (IsLeftTopHeader(e))
        {
            LTHeaderDrawImpl.Draw(e);
        }
        else // 普通数据cell 
        {
            DataCellDrawImpl.Draw(e);
        }
        AfterCellPainted?.Invoke(this, e);
    }

    protected class CellDrawer
    {
        /// <summary>
        /// Every drawer holds the grid and reads its settings and callbacks on each paint.
        /// </summary>
        protected DataGridViewEx _outer;

        public CellDrawer(DataGridViewEx outer)
        {
            _outer = outer;
            // The brush colour is replaced with KeywordBgColor before each keyword mark.
            _comSolidBrush = new SolidBrush(Color.FromArgb(128, 255, 0, 0));
        }

        public virtual void Draw(DataGridViewCellPaintingEventArgs e)
        {
            // Paints every part through the grid's default painting without setting Handled.
            // DataCellDrawer sets Handled after it.
            _outer.DrawCellDefault(e);
        }

        protected virtual void AdjustGridLineWidth(Pen gridPen, DataGridViewAdvancedCellBorderStyle borderStyle)
        {
            // Double border styles get a 2-pixel pen. Everything else gets width 0, which GDI+
            // draws as a one-pixel line.
            if (borderStyle == DataGridViewAdvancedCellBorderStyle.OutsetDouble
                || borderStyle == DataGridViewAdvancedCellBorderStyle.InsetDouble)
            {
                gridPen.Width = 2;
            }
            else
            {
                gridPen.Width = 0;
            }
        }

        protected virtual void ClearBackground(DataGridViewCellPaintingEventArgs e)
        {
            ClearBackground(e, e.CellBounds);
        }

        protected virtual void ClearBackground(DataGridViewCellPaintingEventArgs e, Rectangle rect)
        {
            ClearBackground(e, rect, _outer.IsCellSelected(e.RowIndex, e.ColumnIndex));
        }

        protected virtual void ClearBackground(DataGridViewCellPaintingEventArgs e, Rectangle rect, bool isSelected)
        {
            SolidBrush backBrush = new SolidBrush(isSelected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor);
            Rectangle newRect = new Rectangle(rect.Location, rect.Size);
            // The last visible column's background is stretched to the control's right edge, so no
            // strip is left unpainted past the last column.
            if (e.ColumnIndex == _outer.LastVisibleColumnIndex)
            {
                newRect.Width = _outer.Width - rect.Left;
            }
            e.Graphics.FillRectangle(backBrush, newRect);
        }

        protected virtual void DrawCellFrameRBLine(DataGridViewCellPaintingEventArgs e, Rectangle hRect)
        {
            // Headers always get their bottom and right lines. Data cells get them only when that
            // border side is not None.
            if (e.RowIndex < 0
                || (e.AdvancedBorderStyle.Bottom != DataGridViewAdvancedCellBorderStyle.None))
            {
                var isDataLastRow = (e.RowIndex != -1 && _outer.RowCount - 1 == e.RowIndex);
                // With HideLastRowBottomLine, the last data row gets no bottom line.
                if (!isDataLastRow || (isDataLastRow && !_outer.HideLastRowBottomLine))
                    DrawFrameLineB(e, hRect);
            }

            if (e.RowIndex < 0
                  || (e.AdvancedBorderStyle.Right != DataGridViewAdvancedCellBorderStyle.None))
            {
                DrawFrameLineR(e, hRect);
            }
        }

        protected virtual void DrawFrameLineR(DataGridViewCellPaintingEventArgs e, Rectangle hRect)
        {
            // The last visible column gets no right line.
            if (e.ColumnIndex == _outer.LastVisibleColumnIndex)
                return;
            var gridLinePen = _outer.CellRightLinePenGetter(e.ColumnIndex, e.RowIndex);
            AdjustGridLineWidth(gridLinePen, e.AdvancedBorderStyle.Right);
            int x = hRect.Right - 1;
            int bottom = hRect.Bottom;
            // When the last row's bottom line is hidden, its right line is extended by the bottom
            // padding plus one pixel.
            if (_outer.HideLastRowBottomLine && e.RowIndex == _outer.RowCount - 1)
                bottom += e.CellStyle.Padding.Bottom + 1; ;
            e.Graphics.DrawLine(gridLinePen, x, hRect.Top, x, bottom);
        }

        protected virtual void DrawFrameLineB(DataGridViewCellPaintingEventArgs e, Rectangle hRect)
        {
            var lastVisibleRow = _outer.Rows.GetLastRow(DataGridViewElementStates.Visible);
            // No bottom line is drawn for the last visible row when its bottom sits on the client
            // bottom.
            if (e.RowIndex == lastVisibleRow && hRect.Bottom == _outer.ClientRectangle.Bottom)
            {
                return;
            }
            var gridLinePen = _outer.CellBottomLinePenGetter(e.ColumnIndex, e.RowIndex);
            AdjustGridLineWidth(gridLinePen, e.AdvancedBorderStyle.Bottom);
            int y = hRect.Bottom - 1;
            // The last visible column's line runs to the control's full width, matching the
            // stretched background.
            int right = e.ColumnIndex == _outer.LastVisibleColumnIndex ? _outer.Width : hRect.Right;
            e.Graphics.DrawLine(gridLinePen, hRect.Left, y, right, y);
        }

        protected TextFormatFlags AlignmentToTextFormatFlags(DataGridViewCellPaintingEventArgs e)
        {
            var rlt = DataGridViewEx.ConvertContentAling2TextFormatFlags(e.CellStyle.Alignment);
            if (_outer.IsCellEndEllipsisEnabled(e.RowIndex, e.ColumnIndex))
            {
                rlt |= TextFormatFlags.EndEllipsis;
            }
            // NoPrefix makes "&" print as itself instead of underlining the next character.
            rlt |= TextFormatFlags.NoPrefix;
            return rlt;
        }

        protected SolidBrush _comSolidBrush;

        protected Size MeasureTextSize(string text, Font font)
        {
            return TextRenderer.MeasureText(text, font);
        }

        Dictionary<string, int> _fontLeadingDict = new Dictionary<string, int>();

        /// <summary>
        /// 字符的前导空格 即 缺少的 宽度
        /// </summary>
        /// <returns></returns>
        protected int CalcFontLeading(Font font)
        {
            // The cache is keyed by the font's family name.
            if (_fontLeadingDict.TryGetValue(font.Name, out int rlt))
            {
                return rlt;
            }
            var sz0 = MeasureTextSize("あ", font);
            var sz1 = MeasureTextSize("ああ", font);
            int dlt = sz1.Width - sz0.Width;
            // This is the padding TextRenderer adds around any string: one character's width minus
            // the width each extra character adds. Example: widths 18 and 30 give 30 - 18 = 12 per
            // character and 18 - 12 = 6 of padding.
            rlt = sz0.Width - dlt;
            _fontLeadingDict[font.Name] = rlt;
            return rlt;
        }
    }

    protected class RowHeaderDrawer : CellDrawer
    {
        public RowHeaderDrawer(DataGridViewEx outer) : base(outer) { }

        public override void Draw(DataGridViewCellPaintingEventArgs e)
        {
            // Draws the background and grid lines, then an optional row number, then sets Handled
            // so the grid paints nothing more.
            ClearBackground(e);
            DrawCellFrameRBLine(e, e.CellBounds);
            if (_outer.RowNumberVisible)
                DrawRowNo(e);
            e.Handled = true;
        }

        protected virtual void DrawRowNo(DataGridViewCellPaintingEventArgs e)
        {
            Rectangle drawRct = e.CellBounds;
            drawRct.Inflate(-2, -2);
            // Row numbers are 1-based and right-aligned inside a 2-pixel inset.
            var txt = (e.RowIndex + 1).ToString();
            TextRenderer.DrawText(e.Graphics, txt, e.CellStyle.Font,
                    drawRct, e.CellStyle.ForeColor,
                    TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }
    }

    protected class LTHeaderDrawer : CellDrawer
    {
        public LTHeaderDrawer(DataGridViewEx outer) : base(outer) { }

        public override void Draw(DataGridViewCellPaintingEventArgs e)
        {
            ClearBackground(e);
            DrawCellFrameRBLine(e, e.CellBounds);
            e.Handled = true;
        }
    }

    protected class ColHeaderDrawer : CellDrawer
    {
        public ColHeaderDrawer(DataGridViewEx outer) : base(outer) { }

        public override void Draw(DataGridViewCellPaintingEventArgs e)
        {
            // Without extra headers, each column paints its own single header. Otherwise the
            // spanning headers are used.
            if (_outer.ExColHeaders == null)
            {
                DrawColHeaderDefault(e);
            }
            else
            {
                DrawExColHeader(e);
            }
        }

        protected virtual void DrawExColHeader(DataGridViewCellPaintingEventArgs e)
        {
            // The graphics container keeps changes made during this paint from lasting past
            // EndContainer.
            var gc = e.Graphics.BeginContainer();
            var sortColInfoRct = new Rectangle();
            var curCol = _outer.Columns[e.ColumnIndex];
            // Decides which column shows a sort mark. When ColSortInfoes has entries, only the
            // columns of its last three entries qualify.
            var drawSortFlag = _outer.SortedColumn == curCol;
            var sortColIdx = _outer.SortedColumn == null ? -2 : _outer.SortedColumn.Index;
            //多列排序
            if (_outer.ColSortInfoes.Count > 0)
            {
                drawSortFlag = false;
                switch (_outer.ColSortInfoes.Count)
                {
                    case 1:
                        var info0 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 1];
                        drawSortFlag = curCol.Index == info0.Index;
                        break;
                    case 2:
                        var info1 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 2];
                        var info2 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 1];
                        if (curCol.Index == info1.Index || curCol.Index == info2.Index)
                        {
                            drawSortFlag = true;
                        }
                        break;
                    default:
                        ColSortInfo info3 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 3];
                        ColSortInfo info4 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 2];
                        ColSortInfo info5 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 1];
                        if (curCol.Index == info3.Index || curCol.Index == info4.Index || curCol.Index == info5.Index)
                        {
                            drawSortFlag = true;
                        }
                        break;
                }
            }

            if (_outer.ColExHeaderDict.ContainsKey(e.ColumnIndex))
            {
                // Each column paints every visible header that spans it, positioned and sized to
                // the header's full span.
                foreach (var curHeader in _outer.ColExHeaderDict[e.ColumnIndex])
                {
                    if (!curHeader.Visible)
                        continue;
                    int width = CalcExColHeaderWidth(curHeader, e);
                    int height = _outer.GetExColHeaderHeight(curHeader);
                    int x = CalcExColHeaderLeft(curHeader, e);
                    int y = CalcExColHeaderTop(curHeader, e);
                    Rectangle drawRct = new Rectangle(x, y, width, height);
                    ClearBackground(e, drawRct); // background and frame
                    DrawCellFrameRBLine(e, drawRct);
                    var color = e.State == DataGridViewElementStates.Selected ?
                        e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
                    var flags = DataGridViewEx.ConvertContentAling2TextFormatFlags(curHeader.HeaderFmt);
                    var padding = e.CellStyle.Padding;
                    var bound = new Rectangle(
                        drawRct.X + padding.Left, drawRct.Top + padding.Top,
                        drawRct.Width - padding.Horizontal, drawRct.Height - padding.Vertical);
                    // Multi-line header text is split into equal-height lines with padding between
                    // them. Example: a 40-pixel bound, two lines and bottom padding 2 give (40 -
                    // 2) / 2 = 19 pixels per line.
                    var subs = Util.SplitLine(curHeader.Text);
                    if (subs.Length == 1)
                    {
                        TextRenderer.DrawText(e.Graphics, curHeader.Text, e.CellStyle.Font, bound, color, flags);
                    }
                    else if (subs.Length > 1)
                    {
                        int lineHgt = (bound.Height - (subs.Length - 1) * e.CellStyle.Padding.Bottom) / subs.Length;
                        int curY = bound.Top;
                        for (int i = 0; i < subs.Length; i++)
                        {
                            var curBound = new Rectangle(bound.X, curY, bound.Width, lineHgt);
                            TextRenderer.DrawText(e.Graphics, subs[i], e.CellStyle.Font, curBound, color, flags);
                            curY += lineHgt;
                        }
                    }
                    // Only a header that ends in the deepest row can take the sort mark. With a
                    // single sorted column, a bottom header spanning that column is marked too.
                    if (curHeader.RowIdx + curHeader.RowCount - 1 == _outer.MaxHeaderRowIdx)
                    {
                        if (!drawSortFlag)
                            drawSortFlag = (curHeader.MinColIdx <= sortColIdx && sortColIdx <= curHeader.MaxColIdx);
                        if (drawSortFlag)
                            sortColInfoRct = drawRct;
                    }
                }
            }

            // The grid's own sorted column gets the plain mark. Otherwise the numbered marks go by
            // recency: the last entry shows 1, the one before it 2, and the one before that 3.
            // Example: [A, B, C, D] gives D 1, C 2, B 3, and A no mark.
            if (curCol == _outer.SortedColumn)
            {
                DrawSortFlag(e, sortColInfoRct);
            }
            else
            {
                if (_outer.ColSortInfoes.Count > 0)
                {
                    switch (_outer.ColSortInfoes.Count)
                    {
                        case 1:
                            var info0 = _outer.ColSortInfoes[0];
                            if (curCol.Index == info0.Index)
                            {
                                DrawSortFlag(1, info0.Asc, e, sortColInfoRct);
                            }
                            break;
                        case 2:
                            var info1 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 2];
                            var info2 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 1];
                            if (curCol.Index == info2.Index)
                            {
                                DrawSortFlag(1, info2.Asc, e, sortColInfoRct);
                            }
                            else if (curCol.Index == info1.Index)
                            {
                                DrawSortFlag(2, info1.Asc, e, sortColInfoRct);
                            }
                            break;
                        default:
                            ColSortInfo info3 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 3];
                            ColSortInfo info4 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 2];
                            ColSortInfo info5 = _outer.ColSortInfoes[_outer.ColSortInfoes.Count - 1];
                            if (curCol.Index == info3.Index)
                            {
                                DrawSortFlag(3, info3.Asc, e, sortColInfoRct);
                            }
                            else if (curCol.Index == info4.Index)
                            {
                                DrawSortFlag(2, info4.Asc, e, sortColInfoRct);
                            }
                            else if (curCol.Index == info5.Index)
                            {
                                DrawSortFlag(1, info5.Asc, e, sortColInfoRct);
                            }
                            break;
                    }
                }
                else if (drawSortFlag)
                {
                    DrawSortFlag(e, sortColInfoRct);
                }
            }

            // The bottom line of the column's own cell bounds is drawn last, below all header
            // rows.
            DrawFrameLineB(e, e.CellBounds);
            e.Graphics.EndContainer(gc);
            e.Handled = true;
        }

        protected virtual void DrawSortFlag(DataGridViewCellPaintingEventArgs e, Rectangle sortFlagRect)
        {
            var sortImg = _outer.SortOrder == SortOrder.Ascending ? Resource.Ascending : Resource.Descending;
            // The mark sits 2 pixels inside the bottom-right corner of the header rectangle.
            var pos = new Point(sortFlagRect.Right - sortImg.Width - 2, sortFlagRect.Bottom - sortImg.Height - 2);
            e.Graphics.DrawImage(sortImg, pos);
        }


        protected virtual void DrawSortFlag(int ClickNo, bool asc, DataGridViewCellPaintingEventArgs e, Rectangle sortFlagRect)
        {
            var sortImg = asc ? Resource.Ascending1 : Resource.Descending1;
            switch (ClickNo)
            {
                case 2:
                    sortImg = asc ? Resource.Ascending2 : Resource.Descending2;
                    break;
                case 3:
                    sortImg = asc ? Resource.Ascending3 : Resource.Descending3;
                    break;
            }
            // Numbered marks sit 5 pixels inside the corner.
            var pos = new Point(sortFlagRect.Right - sortImg.Width - 5, sortFlagRect.Bottom - sortImg.Height - 5);
            e.Graphics.DrawImage(sortImg, pos);
        }

        protected virtual void DrawColHeaderDefault(DataGridViewCellPaintingEventArgs e)
        {
            ClearBackground(e);
            DrawCellFrameRBLine(e, e.CellBounds);
            var dgvCol = _outer.Columns[e.ColumnIndex];
            // The header text is drawn in black with GDI+ and an ellipsis when it overflows.
            e.Graphics.DrawString(dgvCol.HeaderText, _outer.ColumnHeadersDefaultCellStyle.Font,
                Brushes.Black, e.CellBounds, ColHeaderFmt);
            if (dgvCol == _outer.SortedColumn)
            {
                DrawSortFlag(e, e.CellBounds);
            }
            e.Handled = true;
        }

        #endregion

        protected virtual int CalcExColHeaderTop(DataGridViewExColHeader header, DataGridViewCellPaintingEventArgs e)
        {
            // The top is the header band's top plus the heights of the rows above this header.
            return e.CellBounds.Top + _outer.GetExColHeaderTopHeight(header.RowIdx);
        }

        protected virtual int CalcExColHeaderLeft(DataGridViewExColHeader header, DataGridViewCellPaintingEventArgs e)
        {
            int rlt = e.CellBounds.Left;
            // The left edge moves back by every visible column between MinColIdx and this column.
            // Example: this column at x = 150 with visible columns of 50 and 60 before it gives
            // 40.
            for (int i = e.ColumnIndex - 1; i >= header.MinColIdx; i--)
            {
                if (!_outer.Columns[i].Visible)
                    continue;
                rlt -= _outer.Columns[i].Width;
            }
            return rlt;
        }

        protected virtual int CalcExColHeaderWidth(DataGridViewExColHeader header, DataGridViewCellPaintingEventArgs e)
        {
            int rlt = 0;
            for (int i = header.MinColIdx; i <= header.MaxColIdx; i++)
            {
                if (!_outer.Columns[i].Visible)
                    continue;
                rlt += _outer.Columns[i].Width;
            }
            // The width sums the visible spanned columns and is never smaller than this column's
            // own cell.
            return Math.Max(rlt, e.CellBounds.Width);
        }

        #region data cell

    }

    protected class DataCellDrawer : CellDrawer
    {
        public DataCellDrawer(DataGridViewEx outer) : base(outer) { }

        public override void Draw(DataGridViewCellPaintingEventArgs e)
        {
            // Merged mode draws whole ranges. Otherwise the default painting runs and the keyword
            // is marked on top.
            if (_outer.AllowMultiDataCell)
            {
                DrawMultiCell(e);
            }
            else
            {
                base.Draw(e);
                MarkKeyword(e);
                // The cell is fully painted here; left unhandled, the grid would paint it again
                // over the keyword mark.
                e.Handled = true;
            }
        }

        protected virtual void DrawMultiCell(DataGridViewCellPaintingEventArgs e)
        {
            int colIdx = e.ColumnIndex;
            int rowIdx = e.RowIndex;
            // Ranges come from the getters, or a single cell when a getter is null.
            int[] rowRng = _outer.GetDataRowDrawRange(colIdx, rowIdx);
            int[] colRng = _outer.GetDataColDrawRange(colIdx, rowIdx);
            int colRngWidth = colRng[1] - colRng[0] + 1;
            // Every cell of a range paints the whole range rectangle, using the value of the
            // range's top-left cell.
            var drawRct = CalcBoundSum(e, rowRng, colRng);
            if (colIdx == 0 && colRngWidth == 1)
            {
                drawRct.Width += 1;
            }
            // newRect only decides below whether anything of the range is still visible. Drawing
            // uses drawRct and the clip.
            Rectangle newRect = new Rectangle(drawRct.X, drawRct.Y, drawRct.Width, drawRct.Height);
            #region 进行横向滚动 修改绘制区
            if (_outer.HorizontalScrollingOffset > 0)
            {
                int right = newRect.Right;
                var frozeColIdx = _outer.FrozenColumnIndex;
                // Without frozen columns, a range that starts at or before the first displayed
                // scrolling column has its left edge moved right by the scroll offset.
                if (frozeColIdx == -1 && colRng[0] <= _outer.FirstDisplayedScrollingColumnIndex)
                {
                    newRect.X += _outer.HorizontalScrollingOffset;
                    newRect.Width = right - newRect.X + 1;
                }
                // With frozen columns, a range that starts right of the frozen block but at or
                // before the first displayed scrolling column is not drawn by this cell.
                if (frozeColIdx != -1 && colRng[0] > frozeColIdx && colRng[0] <= _outer.FirstDisplayedScrollingColumnIndex)
                {
                    return;
                }
            }
            #endregion

            #region 进行纵向滚动 修改绘制区
            // A range that starts above the first displayed row loses the scrolled-off height from
            // its visible part.
            if (_outer.VerticalScrollingOffset > 0 && rowRng[0] < _outer.FirstDisplayedScrollingRowIndex)
            {
                newRect.Y += _outer.VerticalScrollingOffset;
                newRect.Height -= _outer.VerticalScrollingOffset;
            }
            #endregion
            if (newRect.Width <= 0 || newRect.Height <= 0)
                return;
            var gc = e.Graphics.BeginContainer();
            // The clip is set inside the container, so EndContainer restores the previous clip.
            e.Graphics.SetClip(drawRct);
            // The selection state comes from the cell being painted, not from the top-left cell.
            bool selected = _outer.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected;
            ClearBackground(e, drawRct, selected);
            var drawedCol = _outer.Columns[colIdx];
            var drawedCell = _outer.Rows[rowRng[0]].Cells[colRng[0]];
            // Images are drawn first. Standard checkbox columns cast the value to bool, so a null
            // value throws. Ex checkbox columns draw nothing when ShowAsBlank returns true.
            // Anything else is drawn as text.
            if (drawedCell.FormattedValue is Image)
            {
                DrawCellImage(e, drawedCell, drawRct);
            }
            else if (drawedCol is DataGridViewCheckBoxColumn colCB)
            {
                if (colCB.TrueValue == null)
                {
                    DrawCheckBox(e, drawedCell, drawRct, ((bool)drawedCell.Value) ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                }
                else
                {
                    DrawCellText(e, drawedCell, drawRct, selected);
                }
            }
            else if (drawedCol is DataGridViewCheckBoxColumnEx exCol)
            {
                if (exCol.ShowAsBlank == null || !exCol.ShowAsBlank(drawedCell.RowIndex, drawedCell.ColumnIndex))
                {
                    if (exCol.TrueValue == null)
                    {
                        var state = GetCheckBoxCellState(drawedCell);
                        DrawCheckBox(e, drawedCell, drawRct, state);
                    }
                    else
                    {
                        DrawCellText(e, drawedCell, drawRct, selected);
                    }
                }
            }
            else
            {
                DrawCellText(e, drawedCell, drawRct, selected);
            }
            DrawCellFrameRBLine(e, drawRct);
            e.Graphics.EndContainer(gc);
            e.Handled = true;
        }

        private System.Windows.Forms.VisualStyles.CheckBoxState GetCheckBoxCellState(DataGridViewCell cell)
        {
            System.Windows.Forms.VisualStyles.CheckBoxState rlt;
            // A non-editable cell shows the disabled glyph.
            if (((bool)cell.Value))
            {
                if (_outer.IsCellEditable(cell.RowIndex, cell.ColumnIndex))
                    rlt = System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal;
                else
                    rlt = System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled;
            }
            else
            {
                if (_outer.IsCellEditable(cell.RowIndex, cell.ColumnIndex))
                    rlt = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
                else
                    rlt = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled;
            }
            return rlt;

        }

        protected virtual Rectangle AdjustCellBound(int colIdx, int rowIdx, Rectangle cellBound)
        {
            bool changed = false;
            int width = cellBound.Width, height = cellBound.Height;
            // Without a horizontal bar, the last visible column is stretched to the control edge
            // when fewer than 3 pixels remain. Example: right edge at 498 in a 500-pixel grid
            // gives a width up to 500.
            if (!_outer.HScrollBar.Visible && colIdx == _outer.LastVisibleColumnIndex)
            {
                if (_outer.Width - cellBound.Right < 3)
                {
                    width = _outer.Width - cellBound.Left;
                    changed = true;
                }
            }
            if (!_outer.VScrollBar.Visible && rowIdx == _outer.LastVisibleRowIndex)
            {
                if (_outer.Height - cellBound.Bottom < 3)
                {
                    height = _outer.Height - cellBound.Top;
                    changed = true;
                }
            }
            if (!changed)
                return cellBound;
            return new Rectangle(cellBound.X, cellBound.Y, width, height);
        }

        protected virtual void DrawCheckBox(DataGridViewCellPaintingEventArgs e,
            DataGridViewCell cell,
            Rectangle cellBounds,
            System.Windows.Forms.VisualStyles.CheckBoxState chkState)
        {
            int rectHeight = 16;
            // A 16-pixel glyph is centred in the range rectangle.
            var pt = new Point((cellBounds.Left + cellBounds.Right - rectHeight) / 2, (cellBounds.Top + cellBounds.Bottom - rectHeight) / 2);
            CheckBoxRenderer.DrawCheckBox(e.Graphics, pt, chkState);
        }

        protected virtual void DrawCellText(DataGridViewCellPaintingEventArgs e,
            DataGridViewCell cell,
            Rectangle cellBoundSum,
            bool isSelected)
        {
            string cellText = (cell.FormattedValue?.ToString()) ?? "";
            // Empty text draws nothing, not even a keyword mark.
            if (string.IsNullOrEmpty(cellText))
                return;
            var textFormatFlags = AlignmentToTextFormatFlags(e);
            var padding = e.CellStyle.Padding;
            Rectangle drawRect = new Rectangle(cellBoundSum.X + padding.Left, cellBoundSum.Top + padding.Top,
                cellBoundSum.Width - padding.Horizontal, cellBoundSum.Height - padding.Vertical);
            string[] lines;
            // Without wrap mode the text splits only at line breaks. With wrap mode it is also
            // broken to the padded width.
            if (e.CellStyle.WrapMode != DataGridViewTriState.True)
            {
                lines = Util.SplitLine(cellText);
            }
            else
            {
                lines = Util.SplitLineAutoWrap(cellText, e.CellStyle.Font, drawRect.Width);
            }
            if (lines.Length == 0)
                return;

            // Line height is the font line height rounded up, plus 2, plus the bottom padding.
            // Example: 12.3 gives 13 + 2 + 1 = 16 with padding 1.
            int lineHLen = (int)Math.Ceiling(Util.CalcTextLineHeight("", e.CellStyle.Font)) + 2 + e.CellStyle.Padding.Bottom;
            int curY;
            if ((textFormatFlags & TextFormatFlags.VerticalCenter) != 0)
            {
                // Vertically centred only when all lines fit. Example: a 40-pixel area with two
                // 16-pixel lines starts 4 pixels down.
                int totalH = lineHLen * lines.Length;
                if (drawRect.Height >= totalH)
                    curY = drawRect.Top + (drawRect.Height - lineHLen * lines.Length) / 2;
                else
                    curY = drawRect.Top;
            }
            else
            {
                curY = drawRect.Top;
            }
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                var curDrawRct = new Rectangle(drawRect.Left, curY, drawRect.Width, lineHLen);
                if (curDrawRct.Top < cellBoundSum.Top)
                {
                    curY += lineHLen;
                    continue;
                }
                // Lines that start below the range bottom are not drawn.
                if (curDrawRct.Top > cellBoundSum.Bottom)
                    break;
                DataGridViewCellDrawUtil.DrawText(
                    cell,
                    e.Graphics, e.CellStyle, curDrawRct,
                    line);
                // The keyword is looked for in each drawn line separately.
                MarkKeyword(e, cell, line, curDrawRct);
                curY += lineHLen;
            }
        }

        #region Mark Keyword
        protected virtual void MarkKeyword(DataGridViewCellPaintingEventArgs e)
        {
            // Whole-cell path: searches the cell's formatted text inside its own bounds.
            if (string.IsNullOrEmpty(_outer.Keyword))
                return;
            if (!_outer.ShouldCheckKeyword(e.RowIndex, e.ColumnIndex))
                return;
            string content = _outer.Rows[e.RowIndex].Cells[e.ColumnIndex].FormattedValue?.ToString() ?? "";
            MarkKeyword(e, content, e.CellBounds, _outer.Keyword);
        }

        protected virtual void MarkKeyword(DataGridViewCellPaintingEventArgs e, DataGridViewCell cell,
            string cellText, RectangleF txtBound)
        {
            if (string.IsNullOrEmpty(_outer.Keyword))
                return;
            if (!_outer.ShouldCheckKeyword(cell.RowIndex, cell.ColumnIndex))
                return;
            MarkKeyword(e, cellText, txtBound, _outer.Keyword);
        }

        protected virtual void MarkKeyword(DataGridViewCellPaintingEventArgs e, string cellText, RectangleF txtBound,
            string keyword)
        {
            // Matching ignores case unless KeywordCaseSensitive is set. Only the first occurrence
            // is marked.
            if (string.IsNullOrEmpty(keyword) || string.IsNullOrEmpty(cellText))
                return;
            var cmpText = cellText;
            var cmpKeyword = keyword;
            if (!_outer.KeywordCaseSensitive)
            {
                cmpText = cellText.ToLower();
                cmpKeyword = keyword.ToLower();
            }
            int idx = cmpText.IndexOf(cmpKeyword);
            if (idx < 0)
                return;
            Font font = e.CellStyle.Font;
            var calcedBound = CalcCellTextBound(e, cellText, txtBound, font);
            var front = cellText.Substring(0, idx);
            Size frontSz = MeasureTextSize(front, font);
            Size ksz = MeasureTextSize(keyword, font);
            int leading = CalcFontLeading(font);
            float left;
            if (!string.IsNullOrEmpty(front))
            {
                // The mark starts after the measured text before the match, corrected by half the
                // font padding.
                left = calcedBound.Left + frontSz.Width - leading / 2;
            }
            else
            {
                left = calcedBound.Left + leading / 2;
            }
            // The right edge is cut at the text bound and pulled in by the padding.
            float right = Math.Min(calcedBound.Right, left + ksz.Width) - leading;
            int frontCnt = Util.CountLine(front, 1);
            // Util.CountLine(front, 1) gives a count that moves the mark down by whole keyword
            // heights; a count of 1 keeps it on the first line.
            float top = calcedBound.Top + ksz.Height * (frontCnt - 1);
            RectangleF kRct = new RectangleF(left, top, right - left, ksz.Height);
            _comSolidBrush.Color = _outer.KeywordBgColor;
            e.Graphics.FillRectangle(_comSolidBrush, kRct);
        }

        protected virtual RectangleF CalcCellTextBound(DataGridViewCellPaintingEventArgs e,
            string cellText, RectangleF cellBound, Font font)
        {
            // The measured text size is capped to the cell and then placed by the cell's
            // alignment. Example: a 100x20 bound with 40x14 text and MiddleCenter gives an offset
            // of (30, 3).
            SizeF txtSz = MeasureTextSize(cellText, font);
            txtSz.Height = Math.Min(txtSz.Height, cellBound.Height);
            txtSz.Width = Math.Min(txtSz.Width, cellBound.Width);
            RectangleF rlt = new RectangleF(cellBound.Location, txtSz);

            switch (e.CellStyle.Alignment)
            {
                case DataGridViewContentAlignment.MiddleLeft:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.MiddleRight:
                    rlt.Y += (cellBound.Height - txtSz.Height) / 2;
                    break;
                case DataGridViewContentAlignment.BottomLeft:
                case DataGridViewContentAlignment.BottomCenter:
                case DataGridViewContentAlignment.BottomRight:
                    rlt.Y += cellBound.Height - txtSz.Height;
                    break;
                default:
                    break;
            }
            switch (e.CellStyle.Alignment)
            {
                case DataGridViewContentAlignment.TopCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.BottomCenter:
                    rlt.X += (cellBound.Width - txtSz.Width) / 2;
                    break;
                case DataGridViewContentAlignment.TopRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.BottomRight:
                    rlt.X += cellBound.Width - txtSz.Width;
                    break;
                default:
                    break;
            }
            return rlt;
        }

        #endregion


        protected virtual Rectangle CalcBoundSum(DataGridViewCellPaintingEventArgs e, int[] rowRng, int[] colRng)
        {
            //只绘制 rowRng 与  colRng 表示区域的左上 cell
            int colIdx = e.ColumnIndex, rowIdx = e.RowIndex;

            // Measures back from this cell to the range's first visible column and first visible
            // row, then sums the visible widths and heights of the whole range.
            Rectangle curBound = e.CellBounds;
            int boundLeft = curBound.Left;
            for (int i = colIdx - 1; i >= colRng[0]; i--)
            {
                if (!_outer.Columns[i].Visible)
                    continue;
                boundLeft -= _outer.Columns[i].Width;
            }
            int boundTop = curBound.Top;
            // The loop subtracts the visible rows above this row back to the range start.
            for (int i = rowIdx - 1; i >= rowRng[0]; i--)
            {
                if (!_outer.Rows[i].Visible)
                    continue;
                boundTop -= _outer.Rows[i].Height;
            }
            int boundHeight = 0;
            for (int i = rowRng[0]; i <= rowRng[1]; i++)
            {
                if (!_outer.Rows[i].Visible)
                    continue;
                boundHeight += _outer.Rows[i].Height;
            }
            int boundWidth = 0;
            for (int i = colRng[0]; i <= colRng[1]; i++)
            {
                if (!_outer.Columns[i].Visible)
                    continue;
                boundWidth += _outer.Columns[i].Width;
            }

            // With headers hidden, a range at the first displayed row gets one extra pixel of
            // height.
            if (!_outer.ColumnHeadersVisible && rowRng[0] == _outer.FirstDisplayedScrollingRowIndex)
            {
                boundHeight += 1;
            }

            if (!_outer.HScrollBar.Visible && colRng[1] == _outer.LastVisibleColumnIndex)
            {
                int hBrdSz = FormUtil.GetBorderSize(_outer.BorderStyle).Width;
                // A last column within padding plus border of the control edge is stretched to
                // that edge, minus the vertical bar width when the bar is visible.
                if (_outer.Width - curBound.Right <= _outer.DefaultPadding.Horizontal + hBrdSz)
                {
                    boundWidth = _outer.Width - boundLeft;
                    if (_outer.VerticalScrollBar.Visible)
                        boundWidth = Math.Max(0, boundWidth - SystemInformation.VerticalScrollBarWidth);
                }
            }
            if (!_outer.VScrollBar.Visible && rowRng[1] == _outer.LastVisibleRowIndex)
            {
                int vBrdSz = FormUtil.GetBorderSize(_outer.BorderStyle).Height;
                // The last visible row is stretched to the control bottom in the same way.
                if (_outer.Height - curBound.Bottom <= _outer.DefaultPadding.Vertical + vBrdSz)
                {
                    boundHeight = _outer.Height - boundTop;
                }
            }
            return new Rectangle(boundLeft, boundTop, boundWidth, boundHeight);
        }

        protected virtual void DrawCellImage(DataGridViewCellPaintingEventArgs e,
            DataGridViewCell cell, Rectangle cellBoundSum)
        {
            var img = cell.FormattedValue as Image;
            // The cell must be a DataGridViewImageCell. Stretch fills the rectangle, Zoom keeps
            // the aspect ratio, and any other layout draws at natural size only when the image
            // fits.
            var layout = ((cell as DataGridViewImageCell).ImageLayout);
            switch (layout)
            {
                case DataGridViewImageCellLayout.Stretch:
                    DrawStretchImage(e, cellBoundSum, img);
                    break;
                case DataGridViewImageCellLayout.Zoom:
                    DrawZoomImage(e, cellBoundSum, img);
                    break;
                case DataGridViewImageCellLayout.NotSet:
                default:
                    if (img.Width <= cellBoundSum.Width && img.Height <= cellBoundSum.Height)
                    {
                        DrawNormalImage(e, cellBoundSum, img);
                    }
                    else
                    {
                        DrawZoomImage(e, cellBoundSum, img);
                    }
                    break;
            }
        }

        private static void DrawNormalImage(DataGridViewCellPaintingEventArgs e, Rectangle cellBoundSum, Image img)
        {
            // A fitting image is centred. Example: a 20x20 image in a 60x30 area is drawn at
            // offset (20, 5).
            int x = cellBoundSum.Left + (cellBoundSum.Width - img.Width) / 2;
            int y = cellBoundSum.Top + (cellBoundSum.Height - img.Height) / 2;
            e.Graphics.DrawImage(img, x, y);
        }

        private void DrawZoomImage(DataGridViewCellPaintingEventArgs e, Rectangle cellBoundSum, Image img)
        {
            // A wider-than-tall image is scaled to the area's height, otherwise to its width. Both
            // are placed at the top-left corner.
            Rectangle dest = img.Width > img.Height ? CalcImageRectByHeight(img, cellBoundSum)
                : CalcImageRectByWidth(img, cellBoundSum);
            e.Graphics.DrawImage(img, dest);
        }

        private static void DrawStretchImage(DataGridViewCellPaintingEventArgs e, Rectangle cellBoundSum, Image img)
        {
            e.Graphics.DrawImage(img, cellBoundSum);
        }

        protected virtual Rectangle CalcImageRectByHeight(Image img, Rectangle cellBoundSum)
        {
            // The width follows the cell height scaled by the image's aspect ratio.
            float ratio = (float)img.Width / img.Height;
            // Example: a 200x100 image in a 30-pixel-high area gives 60x30.
            return new Rectangle(cellBoundSum.Left, cellBoundSum.Top, (int)(cellBoundSum.Height * ratio), cellBoundSum.Height);
        }

        protected virtual Rectangle CalcImageRectByWidth(Image img, Rectangle cellBoundSum)
        {
            // The height follows the area width scaled by the image's aspect ratio.
            float ratio = (float)img.Height / img.Width;
            return new Rectangle(cellBoundSum.Left, cellBoundSum.Top, cellBoundSum.Width, (int)(cellBoundSum.Width * ratio));
        }
    }

    #endregion

    #endregion

    #region Addition Paint chs
    protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
    {
        base.OnRowPostPaint(e);
        // Cut mode draws dashed borders after the row's own painting, so they stay on top.
        if (InCutMode)
        {
            DrawCutLineBorder(e);
        }
    }

    protected virtual void DrawCutLineBorder(DataGridViewRowPostPaintEventArgs e)
    {
        var rowBound = e.RowBounds;
        // Rows outside every cut range get no border.
        int[] cutRng = CutRowRanges.Find(i => i[0] <= e.RowIndex && e.RowIndex <= i[1]);
        if (cutRng == null)
        {
            return;
        }
        int top = rowBound.Top;
        int bottom = rowBound.Bottom - 1;
        int left = rowBound.Left;
        // The right end moves by the horizontal offset, so the box ends at the row's full right
        // edge even when scrolled.
        int right = rowBound.Right + HorizontalScrollingOffset;
        List<Point> pts = new List<Point>();
        // The top edge is drawn on a range's first row and the bottom edge on its last. Every row
        // adds its left and right sides, so a multi-row range gets one dashed box.
        if (cutRng[0] == e.RowIndex)
        {
            pts.Add(new Point(left, top));
            pts.Add(new Point(right, top));
        }
        if (cutRng[1] == e.RowIndex)
        {
            pts.Add(new Point(left, bottom));
            pts.Add(new Point(right, bottom));
        }
        pts.Add(new Point(left, top));
        pts.Add(new Point(left, bottom));
        pts.Add(new Point(right, top));
        pts.Add(new Point(right, bottom));
        // The points are taken in pairs, one line per pair.
        for (int i = 0; i < pts.Count - 1; i += 2)
        {
            e.Graphics.DrawLine(CutBorderPen, pts[i], pts[i + 1]);
        }
    }

    protected virtual void UpdateDataCellColorBySelectStatus(DataGridViewCellPaintingEventArgs e)
    {
        // The getters set both colours on every paint. In rows that hold a selected cell, the
        // unselected cells get the SelectedRowColor tint.
        e.CellStyle.ForeColor = NormalColorGetter(e.RowIndex, e.ColumnIndex);
        e.CellStyle.BackColor = NormalBgColorGetter(e.RowIndex, e.ColumnIndex);
        if (!AllowSelectionBackgroundColor) return;
        if (!ExistCellSelectedInRow(e.RowIndex))
            return;
        var curCell = Rows[e.RowIndex].Cells[e.ColumnIndex];
        if (SelectedCells.Contains(curCell))
            return;
        e.CellStyle.BackColor = Util.AndColor(e.CellStyle.BackColor, SelectedRowColor);
    }

    protected virtual void DrawCellDefault(DataGridViewCellPaintingEventArgs e)
    {
        // Paints every part through DataGridView's own cell painting.
        e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
    }

    protected HitTestInfo HitTest()
    {
        // Hit-tests at the current cursor position instead of an event's point.
        var mousePos = PointToClient(Cursor.Position);
        return HitTest(mousePos.X, mousePos.Y);
    }

    protected virtual int[] GetDataRowDrawRange(int colIdx, int rowIdx)
    {
        // 修正DataGridViewEx 多单元格选择/拷贝/粘贴的功能
        if (DataCellRowRangeGetter == null) return new int[] { rowIdx, rowIdx };
        return DataCellRowRangeGetter(colIdx, rowIdx);
    }

    protected virtual int[] GetDataColDrawRange(int colIdx, int rowIdx)
    {
        if (DataCellColRangeGetter == null) return new int[] { colIdx, colIdx };
        return DataCellColRangeGetter(colIdx, rowIdx);
    }

    public virtual DataGridViewCell GetLBCell(int colIdx, int rowIdx)
    {
        var rowRng = GetDataRowDrawRange(colIdx, rowIdx);
        var colRng = GetDataColDrawRange(colIdx, rowIdx);
        // Returns the cell at the range's first row and first column, whose value a merged range
        // displays.
        return Rows[rowRng[0]].Cells[colRng[0]];
    }

    #endregion
}
