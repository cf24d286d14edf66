/*
 * Static helpers for ClosedXML worksheets. They cover unit conversion between pixels, points,
 * column character widths and millimetres, bool text parsing, a retry dialog for opening
 * workbooks, view reset, merged-range handling, and picture, row-height and page-setup fixes
 * around inserted or deleted rows. Text fitting runs from AdjustRowHeight through GetCellRange and
 * CalcRangePixelSize, which sums widths and heights and converts once, to
 * CalcWrappedRangePixelSize, which measures text with a GDI font from GetFontStyle. CopyRange and
 * MergeRange use IsOverlap to drop colliding merges. The only shared state is the read-only
 * TrueMap used by StrToBool.
 */
namespace Melmevan.Excel
{
    using ClosedXML.Excel;
    using ClosedXML.Excel.Drawings;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class XlUtils
    {
        #region PropertyMembers

        //  視為 true 的字串
        protected static readonly Dictionary<string, bool> TrueMap =
            new Dictionary<string, bool>() { { "true", true }, { "True", true }, { "TRUE", true }, { "1", true } };
        #endregion

        #region ExcelRowHeightPixelConverter
        //  將像素轉換成Excel中的高度單位Point
        public static double PixelToXlRowHeight(double pixel)
        {
            // Example: 20 pixels become 15 points; XlRowHeightToPixel maps 15 back to about 20.
            return pixel * 0.75;
        }

        //  將Excel中的高度單位Point轉換成像素
        public static double XlRowHeightToPixel(double xlHeight)
        {
            // The factor is truncated, so 15 points give 19.999999995 pixels rather than exactly
            // 20.
            return xlHeight * 1.333333333;
        }
        #endregion

        #region ExcelColumnPixelWidthConverter
        //  將Excel中的寬度單位字元轉換成像素，
        //  ClosedXML會將超過118的欄寬全部設成118，
        //  將超過157的欄寬全部設成157，都比真正的實體寬度細，
        //  因此需要利用以下公式來找到真正的實體寬度。
        public static double XlColWidthToPixel(double xlWidth)
        {
            double converter = 0;
            // The thresholds compare strictly, so exactly 118 or 157 uses the lowest band.
            // Example: 100 gives 839.7848 pixels, and 130 falls in the middle band, giving about
            // 1114.54.
            if (xlWidth.CompareTo(157) > 0) converter = 8.3978480514368;
            else if (xlWidth.CompareTo(118) > 0) converter = 8.573409821;
            else converter = 8.397848;
            return xlWidth * converter;
        }

        //  將像素轉換成Excel中的寬度單位字元
        public static double PixelToXlColWidth(double pixel)
        {
            // This is not the exact inverse of XlColWidthToPixel: 839.7848 pixels give about
            // 99.09, not 100.
            return pixel * 0.118;
        }
        #endregion

        #region MmToPixel
        //  將毫米(mm)轉換為像素
        public static int MmToPixel(double mm)
        {
            double p = 0.26458333333333;
            // Ceiling rounds any fraction up. Example: 10 mm / 0.26458333333333 ≈ 37.795, times
            // the second factor ≈ 40.96, so 41 pixels.
            return (int)Math.Ceiling(mm / p * 1.0837333333333197);
        }

        //  將像素轉換為毫米(mm)
        public static double PixelToMm(Double pix)
        {
            double p = 0.26458333333333;
            double mm = (pix * p) / 1.0837333333333197;
            // This reverses MmToPixel without its ceiling, so round trips drift: 41 pixels give
            // about 10.0098, rounded to 10.01 mm.
            return Math.Round(mm, 2);
        }
        #endregion

        #region String if Bool
        //  將字串依照是否包含於TrueMap中來轉換為bool值
        public static bool StrToBool(String val)
        {
            // A null value reads as false instead of reaching ContainsKey, which throws
            // ArgumentNullException on null.
            if (val == null)
            {
                return false;
            }
            return TrueMap.ContainsKey(val);
        }

        //  判斷是否為bool字串
        public static bool IsBoolString(String val)
        {
            // Case is ignored here but not in StrToBool. "1" is not a bool string here, though
            // StrToBool reads it as true. Null becomes the empty string and so returns false.
            string str = val?.ToLower() ?? "";
            return str == "true" || str == "false";
        }
        #endregion        

        #region TryOpen
        /// <summary>
        /// Keeps trying to open the file, showing a modal retry/cancel box after any exception. It
        /// returns true with the workbook, or false with book set to null once the user cancels.
        /// There is no limit on retries.
        /// </summary>
        public static bool TryOpen(string filename, XLEventTracking evtTracking, out XLWorkbook book)
        {
            bool bRes;
            while (true)
            {
                try
                {
                    book = new XLWorkbook(filename, evtTracking);
                    bRes = true;
                    break;
                }
                catch
                {
                    string sMsg = String.Format(Resource.MsgLoadFileFailedAndTryAgain, filename);
                    DialogResult dlgRes = System.Windows.Forms.MessageBox.Show(sMsg, Resource.TitleConfirm, MessageBoxButtons.RetryCancel);
                    if (dlgRes == DialogResult.Retry)
                    {
                        continue;
                    }
                    else
                    {
                        book = null;
                        bRes = false;
                        break;
                    }
                }
            }
            return bRes;
        }
        #endregion

        #region SetAsStandardView
        /// <summary>
        /// Walks sheets by 1-based position from last to first. Only the sheet at activeSheetIdx is
        /// made active and selected; every other sheet has both flags cleared, so an index outside
        /// 1..Count leaves no sheet active.
        /// </summary>
        public static void SetAsStandardView(XLWorkbook wb, int activeSheetIdx = 1)
        {
            for (int i = wb.Worksheets.Count; i > 0; --i)
            {
                SetAsStandardView(wb.Worksheets.Worksheet(i), i == activeSheetIdx, i == activeSheetIdx);
            }
        }
        public static void SetAsStandardView(IXLWorksheet sheet, bool active, bool selected)
        {
            // a. 重設檢視區域
            sheet.SheetView.SetView(XLSheetViewOptions.Normal);

            // b. 縮放設為100%
            sheet.SheetView.ZoomScale = 100;
            // Each view type keeps its own zoom, so all four are set for the sheet to open at 100%
            // in any view.
            sheet.SheetView.ZoomScaleNormal = 100;
            sheet.SheetView.ZoomScalePageLayoutView = 100;
            sheet.SheetView.ZoomScaleSheetLayoutView = 100;

            // c. 分組摘要位置控制選項，調整為不勾選。
            sheet.Outline.SummaryHLocation = XLOutlineSummaryHLocation.Left;
            sheet.Outline.SummaryVLocation = XLOutlineSummaryVLocation.Top;

            // d. 清除選取範圍
            sheet.SelectedRanges.ToList().ForEach(rng => sheet.SelectedRanges.Remove(rng));
            // With the old selection gone, A1 becomes both the active cell and the only selected
            // range.
            sheet.Cell(1, 1).SetActive(true);
            sheet.Range("A1").Select();
            sheet.SetTabActive(active);
            sheet.SetTabSelected(selected);
        }
        #endregion

        #region GetCellRange
        /// <summary>
        /// Returns the merged area containing the cell, or a one-cell range for an unmerged cell or
        /// when MergedRange yields null. Callers compare its first row and column with the cell to
        /// find a merge's top-left cell.
        /// </summary>
        public static IXLRange GetCellRange(IXLCell cell)
        {
            // get the merged range containing the cell
            if (!cell.IsMerged())
            {
                return cell.AsRange();
            }
            IXLRange mr = cell.MergedRange();
            return mr ?? cell.AsRange();
        }
        #endregion

        #region GetWorkSheetsByPositionOrder
        public static List<IXLWorksheet> GetWorkSheetsByPositionOrder(XLWorkbook book)
        {
            // Sorting a new list by Position ascending gives tab order without reordering the
            // workbook's own collection.
            var wks = new List<IXLWorksheet>(book.Worksheets);
            wks.Sort((x, y) => x.Position - y.Position);
            return wks;
        }
        #endregion

        #region CalcRowsHeight
        /// <summary>
        /// Sums row heights in points plus 1 per row; an eIdx below sIdx returns 0. Example: rows
        /// 1–3 at 15 points each give 48. In DeletePictureInRange, topLen, botLen and each
        /// picture's top offset all include this extra point.
        /// </summary>
        public static double CalcRowsHeight(IXLWorksheet sheet, int sIdx, int eIdx)
        {
            var rst = 0.0;
            for (var rIdx = sIdx; rIdx <= eIdx; ++rIdx)
            {
                rst += sheet.Row(rIdx).Height + 1;
            }
            return rst;
        }
        #endregion

        #region GetCurrentRowBreak
        /// <summary>
        /// Returns the largest row break strictly below rowIdx, or 1 when there is none. It assumes
        /// RowBreaks ascend, trying the last break first and then the rest from the end. Example:
        /// breaks 20, 40 and 60 give 40 for row 45, 60 for row 65 and 1 for row 20.
        /// </summary>
        public static int GetCurrentRowBreak(IXLWorksheet sheet, int rowIdx)
        {
            var brks = sheet.PageSetup.RowBreaks;
            if (brks.Count == 0)
            {
                return 1;
            }

            var lstBrk = brks[brks.Count - 1];
            if (lstBrk < rowIdx)
            {
                return lstBrk;
            }

            for (var i = brks.Count - 2;
                i >= 0;
                --i)
            {
                if (brks[i] < rowIdx)
                {
                    return brks[i];
                }
            }
            return 1;
        }
        #endregion

        #region DeletePictureInRange
        /// <summary>
        /// Deletes pictures that overlap rows delRngTopRowIdx..delRngBotRowIdx; pictures below move
        /// up with their anchor cells when the rows are deleted. Returns how many were deleted.
        /// </summary>
        public static int DeletePictureInRange(IXLWorksheet sheet, int delRngTopRowIdx, int delRngBotRowIdx, int sheetUsedColIdx)
        {
            var iCnt = 0;
            // Pictures are copied into a list so that deleting them inside the loop does not alter
            // the collection being walked.
            var pics = new List<IXLPicture>(sheet.Pictures);
            if (pics.Count == 0)
            {
                return iCnt;
            }

            // 計算需要刪除之範圍的上下邊界長度
            var topLen = CalcRowsHeight(sheet, 1, delRngTopRowIdx - 1);
            var botLen = topLen + CalcRowsHeight(sheet, delRngTopRowIdx, delRngBotRowIdx);

            foreach (var pic in pics)
            {
                // 如果不在此範圍之下則略過
                if (pic.TopLeftCell.Address.RowNumber > delRngBotRowIdx)
                {
                    continue;
                }

                // 計算目前圖形在(不含)上邊界的長度
                var curPicTopLen = CalcRowsHeight(sheet, 1, pic.TopLeftCell.Address.RowNumber - 1);

                // 判斷如果不在範圍内則略過
                if (curPicTopLen >= botLen || curPicTopLen + PixelToXlRowHeight(pic.Top + pic.Height) <= topLen)
                {
                    continue;
                }

                pic.Delete();
                pic.Dispose();
                ++iCnt;
            }
            return iCnt;
        }
        #endregion

        #region CorrectRowHeightAfterRngInserted
        /* 
         * 原因： ClosedXML在Insert(Rows/Columns)時會按照INSERT區域上方那列的高度和寬度設定至INSERT後那些新列的高度和寬度，
         *      而樣版的原設計是需要INSERT後的範圍都等於樣版的高度和寬度，
         * 作法： 將INSERT後到該Sheet最下方那列之間，每一列皆按照來源(source)來複製資訊，
         *       來源(source)：最底那列 + ( INSERT範圍高度 * 每次INSERT完的次數 )。
         */
        public static void CorrectRowHeightAfterRngInserted(IXLWorksheet sheet, int instRngTopIdx, int instRngBotIdx)
        {
            IXLRow lstUsedRow = sheet.LastRowUsed(true);
            if (lstUsedRow == null)
            {
                return;
            }

            int iInstCnt = (instRngBotIdx - instRngTopIdx) + 1;
            // Rows are walked bottom-up so each source row r - iInstCnt is read before it is
            // overwritten; walking top-down would copy already-copied heights again. Example:
            // inserted rows 5..7 with last used row 20 make rows 23 down to 8 take the heights of
            // rows 20 down to 5, leaving rows 5..7 unchanged.
            for (int r = lstUsedRow.RowNumber() + iInstCnt;
                r > instRngBotIdx;
                --r)
            {
                int iSrcRowIdx = r - iInstCnt;
                var rt = sheet.Row(r);
                if (rt.Height.CompareTo(sheet.Row(iSrcRowIdx).Height) != 0)
                {
                    rt.Height = sheet.Row(iSrcRowIdx).Height;
                }
            }
        }
        #endregion

        #region CorrectRowHeightAfterRngDeleted
        public static void CorrectRowHeightAfterRngDeleted(IXLWorksheet sheet, int delRngTopIdx, int delRngBotIdx)
        {
            var lstUsedRow = sheet.LastRowUsed(true);
            if (lstUsedRow == null)
            {
                return;
            }

            int iDelCnt = (delRngBotIdx - delRngTopIdx) + 1;
            int lstRowNo = lstUsedRow.RowNumber();
            // Rows are walked top-down so each source row r + iDelCnt is read before it is
            // overwritten. Example: deleting rows 5..6 with last used row 30 gives rows 5..30 the
            // heights of rows 7..32.
            for (int r = delRngTopIdx; r <= lstRowNo; ++r)
            {
                int iSrcRowIdx = r + iDelCnt;
                var rt = sheet.Row(r);
                if (rt.Height.CompareTo(sheet.Row(iSrcRowIdx).Height) != 0)
                {
                    rt.Height = sheet.Row(iSrcRowIdx).Height;
                }
            }
        }
        #endregion

        #region CopyPageSetup
        /// <summary>
        /// Copies paper size, page order, orientation, scale, first page number, headers, footers,
        /// page breaks and the six margins from srcPs to dstPs. Any other page setup property of
        /// dstPs keeps its value.
        /// </summary>
        public static void CopyPageSetup(IXLPageSetup srcPs, IXLPageSetup dstPs)
        {
            dstPs.SetPaperSize(srcPs.PaperSize);
            dstPs.SetPageOrder(srcPs.PageOrder);
            dstPs.SetPageOrientation(srcPs.PageOrientation);
            dstPs.SetScale(srcPs.Scale);
            dstPs.SetFirstPageNumber(srcPs.FirstPageNumber);

            var srcHF = srcPs.Header;
            var dstHF = dstPs.Header;
            CopyHeaderFooter(srcHF, dstHF);
            CopyHeaderFooter(srcPs.Footer, dstPs.Footer);

            // Breaks are cleared before adding, so dstPs ends with exactly the source breaks
            // rather than a union of both.
            dstPs.RowBreaks.Clear();
            dstPs.RowBreaks.AddRange(srcPs.RowBreaks);

            dstPs.ColumnBreaks.Clear();
            dstPs.ColumnBreaks.AddRange(srcPs.ColumnBreaks);

            dstPs.Margins.Left = srcPs.Margins.Left;
            dstPs.Margins.Top = srcPs.Margins.Top;
            dstPs.Margins.Header = srcPs.Margins.Header;
            dstPs.Margins.Footer = srcPs.Margins.Footer;
            dstPs.Margins.Right = srcPs.Margins.Right;
            dstPs.Margins.Bottom = srcPs.Margins.Bottom;
        }
        #endregion

        #region CopyHeaderFooter
        public static void CopyHeaderFooter(IXLHeaderFooter srcHF, IXLHeaderFooter dstHF)
        {
            // Clearing first stops old destination texts from mixing with the copied ones. Each
            // XLHFOccurrence value is then copied separately for the left, center and right
            // sections.
            dstHF.Clear(XLHFOccurrence.AllPages);

            foreach (XLHFOccurrence occurrence in
                System.Enum.GetValues(typeof(XLHFOccurrence)))
            {
                dstHF.Left.AddText(srcHF.Left.GetText(occurrence)?.ToString(), occurrence);
                dstHF.Center.AddText(srcHF.Center.GetText(occurrence)?.ToString(), occurrence);
                dstHF.Right.AddText(srcHF.Right.GetText(occurrence)?.ToString(), occurrence);
            }
        }
        #endregion

        #region CopyColWidth
        /// <summary>
        /// Copies widths of columns 1..lastColIdx from one sheet to another; a lastColIdx below 1
        /// copies nothing.
        /// </summary>
        public static void CopyColWidth(IXLWorksheet srcSheet, IXLWorksheet rlt, int lastColIdx)
        {
            for (int c = 1; c <= lastColIdx; ++c)
            {
                var srcCol = srcSheet.Column(c);
                rlt.Column(c).Width = srcCol.Width;
            }
        }
        #endregion

        #region AdjustRowHeight
        /// <summary>
        /// Grows rows of an applied range whose original cell text held one of the given
        /// placeholders. Each value v becomes "{" + prefix + v + "}", with a null prefix counting
        /// as empty; e.g. prefix "D." and "Name" give "{D.Name}", which matches an original text
        /// "Hi {D.Name}". OrgValues and NewValues hold one object[] per range row with one entry
        /// per column, read by rIdx and cIdx alongside sheet coordinates r and c.
        /// </summary>
        public static void AdjustRowHeight(XlDataAppliedEventArgs evt, List<string> dstTplValues, string prefix, double tolerance = 20.0)
        {
            var wkPrefix = (prefix == null) ? "" : prefix;
            var wkDstTplValues = new List<string>();
            dstTplValues.ForEach(v => wkDstTplValues.Add("{" + wkPrefix + v + "}"));
            int rIdx = 0;

            for (int r = evt.Range.FirstRow().RowNumber();
                r <= evt.Range.LastRow().RowNumber();
                ++r)
            {
                var orgVals = evt.OrgValues[rIdx] as object[];
                var newVals = evt.NewValues[rIdx] as object[];
                var mxHeight = -1.0;
                var cIdx = 0;
                for (int c = evt.Range.FirstColumn().ColumnNumber();
                    c <= evt.Range.LastColumn().ColumnNumber();
                    ++c)
                {
                    string orgVal = orgVals[cIdx] as string;
                    // Cells are skipped when their original text is empty, shorter than three
                    // characters or free of placeholders. cIdx must advance on every path to stay
                    // aligned with c.
                    if (string.IsNullOrEmpty(orgVal) ||
                        orgVal.Length < 3 ||
                        wkDstTplValues.Find(x => orgVal.IndexOf(x) != -1) == null)
                    {
                        ++cIdx;
                        continue;
                    }
                    var cell = evt.Range.Worksheet.Cell(r, c);
                    var cellRange = GetCellRange(cell);
                    // Only the top-left cell of a merged area is measured, so a merge spanning
                    // several columns is handled once.
                    if (cell.Address.RowNumber != cellRange.FirstRow().RowNumber() ||
                        cell.Address.ColumnNumber != cellRange.FirstColumn().ColumnNumber())
                    {
                        ++cIdx;
                        continue;
                    }

                    // The new value is measured against the whole merged area's pixel size. Only a
                    // wrapped height above the current height counts, and the largest such height
                    // in the row wins.
                    var sz = CalcRangePixelSize(cellRange);
                    var wrapedSz = CalcWrappedRangePixelSize(cellRange, sz, newVals[cIdx]?.ToString(), tolerance);
                    if (sz.Height.CompareTo(wrapedSz.Height) < 0)
                    {
                        mxHeight = Math.Max(mxHeight, wrapedSz.Height);
                    }
                    // Wrapping is turned on for every placeholder cell reaching this point, even
                    // when its height did not need to grow.
                    cellRange.Style.Alignment.WrapText = true;
                    ++cIdx;
                }

                // Because mxHeight starts at -1, a row without a growing cell keeps its height.
                // Otherwise the full wrapped height goes to row r alone, even when the merge spans
                // more rows.
                if (mxHeight > 0)
                {
                    evt.Range.Worksheet.Row(r).Height = PixelToXlRowHeight(mxHeight);
                }
                ++rIdx;
            }
        }
        /// <summary>
        /// Adds to one row's height the amount by which the cell's wrapped text exceeds its range
        /// height, rather than setting a new height; adjustRowOffset picks that row relative to the
        /// cell. Example: a 20-pixel range whose text wraps to 50 pixels adds 30 pixels, i.e. 22.5
        /// points. Empty text measures as zero height and leaves the row unchanged.
        /// </summary>
        public static void AdjustRowHeight(IXLCell cell, int adjustRowOffset = 0, double tolerance = 20.0)
        {
            var rng = GetCellRange(cell);
            var sz = CalcRangePixelSize(rng);
            var wrapedSz = CalcWrappedRangePixelSize(rng, sz, cell.GetString(), tolerance);
            float diff = wrapedSz.Height - sz.Height;
            if (diff <= 0)
            {
                return;
            }

            rng.Style.Alignment.WrapText = true;
            rng.Worksheet.Row(cell.Address.RowNumber + adjustRowOffset).Height += PixelToXlRowHeight(diff);
        }
        #endregion

        #region GetFont
        /// <summary>
        /// The flags are combined into one GDI style, and any underline kind other than None maps
        /// to Underline.
        /// </summary>
        public static FontStyle GetFontStyle(IXLFontBase font)
        {
            FontStyle rlt = FontStyle.Regular;
            if (font.Bold)
            {
                rlt |= FontStyle.Bold;
            }

            if (font.Italic)
            {
                rlt |= FontStyle.Italic;
            }

            if (font.Strikethrough)
            {
                rlt |= FontStyle.Strikeout;
            }

            if (font.Underline != XLFontUnderlineValues.None)
            {
                rlt |= FontStyle.Underline;
            }
            return rlt;
        }
        #endregion

        #region RangeMeasureString
        /// <summary>
        /// SplitWithWordWrap(string text, int maxLineLength)).
        /// Splits text into lines.
        /// If possible, we try not to break in the middle of a word. This
        /// might cause length to exceed MaxLineLength, if a single word is too long.
        /// </summary>
        public static List<string> SplitWithWordWrap(string text, int maxLineLength)
        {
            var list = new List<string>();

            int index;
            int lineStart = 0;
            char[] TrimChars = { ' ', '\r', '\n', '\t' };
            char[] EndLineChars = { ' ', ',', '.', '?', '!', ':', ';', '-', '\n', '\r', '\t' };

            do
            {
                // With a positive maxLineLength, empty text gives one empty line, since index
                // becomes 0 at once and the loop ends.
                if (lineStart + maxLineLength > text.Length)
                {
                    index = text.Length;
                }
                else
                {
                    // The line ends just after the last break character at or before lineStart +
                    // maxLineLength, so that character stays on the earlier line and whitespace is
                    // trimmed. Without a break character after lineStart, the line is cut at
                    // maxLineLength. Example: "hello world foo" with length 8 gives "hello",
                    // "world" and "foo".
                    index = text.LastIndexOfAny(EndLineChars, Math.Min(text.Length - 1, lineStart + maxLineLength)) + 1;
                    if (index <= lineStart)
                    {
                        index = Math.Min(lineStart + maxLineLength, text.Length);
                    }
                }

                list.Add(text.Substring(lineStart, index - lineStart).Trim(TrimChars));
                lineStart = index;

            } while (index < text.Length);

            return list;
        }
        #endregion

        #region CalcWrappedRangePixelSize
        private static SizeF CalcWrappedRangePixelSize(IXLRange rng, SizeF rngSize, string content, double tolerance = 20.0)
        {
            // Null or empty text yields a zero size, which AdjustRowHeight treats as needing no
            // growth.
            if (string.IsNullOrEmpty(content))
            {
                return new SizeF();
            }

            // Measurement uses the font of the range's first cell only.
            IXLFont font = rng.FirstCell().Style.Font;
            var f = new Font(font.FontName, (float)font.FontSize, GetFontStyle(font));
            // StrConv with Wide turns narrow characters into their full-width forms, so the text
            // is measured in that form.
            var orgContent = Microsoft.VisualBasic.Strings.StrConv(content, Microsoft.VisualBasic.VbStrConv.Wide);
            string[] lines = Util.SplitLine(orgContent);
            float cMxWidth = 0;
            float cTotHeight = 0;
            float cellWidth = rngSize.Width;
            float cMargen = 3;
            int lineCount = 0;

            foreach (string line in lines)
            {
                Size sz = TextRenderer.MeasureText(line, f);
                // tolerance narrows the usable width, and each line adds as many wrapped rows as
                // its width needs. Example: a 200-pixel range, tolerance 20 and a 400-pixel line
                // give ceil(400 / 180) = 3 rows, adding 3 × (text height + 3) pixels.
                var pCount = (int)Math.Ceiling(sz.Width / (cellWidth - tolerance));
                lineCount += pCount;
                cTotHeight += (sz.Height + cMargen) * pCount;
                cMxWidth = Math.Max(cMxWidth, sz.Width);
            }

            // The width is capped at the range width, while the height is the sum over all wrapped
            // rows.
            var rlt = new SizeF(Math.Min(rngSize.Width, cMxWidth), cTotHeight);
            f.Dispose();
            return rlt;
        }
        #endregion

        #region CalcRangePixelSize
        public static SizeF CalcRangePixelSize(IXLRange rng)
        {
            // Widths and heights are summed before one conversion, so XlColWidthToPixel's 118 and
            // 157 bands apply to the total width of merged columns.
            double width = CalcRangePixelWidth(rng.Worksheet, rng.FirstColumn().ColumnNumber(), rng.LastColumn().ColumnNumber());
            double height = CalcRowsPixelHeight(rng.Worksheet, rng.FirstRow().RowNumber(), rng.LastRow().RowNumber());
            return new SizeF((float)width, (float)height);
        }
        #endregion

        #region CalcRowsPixelHeight
        /// <summary>
        /// Unlike CalcRowsHeight, this adds no extra point per row and returns pixels.
        /// </summary>
        public static double CalcRowsPixelHeight(IXLWorksheet sheet, int fromRowIdx, int toRowIdx)
        {
            double totXlHeight = 0;
            for (int r = fromRowIdx; r <= toRowIdx; ++r)
            {
                totXlHeight += sheet.Row(r).Height;
            }
            return XlRowHeightToPixel(totXlHeight);
        }
        #endregion

        #region CalcRangePixelWidth
        public static double CalcRangePixelWidth(IXLWorksheet sheet, int fromColIdx, int toColIdx)
        {
            double totXlWidth = 0;
            for (int c = fromColIdx; c <= toColIdx; ++c)
            {
                totXlWidth += sheet.Column(c).Width;
            }
            return XlColWidthToPixel(totXlWidth);
        }
        #endregion

        #region IsFirstCell
        /// <summary>
        /// An unmerged cell always counts as first; a merged cell counts only when it is the
        /// top-left cell of its merged area.
        /// </summary>
        public static bool IsFirstCell(IXLCell cell)
        {
            if (!cell.IsMerged())
            {
                return true;
            }

            IXLRange cellRange = GetCellRange(cell);
            return cellRange.FirstRow().RowNumber() == cell.Address.RowNumber &&
                cellRange.FirstColumn().ColumnNumber() == cell.Address.ColumnNumber;
        }
        #endregion

        #region PrintUtils
        public static float ConvertMarginHeight(double marginHeight)
        {
            return (float)Util.ConvertPercentInchToPoint(2338d * marginHeight / 233.85826771653544);
        }

        /// <summary>
        /// Looks up the paper by its lowercased name, then forces portrait by swapping when width
        /// exceeds height, then swaps again for a Landscape sheet. Example: an 1100 × 850 paper
        /// becomes 850 × 1100, and a landscape sheet turns it back into 1100 × 850.
        /// </summary>
        public static SizeF GetPrintPagePointPageSize(IXLWorksheet sheet, string paperSizeName)
        {
            var dstPaperSize = GetSysPaperSize(paperSizeName.ToLower());
            float width = dstPaperSize.Width;
            float height = dstPaperSize.Height;

            // Fixed on the portrait.
            if (width.CompareTo(height) > 0)
            {
                Util.Swap(ref width, ref height);
            }

            if (sheet.PageSetup.PageOrientation == XLPageOrientation.Landscape)
            {
                Util.Swap(ref width, ref height);
            }

            return Util.ConvertPercentInchToPoint(new SizeF(width, height));
        }

        /// <summary>
        /// Searches paper sizes only on the printer whose name equals the literal below, ignoring
        /// case, and returns the first whose PaperKind name matches, e.g. "a4" matches
        /// PaperKind.A4. If nothing matches, it falls back to the default paper of the default
        /// printer, or null if none was found.
        /// </summary>
        private static System.Drawing.Printing.PaperSize GetSysPaperSize(string dstPaperSizeName)
        {
            System.Drawing.Printing.PrinterSettings defPs = null;
            foreach (var s in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                var ps = new System.Drawing.Printing.PrinterSettings();
                ps.PrinterName = s.ToString();

                if (ps.IsDefaultPrinter)
                {
                    defPs = ps;
                }

                if (!s.ToString().Equals("Microsoft Print to PDF", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                foreach (System.Drawing.Printing.PaperSize sz in ps.PaperSizes)
                {
                    if (dstPaperSizeName.Equals(sz.Kind.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return sz;
                    }
                }
            }
            return (defPs == null) ? null : defPs.DefaultPageSettings.PaperSize;
        }

        /// <summary>
        /// Matches when the ClosedXML name equals the system name plus "paper", ignoring case; e.g.
        /// PaperKind.A4 matches XLPaperSize.A4Paper.
        /// </summary>
        private static bool IsSameKind(System.Drawing.Printing.PaperKind sysKind, XLPaperSize xlKind)
        {
            return xlKind.ToString().ToLower() == (sysKind.ToString().ToLower() + "paper");
        }
        #endregion

        #region CopyRange/RowHeight/ColWidth
        /// <summary>
        /// Copies cells, then row heights when moving down and column widths when moving right,
        /// then re-creates merges at the shifted place. Example: rows 2..3, columns 1..4 with
        /// rOffset 2 go to rows 4..5, and a merge A2:B2 is re-created as A4:B4.
        /// </summary>
        public static void CopyRange(IXLWorksheet sheet, int srcR1, int srcC1, int srcR2, int srcC2, int rOffset, int cOffset)
        {
            // 複製範圍
            //  取得來源範圍
            int dstR1 = srcR1 + rOffset;
            int dstC1 = srcC1 + cOffset;
            int dstR2 = srcR2 + rOffset;
            int dstC2 = srcC2 + cOffset;

            //  來源範圍儲存格複製
            CopyCells(sheet.Range(srcR1, srcC1, srcR2, srcC2), sheet.Range(dstR1, dstC1, dstR2, dstC2));

            // 複製高度、寬度
            //  若rOffset大於0則複製向下的範圍
            if (rOffset > 0)
            {
                CopyRowHeight(sheet, srcR1, srcR2, rOffset);
            }

            //  若cOffset大於0則複製向右的範圍
            if (cOffset > 0)
            {
                CopyColWidth(sheet, srcC1, srcC2, cOffset);
            }

            // 需要合併與清除的目標範圍
            var srcMergedRngs = new List<IXLRange>(sheet.MergedRanges);
            var rmRngs = new List<IXLRange>();
            for (int i = srcMergedRngs.Count - 1; i >= 0; --i)
            {
                var targetRng = srcMergedRngs[i];
                if (IsOverlap(targetRng, dstR1, dstC1, dstR2, dstC2))
                {
                    // Merges that overlap the destination are dropped before the moved copies
                    // are added.
                    sheet.MergedRanges.Remove(targetRng);
                    continue;
                }

                if (IsOverlap(targetRng, srcR1, srcC1, srcR2, srcC2))
                {
                    rmRngs.Add(targetRng);
                }
            }

            foreach (var rm in rmRngs)
            {
                var newMerge = sheet.Range(rm.FirstRow().RowNumber() + rOffset, rm.FirstColumn().ColumnNumber() + cOffset, rm.LastRow().RowNumber() + rOffset, rm.LastColumn().ColumnNumber() + cOffset);
                sheet.MergedRanges.Add(newMerge);
                // The shifted merge also receives the value of the source merge's top-left cell.
                newMerge.Cell(1, 1).Value = rm.Cell(1, 1).Value;
            }
        }

        /// <summary>
        /// Copies cell by cell using rng1's size, so rng2 needs at least as many rows and columns.
        /// </summary>
        private static void CopyCells(IXLRange rng1, IXLRange rng2)
        {
            for (var r = 1; r <= rng1.RowCount(); ++r)
            {
                for (var c = 1; c <= rng1.ColumnCount(); ++c)
                {
                    var orgCell = rng1.Cell(r, c);
                    var newCell = rng2.Cell(r, c);
                    orgCell.CopyTo(newCell);
                }
            }
        }

        public static void CopyRowHeight(IXLWorksheet sheet, int srcR1, int srcR2, int rOffset)
        {
            for (int idx = srcR1; idx <= srcR2; ++idx)
            {
                sheet.Row(idx + rOffset).Height = sheet.Row(idx).Height;
            }
        }
        public static void CopyColWidth(IXLWorksheet sheet, int srcC1, int srcC2, int cOffset)
        {
            for (int idx = srcC1; idx <= srcC2; ++idx)
            {
                sheet.Column(idx + cOffset).Width = sheet.Column(idx).Width;
            }
        }

        /// <summary>
        /// True when rng's rows meet r1..r2 and its columns meet c1..c2.
        /// </summary>
        public static bool IsOverlap(IXLRange rng, int r1, int c1, int r2, int c2)
        {
            if (rng.FirstColumn().ColumnNumber() > c2)
            {
                return false;
            }
            if (rng.LastColumn().ColumnNumber() < c1)
            {
                return false;
            }
            if (rng.FirstRow().RowNumber() > r2)
            {
                return false;
            }
            if (rng.LastRow().RowNumber() < r1)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region MergeRange
        /// <summary>
        /// Removes merges that overlap the new area, then merges r1..c2.
        /// </summary>
        public static void MergeRange(IXLWorksheet sheet, int r1, int c1, int r2, int c2)
        {
            // A snapshot list lets merges be removed from sheet.MergedRanges while iterating. The
            // new merge is added even when it covers a single cell.
            var orgRngs = new List<IXLRange>(sheet.MergedRanges);
            for (int i = orgRngs.Count - 1; i >= 0; --i)
            {
                var rng = orgRngs[i];
                if (IsOverlap(rng, r1, c1, r2, c2))
                {
                    sheet.MergedRanges.Remove(rng);
                }
            }
            sheet.MergedRanges.Add(sheet.Range(r1, c1, r2, c2));
        }
        #endregion

        #region GetDouble
        //  以浮點數方式回傳儲存格，
        //  不為浮點數則回傳預設值
        public static double GetDouble(IXLWorksheet sheet, int r, int c, double defValue = 0.0)
        {
            // Example: "12.5" gives 12.5, while empty or non-numeric text returns defValue instead
            // of throwing.
            if (double.TryParse(sheet.Cell(r, c).GetString(), out double rlt))
            {
                return rlt;
            }
            return defValue;
        }
        #endregion
    }
}
