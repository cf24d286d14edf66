/*
 * Axis-aligned rectangle in double precision, where Y is the bottom edge and Top is Y + Height, so
 * it assumes an upward y axis. The stored X, Y, Width and Height drive every edge, center, corner
 * list and polygon, and these are rebuilt on each read. Transform and Scale rewrite the four
 * values in place and then raise Transformed through OnTransformed. UnionWith, JoinWith and the
 * setters change the values without raising it. Nested comparers order rectangles by one chosen
 * edge.
 */
using Melmevan.Undo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 矩形类
    /// </summary>
    [Serializable]
    public class RectangleD : ICloneable
    {
        /// <summary>
        /// Moves half the size back from the center: center (10,10) with w 4 and h 2 gives X 8, Y
        /// 9.
        /// </summary>
        public static RectangleD FromCenter(double x, double y, double w, double h)
        {
            return new RectangleD(x - w / 2, y - h / 2, w, h);
        }
        /// <summary>
        /// The source's Top goes into Y, which this class reads as Bottom.
        /// </summary>
        public static RectangleD From(Rectangle r)
        {
            return new RectangleD(r.Left, r.Top, r.Width, r.Height);
        }
        public static RectangleD From(RectangleF r)
        {
            return new RectangleD(r.Left, r.Top, r.Width, r.Height);
        }


        /// <summary>
        /// Raised only by Transform and Scale, after the new values are stored.
        /// </summary>
        public event EventHandler Transformed;

        [XmlAttribute("X")]
        public double X { get; set; }

        [XmlAttribute("Y")]
        public double Y { get; set; }

        [XmlAttribute("Width")]
        public double Width { get; set; }

        [XmlAttribute("Height")]
        public double Height { get; set; }

        /// <summary>
        /// 左边
        /// </summary>
        public double Left
        {
            get
            {
                return X;
            }
        }

        /// <summary>
        /// 右边
        /// </summary>
        public double Right
        {
            get
            {
                return Left + Width;
            }
        }

        /// <summary>
        /// 下边
        /// </summary>
        public double Bottom
        {
            get
            {
                return Y;
            }
        }

        /// <summary>
        /// 上边
        /// </summary>
        public double Top
        {
            // Y is the bottom, so Top lies above it: Y 1 with Height 3 gives Top 4.
            get
            {
                return Bottom + Height;
            }
        }

        public double CenterX
        {
            get
            {
                return Left + Width / 2;
            }
        }

        public double CenterY
        {
            get
            {
                return Bottom + Height / 2;
            }
        }

        /// <summary>
        /// The left and right edges run from bottom to top, while the top and bottom edges run from
        /// left to right.
        /// </summary>
        public Line LeftEdge
        {
            get
            {
                return new Line(Left, Bottom, Left, Top);
            }
        }

        public Line TopEdge
        {
            get
            {
                return new Line(Left, Top, Right, Top);
            }
        }

        public Line RightEdge
        {
            get
            {
                return new Line(Right, Bottom, Right, Top);
            }
        }

        public Line BottomEdge
        {
            get
            {
                return new Line(Left, Bottom, Right, Bottom);
            }
        }

        public List<Line> Edges
        {
            get
            {
                // Built fresh on every read in the order top, left, bottom, right, so changes to
                // the list do not affect the rectangle.
                return new List<Line>() { TopEdge, LeftEdge, BottomEdge, RightEdge };
            }
        }

        public PointD CenterD
        {
            get
            {
                return new PointD(CenterX, CenterY);
            }
        }

        public PointF CenterF
        {
            get
            {
                // The float cast can drop precision for large or finely fractional coordinates.
                return new PointF((float)CenterX, (float)CenterY);
            }
        }

        public RectangleD() { }

        public RectangleD(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public RectangleD(PointF p1, PointF p2)
        {
            SetByPoint(p1.X, p1.Y, p2.X, p2.Y);
        }

        public RectangleD(PointD p1, PointD p2)
        {
            SetByPoint(p1.X, p1.Y, p2.X, p2.Y);
        }

        /// <summary>
        /// Normalizes any two opposite corners, so width and height are never negative: (5,1) and
        /// (2,4) give X 2, Y 1, Width 3, Height 3.
        /// </summary>
        public void SetByPoint(double x1, double y1, double x2, double y2)
        {
            X = Math.Min(x1, x2);
            Y = Math.Min(y1, y2);
            Width = Math.Max(x1, x2) - X;
            Height = Math.Max(y1, y2) - Y;
        }

        public void SetByRect(RectangleD rect)
        {
            // SetByPoint takes the min and max on each axis, so passing Top before Bottom still
            // gives the same box.
            SetByPoint(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public RectangleD Inflect(double xOffset, double yOffset)
        {
            // Moves each side inward by the offset, so the size shrinks by twice the offset.
            // Negative offsets grow the box, and large ones can make Width or Height negative.
            return new RectangleD(Left + xOffset, Bottom + yOffset, Width - xOffset * 2, Height - yOffset * 2);
        }

        public RectangleD Expand(System.Windows.Forms.Padding padding)
        {
            // Padding.Size sums the opposite sides, so Width grows by Left plus Right padding and
            // Height by Top plus Bottom.
            return new RectangleD(Left - padding.Left, Bottom - padding.Bottom, Width + padding.Size.Width, Height + padding.Size.Height);
        }

        /// <summary>
        /// Inclusive on all four sides, so a point lying exactly on an edge counts as inside.
        /// </summary>
        public bool Contains(PointD p)
        {
            if (Left.CompareTo(p.X) > 0) { return false; }
            if (Right.CompareTo(p.X) < 0) { return false; }
            if (Top.CompareTo(p.Y) < 0) { return false; }
            if (Bottom.CompareTo(p.Y) > 0) { return false; }

            return true;
        }

        public RectangleF ToRectangleF()
        {
            // Copies X, Y, Width and Height directly with no flip of the y axis.
            return new RectangleF((float)X, (float)Y, (float)Width, (float)Height);
        }

        public Rectangle ToRectangle()
        {
            // The int casts truncate toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
            return new Rectangle((int)X, (int)Y, (int)Width, (int)Height);
        }

        public virtual object Clone()
        {
            // Shallow copy. The Transformed event's backing delegate is copied too, so the clone
            // starts with the same subscribers.
            return MemberwiseClone();
        }

        public virtual Polygon ToPolygon(bool clockwise)
        {
            return new Polygon(GetVertexes(clockwise));
        }


        /// <summary>
        /// Both orders start at the top-right corner. With y pointing up, the false branch goes
        /// counterclockwise and the true branch goes clockwise.
        /// </summary>
        public virtual List<PointD> GetVertexes(bool clockwise)
        {
            if (!clockwise)
            {
                return new List<PointD>()
                {
                    new PointD(Right,Top),
                    new PointD(Left,Top),
                    new PointD(Left,Bottom),
                    new PointD(Right,Bottom)
                };
            }
            else
            {
                return new List<PointD>()
                {
                    new PointD(Right,Top),
                    new PointD(Right,Bottom),
                    new PointD(Left,Bottom),
                    new PointD(Left,Top)
                };
            }
        }

        public virtual IMememto TransformUndoable(Matrix matrix)
        {
            // Built before Transform runs and names the four stored properties, so it is created
            // while they still hold their old values.
            PropertiesMememto re = new PropertiesMememto(this, new List<string>() { "X", "Y", "Width", "Height" }, "");
            Transform(matrix);
            return re;
        }

        /// <summary>
        /// Maps only the bottom-left and top-right corners, then takes their bounding box. Under
        /// rotation the other two corners are ignored: a 90 degree turn of (0,0)-(2,1) gives the
        /// corners (0,0) and (-1,2), which yields X -1, Y 0, Width 1, Height 2.
        /// </summary>
        public virtual void Transform(Matrix matrix)
        {
            PointD p1 = new PointD(Left, Bottom);
            PointD p2 = new PointD(Right, Top);

            p1.Transform(matrix);
            p2.Transform(matrix);

            // Min and max reorder the corners, which keeps the size non-negative after flips or
            // rotations.
            double l = Math.Min(p1.X, p2.X);
            double r = Math.Max(p1.X, p2.X);
            double b = Math.Min(p1.Y, p2.Y);
            double t = Math.Max(p1.Y, p2.Y);

            X = l;
            Y = b;
            Width = r - l;
            Height = t - b;

            OnTransformed();
        }

        /// <summary>
        /// Scales about the origin, so the position moves as well: (1,2,3,4) scaled by 2 becomes
        /// (2,4,6,8).
        /// </summary>
        public virtual void Scale(double scale)
        {
            X *= scale;
            Y *= scale;
            Width *= scale;
            Height *= scale;

            OnTransformed();
        }

        /// <summary>
        /// Override point for subclasses. An override that skips FireTransformed stops the event
        /// from firing.
        /// </summary>
        protected virtual void OnTransformed()
        {
            FireTransformed();
        }

        protected void FireTransformed()
        {
            // The null-conditional call does nothing when there are no subscribers.
            Transformed?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            // For example, X 1, Y 2, Width 3, Height 4 prints (L1,B2)-(R4,T6):[W3,H4].
            return string.Format("(L{0},B{1})-(R{2},T{3}):[W{4},H{5}]", Left, Bottom, Right, Top, Width, Height);
        }

        /// <summary>
        /// 合并
        /// </summary>
        /// <param name="r"></param>
        public void UnionWith(RectangleD r)
        {
            // Grows this rectangle in place to the smallest box covering both. It does not raise
            // Transformed.
            double l = Math.Min(Left, r.Left);
            double ri = Math.Max(Right, r.Right);
            double b = Math.Min(Bottom, r.Bottom);
            double t = Math.Max(Top, r.Top);

            X = l;
            Y = b;
            Width = ri - l;
            Height = t - b;
        }

        /// <summary>
        /// 取交集
        /// </summary>
        /// <param name="r"></param>
        public void JoinWith(RectangleD r)
        {
            // Shrinks this rectangle in place to the overlap of the two boxes.
            double l = Math.Max(Left, r.Left);
            double ri = Math.Min(Right, r.Right);
            double b = Math.Max(Bottom, r.Bottom);
            double t = Math.Min(Top, r.Top);

            X = l;
            Y = b;
            // Disjoint boxes give zero size rather than negative: the spans [0,2] and [3,5] give X
            // 3 with Width 0.
            Width = Math.Max(0, ri - l);
            Height = Math.Max(0, t - b);
        }

        /// <summary>
        /// Each sorter exposes one shared Instance, because it holds no state.
        /// </summary>
        public class LeftSorter : EdgeSorter
        {
            public static readonly LeftSorter Instance = new LeftSorter();

            protected override double GetCompareValue(RectangleD r)
            {
                return r.Left;
            }
        }

        public class RightSorter : EdgeSorter
        {
            public static readonly RightSorter Instance = new RightSorter();

            protected override double GetCompareValue(RectangleD r)
            {
                return r.Right;
            }
        }

        public class TopSorter : EdgeSorter
        {
            public static readonly TopSorter Instance = new TopSorter();

            protected override double GetCompareValue(RectangleD r)
            {
                return r.Top;
            }
        }

        public class BottomSorter : EdgeSorter
        {
            public static readonly BottomSorter Instance = new BottomSorter();

            protected override double GetCompareValue(RectangleD r)
            {
                return r.Bottom;
            }
        }

        public abstract class EdgeSorter : IComparer<RectangleD>
        {
            protected abstract double GetCompareValue(RectangleD r);

            /// <summary>
            /// Uses double.CompareTo, so NaN sorts before every number and equal edges compare as
            /// 0.
            /// </summary>
            public int Compare(RectangleD r1, RectangleD r2)
            {
                double v1 = GetCompareValue(r1);
                double v2 = GetCompareValue(r2);
                return v1.CompareTo(v2);
            }
        }
    }
}
