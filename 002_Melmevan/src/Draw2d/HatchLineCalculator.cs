/*
 * Generates hatch line segments that fill a Polygon or a PolygonSurface for one of six hatch
 * styles at a given spacing. A Calc overload validates the style and period, stores the shape,
 * Period and a shape-specific LineCreator in properties, then runs the style's method from
 * StyleCalcDict, which calls LineCreator with one or two angles. Each creator rotates a clone of
 * the shape by the angle, sweeps horizontal lines across its rotated bounds, clips them with
 * GeomCalc and maps the pieces back with the inverted matrix. The style methods read state that
 * Calc sets, so they work only after a Calc call, and calls sharing one instance overwrite each
 * other's state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Melmevan.Draw2d
{
    public class HatchLineCalculator
    {
        #region 属性

        protected GeomCalc GeomCalc { get; set; }
        /// <summary>
        /// Keys are the same six styles as SupportedStyles; Cross maps to the
        /// horizontal-plus-vertical grid and OutlinedDiamond to both diagonals combined.
        /// </summary>
        protected Dictionary<HatchStyle, Func<List<Line>>> StyleCalcDict;
        /// <summary>
        /// Set by each Calc overload to the polygon or surface creator; takes a rotation angle in
        /// degrees and returns clipped lines already mapped back to the shape's frame.
        /// </summary>
        protected Func<float, List<Line>> LineCreator;
        /// <summary>
        /// CheckHatchSettings checks against this list before StyleCalcDict is indexed, so a style
        /// listed here without a dictionary entry would make that indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static readonly List<HatchStyle> SupportedStyles = new List<HatchStyle>()
        {
            HatchStyle.Horizontal,
            HatchStyle.Vertical,
            HatchStyle.Cross,
            HatchStyle.ForwardDiagonal,
            HatchStyle.BackwardDiagonal,
            HatchStyle.OutlinedDiamond,
        };
        protected Polygon Polygon { get; set; }
        protected PolygonSurface Surface { get; set; }
        /// <summary>
        /// Distance between neighbouring hatch lines, stepped along y in the rotated frame;
        /// rotation keeps distances, so it is also the spacing in the drawn result.
        /// </summary>
        protected double Period { get; set; }
        #endregion

        #region 构造

        public HatchLineCalculator(GeomCalc geomCalc)
        {
            GeomCalc = geomCalc;
            StyleCalcDict = new Dictionary<HatchStyle, Func<List<Line>>>()
            {
                {HatchStyle.Horizontal , CalcHorizontal},
                {HatchStyle.Vertical , CalcVertical},
                {HatchStyle.Cross, CalcLargeGrid},
                {HatchStyle.BackwardDiagonal, CalcBackwardDiagonal},
                {HatchStyle.ForwardDiagonal, CalcForwardDiagonal},
                {HatchStyle.OutlinedDiamond, CalcDiagonalCross},
            };
        }

        #endregion

        #region 算多边形斜砖图

        protected virtual List<Line> CalcLargeGrid()
        {
            // CalcHorizontal returns a fresh list from LineCreator, so appending the vertical
            // lines to it alters no stored state.
            var lines = CalcHorizontal();
            lines.AddRange(CalcVertical());
            return lines;
        }

        protected virtual List<Line> CalcHorizontal()
        {
            return LineCreator(0);
        }

        protected virtual List<Line> CalcVertical()
        {
            return LineCreator(90);
        }

        /// <summary>
        /// BackwardDiagonal rotates by 45 degrees and ForwardDiagonal by 135; the drawn direction
        /// is the horizontal sweep carried back by the inverse matrix.
        /// </summary>
        protected virtual List<Line> CalcBackwardDiagonal()
        {
            return LineCreator(45);
        }

        protected virtual List<Line> CalcForwardDiagonal()
        {
            return LineCreator(135);
        }

        protected virtual List<Line> CalcDiagonalCross()
        {
            var lines = CalcBackwardDiagonal();
            lines.AddRange(CalcForwardDiagonal());
            return lines;
        }

        #endregion

        #region 算线帮上下均匀分布间距的多边形区域斜砖图

        /// <summary>
        /// 算封闭图形矢量线内多边形斜砖图
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="style"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        public virtual List<Line> Calc(Polygon polygon, HatchStyle style, double period)
        {
            // Validation runs before any property is assigned, so a rejected call leaves the
            // previous shape, Period and LineCreator in place.
            CheckHatchSettings(style, period);
            Polygon = polygon;
            Period = period;
            LineCreator = CreatePolygonLines;
            // CheckHatchSettings has turned away a style not in StyleCalcDict; the ?? fallback only
            // covers a null delegate.
            return StyleCalcDict[style]?.Invoke() ?? new List<Line>();
        }

        public virtual List<Line> Calc(PolygonSurface surface, HatchStyle style, double period)
        {
            CheckHatchSettings(style, period);
            Surface = surface;
            Period = period;
            LineCreator = CreateSurfaceLines;
            return StyleCalcDict[style]?.Invoke() ?? new List<Line>();
        }

        /// <summary>
        /// Both Calc overloads call this in every build, before the style is looked up.
        /// </summary>
        protected virtual void CheckHatchSettings(HatchStyle style, double period)
        {
            if (!SupportedStyles.Contains(style))
            {
                throw new Exception(string.Format("{0} unsupported", style));
            }

            // CompareTo rejects zero and negative spacing, and NaN too, since Double.CompareTo
            // orders NaN below every number.
            if (period.CompareTo(0) <= 0)
            {
                throw new Exception("Hatch line period must bigger than 0");
            }
        }

        protected virtual List<Line> CreatePolygonLines(float degree)
        {
            var matrix = new Matrix();
            matrix.Rotate(degree);
            // Rotation works on a clone so the caller's Polygon keeps its coordinates; only the
            // result lines are transformed back.
            var rotatedPolygon = Polygon.Clone() as Polygon;
            rotatedPolygon.Transform(matrix);

            List<Line> lines = new List<Line>();
            var bound = rotatedPolygon.Bound;
            var curY = bound.Bottom;
            var isClockwise = rotatedPolygon.IsClockwise;
            // The first line lies one Period above Bottom, and a line at or past Top ends the
            // loop, so no line lies on the bounding edges. Bottom 0, Top 10, Period 3 gives y = 3,
            // 6, 9. Calc has checked that Period is above zero, so the loop ends.
            while (true)
            {
                curY += Period;
                if (curY >= bound.Top)
                {
                    break;
                }

                var curLine = new Line(bound.Left, curY, bound.Right, curY);
                // Each sweep line spans the full rotated bounding box from Left to Right, so
                // CutSegOutOf alone decides which parts remain; all pieces from one sweep are
                // appended together.
                var cutLines = GeomCalc.CutSegOutOf(rotatedPolygon, isClockwise, curLine);
                lines.AddRange(cutLines);
            }

            // Inverting the same matrix undoes the rotation, and each clipped piece is transformed
            // in place back into the original shape's coordinates.
            matrix.Invert();
            foreach (var line in lines)
            {
                line.Transform(matrix);
            }

            return lines;
        }
        /// <summary>
        /// Same sweep, Period spacing and stopping rule as CreatePolygonLines, but clipping a
        /// PolygonSurface through CutLineSegByOverlap with no orientation argument.
        /// </summary>
        protected virtual List<Line> CreateSurfaceLines(float degree)
        {
            var matrix = new Matrix();
            matrix.Rotate(degree);
            var rotatedSurface = Surface.Clone() as PolygonSurface;
            rotatedSurface.Transform(matrix);

            List<Line> lines = new List<Line>();
            var bound = rotatedSurface.Bound;
            var curY = bound.Bottom;
            while (true)
            {
                curY += Period;
                if (curY >= bound.Top)
                {
                    break;
                }
                var curLine = new Line(bound.Left, curY, bound.Right, curY);
                var cutLines = GeomCalc.CutLineSegByOverlap(curLine, rotatedSurface);
                lines.AddRange(cutLines);
            }

            matrix.Invert();
            foreach (var line in lines)
            {
                line.Transform(matrix);
            }

            return lines;
        }
        #endregion
    }
}
