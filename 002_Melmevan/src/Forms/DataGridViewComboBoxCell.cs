/*
 * Combo box cells that commit their value as soon as the dropdown closes. Starting an edit hooks
 * DropDownClosed on the grid's editing combo; on close the selected item is written to the cell
 * and the edit is ended with commit; detaching the editing control unhooks the handler. The
 * KeyValuePair variant stores either the pair's key or value and selects an item by key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Melmevan.Forms
{
    /// <summary>
    /// cmbをクリックしたら、ドロップダウンリストの出入りで
    /// セルが編集/確定状態にならない不具合の修正
    /// </summary>
    public class DataGridViewComboBoxCellEx : DataGridViewComboBoxCell
    {
        // 編集コントロール初期化
        public override void InitializeEditingControl(
            int rowIndex,
            object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var cmb = DataGridView.EditingControl as DataGridViewComboBoxEditingControl;
            // Paired with the removal in DetachEditingControl, so handlers do not pile up when the
            // grid reuses the editing control.
            cmb.DropDownClosed += Cmb_DropDownClosed;
        }

        protected virtual void Cmb_DropDownClosed(object sender, EventArgs e)
        {
            var cmb = DataGridView.EditingControl as DataGridViewComboBoxEditingControl;
            UpdateSelectedValueToCell(cmb);
            // The value is written to the cell first so EndEdit commits the item just chosen.
            DataGridView.EndEdit(DataGridViewDataErrorContexts.Commit);
        }

        // 編集コントロールの解放
        // （DataGridViewがEditingControlをStandardEditingControlに差し替えた時に呼ばれる）
        public override void DetachEditingControl()
        {
            var cmb = DataGridView.EditingControl as DataGridViewComboBoxEditingControl;
            // Unhooks before base detach, while EditingControl still refers to this combo.
            cmb.DropDownClosed -= Cmb_DropDownClosed;
            base.DetachEditingControl();
        }

        protected virtual void UpdateSelectedValueToCell(DataGridViewComboBoxEditingControl cmb)
        {
            // Subclasses override this to store something other than the whole selected item.
            this.Value = cmb.SelectedItem;
        }

        public virtual void SetEditingControlValue(object editValue)
        {
            var cmb = DataGridView.EditingControl as DataGridViewComboBoxEditingControl;
            cmb.SelectedItem = editValue;
        }
    }

    public class DataGridViewKeyValuePairCmbCell<TKey, TValue> : DataGridViewComboBoxCellEx
    {
        /// <summary>
        /// Comboリストに追加したKeyValueリストから再度登録してしまうと
        /// 同じ値のアイテムの取り扱いを誤ってしまう。
        /// Comboリストのキー値リストで，.Containsして，IndexとってKeyValueを設定する必要がある。
        /// </summary>
        /// <param name="editValue"></param>
        public override void SetEditingControlValue(object editValue)
        {
            var cmb = DataGridView.EditingControl as DataGridViewComboBoxEditingControl;
            // editValue is a key, not a pair; matching uses object.Equals on each item's key, the
            // first match is selected, and no match leaves the selection unchanged.
            TKey key = (TKey)editValue;
            for (int i = 0; i < cmb.Items.Count; i++)
            {
                if (object.Equals(((KeyValuePair<TKey, TValue>)cmb.Items[i]).Key, key))
                {
                    cmb.SelectedIndex = i;
                    return;
                }
            }
        }
        /// <summary>
        /// Key値だけCellへのセット対象の時にtrue
        /// </summary>
        public bool IsKeyCellValue { get; set; } = true;

        protected override void UpdateSelectedValueToCell(DataGridViewComboBoxEditingControl cmb)
        {
            // Closed without an item chosen, the cell keeps its value; KeyValuePair is a value type
            // and cannot be unboxed from null.
            if (cmb.SelectedItem == null) return;
            var arg = (KeyValuePair<TKey, TValue>)cmb.SelectedItem;
            // Chooses which half of the pair becomes the cell value; the default true stores the
            // key.
            if (IsKeyCellValue)
            {
                this.Value = arg.Key;
            }
            else
            {
                this.Value = arg.Value;
            }
        }

    }
}
