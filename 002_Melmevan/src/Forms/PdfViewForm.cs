namespace Melmevan.Forms
{
    /// <summary>
    /// Pdfビューアフォーム
    /// </summary>
    public partial class PdfViewForm : FormEx
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PdfViewForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 空白PDFファイルを表示
        /// </summary>
        public virtual void SetBlank()
        {
            // Navigating to about:blank clears the current document from the view.
            wbPdf.Navigate("about:blank");
        }

        /// <summary>
        /// 指定PDFファイルを表示
        /// </summary>
        /// <param name="pdfFilename">PDFファイル名</param>
        public virtual void LoadFile(string pdfFilename)
        {
            // The string is used as it is as the navigation target. No file existence check is
            // done here.
            wbPdf.Navigate(pdfFilename);
            Visible = true;
            // The form is shown and raised even while the navigation is still loading.
            BringToFront();
        }
    }
}
