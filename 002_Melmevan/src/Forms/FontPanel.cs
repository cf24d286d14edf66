/*
 * A user control for picking a font, made of a family combo, a size box, a color button and a
 * style panel. A change in any of the four child controls is funneled into a single DrawOptChanged
 * event. While SelectedFontAttrib is being set, the _suspendEvent flag silences that event, so
 * loading values from data does not look like a user edit. SetDataValueToForm and
 * SetFormValueToData copy the FontAttrib of a TextDrawOption into and out of the controls, and
 * Col2LeftPadding and SizeLeft re-lay out the row in code.
 */
namespace Melmevan.Forms
{
  using Melmevan;
  using Melmevan.Draw2d;
  
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  public class FontPanel : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// True only inside the SelectedFontAttrib setter; FireDrawOptChanged returns early while it is
    /// set.
    /// </summary>
    private bool _suspendEvent = false;

    #region コンポーネント デザイナ変数
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #endregion

    private Label lblFont;
    private FontFamilyComboBox cmbFont;
    private NumTextBox txtSize;
    private PickupColorButton btnColor;
    private FontStylePanel pnlFontStyle;

    #region イベント関連

		/// <summary>
		/// [描画オプション]を変更した
		/// </summary>
		public event System.EventHandler DrawOptChanged;

		#endregion

		#region プロパティ

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public FontAttrib SelectedFontAttrib
    {
      get
      {
        // Builds a new FontAttrib from the controls on every read, so changing the returned object
        // does not touch the panel.
        return new FontAttrib()
        {
          FontFamily=this.cmbFont.SelectedFontFamily,
          DisplaySize = this.txtSize.IntValue,
          Color = this.btnColor.SelectedColor,
          Style = this.pnlFontStyle.FontStyle,
        };
      }
      set
      {
        // Each child setter below may raise its change event; with the flag set, those events
        // reach FireDrawOptChanged and are dropped.
        this._suspendEvent = true;

        this.cmbFont.SelectedFontFamily = value.FontFamily;
        this.txtSize.FloatValue = value.DisplaySize;
        this.btnColor.SelectedColor = value.Color;
        this.pnlFontStyle.FontStyle = value.Style;
        
        this._suspendEvent = false;
      }
    }

    public int Col2LeftPadding
    {
      get
      {
        return cmbFont.Left - lblFont.Right;
      }
      set
      {
        // Example: lblFont spans -1 to 37, so a value of 5 puts the combo at 42. On the 177-wide
        // panel with padding 3, the combo then becomes 177 - 42 - 3 = 132 wide.
        cmbFont.Left = lblFont.Right + value;
        cmbFont.Width = Width - cmbFont.Left - Padding.Right;
      }
    }

    public int SizeLeft
    {
      get
      {
        return this.txtSize.Left;
      }
      set
      {
        this.txtSize.Left = value;

        // The color button and style panel follow the size box, each offset by its own left
        // margin, so moving the size box keeps the row packed.
        this.btnColor.Left = this.txtSize.Right + this.btnColor.Margin.Left;
        this.pnlFontStyle.Left = this.btnColor.Right + this.pnlFontStyle.Margin.Left;
      }
    }

    #endregion

    #region メソッド

    public FontPanel()
    {
      // この呼び出しはデザイナ @...@...
      InitializeComponent();

      this.cmbFont.BackColor = Color.White;
      this.cmbFont.SelectedIndexChanged += new EventHandler(this.CmbFont_SelectedIndexChanged);
      this.txtSize.ValueChanged += new EventHandler(TxtSize_ValueChanged);
      this.btnColor.ColorSelected += new EventHandler(BtnColor_ColorSelected);
      this.pnlFontStyle.SelectedChanged += new EventHandler<FontStyle>(PnlFontStyle_SelectedChanged);
    }

    private void BtnColor_ColorSelected(object sender, EventArgs e)
    {
      this.FireDrawOptChanged();
    }

    private void PnlFontStyle_SelectedChanged(object sender, FontStyle e)
    {
      this.FireDrawOptChanged();
    }

    private void TxtSize_ValueChanged(object sender, EventArgs e)
    {
      this.FireDrawOptChanged();
    }

