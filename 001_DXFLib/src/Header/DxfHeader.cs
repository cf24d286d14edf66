/*
 * Holds the header variables the reader fills from the HEADER section: version string, angle
 * direction, extents and limit points, and text size and style. Write emits a HEADER section
 * containing $ACADVER and the $EXTMIN, $EXTMAX, $LIMMIN and $LIMMAX points, in that order, and
 * returns the writer so the caller can keep chaining.
 */
using DXFLib.Table;

namespace DXFLib.Header
{
    public class DxfHeader
    {
        public string ACADVer { get; set; }
        public DxfAngDir AngDir { get; set; }

        public DxfPoint3D ExtMax { get; set; }
        public DxfPoint3D ExtMin { get; set; }
        public DxfPoint3D LimMax { get; set; }
        public DxfPoint3D LimMin { get; set; }
        public DxfPoint3D PLimMax { get; set; }
        public DxfPoint3D PLimMin { get; set; }

        public double TextSize { get; set; }
        public string TextStyle { get; set; }

        /// <summary>
        /// Each variable is written as a code 9 name followed by its value; points are written
        /// through WriteXy.
        /// </summary>
        public virtual DxfWriter Write(DxfWriter writer)
        {
            return writer.WriteSectionStart("HEADER")
                .WriteCode(9).WriteLine("$ACADVER", false)
                .WriteCode(1).WriteLine(ACADVer, true)
                .WriteCode(9).WriteLine("$EXTMIN", false)
                .WriteXy(ExtMin)
                .WriteCode(9).WriteLine("$EXTMAX", false)
                .WriteXy(ExtMax)
                .WriteCode(9).WriteLine("$LIMMIN", false)
                .WriteXy(LimMin)
                .WriteCode(9).WriteLine("$LIMMAX", false)
                .WriteXy(LimMax)
                .WriteSectionEnd();
        }
    }
}
