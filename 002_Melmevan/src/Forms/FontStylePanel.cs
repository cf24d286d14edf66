using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 太字・斜体・取り消し線・下線を切り替えるボタンの並び
    /// </summary>
    public class FontStylePanel : UserControl
    {
        private bool _suspendEvent;
        private readonly CheckBox[] _buttons;
        private static readonly FontStyle[] Styles = { FontStyle.Bold, FontStyle.Italic, FontStyle.Strikeout, FontStyle.Underline };

        /// <summary>
        /// ユーザーがスタイルを切り替えた
        /// </summary>
        public event EventHandler<FontStyle> SelectedChanged;

        /// <summary>
        /// 選択中のスタイル
        /// </summary>
        public FontStyle FontStyle
        {
            get
            {
                var rlt = FontStyle.Regular;
                for (int i = 0; i < _buttons.Length; i++)
                {
                    if (_buttons[i].Checked) rlt |= Styles[i];
                }
                return rlt;
            }
            set
            {
                _suspendEvent = true;
                for (int i = 0; i < _buttons.Length; i++)
                {
                    _buttons[i].Checked = (value & Styles[i]) != 0;
                }
                _suspendEvent = false;
            }
        }

        /// <summary>
        /// 押されたボタンの背景色（Empty は既定色）
        /// </summary>
        public Color CheckedBackColor
        {
            get { return _buttons[0].FlatAppearance.CheckedBackColor; }
            set
            {
                foreach (var btn in _buttons) btn.FlatAppearance.CheckedBackColor = value;
            }
        }

        public FontStylePanel()
        {
            var images = new Image[] { Resource.blod, Resource.italic, Resource.strike, Resource.underline };
            _buttons = new CheckBox[images.Length];
            for (int i = 0; i < images.Length; i++)
            {
                var btn = new CheckBox()
                {
                    Appearance = Appearance.Button,
                    FlatStyle = FlatStyle.Flat,
                    Image = images[i],
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Bounds = new Rectangle(i * 22, 0, 22, 25),
                    Margin = new Padding(0),
                };
                btn.CheckedChanged += Btn_CheckedChanged;
                _buttons[i] = btn;
            }
            Controls.AddRange(_buttons);
            Size = new Size(88, 25);
        }

        private void Btn_CheckedChanged(object sender, EventArgs e)
        {
            if (_suspendEvent) return;
            SelectedChanged?.Invoke(this, FontStyle);
        }
    }
}
