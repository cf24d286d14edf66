/*
 * A List<T> that reports every change it makes: each mutating member is hidden with `new` and
 * routed through a protected virtual On* method. That method changes the base list and then raises
 * per-item Added or Removed events, followed by Changed. Subclasses can override the On* methods
 * to alter behaviour, while the Fire* helpers keep event order the same. Events fire only when the
 * call goes through a ListEx<T>-typed reference, because hiding does not override the List<T>
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmevan.Events;

namespace Melmevan
{
  [Serializable]
  public class ListEx<T> : List<T>
  {
    /// <summary>
    /// Reading is plain; assigning goes through OnReplaced, so one assignment raises Removed for
    /// the old value, Added for the new one, then Changed.
    /// </summary>
    public new T this[int index]
    {
      get => base[index];
      set => this.OnReplaced(index, value);
    }
    #region property
    /// <summary>
    /// Raised after each mutation; Clear, InsertRange and RemoveAll/RemoveRange with items can
    /// raise it twice, because the *Range helpers raise it too.
    /// </summary>
    public event EventHandler Changed;
    public event EventHandler<TagEventArgs<T>> Added;
    public event EventHandler<TagEventArgs<T>> Removed;
    #endregion
    #region method

    public ListEx() : base() { }
    public ListEx(IEnumerable<T> collection) : base(collection) { }
    public ListEx(int capacity) : base(capacity) { }
    /// <summary>
    /// Returns a new ListEx holding only the items that are K, in order; the new list has no
    /// handlers attached.
    /// </summary>
    public virtual ListEx<K> Get<K>()
      where K : T
    {
      var rlt = new ListEx<K>();
      foreach (T t in this)
      {
        if (t is K) rlt.Add((K)t);
      }
      return rlt;
    }

    public new void Add(T item)
    { OnAdd(item); }
    public new void AddRange(IEnumerable<T> collection)
    { OnAddRange(collection); }
    public new void Insert(int index, T item)
    { OnInsert(index, item); }
    public new void InsertRange(int index, IEnumerable<T> collection)
    { OnInsertRange(index, collection); }
    public new bool Remove(T item)
    { return OnRemove(item); }
    public new int RemoveAll(Predicate<T> match)
    { return OnRemoveAll(match); }
    public new void RemoveAt(int index)
    { OnRemoveAt(index); }
    public new void RemoveRange(int index, int count)
    { OnRemoveRange(index, count); }

    public new void Clear()
    {
      if (this.Count == 0) return; //空だった時は実質何も変更されない
      // The items are copied before clearing so that Removed handlers still receive them.
      var removed = new List<T>(this);
      base.Clear();
      FireRemovedRange(removed);
      this.FireChanged();
    }


    protected virtual void OnInsert(int index, T item)
    {
      base.Insert(index, item);
      FireAdded(item);
      FireChanged();
    }
    protected virtual void OnInsertRange(int index, IEnumerable<T> collection)
    {
      // The collection is enumerated once into a list, so the same items are inserted and
      // reported.
      var items = new List<T>(collection);
      base.InsertRange(index, items);
      FireAddedRange(items);
      FireChanged();
    }
    protected virtual void OnRemoveAt(int index)
    {
      T item = this[index];
      base.RemoveAt(index);
      FireRemoved(item);
      FireChanged();
    }
    protected virtual bool OnRemove(T item)
    {
      // Only the first equal item is removed.
      int i = this.IndexOf(item);
      if (i == -1) return false; //見つからなかった
      OnRemoveAt(i);
      return true;
    }
    protected virtual int OnRemoveAll(Predicate<T> match)
    {
      // Indexes are gathered first and removed highest-first; for [a,b,c,d] matching b and d,
      // toRemove is [1,3], so 3 goes before 1 and index 1 still points at b.
      var toRemove = new List<int>();
      var removedItems = new List<T>();
      for (int i = 0; i < this.Count; i++)
      {
        var child = this[i];
        if (match(child))
        {
          toRemove.Add(i);
          removedItems.Add(child);
        }
      }
      if (toRemove.Count == 0) return 0;
      //配列がずれないよう、下のほうから（添字が大きいほうから）消す
      for (int i = toRemove.Count - 1; i >= 0; i--)
      {
        int rmIndex = toRemove[i];
        base.RemoveAt(rmIndex);
      }
      FireRemovedRange(removedItems);
      FireChanged();
      return toRemove.Count;
    }
    protected virtual void OnRemoveRange(int index, int count)
    {
      var eles = new List<T>();
      // The doomed items are copied only when a Removed handler exists, because they are gone
      // after the base removal.
      if (this.Removed != null)
      {
        //eventを呼び出す場合、消す予定の要素を取っておく
        for (int iDeleting = 0, iList = index; iDeleting < count; iDeleting++, iList++)
        {
          // Stops at the end of the list so the copy never reads past Count.
          if (iList >= this.Count) break;
          eles.Add(this[iList]);
        }
      }
      base.RemoveRange(index, count);
      this.FireRemovedRange(eles);
      this.FireChanged();
    }
    protected virtual void OnReplaced(int index, T newItem)
    {
      var old = base[index];
      base[index] = newItem;
      FireReplaced(old, newItem);
      FireChanged();
    }
    protected virtual void OnAdd(T item)
    {
      base.Add(item);
      FireAdded(item);
      FireChanged();
    }
    protected void FireChanged()
    {
      if (this.Changed != null) Changed(this, EventArgs.Empty);
    }
    protected void FireReplaced(T old, T value)
    {
      FireRemoved(old);
      FireAdded(value);
    }
    protected void FireAdded(T item)
    {
      if (this.Added != null) Added(this, new TagEventArgs<T>(item));
    }
    protected virtual void OnAddRange(IEnumerable<T> collection)
    {
      // With an empty collection no event fires; Changed comes only from FireAddedRange.
      var items = new List<T>(collection);
      base.AddRange(items);
      FireAddedRange(items);
    }
    /// <summary>
    /// Raises Added per item, then Changed once, and only if there was at least one item.
    /// </summary>
    protected void FireAddedRange(IEnumerable<T> collection)
    {
      var changed = false;
      var e = collection.GetEnumerator();
      while (e.MoveNext())
      {
        FireAdded(e.Current);
        changed = true;
      }
      if (changed) FireChanged();
    }
    protected void FireRemoved(T item)
    {
      if (this.Removed != null) Removed(this, new TagEventArgs<T>(item));
    }

    protected void FireRemovedRange(IEnumerable<T> collection)
    {
      var changed = false;
      var e = collection.GetEnumerator();
      while (e.MoveNext())
      {
        FireRemoved(e.Current);
        changed = true;
      }
      if (changed) FireChanged();
    }
    #endregion
  }
}
