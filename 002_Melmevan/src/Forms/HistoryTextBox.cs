/*
 * Editable string combo box that adds the typed text to its list when the text is committed by
 * Enter or by losing focus. If the text equals an existing item, that item is selected. Otherwise
 * the text is appended and HistoryUpdated is raised with this control as the tag, unless
 * LoadingHistory is set.
 */
using Melmevan;
using System.Windows.Forms;
using Melmevan.Events;
using System;

namespace Melmevan.Forms {
    public class HistoryTextBox : FixTypeComboBox<string>, IHistoryControl {
        public virtual string RestoreKey { get; set; }
        public bool LoadingHistory { get; set; }
        public event EventHandler<TagEventArgs<IHistoryControl>> HistoryUpdated;
        public HistoryTextBox()
            : base() {
            ComboBoxEx.DropDownStyle = ComboBoxStyle.DropDown;
            ComboBoxEx.KeyDown += ComboBox_KeyDown;
            ComboBoxEx.LostFocus += ComboBox_LostFocus;
        }

        protected virtual void ComboBox_LostFocus(object sender, EventArgs e) {
            OnComboBoxTextChanged(sender, e);
        }
        protected virtual void ComboBox_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                OnComboBoxTextChanged(sender, e);
                // Marks Enter as handled so the key is used only to commit the text.
                e.Handled = true;
            }
        }
        protected override void OnComboBoxTextChanged(object sender, EventArgs e) {
            // Committing text that is already selected does nothing, so repeated Enter presses or
            // focus losses add no entries.
            if(ComboBoxEx.Text == SelectedItem) {
                return;
            }
            UpdateItems();
            base.OnComboBoxTextChanged(sender, e);
        }
        protected virtual void UpdateItems() {
            string item = ComboBoxEx.Text;
            for (int i = 0; i < ItemCount; i++) {
                string wk = GetItem(i);
                if (wk == item) {
                    base.SelectedItem = wk;
                    return;
                }
            }
            // New text goes to the end of the list; existing items are matched by exact,
            // case-sensitive string comparison.
            ComboBoxEx.Items.Add(item);
            FireHistoryUpdated();
        }
        protected void FireHistoryUpdated() {
            // The event is not raised while LoadingHistory is true.
            if (LoadingHistory) {
                return;
            }
            if (HistoryUpdated == null) {
                return;
            }
            HistoryUpdated(this, new TagEventArgs<IHistoryControl>(this));
        }
    }
}
