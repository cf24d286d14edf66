/*
 * A text column whose cells carry the column's ImeMode into the grid's editing text box, read and
 * store null values as empty strings, tint the editing area with the cell's back color and draw
 * themselves through DataGridViewCellDrawUtil. While a cell is being edited, the editing box's
 * TextChanged is forwarded to the grid when that grid is a DataGridViewEx. The handler is added in
 * InitializeEditingControl and removed in DetachEditingControl, so these two calls must stay
 * paired.
 */
namespace Melmevan.Forms
{
  using System;
  using System.Windows.Forms;
  using System.Drawing;

  public class DataGridViewTextBoxExColumn : System.Windows.Forms.DataGridViewTextBoxColumn
  {
    public ImeMode ImeMode { get; set; }

    public DataGridViewTextBoxExColumn()
		{
      // Cells created from this template are CellEx, so they get the behavior below.
      this.CellTemplate = new DataGridViewTextBoxExColumn.CellEx();
    }

    public override object Clone()
    {
      DataGridViewTextBoxExColumn item = (DataGridViewTextBoxExColumn)base.Clone();
      // The copy made by base.Clone does not carry this added property, so it is set here; without
      // this line a cloned column would fall back to the default ImeMode.
      item.ImeMode = this.ImeMode;

      return item;
    }

    public class CellEx : System.Windows.Forms.DataGridViewTextBoxCell
    {
      public CellEx() : base ()
      {
      }

      protected override object GetValue(int rowIndex)
      {
        object value = base.GetValue(rowIndex);

        //publicにすると初期化しのイベントが走ってしまう
        if (value == null)
        {
          // A cell with no stored value reads as an empty string rather than null.
          value = string.Empty;
        }

        return value;
      }

      protected override bool SetValue(int rowIndex, object value)
      {
        //publicにすると初期化しのイベントが走ってしまう
        if (value == null)
        {
          value = string.Empty;
        }

        return base.SetValue(rowIndex, value);
      }

      public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
      {
        base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

        // Assumes that the cell sits in a DataGridViewTextBoxExColumn; in any other column this
        // cast throws.
        DataGridViewTextBoxExColumn col = (DataGridViewTextBoxExColumn)this.OwningColumn;

        // The grid reuses one editing control across cells, so its ImeMode and scroll bars are set
        // again on every edit from the current column and style.
        DataGridViewTextBoxEditingControl da = this.DataGridView.EditingControl as DataGridViewTextBoxEditingControl;
        da.ImeMode =col.ImeMode;

        //クリック後の編集でスクロールを可能にする
        if (dataGridViewCellStyle.WrapMode == DataGridViewTriState.True)
        {
          //スクロールバーを表示
          da.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        }

        // Subscribed each time an edit starts; DetachEditingControl removes it, otherwise the
        // shared control would call the handler once for every past edit.
        da.TextChanged += EditCtrl_TextChanged;
      }

      private void EditCtrl_TextChanged(object sender, System.EventArgs e)
      {
        if (this.DataGridView is DataGridViewEx)
        {
          (this.DataGridView as DataGridViewEx).NotifyEditingValueChanged(sender);
        }
      }

      public override void DetachEditingControl()
      {
        //イベントの登録解除
        var tbx = this.DataGridView.EditingControl as System.Windows.Forms.DataGridViewTextBoxEditingControl;
        tbx.TextChanged -= EditCtrl_TextChanged;

        base.DetachEditingControl();
      }

      public override Rectangle PositionEditingPanel(Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
      {
        // Set before base positioning so that the editing box and its panel show the cell's own
        // back color instead of their defaults.
        this.DataGridView.EditingControl.BackColor = cellStyle.BackColor;
        this.DataGridView.EditingPanel.BackColor = cellStyle.BackColor;

        return base.PositionEditingPanel(cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
      }

      /// <summary>
      /// Replaces base painting: background first, then the grid line, then the formatted text on
      /// top. Because base.Paint is not called, only what these helpers draw appears.
      /// </summary>
      protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
      {
        //背景のリフレッシュ
        DataGridViewCellDrawUtil.RefreshBackGround(this, g, cellStyle, cellBounds);
        //グリッド線を書く
        DataGridViewCellDrawUtil.DrawCellGridLine(this, g, cellStyle, cellBounds);
        //文字列を書く
        DataGridViewCellDrawUtil.DrawText(this, g, cellStyle, cellBounds, (formattedValue as string));
      }
    }
  }
}
