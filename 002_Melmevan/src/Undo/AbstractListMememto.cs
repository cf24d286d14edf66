/*
 * Base for mementos that act on one target list, which each subclass changes in its Restore.
 */
using Melmevan.Draw2d;
using System.Collections.Generic;

namespace Melmevan.Undo
{
    public abstract class AbstractListMememto<T> : AbstractMememto
    {
        public AbstractListMememto(IList<T> items) : this("", items) { }

        public AbstractListMememto(string name, IList<T> items) : base(name)
        {
            Items = items;
        }

        public IList<T> Items { get; protected set; }

        /// <summary>
        /// Points the item's Container at the list only when the item is an ILayerItem and the list
        /// is an ILayerItemConainer. In every other case it does nothing.
        /// </summary>
        protected virtual void TryToResetILayerItem(T item, IList<T> dstList)
        {
            if (item is ILayerItem && dstList is ILayerItemConainer)
                (item as ILayerItem).Container = dstList as ILayerItemConainer;
        }
    }
}
