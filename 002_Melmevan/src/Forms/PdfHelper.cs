/*
 * Shows the help PDF for a control, opened at the page given by its help id, or page 0 when the id
 * is zero or negative. Nothing happens without a file name.
 */
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// PDF表示のヘルパークラス
    /// </summary>
    public class PdfHelper : AbstractHelper
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filename">ファイル名</param>
        public PdfHelper(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// PDF表示の場合
        /// </summary>
        /// <param name="control">ヘルプが対象とするコントロール</param>
        public override void Show(Control control)
        {
            if (Filename == null)
                return;
            var helpId = FindHelpId(control, true);
            var pageNo = (helpId <= 0) ? 0 : helpId;
            Util.ShowPdf(Filename, pageNo);
        }
    }
}
