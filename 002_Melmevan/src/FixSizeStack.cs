/*
 * A stack of at most MaxSize items, kept in a list whose index 0 is the top. Push first trims the
 * list to MaxSize - 1 and then inserts, so the oldest items drop off the bottom. A MaxSize of 0 or
 * less, which is the default, disables trimming. Lowering MaxSize trims at once, and events with
 * null event data report pushes, single pops, trims and size changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan
{
    public class FixSizeStack<T>
    {
        private int maxSize;

        public event EventHandler Trimed;
        public event EventHandler MaxSizeChanged;
        public event EventHandler Poped;
        public event EventHandler Pushed;

        public int MaxSize
        {
            get
            {
                return this.maxSize;
            }

            set
            {
                // MaxSizeChanged is raised before the trim, so handlers see the new limit while
                // the old items are still present.
                if (this.maxSize == value) return;
                this.maxSize = value;
                if (this.MaxSizeChanged != null) {
                    this.MaxSizeChanged(this, null);
                }
                this.ChangeMaxSize(value);
            }
        }

        private List<T> Buffer { get; set; } = new List<T>();

        public int Count
        {
            get { return this.Buffer.Count; }
        }

        public FixSizeStack() { }

        public FixSizeStack(int maxSize)
        {
            this.MaxSize = Math.Max(0, maxSize);
        }

        public void Push(T item)
        {
            // Example: with MaxSize 3 and [c, b, a], TrimSize(2) removes a, and then d goes on
            // top, giving [d, c, b].
            this.TrimSize(this.MaxSize - 1);
            this.Buffer.Insert(0, item);
            if (this.Pushed != null) {
                this.Pushed(this, null);
            }
        }

        public T Pop()
        {
            var item = this.Peek();
            this.Buffer.RemoveAt(0);
            if (this.Poped != null) {
                this.Poped(this, null);
            }
            return item;
        }

        /// <summary>
        /// 複数件Pop
        /// </summary>
        public List<T> Pop(int count)
        {
            // A negative count copies nothing and returns an empty list; this overload does not
            // raise Poped.
            if (count > this.Count) {
                throw new InvalidOperationException(Resource.ExceptionStackPopTooMany);
            }
            var rlt = new List<T>();
            for (var i = 0; i < count; i++) {
                rlt.Add(this.Buffer[i]);
            }
            // Removes from the highest index down so that the lower indexes stay valid; the
            // returned list is in top-first order.
            for (var i = count - 1; i >= 0; i--) {
                this.Buffer.RemoveAt(i);
            }
            return rlt;
        }

        public T Peek()
        {
            if (this.Count == 0) {
                throw new InvalidOperationException(Resource.ExceptionStackPopEmpty);
            }
            return this.Buffer[0];
        }

        public void Clear()
        {
            this.Buffer.Clear();
        }

        public bool Contains(T item)
        {
            foreach (var x in this.Buffer) {
                // Matches null against null; otherwise it uses the stored item's Equals.
                if (item == null && x == null) return true;
                if (x != null && x.Equals(item)) return true;
            }
            return false;
        }

        public IEnumerator<T> GetEumerator()
        {
            return this.Buffer.GetEnumerator();
        }

        private void ChangeMaxSize(int value)
        {
            this.maxSize = value;
            this.TrimSize(this.MaxSize);
        }

        private void TrimSize(int size)
        {
            // Trimed is raised whenever Count is at least size, including when nothing is removed
            // because Count equals size.
            if (this.MaxSize <= 0 || this.Buffer.Count < size) {
                return;
            }
            for (int i = this.Buffer.Count - 1; i >= size; i--) {
                this.Buffer.RemoveAt(i);
            }
            if (this.Trimed != null) {
                this.Trimed(this, null);
            }
        }
    }
}
