/*
 * Restore undoes a change and returns the memento that reverses it. The Restored event lets
 * listeners hear of each restore.
 */
using Melmevan.Events;
using System;

namespace Melmevan.Undo
{
    public abstract class AbstractMememto : IMememto
    {
        protected AbstractMememto() : this((string)null) { }

        protected AbstractMememto(string name)
        {
            Name = name;
        }

        public event EventHandler<TagEventArgs<IMememto>> Restored;

        public virtual string Name { get; set; }

        protected void FireRestored()
        {
            if (Restored == null)
                return;
            Restored(this, new TagEventArgs<IMememto>(this));
        }

        /// <summary>
        /// Copies this memento's Restored handlers onto the inverse memento, so they fire again
        /// when the undo is itself undone. When no handler is attached, nothing is copied.
        /// </summary>
        protected void SetRestoredTo(IMememto memeto)
        {
            if (Restored == null)
                return;
            memeto.Restored += this.Restored;
        }

        public abstract IMememto Restore();
    }
}
