/*
 * Loads an SFC file by opening it read-only, parsing it with SfcReader, then copying the parsed
 * header and data into this document before closing the stream.
 */
using SfcLib.Parser;
using System.IO;

namespace SfcLib.Model
{
    public class SfcDocument
    {
        public SfcHeader Header { get; set; }

        public SfcData Data { get; set; }

        public void LoadFile(string fileName)
        {
            var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

            SfcReader reader = new SfcReader();
            var doc = reader.Parse(stream);
            this.Header = doc.Header;
            this.Data = doc.Data;

            stream.Close();
        }
    }
}
