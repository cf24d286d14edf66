/*
 * Holds the settings that CsvFileReader and CsvFileWriter share: the file path, the delimiter and
 * quote characters (comma and double quote by default), and the escaped-quote string.
 */
namespace Melmevan
{
    public class CsvFile
    {
        public const string ExtensionFormat = "CSV(*.csv)|*.csv";
        public char Delimiter { get; private set; }
        public char Quote { get; private set; }
        public string FileName { get; set; }
        public string EscapedQuote { get; private set; }

        public CsvFile(string fileName)
        {
            this.Init(',', '"', fileName);
        }

        public CsvFile(char delimiter, char quote, string fileName)
        {
            this.Init(delimiter, quote, fileName);
        }

        private void Init(char delimiter, char quote, string fileName)
        {
            this.Delimiter = delimiter;
            this.Quote = quote;
            // With the quote '"' this is two quote characters: the writer emits this form for a
            // literal quote inside a field, and the reader turns it back into one.
            this.EscapedQuote = string.Format("{0}{0}", this.Quote);
            this.FileName = fileName;
        }
    }
}
