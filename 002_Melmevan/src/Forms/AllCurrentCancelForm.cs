/*
 * A modal confirmation dialog with three choices: each button sets its own DialogResult and closes
 * the form, so the caller reads the choice from ShowDialog's return value. The constructor stores
 * the control under confirmation, which sets both the help topic (HelpId) and RestoreKey. The
 * question icon is loaded when the form loads, and Escape closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public class AllCurrentCancelForm : FormEx
    {
        /// <summary>
        /// 全部ボタンの表示名
        /// </summary>
        public string AllButtonName { get { return btnAll.Text; } set { btnAll.Text = value; } }
        /// <summary>
        /// 現在ボタンの表示名
        /// </summary>
        public string CurrentButtonName { get { return btnCurrent.Text; } set { btnCurrent.Text = value; } }
        /// <summary>
        /// キャンセルボタンの表示名
        /// </summary>
        public string CancelButtonName { get { return btnCancel.Text; } set { btnCancel.Text = value; } }
        /// <summary>
        /// The message label auto-sizes, so long text widens it inside the scrollable white panel
        /// rather than being cut off.
        /// </summary>
        public string Msg { get { return lblMsg.Text; } set { lblMsg.Text = value; } }
        /// <summary>
        /// The help topic follows the control under confirmation; without one, GetHelpId gives -1.
        /// </summary>
        public override int HelpId { get { return AbstractHelper.GetHelpId(ContentControl); } }
        protected Func<bool> AllValidator;
        protected Func<bool> CurrentValidator;
        protected Func<bool> CancelValidator;
        protected Control ContentControl { get; set; }

        private IContainer components;
        private Panel mainPanel;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button btnCancel;
        private Button btnCurrent;
        private Button btnAll;
        private Label lblMsg;
        private PictureBox ptBox;

        public bool EnterKeyAsOk { get; set; } = true;

        public AllCurrentCancelForm()
            : this("確認", null)
        { }

        /// <summary>指定したコントロールの状態を確認するダイアログを生成する</summary>
        /// <param name="title">ダイアログのタイトル</param>
        /// <param name="ctrl">ヘルプ表示のために確認対象のコントロール</param>
        public AllCurrentCancelForm(string title, Control ctrl)
        {
            InitializeComponent();
            this.Text = title;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            ContentControl = ctrl;
            // RestoreKey is the full type name of the confirmed control, so dialogs for controls
            // of the same type share one key; with a null control the null-conditional makes it
            // null.
            RestoreKey = ContentControl?.GetType().ToString();
            CloseOnEscapeKey = true;

            btnAll.Click += btnAll_Click;
            btnCurrent.Click += btnCurrent_Click;
            btnCancel.Click += btnCancel_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The icon is drawn from the system question icon at load time and not in the designer
            // code.
            ptBox.Image = SystemIcons.Question.ToBitmap();
        }

        void btnAll_Click(object sender, EventArgs e)
        {
            // "All" maps to OK and "Current" to Yes, so callers must tell these two results apart;
            // closing any other way leaves the form's default result.
            DialogResult = DialogResult.OK;
            Close();
        }

        void btnCurrent_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            Close();
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal, before the base form
            // releases its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainPanel = new Panel();
            this.ptBox = new PictureBox();
            this.lblMsg = new Label();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.btnCancel = new Button();
            this.btnCurrent = new Button();
            this.btnAll = new Button();
            this.mainPanel.SuspendLayout();
            ((ISupportInitialize)this.ptBox).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.AutoScroll = true;
            this.mainPanel.BackColor = Color.White;
            this.mainPanel.Controls.Add(this.ptBox);
            this.mainPanel.Controls.Add(this.lblMsg);
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Location = new Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new Size(385, 155);
            this.mainPanel.TabIndex = 6;
            // 
            // ptBox
            // 
            this.ptBox.Anchor = AnchorStyles.None;
            this.ptBox.Location = new Point(36, 32);
            this.ptBox.Name = "ptBox";
            this.ptBox.Size = new Size(47, 47);
            this.ptBox.TabIndex = 1;
            this.ptBox.TabStop = false;
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.Font = new Font("MS UI Gothic", 9.5F);
            this.lblMsg.Location = new Point(89, 40);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new Size(39, 13);
            this.lblMsg.TabIndex = 0;
            this.lblMsg.Text = "label1";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.flowLayoutPanel1.Controls.Add(this.btnCancel);
            this.flowLayoutPanel1.Controls.Add(this.btnCurrent);
            this.flowLayoutPanel1.Controls.Add(this.btnAll);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new Point(-32, 108);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new Padding(0, 5, 0, 0);
            this.flowLayoutPanel1.Size = new Size(417, 47);
            this.flowLayoutPanel1.TabIndex = 7;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Right;
            this.btnCancel.Font = new Font("MS UI Gothic", 9.5F);
            this.btnCancel.Location = new Point(309, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(105, 30);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "キャンセル(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnCurrent
            // 
            this.btnCurrent.Anchor = AnchorStyles.Right;
            this.btnCurrent.AutoSize = true;
            this.btnCurrent.Font = new Font("MS UI Gothic", 9.5F);
            this.btnCurrent.Location = new Point(198, 8);
            this.btnCurrent.MinimumSize = new Size(105, 30);
            this.btnCurrent.Name = "btnCurrent";
            this.btnCurrent.Size = new Size(105, 30);
            this.btnCurrent.TabIndex = 2;
            this.btnCurrent.Text = "<現在>(&O)";
            this.btnCurrent.UseVisualStyleBackColor = true;
            // 
            // btnAll
            // 
            this.btnAll.Anchor = AnchorStyles.None;
            this.btnAll.Font = new Font("MS UI Gothic", 9.5F);
            this.btnAll.Location = new Point(87, 8);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new Size(105, 30);
            this.btnAll.TabIndex = 1;
            this.btnAll.Text = "全て(&A)";
            this.btnAll.UseVisualStyleBackColor = true;
            // 
            // AllCurrentCancelForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(385, 155);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.mainPanel);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "AllCurrentCancelForm";
            this.Text = "確認";
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            ((ISupportInitialize)this.ptBox).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
