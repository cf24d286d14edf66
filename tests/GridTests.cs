/*
 * Tests the Melmevan grid, its column types, its export to Excel and CSV, the schedule panel and
 * the drawing-option panels, each placed in a real, shown WinForms window. Host docks the control
 * into a HostForm, shows it and pumps messages before the test acts on it. Exceptions raised in
 * the message loop are gathered in the shared UiErrors list by the static constructor's handler.
 * HostForm.Dispose rethrows them at the end of each test's using scope. Paint and CountPixels
 * check rendering by counting the pixels that match a colour test inside a cell's rectangle. The
 * TestGrid and KeyGrid subclasses call protected mouse and key handlers directly in place of real
 * input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Melmevan;
using Melmevan.Draw2d;
using Melmevan.Forms;
using Xunit;

namespace Tests
{
    public class GridTests
    {
        /// <summary>
        /// Row type for bound grids. The tests read column 0 as Name, column 1 as Num and column 2
        /// as Memo, so SortInfo strings and the Names helper depend on that column order.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public int Num { get; set; }
            public string Memo { get; set; }
        }

        /// <summary>Raises the grid's protected mouse events as a user's click or hover would.</summary>
        private class TestGrid : DataGridViewEx
        {
            /// <summary>
            /// One left-button click at (5,5). A new instance is built on each access, so no two
            /// event arguments share one.
            /// </summary>
            private static MouseEventArgs LeftClick => new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            /// <summary>
            /// Row index -1 stands for the column header row, as DataGridView uses it for header
            /// cells.
            /// </summary>
            public void ClickHeader(int col) => OnColumnHeaderMouseClick(new DataGridViewCellMouseEventArgs(col, -1, 5, 5, LeftClick));
            public void ClickCell(int col, int row) => OnCellMouseClick(new DataGridViewCellMouseEventArgs(col, row, 5, 5, LeftClick));
            /// <summary>
            /// Raises only the enter event; the tests that use it check the cursor right after.
            /// </summary>
            public void Hover(int col, int row) => OnCellMouseEnter(new DataGridViewCellEventArgs(col, row));
        }

        /// <summary>
        /// Returns a fresh list on each call. Num holds pairs of ties (2,2,1,1) for the
        /// multi-column sort to break. The three-line memo on "a" makes its row taller under auto
        /// height. "bb" is the only name containing "b", for the keyword test.
        /// </summary>
        private static List<Item> Items() => new List<Item>
        {
            new Item { Name = "c", Num = 2, Memo = "x" },
            new Item { Name = "a", Num = 1, Memo = "line1\nline2\nline3" },
            new Item { Name = "bb", Num = 2, Memo = "y" },
            new Item { Name = "d", Num = 1, Memo = "z" },
        };

        /// <summary>
        /// Shared by every test. Host clears it before each window opens, and HostForm.Dispose
        /// drains it when the window closes.
        /// </summary>
        private static readonly List<Exception> UiErrors = new List<Exception>();

        static GridTests()
        {
            // An exception in the message loop would open Mono's error dialog and stall the run;
            // it is kept and rethrown when the test's window closes.
            Application.ThreadException += (s, e) => UiErrors.Add(e.Exception);
        }

        private class HostForm : Form
        {
            /// <summary>
            /// The base dispose runs first, so the window is torn down before any throw. The list
            /// is copied and cleared before throwing, so the next test starts empty. The throw
            /// happens only when disposing is true, as from the using scope, and not from a
            /// finalizer. It then fails the test that owned the window.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                var errors = UiErrors.ToArray();
                UiErrors.Clear();
                if (disposing && errors.Length > 0) throw new AggregateException(errors);
            }
        }

        /// <summary>
        /// Returns the shown HostForm with the control filling its client area. The default size is
        /// 700 by 400 unless the caller passes another.
        /// </summary>
        private static Form Host(Control c, int w = 700, int h = 400)
        {
            UiErrors.Clear();
            var f = new HostForm { ClientSize = new Size(w, h), ShowInTaskbar = false };
            c.Dock = DockStyle.Fill;
            f.Controls.Add(c);
            f.Show();
            // Mono creates the form's binding context on first use and then rebinds the grid,
            // which ends an edit in progress; create it before any edit.
            _ = f.BindingContext;
            // Lets the messages from showing the form run before the test touches the control.
            Application.DoEvents();
            return f;
        }

        /// <summary>
        /// The bitmap is the control's current size and is owned by the caller, so the tests wrap
        /// it in using.
        /// </summary>
        private static Bitmap Paint(Control c)
        {
            var bmp = new Bitmap(c.Width, c.Height);
            c.DrawToBitmap(bmp, new Rectangle(Point.Empty, c.Size));
            return bmp;
        }

        /// <summary>
        /// The scan is clamped to the bitmap. A rectangle starting at x = -3 with width 10 scans
        /// columns 0 through 6, and an empty or fully outside rectangle yields 0. Each matching
        /// pixel adds one.
        /// </summary>
        private static int CountPixels(Bitmap bmp, Rectangle rct, Func<Color, bool> match)
        {
            int n = 0;
            for (int x = Math.Max(0, rct.Left); x < Math.Min(bmp.Width, rct.Right); x++)
                for (int y = Math.Max(0, rct.Top); y < Math.Min(bmp.Height, rct.Bottom); y++)
                    if (match(bmp.GetPixel(x, y))) n++;
            return n;
        }

        /// <summary>
        /// Joins the column-0 values of every row in display order. With AllowUserToAddRows off,
        /// RowCount counts only data rows, giving for example "a,bb,c,d".
        /// </summary>
        private static string Names(DataGridView grid) => string.Join(",", Enumerable.Range(0, grid.RowCount).Select(i => grid.Rows[i].Cells[0].Value));

        [Fact]
        public void Grid_DrawsHeadersRowNumbersKeywordLinksAndMovesRows()
        {
            var grid = new TestGrid { RowNumberVisible = true, AllowAutoAdjustRowHeight = true, AllowUserToAddRows = false };
            using var form = Host(grid);
            grid.DataSource = new SortableBindingList<Item>(Items());
            // "Key" spans columns 0 and 1 in header row 0, with Name and Num under it in row 1.
            // Memo spans both header rows through RowCount = 2.
            grid.ExColHeaders = new List<DataGridViewExColHeader>
            {
                new DataGridViewExColHeader { Text = "Key", RowIdx = 0, MinColIdx = 0, MaxColIdx = 1 },
                new DataGridViewExColHeader { Text = "Name", RowIdx = 1, MinColIdx = 0, MaxColIdx = 0 },
                new DataGridViewExColHeader { Text = "Num", RowIdx = 1, MinColIdx = 1, MaxColIdx = 1 },
                new DataGridViewExColHeader { Text = "Memo", RowIdx = 0, RowCount = 2, MinColIdx = 2, MaxColIdx = 2 },
            };
            // two header rows, and the three-line memo makes its row taller than the others
            Assert.Equal(grid.HeaderRowHeight * 2, grid.ColumnHeadersHeight);
            Assert.True(grid.Rows[1].Height > grid.Rows[0].Height);

            // a header click sorts by that column, a second click reverses it
            grid.ClickHeader(0);
            // A first click sorts ascending by Name.
            Assert.Equal("a,bb,c,d", Names(grid));
            Assert.Equal("Name asc", grid.SortInfo);
            grid.ClickHeader(0);
            // The second click on the same column reverses the order, so the rows now read
            // d,c,bb,a.
            Assert.Equal("d,c,bb,a", Names(grid));
            Assert.Equal("Name desc", grid.SortInfo);

            // row numbers and the keyword mark are painted
            grid.ShouldCheckKeyword = (r, c) => c == 0;
            // ShouldCheckKeyword restricts marking to column 0. In the current order row 2 holds
            // "bb" and row 1 holds "c".
            grid.MarkKeyword("b", Color.FromArgb(255, 255, 0));
            using (var bmp = Paint(grid))
            {
                var rowHeader = grid.GetCellDisplayRectangle(-1, 0, false);
                // Column index -1 is the row header. Dark pixels there are the painted row number.
                Assert.True(CountPixels(bmp, rowHeader, p => p.R < 60 && p.G < 60 && p.B < 60) > 0);
                var keyCell = grid.GetCellDisplayRectangle(0, 2, false);
                // The test matches the yellow marker (255,255,0) painted over the "b" in "bb".
                Assert.True(CountPixels(bmp, keyCell, p => p.R > 200 && p.G > 100 && p.B < 100) > 0);
                // Row 1 holds "c", which has no "b", so no marker pixel may appear there.
                Assert.Equal(0, CountPixels(bmp, grid.GetCellDisplayRectangle(0, 1, false), p => p.R > 200 && p.G > 100 && p.B < 100));
            }

            // hovering a link cell shows the link cursor and the link colour
            grid.DataCellColRangeGetter = (c, r) => new[] { c, c };
            grid.DataCellRowRangeGetter = (c, r) => new[] { r, r };
            // Only the data rows of column 2 (Memo) count as links.
            grid.CellHyperLink.IsLinkCell = (r, c) => r >= 0 && c == 2;
            grid.Hover(2, 0);
            Assert.Equal(grid.CellHyperLink.LinkCursor, grid.Cursor);
            // Moving onto a non-link cell restores the normal cursor.
            grid.Hover(1, 0);
            Assert.Equal(grid.CellHyperLink.NormalCursor, grid.Cursor);

            // moving rows 2 and 3 before row 1; a drop onto a moved row changes nothing
            int orderChanged = 0;
            // Counts the RowOrderChanged events; only the successful move may raise one.
            grid.RowOrderChanged += (s, e) => orderChanged++;
            grid.CurrentCell = grid.Rows[0].Cells[0];
            // The order is d,c,bb,a. Rows 2 (bb) and 3 (a) move in front of row 1 (c). They keep
            // their table order although listed as 3,2, giving d,bb,a,c.
            Assert.True(grid.MoveRows(new List<int> { 3, 2 }, 1));
            Assert.Equal("d,bb,a,c", Names(grid));
            // The moved rows are left selected at their new indices 1 and 2.
            Assert.Equal(new List<int> { 1, 2 }, grid.GetSelectedRows(false));
            // The drop target 2 is itself one of the moved rows, so the call returns false and
            // raises no event.
            Assert.False(grid.MoveRows(new List<int> { 1, 2 }, 2));
            Assert.Equal(1, orderChanged);
        }

        [Fact]
        public void SortableBindingList_SortsBoundGridByOneAndSeveralColumns()
        {
            var grid = new TestGrid { AllowUserToAddRows = false };
            var list = new SortableBindingList<Item>(Items());
            using var form = Host(grid);
            grid.DataSource = list;
            // Sorting through the grid reorders the bound SortableBindingList itself, which the
            // assert reads directly.
            grid.Sort(grid.Columns[1], System.ComponentModel.ListSortDirection.Descending);
            Assert.Equal(new[] { 2, 2, 1, 1 }, list.Select(i => i.Num));

            // several columns: the last clicked column leads, earlier clicks break ties
            grid.AllowMultiColSort = true;
            // Name is clicked, then Num. SortInfo lists them in click order, but Num leads and
            // Name breaks its ties: a,d have Num 1 and bb,c have Num 2.
            grid.ClickHeader(0);
            grid.ClickHeader(1);
            Assert.Equal("Name asc,Num asc", grid.SortInfo);
            Assert.Equal("a,d,bb,c", string.Join(",", list.Select(i => i.Name)));
            Assert.Equal("a,d,bb,c", Names(grid));
            // Clicking the leading column again reverses only it. Num becomes descending while
            // ties stay by Name ascending, giving bb,c,a,d.
            grid.ClickHeader(1);
            Assert.Equal("bb,c,a,d", Names(grid));
            // Renders the multi-sorted grid once, so a paint failure fails the test.
            using (Paint(grid)) { }
        }

        [Fact]
        public void Grid_ExportsToExcelAndCsv()
        {
            var grid = new DataGridViewEx { AllowUserToAddRows = false };
            using var form = Host(grid);
            grid.Columns.Add(new DataGridViewTextBoxExColumn { HeaderText = "Name" });
            grid.Columns.Add(new DataGridViewNumTextBoxColumn { HeaderText = "Num", DecimalPlaces = 2 });
            grid.Columns.Add(new DataGridViewColorColumn { HeaderText = "Color" });
            // The Num values are decimals and the colours are Color values. The third row is
            // hidden next, to check that export skips it.
            grid.Rows.Add("a", 1.5m, Color.Red);
            grid.Rows.Add("b,c", 1234m, Color.Blue);
            grid.Rows.Add("hidden", 0m, Color.Black);
            grid.Rows[2].Visible = false;
            // a disabled number cell exports its disabled text
            grid.CanEditCell = (r, c) => !(r == 1 && c == 1);
            // These are the same two-level headers as in the first test. The Excel sheet
            // reproduces them as merged cells, so data starts on sheet row 3.
            grid.ExColHeaders = new List<DataGridViewExColHeader>
            {
                new DataGridViewExColHeader { Text = "Key", RowIdx = 0, MinColIdx = 0, MaxColIdx = 1 },
                new DataGridViewExColHeader { Text = "Name", RowIdx = 1, MinColIdx = 0, MaxColIdx = 0 },
                new DataGridViewExColHeader { Text = "Num", RowIdx = 1, MinColIdx = 1, MaxColIdx = 1 },
                new DataGridViewExColHeader { Text = "Color", RowIdx = 0, RowCount = 2, MinColIdx = 2, MaxColIdx = 2 },
            };

            var dir = Path.Combine(Path.GetTempPath(), "gridtests");
            Directory.CreateDirectory(dir);
            var xlsx = Path.Combine(dir, "grid.xlsx");
            using (var wb = new XLWorkbook())
            {
                grid.ExportToExcel(wb.AddWorksheet("s"));
                // The workbook is saved and reopened, so the asserts read what was written to the
                // file.
                wb.SaveAs(xlsx);
            }
            using (var wb = new XLWorkbook(xlsx))
            {
                var ws = wb.Worksheet("s");
                // The merged ranges mirror ExColHeaders: Key spans columns A to B, and Color spans
                // rows 1 and 2.
                Assert.True(ws.Range("A1:B1").IsMerged());
                Assert.True(ws.Range("C1:C2").IsMerged());
                Assert.Equal("Key", ws.Cell(1, 1).GetString());
                Assert.Equal("Num", ws.Cell(2, 2).GetString());
                // The number is stored as 1.5 and shown with DecimalPlaces 2 through the number
                // format checked next. Colours are written as "(R G B)" text.
                Assert.Equal(new[] { "a", "1.5", "(255 0 0)" }, Enumerable.Range(1, 3).Select(c => ws.Cell(3, c).GetString()));
                Assert.Equal("###,##0.00", ws.Cell(3, 2).Style.NumberFormat.Format);
                // Cell (1,1) is not editable and no DisabledText is set, so it exports "-". "b,c"
                // is written unchanged.
                Assert.Equal(new[] { "b,c", "-", "(0 0 255)" }, Enumerable.Range(1, 3).Select(c => ws.Cell(4, c).GetString()));
                // Sheet row 5 is empty because the hidden row was not exported.
                Assert.True(ws.Cell(5, 1).IsEmpty());
            }

            var csv = Path.Combine(dir, "grid.csv");
            using (var writer = new CsvFileWriter(new CsvFile(csv)))
                grid.ExportToCsv(writer);
            var rows = new List<List<string>>();
            using (var reader = new CsvFileReader(new CsvFile(csv)))
            {
                var cols = new List<string>();
                while (reader.ReadRow(cols)) rows.Add(new List<string>(cols));
            }
            // The CSV has one header row of the lowest-level column names and the two visible data
            // rows. The hidden row and the "Key" group header are absent.
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "Name", "Num", "Color" }, rows[0]);
            Assert.Equal(new[] { "a", "1.5", "(255 0 0)" }, rows[1]);
            // "b,c" comes back as one field despite its comma.
            Assert.Equal(new[] { "b,c", "-", "(0 0 255)" }, rows[2]);
        }

        [Fact]
        public void Grid_TextNumberCheckAndKeyValueColumnsEditAndShow()
        {
            var grid = new TestGrid { AllowUserToAddRows = false };
            using var form = Host(grid);
            var colNum = new DataGridViewNumTextBoxColumn { DecimalPlaces = 2, DisabledText = "n/a" };
            var colCheck = new DataGridViewCheckBoxColumnEx { TrueValue = "yes", FalseValue = "no" };
            var colKey = new DataGridViewComboBoxColumn { CellTemplate = new DataGridViewKeyValuePairCmbCell<int, string>(), DisplayMember = "Value", ValueMember = "Key" };
            colKey.Items.AddRange(new KeyValuePair<int, string>(1, "one"), new KeyValuePair<int, string>(2, "two"));
            grid.Columns.AddRange(new DataGridViewTextBoxExColumn { ImeMode = ImeMode.Off }, colNum, colCheck, colKey);
            // Row 0 starts with a null name and an unchecked box, and row 1 with a checked one.
            // The combo cells hold keys 2 and 1.
            grid.Rows.Add(null, 1234.5m, false, 2);
            grid.Rows.Add("b", 2m, true, 1);
            // Only row 0 is editable, which the check-box clicks and the disabled number cells
            // below rely on.
            grid.CanEditCell = (r, c) => r == 0;

            // text: null reads as empty, and an edit is stored
            Assert.Equal("", grid.Rows[0].Cells[0].Value);
            grid.CurrentCell = grid.Rows[0].Cells[0];
            grid.BeginEdit(true);
            // The column's ImeMode carries over to its editing control.
            Assert.Equal(ImeMode.Off, grid.EditingControl.ImeMode);
            grid.EditingControl.Text = "typed";
            grid.EndEdit();
            Assert.Equal("typed", grid.Rows[0].Cells[0].Value);

            // check box: a click toggles an editable cell only
            grid.ClickCell(2, 0);
            grid.ClickCell(2, 1);
            Assert.Equal(true, grid.Rows[0].Cells[2].Value);
            Assert.Equal(true, grid.Rows[1].Cells[2].Value);
            // The formatted value shows the column's TrueValue text.
            Assert.Equal("yes", grid.Rows[0].Cells[2].FormattedValue);
            // a cell without a value counts as unchecked
            grid.Rows[0].Cells[2].Value = null;
            Assert.Equal("no", grid.Rows[0].Cells[2].FormattedValue);
            // InvertAll treats the null cell as unchecked and turns it true.
            colCheck.InvertAll();
            Assert.Equal(true, grid.Rows[0].Cells[2].Value);
            grid.Rows[0].Cells[2].Value = null;
            // Clicking a null cell also sets it to true.
            grid.ClickCell(2, 0);
            Assert.Equal(true, grid.Rows[0].Cells[2].Value);

            // key/value combo: the editor selects by key and stores the chosen key
            grid.CurrentCell = grid.Rows[0].Cells[3];
            grid.BeginEdit(true);
            var cmb = (ComboBox)grid.EditingControl;
            // Key 2 is the second item, so the editor opens at index 1.
            Assert.Equal(1, cmb.SelectedIndex);
            cmb.DroppedDown = true;
            cmb.SelectedIndex = 0;
            cmb.DroppedDown = false;
            // Pumps messages so the drop-down close is handled and the choice is committed. Index
            // 0 stores key 1.
            Application.DoEvents();
            Assert.Equal(1, grid.Rows[0].Cells[3].Value);
            // closed without an item chosen, the cell keeps its key
            grid.BeginEdit(true);
            cmb = (ComboBox)grid.EditingControl;
            cmb.SelectedIndex = -1;
            cmb.DroppedDown = true;
            cmb.DroppedDown = false;
            Application.DoEvents();
            // After an open and close with no item chosen (-1), the stored key stays 1.
            Assert.Equal(1, grid.Rows[0].Cells[3].Value);

            // number: shown with its decimal places; disabled cells show the disabled text. Mono's text
            // box cell swaps in its own editor, so the number editor is driven as the grid hands it over.
            var numCell = grid.Rows[0].Cells[1];
            // With DecimalPlaces 2 the value 1234.5 is shown with grouping and two decimals.
            Assert.Equal("1,234.50", numCell.FormattedValue);
            // Row 1 is not editable, so its number cell counts as disabled. Its export value
            // becomes the column's DisabledText "n/a".
            Assert.True(colNum.IsCellDisabled(1, 1));
            Assert.Equal("n/a", grid.ObjToXlValue(1, 1, 2m));
            var numEd = new DataGridViewNumTextBoxColumn.NumEditCtrl { EditingControlDataGridView = grid };
            // Copies the column's number settings onto the hand-built editor.
            colNum.ApplyNumStyle(numEd);
            numEd.EditingControlFormattedValue = numCell.FormattedValue;
            Assert.Equal(1234.5m, numEd.Value);
            numEd.Value = 7.25m;
            // Mirrors the grid's commit: the editor's formatted text is parsed back by the cell
            // into a decimal.
            numCell.Value = numCell.ParseFormattedValue(numEd.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit), numCell.InheritedStyle, null, null);
            Assert.Equal(7.25m, numCell.Value);
            using (Paint(grid)) { }
        }

        [Fact]
        public void Grid_ColorLineStyleAndFontColumnsEditAndShow()
        {
            var grid = new DataGridViewEx { AllowUserToAddRows = false };
            using var form = Host(grid);
            // Every row gets a red line of width 2. The paint check at the end relies on the red
            // colour.
            var colStyle = new DataGridViewLineStyleComboBoxColumn { LineColorGetter = r => Color.Red, LineWidthGetter = r => 2 };
            grid.Columns.AddRange(new DataGridViewColorColumn(), new DataGridViewHistoryColorColumn(), colStyle, new DataGridViewFontColumn());
            var font = new FontAttrib { FontFamily = FontFamily.GenericSansSerif.Name, Size = 9, Color = Color.Green };
            grid.Rows.Add(Color.Red, Color.Blue, LineStyle.Dash, font);

            // The colour cell formats its value with Util.ColorToString.
            Assert.Equal(Util.ColorToString(Color.Red), grid.Rows[0].Cells[0].FormattedValue);
            Assert.Equal("Dash", grid.Rows[0].Cells[2].FormattedValue);

            // colour and history colour: Mono's text box cell swaps in its own editor, so each editor
            // is driven as the grid hands it over and its value parsed back by the cell
            var colorCell = grid.Rows[0].Cells[0];
            var colorEd = new DataGridViewColorColumn.ColorEditControl { EditingControlFormattedValue = colorCell.FormattedValue };
            // Colours are compared as ARGB values, since Color equality also compares names.
            Assert.Equal(Color.Red.ToArgb(), colorEd.SelectedColor.ToArgb());
            colorEd.SelectedColor = Color.Lime;
            colorCell.Value = colorCell.ParseFormattedValue(colorEd.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit), colorCell.InheritedStyle, null, null);
            Assert.Equal(Color.Lime.ToArgb(), ((Color)colorCell.Value).ToArgb());

            var histCell = grid.Rows[0].Cells[1];
            // The history editor is attached to the grid and added to the form before it is used.
            var hist = new DataGridViewHistoryColorColumn.ColorEditControl { EditingControlDataGridView = grid };
            form.Controls.Add(hist);
            hist.Argbs = new List<Argb> { new Argb(Color.Blue), new Argb(Color.Yellow) };
            hist.EditingControlFormattedValue = histCell.FormattedValue;
            // The cell's blue matches the first history entry, so index 0 is selected.
            Assert.Equal(0, hist.SelectedIndex);
            hist.ComboBox.SelectedIndex = 1;
            // Choosing another entry in the inner combo marks the editor's value as changed.
            Assert.True(hist.EditingControlValueChanged);
            histCell.Value = histCell.ParseFormattedValue(hist.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit), histCell.InheritedStyle, null, null);
            Assert.Equal(Color.Yellow.ToArgb(), ((Color)histCell.Value).ToArgb());

            // line style: the combo opens on the current style and the choice is stored
            grid.CurrentCell = grid.Rows[0].Cells[2];
            grid.BeginEdit(true);
            var cmb = (ComboBox)grid.EditingControl;
            // The editing combo opens on the cell's current style.
            Assert.Equal(LineStyle.Dash, cmb.SelectedItem);
            cmb.SelectedItem = LineStyle.DashDot;
            grid.EndEdit();
            Assert.Equal(LineStyle.DashDot, grid.Rows[0].Cells[2].Value);

            // font: the edit panel shows a font and hands back the edited one on OK
            var pnl = new FontColumEditPanel();
            form.Controls.Add(pnl);
            pnl.EditingControlFormattedValue = grid.Rows[0].Cells[3].FormattedValue;
            Assert.Equal(font.Name, pnl.FontAttrib.Name);
            FontAttrib okValue = null;
            pnl.OkClick += (s, e) => okValue = pnl.FontAttrib;
            pnl.FontAttrib = new FontAttrib { FontFamily = font.FontFamily, Size = 14, Color = Color.Navy, Style = FontStyle.Bold };
            pnl.PrepareEditingControlForEdit(true);
            // The OK button is a private field of the panel, so it is fetched by reflection.
            // PerformClick raises OkClick, which captures the edited font.
            var ok = (Button)typeof(FontColumEditPanel).GetField("btnOk", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(pnl);
            ok.PerformClick();
            // The edited size 14 comes back as DisplaySize, together with the bold style and the
            // navy colour.
            Assert.Equal(14, okValue.DisplaySize);
            Assert.Equal(FontStyle.Bold, okValue.Style);
            Assert.Equal(Color.Navy.ToArgb(), okValue.Color.ToArgb());

            // the line-style cell draws its line in the row's colour
            using var bmp = Paint(grid);
            // Red pixels in the line-style cell come from LineColorGetter.
            Assert.True(CountPixels(bmp, grid.GetCellDisplayRectangle(2, 0, false), p => p.R > 200 && p.G < 80 && p.B < 80) > 0);
        }

        [Fact]
        public void SchedulePanel_ColoursDayColumnsByWeekday()
        {
            var pnl = new SchedulePanel();
            using var form = Host(pnl, 900, 200);
            pnl.FirstDay = new DateTime(2024, 2, 1);
            // The days run from the first of February for 40 days. That February has 29 days, so
            // day index 29 falls on the first of March.
            pnl.DayCount = 40;
            // Picks the single nested grid with one column per day that is taller than 40 pixels.
            var dayGrid = AllControls(pnl).OfType<DataGridViewEx>().Single(g => g.ColumnCount == 40 && g.Height > 40);
            Assert.Equal(new DateTime(2024, 3, 1), pnl.GetDay(29));
            Assert.Equal("3", dayGrid.Columns[2].HeaderText);
            // The third day (index 2) falls on a Saturday and the fourth on a Sunday, so each gets
            // its own colour. The fifth is a workday.
            Assert.Equal(pnl.SaturdayColor, dayGrid.Columns[2].DefaultCellStyle.BackColor);
            Assert.Equal(pnl.SundayColor, dayGrid.Columns[3].DefaultCellStyle.BackColor);
            Assert.Equal(pnl.WorkdayColor, dayGrid.Columns[4].DefaultCellStyle.BackColor);
            // DataCount sets the day grid's row count.
            pnl.DataCount = 3;
            Assert.Equal(3, dayGrid.Rows.Count);
        }

        /// <summary>
        /// Lists every descendant, each parent before its children. The root control itself is not
        /// included.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control c) => c.Controls.Cast<Control>().SelectMany(i => new[] { i }.Concat(AllControls(i)));

        [Fact]
        public void DrawOptionPanels_ShowAnOptionAndHandBackTheEditedOne()
        {
            var full = new FullDrawOptPanel();
            using var form = Host(full, 300, 300);
            int changed = 0;
            // Counts DrawOptChanged events, to show that loading values raises none and a user
            // change raises one.
            full.DrawOptChanged += (s, e) => changed++;
            var surface = new SurfaceDrawOption
            {
                LineDrawOption = new LineDrawOption(Color.Blue, 3, LineStyle.Dot),
                FillOption = new HatchFillOption { Argb = new Argb(Color.FromArgb(255, 0, 0)), BgArgb = new Argb(Color.FromArgb(128, 0, 255, 0)), Style = System.Drawing.Drawing2D.HatchStyle.Cross, EnableBackGround = false },
            };
            var text = new TextDrawOption { FontAttrib = new FontAttrib { FontFamily = FontFamily.GenericSansSerif.Name, Size = 12, Style = FontStyle.Italic | FontStyle.Underline, Color = Color.Purple } };
            // Loading an option into the form raises no change event.
            full.SetDataValueToForm(new FullDrawOption(surface, text));
            Assert.Equal(0, changed);

            // Starts from default options, so every asserted value must come from the form.
            var back = new FullDrawOption(new SurfaceDrawOption(), new TextDrawOption());
            full.SetFormValueToData(back);
            Assert.True(back.SurfaceDrawOpt.LineDrawOption.IsSameValues(surface.LineDrawOption), "line");
            Assert.True(back.SurfaceDrawOpt.FillOption.IsSameValues(surface.FillOption), "fill");
            Assert.Equal(128, back.SurfaceDrawOpt.FillOption.Transparency);
            Assert.Equal(FontStyle.Italic | FontStyle.Underline, back.TextDrawOpt.FontAttrib.Style);
            Assert.Equal(12, back.TextDrawOpt.FontAttrib.DisplaySize);
            Assert.Equal(Color.Purple.ToArgb(), back.TextDrawOpt.FontAttrib.Color.ToArgb());

            // the user switches the fill to a gradient: a change is reported and handed back
            var kind = AllControls(full).OfType<SurfaceFillDrawOptPanel>().Single().Controls.Cast<Control>().SelectMany(AllControls).OfType<ComboBox>().First();
            // Index 2 selects the linear gradient fill, as the type check below confirms.
            kind.SelectedIndex = 2;
            Assert.Equal(1, changed);
            full.SetFormValueToData(back);
            // The fill option handed back is replaced by the kind chosen in the form.
            Assert.IsType<LinearGradientFillOption>(back.SurfaceDrawOpt.FillOption);

            // colour fill and line panels on their own
            var color = new ColorDrawOptPanel();
            form.Controls.Add(color);
            color.SetDataValueToForm(new ColorFillOption(Color.Orange));
            var colorBack = new ColorFillOption();
            color.SetFormValueToData(colorBack);
            // The standalone colour panel carries its colour back the same way.
            Assert.Equal(Color.Orange.ToArgb(), colorBack.Argb.Color.ToArgb());
            using (Paint(full)) { }
        }

        [Fact]
        public void DimensionAndLineTextPanels_ShowAnOptionAndHandBackTheEditedOne()
        {
            var dim = new DimensionOptPanel();
            using var form = Host(dim, 300, 300);
            var opt = new DimensionDrawOption
            {
                LineDrawOption = new LineDrawOption(Color.Red, 2, LineStyle.DashDot),
                TextDrawOption = new TextDrawOption { FontAttrib = new FontAttrib { FontFamily = FontFamily.GenericSansSerif.Name, Size = 10 } },
                Kind = DimensionKind.Arrow, ArrowLenGear = 3, ArrowDegree = 30, PointSizeGear = 2, TextOffsetGear = 4,
            };
            dim.SetDataValueToForm(opt);
            var back = new DimensionDrawOption { LineDrawOption = new LineDrawOption(), TextDrawOption = new TextDrawOption() };
            dim.SetFormValueToData(back);
            // Every field set on the panel, including arrow and gear values, comes back equal.
            Assert.True(back.IsSameValues(opt));

            var kinds = new DimensionKindComboBox();
            // The combo holds one item per entry in Dimension.KindNames.
            Assert.Equal(Dimension.KindNames.Count, kinds.ItemCount);

            var styles = new LineStyleComboBox { LineColor = Color.Red, LineWidth = 2 };
            Assert.Equal(LineStyleComboBox.LineStyles, styles.GetItems());

            // Each key/option pair becomes one grid row. Cell 0 holds the key, cell 1 the line
            // style and cell 2 the line width.
            var grid = new LineTextDrawOptionGridPanel();
            form.Controls.Add(grid);
            var items = new List<KeyValuePair<string, LineTextDrawOption>>
            {
                new KeyValuePair<string, LineTextDrawOption>("outline", new LineTextDrawOption(new LineDrawOption(Color.Blue, 1, LineStyle.Solid), new TextDrawOption { FontAttrib = new FontAttrib { FontFamily = FontFamily.GenericSansSerif.Name, Size = 9 } })),
            };
            grid.SetDataValueToForm(items);
            Assert.Equal(1, grid.Grid.RowCount);
            Assert.Equal("outline", grid.Grid.Rows[0].Cells[0].Value);
            Assert.Equal(LineStyle.Solid, grid.Grid.Rows[0].Cells[1].Value);
            // Edits the width cell as a user would.
            grid.Grid.Rows[0].Cells[2].Value = 5f;
            var copy = new List<KeyValuePair<string, LineTextDrawOption>>
            {
                new KeyValuePair<string, LineTextDrawOption>("outline", new LineTextDrawOption(new LineDrawOption(), new TextDrawOption())),
            };
            // The form writes into the pair with the same key. The width 5 and the blue colour
            // both come from the grid, since the copy started from defaults.
            grid.SetFormValueToData(copy);
            Assert.Equal(5f, copy[0].Value.LineDrawOption.Width);
            Assert.Equal(Color.Blue.ToArgb(), copy[0].Value.LineDrawOption.Color.ToArgb());
            using (Paint(grid)) { }
        }

        [Fact]
        public void Grid_HistoryColorCellPaintsItsColour()
        {
            var grid = new DataGridViewEx { AllowUserToAddRows = false };
            using var form = Host(grid);
            grid.Columns.Add(new DataGridViewHistoryColorColumn());
            grid.Rows.Add(Color.Purple);
            using var bmp = Paint(grid);
            // The history colour cell paints a swatch of exactly its colour.
            Assert.True(CountPixels(bmp, grid.GetCellDisplayRectangle(0, 0, false), p => p.ToArgb() == Color.Purple.ToArgb()) > 0);
        }

        private class KeyGrid : DataGridViewEx
        {
            /// <summary>
            /// Calls the protected key handler directly, as a key press on the grid would.
            /// </summary>
            public void Key(Keys k) => OnKeyDown(new KeyEventArgs(k));
        }

        [Fact]
        public void Grid_ZeroKeyStartsEditing_AutoStartAsksTheGivenCell_AndAllFrozenGivesTheLastColumn()
        {
            // Only cell (1,1) is not editable.
            var grid = new KeyGrid { AllowUserToAddRows = false, CanEditCell = (r, c) => !(r == 1 && c == 1) };
            using var form = Host(grid);
            foreach (var name in new[] { "a", "b", "c" }) grid.Columns.Add(name, name);
            grid.Rows.Add(2);
            grid.CurrentCell = grid.Rows[0].Cells[0];
            // The auto-start check follows CanEditCell for the given cell, not the current one.
            Assert.False(grid.IsColumnAutoStartEditable(1, 1));
            grid.Key(Keys.D0);
            Assert.True(grid.IsCurrentCellInEditMode);
            // Pressing 0 starts editing the current cell and the typed "0" is already in its
            // value.
            Assert.Equal("0", grid.Rows[0].Cells[0].Value);
            grid.EndEdit();
            foreach (DataGridViewColumn col in grid.Columns) col.Frozen = true;
            // With every column frozen, the last frozen index is that of the last column, 2.
            Assert.Equal(2, grid.FrozenColumnIndex);
        }
    }
}
