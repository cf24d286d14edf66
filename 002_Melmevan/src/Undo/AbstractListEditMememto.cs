/*
 * Base for list mementos that concern one item. It adds the single item being edited to the target
 * list that the list base class holds.
 */
using System.Collections.Generic;

namespace Melmevan.Undo
{
    public abstract class AbstractListEditMememto<T> : AbstractListMememto<T>
    {
        public T Item { get; protected set; }

        public AbstractListEditMememto(T item, IList<T> items) : this("", item, items) { }

        public AbstractListEditMememto(string name, T item, IList<T> items)
            : base(name, items)
        {
            Item = item;
        }
    }
}
