/*
 * Writes a pattern-filled hatch as a DXF HATCH entity whose name is settable and whose fill flag
 * is always by pattern. Write emits the header and boundaries like the colour fills. Instead of
 * gradient data it then writes the hatch style, pattern type, angle, group 41 value, double flag
 * and the pattern line definitions, each of which writes itself, all before the seed points.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace DXFLib.Entity
{
    /// <summary>
    /// パターンによるハッチング
    /// </summary>
    public class DxfHatchFillPattern : DxfHatch
    {
        /// <summary>
        /// ハッチパターン名
        /// </summary>
        public override string HatchName { get; set; }
        /// <summary>
        /// ハッチ塗りブラシスタイル
        /// - ディスプレイリストの付随情報
        /// </summary>
        public override FillFlagType FillFlag { get { return FillFlagType.ByPattern; } }
        /// <summary>
        /// ハッチのダブルフラグ
        /// </summary>
        public DoubleHatchType DoubleHatch { get; set; }
        /// <summary>
        /// ハッチパターンの回転角
        /// </summary>
        public double HatchAngle { get; set; }
        /// <summary>
        /// ハッチ間隔
        /// </summary>
        public double HatchPeriod { get; set; }
        /// <summary>
        /// ハッチパターン数
        /// </summary>
        public int PatternDataCount { get { return PatternDataes.Count; } }
        /// <summary>
        /// ハッチパターン配列
        /// </summary>
        public List<DxfHatchPatternData> PatternDataes { get; set; } = new List<DxfHatchPatternData>();

        /// <summary>
        /// DXFファイルへの出力
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        public override void Write(DxfWriter writer)
        {
            WriteCommonAttribs(writer);

            writer.WriteHdl(5, Hdl);
            writer.WriteLine(8, Layer.Name, true);
            writer.WriteLine(100, SubClsName, false);
            writer.WriteXyz(10, 20, 30, HeightPos);
            writer.WriteXyz(210, 220, 230, ExtrudedDirection);
            writer.WriteLine(2, HatchName, true);
            writer.WriteLine(70, (int)FillFlag);
            writer.WriteLine(71, (int)AutoAdjust);
            writer.WriteLine(91, BoundaryCount);
            Boundaries.ForEach(b => { b.Write(writer); });
            // The enums are written as their integer values, for example HatchStyleType.All as 2
            // and DoubleHatchType.Yes as 1.
            writer.WriteLine(75, (int)HatchStyle);
            writer.WriteLine(76, (int)HatchPatternType);
            writer.WriteLine(52, HatchAngle);
            writer.WriteLine(41, HatchPeriod);
            writer.WriteLine(77, (int)DoubleHatch);
            // Counts come from the lists, so the pattern-line count under 78 and the seed count
            // under 98 always match the entries that follow them.
            writer.WriteLine(78, PatternDataCount);
            PatternDataes.ForEach(p => { p.Write(writer); });
            writer.WriteLine(98, SeedCount);
            Seeds.ForEach(p => { writer.WriteXy(10, 20, p); });
            writer.WriteLine(462, Transparancy);
        }
    }
}
