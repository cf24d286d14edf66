/*
 * Tests a report engine that fills spreadsheet templates through ClosedXML. A template workbook
 * holds {key|modifier} placeholders on its sheets, plus an option sheet that names blocks by sheet
 * and cell range. XlTemplate loads both, ReportTpl exposes the protected parsing so blocks and
 * tables can be built one at a time, and XlOutputData supplies the values. The tests repeat rows
 * per record, insert copies through XlAccelerator, set page breaks, split full sheets out to
 * files, move pictures, merges and row heights with inserted or deleted rows, and compare
 * workbooks cell by cell, reading the sheets back to check each outcome.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using Melmevan;
using Melmevan.Excel;
using Melmevan.Excel.Modifiers;
using Xunit;

namespace Tests
{
    public class ExcelTests
    {
        // A template subclass drives the blocks through the protected parse methods, as a report does.
        class ReportTpl : XlTemplate
        {
            /// <summary>
            /// ParseTextBlock builds the named block from its option entry, after which
            /// BlockManager lists it. [0] is the first template block of that name and throws if
            /// none was built.
            /// </summary>
            public XlBlock Block(string name)
            {
                ParseTextBlock(OutputOption.FindBlockOption(name));
                return BlockManager.FindTplBlocks(name)[0];
            }
            /// <summary>
            /// Tables come back directly from CreateTableBlock, without a lookup.
            /// </summary>
            public XlTable Table(string name) { return CreateTableBlock(OutputOption.FindBlockOption(name)); }
            /// <summary>
            /// Both wrappers run the protected merge corrections on any sheet, so merges can be
            /// checked without a loaded template.
            /// </summary>
            public void MergesAfterRowsDeleted(IXLWorksheet sheet, int top, int bottom) { CorrectMergedRangeAfterRngDeleted(sheet, top, bottom); }
            public void MergesAfterRowsInserted(IXLWorksheet sheet, int srcTop, int srcBot, int left, int right, int instTop, int instBot) { CorrectMergedRangeAfterRngInserted(sheet, srcTop, srcBot, left, right, instTop, instBot, right); }
        }

        class UpperModifier : XlAbstractModifier
        {
            public UpperModifier(XlTemplate tpl) : base(tpl) { }
            public override string Name => "Upper";
            /// <summary>
            /// Once registered, the Name "Upper" is what follows the bar in a placeholder, and
            /// Result holds the replacement, so {v|Upper} with v = ab yields AB.
            /// </summary>
            public override void Execute(List<string> args) { base.Execute(args); Result = GetString(0).ToUpper(); }
        }

        static string NewDir()
        {
            // The N format drops the dashes from the Guid. Each call gives a new, empty folder,
            // which also receives the sheet files saved next to a template.
            var dir = Path.Combine(Path.GetTempPath(), "xltest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Writes one block of the output-option sheet from row; each entry is "sub|item|value",
        // where a sub name "Img*2" starts a sub-block over 2 rows. Returns the next free row.
        static int Opt(IXLWorksheet ws, int row, string name, params string[] rows)
        {
            // Column A gets the block name, merged down over all its entries. Column B holds the
            // sub-block name, C the item and D the value. For example, Opt(ws, 5, name, four
            // entries) fills rows 5 to 8, merges A5:A8 and returns 9.
            ws.Cell(row, 1).SetValue(name);
            if (rows.Length > 1) ws.Range(row, 1, row + rows.Length - 1, 1).Merge();
            for (int i = 0; i < rows.Length; i++)
            {
                var p = rows[i].Split('|');
                // An empty sub name leaves column B blank, so the entry belongs to the block
                // itself, which is how GetString("", item) reads it.
                if (p[0] != "")
                {
                    var s = p[0].Split('*');
                    ws.Cell(row + i, 2).SetValue(s[0]);
                    // A count after * merges column B down that many rows, so the following
                    // entries fall under the same sub-block. In ReportTemplate, "Img*3" lands on
                    // row 17 and merges B17:B19.
                    if (s.Length > 1) ws.Range(row + i, 2, row + i + int.Parse(s[1]) - 1, 2).Merge();
                }
                ws.Cell(row + i, 3).SetValue(p[1]);
                ws.Cell(row + i, 4).SetValue(p[2]);
            }
            return row + rows.Length;
        }

        /// <summary>
        /// Row 1 holds the column headings in A, C and D, and the common block takes rows 3 and 4.
        /// Callers therefore start their blocks at row 5, or at row 3 when the common block is left
        /// out.
        /// </summary>
        static IXLWorksheet OptSheet(XLWorkbook wb, bool common = true)
        {
            var ws = wb.AddWorksheet("出力設定");
            ws.Cell(1, 1).SetValue("区分");
            ws.Cell(1, 3).SetValue("設定項目");
            ws.Cell(1, 4).SetValue("設定値");
            // The title entry has no sub name, while the paper size sits in the sub-block シート設定,
            // which GetSubBlockOption reads back later.
            if (common) Opt(ws, 3, "共通設定", "|タイトル|帳票テスト", "シート設定|用紙サイズ|A4");
            return ws;
        }

        [Fact]
        public void FillTemplateAndSave()
        {
            var dir = NewDir();
            string tplFile = Path.Combine(dir, "tpl.xlsx"), outFile = Path.Combine(dir, "out.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("Sheet1");
                // A1 mixes a placeholder with fixed text, A2 adds the txt modifier, A5 spreads the
                // placeholder over rich-text runs, A6 hides it inside a formula, and the header
                // and footer carry their own placeholders.
                ws.Cell("A1").SetValue("{name}様");
                ws.Cell("A2").SetValue("{code|txt}");
                ws.Cell("A3").SetValue("{code}");
                ws.Cell("A4").SetValue("{price}");
                ws.Cell("A5").RichText.AddText("宛先: ").SetBold();
                ws.Cell("A5").RichText.AddText("{name}");
                ws.Cell("A6").FormulaA1 = "LEN(\"{name}\")";
                ws.PageSetup.Header.Center.AddText("{title}");
                ws.PageSetup.Footer.Left.AddText("{name}");
                wb.AddWorksheet("Blank");
                wb.SaveAs(tplFile);
            }

            // Load, ApplyDataToBook and the save calls run in this order. Close at the end drops
            // the workbook, so Workbook then reads null.
            var tpl = new XlTemplate();
            tpl.Load(tplFile);
            var data = new XlOutputData();
            data["name"] = "Taro";
            data["code"] = "007";
            // The thousands separator is accepted: "1,234" lands as the number 1234, while "007"
            // without a modifier lands as 7.
            data["price"] = "1,234";
            // & is doubled when written into a header, where a single & starts a field code, so
            // A&B reads back as A&&B.
            data["title"] = "A&B";
            tpl.ApplyDataToBook(data);
            tpl.SetNumberCellFormat(new Dictionary<string, string>());
            Assert.True(tpl.TryToSave(ex => false));
            tpl.SaveTo(outFile);
            tpl.Close();
            Assert.Null(tpl.Workbook);

            // The template path is checked too. It holds the filled values as well, so TryToSave
            // writes back to the loaded file, while SaveTo writes to the new path.
            foreach (var file in new[] { outFile, tplFile })
            {
                using (var wb = new XLWorkbook(file))
                {
                    var ws = wb.Worksheet("Sheet1");
                    Assert.Equal("Taro様", ws.Cell("A1").GetString());
                    // The txt modifier keeps "007" a text cell, leading zeros included.
                    Assert.Equal(XLDataType.Text, ws.Cell("A2").DataType);
                    Assert.Equal("007", ws.Cell("A2").GetString());
                    Assert.Equal(7.0, ws.Cell("A3").GetDouble());
                    Assert.Equal(1234.0, ws.Cell("A4").GetDouble());
                    Assert.True(ws.Cell("A5").HasRichText);
                    Assert.Equal("宛先: Taro", ws.Cell("A5").RichText.Text);
                    Assert.True(ws.Cell("A5").RichText.First().Bold);
                    // Formulas are left alone, so the placeholder inside the formula text stays.
                    Assert.Equal("LEN(\"{name}\")", ws.Cell("A6").FormulaA1);
                    Assert.Equal("A&&B", ws.PageSetup.Header.Center.GetText(XLHFOccurrence.OddPages));
                    Assert.Equal("Taro", ws.PageSetup.Footer.Left.GetText(XLHFOccurrence.OddPages));
                }
            }
        }

        /// <summary>
        /// Each row runs one placeholder through ConvertVarAsString. ConvertIf swaps only an exact
        /// match. ConvertNum compares numbers, so 0.0 counts as 0. BoolTo gives its first argument
        /// for True and its second for anything else, even no. BoolToCS turns false into an empty
        /// string but passes 1 through. BoolToCH gives ○ or -. ZeroToHyphen treats 0.00 as zero.
        /// SameToHyphen hides a value equal to its argument. Upper is the custom modifier, and {w},
        /// having no value, is left as written.
        /// </summary>
        [Theory]
        [InlineData("{v|ConvertIf(a,甲)}", "a", "甲")]
        [InlineData("{v|ConvertIf(a,甲)}", "b", "b")]
        [InlineData("{v|ConvertNum(0,なし)}", "0.0", "なし")]
        [InlineData("{v|ConvertNum(0,なし)}", "3", "3")]
        [InlineData("{v|BoolTo(有,無)}", "True", "有")]
        [InlineData("{v|BoolTo(有,無)}", "no", "無")]
        [InlineData("[{v|BoolToCS}]", "false", "[]")]
        [InlineData("{v|BoolToCS}", "1", "1")]
        [InlineData("{v|BoolToCH}", "TRUE", "○")]
        [InlineData("{v|BoolToCH}", "False", "-")]
        [InlineData("{v|ZeroToHyphen}", "0.00", "-")]
        [InlineData("{v|ZeroToHyphen}", "12", "12")]
        [InlineData("{v|SameToHyphen(abc)}", "abc", "-")]
        [InlineData("{v|SameToHyphen(abc)}", "abd", "abd")]
        [InlineData("{v|Upper}-{v}", "ab", "AB-ab")]
        [InlineData("{v|Nothing}{w}", "ab", "ab{w}")]
        public void ModifiersConvertValues(string txt, string value, string expected)
        {
            // A fresh template per case, with the custom modifier registered before conversion so
            // that {v|Upper} resolves.
            var tpl = new XlTemplate();
            tpl.RegistModifier(new UpperModifier(tpl));
            var msgs = new List<ProcessMsgKind>();
            // Messages are gathered by kind, and only the case naming the unknown modifier Nothing
            // should raise an Error.
            tpl.MsgUpdated += (s, e) => msgs.Add(e.Kind);
            var data = new XlOutputData();
            data["v"] = value;
            Assert.Equal(expected, tpl.ConvertVarAsString(data, txt));
            // An unknown modifier keeps the value and is reported as an error.
            Assert.Equal(txt.Contains("Nothing") ? 1 : 0, msgs.Count(k => k == ProcessMsgKind.Error));
        }

        [Fact]
        public void ModifierWithoutItsArgumentsThrows()
        {
            var tpl = new XlTemplate();
            var data = new XlOutputData();
            data["v"] = "a";
            // ConvertIf needs a value and its replacement. With one argument the conversion throws
            // Exception itself, not a subclass.
            Assert.Throws<Exception>(() => tpl.ConvertVarAsString(data, "{v|ConvertIf(a)}"));
        }

        // 帳票: title row, table (header + odd/even rows), total row and a memo row repeated per record.
        static string ReportTemplate(string dir)
        {
            // Sheet 帳票 holds the title in row 1, the table header in row 2, odd and even data rows
            // 3 and 4, the total in row 5 and one memo row in row 6. The picture block is A7:C9,
            // with its Img sub-block A8:B9. The option sheet describes each block from row 5 on.
            var file = Path.Combine(dir, "report.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("帳票");
                ws.Cell("A1").SetValue("帳票: {title}");
                ws.Cell("A2").SetValue("No"); ws.Cell("B2").SetValue("品名"); ws.Cell("C2").SetValue("数量");
                for (int r = 3; r <= 4; r++)
                {
                    ws.Cell(r, 1).SetValue("{no}"); ws.Cell(r, 2).SetValue("{item}"); ws.Cell(r, 3).SetValue("{qty}");
                }
                // Only the even row has a fill and only its cells have a thick bottom border, so
                // copies made from each template row can be told apart later.
                ws.Cell("A4").Style.Fill.BackgroundColor = XLColor.LightGray;
                ws.Range("A4:C4").Style.Border.BottomBorder = XLBorderStyleValues.Thick;
                ws.Cell("A5").SetValue("合計"); ws.Cell("C5").SetValue("{total}");
                ws.Cell("A6").SetValue("{memo}");
                ws.Cell("A7").SetValue("{pic}"); ws.Cell("C9").SetValue("end");
                var opt = OptSheet(wb);
                int row = Opt(opt, 5, "ヘッダ", "|シート|帳票", "|出力範囲|A1:C1");
                row = Opt(opt, row, "明細", "|シート|帳票", "|出力範囲|A2:C4", "|ヘッダー|A2:C2", "|データ行|A3:C4");
                row = Opt(opt, row, "合計", "|シート|帳票", "|出力範囲|A5:C5");
                row = Opt(opt, row, "メモ", "|シート|帳票", "|出力範囲|A6:C6");
                // Img*3 merges column B over the 出力範囲, 余白 and 枠幅 entries, so all three belong to
                // sub-block Img: its range A8:B9, the margins 2,3,4,5 and the frame width 1.
                Opt(opt, row, "図", "|シート|帳票", "|出力範囲|A7:C9", "Img*3|出力範囲|A8:B9", "|余白|2,3,4,5", "|枠幅|1");
                wb.SaveAs(file);
            }
            return file;
        }

        /// <summary>
        /// Takes alternating keys and values; an odd count throws on the missing last value.
        /// </summary>
        static XlOutputData Data(params string[] kv)
        {
            var d = new XlOutputData();
            for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
            return d;
        }

        [Fact]
        public void BlocksAndTablesRepeatPerRecord()
        {
            var dir = NewDir();
            var tpl = new ReportTpl();
            tpl.Load(ReportTemplate(dir), "出力設定");
            // Loading also applies the common settings, so the title entry becomes the workbook's
            // Title property.
            Assert.Equal("帳票テスト", tpl.Workbook.Properties.Title);
            Assert.Equal("A4", tpl.OutputOption.FindBlockOption("共通設定").GetSubBlockOption("シート設定").GetString("", "用紙サイズ"));
            // GetPath of a sub-block is a slash-separated path whose second part is the sub-block
            // name.
            Assert.Equal("Img", tpl.OutputOption.FindBlockOption("図").GetSubBlockOption("Img").GetPath().Split('/')[1]);

            var header = tpl.Block("ヘッダ");
            var table = tpl.Table("明細");
            var total = tpl.Block("合計");
            var memo = tpl.Block("メモ");
            // The parsed blocks are linked in sheet order: header, table, total, memo.
            Assert.Same(table, header.Next);
            Assert.Same(memo, total.Next);

            header.ApplyData(Data("title", "4月"));
            var items = new[] { "りんご", "みかん", "ぶどう" };
            // Three records come from two template rows, and record 3 reuses the odd row. Data
            // lands in rows 3, 4 and 5, and the total moves from row 5 to row 6.
            var rows = tpl.CreateTableRowData(table, items.Select((it, i) => Data("no", (i + 1).ToString(), "item", it, "qty", (i * 2 + 3).ToString())).ToList());
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { 3, 4, 5 }, rows.Select(b => b.TopRowIdx));
            Assert.Equal(6, total.TopRowIdx);
            total.ApplyData(Data("total", "15"));

            // For each call the accelerator copies the memo template above itself and hands the
            // copy to the callback for filling. The template is deleted afterwards, so only the
            // filled copies stay.
            var accel = new XlAccelerator(tpl, "帳票", memo);
            foreach (var m in new[] { "M1", "M2" })
            {
                accel.DoInsertAbove(tmp => tmp.ApplyData(Data("memo", m)));
            }
            memo.Delete();
            // After the table, the total is at 6, the memo template at 7 and the picture block at
            // 8. Two copies above the memo put M1 at 7 and M2 at 8, pushing the template to 9.
            // Deleting it lifts the picture block back to 9, and total.Next.Next is the M2 copy at
            // 8.
            Assert.Equal(8, total.Next.Next.TopRowIdx);

            var ws = tpl.GetSheet("帳票");
            Assert.Equal("帳票: 4月", ws.Cell("A1").GetString());
            Assert.Equal(new[] { "1りんご3", "2みかん5", "3ぶどう7" }, new[] { 3, 4, 5 }.Select(r => ws.Cell(r, 1).GetString() + ws.Cell(r, 2).GetString() + ws.Cell(r, 3).GetString()));
            // The odd rows keep the odd template's fill, the even row the even one's, and the last row the table's bottom border.
            Assert.Equal(ws.Cell("A3").Style.Fill.BackgroundColor, ws.Cell("A5").Style.Fill.BackgroundColor);
            // The even data row keeps its light grey fill.
            Assert.Equal(XLColor.LightGray, ws.Cell("A4").Style.Fill.BackgroundColor);
            // The last data row, now row 5, gets the template's thick bottom border.
            Assert.Equal(XLBorderStyleValues.Thick, ws.Cell("B5").Style.Border.BottomBorder);
            // The total is written as a number.
            Assert.Equal(15.0, ws.Cell("C6").GetDouble());
            Assert.Equal("M1", ws.Cell("A7").GetString());
            Assert.Equal("M2", ws.Cell("A8").GetString());
            // The picture block was never filled and has moved from row 7 to row 9.
            Assert.Equal("{pic}", ws.Cell("A9").GetString());
            tpl.Close();
        }

        [Fact]
        public void MissingOptionSheetIsReported()
        {
            var dir = NewDir();
            var tpl = new ReportTpl();
            var msgs = new List<string>();
            tpl.MsgUpdated += (s, e) => { if (e.Kind == ProcessMsgKind.Error) msgs.Add(e.Message); };
            // The named option sheet is missing. Load reports exactly one error and still returns.
            tpl.Load(ReportTemplate(dir), "設定なし");
            Assert.Single(msgs);
            // With no option sheet read, no block can be found, so the lookup gives null.
            Assert.Null(tpl.OutputOption.FindBlockOption("明細"));
            tpl.Close();
        }

        [Fact]
        public void PictureIsInsertedIntoItsBlock()
        {
            var dir = NewDir();
            var tpl = new ReportTpl();
            tpl.Load(ReportTemplate(dir), "出力設定");
            var block = tpl.Block("図");
            // The picture is anchored at A8, the top-left of the Img range, with offset (2, 3),
            // matching the first two numbers of 余白, and it reaches C10.
            var pic = tpl.InsertPicture(block, "Img", new Bitmap(40, 30), false);
            Assert.Equal("A8", pic.TopLeftCell.Address.ToString());
            Assert.Equal("C10", pic.BottomRightCell.Address.ToString());
            Assert.Equal(new Point(2, 3), pic.GetOffset(XLMarkerPosition.TopLeft));
            // A sub-block name the block lacks gives null instead of a picture.
            Assert.Null(tpl.InsertPicture(block, "NoImg", new Bitmap(4, 3), false));

            var imgBlock = block.FindInnerByDataKind<XlBlock>("Img");
            tpl.AdjustHeightToFitImage(imgBlock, new Bitmap(40, 30));
            // The row grows to fit the 30-pixel image plus 3 and 5 from 余白, at 0.75 point per
            // pixel: (30 + 3 + 5) × 0.75 = 28.5 points, checked to 3 decimal places.
            Assert.Equal((30 + 3 + 5) * 0.75, tpl.GetSheet("帳票").Row(8).Height, 3);

            var outFile = Path.Combine(dir, "pic.xlsx");
            tpl.SaveTo(outFile);
            tpl.Close();
            using (var wb = new XLWorkbook(outFile))
            {
                // Only the one inserted picture exists after saving; the NoImg call added none.
                Assert.Single(wb.Worksheet("帳票").Pictures);
            }
        }
            /// <summary>
            /// Blocks stacked one below another, each with its own page-break rule, show where
            /// SetPageBreak puts breaks on 100-point rows.
            /// </summary>
            [Fact]
        public void PageBreaksFollowEachBlockType()
        {
            var dir = NewDir();
            var file = Path.Combine(dir, "pages.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("改頁");
                // All 21 rows are 100 points high, so page capacity alone decides where the breaks
                // that no rule forces fall.
                for (int r = 1; r <= 21; r++) { ws.Cell(r, 1).SetValue("行" + r); ws.Row(r).Height = 100; }
                var opt = OptSheet(wb);
                int row = 5;
                // Each entry gives the block name, its row or row range, and its page-break rule;
                // an empty rule leaves the entry blank.
                foreach (var b in new[] { "先頭|1|", "強制|2|強制挿入", "無視|3:9|無視", "自動|10|", "一番目|11|1番目強制挿入",
                    "二番目|12|2番目以降強制挿入", "収まり|13:18|現在のページに収まれない場合挿入", "溢れ|19|現在のページに収まれない場合挿入" })
                {
                    var p = b.Split('|');
                    var rows = p[1].Split(':');
                    row = Opt(opt, row, p[0], "|シート|改頁", "|出力範囲|A" + rows[0] + ":A" + rows[rows.Length - 1], "|改ページ|" + p[2]);
                }
                // PageGlue*2 puts 出力範囲 A20:A21 and 調整行 2 into the glue sub-block, so the block's
                // second row is the one that gets stretched.
                Opt(opt, row, "末尾", "|シート|改頁", "|出力範囲|A20:A21", "PageGlue*2|出力範囲|A20:A21", "|調整行|2");
                wb.SaveAs(file);
            }

            var tpl = new ReportTpl();
            tpl.Load(file, "出力設定");
            var head = tpl.Block("先頭");
            foreach (var name in new[] { "強制", "無視", "自動", "一番目", "二番目", "収まり", "溢れ", "末尾" }) tpl.Block(name);
            // One more record of each of the two blocks that break by their order.
            tpl.BlockManager.FindTplBlocks("一番目")[0].InsertBelow();
            // After both InsertBelow calls the blocks sit at 先頭 1, 強制 2, 無視 3-9, 自動 10, 一番目 11-12,
            // 二番目 13-14, 収まり 15-20, 溢れ 21 and 末尾 22-23.
            tpl.BlockManager.FindTplBlocks("二番目")[0].InsertBelow();

            Assert.True(tpl.SetPageBreak(head));
            var ws2 = tpl.GetSheet("改頁");
            // The breaks come after row 1, before 強制; after 9, before 自動; after 10, before the
            // first 一番目; after 13, before the second 二番目 copy; and after 20, before 溢れ.
            Assert.Equal(new[] { 1, 9, 10, 13, 20 }, ws2.PageSetup.RowBreaks);
            // The paper size comes from the common settings' A4 entry.
            Assert.Equal(XLPaperSize.A4Paper, ws2.PageSetup.PaperSize);
            // The glue row stretches to fill the rest of the last page.
            var glue = tpl.BlockManager.FindTplBlocks("末尾")[0].FindInner<XlPageGlueBlock>(b => b is XlPageGlueBlock);
            // The glue's second row, moved from 21 to 23 by the two inserts, is the row it
            // adjusts.
            Assert.Equal(new[] { 23 }, glue.GetAdjustRowIndexes());
            // Row 23 grows from 100 points to between 400 and 700 to fill the last page, which
            // starts at row 21.
            Assert.InRange(ws2.Row(23).Height, 400, 700);
            tpl.Close();
        }

        [Fact]
        public void FullSheetIsSavedOutAndSplit()
        {
            var dir = NewDir();
            var tpl = new ReportTpl();
            tpl.Load(ReportTemplate(dir), "出力設定");
            var table = tpl.Table("明細");
            var old = tpl.GetSheet("帳票");

            int idx;
            // From a bare name the next split name ends in (2), with index 2. From 帳票(2) it is
            // 帳票(3): the number is raised rather than a second suffix added.
            var name = tpl.NewSplitSheetName(old.Name, out idx);
            Assert.Equal("帳票(2)", name);
            Assert.Equal(2, idx);
            Assert.Equal("帳票(3)", tpl.NewSplitSheetName(name, out idx));
            Assert.Equal(3, idx);

            var newSheet = tpl.Workbook.AddWorksheet(name);
            // Splitting moves the current output to the new sheet, and the table's SheetName and
            // the sheet's header block follow it.
            tpl.SplitOutTplSheet(old, newSheet);
            Assert.Same(newSheet, tpl.CurrentOutTplSheet);
            Assert.Equal(name, table.SheetName);
            Assert.Same(table, tpl.BlockManager.GetHeader(newSheet));

            // SaveOutTplSheet writes the old sheet, under the given name, to a file of that name
            // in the template's folder and removes it from the workbook. The saved copy still has
            // its unfilled title placeholder.
            tpl.SaveOutTplSheet(old, "帳票(1)");
            Assert.Null(tpl.GetSheet("帳票(1)"));
            using (var wb = new XLWorkbook(Path.Combine(dir, "帳票(1).xlsx")))
            {
                Assert.Equal("帳票: {title}", wb.Worksheet("帳票(1)").Cell("A1").GetString());
            }

            tpl.MaxRowCountPerXlSheet = 0;
            // 0 and 20000 both give 16383, while 100 is kept as set.
            Assert.Equal(16383, tpl.MaxRowCountPerXlSheet);
            tpl.MaxRowCountPerXlSheet = 20000;
            Assert.Equal(16383, tpl.MaxRowCountPerXlSheet);
            tpl.MaxRowCountPerXlSheet = 100;
            Assert.Equal(100, tpl.MaxRowCountPerXlSheet);
            tpl.Close();
        }

        [Fact]
        public void WorkbooksAreComparedCellByCell()
        {
            var dir = NewDir();
            string f1 = Path.Combine(dir, "a.xlsx"), f2 = Path.Combine(dir, "b.xlsx");
            // The two books share A1 but differ in A2, in B1's bold font, and in sheet T, which
            // only the second one has.
            foreach (var f in new[] { f1, f2 })
            {
                using (var wb = new XLWorkbook())
                {
                    var ws = wb.AddWorksheet("S");
                    ws.Cell("A1").SetValue(1);
                    ws.Cell("A2").SetValue(f == f1 ? "x" : "y");
                    ws.Cell("B1").SetValue("b").Style.Font.Bold = f == f1;
                    if (f == f2) wb.AddWorksheet("T").Cell("A1").SetValue(1);
                    wb.SaveAs(f);
                }
            }

            var cmp = new XlComparer();
            var found = new List<string>();
            cmp.DifferenceFound += (s, msg) => found.Add(msg);
            // The first boolean marks differences in the first file: A2 gets a red fill saved into
            // a.xlsx, while b.xlsx, passed with false, stays unmarked.
            cmp.Comapre(f1, true, f2, false);
            // Without style checks two differences count, the A2 value on S and the extra sheet T,
            // and each raises DifferenceFound once.
            Assert.Equal(2, cmp.DiffCount);
            Assert.Equal(new[] { "S", "T" }, cmp.SheetDiffList.Select(p => p.Key));
            Assert.Equal(2, found.Count);

            cmp.AllowCheckStyle = true;
            cmp.Comapre(f1, true, f2, false);
            // With styles checked, B1's bold adds one, so S has two differences. The count starts
            // again from zero, giving 3 rather than 5.
            Assert.Equal(3, cmp.DiffCount);
            Assert.Equal(2, cmp.SheetDiffList[0].Value.Count);

            using (var wb1 = new XLWorkbook(f1))
            using (var wb2 = new XLWorkbook(f2))
            {
                // Only the differing cell of the marked file is red: A1 matches, and the unmarked
                // file is untouched.
                Assert.Equal(XLColor.Red, wb1.Worksheet("S").Cell("A2").Style.Fill.BackgroundColor);
                Assert.NotEqual(XLColor.Red, wb1.Worksheet("S").Cell("A1").Style.Fill.BackgroundColor);
                Assert.NotEqual(XLColor.Red, wb2.Worksheet("S").Cell("A2").Style.Fill.BackgroundColor);
            }
        }

        [Fact]
        public void EqualWorkbooksWithAnEmptySheetHaveNoDifference()
        {
            var dir = NewDir();
            var files = new[] { Path.Combine(dir, "a.xlsx"), Path.Combine(dir, "b.xlsx") };
            foreach (var f in files)
            {
                using (var wb = new XLWorkbook())
                {
                    wb.AddWorksheet("S").Cell("A1").SetValue(1);
                    wb.AddWorksheet("空");
                    wb.SaveAs(f);
                }
            }
            var cmp = new XlComparer();
            // An empty sheet on both sides, with equal values elsewhere, gives no differences.
            cmp.Comapre(files[0], false, files[1], false);
            Assert.Equal(0, cmp.DiffCount);
        }

        [Fact]
        public void AcceleratorInsertsAboveTheFirstRootBlock()
        {
            var tpl = new ReportTpl();
            tpl.Load(ReportTemplate(NewDir()), "出力設定");
            var header = tpl.Block("ヘッダ");
            // The copy goes above the first root block, so it becomes the sheet's header block at
            // row 1. The template moves down to row 2 with its placeholder intact.
            var added = new XlAccelerator(tpl, "帳票", header).DoInsertAbove(b => b.ApplyData(Data("title", "4月")));
            Assert.Equal(2, header.TopRowIdx);
            Assert.Same(added[0], tpl.BlockManager.GetHeader("帳票"));
            Assert.Equal("帳票: 4月", tpl.GetSheet("帳票").Cell("A1").GetString());
            Assert.Equal("帳票: {title}", tpl.GetSheet("帳票").Cell("A2").GetString());
            tpl.Close();
        }

        [Fact]
        public void MovedPictureKeepsItsTransparency()
        {
            var tpl = new XlTemplate();
            tpl.Load(ReportTemplate(NewDir()), "出力設定");
            var bmp = new Bitmap(8, 8);
            using (var g = Graphics.FromImage(bmp)) { g.Clear(Color.Red); }
            bmp.SetPixel(0, 0, Color.Transparent);
            // The stored picture keeps its alpha channel, so the cleared corner pixel still reads
            // alpha 0.
            var pic = tpl.AddPicByMoveMode(bmp, tpl.GetSheet("帳票"), 8, 1, new Point(0, 0));
            Assert.Equal(0, new Bitmap(pic.ImageStream).GetPixel(0, 0).A);
            tpl.Close();
        }

        [Fact]
        public void LoadReadsTheOptionSheetNamedLikeTheFile()
        {
            var file = ReportTemplate(NewDir());
            // The option sheet is renamed to report, the file's base name, and Load without a
            // sheet name then finds it.
            using (var wb = new XLWorkbook(file)) { wb.Worksheet("出力設定").Name = "report"; wb.Save(); }
            var tpl = new XlTemplate();
            tpl.Load(file);
            Assert.Equal("帳票テスト", tpl.Workbook.Properties.Title);
            Assert.NotNull(tpl.OutputOption.FindBlockOption("明細"));
            tpl.Close();
        }

        [Fact]
        public void InsertedTableRowsKeepFormulasAndTheCellsBeside()
        {
            var file = Path.Combine(NewDir(), "tbl.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("表");
                ws.Cell("B2").SetValue("品名"); ws.Cell("C2").SetValue("数量"); ws.Cell("D2").SetValue("金額");
                for (int r = 3; r <= 4; r++) { ws.Cell(r, 2).SetValue("{item}"); ws.Cell(r, 3).SetValue("{qty}"); ws.Cell(r, 4).FormulaA1 = "C" + r + "*10"; }
                ws.Cell("E4").SetValue("メモ");
                Opt(OptSheet(wb), 5, "明細", "|シート|表", "|出力範囲|B2:D4", "|ヘッダー|B2:D2", "|データ行|B3:D4");
                wb.SaveAs(file);
            }
            var tpl = new ReportTpl();
            tpl.Load(file, "出力設定");
            // Three records come from two template rows, and the third copies the odd row 3, so
            // its formula shifts to C5*10.
            tpl.CreateTableRowData(tpl.Table("明細"), new[] { "1", "2", "3" }.Select(q => Data("item", "品" + q, "qty", q)).ToList());
            var sheet = tpl.GetSheet("表");
            Assert.Equal(new[] { "C3*10", "C4*10", "C5*10" }, new[] { 3, 4, 5 }.Select(r => sheet.Cell(r, 4).FormulaA1));
            // E4 lies outside the table's columns B to D, so inserting rows there leaves it in
            // place.
            Assert.Equal("メモ", sheet.Cell("E4").GetString());
            tpl.Close();
        }

        [Fact]
        public void RowHeightsMoveWithInsertedAndDeletedBlocks()
        {
            var file = Path.Combine(NewDir(), "heights.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("高さ");
                // Rows 1 to 3 are 100 points high and row 4 is 30; the only row of the 部品 sheet is
                // 50.
                for (int r = 1; r <= 4; r++) { ws.Cell(r, 1).SetValue("行" + r); ws.Row(r).Height = r < 4 ? 100 : 30; }
                var part = wb.AddWorksheet("部品");
                part.Cell("A1").SetValue("部品"); part.Row(1).Height = 50;
                var opt = OptSheet(wb, false);   // no common settings: the paper size is A4
                int row = 3;
                foreach (var b in new[] { "明細|1|", "強制|2|強制挿入", "残り|3|", "末尾|4|" })
                {
                    var p = b.Split('|');
                    row = Opt(opt, row, p[0], "|シート|高さ", "|出力範囲|A" + p[1] + ":A" + p[1], "|改ページ|" + p[2]);
                }
                Opt(opt, row, "部品", "|シート|部品", "|出力範囲|A1:A1");
                wb.SaveAs(file);
            }
            var tpl = new ReportTpl();
            tpl.Load(file, "出力設定");
            var head = tpl.Block("明細");
            foreach (var name in new[] { "強制", "残り", "末尾", "部品" }) tpl.Block(name);
            // Eight copies go below 明細 and nine below 残り, so 明細 fills rows 1-9, 強制 row 10, 残り rows
            // 11-20 and 末尾 row 21.
            var copies = head.InsertBelow(8);
            tpl.BlockManager.FindTplBlocks("残り")[0].InsertBelow(9);
            Assert.True(tpl.SetPageBreak(head));
            var sheet = tpl.GetSheet("高さ");
            // A page holds seven 100-point rows: a break after 7, then after 9 before the forced
            // 強制, then after 16, seven rows further on.
            Assert.Equal(new[] { 7, 9, 16 }, sheet.PageSetup.RowBreaks);

            // Deleting a row, inserting through the accelerator and appending rows of another sheet.
            copies[0].Delete();
            // Deleting the first copy removes row 2, the accelerator adds a 30-point copy above
            // 末尾, and appending 部品 inside 明細 puts its 50-point row at row 2. That leaves 明細 and
            // its copies at 1 and 3-9, 強制 at 10, 残り at 11-20, the new copy at 21 and 末尾 at 22.
            var footer = tpl.BlockManager.FindTplBlocks("末尾")[0];
            new XlAccelerator(tpl, "高さ", footer).DoInsertAbove(b => { });
            head.AppendNewInnerBlock(tpl.BlockManager.FindTplBlocks("部品")[0]);
            // Heights travel with their rows: 100, 50, eighteen rows of 100, then the two 30-point
            // rows.
            Assert.Equal(new[] { 100.0, 50 }.Concat(Enumerable.Repeat(100.0, 18)).Concat(new[] { 30.0, 30 }), Enumerable.Range(1, 22).Select(r => sheet.Row(r).Height));
            tpl.Close();
        }

        [Fact]
        public void OutputSheetSplitsOnceItPassesTheRowLimit()
        {
            var dir = NewDir();
            var file = Path.Combine(dir, "split.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("帳票");
                ws.Cell("A1").SetValue("見出し"); ws.Cell("A2").SetValue("品名"); ws.Cell("A3").SetValue("{item}"); ws.Cell("A4").SetValue("合計");
                Opt(OptSheet(wb), 5, "明細", "|シート|帳票", "|出力範囲|A1:A4", "行|出力範囲|A3:A3");
                wb.SaveAs(file);
            }
            // A limit of 10 rows per sheet forces several splits for 25 items plus the heading,
            // header and total rows.
            var tpl = new ReportTpl { MaxRowCountPerXlSheet = 10 };
            tpl.Load(file, "出力設定");
            // InnerBlock is the 行 sub-block on A3, the row repeated for each item.
            var row = tpl.Block("明細").InnerBlock;
            var accel = new XlAccelerator(tpl, "帳票", row);
            // Each call inserts a copy above the template row and fills it with one item.
            for (int i = 0; i < 25; i++) accel.DoInsertAbove(25, i, b => b.ApplyData(Data("item", "品" + i)));
            // The template row is removed at the end, so only the 25 filled copies remain.
            row.Delete();

            // The full sheets are saved as 帳票(1), 帳票(2), ... and the last one stays in the workbook.
            var sheets = new List<List<string>>();
            // Saved sheets are read in number order, stopping at the first number with no file.
            for (int n = 1; File.Exists(Path.Combine(dir, "帳票(" + n + ").xlsx")); n++)
            {
                using (var wb = new XLWorkbook(Path.Combine(dir, "帳票(" + n + ").xlsx")))
                    sheets.Add(wb.Worksheet(1).CellsUsed().Select(c => c.GetString()).ToList());
            }
            // The accelerator follows the splits, so its sheet name is the one after the last
            // saved file.
            Assert.Equal("帳票(" + (sheets.Count + 1) + ")", accel.OrgSheetName);
            sheets.Add(tpl.GetSheet(accel.OrgSheetName).CellsUsed().Select(c => c.GetString()).ToList());
            Assert.True(sheets.Count > 2);
            // Each sheet, saved or current, keeps between 1 and 10 used cells.
            Assert.All(sheets, s => Assert.InRange(s.Count, 1, 10));
            // The 25 items appear once each, in order, across all sheets; 品名 is excluded because
            // it also starts with 品.
            Assert.Equal(Enumerable.Range(0, 25).Select(i => "品" + i), sheets.SelectMany(s => s).Where(v => v.StartsWith("品") && v != "品名"));
            Assert.Equal(new[] { "見出し", "品名" }, sheets[0].Take(2));
            Assert.Equal("合計", sheets.Last().Last());
            tpl.Close();
        }

        [Fact]
        public void PaddingRowsKeepTheHeightsAndTheBlocksBelowThem()
        {
            var file = Path.Combine(NewDir(), "padding.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("余白");
                ws.Cell("A1").SetValue("見出し"); ws.Cell("A2").SetValue("行"); ws.Cell("A3").SetValue("合計");
                ws.Row(1).Height = 20; ws.Row(2).Height = 100; ws.Row(3).Height = 30;
                // 行*2 puts 出力範囲 A2:A2 and 改ページ余白行高 10 into the 行 sub-block, and A1 is the title
                // row repeated on later pages.
                Opt(OptSheet(wb), 5, "明細", "|シート|余白", "|出力範囲|A1:A3", "|改ページタイトル行|A1:A1", "行*2|出力範囲|A2:A2", "|改ページ余白行高|10");
                wb.SaveAs(file);
            }
            var tpl = new ReportTpl();
            tpl.Load(file, "出力設定");
            var head = tpl.Block("明細");
            // The title block is prepared before rows are added and pages are broken.
            head.InitPageTitleBlock();
            // 29 copies below the row make 30 rows, and Last is the 30th.
            var last = head.InnerBlock.InsertBelow(29).Last();
            Assert.True(tpl.SetPageBreak(head));
            var sheet = tpl.GetSheet("余白");
            // Each later page holds a padding row, a title copy and 7 rows (730 pt), and the blocks
            // move down with the padding rows: the 30th row sits in row 39, the total in row 40.
            Assert.Equal(new[] { 8, 17, 26, 35 }, sheet.PageSetup.RowBreaks);
            // Page 1 holds the title and 7 rows (720 points) in rows 1-8, and each later page adds
            // 9 rows, so breaks fall at 17, 26 and 35. On the fifth page the padding and title
            // take rows 36-37, the last two items rows 38-39, and the total row 40.
            Assert.Equal((39, 40, 40), (last.TopRowIdx, head.BottomRowIdx, sheet.LastRowUsed().RowNumber()));
            // Later pages start with a padding row and a title copy; the rows below keep their heights.
            Assert.All(sheet.CellsUsed(c => c.GetString() == "見出し"), c => Assert.Equal(20, c.WorksheetRow().Height));
            // Every copy of the data row stays 100 points high.
            Assert.All(sheet.CellsUsed(c => c.GetString() == "行"), c => Assert.Equal(100, c.WorksheetRow().Height));
            Assert.Equal(30, sheet.LastRowUsed().Height);
            tpl.Close();
        }

        [Fact]
        public void DeletedColumnsShiftTheCellsLeft()
        {
            var tpl = new ReportTpl();
            tpl.Load(ReportTemplate(NewDir()), "出力設定");
            var ws = tpl.GetSheet("帳票");
            // Column B is removed and C moves into B, so row 2 reads No, 数量 and an empty C, and
            // the end in C9 becomes B9.
            tpl.DeleteCols(ws, 2, 2, 9);
            Assert.Equal(new[] { "No", "数量", "" }, Enumerable.Range(1, 3).Select(c => ws.Cell(2, c).GetString()));
            Assert.Equal(new[] { "合計", "{total}", "end" }, new[] { "A5", "B5", "B9" }.Select(a => ws.Cell(a).GetString()));
            tpl.Close();
        }

        [Fact]
        public void DeletedRowsAndColumnsTakeTheirPicturesAlong()
        {
            foreach (var cols in new[] { false, true })
            {
                using (var wb = new XLWorkbook())
                {
                    var ws = wb.AddWorksheet("s");
                    void Pic(string name, string cell, int w, int h)
                    {
                        var png = new MemoryStream();
                        new Bitmap(w, h).Save(png, System.Drawing.Imaging.ImageFormat.Png);
                        ws.AddPicture(png).MoveTo(ws.Cell(cell)).Name = name;
                    }
                    Pic("before", "A1", 20, 10);
                    Pic("in", "B2", 20, 10);
                    Pic("after", "D6", 20, 10);
                    Pic("wide", "A7", 200, 100);
                    // Rows or columns 2 to 3 are removed with the final flag set. The picture at
                    // B2 goes in both runs and the one at A1 stays. The one at D6 moves to D4 or
                    // B6, and the wide one moves to A5 after rows but is removed with the columns.
                    if (cols) new ReportTpl().DeleteCols(ws, 2, 3, 9, true); else new ReportTpl().DeleteRows(ws, 2, 3, 9, true);
                    Assert.Equal(cols ? "after@B6 before@A1" : "after@D4 before@A1 wide@A5",
                        string.Join(" ", ws.Pictures.OrderBy(p => p.Name).Select(p => p.Name + "@" + p.TopLeftCell.Address)));
                }
            }
        }

        [Fact]
        public void DeletedBlockRowsMoveEveryLaterBlock()
        {
            var file = Path.Combine(NewDir(), "del.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("削除");
                for (int r = 1; r <= 5; r++) ws.Cell(r, 1).SetValue("行" + r);
                var opt = OptSheet(wb);
                int row = Opt(opt, 5, "X", "|シート|削除", "|出力範囲|A1:A3");
                row = Opt(opt, row, "Y", "|シート|削除", "|出力範囲|A4:A4");
                Opt(opt, row, "Z", "|シート|削除", "|出力範囲|A5:A5");
                wb.SaveAs(file);
            }
            var tpl = new ReportTpl();
            tpl.Load(file, "出力設定");
            XlBlock x = tpl.Block("X"), y = tpl.Block("Y"), z = tpl.Block("Z");
            var sheet = tpl.GetSheet("削除");
            // X spans rows 1-3, so deleting sheet row 2 pulls Y from 4 to 3 and Z from 5 to 4.
            x.DeleteRows(2, 2);
            Assert.Equal(new[] { 3, 4 }, new[] { y.TopRowIdx, z.TopRowIdx });
            Assert.Equal("行5", sheet.Cell(z.TopRowIdx, 1).GetString());
            // Deleting all of Y's rows moves Z up as Y.Delete() does.
            y.DeleteRows(3, 3);
            // Y loses its only row, so it drops out of the chain and X links straight to Z.
            Assert.Same(z, x.Next);
            Assert.Equal(3, z.TopRowIdx);
            Assert.Equal("行5", sheet.Cell(z.TopRowIdx, 1).GetString());
            tpl.Close();
        }

        [Fact]
        public void BatchTableRowsAlternateTheirColours()
        {
            var file = Path.Combine(NewDir(), "batch.xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("表");
                ws.Cell("A1").SetValue("No"); ws.Cell("A2").SetValue("{no}"); ws.Cell("A3").SetValue("{no}"); ws.Cell("A4").SetValue("end");
                ws.Cell("A2").Style.Fill.BackgroundColor = XLColor.Yellow;
                ws.Cell("A3").Style.Fill.BackgroundColor = XLColor.LightGray;
                Opt(OptSheet(wb), 5, "明細", "|シート|表", "|出力範囲|A1:A3", "|ヘッダー|A1:A1", "|データ行|A2:A3");
                wb.SaveAs(file);
            }
            // Counts 101, 102 and 104, both odd and even and all above 100, each run on a freshly
            // loaded template.
            foreach (var count in new[] { 101, 102, 104 })
            {
                var tpl = new ReportTpl();
                tpl.Load(file, "出力設定");
                // This overload takes a count and builds each record from its index.
                tpl.CreateTableRowData(tpl.Table("明細"), count, i => Data("no", (i + 1).ToString()));
                var sheet = tpl.GetSheet("表");
                // Odd records take the yellow row and even ones the grey row. For 101 records,
                // rows 2 to 102 alternate and end sits at row 103.
                Assert.Equal(Enumerable.Range(1, count).Select(i => i % 2 == 1 ? XLColor.Yellow : XLColor.LightGray), Enumerable.Range(2, count).Select(r => sheet.Cell(r, 1).Style.Fill.BackgroundColor));
                Assert.Equal("end", sheet.Cell(count + 2, 1).GetString());
                // The row below the table gets no fill pattern from the copied rows.
                Assert.Equal(XLFillPatternValues.None, sheet.Cell(count + 2, 1).Style.Fill.PatternType);
                tpl.Close();
            }

            // A table left with its odd row only empties it again, then loses it.
            var one = new ReportTpl();
            // Emptying the data row, deleting the data rows and then all data rows leaves nothing
            // of A1:A3, so end moves from row 4 to row 1.
            one.Load(file, "出力設定");
            var table = one.Table("明細");
            table.SetEmptyRow();
            table.DeleteDataRows();
            table.DeleteAllDataRows();
            Assert.Equal("end", one.GetSheet("表").Cell(1, 1).GetString());
            one.Close();
        }

        [Fact]
        public async Task SubBlockLabelMergedOverTwoColumnsIsRead()
        {
            var file = Path.Combine(NewDir(), "merged.xlsx");
            using (var wb = new XLWorkbook())
            {
                wb.AddWorksheet("帳票").Cell("A1").SetValue("{v}");
                var opt = wb.AddWorksheet("出力設定");
                // This option sheet uses D and E, not C and D, for item and value, and its
                // sub-block name is merged across B and C.
                opt.Cell("A1").SetValue("区分"); opt.Cell("D1").SetValue("設定項目"); opt.Cell("E1").SetValue("設定値");
                opt.Cell("A3").SetValue("明細"); opt.Range("A3:A5").Merge();
                opt.Cell("D3").SetValue("シート"); opt.Cell("E3").SetValue("帳票");
                opt.Cell("D4").SetValue("出力範囲"); opt.Cell("E4").SetValue("A1:A1");
                opt.Cell("B5").SetValue("Sub"); opt.Range("B5:C5").Merge();
                opt.Cell("D5").SetValue("余白"); opt.Cell("E5").SetValue("1,2,3,4");
                wb.SaveAs(file);
            }
            var tpl = new XlTemplate();
            // Load used to loop for ever on this sheet.
            var load = Task.Run(() => tpl.Load(file, "出力設定"));
            // If Load does not finish within 30 seconds the delay wins and the assertion fails,
            // while the load task itself keeps running.
            Assert.Same(load, await Task.WhenAny(load, Task.Delay(30000)));
            var blk = tpl.OutputOption.FindBlockOption("明細");
            // The merged B5:C5 label yields one sub-block, Sub, which holds 余白.
            Assert.Single(blk.GetSubBlockOptions("Sub"));
            Assert.Equal("1,2,3,4", blk.GetString("Sub", "余白"));
            // The block itself has no 余白, so the lookup gives an empty string.
            Assert.Equal("", blk.GetString("", "余白"));
            tpl.Close();
        }

        [Fact]
        public void PageSetupAndMergesAreCopiedWhole()
        {
            using (var wb = new XLWorkbook())
            {
                var src = wb.AddWorksheet("S");
                src.PageSetup.Footer.Center.AddText("Page &P");
                src.PageSetup.Margins.Header = 0.7;
                src.PageSetup.Margins.Footer = 0.9;
                var dst = wb.AddWorksheet("D");
                // CopyPageSetup carries over the footer text and the header and footer margins.
                XlUtils.CopyPageSetup(src.PageSetup, dst.PageSetup);
                Assert.Equal("Page &P", dst.PageSetup.Footer.Center.GetText(XLHFOccurrence.OddPages));
                Assert.Equal(new[] { 0.7, 0.9 }, new[] { dst.PageSetup.Margins.Header, dst.PageSetup.Margins.Footer });

                // A new merge replaces every old one it overlaps, along the rows as along the columns.
                src.Range("A1:A3").Merge();
                // MergeRange takes top row, left column, bottom row and right column. (2, 1, 4, 1)
                // is A2:A4, replacing the A1:A3 it overlaps; (1, 4, 1, 5) is D1:E1, replacing
                // C1:D1.
                src.Range("C1:D1").Merge();
                XlUtils.MergeRange(src, 2, 1, 4, 1);
                XlUtils.MergeRange(src, 1, 4, 1, 5);
                Assert.Equal(new[] { "A2:A4", "D1:E1" }, src.MergedRanges.Select(r => r.RangeAddress.ToString()).OrderBy(a => a));

                // Rows 5 to 7 deleted: each merge they cut loses only its own rows among them.
                var cut = wb.AddWorksheet("M");
                // A3:A10 loses rows 5-7 and becomes A3:A7. B6:B10 loses rows 6 and 7, and its rows
                // 8-10 move up to 5-7, giving B5:B7. C1:C6 loses rows 5 and 6, giving C1:C4.
                cut.Range("A3:A10").Merge();
                cut.Range("B6:B10").Merge();
                cut.Range("C1:C6").Merge();
                new ReportTpl().MergesAfterRowsDeleted(cut, 5, 7);
                Assert.Equal(new[] { "A3:A7", "B5:B7", "C1:C4" }, cut.MergedRanges.Select(r => r.RangeAddress.ToString()).OrderBy(a => a));

                // Rows 5 to 7 copied below the rows 3 and 4 of column A: only the merge beside them grows.
                var grow = wb.AddWorksheet("G");
                grow.Range("B1:B2").Merge();
                grow.Range("B3:B4").Merge();
                // Rows 3 and 4 are copied into rows 5 to 7. The merge B3:B4 beside the source
                // extends to B3:B7, while B1:B2, above it, stays as it was.
                new ReportTpl().MergesAfterRowsInserted(grow, 3, 4, 1, 1, 5, 7);
                Assert.Equal(new[] { "B1:B2", "B3:B7" }, grow.MergedRanges.Select(r => r.RangeAddress.ToString()).OrderBy(a => a));
            }
        }
    }
}
