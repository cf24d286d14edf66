using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SfcLib
{
    /// <summary>
    /// Writes SFC text: the ISO-10303-21 wrapper, sections, and feature records in the form
    /// /*SXF #id = name('value',...) SXF*/; where text values are written as '\'text\''.
    /// Close must be called to write the closing line and release the file.
    /// </summary>
    public class SfcWriter
    {
        // Params
        public string Filename { get; protected set; }
        public Encoding OutEncoding { get; protected set; }

        /// <summary>
        /// Id given to the last record begun. Ids go 10, 20, 30… so a record can name an earlier
        /// one by id.
        /// </summary>
        public long LastId { get; protected set; }

        // In-Out
        protected StreamWriter StreamWriter { get; set; }

        // Calc
        protected bool ShouldConvertEncoding { get; set; }
        protected Encoding SrcEndoding { get; set; } = Encoding.GetEncoding("UTF-8");

        /// <summary>
        /// Defaults to UTF-8 output with a 40 KB (0xA000) file buffer.
        /// </summary>
        public SfcWriter(string filename) : this(filename, Encoding.GetEncoding("UTF-8"), 0xA000) { }

        public SfcWriter(string filename, Encoding outEncoding, int buffSize)
            : this(new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None, buffSize), outEncoding)
        {
            this.Filename = filename;
        }

        public SfcWriter(Stream stream, Encoding outEncoding)
        {
            this.OutEncoding = outEncoding;
            this.ShouldConvertEncoding = this.SrcEndoding.EncodingName.ToLower().CompareTo(outEncoding.EncodingName.ToLower()) != 0;
            this.StreamWriter = new StreamWriter(stream, outEncoding);
            this.WriteLine("ISO-10303-21;");
        }

        public void Close()
        {
            this.WriteLine("END-ISO-10303-21;");
            this.StreamWriter.Flush();
            this.StreamWriter.Close();
        }

        protected string ConvertEncoding(string txt)
        {
            if (txt == null || txt == "")
            {
                return "";
            }
            byte[] before = this.SrcEndoding.GetBytes(txt);
            byte[] after = Encoding.Convert(this.SrcEndoding, this.OutEncoding, before);
            return this.OutEncoding.GetString(after);
        }

        public SfcWriter Write(string txt, bool checkEncoding = false)
        {
            this.StreamWriter.Write(checkEncoding && ShouldConvertEncoding ? ConvertEncoding(txt) : txt);
            return this;
        }

        public SfcWriter WriteLine(string txt, bool checkEncoding = false)
        {
            this.StreamWriter.WriteLine(checkEncoding && ShouldConvertEncoding ? ConvertEncoding(txt) : txt);
            return this;
        }

        public SfcWriter BeginSec(string sectionName)
        {
            return this.WriteLine(sectionName + ";");
        }

        public SfcWriter EndSec()
        {
            return this.WriteLine("ENDSEC;");
        }

        /// <summary>
        /// Gives the record the next id and opens it: "/*SXF" then "#id = name(".
        /// </summary>
        public SfcWriter BeginFeature(string featureName)
        {
            return this.BeginRecord("/*SXF", featureName);
        }

        public SfcWriter EndFeature()
        {
            return this.WriteLine(")").WriteLine("SXF*/;");
        }

        /// <summary>
        /// The same as BeginFeature, in the "/*SXF3" comment that holds the version 3 records.
        /// </summary>
        public SfcWriter BeginFeature3(string featureName)
        {
            return this.BeginRecord("/*SXF3", featureName);
        }

        public SfcWriter EndFeature3()
        {
            return this.WriteLine(")").WriteLine("SXF3*/;");
        }

        protected SfcWriter BeginRecord(string comment, string featureName)
        {
            this.LastId += 10;
            return this.WriteLine(comment).Write(string.Format("#{0} = {1}(", this.LastId, featureName));
        }

        /// <summary>
        /// Every parameter after the first (index 0) is preceded by a comma.
        /// </summary>
        protected SfcWriter WriteSeparator(int paramIndex)
        {
            return paramIndex > 0 ? this.Write(",") : this;
        }

        protected static string ToText<T>(T value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public SfcWriter WriteTextValue(int paramIndex, string value)
        {
            return this.WriteSeparator(paramIndex).Write("'\\'" + value + "\\''", true);
        }

        public SfcWriter WriteNumValue<T>(int paramIndex, T value)
        {
            return this.WriteSeparator(paramIndex).Write("'" + ToText(value) + "'");
        }

        public SfcWriter WriteNumListValue<T>(int paramIndex, IList<T> values)
        {
            return this.WriteSeparator(paramIndex).Write("'(" + string.Join(",", values.Select(v => ToText(v))) + ")'");
        }

        /// <summary>
        /// Writes a header value as 'text'. appendSeparator writes a comma after it, for callers
        /// that give every value index 0.
        /// </summary>
        public SfcWriter WriteTextValueWithoutSlash(int paramIndex, string value, bool checkEncoding = false, bool appendSeparator = false)
        {
            this.WriteSeparator(paramIndex).Write("'" + value + "'", checkEncoding);
            return appendSeparator ? this.Write(",") : this;
        }

        /// <summary>
        /// Writes a header list as ('a','b').
        /// </summary>
        public SfcWriter WriteTextListValueWithoutSlash(int paramIndex, IList<string> values, bool checkEncoding = false, bool appendSeparator = false)
        {
            this.WriteSeparator(paramIndex).Write("(" + string.Join(",", values.Select(v => "'" + v + "'")) + ")", checkEncoding);
            return appendSeparator ? this.Write(",") : this;
        }
    }
}
