using System.Collections.Generic;

namespace DXFLib.Entity
{
    /// <summary>
    /// 境界がポリラインで構成されているハッチ境界線
    /// </summary>
    public class DxfHatchBoundaryPolyline : DxfHatchBoundary
    {
        /// <summary>
        /// 境界パスタイプ
        /// - この場合は常にPOLYLINE固定
        /// </summary>
        public override PathTypeFlagType PathTypeFlag { get { return PathTypeFlagType.Polyline; } set { } }
        /// <summary>
        /// バルジのついてるかどうか 
        /// - 0: none
        /// - 1: Bulge data in groups 42
        /// </summary>
        public int BulgeFlag { get; set; }
        /// <summary>
        /// 閉路かどうか
        /// </summary>
        public bool Closed { get; set; }
        /// <summary>
        /// 頂点数
        /// </summary>
        public int VertexCount { get { return Vertexes.Count; } }
        /// <summary>
        /// 頂点配列
        /// </summary>
        public List<DxfPoint2D> Vertexes { get; set; } = new List<DxfPoint2D>();
        /// <summary>
        /// ポリラインの膨らみ
        /// </summary>
        public double Bulge { get; set; }
        /// <summary>
        /// ファイルへの出力
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        public override void Write(DxfWriter writer)
        {
            // The flag is always Polyline, because the setter ignores its value.
            writer.WriteLine(92, (int)PathTypeFlag);
            // The bulge flag and the closed flag (1 or 0) come before the vertex count.
            writer.WriteLine(72, BulgeFlag);
            writer.WriteLine(73, Closed ? 1 : 0);
            // The vertex count is read from the list, so it always matches the number of 10/20
            // pairs that follow; an empty list writes 0 and no points.
            writer.WriteLine(93, VertexCount);
            Vertexes.ForEach(v =>
            {
                writer.WriteXy(10, 20, v);
                if (BulgeFlag != 0)
                {
                    writer.WriteLine(42, Bulge);
                }
            });
        }
    }
}
