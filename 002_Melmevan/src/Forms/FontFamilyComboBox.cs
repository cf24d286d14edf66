using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// インストール済みのフォント名から選ぶコンボボックス
    /// </summary>
    public class FontFamilyComboBox : ComboBox
    {
        /// <summary>
        /// 選択中のフォント名。一覧にない名前は選択なしになる。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedFontFamily
        {
            get { return SelectedItem as string; }
            set
            {
                ChooseType = SelectChooseType.ChooseType.Code;
                SelectedItem = value;
            }
        }

        /// <summary>
        /// 現在の選択がどのように選ばれたか
        /// </summary>
        public SelectChooseType.ChooseType ChooseType { get; set; }

        public FontFamilyComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Items.AddRange(FontFamily.Families.Select(i => (object)i.Name).ToArray());
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            // 一覧を開いたまま確定したらマウス、閉じたまま確定したらキーボードでの選択
            ChooseType = DroppedDown ? SelectChooseType.ChooseType.Mouse : SelectChooseType.ChooseType.Keyboard;
            base.OnSelectionChangeCommitted(e);
        }
    }
}
