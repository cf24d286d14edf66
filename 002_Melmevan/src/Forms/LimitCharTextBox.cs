using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 半角文字のみ入力できるテキストボックス
    /// </summary>
    public class LimitCharTextBox : TextBoxEx
    {
        public LimitCharTextBox() : base()
        {
        }

        /// <param name="imeMode">IMEの状態</param>
        public LimitCharTextBox(ImeMode imeMode) : this()
        {
            this.ImeMode = imeMode;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // 制御文字以外で半角でない文字は受け付けない
            if (!char.IsControl(e.KeyChar) && e.KeyChar > '~')
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
