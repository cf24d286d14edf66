/*
 * A column whose cells hold FontAttrib values, show each font's name drawn in that font and
 * colour, and edit through a FontColumEditPanel. Formatting and parsing pass values through
 * unchanged, so both the editing panel and the painting receive the FontAttrib itself. The panel's
 * OK and Cancel events finish editing. The cell subscribes to them when editing starts and
 * unsubscribes when the editing control is detached.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;



namespace Melmevan.Forms
{
	public class DataGridViewFontColumn:DataGridViewTextBoxColumn
	{
		#region ### Nested Classes ###

		public DataGridViewFontColumn(){
			// The grid clones this template for the column's cells, so each of them is a FontCell.
			this.CellTemplate = new FontCell();
		}

		public class FontCell : DataGridViewTextBoxCell {

			public override Type ValueType {
				get {
					return typeof(FontAttrib);
				}
			}
			public FontCell() : base() { }

			public override Type EditType {
				get {
					return typeof(FontColumEditPanel);
				}
			}
			
			/// <summary>
			/// Holds the editing panel from InitializeEditingControl until DetachEditingControl; it
			/// stays null until the first edit starts.
			/// </summary>
			FontColumEditPanel _editPanel = null;
			public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle) {
				base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

				// The initial formatted value arrives as the raw FontAttrib because
				// GetFormattedValue passes values through unchanged.
				_editPanel = this.DataGridView.EditingControl as FontColumEditPanel;
				_editPanel.FontAttrib = initialFormattedValue as FontAttrib;

				// These handlers are added at every edit start. The matching removal in
				// DetachEditingControl keeps handlers from earlier edits from piling up on the
				// panel.
				_editPanel.OkClick += new EventHandler(_editPanel_OkClick);
				_editPanel.CancelClick += new EventHandler(_editPanel_CancelClick);
			}

			void _editPanel_CancelClick(object sender, EventArgs e) {
				// Editing ends and is then cancelled, so the cell's Value is never assigned from
				// the panel.
				this.DataGridView.EndEdit();
				this.DataGridView.CancelEdit();
			}

			void _editPanel_OkClick(object sender, EventArgs e) {
				// Value is taken from the panel after EndEdit and then committed, so the chosen
				// FontAttrib becomes the cell's stored value.
				this.DataGridView.EndEdit();
				this.Value = _editPanel.FontAttrib;
				this.DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
			public override void DetachEditingControl() {
				_editPanel.OkClick -= _editPanel_OkClick;
				_editPanel.CancelClick -= _editPanel_CancelClick;
				base.DetachEditingControl();
			}

			protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context) {
				// Returns the raw FontAttrib rather than a string, and ParseFormattedValue hands
				// it straight back, so no TypeConverter is applied in either direction.
				return value;
			}

			public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter) {
				return formattedValue;
			}

			protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
				FontAttrib att = value as FontAttrib;
				if (att == null) {
					base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
					return;
				}
				// The test compares the whole state value, so ForeColor is replaced unless the
				// state equals Selected alone.
				if (DataGridViewElementStates.Selected != elementState) {
					cellStyle.ForeColor = (value as FontAttrib).Color;
				}
				// The font is built from the FontAttrib at the grid's own font size. att.Name is
				// passed as the formatted value, so the base text-box painting draws the name in
				// that font.
				cellStyle.Font = att.CreateFont(this.DataGridView.Font.Size);
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, att.Name, errorText, cellStyle, advancedBorderStyle, paintParts);
			}
		}
		#endregion/////////////////////////////////////////////////
	}
}
