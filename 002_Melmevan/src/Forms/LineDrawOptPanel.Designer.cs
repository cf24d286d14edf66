using Melmevan.Forms;
using System.ComponentModel;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public partial class LineDrawOptPanel
    {
        #region フィールド
        private IContainer components;
        #endregion

        #region メソッド
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region コンポーネントデザイナーで生成されたコード
        private void InitializeComponent()
        {
            this.gpMain = new System.Windows.Forms.GroupBox();
            this.txtWidth = new Melmevan.Forms.NumTextBox();
            this.cmbStyle = new Melmevan.Forms.LineStyleComboBox();
            this.btnColor = new Melmevan.Forms.PickupColorButton();
            this.lblWidth = new System.Windows.Forms.Label();
            this.lblStyle = new System.Windows.Forms.Label();
            this.lblColor = new System.Windows.Forms.Label();
            this.gpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtWidth)).BeginInit();
            this.SuspendLayout();
            // 
            // gpMain
            // 
            this.gpMain.Controls.Add(this.txtWidth);
            this.gpMain.Controls.Add(this.cmbStyle);
            this.gpMain.Controls.Add(this.btnColor);
            this.gpMain.Controls.Add(this.lblWidth);
            this.gpMain.Controls.Add(this.lblStyle);
            this.gpMain.Controls.Add(this.lblColor);
            this.gpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpMain.Location = new System.Drawing.Point(3, 3);
            this.gpMain.Name = "gpMain";
            this.gpMain.Size = new System.Drawing.Size(171, 69);
            this.gpMain.TabIndex = 0;
            this.gpMain.TabStop = false;
            this.gpMain.Text = "線";
            // 
            // txtWidth
            // 
            this.txtWidth.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWidth.DisabledText = "-";
            this.txtWidth.EnableDisabledText = false;
            this.txtWidth.EnableUpdown = false;
            this.txtWidth.ForceDisaledText = false;
            this.txtWidth.HistoryEnabled = false;
            this.txtWidth.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtWidth.Location = new System.Drawing.Point(86, 40);
            this.txtWidth.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.txtWidth.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this.txtWidth.MinusSymble = "-";
            this.txtWidth.Name = "txtWidth";
            this.txtWidth.NotStandardValueColor = System.Drawing.Color.Red;
            this.txtWidth.SelectAllOnEnter = true;
            this.txtWidth.Size = new System.Drawing.Size(23, 19);
            this.txtWidth.StandardValue = 0M;
            this.txtWidth.StandardValueColor = System.Drawing.Color.Black;
            this.txtWidth.StandardValueEnabled = false;
            this.txtWidth.TabIndex = 3;
            this.txtWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtWidth.ThousandsSeparator = true;
            this.txtWidth.UpDownVisible = false;
            this.txtWidth.Value = 0M;
            // 
            // cmbStyle
            // 
            this.cmbStyle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbStyle.DisableText = "-";
            this.cmbStyle.DisableTextEnabled = false;
            this.cmbStyle.DisplayMember = "";
            this.cmbStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStyle.LineColor = System.Drawing.Color.Black;
            this.cmbStyle.LineWidth = 1F;
            this.cmbStyle.Location = new System.Drawing.Point(48, 15);
            this.cmbStyle.Margin = new System.Windows.Forms.Padding(0);
            this.cmbStyle.Name = "cmbStyle";
            this.cmbStyle.SelectedIndex = 0;
            this.cmbStyle.SelectedItem = Melmevan.Draw2d.LineStyle.Solid;
            this.cmbStyle.Size = new System.Drawing.Size(115, 20);
            this.cmbStyle.TabIndex = 1;
            // 
            // btnColor
            // 
            this.btnColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnColor.BackColor = System.Drawing.Color.Black;
            this.btnColor.Location = new System.Drawing.Point(140, 38);
            this.btnColor.Name = "btnColor";
            this.btnColor.SelectedColor = System.Drawing.Color.Black;
            this.btnColor.Size = new System.Drawing.Size(23, 23);
            this.btnColor.TabIndex = 5;
            this.btnColor.UseVisualStyleBackColor = false;
            // 
            // lblWidth
            // 
            this.lblWidth.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWidth.AutoSize = true;
            this.lblWidth.Location = new System.Drawing.Point(50, 43);
            this.lblWidth.Margin = new System.Windows.Forms.Padding(0);
            this.lblWidth.Name = "lblWidth";
            this.lblWidth.Size = new System.Drawing.Size(33, 12);
            this.lblWidth.TabIndex = 2;
            this.lblWidth.Text = "太　さ";
            // 
            // lblStyle
            // 
            this.lblStyle.AutoSize = true;
            this.lblStyle.Location = new System.Drawing.Point(6, 19);
            this.lblStyle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStyle.Name = "lblStyle";
            this.lblStyle.Size = new System.Drawing.Size(37, 12);
            this.lblStyle.TabIndex = 0;
            this.lblStyle.Text = "線　種";
            // 
            // lblColor
            // 
            this.lblColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblColor.AutoSize = true;
            this.lblColor.Location = new System.Drawing.Point(120, 43);
            this.lblColor.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(17, 12);
            this.lblColor.TabIndex = 4;
            this.lblColor.Text = "色";
            // 
            // LineDrawOptPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.gpMain);
            this.Name = "LineDrawOptPanel";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(177, 75);
            this.gpMain.ResumeLayout(false);
            this.gpMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtWidth)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region フィールド
        private GroupBox gpMain;
        private NumTextBox txtWidth;
        private LineStyleComboBox cmbStyle;
        private PickupColorButton btnColor;
        private Label lblWidth;
        private Label lblStyle;
        private Label lblColor;
        #endregion
    }
}
