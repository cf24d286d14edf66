/*
 * A dialog that lets the user pick a color index from the palette panel and returns it through
 * ColorIndex, which is kept in the swatch's Tag. Hovering updates the hover label. A click stores
 * the index through the ColorIndex setter, which updates the swatch and both labels. A
 * double-click stores the index and then closes the dialog with OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DXFLib {
  public partial class DxfColorSelectForm : Form {
    public int ColorIndex {
      get {
        // Tag holds a boxed int only after a valid index was set; otherwise -1 means nothing is
        // selected.
        if (picSelColor.Tag != null) {
          return (int)picSelColor.Tag;
        }
        return -1;
      }
      set {
        // Out-of-range values such as -1 clear the label, swatch and Tag instead of throwing.
        if (value < 0 || value > 255) {
          lblSelColorInfo.Text = "";
          picSelColor.BackColor = Color.Transparent;
          picSelColor.Tag = null;
          return;
        }
        var c = DxfColor.FromIndex(value);
        lblSelColorInfo.Text = $"{value}({c.R},{c.G},{c.B})";
        picSelColor.BackColor = c;
        picSelColor.Tag = value;
        // Copying to the hover label as well makes a click show the chosen color there until the
        // mouse moves over another cell.
        lblHoverColorInfo.Text = lblSelColorInfo.Text;
      }
    }

    public DxfColorSelectForm() {
      InitializeComponent();

      // イベント

      pnlPalette.ColorHovered += PnlPalette_ColorHovered;
      pnlPalette.ColorClicked += PnlPalette_ColorClicked;
      pnlPalette.ColorDoubleClicked += PnlPalette_ColorDoubleClicked;
      btnOK.Click += BtnOK_Click;
      btnCancel.Click += BtnCancel_Click;
    }

    private void BtnCancel_Click(object sender, EventArgs e) {
      // ダイアログキャンセル後に閉じる
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void BtnOK_Click(object sender, EventArgs e) {
      // ダイアログOK後に閉じる。
      DialogResult = DialogResult.OK;
      Close();
    }

    private void PnlPalette_ColorHovered(object sender, int e) {
      if (e < 0 || e > 255) {
        lblHoverColorInfo.Text = "";
        return;
      }
      var c = DxfColor.FromIndex(e);
      lblHoverColorInfo.Text = $"{e}({c.R},{c.G},{c.B})";
    }

    private void PnlPalette_ColorClicked(object sender, int e) {
      ColorIndex = e; // セッターでLabel等々更新。
    }

    private void PnlPalette_ColorDoubleClicked(object sender, int e) {
      // 色設定後にOK
      ColorIndex = e;
      // Reuses the OK handler, so a double-click closes the dialog the same way as pressing OK.
      BtnOK_Click(sender, EventArgs.Empty);
    }
  }
}
