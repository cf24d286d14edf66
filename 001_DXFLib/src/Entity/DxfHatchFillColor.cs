/*
 * Writes a solid colour hatch as a DXF HATCH entity. The name is fixed to FILLCOLOR and
 * assignments to it are ignored, the fill flag is always by colour, and the gradient section
 * carries type 0 with a colour count of 0. Write lays out the header data, then lets each boundary
 * write its own path between the boundary count and the seed count.
 */
using System.Drawing.Drawing2D;

namespace DXFLib.Entity
{
    /// <summary>
    /// 色でのハッチ
    /// </summary>
    public class DxfHatchFillColor : DxfHatch
    {
        /// <summary>
        /// ハッチパターン名
        /// </summary>
        public override string HatchName { get { return "FILLCOLOR"; } set { } }
        /// <summary>
        /// ハッチ塗りブラシスタイル
        /// - ディスプレイリストの付随情報
        /// </summary>
        public override FillFlagType FillFlag { get { return FillFlagType.ByColor; } }
        /// <summary>
        /// 色の塗りつぶしのタイプ
        /// </summary>
        public ColorHatchTypeType ColorHatchType { get { return ColorHatchTypeType.Fill; } }
        /// <summary>
        /// 色の数
        /// </summary>
        public int ColorCount { get { return 0; } }

        /// <summary>
        /// DXFファイルへの出力
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        public override void Write(DxfWriter writer)
        {
            WriteCommonAttribs(writer);

            // The handle goes out right after the common attributes, ahead of the subclass marker.
            writer.WriteHdl(5, Hdl);
            writer.WriteLine(8, Layer.Name, true);
            writer.WriteLine(100, SubClsName, false);
            writer.WriteXyz(10, 20, 30, HeightPos);
            writer.WriteXyz(210, 220, 230, ExtrudedDirection);
            writer.WriteLine(2, HatchName, true);
            writer.WriteLine(70, (int)FillFlag);
            writer.WriteLine(71, (int)AutoAdjust);
            // Counts are taken from the lists, so the boundary and seed counts always match the
            // entries written after them.
            writer.WriteLine(91, BoundaryCount);
            Boundaries.ForEach(b => { b.Write(writer); });
            writer.WriteLine(98, SeedCount);
            Seeds.ForEach(p => { writer.WriteXy(10, 20, p); });
            writer.WriteLine(450, (int)ColorHatchType);
            writer.WriteLine(453, ColorCount);
            writer.WriteLine(462, Transparancy);
        }

    }
}
