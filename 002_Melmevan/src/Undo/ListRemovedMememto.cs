using Melmevan.Events;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Melmevan.Undo {
    /// <summary>
    /// 削除リスト編集履歴クラス。
    /// </summary>
    /// <typeparam name="T">コレクションのアイテムタイプ</typeparam>
    public class ListRemovedMememto<T> : AbstractListEditMememto<T> {

        #region プロパティ

        /// <summary>削除されたインデックス番号</summary>
        public int Index { get; protected set; }

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="item">対象アイテム</param>
        /// <param name="items">対象コレクション</param> 
        /// <param name="index">削除位置</param>
        public ListRemovedMememto(T item, IList<T> items, int index) : this("", item, items, index) {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="name">アンドゥ／リドゥの名前</param>
        /// <param name="item">対象アイテム</param>
        /// <param name="items">対象コレクション</param>   
        /// <param name="index">削除位置</param>   
        public ListRemovedMememto(string name, T item, IList<T> items, int index) : base(name, item, items) {
            this.Index = index;
        }

        /// <summary>
        /// Undo/ Redo実行処理。 <see cref="List"/> に対し 逆の操作を行い、
        /// 元に戻すまたはやり直す操作をします。
        /// </summary>
        /// <returns>逆の操作を行う<see cref="IMememto"/></returns>
        public override IMememto Restore() {
            // The inverse keeps the same name and index, so a later undo removes the item that
            // this call re-inserts.
            ListInsertedMememto<T> ret = new ListInsertedMememto<T>(
                this.Name, this.Item, this.Items, this.Index
            );
            ret.Name = this.Name;
            // An index at or past the end appends instead of inserting, because Insert throws when
            // the index is greater than Count; this happens when the list has shrunk since the
            // removal.
            if (this.Index >= Items.Count) {
                Items.Add(this.Item);
            } else {
                Items.Insert(this.Index, this.Item);
            }
            // Runs after the item is back in the list.
            TryToResetILayerItem(this.Item, this.Items);
            return ret;
        }

        #endregion

    }
}
