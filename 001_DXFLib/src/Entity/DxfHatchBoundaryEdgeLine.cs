namespace DXFLib.Entity
{
    /// <summary>
    /// 線によるハッチ境界
    /// </summary>
    public class DxfHatchBoundaryEdgeLine : DxfHatchBoundaryEdge
    {
        /// <summary>
        /// ハッチ境界のタイプ
        /// </summary>
        public override DxfHatchBoundary.EdgeTypeType EdgeType { get { return EdgeTypeType.Line; } }
        /// <summary>
        /// 境界エッジ数
        /// - 線分の場合は常に１
        /// </summary>
        public override int EdgeCount { get { return 1; } }
        /// <summary>
        /// 線分の始点
        /// </summary>
        public DxfPoint2D SeedPos { get; set; }
        /// <summary>
        /// 線分の終点
        /// </summary>
        public DxfPoint2D EndPos { get; set; }

        /// <summary>
        /// DXFファイルへの出力
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        public override void Write(DxfWriter writer)
        {
            // The path type flag leads the path, then the edge count and the edge type, as in the
            // arc edge.
            writer.WriteLine(92, (int)PathTypeFlag);
            writer.WriteLine(93, EdgeCount);
            writer.WriteLine(72, (int)EdgeType);
            // The start point goes under 10/20 and the end point under 11/21, so the pair order
            // must not be swapped.
            writer.WriteXy(10, 20, SeedPos);
            writer.WriteXy(11, 21, EndPos);
        }
    }
}
