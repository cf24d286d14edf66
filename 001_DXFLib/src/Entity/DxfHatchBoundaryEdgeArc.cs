/*
 * Describes one arc edge of a hatch boundary and writes it as a self-contained boundary path: path
 * flag, an edge count of one, the arc edge itself, then the handles of the source objects.
 */
namespace DXFLib.Entity
{
    /// <summary>
    /// 円弧によるハッチ境界
    /// </summary>
    public class DxfHatchBoundaryEdgeArc : DxfHatchBoundaryEdge
    {
        /// <summary>
        /// 境界線タイプ
        /// </summary>
        public override DxfHatchBoundary.EdgeTypeType EdgeType { get { return EdgeTypeType.Arc; } }
        /// <summary>
        /// 境界エッジ数
        /// </summary>
        public override int EdgeCount { get { return 1; } }
        /// <summary>
        /// 円弧中心
        /// </summary>
        public DxfPoint2D Center { get; set; }
        /// <summary>
        /// 円弧半径
        /// </summary>
        public double Radius { get; set; }
        /// <summary>
        /// 円弧開始角
        /// </summary>
        public double StartAngle { get; set; }
        /// <summary>
        /// 円弧終了角
        /// </summary>
        public double EndAngle { get; set; }
        /// <summary>
        /// 円弧指定方向フラグ
        /// </summary>
        public bool AntiClockwise { get; set; }

        /// <summary>
        /// DXFファイルへの出力
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        public override void Write(DxfWriter writer)
        {
            writer.WriteLine(92, (int)PathTypeFlag);
            // EdgeCount is fixed at 1, so each arc object forms its own path of a single edge.
            writer.WriteLine(93, EdgeCount);
            writer.WriteLine(72, (int)EdgeType);
            writer.WriteXy(10, 20, Center);
            writer.WriteLine(40, Radius);
            writer.WriteLine(50, StartAngle);
            writer.WriteLine(51, EndAngle);
            // The direction flag is written as 1 for anticlockwise and 0 otherwise.
            writer.WriteLine(73, AntiClockwise ? 1 : 0);

            // The count comes from the handle list, so it always equals the number of 330 lines
            // that follow; with two handles this writes 2 and then two 330 lines, and with none it
            // writes 0 alone.
            writer.WriteLine(97, SourceObjectCount);
            foreach (var sHdl in SourceObjectHardRefs)
            {
                writer.WriteLine(330, sHdl, false);
            }
        }
    }
}
