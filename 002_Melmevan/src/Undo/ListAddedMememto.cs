/*
 * Undoes adding one item to a list. Restore removes the item and returns a removal memento that
 * records its index, taken before the removal, so the item can go back to the same position.
 */
using System;
using System.Collections.Generic;

namespace Melmevan.Undo
{
    public class ListAddedMememto<T> : AbstractListEditMememto<T>
    {
        public ListAddedMememto(T item, IList<T> items) : this("", item, items) { }

        public ListAddedMememto(string name, T item, IList<T> items) : base(name, item, items) { }

        public override IMememto Restore()
        {
            var rlt = new ListRemovedMememto<T>(Name, Item, Items, Items.IndexOf(Item));
            rlt.Name = Name;
            Items.Remove(Item);
            return rlt;
        }
    }
}
