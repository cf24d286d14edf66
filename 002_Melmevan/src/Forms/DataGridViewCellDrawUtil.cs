/*
 * Static helpers for painting DataGridView cells by hand: filling the background, drawing aligned
 * and optionally wrapped text, drawing the bottom and right grid lines, and drawing a simple check
 * box. All calls share one pen, one brush and one StringFormat. Each helper therefore sets the
 * colour, width or flags it needs just before drawing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace Melmevan.Forms
{
	public class DataGridViewCellDrawUtil
	{
		#region ### Static readonly fields ###
		/// <summary>
		/// These objects are mutable and shared by every helper, so a colour, pen width or format
		/// flag set by one call stays in place until the next call changes it.
		/// </summary>
		private static Pen _pen = new Pen(Color.Black);
		private static SolidBrush _brush = new SolidBrush(Color.Black);
		private static StringFormat _strFmt = new StringFormat();
		#endregion/////////////////////////////////////////////////
		#region ### Methods ###

		public static void RefreshBackGround(DataGridViewCell cell, Graphics g, DataGridViewCellStyle cellStyle, Rectangle cellBounds) {
			// The cell's Selected state chooses between the style's selection back colour and its
			// normal back colour.
			_brush.Color = cell.Selected?
				cellStyle.SelectionBackColor
				:
				cellStyle.BackColor;

			g.FillRectangle(_brush, cellBounds);
		}


		public static void DrawText(DataGridViewCell cell, Graphics g, DataGridViewCellStyle cellStyle, Rectangle cellBounds, string cellText) {
			// Picks the selection or normal fore colour the same way RefreshBackGround picks the
			// back colour, then delegates to the overload that takes a colour.
			DrawText(cell, g, cellStyle, cellBounds, cellText,
				cell.Selected ?
					cellStyle.SelectionForeColor : cellStyle.ForeColor
				);
		}

		public static void DrawText(DataGridViewCell cell, Graphics g, DataGridViewCellStyle cellStyle, Rectangle cellBounds, string cellText, Color textColor) {
			// Null or empty text draws nothing and leaves the shared format untouched.
			if (string.IsNullOrEmpty(cellText)) {
				return;
			}
			// The horizontal and vertical halves of the cell alignment are mapped separately; for
			// example, MiddleRight gives Far horizontally and Center vertically.
			_strFmt.Alignment = ConvertAlignment(cellStyle.Alignment);
			_strFmt.LineAlignment = ConvertLineAlignment(cellStyle.Alignment);

			string printText = cellText;
			if (cellStyle.WrapMode == DataGridViewTriState.True) {
				// The format flags persist between calls, so wrapping must clear NoWrap explicitly
				// before it adds NoClip.
				_strFmt.FormatFlags &= ~StringFormatFlags.NoWrap;
				_strFmt.FormatFlags |= StringFormatFlags.NoClip;
				// The break points come from the owning column's width, not from cellBounds. The
				// pieces are rejoined with newlines so that DrawString breaks the text exactly
				// there.
				string[] lines = Util.SplitLineAutoWrap(cellText, cellStyle.Font, cell.OwningColumn.Width);
				if (lines.Length > 1) {
					printText = string.Join(Environment.NewLine, lines);
				}
			} else {
				// This branch only adds NoWrap, so NoClip keeps whatever value an earlier wrapping
				// call left on the shared format.
				_strFmt.FormatFlags |= StringFormatFlags.NoWrap;
			}

			_brush.Color = textColor;
			g.DrawString(
					printText, //文字（ヌル参照不許可）
					cellStyle.Font,//フォント（ヌル参照不許可）
					_brush, //文字色（ヌル参照不許可）
					cellBounds, //描画境界（ヌル参照不許可）
					_strFmt
				);
		}

		private static StringAlignment ConvertAlignment(DataGridViewContentAlignment alignment) {
			switch (alignment) {
				case DataGridViewContentAlignment.TopLeft:
				case DataGridViewContentAlignment.MiddleLeft:
				case DataGridViewContentAlignment.BottomLeft:
					return StringAlignment.Near;
				case DataGridViewContentAlignment.TopCenter:
				case DataGridViewContentAlignment.MiddleCenter:
				case DataGridViewContentAlignment.BottomCenter:
					return StringAlignment.Center;
				// Right alignments and any other value, NotSet included, map to Far.
				default:
					return StringAlignment.Far;
			}
		}

		private static StringAlignment ConvertLineAlignment(DataGridViewContentAlignment alignment) {
			switch (alignment) {
				case DataGridViewContentAlignment.TopLeft:
				case DataGridViewContentAlignment.TopCenter:
				case DataGridViewContentAlignment.TopRight:
					return StringAlignment.Near;
				case DataGridViewContentAlignment.MiddleLeft:
				case DataGridViewContentAlignment.MiddleCenter:
				case DataGridViewContentAlignment.MiddleRight:
					return StringAlignment.Center;
				// Bottom alignments and any other value, NotSet included, map to Far.
				default:
					return StringAlignment.Far;
			}
		}


		/// <summary>
		/// セルの枠を描画する
		/// </summary>
		/// <param name="g"></param>
		/// <param name="cellBounds"></param>
		public static void DrawCellGridLine(DataGridViewCell cell, Graphics g, DataGridViewCellStyle cellStyle, Rectangle cellBounds) {
			// The polyline runs from bottom-left to bottom-right to top-right, so it draws only
			// the bottom and right edges. The -1 puts it on the last pixel inside cellBounds,
			// because Right and Bottom lie just outside the rectangle.
			_pen.Color = cell.DataGridView.GridColor;
			g.DrawLines(_pen, new Point[]{
				new Point(cellBounds.Left,cellBounds.Bottom-1),
				new Point(cellBounds.Right-1,cellBounds.Bottom-1),
				new Point(cellBounds.Right-1,cellBounds.Top),
		   });
		}

		public static void DrawCheckBox(DataGridViewCell cell, Graphics g, Rectangle cellBounds, CheckBoxState chkState) {
			//チェックボックス
			int cbxWidth = 12;
			// Centres a 12-pixel box; for Left 0 and Right 100 the x is (0 + 100 - 12) / 2 = 44,
			// and the same formula gives the y.
			Point ptCbx = new Point((cellBounds.Left + cellBounds.Right - cbxWidth) / 2, (cellBounds.Top + cellBounds.Bottom - cbxWidth) / 2);

			// Only CheckedDisabled fills grey; every other state, UncheckedDisabled included,
			// fills white.
			_brush.Color = chkState == CheckBoxState.CheckedDisabled ? Color.Gray : Color.White;

			g.FillRectangle(_brush, ptCbx.X, ptCbx.Y, cbxWidth, cbxWidth);
			_pen.Color = Color.Black;
			g.DrawRectangle(_pen, ptCbx.X, ptCbx.Y, cbxWidth, cbxWidth);
			// A tick is drawn only for CheckedNormal, CheckedDisabled and CheckedHot; every other
			// state gets just the box.
			if(chkState == CheckBoxState.CheckedNormal ||
				chkState == CheckBoxState.CheckedDisabled ||
				chkState == CheckBoxState.CheckedHot
			) {
				_pen.Width = 1f;
				// With box origin (x, y) and width 12, the tick passes through (x+2, y+5), (x+4,
				// y+9) and (x+10, y+3).
				g.DrawLines(_pen, new Point[]{
					new Point(ptCbx.X+2, ptCbx.Y+cbxWidth/2-1),
					new Point(ptCbx.X+cbxWidth/2-2, ptCbx.Y+cbxWidth-3),
					new Point(ptCbx.X+cbxWidth-2, ptCbx.Y+3),
				});
			}
		}
		#endregion/////////////////////////////////////////////////
	}
}