    private void CmbFont_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.FireDrawOptChanged();
    }

    public void SetFormValueToData(TextDrawOption drawOpt)
		{
			// [フォント] 
			drawOpt.FontAttrib = this.SelectedFontAttrib;        
		}

		public void SetDataValueToForm(TextDrawOption value)
		{
			// [フォント] 
			this.SelectedFontAttrib = value.FontAttrib;
		}

    #endregion

    /// <summary>
    /// Does nothing while values are being loaded or when no handler is attached.
    /// </summary>
    protected void FireDrawOptChanged()
    {
      if (_suspendEvent)
      {
        return;
      }
      if (this.DrawOptChanged != null)
      {
        this.DrawOptChanged(this, EventArgs.Empty);
      }
    }

    #region Windows フォーム デザイナで生成されたコード
    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.lblFont = new System.Windows.Forms.Label();
      this.cmbFont = new FontFamilyComboBox();
      this.txtSize = new NumTextBox();
      this.btnColor = new PickupColorButton();
      this.pnlFontStyle = new FontStylePanel();
      ((System.ComponentModel.ISupportInitialize)(this.txtSize)).BeginInit();
      this.SuspendLayout();
      // 
      // lblFont
      // 
      this.lblFont.AutoSize = true;
      this.lblFont.Location = new System.Drawing.Point(-1, 3);
      this.lblFont.Name = "lblFont";
      this.lblFont.Size = new System.Drawing.Size(38, 12);
      this.lblFont.TabIndex = 0;
      this.lblFont.Text = "フォント";
      // 
      // cmbFont
      // 
      this.cmbFont.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cmbFont.BackColor = System.Drawing.Color.White;
      this.cmbFont.ChooseType = SelectChooseType.ChooseType.Mouse;
      this.cmbFont.Location = new System.Drawing.Point(38, 0);
      this.cmbFont.Name = "cmbFont";
      this.cmbFont.SelectedFontFamily = null;
      this.cmbFont.SelectedIndex = -1;
      this.cmbFont.Size = new System.Drawing.Size(139, 20);
      this.cmbFont.TabIndex = 1;
      // 
      // txtSize
      // 
      this.txtSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.txtSize.DisabledText = "-";
      this.txtSize.EnableDisabledText = false;
      this.txtSize.EnableUpdown = false;
      this.txtSize.ForceDisaledText = false;
      this.txtSize.HistoryEnabled = false;
      this.txtSize.ImeMode = System.Windows.Forms.ImeMode.Disable;
      this.txtSize.Location = new System.Drawing.Point(38, 24);
      this.txtSize.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
      this.txtSize.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
      this.txtSize.MinusSymble = "-";
      this.txtSize.Name = "txtSize";
      this.txtSize.NotStandardValueColor = System.Drawing.Color.Red;
      this.txtSize.SelectAllOnEnter = true;
      this.txtSize.Size = new System.Drawing.Size(23, 19);
      this.txtSize.StandardValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.txtSize.StandardValueColor = System.Drawing.Color.Black;
      this.txtSize.StandardValueEnabled = false;
      this.txtSize.TabIndex = 2;
      this.txtSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.txtSize.ThousandsSeparator = true;
      this.txtSize.UpDownVisible = false;
      this.txtSize.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
      // 
      // btnColor
      // 
      this.btnColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnColor.BackColor = System.Drawing.Color.Black;
      this.btnColor.Location = new System.Drawing.Point(67, 22);
      this.btnColor.Name = "btnColor";
      this.btnColor.SelectedColor = System.Drawing.Color.Black;
      this.btnColor.Size = new System.Drawing.Size(23, 23);
      this.btnColor.TabIndex = 3;
      this.btnColor.UseVisualStyleBackColor = false;
      // 
      // pnlFontStyle
      // 
      this.pnlFontStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlFontStyle.AutoSize = true;
      this.pnlFontStyle.CheckedBackColor = System.Drawing.Color.Empty;
      this.pnlFontStyle.FontStyle = System.Drawing.FontStyle.Regular;
      this.pnlFontStyle.Location = new System.Drawing.Point(89, 21);
      this.pnlFontStyle.Name = "pnlFontStyle";
      this.pnlFontStyle.Size = new System.Drawing.Size(88, 25);
      this.pnlFontStyle.TabIndex = 4;
      // 
      // FontPanel
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.pnlFontStyle);
      this.Controls.Add(this.txtSize);
      this.Controls.Add(this.btnColor);
      this.Controls.Add(this.cmbFont);
      this.Controls.Add(this.lblFont);
      this.Name = "FontPanel";
      this.Padding = new System.Windows.Forms.Padding(3);
      this.Size = new System.Drawing.Size(177, 50);
      ((System.ComponentModel.ISupportInitialize)(this.txtSize)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
   }
}
