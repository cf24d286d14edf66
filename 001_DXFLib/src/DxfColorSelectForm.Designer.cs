namespace DXFLib {
  partial class DxfColorSelectForm {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.lblSelColorInfo = new System.Windows.Forms.Label();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.picSelColor = new System.Windows.Forms.PictureBox();
      this.lblHoverColorInfo = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.pnlPalette = new DxfColorPalettePanel();
      ((System.ComponentModel.ISupportInitialize)(this.picSelColor)).BeginInit();
      this.SuspendLayout();
      // 
      // lblSelColorInfo
      // 
      this.lblSelColorInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblSelColorInfo.AutoSize = true;
      this.lblSelColorInfo.Location = new System.Drawing.Point(44, 209);
      this.lblSelColorInfo.Name = "lblSelColorInfo";
      this.lblSelColorInfo.Size = new System.Drawing.Size(88, 12);
      this.lblSelColorInfo.TabIndex = 3;
      this.lblSelColorInfo.Text = "カラー インデックス";
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.Location = new System.Drawing.Point(247, 209);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 5;
      this.btnCancel.Text = "キャンセル";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // btnOK
      // 
      this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOK.Location = new System.Drawing.Point(166, 209);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 23);
      this.btnOK.TabIndex = 4;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      // 
      // picSelColor
      // 
      this.picSelColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.picSelColor.Location = new System.Drawing.Point(14, 204);
      this.picSelColor.Name = "picSelColor";
      this.picSelColor.Size = new System.Drawing.Size(24, 24);
      this.picSelColor.TabIndex = 4;
      this.picSelColor.TabStop = false;
      // 
      // lblHoverColorInfo
      // 
      this.lblHoverColorInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblHoverColorInfo.AutoSize = true;
      this.lblHoverColorInfo.Location = new System.Drawing.Point(107, 178);
      this.lblHoverColorInfo.Name = "lblHoverColorInfo";
      this.lblHoverColorInfo.Size = new System.Drawing.Size(88, 12);
      this.lblHoverColorInfo.TabIndex = 2;
      this.lblHoverColorInfo.Text = "カラー インデックス";
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 178);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(89, 12);
      this.label1.TabIndex = 1;
      this.label1.Text = "インデックス(RGB)";
      // 
      // pnlPalette
      // 
      this.pnlPalette.ItemPadding = 1;
      this.pnlPalette.ItemSize = 12;
      this.pnlPalette.Location = new System.Drawing.Point(12, 12);
      this.pnlPalette.Name = "pnlPalette";
      this.pnlPalette.Size = new System.Drawing.Size(313, 144);
      this.pnlPalette.TabIndex = 0;
      // 
      // DxfColorSelectForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(335, 240);
      this.Controls.Add(this.picSelColor);
      this.Controls.Add(this.pnlPalette);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.lblHoverColorInfo);
      this.Controls.Add(this.lblSelColorInfo);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "DxfColorSelectForm";
      this.Text = "色選択";
      ((System.ComponentModel.ISupportInitialize)(this.picSelColor)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label lblSelColorInfo;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnOK;
    private DxfColorPalettePanel pnlPalette;
    private System.Windows.Forms.PictureBox picSelColor;
    private System.Windows.Forms.Label lblHoverColorInfo;
    private System.Windows.Forms.Label label1;
  }
}
