namespace Melmevan.Draw2d
{
    /// <summary>
    /// 塗りつぶしの種類
    /// </summary>
    public enum FillType
    {
        /// <summary>塗りつぶしなし</summary>
        None,
        /// <summary>塗りつぶしなし（Noneと同じ値）</summary>
        NONE = None,
        /// <summary>単色</summary>
        Color,
        /// <summary>線形グラデーション</summary>
        LinearGradient,
        /// <summary>ハッチング</summary>
        Hatch,
    }
}
