using System.Windows.Forms;

namespace Melmevan.Forms
{
    partial class RoundPanel
    {
        #region 指定用プロパティ
        public string TargetName
        {
            get { return gpTargetName.Text; }
            set { gpTargetName.Text = value; }
        }

        public int DecimalPlaces
        {
            get { return txtDecimalPlaces.IntValue; }
            set { txtDecimalPlaces.IntValue = value; }
        }

        public RoundKind RoundKind
        {
            get { return cmbKind.SelectedItem; }
            set { cmbKind.SelectedItem = value; }
        }

        public int MinDecimalPlaces
        {
            get { return (int)txtDecimalPlaces.Minimum; }
            set { txtDecimalPlaces.Minimum = value; }
        }
        #endregion

        #region　データ変更時のイベント処理
        public void SetDataValueToForm(Round round)
        {
            txtDecimalPlaces.IntValue = round.DecimalPlaces + 1;
            cmbKind.SelectedItem = round.Kind;
            UpdateResult();
        }

        public void SetFormValueToData(Round round)
        {
            round.DecimalPlaces = txtDecimalPlaces.IntValue - 1;
            round.Kind = cmbKind.SelectedItem;
        }
        #endregion

        #region フォーム上の入力値から結果を計算して表示する
        private void UpdateResult()
        {
            var r = new Round(cmbKind.SelectedItem, (int)(txtDecimalPlaces.IntValue - 1), false);
            lblResult.Text = r.Calc(double.Parse(lblInput.Text)).ToString();
            lblResult2.Text = r.Calc(double.Parse(lblInput2.Text)).ToString();
        }
        #endregion

        #region コントロールのSelectedIndexChangedイベントで結果を表示する
        private void CmbKind_SelectedChanged(object sender, System.EventArgs e)
        {
            UpdateResult();
        }
        #endregion

        #region　Roundクラスにデータ変更を反映するメソッド
        public Round UpdateData(Round round)
        {
            if (round == null)
                round = new Round();
            round.DecimalPlaces = DecimalPlaces - 1;
            round.Kind = cmbKind.SelectedItem;
            return round;
        }
        #endregion

        #region　ロード時・値変更時に結果を表示する
        private void RoundPanel_Load(object sender, System.EventArgs e)
        {
            UpdateResult();
        }

        private void TxtDecimalPlaces_ValueChanged(object sender, System.EventArgs e)
        {
            UpdateResult();
        }
        #endregion
    }
}

namespace Melmevan.Forms
{
    public partial class RoundPanel : UserControl
    {
        #region フィールド
        private System.ComponentModel.IContainer components;
        private GroupBox gpTargetName;
        private RoundComboBox cmbKind;
        private Label label12;
        private Label label2;
        private Label lblResult;
        private Label lblInput;
        private Label label1;
        private Label lblResult2;
        private Label lblInput2;
        private NumTextBox txtDecimalPlaces;
        private Label label3;
        #endregion

        #region コンストラクタ
        public RoundPanel()
        {
            InitializeComponent();
            txtDecimalPlaces.Minimum = 1;
            txtDecimalPlaces.Maximum = lblInput.Text.Length - 2;
            txtDecimalPlaces.ValueChanged += TxtDecimalPlaces_ValueChanged;
            cmbKind.SelectedIndexChanged += CmbKind_SelectedChanged;
            Load += RoundPanel_Load;
        }
        #endregion

