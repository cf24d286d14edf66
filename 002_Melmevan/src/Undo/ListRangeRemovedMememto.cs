/*
 * Undoes removing several items from a list. Restore appends the saved items and returns a
 * range-added memento of them for redo.
 */
using System.Collections.Generic;

namespace Melmevan.Undo
{
    /// <summary>
    /// 保存移除的多个元素
    /// </summary>
    public class ListRangeRemovedMememto<T> : AbstractListMememto<T>
    {
        public ListRangeRemovedMememto(List<T> removedItems, IList<T> items)
            : this("", removedItems, items)
        { }

        protected List<T> _removedItems = new List<T>();

        public ListRangeRemovedMememto(string name, List<T> removedItems, IList<T> items)
            : base(name, items)
        {
            _removedItems = new List<T>(removedItems);
        }

        public override IMememto Restore()
        {
            var rlt = new ListRangeAddedMememto<T>(Name, _removedItems, Items);
            rlt.Name = this.Name;
            // Items go back at the end of the list in saved order, not at their former positions.
            // For example, removing B from [A,B,C] and then restoring gives [A,C,B].
            for (int i = 0; i < _removedItems.Count; i++)
                Items.Add(_removedItems[i]);
            return rlt;
        }
    }
}
