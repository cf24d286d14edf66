using System.Collections.Generic;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 複数行の列ヘッダーのセル（セル結合可）
    /// </summary>
    public class DataGridViewExColHeader
    {
        /// <summary>上の行から、同じ行では左の列から並べる比較</summary>
        public static readonly IComparer<DataGridViewExColHeader> DefSorter = Comparer<DataGridViewExColHeader>.Create((x, y) =>
        {
            int rlt = x.RowIdx.CompareTo(y.RowIdx);
            return rlt != 0 ? rlt : x.MinColIdx.CompareTo(y.MinColIdx);
        });

        /// <summary>表示文字列</summary>
        public string Text { get; set; }
        /// <summary>ヘッダー行番号</summary>
        public int RowIdx { get; set; }
        /// <summary>結合する行数</summary>
        public int RowCount { get; set; } = 1;
        /// <summary>開始列番号</summary>
        public int MinColIdx { get; set; }
        /// <summary>終了列番号</summary>
        public int MaxColIdx { get; set; }
        /// <summary>結合する列数</summary>
        public int ColCount => MaxColIdx - MinColIdx + 1;
        /// <summary>表示有無</summary>
        public bool Visible { get; set; } = true;
        /// <summary>文字の配置</summary>
        public DataGridViewContentAlignment HeaderFmt { get; set; } = DataGridViewContentAlignment.MiddleCenter;
    }
}
