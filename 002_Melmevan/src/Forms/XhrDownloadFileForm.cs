/*
 * Downloads the response of a prepared HttpWebRequest into a file while showing progress. The form
 * closes with OK, with Cancel after the user confirms cancelling, or with Abort on a web or file
 * error. The download starts when the form is shown; Task.Run only marshals DoDownload back to the
 * UI thread through Invoke. The copy loop therefore runs on the UI thread and calls
 * Application.DoEvents after each block, so the cancel button still responds.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// リソース上のファイルを指定のパスにダウンロード
    /// </summary>
    public partial class XhrDownloadFileForm : FormEx
    {
        /// <summary>リクエスト</summary>
        private HttpWebRequest _req;
        /// <summary>ダウンロード先ファイル</summary>
        private string _dstFile;
        /// <summary>キャンセルされたか</summary>
        private bool _canceled;

        public XhrDownloadFileForm()
        {
            InitializeComponent();
        }

        public XhrDownloadFileForm(HttpWebRequest req, string dstFile)
            : this()
        {
            _req = req;
            _dstFile = dstFile;

            // The download is tied to Shown, so it begins only once the form is visible.
            Shown += OnLoadEx;
            btnCancel.Click += btnCancel_Click;
        }

        /// <summary>フォーム表示のイベントハンドラ</summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private async void OnLoadEx(object sender, EventArgs e)
        {
            await Task.Run(() => Invoke(new MethodInvoker(DoDownload)));
        }

        /// <summary>ダウンロード処理</summary>
        private void DoDownload()
        {
            // WebResponse取得
            HttpWebResponse wr = null;
            try
            {
                progBar.Maximum = 100;
                progBar.Minimum = 0;
                progBar.Value = 0;

                // This blocks until the response headers arrive, and a failure here ends the
                // download with DialogResult.Abort before the finally closes the form.
                wr = _req.GetResponse() as HttpWebResponse;
                long total = wr.ContentLength;
                long tmpSum = 0;

                // レスポンスデータを対象ファイルに保存
                const int bufSize = 1024 * 4;
                // The target folder is prepared first, and an existing file is overwritten.
                IOUtils.PrepareFolder(Path.GetDirectoryName(_dstFile));
                using (var fst = new FileStream(_dstFile, FileMode.Create, FileAccess.Write))
                {
                    var buf = new byte[bufSize];
                    using (var st = wr.GetResponseStream())
                    {
                        // Reads in 4 KB blocks until the stream ends or the cancel flag set during
                        // DoEvents is seen.
                        while (!_canceled)
                        {
                            var readSize = st.Read(buf, 0, buf.Length);
                            if (readSize == 0)
                                break;
                            
                            // Progress is a percentage of ContentLength. Example: 4096 of 10000
                            // bytes gives 40. A length of -1 (unknown) leaves the bar at 0.
                            tmpSum += readSize;

                            // 進捗状況更新
                            if (total > 0)
                                progBar.Value = (int)Math.Min(100L, tmpSum * 100L / total);
                            Application.DoEvents();

                            fst.Write(buf, 0, readSize);
                        }
                    }
                }
                // Reached after the loop; a cancelled download still leaves the bytes written so
                // far.
                DialogResult = _canceled ? DialogResult.Cancel : DialogResult.OK;
            }
            catch (WebException)
            {
                DialogResult = DialogResult.Abort;
            }
            catch (IOException)
            {
                DialogResult = DialogResult.Abort;
            }
            catch (UnauthorizedAccessException)
            {
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                if (wr != null)
                    wr.Close();
                // The form always closes, whether the download succeeded, was cancelled or failed.
                Close();
            }
        }

        /// <summary>
        /// キャンセルボタンクリックのイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is cancelled unless the user confirms with OK.
            if (MessageBox.Show(this, Resource.ShouldCancelDownload
                        , Resource.TitleConfirm, MessageBoxButtons.OKCancel)
                    != DialogResult.OK)
            {
                return;
            }
            // The flag stops the read loop at its next check, and the button is disabled so the
            // question is not asked twice.
            _canceled = true;
            btnCancel.Enabled = false;
            DialogResult = DialogResult.Cancel;
        }
    }
}
