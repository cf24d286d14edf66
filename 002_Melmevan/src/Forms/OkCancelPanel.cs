using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 「OK」・「キャンセル」ボタンをもっているパネルを定義します。
    /// </summary>
    public class OkCancelPanel : UserControl
    {
        private IContainer components = null;
        private Button btnCancel;
        private Button btnOK;

        /// <summary>
        /// 「OK」ボタンクリックイベント処理のイベントです。
        /// </summary>
        public event EventHandler OkClick;

        /// <summary>
        /// 「キャンセル」ボタンクリックイベント処理のイベントです。
        /// </summary>
        public event EventHandler CancledClick;

        /// <summary>
        /// OKボタンの表示文字列を取得または設定します。
        /// </summary>
        public string OKButtonName
        {
            get { return btnOK.Text; }
            set { btnOK.Text = value; }
        }

        /// <summary>
        /// OKボタンの使用可否を取得または設定します。
        /// </summary>
        public bool OKButtonEnabled
        {
            get { return btnOK.Enabled; }
            set { btnOK.Enabled = value; }
        }

        /// <summary>
        /// Cancelボタンの使用可否を取得または設定します。
        /// </summary>
        public bool CancelButtonEnabled
        {
            get { return btnCancel.Enabled; }
            set { btnCancel.Enabled = value; }
        }

        /// <summary>
        /// OKボタンを取得します。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Button OkButton
        {
            get { return btnOK; }
        }

        /// <summary>
        /// パネルが属するFormの最小サイズを取得します。
        /// </summary>
        public int MinPanelWidth
        {
            get
            {
                // OKボタンの左端からパネル右端までの幅に余白30を加える
                return (this.Width - btnOK.Left) + 30;
            }
        }

        /// <summary>
        /// 「OK、キャンセル」パネルインスタンスを生成します。
        /// </summary>
        public OkCancelPanel()
        {
            InitializeComponent();

            btnOK.Text = Melmevan.Resource.BtnOK;

            // OKボタン押下イベント登録
            btnOK.Click += this.BtnOK_Click;
            // キャンセルボタン押下イベント登録
            btnCancel.Click += this.BtnCancel_Click;
        }

        /// <summary>
        /// Formを閉じる。
        /// </summary>
        /// <param name="dlgRlt"></param>
        private void CloseAncestorForm(DialogResult dlgRlt)
        {
            Form pForm = Melmevan.FormUtil.FindAncestor<Form>(this);

            if (pForm != null)
            {
                pForm.DialogResult = dlgRlt;
                pForm.Close();
            }
        }

        /// <summary>
        /// OKボタンクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (this.OkClick != null)
            {
                this.OkClick(sender, e);
            }
            else
            {
                CloseAncestorForm(DialogResult.OK);
            }
        }

        /// <summary>
        /// キャンセルボタンクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (this.CancledClick != null)
            {
                this.CancledClick(sender, e);
            }
            else
            {
                CloseAncestorForm(DialogResult.Cancel);
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.Location = new Point(266, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(105, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "キャンセル(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.Location = new Point(155, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(105, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // OkCancelPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Name = "OkCancelPanel";
            this.Size = new Size(374, 31);
            this.ResumeLayout(false);
        }
    }
}
