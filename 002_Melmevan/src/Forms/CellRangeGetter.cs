namespace Melmevan.Forms
{
    /// <summary>
    /// セルが属する結合範囲 {開始, 終了} を返す
    /// </summary>
    /// <param name="colIdx">列番号</param>
    /// <param name="rowIdx">行番号</param>
    public delegate int[] CellRangeGetter(int colIdx, int rowIdx);
}
