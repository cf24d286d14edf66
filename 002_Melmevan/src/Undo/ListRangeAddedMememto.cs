/*
 * Undoes adding several items to a list. Restore removes each saved item and returns a
 * range-removed memento holding the same items for redo.
 */
using System.Collections.Generic;

namespace Melmevan.Undo
{
    /// <summary>
    /// 保存添加的多个元素
    /// </summary>
    public class ListRangeAddedMememto<T> : AbstractListMememto<T>
    {
        public ListRangeAddedMememto(List<T> newItems, IList<T> items)
            : this("", newItems, items)
        { }

        protected List<T> _newItems = new List<T>();

        public ListRangeAddedMememto(string name, List<T> newItems, IList<T> items)
            : base(name, items)
        {
            // The items are copied, so later changes to the caller's list don't alter what Restore
            // removes. Each Remove takes the first equal element.
            _newItems = new List<T>(newItems);
        }

        public override IMememto Restore()
        {
            var rlt = new ListRangeRemovedMememto<T>(Name, _newItems, Items);
            rlt.Name = this.Name;
            for (int i = 0; i < _newItems.Count; i++)
                Items.Remove(_newItems[i]);
            return rlt;
        }
    }
}
