/*
 * Combines a line option panel above a fill option panel and presents them as one editor for a
 * SurfaceDrawOption. Both children's DrawOptChanged events, and the line panel's color dialog
 * showing and closed events, are raised again from this control with itself as sender. They go
 * through virtual On... handlers that subclasses can override. SetDataValueToForm pushes an option
 * into both children with _suspendEvent set, so the change events the children raise while loading
 * are not forwarded; SetFormValueToData reads the values back. AttachFillOptionPanelEvents and
 * DettachFillOptionPanelEvents wire the same handlers to a FillOptionPanel.
 */
namespace Melmevan.Forms
{
  using System;
  using System.ComponentModel;
  using System.Xml.Serialization;
  using System.Drawing;
  using System.Windows.Forms;

  using Melmevan.Draw2d;

  public class SurfaceDrawOptPanel : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Protected so that subclasses can also silence DrawOptChanged. It is checked only in
    /// FireDawOptChanged, so the color dialog events still pass while it is set.
    /// </summary>
    protected bool _suspendEvent = false;

    #region コンポーネント デザイナ変数
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel panel1;
    private LineDrawOptPanel pnlLineDrawOpt;
    private System.Windows.Forms.Panel panel2;
    private SurfaceFillDrawOptPanel pnlFillOpt;
    #endregion

    #region イベント関連

    public event System.EventHandler DrawOptChanged;

    public event System.EventHandler ColorDialogShowing;

    public event System.EventHandler ColorDialogClosed;

    #endregion

    #region プロパティ

    public string LineOptText
    {
      get
      {
        return pnlLineDrawOpt.Text;
      }
      set
      {
        pnlLineDrawOpt.Text = value;
      }
    }

    public string SurfaceOptText
    {
      get
      {
        return pnlFillOpt.Text;
      }
      set
      {
        pnlFillOpt.Text = value;
      }
    }

    #endregion

    #region メソッド

    public SurfaceDrawOptPanel()
    {
      // この呼び出しはデザイナ @...@...
      InitializeComponent();

      // Both children share one handler, so a change in either shows up as a single DrawOptChanged
      // from this panel.
      this.pnlFillOpt.DrawOptChanged += new System.EventHandler(this.OnDrawOptChanged);
      this.pnlLineDrawOpt.DrawOptChanged += new System.EventHandler(this.OnDrawOptChanged);
      this.pnlLineDrawOpt.ColorDialogClosed += new System.EventHandler(this.OnColorDialogClosed);
      this.pnlLineDrawOpt.ColorDialogShowing += new System.EventHandler(this.OnColorDialogShowing);
    }

    protected virtual void OnColorDialogClosed(object sender, System.EventArgs e)
    {
      FireColorDialogClosed(e);
    }

    protected virtual void OnColorDialogShowing(object sender, System.EventArgs e)
    {
      FireColorDialogShowing(e);
    }

    /// <summary>
    /// Passes the incoming EventArgs through unchanged but replaces the sender with this panel.
    /// </summary>
    protected void FireColorDialogClosed(System.EventArgs e)
    {
      if(this.ColorDialogClosed != null)
      {
        ColorDialogClosed(this, e);
      }
    }

    protected void FireColorDialogShowing(System.EventArgs e)
    {
      if(this.ColorDialogShowing != null)
      {
        ColorDialogShowing(this, e);
      }
    }

    protected virtual void OnDrawOptChanged(object sender, System.EventArgs e)
    {
      FireDawOptChanged();
    }

    /// <summary>
    /// Writes into the LineDrawOption object that drawOpt already holds and replaces its
    /// FillOption. Unlike SetDataValueToForm it has no null check, so drawOpt must not be null.
    /// </summary>
    public void SetFormValueToData(SurfaceDrawOption drawOpt)
    {
      this.pnlLineDrawOpt.SetFormValueToData(drawOpt.LineDrawOption);
      drawOpt.FillOption = pnlFillOpt.FillOption;
    }

