using System;

namespace Melmevan.Forms
{
    /// <summary>
    /// セルをカレントセル変更する前に発生するイベントの引数
    /// </summary>
    public class DataGridViewBeforeSetCurrentCellEventArgs : EventArgs
    {
        /// <summary>
        /// 遷移対象行
        /// </summary>
        public int RowIndex { get; protected set; }
        /// <summary>
        /// 遷移対象列
        /// </summary>
        public int ColumnIndex { get; protected set; }
        /// <summary>
        /// マウスクリックで遷移してくるのか
        /// </summary>
        public bool ThroughMouseClick { get; protected set; }

        /// <summary>
        /// 遷移後対象行
        /// </summary>
        public int AdjustedRowIndex { get; set; }
        /// <summary>
        /// 遷移後対象列
        /// </summary>
        public int AdjustedColumnIndex { get; set; }

        /// <summary>
        /// 指定行・列に補正されるか
        /// </summary>
        public bool Adjusted => AdjustedRowIndex != RowIndex || AdjustedColumnIndex != ColumnIndex;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="rowIndex">行番号</param>
        /// <param name="colIndex">列番号</param>
        /// <param name="throughMouseClick">マウスクリックで遷移してくるのか</param>
        public DataGridViewBeforeSetCurrentCellEventArgs(int rowIndex, int colIndex, bool throughMouseClick)
        {
            // The Adjusted values start equal to the requested ones, so Adjusted stays false until
            // a handler changes them.
            RowIndex = rowIndex;
            ColumnIndex = colIndex;
            ThroughMouseClick = throughMouseClick;
            AdjustedRowIndex = rowIndex;
            AdjustedColumnIndex = colIndex;
        }
    }
}
