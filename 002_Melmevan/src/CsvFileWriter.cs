/*
 * Writes rows as CSV text to the CsvFile's path. It creates the folder if it is missing and
 * overwrites any existing file, using UTF-8 without a byte order mark unless another encoding is
 * passed. Each field is escaped so that CsvFileReader can split it back, fields are joined by the
 * delimiter, and every row ends with Environment.NewLine. The stream stays open until Dispose, so
 * all rows must be written before disposing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Melmevan
{
    public class CsvFileWriter : IDisposable
    {
        private CsvFile CsvFile;
        private StreamWriter Writer;

        public CsvFileWriter(CsvFile csvFile)
        {
            this.CsvFile = csvFile;
            var encoding = new UTF8Encoding(false); // UTF-8 without BOM
            this.InitWriter(csvFile, encoding);
        }

        public CsvFileWriter(CsvFile csvFile, Encoding encoding)
        {
            this.CsvFile = csvFile;
            this.InitWriter(csvFile, encoding);
        }

        private void InitWriter(CsvFile csvFile, Encoding encoding)
        {
            var dirName = System.IO.Path.GetDirectoryName(csvFile.FileName);
            if (!string.IsNullOrEmpty(dirName) && !System.IO.Directory.Exists(dirName)) {
                System.IO.Directory.CreateDirectory(dirName);
            }
            this.Writer = new StreamWriter(csvFile.FileName, false, encoding);
        }

        private string EscapeToCsv(string val)
        {
            if (val == null) return string.Empty;
            var rltVal = val;
            var hasQuote = val.IndexOf(CsvFile.Quote) != -1;
            // A field is wrapped in quotes when it contains a quote, the delimiter, CR or LF, and
            // its inner quotes are doubled first. Examples: say "hi" becomes "say ""hi""", and a,b
            // becomes "a,b".
            var needsEscape = hasQuote
                || val.IndexOf(CsvFile.Delimiter) != -1
                || val.IndexOf("\r") != -1
                || val.IndexOf("\n") != -1;
            if (hasQuote) {
                rltVal = Regex.Replace(val, Regex.Escape(CsvFile.Quote.ToString()), CsvFile.EscapedQuote);
            }
            if (needsEscape) {
                rltVal = CsvFile.Quote.ToString() + rltVal + CsvFile.Quote.ToString();
            }
            return rltVal;
        }

        public void WriteRow(List<string> columns)
        {
            if (columns == null) {
                throw new ArgumentNullException("columns");
            }

            var sb = new StringBuilder();
            for (int i = 0; i < columns.Count; i++) {
                if (i > 0) {
                    sb.Append(CsvFile.Delimiter);
                }
                var col = EscapeToCsv(columns[i]);
                sb.Append(col);
            }
            sb.Append(System.Environment.NewLine);
            Writer.Write(sb.ToString());
        }

        public void Dispose()
        {
            // A second Dispose returns here because Writer has already been set to null.
            if (this.Writer == null) {
                return;
            }
            this.Writer.Close();
            this.Writer.Dispose();
            this.Writer = null;
        }
    }
}
