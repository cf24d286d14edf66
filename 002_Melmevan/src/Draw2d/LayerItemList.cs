/*
 * Keeps each layer item's Index equal to its position and its Container pointing at this list,
 * raising ItemContainerSetted whenever an item is attached. Adds and replacements always set the
 * index directly. Inserts and removals renumber from the affected position unless
 * SuspendUpdateItemIndex is set, in which case indexes can be stale until UpdateItemIndexFrom is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melmevan.Events;

namespace Melmevan.Draw2d {
	[Serializable()]
	public class LayerItemList<T>: ListEx<T>, ILayerItemConainer where T : ILayerItem{

		public event EventHandler<TagEventArgs<T>> ItemContainerSetted;

		public bool SuspendUpdateItemIndex { get; set; }
		
		/// <summary>
		/// Casts to T, so an item of another layer item type throws InvalidCastException.
		/// </summary>
		public virtual void Add(ILayerItem item){
			base.Add((T)item);
		}
		
		public virtual void Remove(ILayerItem item){
			base.Remove((T)item);
		}
		
		protected override void OnRemoveAt(int index) {
			var _ = this[index];
			base.OnRemoveAt(index);
			if (!SuspendUpdateItemIndex) {
				UpdateItemIndexFrom(index);
			}
		}
		
		protected override void OnRemoveRange(int index, int count) {
			base.OnRemoveRange(index, count);
			if (!SuspendUpdateItemIndex) {
				UpdateItemIndexFrom(index);
			}
		}
		
		protected override int OnRemoveAll(Predicate<T> match) {
			int rlt = base.OnRemoveAll(match);
			if (!SuspendUpdateItemIndex) {
				UpdateItemIndexFrom(0);
			}
			return rlt;
		}
		
		/// <summary>
		/// A negative start does nothing; otherwise every item from index to the end is renumbered.
		/// </summary>
		public virtual void UpdateItemIndexFrom(int index){
			if (index < 0) {
				return;
			}
			for(int i = index; i < this.Count; i++){
				T item = this[i];
				item.Index = i;
			}
		}

		/// <summary>
		/// Returns the item's stored Index without searching, so the result is only correct while
		/// indexes are up to date.
		/// </summary>
		public virtual int IndexOf(ILayerItem item){
			 return item.Index;
		}
		
		public virtual void Set(int idx, ILayerItem item){
			this[idx] = (T)item;
			item.Index = idx;
		}
		
		public virtual ILayerItem Get(int idx){
			return this[idx];
		}

		/// <summary>
		/// Only items are cloned; the copy's Owner and SuspendUpdateItemIndex start at their
		/// defaults.
		/// </summary>
		public virtual LayerItemList<T> Clone() {
			LayerItemList<T> clone = new LayerItemList<T>();
			foreach (T item in this) {
				clone.Add((ILayerItem)item.Clone());
			}
			return clone;
		}

		public Object Owner { get; set; }
		
		protected virtual void SetItemContainer(T item){
			if (item == null) {
				return;
			}
			item.Container = this;
			FireItemContainerSetted(item);
		}

		protected virtual void FireItemContainerSetted(T item) {
			ItemContainerSetted?.Invoke(this, new TagEventArgs<T>(item));
		}
		
		protected override void OnAdd(T item) {
			base.OnAdd(item);
			SetItemContainer(item);
			item.Index = Count -1;
		}
		
		/// <summary>
		/// Appended items take the final positions. With 3 items and 2 added, Count is 5 and i
		/// starts at 3, giving indexes 3 and 4.
		/// </summary>
		protected override void OnAddRange(IEnumerable<T> collection) {
			base.OnAddRange(collection);
			int i = Count - collection.Count<T>();
			foreach(T item in collection){
				SetItemContainer(item);
				item.Index = i++;
			}
		}
		
		protected override void OnInsert(int index, T item) {
			base.OnInsert(index, item);
			SetItemContainer(item);
			if (!SuspendUpdateItemIndex) {
				UpdateItemIndexFrom(index);
			}
		}
		
		protected override void OnInsertRange(int index, IEnumerable<T> collection) {
			base.OnInsertRange(index, collection);
			foreach(T item in collection){
				SetItemContainer(item);
			}
			if (!SuspendUpdateItemIndex) {
				UpdateItemIndexFrom(index);
			}
		}
		
		protected override void OnReplaced(int index, T item) {
			base.OnReplaced(index, item);
			SetItemContainer(item);
			item.Index = index;
		}
	}
}
