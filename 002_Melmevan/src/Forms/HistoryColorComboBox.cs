/*
 * Colour picker combo box whose list holds a Transparent entry first, then earlier used colours,
 * then a final entry that opens a ColorDialog. Picking the final entry shows the dialog, seeded
 * with the previously selected colour. Accepting inserts the colour and saves the history;
 * cancelling restores the previous selection and raises SelectColorCancled. History goes through
 * the static HistoryLoader and HistorySaver delegates under the fixed key "SelectedColor", so all
 * instances share one stored list. LoadHistory rebuilds the items from it each time the list drops
 * down.
 */
using Melmevan;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Melmevan.Forms {
    public class HistoryColorComboBox : FixTypeComboBox<Color> {
        #region Static
        private static StringFormat StrFmt { get; set; } = new StringFormat() {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
        };
        /// <summary>
        /// Shared by every instance; LoadHistory returns without doing anything while HistoryLoader
        /// is null, and AppendHistory while either delegate is null.
        /// </summary>
        public static Func<string, List<Argb>> HistoryLoader;
        public static Action<string, List<Argb>> HistorySaver;
        #endregion

        /// <summary>
        /// Hidden from the designer so the index is not written into designer-generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int SelectedIndex {
            get { return base.SelectedIndex; }
            set { base.SelectedIndex = value; }
        }
        /// <summary>
        /// Constant key, so every HistoryColorComboBox reads and writes the same stored history.
        /// </summary>
        public string RestoreKey {
            get {
                return "SelectedColor";
            }
        }
        /// <summary>
        /// Leaves out the trailing new-colour entry: with items [Transparent, Red, new] this gives
        /// 2, so loops bounded by ItemCount never treat the dialog entry as a colour.
        /// </summary>
        public override int ItemCount {
            get {
                if(ComboBoxEx.Items.Count == 0) {
                    return 0;
                }
                return Math.Max(0, ComboBoxEx.Items.Count - 1);
            }
        }
        public override Color SelectedItem {
            get {
                return base.SelectedItem;
            }
            set {
                // Routed through SetSelectedColor, so a colour not yet listed is inserted before
                // the new-colour entry and appended to the stored history.
                SetSelectedColor(value);
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Argb> Argbs
        {
            get {
                // Collects entries only up to ItemCount, so the new-colour entry is never
                // included.
                List<Argb> rlt = new List<Argb>();
                for (int i = 0; i < ItemCount; i++) {
                    rlt.Add(new Argb(GetItem(i)));
                }
                return rlt;
            }
            set
            {
                List<Color> cols = new List<Color>();
                value.ForEach(i => {
                    cols.Add(i.Color);
                });
                // This setter adds no Transparent entry; the list it sets just ends with the
                // new-colour entry, which ItemCount then excludes.
                cols.Add(NewColorItem);
                SetItems(cols);
            }
        }
        /// <summary>
        /// Color.Empty marks the entry that opens the ColorDialog; SetSelectedColor ignores empty
        /// colours, so this entry is never chosen as a value.
        /// </summary>
        protected Color NewColorItem { get; set; } = Color.Empty;
        public virtual bool LoadingHistory { get; set; } = true;
        /// <summary>
        /// Index selected before the current change, used to seed the dialog and to return to on
        /// cancel; -1 until the first selection.
        /// </summary>
        protected int LastSelectedIndex { get; set; } = -1;

        public event EventHandler SelectColorCancled;

        public HistoryColorComboBox()
            : base() {
            ComboBoxEx.ItemDrawer = DrawColorItem;
            ComboBoxEx.DropDown += ComboBox_DropDown;
        }

        protected virtual void DrawColorItem(object sender, DrawItemEventArgs e) {
            string text = "";
            bool ret = true;
            Color color = GetItem(e.Index);
            // Transparent is drawn as its resource text, because filling with a transparent brush
            // would leave the entry blank.
            if (Util.IsSameColor(color, Color.Transparent)) {
                color = Color.White;
                text = Resource.Transparent;
                ret = false;
            } else {
                // The last entry is the new-colour entry and is drawn as its caption text.
                if (e.Index == ComboBoxEx.Items.Count - 1) {
                    color = Color.White;
                    text = Resource.HistoryColorNewItem;
                    ret = false;
                }
            }
            e.DrawBackground();
            if (ret) {
                Rectangle rc = e.Bounds;
                // Swatches are inset 2 pixels from the item bounds so the drawn background stays
                // visible around them.
                rc.Inflate(-2, -2);
                var br = new SolidBrush(color);
                e.Graphics.FillRectangle(br, rc);
            } else {
                TextRenderer.DrawText(e.Graphics, text, e.Font, e.Bounds, e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
        protected virtual void ComboBox_DropDown(object sender, EventArgs e) {
            LoadHistory();
        }

        protected override List<Color> GetDefaultItems() {
            List<Color> rlt = null;
            // Reads InputHistories.Instance directly rather than HistoryLoader; Get<Argb> drops
            // entries of other types stored under the key.
            if (LoadingHistory && !string.IsNullOrEmpty(RestoreKey)) {
                rlt = new List<Color>();
                InputHistories.Instance.Get<Argb>(RestoreKey).ForEach(i => {
                    rlt.Add(i.Color);
                });
                rlt.Add(NewColorItem);
                return rlt;
            } else {
                // Without history the list holds only the Transparent entry and the new-colour
                // entry.
                rlt = new List<Color>(){
                        Color.Transparent,
                        NewColorItem,
                    };
            }
            return rlt;
        }
        protected override void OnComboBoxSelectedIndexChanged(object sender, EventArgs e) {
            // Set while this handler itself moves the selection back after a cancel, so that
            // change is not handled a second time.
            if (_suspendEvent) {
                return;
            }
            if (SelectedIndex == ComboBoxEx.Items.Count - 1) {
                using (var dlg = new ColorDialog()) {
                    if (LastSelectedIndex != -1) {
                        // The dialog opens on the colour selected before the new-colour entry was
                        // picked; with no earlier selection it keeps its own default colour.
                        dlg.Color = (Color)ComboBox.Items[LastSelectedIndex];
                    }
                    if (dlg.ShowDialog(FormUtil.FindAncestor<Form>(this)) == DialogResult.OK) {
                        // Setting SelectedItem goes through SetSelectedColor, which selects the
                        // colour if it is listed or inserts it before the new-colour entry.
                        SelectedItem = dlg.Color;
                        SaveHistory();
                    } else {
                        _suspendEvent = true;
                        SelectedIndex = LastSelectedIndex;
                        _suspendEvent = false;
                        FireSelectedColorCancled();
                    }
                }
            } else {
                // Index 0, normally the Transparent entry, goes to the base handler; other colours
                // go through SetSelectedColor, which selects the matching index.
                if (SelectedIndex == 0) {
                    base.OnComboBoxSelectedIndexChanged(sender, e);
                } else {
                    SelectedItem = GetItem(SelectedIndex);
                }
            }
            // Recorded last so the next change can seed the dialog or restore from it; after a
            // cancel it holds the restored index.
            LastSelectedIndex = SelectedIndex;
        }
        protected virtual void FireSelectedColorCancled() {
            if(SelectColorCancled != null) {
                SelectColorCancled.Invoke(this, EventArgs.Empty);
            }
        }
        protected virtual void SetSelectedColor(Color value) {
            // Empty colours, the new-colour entry among them, are ignored.
            if (value.IsEmpty) {
                return;
            }
            // Matching uses Util.IsSameColor over the colour entries only; the first match is
            // selected and nothing else changes.
            for(int i = 0; i < ItemCount; i++) {
                if(Util.IsSameColor(GetItem(i), value)) {
                    SelectedIndex = i;
                    return;
                }
            }
            AppendHistory(value);
            // Inserting at ItemCount places the colour just before the new-colour entry:
            // [Transparent, Red, new] plus Blue gives [Transparent, Red, Blue, new].
            ComboBoxEx.Items.Insert(ItemCount, value);
            base.SelectedItem = value;
        }
        protected virtual void AppendHistory(Color value) {
            if (RestoreKey == null || HistoryLoader == null || HistorySaver == null) {
                return;
            }
            var argbs = HistoryLoader.Invoke(RestoreKey);
            // Compares with Color ==, and only a colour not already stored is added and saved.
            Argb argb = argbs.Find(i=>i.Color == value);
            if (argb == null) {
                argbs.Add(new Argb(value));
                HistorySaver.Invoke(RestoreKey, argbs);
            }
        }
        protected virtual void LoadHistory() {
            if (HistoryLoader == null || string.IsNullOrEmpty(RestoreKey)) {
                return;
            }
            LoadingHistory = true;
            var selectedItem = SelectedItem;
            var argbs = HistoryLoader.Invoke(RestoreKey);
            Dictionary<string, bool> dic = new Dictionary<string, bool>();
            // Rebuilds the list in a fixed order: Transparent, each stored colour once by its
            // Argb.ToString text, then the new-colour entry.
            ComboBoxEx.Items.Clear();
            ComboBoxEx.Items.Add(Color.Transparent);
            foreach (var i in argbs) {
                if (!dic.ContainsKey(i.ToString())) {
                    dic[i.ToString()] = true;
                    ComboBoxEx.Items.Add(i.Color);
                }
            }
            ComboBoxEx.Items.Add(NewColorItem);
            // Restores the prior selection through SetSelectedColor, which inserts it again if it
            // is no longer in the stored history.
            SelectedItem = selectedItem;
            // From here on SaveHistory may write; LoadingHistory starts true, so SaveHistory is
            // skipped until LoadHistory has completed once.
            LoadingHistory = false;
        }
        protected virtual void SaveHistory() {
            if(HistorySaver == null || string.IsNullOrEmpty(RestoreKey)) {
                return;
            }
            if(LoadingHistory) {
                return;
            }
            Dictionary<string, bool> dic = new Dictionary<string, bool>();
            var argbs = HistoryLoader.Invoke(RestoreKey);

            // Walks backwards so the last occurrence of each colour is kept: stored [A, B, A]
            // becomes [B, A].
            for (int i = argbs.Count - 1; i >= 0; i--) {
                string name = argbs[i].ToString();
                if (dic.ContainsKey(name)) {
                    argbs.RemoveAt(i);
                }
                dic[name] = true;
            }

            for (int i = 0; i < ComboBoxEx.Items.Count; i++) {
                var c = GetItem(i);
                // The new-colour entry and Transparent are never stored; each other listed colour
                // not yet stored is appended at the end.
                if(c == NewColorItem || c == Color.Transparent) {
                    continue;
                }
                // Combo items are matched by Argb.ToString, the same key as the stored entries.
                string name = new Argb(c).ToString();
                if (!dic.ContainsKey(name)) {
                    dic[name] = true;
                    argbs.Add(new Argb(c));
                }
            }

            HistorySaver.Invoke(RestoreKey, argbs);
        }
    }
}
