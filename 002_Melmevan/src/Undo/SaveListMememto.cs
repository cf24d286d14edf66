/*
 * Snapshots a whole list's contents. Restore replaces the list's contents with the snapshot and
 * returns a snapshot of what the list held before.
 */
using System.Collections.Generic;

namespace Melmevan.Undo
{
    public class SaveListMememto<T> : AbstractListMememto<T>
    {
        public SaveListMememto(IList<T> items)
            : this("", items)
        { }

        protected List<T> Snapshot { get; set; }

        public SaveListMememto(string name, IList<T> items)
            : base(name, items)
        {
            Snapshot = new List<T>(items);
        }

        public override IMememto Restore()
        {
            // Built before Clear so that it captures the current contents for redo.
            var rlt = new SaveListMememto<T>(Items);
            rlt.Name = Name;

            Items.Clear();
            Snapshot.ForEach(i => Items.Add(i));

            return rlt;
        }
    }
}
