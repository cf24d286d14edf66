using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// SXF部品図形の展開形式
    /// </summary>
    public enum SfcAssemblyKind
    {
        /// <summary>
        /// シート図形
        /// </summary>
        Sheet = 1,

        /// <summary>
        /// 部品定義図形（グループ図形）
        /// </summary>
        Group = 2,

        /// <summary>
        /// 曲線図形
        /// </summary>
        Curve = 3
    }
}
