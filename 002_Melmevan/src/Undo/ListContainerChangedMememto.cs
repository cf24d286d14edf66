/*
 * Undoes moving an item from one list to another or within one list. OrgItems is the base class's
 * Items. Restore takes the item out of NewItems at NewIndex, puts it back into OrgItems at
 * OrgIndex and returns a memento with the two sides swapped.
 */
using Melmevan.Draw2d;
using System.Collections.Generic;

namespace Melmevan.Undo
{
    public class ListContainerChangedMememto<T> : AbstractListEditMememto<T>
    {
        public int OrgIndex { get; protected set; }
        public IList<T> OrgItems
        {
            get { return Items; }
            set { Items = value; }
        }

        public int NewIndex { get; protected set; }
        public IList<T> NewItems { get; protected set; }

        public ListContainerChangedMememto(T item, IList<T> orgItems, int orgIndex, IList<T> newItems, int newIndex)
            : this("", item, orgItems, orgIndex, newItems, newIndex)
        { }

        public ListContainerChangedMememto(string name, T item, IList<T> orgItems, int orgIndex, IList<T> newItems, int newIndex)
            : base(name, item, orgItems)
        {
            OrgIndex = orgIndex;
            NewItems = newItems;
            NewIndex = newIndex;
        }

        public override IMememto Restore()
        {
            var rlt = new ListContainerChangedMememto<T>(Name, Item, NewItems, NewIndex, OrgItems, OrgIndex);
            rlt.Name = Name;
            // Removal goes by position, not by value, so NewIndex must still refer to the item.
            NewItems.RemoveAt(NewIndex);
            // An OrgIndex past the end appends instead of inserting. For example, OrgIndex 5 in a
            // list of 3 adds the item as the fourth element.
            if (OrgIndex >= OrgItems.Count)
                OrgItems.Add(Item);
            else
                OrgItems.Insert(OrgIndex, Item);
            TryToResetILayerItem(Item, OrgItems);
            FireRestored();
            return rlt;
        }
    }
}
