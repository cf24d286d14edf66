/*
 * A user control that wraps a color combo box in a group box whose caption is this control's Text.
 * Any change of color, whether from the user or through SelectColor, raises DrawOptChanged.
 * SetDataValueToForm and SetFormValueToData copy the color between a ColorFillOption and the
 * combo.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Melmevan.Draw2d;

namespace Melmevan.Forms
{
    public class ColorDrawOptPanel : UserControl
    {
        /// <summary>
        /// 色選択変更時イベント
        /// </summary>
        public event EventHandler DrawOptChanged;

        private IContainer components;
        private GroupBox groupBox1;
        private HistoryColorComboBox cobColor;

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return groupBox1.Text; }
            set { groupBox1.Text = value; }
        }
        #region "プロパティ"
        /// <summary>選択中の色</summary>
        public Color SelectColor
        {
            get
            {
                return cobColor.SelectedItem;
            }
            set
            {
                // An unchanged color returns early, so setting the same value raises no event.
                if (cobColor.SelectedItem == value) return;
                cobColor.SelectedItem = value;
                FireDrawOptChanged();
            }
        }
        #endregion

        /// <summary>画面表示情報を初期化する</summary>
        public ColorDrawOptPanel()
        {
            InitializeComponent();
            cobColor.SelectedValueChanged += cobColor_SelectedValueChanged;
        }

        void cobColor_SelectedValueChanged(object sender, EventArgs e)
        {
            FireDrawOptChanged();
        }
        /// <summary>色選択変更時イベントを発生させる</summary>
        private void FireDrawOptChanged()
        {
            // With no subscribers the event is null, and invoking it would throw, hence the guard.
            if (DrawOptChanged == null) return;
            DrawOptChanged(this, EventArgs.Empty);
        }
        /// <summary>画面表示値を保持オブジェクトに保存する</summary>
        public void SetFormValueToData(Draw2d.ColorFillOption drawOpt)
        {
            // Writes a new Argb built from the current selection into the option object, replacing
            // its previous one.
            drawOpt.Argb = new Argb(SelectColor);
        }

        public void SetDataValueToForm(Draw2d.ColorFillOption value)
        {
            // Goes through the SelectColor setter, so loading a different color also raises
            // DrawOptChanged.
            SelectColor = value.Argb.Color;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.cobColor = new HistoryColorComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cobColor);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(137, 66);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "塗り潰し";
            // 
            // cobColor
            // 
            this.cobColor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cobColor.DisableText = "-";
            this.cobColor.DisableTextEnabled = false;
            this.cobColor.DisplayMember = "";
            this.cobColor.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cobColor.LoadingHistory = true;
            this.cobColor.Location = new Point(3, 18);
            this.cobColor.Margin = new Padding(0);
            this.cobColor.Name = "cobColor";
            this.cobColor.SelectedItem = Color.Transparent;
            this.cobColor.Size = new Size(131, 20);
            this.cobColor.TabIndex = 0;
            // 
            // ColorDrawOptPanel
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.groupBox1);
            this.Name = "ColorDrawOptPanel";
            this.Padding = new Padding(3);
            this.Size = new Size(143, 72);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
