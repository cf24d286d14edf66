/*
 * Writes a DXF file as plain text: each item is a group code on one line, indented by two spaces,
 * followed by its value on the next line. Every write method returns the writer itself so calls
 * can be chained, and all of them go to one StreamWriter opened in the constructor. String values
 * are re-encoded from UTF-8 to the output encoding only when a caller passes checkEncoding and the
 * two encodings differ by name. Close must be called last: it writes the 0/EOF pair, then flushes
 * and closes the stream, after which any further write throws.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;

namespace DXFLib
{
    public class DxfWriter
    {
        // Params
        public string Filename { get; protected set; }
        public Encoding OutEncoding { get; protected set; }

        // In-Out 
        protected StreamWriter StreamWriter { get; set; }

        // Calc
        protected bool ShouldConvertEncoding { get; set; }

        /// <summary>
        /// The default uses a 0xA000-byte (40,960) file buffer and UTF-8 output, which makes
        /// ShouldConvertEncoding false, so no string is ever re-encoded.
        /// </summary>
        public DxfWriter(string filename) : this(filename, Encoding.GetEncoding("UTF-8"), 0xA000) { }
        /// <summary>
        /// Property initializers run before the constructor body, so this is already set when
        /// ShouldConvertEncoding is computed.
        /// </summary>
        protected Encoding SrcEndoding { get; set; } = Encoding.GetEncoding("UTF-8");
        public DxfWriter(string filename, Encoding outEncoding, int buffSize)
        {
            this.Filename = filename;
            this.OutEncoding = outEncoding;

            // Compares EncodingName case-insensitively; UTF-8 output gives equal names and turns
            // conversion off, while any output encoding with a different name turns it on.
            this.ShouldConvertEncoding = this.SrcEndoding.EncodingName.ToLower().CompareTo(outEncoding.EncodingName.ToLower()) != 0;

            // FileMode.Create replaces an existing file, and FileShare.None keeps other openers
            // out until Close.
            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None, buffSize);
            this.StreamWriter = new StreamWriter(fs, outEncoding);
        }

        public void Close()
        {
            this.WriteLine(0, "EOF");
            this.StreamWriter.Flush();
            this.StreamWriter.Close();
        }

        protected string ConvertEncoding(string txt)
        {
            if(txt == null || txt == "")
            {
                return "";
            }
            // Goes from UTF-8 bytes to output-encoding bytes and back to a string, which the
            // StreamWriter then encodes again with the same encoding; characters the output
            // encoding cannot hold are handled by its fallback during Convert.
            byte[] before = this.SrcEndoding.GetBytes(txt);
            byte[] after = Encoding.Convert(this.SrcEndoding, this.OutEncoding, before);
            return this.OutEncoding.GetString(after);
        }

        /// <summary>
        /// Writes no line break, so whatever is written next continues on the same line.
        /// </summary>
        public DxfWriter Write(string txt, bool checkEncoding)
        {
            if (checkEncoding && ShouldConvertEncoding)
            {
                this.StreamWriter.Write(ConvertEncoding(txt));
            }
            else
            {
                this.StreamWriter.Write(txt);
            }
            return this;
        }

        /// <summary>
        /// Puts two spaces before the code, so 10 becomes "  10" and 370 becomes "  370", then ends
        /// the line; the value must follow on the next line.
        /// </summary>
        public DxfWriter WriteCode(int code)
        {
            this.StreamWriter.Write("  ");
            this.StreamWriter.WriteLine(code);
            return this;
        }
        public DxfWriter Write(int value)
        {
            this.StreamWriter.Write(value);
            return this;
        }
        public DxfWriter Write(long value)
        {
            this.StreamWriter.Write(value);
            return this;
        }
        public DxfWriter Write(double value)
        {
            this.StreamWriter.Write(value);
            return this;
        }
        public DxfWriter Write(float value)
        {
            this.StreamWriter.Write(value);
            return this;
        }

        /// <summary>
        /// checkEncoding defaults to false, so plain WriteLine calls never re-encode.
        /// </summary>
        public DxfWriter WriteLine(string txt, bool checkEncoding = false)
        {
            if (checkEncoding && ShouldConvertEncoding)
            {
                this.StreamWriter.WriteLine(ConvertEncoding(txt));
            }
            else
            {
                this.StreamWriter.WriteLine(txt);
            }
            return this;
        }

        public DxfWriter WriteLine(int value)
        {
            this.StreamWriter.WriteLine(value);
            return this;
        }

        public DxfWriter WriteLine(long value)
        {
            this.StreamWriter.WriteLine(value);
            return this;
        }

        /// <summary>
        /// Invariant culture keeps the decimal separator as '.', so 1.5 is written "1.5" whatever
        /// the machine's culture is.
        /// </summary>
        public DxfWriter WriteLine(double value)
        {
            this.StreamWriter.WriteLine(value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public DxfWriter WriteLine(float value)
        {
            this.StreamWriter.WriteLine(value.ToString(CultureInfo.InvariantCulture));
            return this;
        }


        /// <summary>
        /// A null value writes neither the code nor a line, so the whole pair is left out; an empty
        /// string still writes the code and an empty value line.
        /// </summary>
        public DxfWriter WriteLine(int code, string txt, bool checkEncoding = false)
        {
            if(txt == null)
            {
                return this;
            }
            WriteCode(code);
            if (checkEncoding && ShouldConvertEncoding)
            {
                this.StreamWriter.WriteLine(ConvertEncoding(txt));
            }
            else
            {
                this.StreamWriter.WriteLine(txt);
            }
            return this;
        }

        public DxfWriter WriteLine(int code, short value)
        {
            WriteCode(code);
            // Cast to int so the value is printed as a plain number through the int overload.
            this.StreamWriter.WriteLine((int)value);
            return this;
        }
        public DxfWriter WriteLine(int code, int value)
        {
            WriteCode(code);
            this.StreamWriter.WriteLine(value);
            return this;
        }
        public DxfWriter WriteLine(int code, long value)
        {
            WriteCode(code);
            this.StreamWriter.WriteLine(value);
            return this;
        }
        public DxfWriter WriteLine(int code, double value)
        {
            WriteCode(code);
            this.StreamWriter.WriteLine(value.ToString(CultureInfo.InvariantCulture));
            return this;
        }
        public DxfWriter WriteLine(int code, float value)
        {
            WriteCode(code);
            this.StreamWriter.WriteLine(value.ToString(CultureInfo.InvariantCulture));
            return this;
        }
        
        /// <summary>
        /// Uses literals matching DxfSecConst; e.g. "ENTITIES" produces the lines "  0", "SECTION",
        /// "  2", "ENTITIES".
        /// </summary>
        public DxfWriter WriteSectionStart(string sectionName)
        {
            return
                this.WriteCode(0)
                .WriteLine("SECTION")
                .WriteCode(2)
                .WriteLine(sectionName);
        }

        public DxfWriter WriteSectionEnd()
        {
            return
                this.WriteCode(0)
                .WriteLine("ENDSEC");
        }


        //--------------------------

        public virtual DxfWriter WriteXy(DxfPoint3D p)
        {
            // Writes only X and Y of a 3D point; Z is dropped.
            return this.WriteXy(10, 20, p);
        }

        /// <summary>
        /// Any pair of codes can be given, e.g. 11 and 21 for a second point.
        /// </summary>
        public virtual DxfWriter WriteXy(int xCode, int yCode, DxfPoint3D p)
        {
            return this.WriteCode(xCode)
                    .WriteLine(p.X)
                    .WriteCode(yCode)
                    .WriteLine(p.Y);
        }
        public virtual DxfWriter WriteXy(DxfPoint2D p)
        {
            return WriteXy(10, 20, p);
        }

        public virtual DxfWriter WriteXy(int xCode, int yCode, DxfPoint2D p)
        {
            return this.WriteCode(xCode)
                    .WriteLine(p.X)
                    .WriteCode(yCode)
                    .WriteLine(p.Y);
        }

        public virtual DxfWriter WriteXyz(DxfPoint3D p)
        {
            return this.WriteXyz(10, 20, 30, p);
        }
        /// <summary>
        /// Goes through WriteLine(code, double), producing the same text per coordinate as WriteXy.
        /// </summary>
        public virtual DxfWriter WriteXyz(int xCode, int yCode, int zCode, DxfPoint3D p)
        {

            this.WriteLine(xCode, p.X)
                .WriteLine(yCode, p.Y)
                .WriteLine(zCode, p.Z);
            return this;
        }


        public virtual DxfWriter WriteHdl(int code, string hdl)
        {
            // A null or empty handle writes nothing, so the handle pair is simply omitted.
            if(hdl == null || hdl == "")
            {
                return this;
            }
            return this.WriteLine(code, hdl);
        }
        
        /// <summary>
        /// Writes "BYLAYER" when the entity has no line type or its name equals the layer's
        /// LineStyle, and otherwise the type name with encoding conversion. Example: a DASHED
        /// entity on a DASHED layer gives BYLAYER, and on a CONTINUOUS layer gives DASHED. layer is
        /// read only when entity.LType is set.
        /// </summary>
        public virtual DxfWriter WriteEntityLType(int code, Entity.DxfEntity entity, Table.DxfLayer layer)
        {
            if(entity.LType == null || entity.LType.Name == layer.LineStyle)
            {
                this.WriteLine(code, "BYLAYER");
            }
            else
            {
                this.WriteLine(code, entity.LType.Name, true);
            }
            return this;
        }
    }
}
