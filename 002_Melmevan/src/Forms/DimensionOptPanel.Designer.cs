namespace Melmevan.Forms {
	partial class DimensionOptPanel {
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナーで生成されたコード

		private void InitializeComponent() {
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtArrowDegree = new Melmevan.Forms.NumTextBox();
			this.txtArrowLenGear = new Melmevan.Forms.NumTextBox();
			this.txtPointGear = new Melmevan.Forms.NumTextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.rbArrow = new System.Windows.Forms.RadioButton();
			this.rbPoint = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtTextOffsetGear = new Melmevan.Forms.NumTextBox();
			this.pnlLineDrawOpt = new Melmevan.Forms.LineDrawOptPanel();
			this.pnlTxtDrawOpt = new Melmevan.Forms.FontPanel();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtArrowDegree)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtArrowLenGear)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtPointGear)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtTextOffsetGear)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(34, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(34, 12);
			this.label2.TabIndex = 1;
			this.label2.Text = "大きさ";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(14, 135);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(59, 12);
			this.label3.TabIndex = 2;
			this.label3.Text = "線との距離";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.txtArrowDegree);
			this.groupBox1.Controls.Add(this.txtArrowLenGear);
			this.groupBox1.Controls.Add(this.txtPointGear);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.rbArrow);
			this.groupBox1.Controls.Add(this.rbPoint);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Location = new System.Drawing.Point(3, 167);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(218, 97);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "端\u3000点";
			// 
			// txtArrowDegree
			// 
			this.txtArrowDegree.DisabledText = "-";
			this.txtArrowDegree.EnableDisabledText = false;
			this.txtArrowDegree.EnableUpdown = false;
			this.txtArrowDegree.ForceDisaledText = false;
			this.txtArrowDegree.HistoryEnabled = false;
			this.txtArrowDegree.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtArrowDegree.Location = new System.Drawing.Point(169, 62);
			this.txtArrowDegree.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
			this.txtArrowDegree.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
			this.txtArrowDegree.MinusSymble = "-";
			this.txtArrowDegree.Name = "txtArrowDegree";
			this.txtArrowDegree.NotStandardValueColor = System.Drawing.Color.Red;
			this.txtArrowDegree.SelectAllOnEnter = true;
			this.txtArrowDegree.Size = new System.Drawing.Size(23, 19);
			this.txtArrowDegree.StandardValue = new decimal(new int[] { 0, 0, 0, 0 });
			this.txtArrowDegree.StandardValueColor = System.Drawing.Color.Black;
			this.txtArrowDegree.StandardValueEnabled = false;
			this.txtArrowDegree.TabIndex = 5;
			this.txtArrowDegree.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtArrowDegree.ThousandsSeparator = true;
			this.txtArrowDegree.UpDownVisible = false;
			this.txtArrowDegree.Value = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// txtArrowLenGear
			// 
			this.txtArrowLenGear.DisabledText = "-";
			this.txtArrowLenGear.EnableDisabledText = false;
			this.txtArrowLenGear.EnableUpdown = false;
			this.txtArrowLenGear.ForceDisaledText = false;
			this.txtArrowLenGear.HistoryEnabled = false;
			this.txtArrowLenGear.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtArrowLenGear.Location = new System.Drawing.Point(169, 37);
			this.txtArrowLenGear.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
			this.txtArrowLenGear.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
			this.txtArrowLenGear.MinusSymble = "-";
			this.txtArrowLenGear.Name = "txtArrowLenGear";
			this.txtArrowLenGear.NotStandardValueColor = System.Drawing.Color.Red;
			this.txtArrowLenGear.SelectAllOnEnter = true;
			this.txtArrowLenGear.Size = new System.Drawing.Size(23, 19);
			this.txtArrowLenGear.StandardValue = new decimal(new int[] { 0, 0, 0, 0 });
			this.txtArrowLenGear.StandardValueColor = System.Drawing.Color.Black;
			this.txtArrowLenGear.StandardValueEnabled = false;
			this.txtArrowLenGear.TabIndex = 5;
			this.txtArrowLenGear.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtArrowLenGear.ThousandsSeparator = true;
			this.txtArrowLenGear.UpDownVisible = false;
			this.txtArrowLenGear.Value = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// txtPointGear
			// 
			this.txtPointGear.DisabledText = "-";
			this.txtPointGear.EnableDisabledText = false;
			this.txtPointGear.EnableUpdown = false;
			this.txtPointGear.ForceDisaledText = false;
			this.txtPointGear.HistoryEnabled = false;
			this.txtPointGear.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtPointGear.Location = new System.Drawing.Point(75, 37);
			this.txtPointGear.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
			this.txtPointGear.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
			this.txtPointGear.MinusSymble = "-";
			this.txtPointGear.Name = "txtPointGear";
			this.txtPointGear.NotStandardValueColor = System.Drawing.Color.Red;
			this.txtPointGear.SelectAllOnEnter = true;
			this.txtPointGear.Size = new System.Drawing.Size(23, 19);
			this.txtPointGear.StandardValue = new decimal(new int[] { 0, 0, 0, 0 });
			this.txtPointGear.StandardValueColor = System.Drawing.Color.Black;
			this.txtPointGear.StandardValueEnabled = false;
			this.txtPointGear.TabIndex = 5;
			this.txtPointGear.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtPointGear.ThousandsSeparator = true;
			this.txtPointGear.UpDownVisible = false;
			this.txtPointGear.Value = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(198, 65);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(17, 12);
			this.label5.TabIndex = 8;
			this.label5.Text = "度";
			// 
			// rbArrow
			// 
			this.rbArrow.AutoSize = true;
			this.rbArrow.Location = new System.Drawing.Point(112, 18);
			this.rbArrow.Name = "rbArrow";
			this.rbArrow.Size = new System.Drawing.Size(55, 16);
			this.rbArrow.TabIndex = 3;
			this.rbArrow.TabStop = true;
			this.rbArrow.Text = "矢\u3000印";
			this.rbArrow.UseVisualStyleBackColor = true;
			// 
			// rbPoint
			// 
			this.rbPoint.AutoSize = true;
			this.rbPoint.Checked = true;
			this.rbPoint.Location = new System.Drawing.Point(6, 18);
			this.rbPoint.Name = "rbPoint";
			this.rbPoint.Size = new System.Drawing.Size(55, 16);
			this.rbPoint.TabIndex = 0;
			this.rbPoint.TabStop = true;
			this.rbPoint.Text = "丸\u3000点";
			this.rbPoint.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(126, 65);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(37, 12);
			this.label1.TabIndex = 6;
			this.label1.Text = "角\u3000度";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(128, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(33, 12);
			this.label4.TabIndex = 4;
			this.label4.Text = "長\u3000さ";
			// 
			// txtTextOffsetGear
			// 
			this.txtTextOffsetGear.DisabledText = "-";
			this.txtTextOffsetGear.EnableDisabledText = false;
			this.txtTextOffsetGear.EnableUpdown = false;
			this.txtTextOffsetGear.ForceDisaledText = false;
			this.txtTextOffsetGear.HistoryEnabled = false;
			this.txtTextOffsetGear.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtTextOffsetGear.Location = new System.Drawing.Point(79, 133);
			this.txtTextOffsetGear.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
			this.txtTextOffsetGear.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
			this.txtTextOffsetGear.MinusSymble = "-";
			this.txtTextOffsetGear.Name = "txtTextOffsetGear";
			this.txtTextOffsetGear.NotStandardValueColor = System.Drawing.Color.Red;
			this.txtTextOffsetGear.SelectAllOnEnter = true;
			this.txtTextOffsetGear.Size = new System.Drawing.Size(23, 19);
			this.txtTextOffsetGear.StandardValue = new decimal(new int[] { 0, 0, 0, 0 });
			this.txtTextOffsetGear.StandardValueColor = System.Drawing.Color.Black;
			this.txtTextOffsetGear.StandardValueEnabled = false;
			this.txtTextOffsetGear.TabIndex = 5;
			this.txtTextOffsetGear.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtTextOffsetGear.ThousandsSeparator = true;
			this.txtTextOffsetGear.UpDownVisible = false;
			this.txtTextOffsetGear.Value = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// pnlLineDrawOpt
			// 
			this.pnlLineDrawOpt.Col2LeftPadding = 30;
			this.pnlLineDrawOpt.ColorVisible = true;
			this.pnlLineDrawOpt.GroupBoxVisible = true;
			this.pnlLineDrawOpt.Location = new System.Drawing.Point(3, 3);
			this.pnlLineDrawOpt.Name = "pnlLineDrawOpt";
			this.pnlLineDrawOpt.Padding = new System.Windows.Forms.Padding(3);
			this.pnlLineDrawOpt.Size = new System.Drawing.Size(218, 74);
			this.pnlLineDrawOpt.TabIndex = 0;
			this.pnlLineDrawOpt.Text = "線";
			// 
			// pnlTxtDrawOpt
			// 
			this.pnlTxtDrawOpt.Col2LeftPadding = 25;
			this.pnlTxtDrawOpt.Location = new System.Drawing.Point(16, 83);
			this.pnlTxtDrawOpt.Name = "pnlTxtDrawOpt";
			this.pnlTxtDrawOpt.Padding = new System.Windows.Forms.Padding(3);
			this.pnlTxtDrawOpt.Size = new System.Drawing.Size(202, 78);
			this.pnlTxtDrawOpt.TabIndex = 6;
			// 
			// DimensionOptPanel
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.txtTextOffsetGear);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.pnlLineDrawOpt);
			this.Controls.Add(this.pnlTxtDrawOpt);
			this.Name = "DimensionOptPanel";
			this.Size = new System.Drawing.Size(230, 272);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtArrowDegree)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtArrowLenGear)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtPointGear)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtTextOffsetGear)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private LineDrawOptPanel pnlLineDrawOpt;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbPoint;
		private System.Windows.Forms.RadioButton rbArrow;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private NumTextBox txtTextOffsetGear;
		private NumTextBox txtArrowDegree;
		private NumTextBox txtArrowLenGear;
		private NumTextBox txtPointGear;
		private FontPanel pnlTxtDrawOpt;
	}
}
