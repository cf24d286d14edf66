namespace Melmevan.Forms
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Text box that selects all text on entry and, on every focus, returns the input-method mode to
  /// the one it had the first time it got focus.
  /// </summary>
  public class TextBoxEx : System.Windows.Forms.TextBox
  {
    /// <summary>
    /// Holds the mode seen at the first qualifying focus; null until then.
    /// </summary>
    private ImeMode? _bakAutoImeMode = null;

    /// <summary>
    /// Set on a mouse-driven entry so the selection happens after the click, which would otherwise
    /// place the caret and undo a select-all done in OnEnter.
    /// </summary>
    protected bool ShouldSelectAllOnMouseDown { get; set; }

    /// <summary>
    /// IMEOn
    /// </summary>
    public bool AutoImeOn { get; set; } = true;

    /// <summary>
    /// フォーカス時に文字列を全選択
    /// </summary>
    public bool SelectAllOnEnter { get; set; } = true;

    public TextBoxEx() : base()
    {
      this.GotFocus += new System.EventHandler(this.TextBoxEx_GotFocus);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (ShouldSelectAllOnMouseDown)
      {
        if (ShouldSelectAllOnMouseDown)
        {
          SelectAll();
        }
        ShouldSelectAllOnMouseDown = false;
      }
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      // A mouse button held while entering means a click caused the entry, so selecting is put off
      // to OnMouseDown. Keyboard entry selects at once, and no entry selects when
      // SelectAllOnEnter is false.
      if (SelectAllOnEnter&& (Control.MouseButtons != default(MouseButtons)))
      {
        ShouldSelectAllOnMouseDown = true;
      }
      else if (SelectAllOnEnter)
      {
        SelectAll();
      }
    }

    private void TextBoxEx_GotFocus(object sender, EventArgs e)
    {
      // Disable and NoControl are left alone, so these modes are never stored or forced.
      if (!AutoImeOn || this.ImeMode == ImeMode.Disable || this.ImeMode == ImeMode.NoControl) return;

      //最初のImeModeを保持し、フォーカス時に毎回その値へ戻す
      if (!_bakAutoImeMode.HasValue)
      {
        _bakAutoImeMode = this.ImeMode;
      }
      FormUtil.ChangeImeMode(this, _bakAutoImeMode.Value);
    }
  }
}
