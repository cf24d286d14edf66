/*
 * Borderless popup form that lists earlier values of an input control and stays positioned under
 * it. Focusing or clicking the control shows the list with its first entry preselected. Ctrl+Down
 * moves into the list, Ctrl+Up moves back, and Enter or a click takes the chosen entry, hides the
 * popup and raises ItemSelected after the subclass copies the value into the control. When focus
 * leaves both control and popup, the current input is saved to the top of the list, at most
 * MaxCount distinct entries are kept, and HistoryChanged is raised if the list changed.
 */
using Melmevan;
using System.Windows.Forms;
using System.Drawing;
using System;

namespace Melmevan.Forms {
    public abstract class InputHistoryForm<ItemT, CtrlT> : Form where CtrlT : Control {
        /// <summary>
        /// Caps both the number of entries SaveItem keeps and the number of rows AdjustPosSize
        /// makes room for.
        /// </summary>
        public int MaxCount { get; set; } = 20;
        public string DisplayMember {
            get {
                return ListBox.DisplayMember;
            }
            set {
                ListBox.DisplayMember = value;
            }
        }
        public int ItemCount {
            get {
                return ListBox.Items.Count;
            }
        }
        public ItemT SelectedItem {
            get {
                // Returns default(ItemT) when nothing is selected, e.g. 0 for decimal or null for
                // string.
                if (ListBox.SelectedIndex < 0) {
                    return default(ItemT);
                } else {
                    return (ItemT)ListBox.SelectedItem;
                }
            }
            set {
                ListBox.SelectedItem = value;
            }
        }
        public ListBox.ObjectCollection Items {
            get {
                return ListBox.Items;
            }
        }
        protected ListBox ListBox { get; set; }
        protected CtrlT InputCtrl { get; set; }

        public event EventHandler HistoryChanged;
        public event EventHandler ItemSelected;

