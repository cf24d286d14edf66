/*
 * Two DataGridView column types store a Color in each cell and draw it as a swatch, and each hands
 * editing to its own editing control. The grid shows a cell as the string from Util.ColorToString
 * and reads it back with Util.StringToColor, so both cell classes and both editing controls
 * convert values through that pair. In DataGridViewHistoryColorColumn, the cell fills the combo
 * box with the column's history colours and the cell's colour, and the combo box marks the cell
 * dirty when its selection changes. In DataGridViewColorColumn, the cell opens the colour button's
 * pick dialog when the editor is placed. It commits or cancels the edit from the button's events,
 * hooking them at edit start and unhooking them on detach.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Melmevan.Events;
using System.ComponentModel;
using System.Linq;

namespace Melmevan.Forms
{
    /// <summary>
    /// Column whose cells hold a Color and edit it through a combo box that also offers earlier
    /// colours.
    /// </summary>
    public class DataGridViewHistoryColorColumn : DataGridViewTextBoxColumn
    {
        #region 字段&属性
        /// <summary>
        /// Called by each ColorCell at edit start, and its list replaces the editing control's
        /// Argbs. While this is null, the control keeps whatever list it already had.
        /// </summary>
        public Func< List< Argb > > HistoryColorsGetter;

        private static StringFormat StrFmt { get; set; } = new StringFormat()
        {
           Alignment = StringAlignment.Near,
           LineAlignment = StringAlignment.Center,
           Trimming = StringTrimming.EllipsisCharacter
        };

        /// <summary>
        /// The grid creates this control because ColorCell.EditType names it, and it reuses one
        /// instance across later edits of cells with the same edit type.
        /// </summary>
        public class ColorEditControl : HistoryColorComboBox, IDataGridViewEditingControl
        {
            /// <summary>
            /// True until the first InitializeEditingControl finishes and not set back to true
            /// here. While it is true, EditCtrl_HistoryUpdated ignores history changes.
            /// </summary>
            public bool Initialing { get; set; } = true;

            public ColorEditControl()
            {
                Margin = new Padding( 0 );
                // A selection change flags the edit as changed so the grid will commit it, and a
                // cancelled pick clears that flag.
                SelectedValueChanged += ColorEditControl_SelectedValueChanged;
                SelectColorCancled += ColorEditControl_SelectColorCancled;
            }

            private void ColorEditControl_SelectColorCancled( object sender, EventArgs e )
            {
                EditingControlValueChanged = false;
                // Clears the grid's dirty state for the current cell, so the cancelled pick is not
                // treated as a pending change. Invalidate repaints the swatch.
                EditingControlDataGridView.NotifyCurrentCellDirty( false );
                EditingControlDataGridView.Invalidate();
            }

            private void ColorEditControl_SelectedValueChanged( object sender, EventArgs e )
            {
                EditingControlValueChanged = true;
                // Marking the cell dirty makes the grid read EditingControlFormattedValue and pass
                // it through ParseFormattedValue when the edit is committed.
                EditingControlDataGridView.NotifyCurrentCellDirty( true );
                EditingControlDataGridView.Invalidate();
            }

            #region IDataGridViewEditingControl的实现
            public DataGridView EditingControlDataGridView { get; set; }

            /// <summary>
            /// The formatted value passed to and from the grid is the colour's string form. The
            /// setter uses only strings, because any other object becomes null through the as-cast
            /// before it reaches Util.StringToColor.
            /// </summary>
            public object EditingControlFormattedValue
            {
                get { return Util.ColorToString( SelectedItem ); }
                set { SelectedItem = Util.StringToColor( value as string ); }
            }

            public int EditingControlRowIndex { get; set; }

            public bool EditingControlValueChanged { get; set; }

            public Cursor EditingPanelCursor { get { return Cursor; } }

            public bool RepositionEditingControlOnValueChange { get { return false; } }

            public void ApplyCellStyleToEditingControl( DataGridViewCellStyle dataGridViewCellStyle )
            {
            }

            /// <summary>
            /// Returning false leaves Space, Page Up, Page Down, Home, Up and Down for the grid to
            /// process. Every other key goes to the combo box.
            /// </summary>
            public bool EditingControlWantsInputKey( Keys keyData, bool dataGridViewWantsInputKey )
            {
                switch( keyData )
                {
                    case Keys.Space:
                    case Keys.Prior:
                    case Keys.Next:
                    case Keys.Home:
                    case Keys.Up:
                    case Keys.Down:
                        return false;
                    default:
                        return true;
                }
            }

            public object GetEditingControlFormattedValue( DataGridViewDataErrorContexts context )
            {
                return EditingControlFormattedValue;
            }

            /// <summary>
            /// selectAll is ignored, and each edit start reloads the history list.
            /// </summary>
            public void PrepareEditingControlForEdit( bool selectAll ) 
            {
                LoadHistory();
            }
            #endregion
        }
        #endregion

        public DataGridViewHistoryColorColumn() : base()
        {
            // Every new cell of this column is cloned from this template, so the cells are
            // ColorCell instances.
            CellTemplate = new ColorCell();
        }

        #region 触发事件
        public event EventHandler< TagEventArgs< HistoryColorComboBox > > HistoryUpdated;
        /// <summary>
        /// Raises HistoryUpdated with the grid's editing control as the tag. The tag is null when
        /// that control is not a ColorEditControl. With no subscribers, nothing happens.
        /// </summary>
        protected virtual void FireHistoryUpdated()
        {
            if( HistoryUpdated == null ) return;
            HistoryUpdated( this, new TagEventArgs< HistoryColorComboBox >( DataGridView.EditingControl as ColorEditControl ) );
        }
        #endregion


        #region ColorCell
        public class ColorCell : DataGridViewTextBoxCell
        {
           /// <summary>
           /// Null when the cell belongs to a column of another type.
           /// </summary>
           public DataGridViewHistoryColorColumn HistoryColorColumn => OwningColumn as DataGridViewHistoryColorColumn;

           public override Type ValueType => typeof( Color );

           public override Type EditType => typeof( ColorEditControl );

           /// <summary>
           /// Cells in new rows start black.
           /// </summary>
           public override object DefaultNewRowValue => Color.Black;

           public ColorCell()
              : base()
           {
           }

           public override void InitializeEditingControl(
              int rowIndex,
              object initialFormattedValue,
              DataGridViewCellStyle dataGridViewCellStyle )
           {
              // Set the value of the editing control to the current cell value.
              base.InitializeEditingControl( rowIndex, initialFormattedValue, dataGridViewCellStyle );
              // This is the ColorEditControl instance the grid made for EditType.
              ColorEditControl editCtrl = DataGridView.EditingControl as ColorEditControl;

              // Loads the history list first, then selects the colour parsed from the cell's
              // formatted string.
              if( HistoryColorColumn.HistoryColorsGetter != null ) editCtrl.Argbs = HistoryColorColumn.HistoryColorsGetter();
              editCtrl.SelectedItem = Util.StringToColor( initialFormattedValue );
              // From here on, EditCtrl_HistoryUpdated passes history changes on to the column.
              editCtrl.Initialing = false;
           }

           private void EditCtrl_HistoryUpdated( object sender, TagEventArgs< IHistoryControl > e )
           {
              if( ( DataGridView.EditingControl as ColorEditControl ).Initialing ) return;
              HistoryColorColumn.FireHistoryUpdated();
           }

           protected override object GetFormattedValue(
              object value,
              int rowIndex,
              ref DataGridViewCellStyle cellStyle,
              TypeConverter valueTypeConverter,
              TypeConverter formattedValueTypeConverter,
              DataGridViewDataErrorContexts context )
           {
              // A null value formats as null. Any other value must be a Color, or the cast throws
              // InvalidCastException.
              if( value == null ) return null;
              return Util.ColorToString( (Color)value );
           }

           public override object ParseFormattedValue(
              object formattedValue,
              DataGridViewCellStyle cellStyle,
              TypeConverter formattedValueTypeConverter,
              TypeConverter valueTypeConverter )
           {
              // Turns the editing control's string back into the Color stored in the cell.
              return Util.StringToColor( formattedValue );
           }

           protected override void Paint(
              Graphics graphics,
              Rectangle clipBounds,
              Rectangle cellBounds,
              int rowIndex,
              DataGridViewElementStates elementState,
              object value,
              object formattedValue,
              string errorText,
              DataGridViewCellStyle cellStyle,
              DataGridViewAdvancedBorderStyle advancedBorderStyle,
              DataGridViewPaintParts paintParts )
           {
              // Draws background, border and selection with an empty formatted value so no text
              // appears under the swatch. All paint parts are drawn, whatever paintParts asked
              // for.
              base.Paint( graphics, clipBounds, cellBounds, rowIndex,
                  elementState, value, "", errorText,
                  cellStyle, advancedBorderStyle, DataGridViewPaintParts.All );

              // An empty cell shows only its background.
              if( value == null ) return;
              // The colour is filled 2 pixels inside the cell, as DataGridViewColorColumn's cell does.
              cellBounds.Inflate( -2, -2 );
              // Example: a 100x22 cell at (0,0) becomes a 96x18 rectangle at (2,2), filled with
              // the cell's colour.
              graphics.FillRectangle( new SolidBrush( (Color)value ), cellBounds );
           }
        }
        #endregion
    }


    /// <summary>
    /// Column whose cells hold a Color and edit it through a colour button whose pick dialog opens
    /// as soon as the edit starts.
    /// </summary>
    public class DataGridViewColorColumn : DataGridViewTextBoxColumn
    {
        #region ColorEditControl
        /// <summary>
        /// Editing control for this column's ColorCell. Its colour comes from the pick dialog, not
        /// from typed text.
        /// </summary>
        public class ColorEditControl : PickupColorButton, IDataGridViewEditingControl
        {
            #region IDataGridViewEditingControl的实现
            public DataGridView EditingControlDataGridView { get; set; }

            public object EditingControlFormattedValue
            {
                get { return Util.ColorToString( SelectedColor ); }
                set
                {
                    // A null formatted value leaves the current SelectedColor unchanged.
                    if( value == null ) return;
                    SelectedColor = Util.StringToColor( value as string );
                }
            }

            public int EditingControlRowIndex { get; set; }

            public bool EditingControlValueChanged { get; set; }

            public Cursor EditingPanelCursor { get { return Cursor; } }

            public bool RepositionEditingControlOnValueChange { get { return false; } }

            public void ApplyCellStyleToEditingControl( DataGridViewCellStyle dataGridViewCellStyle )
            {
            }

            /// <summary>
            /// Return, Escape, Space and F2 are left for the grid to process, and all other keys go
            /// to the button.
            /// </summary>
            public bool EditingControlWantsInputKey( Keys keyData, bool dataGridViewWantsInputKey )
            {
                switch( keyData )
                {
                    case Keys.Return:
                    case Keys.Escape:
                    case Keys.Space:
                    case Keys.F2:
                        return false;
                    default:
                        return true;
                }
            }

            public object GetEditingControlFormattedValue( DataGridViewDataErrorContexts context )
            {
                return EditingControlFormattedValue;
            }

            /// <summary>
            /// Nothing needs preparing here, because the dialog is opened from
            /// PositionEditingControl.
            /// </summary>
            public void PrepareEditingControlForEdit( bool selectAll )
            {
            }
            #endregion
        }
        #endregion

        public DataGridViewColorColumn() : base()
        {
            CellTemplate = new ColorCell();
        }

        #region ColorCell
        public class ColorCell : DataGridViewTextBoxCell
        {
           public override Type ValueType => typeof( Color );

           public override Type EditType => typeof( ColorEditControl );

           public override Object DefaultNewRowValue => Color.Black;

           public ColorCell()
              : base()
           {
           }

           public override void InitializeEditingControl(
               int rowIndex,
               object initialFormattedValue,
               DataGridViewCellStyle dataGridViewCellStyle )
           {
              // Set the value of the editing control to the current cell value.
              base.InitializeEditingControl( rowIndex, initialFormattedValue, dataGridViewCellStyle );
              ColorEditControl editCtrl = DataGridView.EditingControl as ColorEditControl;

              editCtrl.SelectedColor = Util.StringToColor( initialFormattedValue );
              // Handlers are added for each edit and removed in DetachEditingControl. Because the
              // grid reuses the editing control, handlers left attached would make each later pick
              // run once for every earlier edit.
              SetEditCtrlEventHandler( editCtrl, true );
           }

           public override void DetachEditingControl()
           {
              ColorEditControl editCtrl = DataGridView.EditingControl as ColorEditControl;
              // Removes the handlers added in InitializeEditingControl. SetEditCtrlEventHandler
              // returns at once if the lookup gives null.
              SetEditCtrlEventHandler( editCtrl, false );
              base.DetachEditingControl();
           }

           public override void PositionEditingControl(
              bool setLocation,
              bool setSize,
              Rectangle cellBounds,
              Rectangle cellClip,
              DataGridViewCellStyle cellStyle,
              bool singleVerticalBorderAdded,
              bool singleHorizontalBorderAdded,
              bool isFirstDisplayedColumn,
              bool isFirstDisplayedRow )
           {
              // Each call opens the pick dialog once the base class has placed the control. The
              // grid calls this when an edit begins, so the user picks at once without clicking
              // the button.
              base.PositionEditingControl(
                 setLocation, setSize, cellBounds, cellClip, cellStyle,
                 singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow  );

              ( DataGridView.EditingControl as ColorEditControl ).ShowPickupDialog();
           }

           protected virtual void SetEditCtrlEventHandler( ColorEditControl editCtrl, bool enabled )
           {
              // Null means the grid's editing control is not a ColorEditControl, and then nothing
              // is hooked or unhooked. Removing a handler that was never added does nothing for C#
              // events.
              if( editCtrl == null ) return;

              if( enabled )
              {
                 editCtrl.ColorSelected += EditCtrl_ColorSelected;
                 editCtrl.SelectColorCanceled += EditCtrl_SelectColorCancled;
              }
              else
              {
                 editCtrl.ColorSelected -= EditCtrl_ColorSelected;
                 editCtrl.SelectColorCanceled -= EditCtrl_SelectColorCancled;
              }
           }

           protected virtual void EditCtrl_ColorDialogClosed( object sender, EventArgs e )
           {
              DataGridView.EndEdit();
           }

           protected virtual void EditCtrl_ColorDialogShowing( object sender, EventArgs e )
           {
           }

           protected virtual void EditCtrl_SelectColorCancled( object sender, EventArgs e )
           {
              // CancelEdit discards the pending change before EndEdit runs, so nothing is
              // committed from the cancelled pick.
              DataGridView.CancelEdit();
              DataGridView.EndEdit();
           }



           protected virtual void EditCtrl_ColorSelected( object sender, EventArgs e )
           {
              // The picked colour is written straight to the current cell's Value, then committed,
              // and edit mode ends. The current cell must be the one being edited.
              ColorEditControl editCtrl = DataGridView.EditingControl as ColorEditControl;
              if( editCtrl == null ) return;

              DataGridView.CurrentCell.Value = editCtrl.SelectedColor;
              DataGridView.CommitEdit( DataGridViewDataErrorContexts.Commit );
              DataGridView.EndEdit();
           }

           protected override object GetFormattedValue(
              object value,
              int rowIndex,
              ref DataGridViewCellStyle cellStyle,
              TypeConverter valueTypeConverter,
              TypeConverter formattedValueTypeConverter,
              DataGridViewDataErrorContexts context )
           {
              // Same formatting as in the history column's cell: null stays null, and a value that
              // is not a Color throws on the cast.
              if( value == null ) return null;
              return Util.ColorToString( (Color)value );
           }

           public override object ParseFormattedValue(
              object formattedValue,
              DataGridViewCellStyle cellStyle,
              TypeConverter formattedValueTypeConverter,
              TypeConverter valueTypeConverter )
           {
              return Util.StringToColor( formattedValue );
           }

           protected override void Paint(
              Graphics graphics,
              Rectangle clipBounds,
              Rectangle cellBounds,
              int rowIndex,
              DataGridViewElementStates elementState,
              object value,
              object formattedValue,
              string errorText,
              DataGridViewCellStyle cellStyle,
              DataGridViewAdvancedBorderStyle advancedBorderStyle,
              DataGridViewPaintParts paintParts )
           {
              // As in the history column, an empty formatted value stops text from being drawn.
              base.Paint( graphics, clipBounds, cellBounds, rowIndex,
                  elementState, value, "", errorText,
                  cellStyle, advancedBorderStyle, DataGridViewPaintParts.All );

              // Unlike the history column, an empty cell still gets a swatch: the fill uses the
              // value when there is one, otherwise the style's BackColor. Storing the value in
              // cellStyle.BackColor changes the style object passed in for this paint.
              if( value != null )
              {
                 cellStyle.BackColor = (Color)value;
              }

              cellBounds.Inflate( -2, -2 );

              graphics.FillRectangle( new SolidBrush( cellStyle.BackColor ), cellBounds );
           }
        }
        #endregion
    }
}
