/*
 * Compares two workbook files sheet by sheet at matching positions and cell by cell over the
 * larger of the two used areas. Values are compared by their string form and, when AllowCheckStyle
 * is set and values match, the border, fill, font and number formats are compared by their string
 * forms too. Each difference raises DiffCount, is grouped under its sheet name in SheetDiffList
 * and is sent through DifferenceFound. Value differences can be painted red in either source, and
 * a workbook marked this way is saved to its file before both are disposed. Sheets that exist in
 * only one workbook, or that have different names at the same position, are reported without
 * comparing cells.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Melmevan.Excel {
    public class XlComparer {
        public event EventHandler<String> DifferenceFound;
        protected bool MarkDiffToSrc1 { get; set; }
        protected bool MarkDiffToSrc2 { get; set; }
        protected bool Workbook1Changed { get; set; }
        protected bool Workbook2Changed { get; set; }
        public bool AllowCheckStyle { get; set; }
        public int DiffCount { get; protected set; }

        public List<KeyValuePair<string, List<String>>> SheetDiffList { get; protected set; }

        /// <summary>
        /// All counters and lists are reset, so each call reports only its own comparison.
        /// </summary>
        public void Comapre(string file1, bool markDiff1, string file2, bool markDiff2) {
            MarkDiffToSrc1 = markDiff1;
            MarkDiffToSrc2 = markDiff2;
            Workbook1Changed = false;
            Workbook2Changed = false;
            DiffCount = 0;
            SheetDiffList = new List<KeyValuePair<string, List<string>>>();

            XLWorkbook workbook1 = null, workbook2 = null;
            try {
                workbook1 = LoadWorkbook(file1);
                workbook2 = LoadWorkbook(file2);

                int wrkSheetCount = Math.Min(workbook1.Worksheets.Count, workbook2.Worksheets.Count);
                for (int sheetIdx = 1; sheetIdx <= wrkSheetCount; sheetIdx++) {
                    var sheet1 = workbook1.Worksheet(sheetIdx);
                    var sheet2 = workbook2.Worksheet(sheetIdx);
                    Compare(sheetIdx, sheet1, sheet2);
                }

                // Sheets beyond the shorter workbook's count are reported as missing from the
                // other file.
                if (workbook1.Worksheets.Count > wrkSheetCount) {
                    for (int sheetIdx = wrkSheetCount + 1; sheetIdx <= workbook1.Worksheets.Count; sheetIdx++) {
                        var sheet1 = workbook1.Worksheet(sheetIdx);
                        SaveDiff(sheet1.Name,string.Format(Resource.XlCmpWorkbookXx0SheetXx1NotFound, Path.GetFileName(file2), sheet1.Name));
                    }
                }


                if (workbook2.Worksheets.Count > wrkSheetCount) {
                    for (int sheetIdx = wrkSheetCount + 1; sheetIdx <= workbook2.Worksheets.Count; sheetIdx++) {
                        var sheet2 = workbook2.Worksheet(sheetIdx);
                        SaveDiff(sheet2.Name, string.Format(Resource.XlCmpWorkbookXx0SheetXx1NotFound, Path.GetFileName(file1), sheet2.Name));
                    }
                }

                // 差分をマークしたブックは保存する
                if (Workbook1Changed) workbook1.Save();
                if (Workbook2Changed) workbook2.Save();
            }
            finally {
                workbook1?.Dispose();
                workbook2?.Dispose();
            }

        }

        /// <summary>
        /// Event tracking and formula calculation are turned off, so neither loading nor the later
        /// Save recalculates formulas.
        /// </summary>
        private XLWorkbook LoadWorkbook(string fullFilename) {
            XLWorkbook workbook1 = new XLWorkbook(fullFilename, XLEventTracking.Disabled) {
                CalculateMode = XLCalculateMode.Manual,
                CalculationOnSave = false,
                ForceFullCalculation = false,
                FullCalculationOnLoad = false,
            };
            return workbook1;
        }

        /// <summary>
        /// A name mismatch at the same position is recorded once and the cells are not compared.
        /// </summary>
        private void Compare(int sheetIdx, IXLWorksheet sheet1, IXLWorksheet sheet2) {
            if (sheet1.Name!=sheet2.Name) {
                SaveDiff(sheet1.Name,string.Format(Resource.XlCmpDiffSheetFound, sheetIdx));
                return ;
            }
            // LastColumnUsed and LastRowUsed return null on an empty sheet, which counts as 0.
            int maxColIdx1 = sheet1.LastColumnUsed(true)?.ColumnNumber() ?? 0;
            int maxColIdx2 = sheet2.LastColumnUsed(true)?.ColumnNumber() ?? 0;
            int maxColIdx = Math.Max(maxColIdx1, maxColIdx2);
            int maxRowIdx1 = sheet1.LastRowUsed(true)?.RowNumber() ?? 0;
            int maxRowIdx2 = sheet2.LastRowUsed(true)?.RowNumber() ?? 0;
            int maxRowIdx = Math.Max(maxRowIdx1, maxRowIdx2);
            for (int r = 1; r <= maxRowIdx; r++) {
                for (int c = 1; c <= maxColIdx; c++) {
                    var cell1 = sheet1.Cell(r, c);
                    var cell2 = sheet2.Cell(r, c);
                    var value1 = cell1.Value;
                    var value2 = cell2.Value;
                    // A difference is recorded when exactly one of the two values is null.
                    if ((value1==null)^(value2==null)) {//异或
                        SaveCellValueDiff(cell1, cell2);
                    }
                    else if (value1!=null) {
                        // Values are compared as strings, so the number 1 and the text "1" count
                        // as equal.
                        var s1 = value1.ToString();
                        var s2 = value2.ToString();
                        if (s1!=s2) {
                            SaveCellValueDiff(cell1, cell2);
                        }
                        else if (AllowCheckStyle) {
                            string diffReason = "";
                            if (!CheckStyle(cell1.Style, cell2.Style,out diffReason))
                                SaveCellStyleDiff(cell1, cell2,diffReason);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports only the first differing part, checked in this order: border, fill, font, date
        /// format, then number format.
        /// </summary>
        private bool CheckStyle(IXLStyle style1, IXLStyle style2,out string diffReason) {
            if (!IsSame(style1.Border, style2.Border)) {
                diffReason = "border";
                return false;
            }
            if (!IsSame(style1.Fill, style2.Fill)) {
                diffReason = "fill";
                return false;
            }
            if (!IsSame(style1.Font, style2.Font)) {
                diffReason = "font";
                return false;
            }
            if (!IsSame(style1.DateFormat, style2.DateFormat)) {
                diffReason = "date format";
                return false;
            }
            if (!IsSame(style1.NumberFormat, style2.NumberFormat)) {
                diffReason = "number format";
                return false;
            }
            diffReason = "";
            return true;
        }

        private bool IsSame(IXLNumberFormat obj1, IXLNumberFormat obj2) {
            return IsSameObjectString(obj1, obj2);
        }

        /// <summary>
        /// Two nulls count as equal, and one null counts as different.
        /// </summary>
        private bool IsSameObjectString(object obj1, object obj2) {
            if ((obj1 == null) ^ (obj2 == null))
                return false;
            if (obj1 == null)
                return true;

            return obj1.ToString() == obj2.ToString();
        }

        private bool IsSame(IXLFill fill1, IXLFill fill2) {
            return IsSameObjectString(fill1, fill2);
        }

        private bool IsSame(IXLFont font1, IXLFont font2) {
            return IsSameObjectString(font1, font2);
        }

        private bool IsSame(IXLBorder border1, IXLBorder border2) {
            return IsSameObjectString(border1, border2);
        }

        private void SaveCellStyleDiff(IXLCell cell1, IXLCell cell2, string diffReason) {
            SaveDiff(cell1.Worksheet.Name, string.Format(Resource.XlCmpSheetXx0DiffCellXx1StyleXxx2Found, cell1.Worksheet.Name, cell1.Address,diffReason));
        }

        /// <summary>
        /// Each side enabled for marking is painted and flagged for saving before the difference is
        /// recorded.
        /// </summary>
        private void SaveCellValueDiff(IXLCell cell1, IXLCell cell2, bool fire = true) {
            if (MarkDiffToSrc1) {
                MarkDiff(cell1);
                Workbook1Changed = true;
            }
            if (MarkDiffToSrc2) {
                MarkDiff(cell2);
                Workbook2Changed = true;
            }
            SaveDiff(cell1.Worksheet.Name, string.Format(Resource.XlCmpSheetXx0DiffCellXx1ValueFound, cell1.Worksheet.Name, cell1.Address));
        }

        private void MarkDiff(IXLCell cell) {
            // The marked workbook is saved once the comparison ends.
            XlUtils.GetCellRange(cell).Style.Fill.SetBackgroundColor(XLColor.Red);
        }

        private void SaveDiff(string sheetName, string diff, bool fire = true) {
            DiffCount++;
            // Each sheet's entry is created on its first difference, so entries keep the order in
            // which sheets first differed. Adding to pair.Value changes the stored list, because
            // the list is shared by reference.
            int index = SheetDiffList.FindIndex(i => i.Key == sheetName);
            if (index==-1) {
                SheetDiffList.Add(new KeyValuePair<string, List<string>>(sheetName, new List<string>()));
                index = SheetDiffList.Count - 1;
            }
            var pair = SheetDiffList[index];
            pair.Value.Add(diff);
            if (fire) {
                DifferenceFound?.Invoke(this, diff);
            }
        }
    }
}