        public InputHistoryForm()
            : this(null) {
        }
        /// <summary>
        /// With a null control, as from the parameterless constructor, InitEventHandlers attaches
        /// nothing, so the popup never shows or hides by itself.
        /// </summary>
        public InputHistoryForm(CtrlT inputCtrl)
            : base() {
            InputCtrl = inputCtrl;
            InitFormAttribs();
            InitListBoxAttribs();
            InitEventHandlers();
        }
        protected virtual void InitListBoxAttribs() {
            ListBox = new ListBox();
            ListBox.Margin = new Padding(0);
            ListBox.Dock = DockStyle.Fill;
            ListBox.TabStop = false;
            Controls.Add(ListBox);
        }
        protected virtual void InitFormAttribs() {
            FormBorderStyle = FormBorderStyle.None;
            Padding = new Padding(0);
            ShowInTaskbar = false;
        }
        /// <summary>
        /// Called by the constructor once the list box exists, to wire up the popup.
        /// </summary>
        protected virtual void InitEventHandlers() {
            if (InputCtrl == null) {
                return;
            }
            InputCtrl.LocationChanged += InputCtrl_LocationChanged;
            InputCtrl.ParentChanged += InputCtrl_ParentChanged;
            InputCtrl.GotFocus += InputCtrl_GotFocus;
            InputCtrl.LostFocus += InputCtrl_LostFocus;
            InputCtrl.Click += InputCtrl_Click;
            ListBox.LostFocus += ListBox_LostFocus;
            ListBox.Click += ListBox_Click;
            InputCtrl.KeyDown += InputCtrl_KeyDown;
            ListBox.KeyDown += ListBox_KeyDown;
        }
        protected virtual void InputCtrl_KeyDown(object sender, KeyEventArgs e) {
            if (!Visible) {
                return;
            }
            // Ignored while the popup is hidden, so Ctrl+Down then reaches the input control as
            // usual.
            if (e.KeyCode == Keys.Down && e.Control) {
                ListBox.Focus();
                e.Handled = true;
                return;
            }
        }
        protected virtual void ListBox_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Return:
                    OnItemSelected();
                    e.Handled = true;
                    break;
                case Keys.Up:
                    // Only Ctrl+Up returns to the input; plain Up still moves the selection inside
                    // the list.
                    if (e.Control) {
                        InputCtrl.Focus();
                        e.Handled = true;
                    }
                    break;
            }
        }

        protected void ListBox_Click(object sender, System.EventArgs e) {
            OnItemSelected();
        }

        protected virtual void InputCtrl_ParentChanged(object sender, EventArgs e) {
            // The popup's Owner is the form that contains the control, and moving that form
            // repositions the popup.
            Owner = FormUtil.FindAncestor<Form>(InputCtrl);
            if(Owner != null) {
                Owner.LocationChanged += Owner_LocationChanged;
            }
        }
        protected virtual void Owner_LocationChanged(object sender, EventArgs e) {
            AdjustPosSize();
        }

        protected virtual void InputCtrl_LocationChanged(object sender, EventArgs e) {
            AdjustPosSize();
        }
        protected virtual void InputCtrl_Click(object sender, EventArgs e) {
            ShowHistoryList();
        }
        protected virtual void ListBox_LostFocus(object sender, EventArgs e) {
            OnLostFocus();
        }
        protected virtual void InputCtrl_LostFocus(object sender, EventArgs e) {
            OnLostFocus();
        }
        protected virtual void OnLostFocus() {
            // Focus moving between the input control and the popup keeps it open; only when
            // neither holds focus is it hidden.
            if (ContainsFocus || InputCtrl.ContainsFocus) {
                return;
            }
            HideHistoryList();
        }

        protected virtual void InputCtrl_GotFocus(object sender, EventArgs e) {
            ShowHistoryList();
            if (ItemCount > 0) {
                // Preselects the newest entry, so Ctrl+Down followed by Enter takes it.
                ListBox.SelectedIndex = 0;
            }
        }
        protected virtual void HideHistoryList() {
            // Hiding is where the current input enters the history.
            ItemT sav = GetInputingValue();
            SaveItem(sav);
            Hide();
        }
        protected virtual void ShowHistoryList() {
            // A disabled form or an empty history keeps the popup hidden.
            if (!Enabled || ItemCount == 0) {
                Hide();
                return;
            }
            AdjustPosSize();
            BringToFront();
            Show();
        }
        protected virtual void OnItemSelected() {
            // Focus returns to the input first, so when the list loses focus here OnLostFocus
            // finds the input focused and returns without hiding and saving.
            InputCtrl.Focus();
            Hide();
            FireItemSelected();
        }
        private void FireItemSelected() {
            if (ItemSelected == null) {
                return;
            }
            ItemSelected(this, EventArgs.Empty);
        }
        protected abstract ItemT GetInputingValue();
        public ItemT GetItem(int idx) {
            return (ItemT)ListBox.Items[idx];
        }
        public void SaveItem(ItemT item) {
            // Null input, such as empty text in the text subclass, is not recorded.
            if (item == null) {
                return;
            }
            bool modified = false;
            // Inserts the item at the top unless it is already there, then walks from the bottom
            // down to index 1 removing entries past MaxCount and later copies of the item.
            // Example: [B, A, C] saving A gives [A, B, A, C], then [A, B, C].
            if(ItemCount == 0 || !item.Equals(GetItem(0))) {
                if (ListBox.Items.Count > 0) {
                    ListBox.Items.Insert(0, item);
                } else {
                    ListBox.Items.Add(item);
                }
                modified = true;
            }
            for (int i = ListBox.Items.Count - 1; i > 0; i--) {
                if (i >= MaxCount || item.Equals(ListBox.Items[i])) {
                    ListBox.Items.RemoveAt(i);
                    modified = true;
                }
            }
            // HistoryChanged is raised only when an entry was inserted or removed.
            if (modified) {
                if (Visible) {
                    AdjustPosSize();
                }
                FireHistoryChanged();
            }
        }
        protected virtual void FireHistoryChanged() {
            if (HistoryChanged != null) {
                HistoryChanged(this, EventArgs.Empty);
            }
        }
        protected virtual void AdjustPosSize() {
            if (InputCtrl == null || InputCtrl.IsDisposed) {
                return;
            }
            Screen scrn = Screen.FromControl(InputCtrl);
            Point pt = InputCtrl.PointToScreen(new Point(0, 0));
            // Leaves one extra row of height: with ItemHeight 13 and 3 entries the popup is 13 × 4
            // = 52 pixels tall.
            int h = ListBox.ItemHeight * (1+Math.Min(MaxCount, ListBox.Items.Count));
            int y = pt.Y + InputCtrl.Height;
            // Placed below the control if it fits on the screen, otherwise above it when there is
            // room; failing both, it stays below with its height cut at the screen's bottom edge.
            if (y + h > scrn.Bounds.Bottom) {
                if (pt.Y - h > 0) {
                    y = pt.Y - h;
                } else {
                    h = scrn.Bounds.Bottom - y;
                }
            }
            Height = h;
            // The popup matches the control's width and left edge.
            Width = InputCtrl.Width;
            Location = new Point(pt.X, y);
        }
    }
}
