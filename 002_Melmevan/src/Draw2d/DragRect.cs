/*
 * Tracks a rectangle dragged from a fixed start point P1 to a moving point P2, generic over a
 * comparable coordinate type. The Min and Max properties pick the smaller and larger value on each
 * axis, so the rectangle comes out the same whichever way the drag went. DirectDirect classifies
 * the drag into one of four diagonal directions, and Top0 decides whether smaller or larger Y
 * counts as top. The integer and double subclasses add point-based constructors and UpdateP2
 * overloads and build rectangles from the normalised bounds.
 */
using System.Drawing;

namespace Melmevan.Draw2d
{
    public abstract class AbstractDragRect<T> where T:System.IComparable
    {
        #region Properties

        public bool Top0 { get; set; }
        public T P1X { get; set; }
        public T P1Y { get; set; }
        public T P2X { get; set; }
        public T P2Y { get; set; }

        /// <summary>
        /// With P1X 10 and P2X 4, MinX is 4 and MaxX is 10. On a tie either side gives the same
        /// value.
        /// </summary>
        public T MinX { get { return P1X.CompareTo(P2X)<0 ? P1X : P2X; } }
        public T MinY { get { return P1Y.CompareTo(P2Y)<0 ? P1Y : P2Y; } }
        public T MaxX { get { return P1X.CompareTo(P2X)>0 ? P1X : P2X; } }
        public T MaxY { get { return P1Y.CompareTo(P2Y)>0 ? P1Y : P2Y; } }

        /// <summary>
        /// With Top0 false, y runs upwards, so the larger Y is the top. Equal coordinates fall to
        /// the right/bottom cases, so None is never returned.
        /// </summary>
        public DragDirect DirectDirect
        {
            get
            {
                bool c1 = P1X.CompareTo(P2X) < 0;
                // c2 is true when P1 is the top point. For example, with Top0 true, P1 (0,5) and
                // P2 (8,20), c1 and c2 are both true, which gives LTBR.
                bool c2 = Top0 ? P1Y.CompareTo(P2Y) < 0 : P1Y.CompareTo(P2Y) > 0;
                if (c1 && c2) { return DragDirect.LTBR; }
                if (c1 && !c2) { return DragDirect.LBRT; }
                if (!c1 && c2) { return DragDirect.RTLB; }
                if (!c1 && !c2) { return DragDirect.RBLT; }
                return DragDirect.None;
            }
        }
        #endregion

        protected AbstractDragRect()
        { }
        /// <summary>
        /// P2 stays at the type's default, zero for int and double, until UpdateP2 is called, so
        /// Min and Max include the origin before then.
        /// </summary>
        protected AbstractDragRect(bool top0, T p1x, T p1y)
        {
            Top0 = top0;
            P1X = p1x;
            P1Y = p1y;
        }

        #region 座標更新

        /// <summary>
        /// Called repeatedly as the pointer moves, while P1 keeps the drag's start point.
        /// </summary>
        public virtual void UpdateP2(T p2x, T p2y)
        {
            P2X = p2x;
            P2Y = p2y;
        }
        #endregion
    }

    public class DragRect : AbstractDragRect<int>
    {
        #region Properties

        /// <summary>
        /// Width and height come from Max minus Min, so they are never negative whatever the drag
        /// direction.
        /// </summary>
        public Rectangle Rect { get { return new Rectangle(MinX, MinY, MaxX - MinX, MaxY - MinY); } }

        #endregion
        public DragRect(bool top0, Point p1) : this(top0, p1.X, p1.Y)
        { }
        public DragRect(bool top0, int p1x, int p1y) : base(top0, p1x, p1y)
        { }

        #region 座標更新

        public virtual void UpdateP2(Point p2)
        {
            UpdateP2(p2.X, p2.Y);
        }
        #endregion
    }
    public class DragRectD : AbstractDragRect<double>
    {
        #region Properties

        /// <summary>
        /// Each bound is truncated before subtracting. MinX 1.7 and MaxX 3.2 give x 1 and width 2,
        /// whereas RectD gives width 1.5.
        /// </summary>
        public Rectangle Rect { get { return new Rectangle((int)MinX, (int)MinY,
                                                           (int)MaxX-(int)MinX, (int)MaxY - (int)MinY); } }
        public RectangleD RectD { get { return new RectangleD(MinX, MinY, MaxX - MinX, MaxY - MinY); } }
           
        #endregion
        public DragRectD(bool top0, PointD p1) : this(top0, p1.X, p1.Y)
        { }
        public DragRectD(bool top0, double p1x, double p1y) : base(top0, p1x, p1y)
        { }

        #region 座標更新

        public virtual void UpdateP2(PointD p2)
        {
            UpdateP2(p2.X, p2.Y);
        }
        /// <summary>
        /// Integer screen points widen to double without loss.
        /// </summary>
        public virtual void UpdateP2(System.Drawing.Point p2)
        {
            UpdateP2(p2.X, p2.Y);
        }

        #endregion
    }

}
