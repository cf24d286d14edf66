/*
 * Shows a LineStyle value in a DataGridView column as a drawn line sample instead of text. This
 * happens both when the cell is painted and in the drop-down list while editing. The column holds
 * two optional per-row callbacks for line colour and width. The cell reads them through
 * OwningColumn whenever it draws, falling back to black and width 0. Values pass between the cell
 * and the editing combo as the LineStyle's ToString text, and are turned back into LineStyle
 * objects by matching that text against LineStyleComboBox.LineStyles.
 */
using Melmevan.Draw2d;
using Melmevan;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms {
    public class DataGridViewLineStyleComboBoxColumn : DataGridViewComboBoxColumn {
        /// <summary>
        /// Called with the row index of the cell being drawn; when null, lines are drawn in black.
        /// </summary>
        public Func<int, Color> LineColorGetter;
        /// <summary>
        /// Called with the row index; when null, width 0 is passed to LineStyleComboBox.Render.
        /// </summary>
        public Func<int, float> LineWidthGetter;

        public DataGridViewLineStyleComboBoxColumn() {
            // Every cell created for this column is a LineStyleCell, which is what lets
            // GetLineColor and GetLineWidth cast OwningColumn to this column type.
            CellTemplate = new LineStyleCell();
        }
        public class LineStyleCell : DataGridViewComboBoxCellEx {
            public override Type ValueType {
                get {
                    return typeof(LineStyle);
                }
            }
            public LineStyleCell() { }
            public override object DefaultNewRowValue {
                get {
                    return LineStyle.Solid;
                }
            }

            /// <summary>
            /// Refills the editing combo from LineStyleComboBox.LineStyles on each edit and selects
            /// the entry whose ToString equals the formatted value; a null formatted value leaves
            /// the selection to the base call.
            /// </summary>
            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle) {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                var cmb = DataGridView.EditingControl as DataGridViewComboBoxEditingControl;
                cmb.DisplayMember = "Name";
                cmb.DrawMode = DrawMode.OwnerDrawFixed;
                // Attached on every edit and removed again in DetachEditingControl; without that
                // removal each further edit would add one more handler and draw every item
                // repeatedly.
                cmb.DrawItem += Cmb_DrawItem;
                cmb.Items.Clear();
                LineStyleComboBox.LineStyles.ForEach(i => cmb.Items.Add(i));
                if (initialFormattedValue != null) {
                    string name = (string)initialFormattedValue;
                    cmb.SelectedItem = LineStyleComboBox.LineStyles.Find(i => i.ToString() == name);
                }
            }

            public override void DetachEditingControl() {
                DataGridViewComboBoxEditingControl ect = DataGridView.EditingControl as DataGridViewComboBoxEditingControl;
                ect.DrawItem -= Cmb_DrawItem;
                // Restores normal drawing so the editing control does not stay owner-drawn once
                // this cell's edit ends.
                ect.DrawMode = DrawMode.Normal;
                base.DetachEditingControl();
            }

            private void Cmb_DrawItem(object sender, DrawItemEventArgs e) {
                DataGridViewComboBoxEditingControl dgvc = (DataGridViewComboBoxEditingControl)sender;
                // Index -1 comes when the combo draws with no item to show; a Solid line is drawn
                // then.
                LineStyle ls = e.Index < 0 ? LineStyle.Solid : (LineStyle)dgvc.Items[e.Index];
                // Colour and width come from the row being edited, not from the item, so every
                // entry in the list shows the current row's colour and width.
                int rowIdx = DataGridView.CurrentCell.RowIndex;
                LineStyleComboBox.Render(e.Graphics, e.Bounds, ls, GetLineColor(rowIdx), GetLineWidth(rowIdx));
            }
            private Color GetLineColor(int rowIdx) {
                var col = (DataGridViewLineStyleComboBoxColumn)this.OwningColumn;
                if (col.LineColorGetter != null) {
                    return col.LineColorGetter(rowIdx);
                }
                return Color.Black;
            }
            private float GetLineWidth(int rowIdx) {
                var col = (DataGridViewLineStyleComboBoxColumn)OwningColumn;
                if (col.LineWidthGetter != null) {
                    return col.LineWidthGetter(rowIdx);
                }
                return 0;
            }
            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context) {
                // Null gives an empty string; any other value gives its ToString, the same text
                // that ParseFormattedValue and InitializeEditingControl use as the lookup key.
                return value switch {
                    _ => (value?.ToString() ?? ""),
                };
            }

            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter) {
                // A name that matches no entry, or a formatted value that is not a string, yields
                // Find's default result.
                string name = formattedValue as string;
                return LineStyleComboBox.LineStyles.Find(i => i.ToString() == name);
            }

            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
                LineStyle line = (LineStyle)value;
                bool isSelected = (elementState & DataGridViewElementStates.Selected) != 0;
                // The background is filled here in the selection or normal back colour, then the
                // base call paints only border and background with an empty formatted value, so no
                // value text is drawn under the line.
                graphics.FillRectangle(new SolidBrush(isSelected ? cellStyle.SelectionBackColor : cellStyle.BackColor), cellBounds);
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue: "", errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Border | DataGridViewPaintParts.Background);
                // Shrinks the drawing area by 2 pixels on each side: a 100x20 cell renders its
                // line in a 96x16 rectangle.
                cellBounds.Inflate(-2, -2);
                LineStyleComboBox.Render(graphics, cellBounds, line, GetLineColor(rowIndex), GetLineWidth(rowIndex));
            }
        }

    }
}
