namespace Melmevan.Forms
{
    partial class LineTextDrawOptionGridPanel
    {
        /// <summary>
        /// 必要なデザイナー変数です。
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

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgvItem = new Melmevan.Forms.DataGridViewEx();
            this.ColName = new Melmevan.Forms.DataGridViewTextBoxExColumn();
            this.ColLineStyle = new Melmevan.Forms.DataGridViewLineStyleComboBoxColumn();
            this.ColLineWidth = new Melmevan.Forms.DataGridViewNumTextBoxColumn();
            this.ColLineColor = new Melmevan.Forms.DataGridViewColorColumn();
            this.ColFont = new Melmevan.Forms.DataGridViewFontColumn();
            this.ColFontSize = new Melmevan.Forms.DataGridViewNumTextBoxColumn();
            this.lblTitle = new Melmevan.Forms.LabelEx();
            ((System.ComponentModel.ISupportInitialize)(this.dgvItem)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvItem
            // 
            this.dgvItem.AllowAutoAdjustRowHeight = false;
            this.dgvItem.AllowEditOnEnter = true;
            this.dgvItem.AllowInvalidateRowOnCurrentChanged = false;
            this.dgvItem.AllowMultiCellEdited = false;
            this.dgvItem.AllowMultiColSort = false;
            this.dgvItem.AllowMultiDataCell = false;
            this.dgvItem.AllowRowCut = false;
            this.dgvItem.AllowSelectionBackgroundColor = false;
            this.dgvItem.AllowSingleClickEdit = false;
            this.dgvItem.AllowUserToAddRows = false;
            this.dgvItem.AllowUserToDeleteRows = false;
            this.dgvItem.AllowUserToResizeRows = false;
            this.dgvItem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvItem.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvItem.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColName,
            this.ColLineStyle,
            this.ColLineWidth,
            this.ColLineColor,
            this.ColFont,
            this.ColFontSize});
            this.dgvItem.EnableDisabledText = true;
            this.dgvItem.EnableShiftMouseWheel = true;
            this.dgvItem.FirstSelectCellAsBase = false;
            this.dgvItem.GetExportToExcelRows = null;
            this.dgvItem.HeaderRowHeight = 23;
            this.dgvItem.HideLastRowBottomLine = false;
            this.dgvItem.Keyword = null;
            this.dgvItem.KeywordBgColor = System.Drawing.Color.Empty;
            this.dgvItem.KeywordCaseSensitive = false;
            this.dgvItem.Location = new System.Drawing.Point(0, 15);
            this.dgvItem.Name = "dgvItem";
            this.dgvItem.RowHeadersVisible = false;
            this.dgvItem.RowNumberVisible = true;
            this.dgvItem.RowTemplate.Height = 21;
            this.dgvItem.Size = new System.Drawing.Size(669, 90);
            this.dgvItem.StandardTab = true;
            this.dgvItem.TabIndex = 6;
            // 
            // ColName
            // 
            this.ColName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColName.HeaderText = "種　別";
            this.ColName.ImeMode = System.Windows.Forms.ImeMode.Hiragana;
            this.ColName.MinimumWidth = 100;
            this.ColName.Name = "ColName";
            this.ColName.ReadOnly = true;
            // 
            // ColLineStyle
            // 
            this.ColLineStyle.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ColLineStyle.HeaderText = "線　種";
            this.ColLineStyle.MinimumWidth = 100;
            this.ColLineStyle.Name = "ColLineStyle";
            this.ColLineStyle.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColLineStyle.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // ColLineWidth
            // 
            this.ColLineWidth.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.ColLineWidth.DecimalPlaces = 0;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ColLineWidth.DefaultCellStyle = dataGridViewCellStyle1;
            this.ColLineWidth.DisabledText = "-";
            this.ColLineWidth.HeaderText = "太　さ";
            this.ColLineWidth.MaxValue = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.ColLineWidth.MinimumWidth = 60;
            this.ColLineWidth.MinusSymble = "-";
            this.ColLineWidth.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.ColLineWidth.Name = "ColLineWidth";
            this.ColLineWidth.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColLineWidth.ShowAsBlank = null;
            this.ColLineWidth.Width = 60;
            // 
            // ColLineColor
            // 
            this.ColLineColor.HeaderText = "色";
            this.ColLineColor.MinimumWidth = 60;
            this.ColLineColor.Name = "ColLineColor";
            this.ColLineColor.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColLineColor.Width = 60;
            // 
            // ColFont
            // 
            this.ColFont.HeaderText = "フォント";
            this.ColFont.MinimumWidth = 100;
            this.ColFont.Name = "ColFont";
            this.ColFont.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // ColFontSize
            // 
            this.ColFontSize.DecimalPlaces = 0;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ColFontSize.DefaultCellStyle = dataGridViewCellStyle2;
            this.ColFontSize.DisabledText = "-";
            this.ColFontSize.HeaderText = "サイズ";
            this.ColFontSize.MaxValue = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.ColFontSize.MinimumWidth = 30;
            this.ColFontSize.MinusSymble = "-";
            this.ColFontSize.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.ColFontSize.Name = "ColFontSize";
            this.ColFontSize.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColFontSize.ShowAsBlank = null;
            this.ColFontSize.Width = 30;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(40, 12);
            this.lblTitle.TabIndex = 7;
            this.lblTitle.Text = "タイトル";
            // 
            // LineTextDrawOptionGridPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.dgvItem);
            this.Name = "LineTextDrawOptionGridPanel";
            this.Size = new System.Drawing.Size(672, 108);
            ((System.ComponentModel.ISupportInitialize)(this.dgvItem)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DataGridViewEx dgvItem;
        private LabelEx lblTitle;
        private DataGridViewTextBoxExColumn ColName;
        private DataGridViewLineStyleComboBoxColumn ColLineStyle;
        private DataGridViewNumTextBoxColumn ColLineWidth;
        private DataGridViewColorColumn ColLineColor;
        private DataGridViewFontColumn ColFont;
        private DataGridViewNumTextBoxColumn ColFontSize;
    }
}
