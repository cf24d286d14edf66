/*
 * A button bar with Back, Next and Cancel buttons that hands each click to its owner through
 * events and then adjusts its own buttons from what the handler writes back. Next passes a
 * NextBtnEventArgs: LastStep relabels Next with the OK resource text, and a result that is not
 * cancelled reveals Back. Back passes a ReturnBtnEventArgs: Fist hides Back, and a result that is
 * not cancelled restores the Next label. Cancel calls its handler if one is attached; otherwise it
 * closes the nearest ancestor Form with DialogResult.Cancel. Back and Next do nothing without a
 * handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 「前へ」・「次へ」・「キャンセル」ボタンをもっているパネルを定義します。
    /// </summary>
    public class PreNextPanel : UserControl
    {
        private IContainer components = null;
        private Button btnCancel;
        private Button btnNext;
        private Button btnReturn;

        /// <summary>
        /// 「戻る」ボタンクリックイベント処理のイベントです。
        /// </summary>
        public event EventHandler<ReturnBtnEventArgs> ReturnClick;

        /// <summary>
        /// 「次へ」ボタンクリックイベント処理のイベントです。
        /// </summary>
        public event EventHandler<NextBtnEventArgs> NextClick;

        /// <summary>
        /// 「キャンセル」ボタンクリックイベント処理のイベントです。
        /// </summary>
        public event EventHandler CancledClick;

        /// <summary>
        /// パネルが属するFormの最小サイズを取得します。
        /// </summary>
        public int MinPanelWidth
        {
            get
            {
                // Back's width, plus the span from Next's left edge to the panel's right edge,
                // plus 30. With the designer layout and a panel Left of 0, this is 105 + (374 -
                // 155) + 30 = 354. The middle term stays 219 as the panel resizes because Next and
                // Cancel are anchored right.
                return btnReturn.Width + (this.Right - btnNext.Left) + 30;
            }
        }

        /// <summary>
        /// 「前へ、次へ、キャンセル」パネルインスタンスを生成します。
        /// </summary>
        public PreNextPanel()
        {
            // Back stays hidden until a Next click that the handler does not cancel.
            InitializeComponent();

            // 戻るボタンボタンを非表示にする
            btnReturn.Visible = false;

            // 戻るボタン押下イベント登録
            btnReturn.Click += this.BtnReturn_Click;
            // 次へボタン押下ボタンイベント登録
            btnNext.Click += this.BtnNext_Click;
            // キャンセルボタン押下ボタンイベント登録
            btnCancel.Click += this.BtnCancel_Click;
        }

        /// <summary>
        /// Formを閉じる。
        /// </summary>
        /// <param name="dlgRlt"></param>
        private void CloseAncestorForm(DialogResult dlgRlt)
        {
            // The form comes from FormUtil.FindAncestor; if that returns null, nothing happens.
            Form pForm = Melmevan.FormUtil.FindAncestor<Form>(this);

            if (pForm != null)
            {
                pForm.DialogResult = dlgRlt;
                pForm.Close();
            }
        }

        /// <summary>
        /// キャンセルボタンクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // An attached handler replaces the default entirely, so the panel then does not close
            // the form itself.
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
        /// 戻るボタンクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnReturn_Click(object sender, EventArgs e)
        {
            if (this.ReturnClick != null)
            {
                // Fresh args default to Cancled false and Fist false, so a handler that sets
                // nothing still restores the Next label and leaves Back visible.
                ReturnBtnEventArgs retEvArg = new ReturnBtnEventArgs();
                this.ReturnClick(sender, retEvArg);

                if (retEvArg.Fist)
                {
                    // 戻るボタンを非表示にする
                    btnReturn.Visible = false;
                }

                if (!retEvArg.Cancled)
                {
                    // Any accepted Back restores the Next text from resources, undoing the OK
                    // label set on the last step.
                    btnNext.Text = Melmevan.Resource.BtnNext;
                }
            }
        }

        /// <summary>
        /// 次へボタンクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNext_Click(object sender, EventArgs e)
        {
            if (this.NextClick != null)
            {
                // The defaults are Cancled false and LastStep false. A handler that closes the
                // form without setting them, as WizardForm does on its last step, still gets Back
                // shown.
                NextBtnEventArgs nextEvArg = new NextBtnEventArgs();
                this.NextClick(sender, nextEvArg);

                if (nextEvArg.LastStep)
                {
                    // 次へボタンを「ＯＫ」に変更
                    btnNext.Text = Melmevan.Resource.BtnOK;
                }

                if (!nextEvArg.Cancled)
                {
                    // 戻るボタンを表示にする
                    btnReturn.Visible = true;
                }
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
            this.btnNext = new Button();
            this.btnReturn = new Button();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.Location = new Point(266, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(105, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "キャンセル(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnNext
            // 
            this.btnNext.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnNext.Location = new Point(155, 3);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(105, 23);
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = "次へ(&N)";
            this.btnNext.UseVisualStyleBackColor = true;
            // 
            // btnReturn
            // 
            this.btnReturn.Location = new Point(16, 3);
            this.btnReturn.Name = "btnReturn";
            this.btnReturn.Size = new Size(105, 23);
            this.btnReturn.TabIndex = 3;
            this.btnReturn.Text = "戻る(&R)";
            this.btnReturn.UseVisualStyleBackColor = true;
            // 
            // PreNextPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnReturn);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnCancel);
            this.Name = "PreNextPanel";
            this.Size = new Size(374, 31);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// 「次へ」ボタンでイベントプロパティを定義するクラスです。
    /// </summary>
    public class NextBtnEventArgs : EventArgs
    {
        /// <summary>
        /// 次へボタンクリックイベントが成功に終了したかどうか。
        /// </summary>
        public bool Cancled { get; set; }

        /// <summary>
        /// 次へボタンクリックイベントはウィザードFormの最後のステップかどうか
        /// </summary>
        public bool LastStep { get; set; }

        /// <summary>
        /// 「次へ」ボタンクリックイベント発生イベントによって生成されるイベントプロパティの新しいインスタンスを生成します。
        /// </summary>
        public NextBtnEventArgs() : base()
        {
        }
    }

    /// <summary>
    /// 「戻る」ボタンでイベントプロパティを定義するクラスです。
    /// </summary>
    public class ReturnBtnEventArgs : EventArgs
    {
        /// <summary>
        /// 戻るボタンクリックイベントが成功に終了したかどうか。
        /// </summary>
        public bool Cancled { get; set; }

        /// <summary>
        /// 戻るをクリックした後、ウィザードFormは最初のステップかどうか。
        /// </summary>
        public bool Fist { get; set; }

        /// <summary>
        /// 「戻る」ボタンクリックイベント発生イベントによって生成されるイベントプロパティの新しいインスタンスを生成します。
        /// </summary>
        public ReturnBtnEventArgs() : base()
        {
        }
    }
}
