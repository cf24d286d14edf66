using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// SXF部品図形の形状定義（原点）
    /// </summary>
    public enum SfcSfigOrgKind
    {
        /// <summary>
        /// 直交座標系の定義
        /// </summary>
        CoordMath = 1,
        /// <summary>
        /// 測地系の定義
        /// </summary>
        CoordGeodetic = 2,
        /// <summary>
        /// 部品定義図形の定義
        /// </summary>
        Group = 3,
        /// <summary>
        /// パーツ展開図形
        /// </summary>
        Part = 4
    }
}
