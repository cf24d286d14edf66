using System.Collections.Generic;

namespace Melmevan.Forms
{
    /// <summary>
    /// 複数列でソートできるデータソース
    /// </summary>
    public interface IMultiColSortableDataSource
    {
        /// <summary>
        /// クリック順（最後が最優先）の列でソートする
        /// </summary>
        void Sort(List<ColSortInfo> clickInfoes);
    }
}