        #region メソッド
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region コンポーネントデザイナーで生成されたコード
        private void InitializeComponent()
        {
            this.gpTargetName = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblResult2 = new System.Windows.Forms.Label();
            this.lblInput2 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblResult = new System.Windows.Forms.Label();
            this.lblInput = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.txtDecimalPlaces = new Melmevan.Forms.NumTextBox();
            this.cmbKind = new Melmevan.Forms.RoundComboBox();
            this.gpTargetName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDecimalPlaces)).BeginInit();
            this.SuspendLayout();
            // 
            // gpTargetName
            // 
            this.gpTargetName.Controls.Add(this.txtDecimalPlaces);
            this.gpTargetName.Controls.Add(this.label1);
            this.gpTargetName.Controls.Add(this.lblResult2);
            this.gpTargetName.Controls.Add(this.lblInput2);
            this.gpTargetName.Controls.Add(this.label2);
            this.gpTargetName.Controls.Add(this.lblResult);
            this.gpTargetName.Controls.Add(this.lblInput);
            this.gpTargetName.Controls.Add(this.cmbKind);
            this.gpTargetName.Controls.Add(this.label3);
            this.gpTargetName.Controls.Add(this.label12);
            this.gpTargetName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpTargetName.Location = new System.Drawing.Point(3, 3);
            this.gpTargetName.Name = "gpTargetName";
            this.gpTargetName.Size = new System.Drawing.Size(234, 76);
            this.gpTargetName.TabIndex = 0;
            this.gpTargetName.TabStop = false;
            this.gpTargetName.Text = "対象名";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(98, 55);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 12);
            this.label1.TabIndex = 7;
            this.label1.Text = "=>";
            // 
            // lblResult2
            // 
            this.lblResult2.AutoSize = true;
            this.lblResult2.Location = new System.Drawing.Point(121, 55);
            this.lblResult2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblResult2.Name = "lblResult2";
            this.lblResult2.Size = new System.Drawing.Size(67, 12);
            this.lblResult2.TabIndex = 8;
            this.lblResult2.Text = "0.555555555";
            // 
            // lblInput2
            // 
            this.lblInput2.AutoSize = true;
            this.lblInput2.Location = new System.Drawing.Point(4, 55);
            this.lblInput2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInput2.Name = "lblInput2";
            this.lblInput2.Size = new System.Drawing.Size(67, 12);
            this.lblInput2.TabIndex = 6;
            this.lblInput2.Text = "0.555555555";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(98, 40);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "=>";
            // 
            // lblResult
            // 
            this.lblResult.AutoSize = true;
            this.lblResult.Location = new System.Drawing.Point(121, 40);
            this.lblResult.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(67, 12);
            this.lblResult.TabIndex = 5;
            this.lblResult.Text = "0.444444444";
            // 
            // lblInput
            // 
            this.lblInput.AutoSize = true;
            this.lblInput.Location = new System.Drawing.Point(4, 40);
            this.lblInput.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInput.Name = "lblInput";
            this.lblInput.Size = new System.Drawing.Size(67, 12);
            this.lblInput.TabIndex = 3;
            this.lblInput.Text = "0.444444444";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(98, 18);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(17, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "位";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(4, 18);
            this.label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(53, 12);
            this.label12.TabIndex = 0;
            this.label12.Text = "小数点第";
            // 
            // txtDecimalPlaces
            // 
            this.txtDecimalPlaces.DisabledText = "-";
            this.txtDecimalPlaces.EnableDisabledText = false;
            this.txtDecimalPlaces.EnableUpdown = false;
            this.txtDecimalPlaces.ForceDisaledText = false;
            this.txtDecimalPlaces.ForeColor = System.Drawing.Color.Black;
            this.txtDecimalPlaces.HistoryEnabled = false;
            this.txtDecimalPlaces.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtDecimalPlaces.Location = new System.Drawing.Point(65, 15);
            this.txtDecimalPlaces.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.txtDecimalPlaces.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtDecimalPlaces.MinusSymble = "-";
            this.txtDecimalPlaces.Name = "txtDecimalPlaces";
            this.txtDecimalPlaces.NotStandardValueColor = System.Drawing.Color.Red;
            this.txtDecimalPlaces.SelectAllOnEnter = true;
            this.txtDecimalPlaces.Size = new System.Drawing.Size(25, 19);
            this.txtDecimalPlaces.StandardValue = 0M;
            this.txtDecimalPlaces.StandardValueColor = System.Drawing.Color.Black;
            this.txtDecimalPlaces.StandardValueEnabled = false;
            this.txtDecimalPlaces.TabIndex = 1;
            this.txtDecimalPlaces.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtDecimalPlaces.ThousandsSeparator = true;
            this.txtDecimalPlaces.UpDownVisible = false;
            this.txtDecimalPlaces.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cmbKind
            // 
            this.cmbKind.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbKind.DisableText = "-";
            this.cmbKind.DisableTextEnabled = false;
            this.cmbKind.DisplayMember = "Value";
            this.cmbKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKind.Location = new System.Drawing.Point(124, 14);
            this.cmbKind.Margin = new System.Windows.Forms.Padding(0);
            this.cmbKind.Name = "cmbKind";
            this.cmbKind.SelectedIndex = 0;
            this.cmbKind.SelectedItem = Melmevan.RoundKind.None;
            this.cmbKind.Size = new System.Drawing.Size(107, 20);
            this.cmbKind.TabIndex = 2;
            this.cmbKind.ValueMember = "";
            // 
            // RoundPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.gpTargetName);
            this.Name = "RoundPanel";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(240, 82);
            this.gpTargetName.ResumeLayout(false);
            this.gpTargetName.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDecimalPlaces)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
