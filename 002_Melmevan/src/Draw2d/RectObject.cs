/*
 * Defines a comparison that orders float rectangles by left edge and then by right edge, and the
 * abstract base for table layout cells. A RectObject computes its Bound lazily: reading Bound
 * while it is null calls CollectInfo, and subclasses use CollectInfo to measure themselves and
 * store Bound. InnerBound and InnerVertexBound derive areas from Bound and Padding. The static
 * CalcBound helpers merge the bounds of child objects into one rectangle.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System;
using System.Windows.Forms;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 自左向右遍历
    /// </summary>
    public class RectangleFSorter
    {
        public int Compare(ref RectangleF x, ref RectangleF y)
        {
            // Rectangles with the same Left fall back to Right, so 0..5 sorts before 0..7. The
            // parameters are by ref and the class does not implement IComparer, so callers call
            // Compare directly, usually through Instance.
            int res = x.Left.CompareTo(y.Left);
            if (res == 0)
            {
                res = x.Right.CompareTo(y.Right);
            }
            return res;
        }

        public static RectangleFSorter Instance { get; private set; } = new RectangleFSorter();
    }

    /// <summary>
    /// 方案表格数据抽象类
    /// </summary>
    public abstract class RectObject
    {
        private RectangleD bound;

        public abstract void CollectInfo();
        public abstract void Translate(double offsetX, double offsetY);

        public BorderVisibilities BorderVisibilities
        {
            get;
            set;
        }
        public SurfaceDrawOption BgDrawOpt
        {
            get;
            set;
        }
        public Padding Padding
        {
            get;
            set;
        }
        public RectangleD Bound
        {
            get
            {
                if (bound == null)
                {
                    // An override of CollectInfo has to set Bound, because the getter returns the
                    // field right after calling it.
                    CollectInfo();
                }
                return bound;
            }
            set { bound = value; }
        }
        public RectangleD InnerBound
        {
            get
            {
                RectangleD r = Bound;
                PointD c = r.CenterD;
                // Shrinks Bound about its centre by the padding on each side. A 20x10 bound with
                // padding 1 all round gives an 18x8 rectangle with the same centre.
                return RectangleD.FromCenter(c.X, c.Y, r.Width - Padding.Left - Padding.Right, r.Height - Padding.Top - Padding.Bottom);
            }
        }
        /// <summary>
        /// 将形状放在正方形内，考虑布局时顶点不会相交的随便一块区域
        /// </summary>
        public RectangleD InnerVertexBound
        {
            get
            {
                RectangleD r = Bound;
                PointD c = r.CenterD;
                double width = r.Width - Padding.Left - Padding.Right;
                double height = r.Height - Padding.Top - Padding.Bottom;
                // The square's side equals the diagonal of the inner area, so that area fits
                // inside at any rotation about its centre. A width of 6 and height of 8 give a
                // half-diagonal of 5 and a 10x10 square.
                double halfDiagLen = Math.Sqrt(width * width / 4 + height * height / 4);
                RectangleD rect = RectangleD.FromCenter(c.X, c.Y, halfDiagLen * 2, halfDiagLen * 2);
                return rect;
            }
        }

        public virtual void SetRectDrawOpt(BorderVisibilities visibilities, SurfaceDrawOption bgDrawOpt)
        {
            BorderVisibilities = visibilities;
            BgDrawOpt = bgDrawOpt;
        }

        protected static RectangleD CalcBound(List<RectObject> rectObjs)
        {
            // Coordinates are y-up: Bottom is the minimum and Top the maximum, and the result is
            // built from its left-bottom corner.
            double left = double.MaxValue, right = double.MinValue, bottom = double.MaxValue, top = double.MinValue;
            for (int i = 0; i < rectObjs.Count; i++)
            {
                RectangleD r = rectObjs[i].Bound;
                left = Math.Min(left, r.Left);
                right = Math.Max(right, r.Right);
                bottom = Math.Min(bottom, r.Bottom);
                top = Math.Max(top, r.Top);
            }
            return new RectangleD(left, bottom, right - left, top - bottom);
        }

        protected static RectangleD CalcBound(List<RectObject> rectObjs, Dictionary<int, PointD> offsetDict)
        {
            double left = double.MaxValue, right = double.MinValue, bottom = double.MaxValue, top = double.MinValue;
            for (int i = 0; i < rectObjs.Count; i++)
            {
                // Offsets are keyed by list index, so offsetDict needs an entry for every index
                // from 0 to Count-1. Each child's bound is measured as if it were already shifted
                // by its offset.
                PointD offset = offsetDict[i];
                RectangleD r = rectObjs[i].Bound;
                left = Math.Min(left, r.Left + offset.X);
                right = Math.Max(right, r.Right + offset.X);
                bottom = Math.Min(bottom, r.Bottom + offset.Y);
                top = Math.Max(top, r.Top + offset.Y);
            }
            return new RectangleD(left, bottom, right - left, top - bottom);
        }

        /// <summary>
        /// This and the two layer kinds below all start at -1.
        /// </summary>
        public int DxfLineLayerKind
        {
            get;
            set;
        } = -1;

        public int DxfSurfaceLayerKind
        {
            get;
            set;
        } = -1;

        public int DxfTextLayerKind
        {
            get;
            set;
        } = -1;
        public abstract void VisitAll(Action<RectObject> visitor);
    }
}
