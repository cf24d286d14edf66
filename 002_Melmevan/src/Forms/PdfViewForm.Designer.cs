namespace Melmevan.Forms
{
    partial class PdfViewForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を、破棄しない場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.wbPdf = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // wbPdf
            // 
            this.wbPdf.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbPdf.Location = new System.Drawing.Point(0, 0);
            this.wbPdf.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbPdf.Name = "wbPdf";
            this.wbPdf.Size = new System.Drawing.Size(1137, 862);
            this.wbPdf.TabIndex = 0;
            // 
            // PdfViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1137, 862);
            this.Controls.Add(this.wbPdf);
            this.Name = "PdfViewForm";
            this.Text = "PdfViewForm";
            this.ResumeLayout(false);

        }

        #endregion

        protected System.Windows.Forms.WebBrowser wbPdf;
    }
}
