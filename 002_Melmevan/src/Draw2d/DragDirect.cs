namespace Melmevan.Draw2d
{
    /// <summary>
    /// 矩形をドラッグした方向（始点の角から終点の角）
    /// </summary>
    public enum DragDirect
    {
        /// <summary>不明</summary>
        None,
        /// <summary>左上から右下</summary>
        LTBR,
        /// <summary>右下から左上</summary>
        RBLT,
        /// <summary>左下から右上</summary>
        LBRT,
        /// <summary>右上から左下</summary>
        RTLB,
    }
}
