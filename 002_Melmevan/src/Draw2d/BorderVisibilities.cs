using System;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// セルの四辺の枠線の表示
    /// </summary>
    [Flags]
    public enum BorderVisibilities
    {
        /// <summary>枠線なし</summary>
        None = 0,
        /// <summary>左辺</summary>
        Left = 1,
        /// <summary>上辺</summary>
        Top = 2,
        /// <summary>右辺</summary>
        Right = 4,
        /// <summary>下辺</summary>
        Bottom = 8,
    }
}
