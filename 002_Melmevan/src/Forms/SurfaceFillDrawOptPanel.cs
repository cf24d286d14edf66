using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 面の[塗り潰し]描画オプションの入力パネル（枠付き）
    /// </summary>
    public class SurfaceFillDrawOptPanel : FillOptionPanel
    {
        private GroupBox gpMain;

        /// <summary>
        /// データ変更イベント
        /// </summary>
        public event EventHandler DrawOptChanged;

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return gpMain.Text; }
            set { gpMain.Text = value; }
        }

        /// <summary>
        /// 枠の内側の余白
        /// </summary>
        public Padding InnerPadding
        {
            get { return gpMain.Padding; }
            set { gpMain.Padding = value; }
        }

        public SurfaceFillDrawOptPanel()
        {
            gpMain = new GroupBox() { Dock = DockStyle.Fill, TabStop = false };
            Controls.Remove(pnlContent);
            gpMain.Controls.Add(pnlContent);
            Controls.Add(gpMain);
            OptionChanged += (sender, e) => DrawOptChanged?.Invoke(this, e);
        }
    }
}
