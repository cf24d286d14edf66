/*
 * Writes a two-colour gradient hatch as a DXF HATCH entity. The name is fixed to GRADATION and its
 * setter changes nothing, the fill flag is by colour, and the colour count is always 2. Write
 * follows the same header, boundary and seed layout as the solid fill, then adds the two gradient
 * colours, the rotation and the transparency.
 */
using System.Drawing.Drawing2D;
using System.Drawing;

namespace DXFLib.Entity
{
    /// <summary>
    /// グラデーションによるハッチ
    /// </summary>
    public class DxfHatchFillGradation : DxfHatch
    {
        /// <summary>
        /// ハッチパターン名
        /// </summary>
        public override string HatchName { get { return "GRADATION"; } set { } }
        /// <summary>
        /// ハッチ塗りブラシスタイル
        /// - ディスプレイリストの付随情報
        /// </summary>
        public override FillFlagType FillFlag { get { return FillFlagType.ByColor; } }
        /// <summary>
        /// 色の塗りつぶしのタイプ
        /// </summary>
        public ColorHatchTypeType ColorHatchType { get { return ColorHatchTypeType.Gradation; } }
        /// <summary>
        /// 色数
        /// </summary>
        public int ColorCount { get { return 2; } }
        /// <summary>
        /// 開始色
        /// </summary>
        public Color Color1 { get; set; }
        /// <summary>
        /// 終了色
        /// </summary>
        public Color Color2 { get; set; }
        /// <summary>
        /// 回転角度
        /// </summary>
        public double Rotation { get; set; }
        /// <summary>
        /// 4つあるグラディエント パターンのうち指定したもの 
        /// </summary>
        public double GrayValue { get; set; }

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
            // Each boundary writes its own path data right after this count, which is taken from
            // the list, so the two agree.
            writer.WriteLine(91, BoundaryCount);
            Boundaries.ForEach(b => { b.Write(writer); });
            writer.WriteLine(98, SeedCount);
            Seeds.ForEach(p => { writer.WriteXy(10, 20, p); });
            writer.WriteLine(450, (int)ColorHatchType);
            writer.WriteLine(453, ColorCount);
            // Each colour is preceded by its gradient position under 463: 0 for Color1 and 1 for
            // Color2, matching the count of 2 written above.
            writer.WriteLine(463, 0d);
            // Colours are converted to a true-colour integer by DxfColor before being written
            // under 421.
            writer.WriteLine(421, DxfColor.ToTrueColor(Color1));
            writer.WriteLine(463, 1d);
            writer.WriteLine(421, DxfColor.ToTrueColor(Color2));
            writer.WriteLine(460, Rotation);
            writer.WriteLine(462, Transparancy);
        }
    }
}
