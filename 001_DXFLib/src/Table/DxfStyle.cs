/*
 * A text style record with font file, fixed height, angle and width factor, plus a shared Default
 * style named STANDARD. Write emits a full record: handle, both subclass markers, fixed flag
 * values and a constant code 4 font file.
 */
using System.IO;

namespace DXFLib.Table
{
    public class DxfStyle : DxfTableElement
    {
        public override string CodeName { get { return "STYLE"; } }
        public override string SubClassMarker { get { return "AcDbTextStyleTableRecord"; } }

        /// <summary>
        /// Default is one static instance, so changing its properties changes it for every user.
        /// </summary>
        public static DxfStyle Default { get; private set; } = new DxfStyle
        {
            Name = "STANDARD",
            FontName = "simplex.shx",
        };

        public string FontName { get; set; }
        /// <summary>
        /// For example, simplex.shx gives simplex.
        /// </summary>
        public string FontNameWithoutExt { get { return Path.GetFileNameWithoutExtension(FontName); } }
        public double FixHeight { get; set; }
        public double Angle { get; set; }
        /// <summary>
        /// A value of 1 stays in place when no code 41 was read.
        /// </summary>
        public double WidthFactor { get; set; } = 1d;

        public DxfStyle() { }
        public override void Write(DxfWriter writer)
        {
            writer.WriteLine(0, CodeName, false)
                .WriteLine(5, Hdl, false)
                .WriteLine(100, TableRecordMarker, false)
                .WriteLine(100, SubClassMarker, false)
                .WriteLine(2, Name, true)
                .WriteLine(70, (short)0)
                .WriteLine(71, (short)0)
                .WriteLine(40, FixHeight)
                .WriteLine(41, WidthFactor)
                .WriteLine(50, Angle)
                .WriteLine(3, FontName, false)
                .WriteLine(4, "bigfont.shx", false);
        }
    }
}
