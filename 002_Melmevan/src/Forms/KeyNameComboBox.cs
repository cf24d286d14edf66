/*
 * A combo box whose items are key/name pairs: it shows the name (the pair's Value member), while
 * callers select and read by key. The SelectedItem setter scans the items in order and selects the
 * first one whose key equals the given value. If no key matches, the current selection is left
 * unchanged. DisplayMember is pinned to "Value" and ignores assignments, and the list has no
 * built-in items.
 */
using Melmevan;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// KeyValuePairをリストに持ったComboBoxクラスを定義します。
    /// </summary>
    /// <typeparam name="T">ケータイプ</typeparam>
    public class KeyNameComboBox<T> : FixTypeComboBox<KeyValuePair<T, string>>
    {
        /// <summary>
        /// 選択されたアイテムを取得または設定する。
        /// </summary>
        public new T SelectedItem
        {
            set
            {
                for (int i=0; i<ItemCount; i++)
                {
                    var tempItem = GetItem(i);
                    // Keys are matched with T's Equals, so for reference-type keys the match
                    // follows whatever equality that type defines.
                    if (tempItem.Key.Equals(value))
                    {
                        base.SelectedItem = tempItem;
                        return;
                    }
                }
            }
            get
            {
                // SelectedIndex of -1 means nothing is selected; checking it first avoids reading
                // Key from an empty selection and returns default(T) instead.
                return SelectedIndex == -1 ? default(T) : base.SelectedItem.Key;
            }
        }

        /// <summary>
        /// 表示メンバを取得または設定します。
        /// </summary>
        public override string DisplayMember
        {
            get
            {
                return GetDisplayMember();
            }
            set
            {
                // Assignments are discarded so the displayed member cannot drift away from the
                // pair's Value.
                return;
            }
        }

        /// <summary>
        /// 表示メンバを取得します。
        /// </summary>
        /// <returns></returns>
        protected override string GetDisplayMember()
        {
            return "Value";
        }

        /// <summary>
        /// デフォルトアイテムを取得します。
        /// </summary>
        /// <returns></returns>
        protected override List<KeyValuePair<T, string>> GetDefaultItems()
        {
            // The default list is empty; pairs come only from the callers.
            return new List<KeyValuePair<T, string>>();
        }
    }
}
