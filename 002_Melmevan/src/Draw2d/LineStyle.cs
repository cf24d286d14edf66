namespace Melmevan.Draw2d
{
    /// <summary>
    /// 線種
    /// </summary>
    public enum LineStyle
    {
        /// <summary>実線</summary>
        Solid,
        /// <summary>破線</summary>
        Dash,
        /// <summary>点線</summary>
        Dot,
        /// <summary>一点鎖線</summary>
        DashDot,
        /// <summary>二点鎖線</summary>
        DashDotDot,
        /// <summary>実線（Solidと同じ値）</summary>
        Real = Solid,
    }
}
