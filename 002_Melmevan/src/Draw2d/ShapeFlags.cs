namespace Melmevan.Draw2d
{
    /// <summary>
    /// 描画図形のフラグ
    /// </summary>
    public enum ShapeFlags
    {
        /// <summary>装飾</summary>
        Decoration,
        /// <summary>矩形選択不可</summary>
        RectSelectUnable,
    }
}
