/*
 * Drop-down list of the five line styles, drawn by the owner so that each item shows a sample line
 * in the current LineColor and LineWidth. Render builds a horizontal LineShape through the
 * vertical centre of the item's bounds and draws it with LineDrawShape.
 */
using Melmevan.Draw2d;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public class LineStyleComboBox : FixTypeComboBox<LineStyle>
    {
        #region フィールド
        /// <summary>
        /// A single geometry helper shared by every instance and passed to each draw.
        /// </summary>
        protected static readonly GeomCalc GeomCalc = new GeomCalc();
        /// <summary>
        /// Returned by reference as the default items, so changing this list changes the choices in
        /// every combo that loads it afterwards.
        /// </summary>
        public static List<LineStyle> LineStyles = new List<LineStyle>
        {
            LineStyle.Solid, LineStyle.Dash, LineStyle.Dot,
            LineStyle.DashDot, LineStyle.DashDotDot,
        };
        #endregion

        #region プロパティ
        public float LineWidth { get; set; }

        public Color LineColor { get; set; } = Color.Black;
        #endregion

        #region コンストラクタ
        public LineStyleComboBox() : base()
        {
            // OwnerDrawFixed makes the list raise DrawItem for every item instead of drawing text.
            ComboBoxEx.DrawMode = DrawMode.OwnerDrawFixed;
            ComboBoxEx.DrawItem += ComboBox1_DrawItem;
        }
        #endregion

        #region メソッド
        public static void Render(Graphics g, Rectangle rect, LineStyle lineStyle, Color lineColor, float lineWidth)
        {
            var shp = new LineShape
            {
                DrawOption = new LineDrawOption(lineColor, lineWidth, lineStyle),
            };
            // Computed as a double so an odd height keeps the half pixel, e.g. Top 0 and Bottom 15
            // give 7.5.
            double centorY = (rect.Top + rect.Bottom) / 2d;
            shp.Line = new Line(rect.Left, centorY, rect.Right, centorY);
            var drawer = new LineDrawShape(shp);
            drawer.DrawInClip(g, null, 1, GeomCalc);
        }

        private void ComboBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            var kind = GetItem(e.Index);
            Render(e.Graphics, e.Bounds, kind, LineColor, LineWidth);
            e.DrawFocusRectangle();
        }

        protected override List<LineStyle> GetDefaultItems()
        {
            return LineStyles;
        }
        #endregion
    }
}
