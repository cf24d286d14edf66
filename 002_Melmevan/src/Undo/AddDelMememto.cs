/*
 * Records layer items added to or removed from their containers, grouped by container, so that
 * Restore can put back or take out the whole batch. With ForDel true the items were deleted and
 * Restore re-adds them; with ForDel false it removes them. Each Restore returns a memento with
 * ForDel flipped that shares the same item collections, so undo and redo alternate.
 */
using Melmevan.Draw2d;
using System.Collections.Generic;

namespace Melmevan.Undo
{
    public class AddDelMememto : AbstractMememto
    {
        public AddDelMememto(bool forDel, string name = "")
            : base(name)
        {
            ForDel = forDel;
        }
        public bool ForDel { get; protected set; }
        protected Dictionary<ILayerItemConainer, List<ILayerItem>> ItemDict { get; set; } = new Dictionary<ILayerItemConainer, List<ILayerItem>>();

        public List<object> Objects { get; protected set; } = new List<object>();

        public bool Empty
        {
            get { return ItemDict.Count == 0; }
        }

        /// <summary>
        /// Items are grouped per container. Objects keeps every added item in one flat list,
        /// duplicates included.
        /// </summary>
        public virtual void Add(ILayerItemConainer container, ILayerItem item)
        {
            if (!ItemDict.ContainsKey(container))
                ItemDict[container] = new List<ILayerItem>();
            ItemDict[container].Add(item);
            Objects.Add(item);
        }

        public override IMememto Restore()
        {
            var rlt = new AddDelMememto(!ForDel, Name);
            // The inverse shares this dictionary and list rather than copies of them, so an Add on
            // either memento afterwards shows in both.
            rlt.ItemDict = this.ItemDict;
            rlt.Objects = this.Objects;
            SetRestoredTo(rlt);
            if (ForDel)
            {
                foreach (var container in ItemDict.Keys)
                {
                    var items = ItemDict[container];
                    foreach (var item in items)
                        container.Add(item);
                }
            }
            else
            {
                foreach (var container in ItemDict.Keys)
                {
                    var items = ItemDict[container];
                    foreach (var item in items)
                        container.Remove(item);
                }
            }
            FireRestored();
            return rlt;
        }
    }
}