    public void SetDataValueToForm(SurfaceDrawOption opt)
    {
      // A null option leaves the controls as they are.
      if(opt == null)
      {
        return;
      }

      this._suspendEvent = true;

      //描画Optionを画面に設定する
      this.pnlLineDrawOpt.SetDataValueToForm(opt.LineDrawOption);

      // [塗りつぶし] オプション設定
      pnlFillOpt.FillOption = opt.FillOption;

      this._suspendEvent = false;
    }

    protected void FireDawOptChanged()
    {
      if (_suspendEvent)
      {
        return;
      }
      if (DrawOptChanged != null)
      {
        DrawOptChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Must be given the same instance that was passed to AttachFillOptionPanelEvents. Delegates to
    /// the same method and target compare equal, so the new delegates created here remove the ones
    /// added there.
    /// </summary>
    protected virtual void DettachFillOptionPanelEvents(FillOptionPanel value)
    {
      value.OptionChanged -= new System.EventHandler(this.OnDrawOptChanged);
      value.ColorDialogClosed -= new System.EventHandler(this.OnColorDialogClosed);
      value.ColorDialogShowing -= new System.EventHandler(this.OnColorDialogShowing);
    }

    protected virtual void AttachFillOptionPanelEvents(FillOptionPanel value)
    {
      value.OptionChanged += new System.EventHandler(this.OnDrawOptChanged);
      value.ColorDialogClosed += new System.EventHandler(this.OnColorDialogClosed);
      value.ColorDialogShowing += new System.EventHandler(this.OnColorDialogShowing);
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
      this.panel1 = new System.Windows.Forms.Panel();
      this.pnlLineDrawOpt = new LineDrawOptPanel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.pnlFillOpt = new SurfaceFillDrawOptPanel();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.pnlLineDrawOpt);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point(3, 3);
      this.panel1.Margin = new System.Windows.Forms.Padding(0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(188, 75);
      this.panel1.TabIndex = 2;
      // 
      // pnlLineDrawOpt
      // 
      this.pnlLineDrawOpt.Col2LeftPadding = 5;
      this.pnlLineDrawOpt.ColorVisible = true;
      this.pnlLineDrawOpt.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlLineDrawOpt.GroupBoxVisible = true;
      this.pnlLineDrawOpt.Location = new System.Drawing.Point(0, 0);
      this.pnlLineDrawOpt.Margin = new System.Windows.Forms.Padding(0);
      this.pnlLineDrawOpt.Name = "pnlLineDrawOpt";
      this.pnlLineDrawOpt.Padding = new System.Windows.Forms.Padding(3);
      this.pnlLineDrawOpt.Size = new System.Drawing.Size(188, 67);
      this.pnlLineDrawOpt.TabIndex = 1;
      this.pnlLineDrawOpt.Text = "線";
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.pnlFillOpt);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point(3, 78);
      this.panel2.Margin = new System.Windows.Forms.Padding(0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(188, 139);
      this.panel2.TabIndex = 3;
      // 
      // pnlFillOpt
      // 
      this.pnlFillOpt.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlFillOpt.InnerPadding = new System.Windows.Forms.Padding(42, 3, 8, 3);
      this.pnlFillOpt.Location = new System.Drawing.Point(0, 0);
      this.pnlFillOpt.Name = "pnlFillOpt";
      this.pnlFillOpt.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
      this.pnlFillOpt.Size = new System.Drawing.Size(188, 139);
      this.pnlFillOpt.TabIndex = 1;
      this.pnlFillOpt.Text = "塗り潰し";
      // 
      // SurfaceDrawOptPanel
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.panel1);
      this.Name = "SurfaceDrawOptPanel";
      this.Padding = new System.Windows.Forms.Padding(3);
      this.Size = new System.Drawing.Size(194, 220);
      this.panel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
