namespace Melmevan.Forms {
    partial class FullDrawOptPanel {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        private void InitializeComponent() {
            this.pnlSurface = new Melmevan.Forms.SurfaceDrawOptPanel();
            this.pnlTxtDrawOpt = new Melmevan.Forms.FontPanel();
            this.SuspendLayout();
            // 
            // pnlSurface
            // 
            this.pnlSurface.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSurface.LineOptText = "塗り潰し";
            this.pnlSurface.Location = new System.Drawing.Point(0, 0);
            this.pnlSurface.Name = "pnlSurface";
            this.pnlSurface.Padding = new System.Windows.Forms.Padding(3);
            this.pnlSurface.Size = new System.Drawing.Size(194, 124);
            this.pnlSurface.SurfaceOptText = "塗り潰し";
            this.pnlSurface.TabIndex = 15;
            // 
            // pnlTxtDrawOpt
            // 
            this.pnlTxtDrawOpt.Location = new System.Drawing.Point(11, 130);
            this.pnlTxtDrawOpt.Name = "pnlTxtDrawOpt";
            this.pnlTxtDrawOpt.Padding = new System.Windows.Forms.Padding(3);
            this.pnlTxtDrawOpt.Size = new System.Drawing.Size(174, 26);
            this.pnlTxtDrawOpt.TabIndex = 16;
            // 
            // FullDrawOptPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlTxtDrawOpt);
            this.Controls.Add(this.pnlSurface);
            this.Name = "FullDrawOptPanel";
            this.Size = new System.Drawing.Size(194, 167);
            this.ResumeLayout(false);

        }

        #endregion

        private SurfaceDrawOptPanel pnlSurface;
        private FontPanel pnlTxtDrawOpt;
    }
}
