using System.Collections.Generic;

namespace DXFLib.Entity
{
    /// <summary>
    /// ハッチ境界を構成する線分
    /// </summary>
    public abstract class DxfHatchBoundaryEdge : DxfHatchBoundary
    {
        /// <summary>
        /// 境界線タイプ
        /// </summary>
        public abstract DxfHatchBoundary.EdgeTypeType EdgeType { get; }
        /// <summary>
        /// 境界エッジ数
        /// </summary>
        public abstract int EdgeCount { get; }
        /// <summary>
        /// 境界パスタイプ
        /// </summary>
        public override PathTypeFlagType PathTypeFlag { get; set; }

        /// <summary>
        /// 参照元オブジェクト数
        /// </summary>
        public int SourceObjectCount { get { return SourceObjectHardRefs.Count; } }
        /// <summary>
        /// 参照元オブジェクトへのハード参照
        /// </summary>
        public List<string> SourceObjectHardRefs { get; set; } = new List<string>();
    }
}
