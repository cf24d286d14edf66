using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 項目を自前で描画するComboBox。無効時はDisableTextを表示できる。
    /// </summary>
    public class OwnerDrawComboBoxEx : ComboBox
    {
        /// <summary>
        /// 無効時に表示する文字列
        /// </summary>
        public string DisableText { get; set; } = "-";

        /// <summary>
        /// 無効時にDisableTextを表示するかどうか
        /// </summary>
        public bool DisableTextEnabled { get; set; }

        /// <summary>
        /// 項目の描画処理。未設定の時は項目の文字列を描画する。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<object, DrawItemEventArgs> ItemDrawer { get; set; }

        public OwnerDrawComboBoxEx() : base()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (!Enabled && DisableTextEnabled)
            {
                // 無効時は選択項目の代わりにDisableTextを表示
                TextRenderer.DrawText(e.Graphics, DisableText, e.Font, e.Bounds, SystemColors.GrayText, TextFormatFlags.VerticalCenter);
            }
            else if (ItemDrawer != null)
            {
                ItemDrawer(this, e);
            }
            else if (e.Index >= 0 && e.Index < Items.Count)
            {
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter);
                e.DrawFocusRectangle();
            }
            base.OnDrawItem(e);
        }
    }
}
