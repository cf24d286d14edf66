namespace Melmevan.Excel
{
    /// <summary>
    /// ブロックの改ページ挿入方法
    /// </summary>
    public enum XlPageBreakType
    {
        /// <summary> 現在のページに収まらない末端ブロックの前に挿入 </summary>
        Auto,
        /// <summary> 挿入しない </summary>
        Ignore,
        /// <summary> 強制挿入 </summary>
        InsertForce,
        /// <summary> 1番目強制挿入 </summary>
        InsertForceFirst,
        /// <summary> 2番目以降強制挿入 </summary>
        InsertFromSecond,
        /// <summary> 現在のページに収まれない場合挿入 </summary>
        InsertIfOverCurrentPage,
    }
}
