/*
 * Shows a long, read-only, scrollable message under a title line, with an OK/Cancel panel at the
 * bottom, and reports the user's choice through DialogResult. The constructor fills in the title
 * and text and hooks the panel's two click events, each of which sets DialogResult and closes the
 * form. Title, Msg and OKButtonName pass straight through to the child controls, so they can also
 * be changed after construction.
 */
namespace Melmevan.Forms
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  /// <summary>
  /// 長文確認フォーム
  /// </summary>
  public class ConfirmLargeTextForm : FormEx
  {
    #region コンポーネント デザイナ変数
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label lblTitle;
    private TextBoxEx txtMsg;
    private OkCancelPanel pnlBtn;
    #endregion

    #region プロパティ

    /// <summary>
    /// Reads and writes the label docked at the top; the constructor replaces its designer text.
    /// </summary>
    public string Title
    {
      get
      {
        return this.lblTitle.Text;
      }
      set
      {
        this.lblTitle.Text = value;
      }
    }

    /// <summary>
    /// 質問メッセージ
    /// </summary>
    public string Msg
    {
      get
      {
        return this.txtMsg.Text;
      }
      set
      {
        // 指示書メッセージ改行コード変換処理
        this.txtMsg.Text = Util.CorrectNewLine(value);
      }
    }

    /// <summary>
    /// OKボタン名称
    /// </summary>
    public string OKButtonName
    {
      get
      {
        return this.pnlBtn.OKButtonName;
      }
      set
      {
        this.pnlBtn.OKButtonName = value;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SelectionLength
    {
      get
      {
        return txtMsg.SelectionLength;
      }
      set
      {
        txtMsg.SelectionLength = value;
      }
    }

    #endregion

    #region メソッド

    /// <summary>
    /// Passes empty strings, so the designer placeholder title is cleared.
    /// </summary>
    public ConfirmLargeTextForm() : this("", "")   
    {
    }

    /// <summary>    
    /// 新しいインスタンスを初期化します。    
    /// </summary>    
    /// <param name="title">タイトル</param>    
    /// <param name="msg">プロンプトメッセージ</param>
    public ConfirmLargeTextForm(string title, string msg)
    {
      // この呼び出しはデザイナ @...@...
      this.InitializeComponent();

      //複数行の際変更する場合は別途帰る
      this.txtMsg.AcceptsReturn = true;
      // With these set, Enter and Tab stay in the text box instead of pressing the form's accept
      // button or moving focus.
      this.txtMsg.AcceptsTab = true;

      // Runs after InitializeComponent because both setters write into controls that it creates.
      this.Title = title;
      this.Msg = msg;

      this.pnlBtn.CancledClick += new EventHandler(this.OkCancelPanel1_CancledClick);
      this.pnlBtn.OkClick += new EventHandler(this.OkCancelPanel1_OkClick);
    }

    #endregion

    #region イベント関連

    private void OkCancelPanel1_CancledClick(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// DialogResult is set before Close so that ShowDialog returns OK; the cancel handler does the
    /// same with Cancel.
    /// </summary>
    private void OkCancelPanel1_OkClick(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    #endregion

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
      this.lblTitle = new System.Windows.Forms.Label();
      this.txtMsg = new TextBoxEx();
      this.pnlBtn = new OkCancelPanel();
      this.SuspendLayout();
      // 
      // lblTitle
      // 
      this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
      this.lblTitle.Location = new System.Drawing.Point(0, 0);
      this.lblTitle.Name = "lblTitle";
      this.lblTitle.Size = new System.Drawing.Size(750, 31);
      this.lblTitle.TabIndex = 0;
      this.lblTitle.Text = "タイトル";
      this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtMsg
      // 
      this.txtMsg.AutoImeOn = true;
      this.txtMsg.BackColor = System.Drawing.Color.White;
      this.txtMsg.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtMsg.Location = new System.Drawing.Point(0, 31);
      this.txtMsg.Multiline = true;
      this.txtMsg.Name = "txtMsg";
      this.txtMsg.ReadOnly = true;
      this.txtMsg.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.txtMsg.SelectAllOnEnter = true;
      this.txtMsg.Size = new System.Drawing.Size(750, 651);
      this.txtMsg.TabIndex = 3;
      // 
      // pnlBtn
      // 
      this.pnlBtn.CancelButtonEnabled = true;
      this.pnlBtn.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnlBtn.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.pnlBtn.Location = new System.Drawing.Point(0, 682);
      this.pnlBtn.Margin = new System.Windows.Forms.Padding(5);
      this.pnlBtn.Name = "pnlBtn";
      this.pnlBtn.OKButtonEnabled = true;
      this.pnlBtn.OKButtonName = "&OK";
      this.pnlBtn.Size = new System.Drawing.Size(750, 34);
      this.pnlBtn.TabIndex = 4;
      // 
      // ConfirmLargeTextForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(750, 716);
      this.Controls.Add(this.txtMsg);
      this.Controls.Add(this.pnlBtn);
      this.Controls.Add(this.lblTitle);
      this.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.Name = "ConfirmLargeTextForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "確認";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
