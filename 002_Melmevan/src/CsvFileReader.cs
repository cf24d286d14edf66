/*
 * Reads CSV rows from lines that IOUtils.ReadAllLines loads once, in the constructor; linePos
 * marks the next unread line. ReadRow gathers one logical row, joining physical lines with "\n"
 * while its quote count is odd. It then splits the row on the delimiter and rejoins segments whose
 * quotes are unbalanced, so delimiters and line breaks inside quoted fields survive. Each field
 * then loses its surrounding quotes and has doubled quotes collapsed, which reverses
 * CsvFileWriter's escaping.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Melmevan
{
    public class CsvFileReader : IDisposable
    {
        private CsvFile CsvFile;
        private int linePos;
        private string[] allLines;

        public CsvFileReader(CsvFile csvFile)
        {
            CsvFile = csvFile;
            linePos = 0;
            this.allLines = IOUtils.ReadAllLines(csvFile.FileName);
        }

        private string ReadRowContent(int quoteCnt)
        {
            // At the end of input an empty string is returned, so a row whose quote never closes
            // stops here instead of recursing further.
            if (linePos >= this.allLines.Length) return string.Empty;
            var content = this.allLines[this.linePos++];
            var matches = Regex.Matches(content, Regex.Escape(CsvFile.Quote.ToString()));
            quoteCnt += matches.Count;
            // Example: the lines a,"b (one quote) and c",d (two quotes in total) become the single
            // row a,"b\nc",d.
            if (quoteCnt % 2 == 0) {
                return content;
            }
            content += "\n" + this.ReadRowContent(quoteCnt);
            return content;
        }

        private bool ReadNextLine(List<string> columns)
        {
            columns.Clear();
            if (this.linePos >= this.allLines.Length) return false;
            int quoteCnt = 0;
            var content = this.ReadRowContent(quoteCnt);
            var rlt = this.ParseRow(content);
            columns.AddRange(rlt);
            return true;
        }

        public List<string> ParseRow(string content)
        {
            var allCols = new List<string>();
            var segs = content.Split(new string[] { CsvFile.Delimiter.ToString() }, StringSplitOptions.None);
            string col;
            int segIdx = 0;
            // Example: "x,y",z splits into "x and y" and z; ReadNextCol joins the first two back
            // together and yields x,y and then z.
            while (this.ReadNextCol(out col, segs, ref segIdx)) {
                allCols.Add(col);
            }
            return allCols;
        }

        private string UnescapeCsv(string seg)
        {
            var rlt = seg;
            var checkStockQuotePattern = string.Format(@"^{0}([\s\S]*){0}$", CsvFile.Quote);
            var match = Regex.Match(seg, checkStockQuotePattern, RegexOptions.Multiline);
            if (match.Success) {
                rlt = match.Groups[1].Value;
            }
            rlt = rlt.Replace(CsvFile.EscapedQuote, CsvFile.Quote.ToString());
            return rlt;
        }

        private bool ReadNextCol(out string rlt, string[] segs, ref int segIdx)
        {
            rlt = string.Empty;
            if (segIdx >= segs.Length) {
                return false;
            }

            var seg = segs[segIdx++];
            // An empty segment is an empty column, so a,,b gives three columns and a trailing
            // delimiter adds a final empty one.
            if (string.IsNullOrEmpty(seg)) {
                return true;
            }

            var quoteCount = Regex.Matches(seg, CsvFile.Quote.ToString(), RegexOptions.Multiline).Count;
            while (segIdx < segs.Length && quoteCount % 2 != 0) {
                seg += CsvFile.Delimiter.ToString() + segs[segIdx++];
                quoteCount = Regex.Matches(seg, CsvFile.Quote.ToString(), RegexOptions.Multiline).Count;
            }
            rlt = this.UnescapeCsv(seg);
            return true;
        }

        public bool ReadRow(List<string> columns)
        {
            if (columns == null) {
                throw new ArgumentNullException("columns");
            }
            return ReadNextLine(columns);
        }

        /// <summary>
        /// There is nothing to release because the constructor has already read the whole file.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
