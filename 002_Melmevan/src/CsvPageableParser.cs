/*
 * Extends CsvParser so that, after the normal row parse, one row supplies paging figures: total
 * count, page index and count per page. These are read as the first three columns of the row at
 * _totalCntRowIndex, which is 0 by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan
{
    public class CsvPageableParser<T> : CsvParser<T>
    {
        protected int _totalCntRowIndex;
        public int TotalCount { get; protected set; }
        public int PageIndex { get; protected set; }
        public int CountPerPage { get; protected set; }

        public CsvPageableParser(int totalCntRowIndex = 0)
            : base(1, 2)
        {
            _totalCntRowIndex = totalCntRowIndex;
        }

        public override List<T> Parse(string csvAllLines)
        {
            var rlt = base.Parse(csvAllLines);
            ParseCountInfo();
            return rlt;
        }

        protected void ParseCountInfo()
        {
            // Rewinds the line position shared with the base parser to the count row, which is why
            // this step runs only after base.Parse has finished.
            _linePos = _totalCntRowIndex;
            var columns = new List<string>();
            // A missing row or one with fewer than three columns throws; int.Parse throws
            // FormatException on non-numeric values.
            if (!ReadNextLine(columns) || columns.Count < 3) {
                throw new Exception("件数情報の取得に失敗しました");
            }
            var valueIndex = 0;
            TotalCount = int.Parse(columns[valueIndex++]);
            PageIndex = int.Parse(columns[valueIndex++]);
            CountPerPage = int.Parse(columns[valueIndex++]);
        }
    }
}
