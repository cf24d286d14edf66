/*
 * Two dialog forms built on FormEx, each with a scrolling main panel above a button bar docked at
 * the bottom. WizardForm shows one WizardStep panel at a time and tracks the current step in
 * StepIndex. On Next it runs the step's validator and then advances, closes with OK on the last
 * step, or reports the refusal back to PreNextPanel through the event args. OkCancelForm hosts a
 * single content control, which is attached and sized in OnLoad, and closes with OK only after its
 * optional OK validator passes. In both forms Cancel sets DialogResult.Cancel before closing, so
 * the FormClosing handler can run the cancel validator and keep the form open when that validator
 * returns false.
 */
using Melmevan;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Melmevan.Forms
{
    /// <summary>
    /// ウィザードFormクラスを定義します。
    /// </summary>
    public class WizardForm : FormEx
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Docked to fill the form; SetCenterPanel clears it and adds the current step's control.
        /// </summary>
        private Panel mainPanel;
        /// <summary>
        /// Bottom button bar; its Return, Next and Cancel events drive step navigation.
        /// </summary>
        private PreNextPanel btnPnl;

        /// <summary>
        /// An empty step list leaves StepIndex at -1, and no panel is placed.
        /// </summary>
        public WizardForm() : this(new System.Collections.Generic.List<WizardStep>())
        { }

        /// <summary>
        /// ウィザードFormクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="steps">ウィザードFormのステップコレクションを指定します。</param>
        public WizardForm(System.Collections.Generic.List<WizardStep> steps) : this(steps, null)
        { }

        /// <summary>
        /// ウィザードFormの状態を取得または設定します。
        /// </summary>
        protected int StepIndex { get; set; } = -1;

        /// <summary>
        /// ウィザードFormクラスのインスタンスを生成します。
        /// </summary>
        /// <param name="steps">ウィザードFormのステップコレクションを指定します。</param>
        /// <param name="cancelValidator">ウィザードFormのキャンセルバリデーションを指定します。</param>
        public WizardForm(System.Collections.Generic.List<WizardStep> steps, Func<bool> cancelValidator)
        {
            // Must run first: mainPanel and btnPnl are created here, and both SetCenterPanel and
            // the event subscriptions below use them.
            InitializeComponent();

            this.StartPosition = FormStartPosition.CenterParent;

            this.Steps = steps;
            // Only a non-empty list moves StepIndex to the first step. With null or empty steps
            // StepIndex stays -1 and the main panel stays empty.
            if (steps != null && steps.Count > 0)
            {
                this.StepIndex = 0;
                this.SetCenterPanel();
            }

            // フォームを閉じる時の確認用デリゲートを登録
            this.CancelValidator += cancelValidator;
            // FormClosingイベント発生時のアクションを登録
            this.FormClosing += this.OkCancelForm_FormClosing;

            // 戻るボタンボタンクリックイベント発生時のアクションを登録
            this.btnPnl.ReturnClick += this.BtnPnl_ReturnClick;
            // 次へボタンクリックイベント発生時のアクションを登録
            this.btnPnl.NextClick += this.BtnPnl_NextClick;
            // キャンセルボタンクリックイベント発生時のアクションを登録
            this.btnPnl.CancledClick += this.BtnPnl_CancledClick;

            // 画面ロードイベント
            this.Load += this.OkCancelForm_Load;
        }

        /// <summary>
        /// ウィザードForm上で使われるステップコレクションを取得または設定します。
        /// </summary>
        protected System.Collections.Generic.List<WizardStep> Steps { get; set; }

        /// <summary>
        /// フォームを閉じる際、確認するデリゲートを取得または設定します。
        /// </summary>
        protected Func<bool> CancelValidator { get; set; }

        /// <summary>
        /// ステップコレクションに従って、メインパネルを更新する。
        /// </summary>
        private void SetCenterPanel()
        {
            // メインパネルのコントロールを明確にします。
            mainPanel.Controls.Clear();

            // FormのTextは手順のTitleとします
            this.Text = this.Steps[this.StepIndex].Title;

            // The step's own control instance is added again each time the step is revisited, so
            // whatever the user entered in it stays in place across Back and Next.
            Control ctrl = this.Steps[this.StepIndex].Panel;
            mainPanel.Controls.Add(ctrl);

            //サイズ調整
            this.ClientSize = new Size(Math.Min(1024, Math.Max(ctrl.Width, btnPnl.MinPanelWidth)), Math.Min(768, ctrl.Height + btnPnl.Height));
            // The client size set just above is width = min(1024, max(panel width, button bar
            // minimum)) and height = min(768, panel height + bar height). For example, a 600x500
            // panel with a bar minimum of 354 and a 38-high bar gives 600x538. The form is then
            // recentered on its parent at that size.
            this.CenterToParent();
        }

        /// <summary>
        /// 次へボタンクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPnl_NextClick(object sender, NextBtnEventArgs e)
        {
            // ステップのバリデートに合格しない時、クリックを拒否
            // ステップのバリデートに合格する時、メインパネルの状態を更新
            // 最後のステップの時、処理を終了
            if (!this.Steps[this.StepIndex].Validator())
            {
                // The validator failed, so StepIndex stays where it is and Cancled tells
                // PreNextPanel not to reveal the Back button.
                e.Cancled = true;
                // LastStep is still reported, so a refused last step keeps its Next button
                // labelled OK.
                e.LastStep = (this.StepIndex == this.Steps.Count - 1);
            }
            else
            {
                // Reached only after the validator passes. On the last step the wizard finishes
                // instead of advancing, and e keeps its defaults.
                if (StepIndex == Steps.Count - 1)
                {
                    // DialogResult must be OK before Close so that the FormClosing handler skips
                    // the cancel validator.
                    DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }
                // Example with 3 steps: moving from index 1 to 2 sets LastStep true, so
                // PreNextPanel relabels Next as OK.
                this.StepIndex++;
                this.SetCenterPanel();
                e.Cancled = false;
                e.LastStep = (this.StepIndex == this.Steps.Count - 1);
            }
        }

        /// <summary>
        /// 戻るボタンクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPnl_ReturnClick(object sender, ReturnBtnEventArgs e)
        {
            // 最初のステップの場合、戻ることは不可とする
            // それ以外の場合、メインパネル状態を更新
            if (this.StepIndex > 0)
            {
                // Going back from step 1 to 0 sets Fist true, which hides the Back button. Cancled
                // false makes PreNextPanel restore the Next label. On the first step nothing is
                // set, and e keeps its defaults.
                this.StepIndex--;
                this.SetCenterPanel();
                e.Fist = (this.StepIndex == 0);
                e.Cancled = false;
            }
        }

        /// <summary>
        /// 画面読込処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkCancelForm_Load(object sender, EventArgs e)
        {
            //メインパネルAutoScroll時のmainPanel.Widthの調整  
            if (this.mainPanel.HorizontalScroll.Visible)
            {
                // When the panel scrolls horizontally, the form width is set to the scroll range,
                // plus the vertical scrollbar width if that bar is also shown.
                int formWidthRight = this.mainPanel.HorizontalScroll.Maximum;
                if (this.mainPanel.VerticalScroll.Visible)
                {
                    formWidthRight = formWidthRight + SystemInformation.VerticalScrollBarWidth;
                }
                this.Width = formWidthRight;
            }
        }

        /// <summary>
        /// キャンセルボタンクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPnl_CancledClick(object sender, EventArgs e)
        {
            // Cancel is set before Close so OkCancelForm_FormClosing consults CancelValidator.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// 画面閉鎖時のバリデータを実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkCancelForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a Cancel result with a validator attached can block closing; any other result,
            // such as OK from the last step, passes straight through.
            if (this.DialogResult == DialogResult.Cancel && this.CancelValidator != null)
            {
                // バリデータの結果として入力終了してもいいがfalseの場合画面を閉じない
                if (!this.CancelValidator())
                {
                    // Setting e.Cancel keeps the form open when the validator returns false.
                    e.Cancel = true;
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
            this.mainPanel = new Panel();
            this.btnPnl = new PreNextPanel();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.AutoScroll = true;
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Location = new Point(0, 0);
            this.mainPanel.Margin = new Padding(4);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new Size(856, 652);
            this.mainPanel.TabIndex = 2;
            // 
            // btnPnl
            // 
            this.btnPnl.Dock = DockStyle.Bottom;
            this.btnPnl.Location = new Point(0, 652);
            this.btnPnl.Margin = new Padding(5);
            this.btnPnl.Name = "btnPnl";
            this.btnPnl.Size = new Size(856, 38);
            this.btnPnl.TabIndex = 3;
            // 
            // WizardForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(856, 690);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.btnPnl);
            this.Margin = new Padding(4, 4, 4, 4);
            this.Name = "WizardForm";
            this.Text = "OkCancelForm";
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// OKキャンセルボタンデフォルトWindowsフォームクラスを定義します。
    /// </summary>
    public class OkCancelForm : FormEx
    {
        /// <summary>
        /// OKボタン押下時のバリデータです。
        /// </summary>
        protected Func<bool> OkValidator;

        /// <summary>
        /// Cancelボタン押下時のバリデータです。
        /// </summary>
        protected Func<bool> CancelValidator;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds ContentControl; SetContentControl fills it during OnLoad.
        /// </summary>
        private Panel mainPanel;
        /// <summary>
        /// Button bar whose OK and Cancel clicks are routed to OkCancelPanel_OkClick and
        /// OkCancelPanel_CancledClick.
        /// </summary>
        private OkCancelPanel btnPnl;

        /// <summary>
        /// OKボタンの表示文字列を取得または設定します。
        /// </summary>
        public string OKButtonName
        {
            // These properties forward to btnPnl, which exists from InitializeComponent on, so
            // they can be set any time after construction.
            get { return this.btnPnl.OKButtonName; }
            set { this.btnPnl.OKButtonName = value; }
        }

        /// <summary>
        /// OKボタンの使用可能する動作を取得または設定します。
        /// </summary>
        public bool OKButtonEnabled
        {
            get { return this.btnPnl.OKButtonEnabled; }
            set { this.btnPnl.OKButtonEnabled = value; }
        }

        /// <summary>
        /// Cancelボタンの使用可能する動作を取得または設定します。
        /// </summary>
        public bool CancelButtonEnabled
        {
            get { return this.btnPnl.CancelButtonEnabled; }
            set { this.btnPnl.CancelButtonEnabled = value; }
        }

        /// <summary>
        /// Enterキーを押下した時に「OK」ボタン動作を実行する
        /// </summary>
        public bool EnterKeyAsOk { get; set; }

        /// <summary>
        /// ヘルプIDを取得します。
        /// </summary>
        public override int HelpId => AbstractHelper.GetHelpId(ContentControl);

        /// <summary>
        /// フォーム上で表示するコントロールを取得または設定します。
        /// </summary>
        protected Control ContentControl { get; set; }

        /// <summary>
        /// Empty title, no content control and no validators.
        /// </summary>
        public OkCancelForm() : this("", null, null, null) { }

        /// <summary>
        /// OkCalcelFormのインスタンスを生成します。
        /// </summary>
        /// <param name="title">タイトルを指定します。</param>
        /// <param name="ctrl">フォーム上で表示するコントロールを指定します。</param>
        public OkCancelForm(string title, Control ctrl) : this(title, ctrl, null, null) { }

        /// <summary>
        /// OkCalcelFormのインスタンスを生成します。
        /// <param name="title">タイトルを指定します。</param>
        /// <param name="ctrl">フォーム上で表示するコントロールを指定します。</param>
        /// <param name="okValidator">バリデータ</param>
        /// </summary>
        public OkCancelForm(string title, Control ctrl, Func<bool> okValidator) : this(title, ctrl, okValidator, null) { }

        /// <summary>
        /// OkCalcelFormのインスタンスを生成します。
        /// </summary>
        /// <param name="title">タイトルを指定します。</param>
        /// <param name="ctrl">フォーム上で表示するコントロールを指定します。</param>
        /// <param name="okValidator">OKボタン押下バリデータ</param>
        /// <param name="cancelValidator">Cancelボタン押下バリデータ</param>
        public OkCancelForm(string title, Control ctrl, Func<bool> okValidator, Func<bool> cancelValidator)
        {
            // デザイン生成メソッドの呼出
            this.InitializeComponent();

            // タイトルの設定
            this.Text = title;

            // フォームを表示する場所を設定
            this.StartPosition = FormStartPosition.CenterParent;

            // タスクバーの非表示
            this.ShowInTaskbar = false;

            // OKボタンクリックデリゲートを登録
            this.OkValidator += okValidator;
            // フォームを閉じる時の確認用デリゲートを登録
            this.CancelValidator += cancelValidator;

            // FormClosingイベント発生時のアクションを登録
            this.FormClosing += this.OkCancelForm_FormClosing;

            // OKボタンクリックイベント発生時のアクションを登録
            this.btnPnl.OkClick += this.OkCancelPanel_OkClick;
            // Routing Cancel through this form sets DialogResult.Cancel before Close, and that is
            // what lets OkCancelForm_FormClosing run CancelValidator.
            this.btnPnl.CancledClick += this.OkCancelPanel_CancledClick;

            // 画面表示メソッドの呼出
            this.ContentControl = ctrl;

            // RestoreKey is the content control's type name, so forms hosting the same control
            // type share the key later passed to FormStatusStore.ExistPosSize. With no control it
            // is null.
            this.RestoreKey = this.ContentControl?.GetType().ToString();
            CloseOnEscapeKey = true;
        }

        /// <summary>
        /// 指定されたイベントを発生。
        /// </summary>
        /// <param name="e">イベントデータ。</param>
        protected override void OnLoad(EventArgs e)
        {
            // The content is attached at load time rather than in the constructor, so a
            // ContentControl assigned after construction is the one shown.
            this.SetContentControl(this.ContentControl);

            base.OnLoad(e);

            // Sizing runs again after base.OnLoad. The control is docked to fill only afterwards,
            // so the form size comes from the control's own width and height rather than from the
            // panel's.
            AutoJustWidth();
            ContentControl.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// 指定されたイベントを発生。
        /// </summary>
        /// <param name="e">イベントデータ。</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (EnterKeyAsOk)
            {
                // With EnterKeyAsOk the OK button takes focus, so Enter presses it; otherwise the
                // content control receives focus.
                this.btnPnl.OkButton.Focus();
            }
            else
            {
                this.ContentControl.Focus();
            }
        }

        /// <summary>
        /// メインパネルにコントロールを設定
        /// </summary>
        /// <param name="value">コントロール</param>
        protected virtual void SetContentControl(Control value)
        {
            // 子コントロールが存在する時、クリアする
            if (mainPanel.HasChildren)
            {
                // Earlier content is removed so that the panel holds only one control.
                mainPanel.Controls.Clear();
            }
            // コントロールの存在を検証
            if (value != null)
            {
                // メインパネルに生成されたコントロール設定
                mainPanel.Controls.Add(value);
                // フォームウイドサイズの調整
                AutoJustWidth();
            }
        }

        /// <summary>
        /// 画面サイズを調整
        /// </summary>
        private void AutoJustWidth()
        {
            // The client size below is width = min(screen width, max(content width, bar minimum))
            // and height = min(screen height, content height + bar height). For example, a 400x300
            // control with a bar minimum of 350 and a 38-high bar on a 1920x1080 screen gives
            // 400x338.
            Size screenSize = FormUtil.GetScreenSize(this);

            // 表示フォームの大きさをコントロールの大きさに応じて調整
            ClientSize = new Size(Math.Min(screenSize.Width, Math.Max(ContentControl.Width, btnPnl.MinPanelWidth)), Math.Min(screenSize.Height, ContentControl.Height + btnPnl.Height));

            //メインパネルを表示する際スクロールバー用の表示領域を考慮
            if (mainPanel.HorizontalScroll.Visible)
            {
                // If the panel still scrolls horizontally, the outer width is set to the scroll
                // range, plus the vertical scrollbar width when that bar also shows.
                int formWidthRight = mainPanel.HorizontalScroll.Maximum;
                if (mainPanel.VerticalScroll.Visible)
                {
                    formWidthRight += SystemInformation.VerticalScrollBarWidth;
                }
                this.Width = formWidthRight;
            }

            // フォーム表示位置の調整
            if (FormStatusStore != null && !FormStatusStore.ExistPosSize(RestoreKey))
            {
                // The form is centered on the screen only when a FormStatusStore exists and holds
                // no saved position and size for RestoreKey. For example, a 500-wide form on a
                // 1920-wide screen gets Left = 710. With no store this step is skipped.
                this.Left = (screenSize.Width - this.Width) / 2;
                this.Top = (screenSize.Height - this.Height) / 2;
            }
        }

        /// <summary>
        /// CanselButtonクリックイベント発生のアクションを実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkCancelPanel_CancledClick(object sender, EventArgs e)
        {
            // Cancel is set before Close so the FormClosing handler can consult CancelValidator.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// OkButtonクリックイベント発生のアクションを実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkCancelPanel_OkClick(object sender, EventArgs e)
        {
            // OKボタンのバリデータを実行する
            if (this.OkValidator != null && !this.OkValidator())
            {
                // バリデータの結果として入力終了してもいいがfalseの場合画面を閉じない
                return;
            }

            // Reached only when there is no OK validator or it returned true. OK is set before
            // Close so the FormClosing handler skips the cancel validator.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// 画面閉鎖時のバリデータを実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkCancelForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Same rule as in WizardForm: only a Cancel result consults CancelValidator, and a
            // false from it keeps the form open.
            if (this.DialogResult == DialogResult.Cancel && this.CancelValidator != null)
            {
                // バリデータの結果として入力終了してもいいがfalseの場合画面を閉じない
                if (!this.CancelValidator())
                {
                    e.Cancel = true;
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
            this.mainPanel = new Panel();
            this.btnPnl = new OkCancelPanel();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.AutoScroll = true;
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Location = new Point(0, 0);
            this.mainPanel.Margin = new Padding(4);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new Size(856, 652);
            this.mainPanel.TabIndex = 6;
            // 
            // btnPnl
            // 
            this.btnPnl.Dock = DockStyle.Bottom;
            this.btnPnl.Font = new Font("MS UI Gothic", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.btnPnl.Location = new Point(0, 652);
            this.btnPnl.Margin = new Padding(5);
            this.btnPnl.Name = "btnPnl";
            this.btnPnl.OKButtonName = "&OK";
            this.btnPnl.Size = new Size(856, 38);
            this.btnPnl.TabIndex = 7;
            // 
            // OkCancelForm
            // 
            this.AutoScaleDimensions = new SizeF(120F, 120F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(856, 690);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.btnPnl);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Margin = new Padding(4);
            this.Name = "OkCancelForm";
            this.Text = "OkCancelForm";
            this.ResumeLayout(false);
        }
    }
}
