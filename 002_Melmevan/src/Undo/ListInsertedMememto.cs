using Melmevan.Events;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Melmevan.Undo {
    /// <summary>
    /// 插入リスト編集履歴クラス。
    /// </summary>
    /// <typeparam name="T">コレクションのアイテムタイプ</typeparam>
    public class ListInsertedMememto<T> : AbstractListEditMememto<T> {

        #region プロパティ

        /// <summary>挿入されたインデックス番号</summary>
        public int Index { get; protected set; }

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="item">対象アイテム</param>
        /// <param name="items">対象コレクション</param>
        /// <param name="index">挿入位置</param>
        public ListInsertedMememto(T item, IList<T> items, int index) : this("", item, items, index) {

        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="name">アンドゥ／リドゥの名前</param> 
        /// <param name="item">対象アイテム</param>
        /// <param name="items">対象コレクション</param>
        /// <param name="index">挿入位置</param>
        public ListInsertedMememto(string name, T item, IList<T> items, int index) : base(name, item, items) {
            this.Index = index;
        }

        /// <summary>
        /// Undo/ Redo実行処理。 <see cref="List"/> に対し 逆の操作を行い、
        /// 元に戻すまたはやり直す操作をします。
        /// </summary>
        /// <returns>逆の操作を行う<see cref="IMememto"/></returns>
        public override IMememto Restore() {
            // The inverse is built before the list changes, so it carries the index this item held
            // when it was inserted; undoing the removal puts it back at that same position.
            ListRemovedMememto<T> ret = new ListRemovedMememto<T>(
                this.Name, this.Item, this.Items, this.Index);
            ret.Name = this.Name;
            // Removes the first element equal to the item, not the element at Index, so with
            // duplicates an earlier equal element may be the one removed.
            this.Items.Remove(this.Item);
            return ret;
        }

        #endregion

    }
}
