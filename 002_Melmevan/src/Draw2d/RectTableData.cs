/*
 * Implements the cells of a table layout: a fixed blank rectangle, a padded text cell, and column
 * and row containers that stack their children. Layout happens in two phases. CollectInfo measures
 * every child and computes, for each index, the offset that would place the children one after
 * another. It then stores the combined bound with those offsets applied, without moving anything.
 * Translate then moves each child by its offset plus the requested shift and recomputes Bound from
 * the children's new positions. Containers call the same methods on their children, so nesting
 * works, and VisitAll and SetRectDrawOpt walk the tree the same way, parent first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 空白矩阵
    /// </summary>
    public class BlankRect : RectObject
    {
        public BlankRect(RectangleD r) : this(r.X, r.Y, r.Width, r.Height)
        {
        }
        public BlankRect(double x, double y, double w, double h) : this(x, y, w, h, new Padding())
        {
        }

        public BlankRect(double x, double y, double w, double h, Padding padding)
        {
            // Bound is the given rectangle grown by the padding, so x, y, w and h describe the
            // inner area. For example, 10x5 with padding 2 all round gives a 14x9 bound.
            Bound = new RectangleD(x, y, w, h).Expand(padding);
            Padding = padding;
        }

        /// <summary>
        /// Bound is fixed in the constructor, so there is nothing left to measure.
        /// </summary>
        public override void CollectInfo()
        {
        }

        public override void Translate(double offsetX, double offsetY)
        {
            // Shifts the existing RectangleD in place rather than replacing it, so any holder of
            // this Bound object sees the move.
            Bound.X += offsetX;
            Bound.Y += offsetY;
        }

        public override void VisitAll(Action<RectObject> visitor)
        {
            visitor(this);
        }
    }

    public class TextRect : RectObject
    {
        /// <summary>
        /// Shared by every TextRect and reset before each use, so each translation starts from
        /// identity.
        /// </summary>
        protected static Matrix staticMatrix = new Matrix();
        public TextDrawShape Text
        {
            get;
            set;
        }

        /// <summary>
        /// With the default padding of 1 on every side, a 30x10 text bound becomes a 32x12 cell.
        /// </summary>
        public TextRect(TextDrawShape txt) : this(txt, new Padding(1, 1, 1, 1))
        {
        }

        public TextRect(TextDrawShape txt, Padding padding)
        {
            Text = txt;
            Padding = padding;
        }

        public override void VisitAll(Action<RectObject> visitor)
        {
            visitor(this);
        }

        public override void CollectInfo()
        {
            Bound = Text.Bound.Expand(Padding);
        }

        public override void Translate(double offsetX, double offsetY)
        {
            // The text is moved with a translation matrix, and Bound is then rebuilt from the
            // moved text, so the cell and its text move together.
            staticMatrix.Reset();
            staticMatrix.Translate((float)offsetX, (float)offsetY);
            Text.Transform(staticMatrix);
            Bound = Text.Bound.Expand(Padding);
        }
    }

    /// <summary>
    /// 列形状数据
    /// </summary>
    public class RectColData : RectObject
    {
        public StringAlignment Aligment
        {
            get;
            set;
        }

        public List<RectObject> RectObjects
        {
            get;
            set;
        }

        public int Count { get { return RectObjects?.Count ?? 0; } }   
        
        /// <summary>
        /// Maps each child index to the shift that places that child in the column. CollectInfo
        /// fills it and Translate reads it, so CollectInfo must run before Translate.
        /// </summary>
        protected Dictionary<int, PointD> OffsetDict
        {
            get;
            set;
        }

        public RectColData(StringAlignment aligment) : this(new List<RectObject>(), aligment)
        {
        }

        public RectColData(List<RectObject> rectObjects, StringAlignment aligment) : this(rectObjects, aligment, new Padding())
        {
        }

        public RectColData(List<RectObject> rectObjects, StringAlignment aligment, Padding padding)
        {
            RectObjects = rectObjects;
            Aligment = aligment;
            Padding = padding;
        }

        public void Add(RectObject rectObj)
        {
            // Adding a child does not refresh Bound or OffsetDict, which still describe the
            // children as they were at the last CollectInfo.
            RectObjects.Add(rectObj);
        }


        public override void VisitAll(Action<RectObject> visitor)
        {
            // Pre-order walk: this container is visited first, then each child, and nested
            // containers recurse.
            visitor(this);
            for (int i = 0; i < RectObjects.Count; i++)
            {
                RectObjects[i].VisitAll(visitor);
            }
        }

        public override void SetRectDrawOpt(BorderVisibilities visibilities, SurfaceDrawOption bgDrawOpt)
        {
            // Applies the same border and background options to this container and its whole
            // subtree.
            base.SetRectDrawOpt(visibilities, bgDrawOpt);
            for (int i = 0; i < RectObjects.Count; i++)
            {
                RectObjects[i].SetRectDrawOpt(visibilities, bgDrawOpt);
            }
        }

        public override void Translate(double offsetX, double offsetY)
        {
            // Each child moves by its layout offset plus the shared shift. Bound is then the plain
            // union of the moved children, which now sit at their final positions.
            for (int i = 0; i < RectObjects.Count; i++)
            {
                PointD offset = OffsetDict[i];
                RectObjects[i].Translate(offset.X + offsetX, offset.Y + offsetY);
            }
            Bound = CalcBound(RectObjects);
        }
        public override void CollectInfo()
        {
            // Children are measured first because the offset passes below read their bounds.
            for (int i = 0; i < RectObjects.Count; i++)
            {
                RectObjects[i].CollectInfo();
            }

            OffsetDict = new Dictionary<int, PointD>();
            // Y runs first because it creates the PointD entries that the X pass then edits in
            // place.
            CalcOffsetY();
            CalcOffsetX();
            Bound = CalcBound(RectObjects, OffsetDict);
        }

        protected virtual void CalcOffsetX()
        {
            switch (Aligment)
            {
                // Far and any value not listed both take the Far branch.
                case StringAlignment.Center:
                    CalcXOffsetByCenter();
                    break;
                case StringAlignment.Near:
                    CalcXOffsetByNear();
                    break;
                case StringAlignment.Far:
                default:
                    CalcXOffsetByFar();
                    break;
            }
        }
        protected virtual void CalcOffsetY()
        {
            // Child 0 is the anchor and keeps offset (0,0). Each later child's top is moved to the
            // running bottom edge, so children stack downward: if child 0's bottom is at 10 and
            // child 1 spans 16..20, its offset is 10-20 = -10, which places it at 6..10, and the
            // running edge becomes 6.
            OffsetDict[0] = new PointD(0, 0);
            double topY = RectObjects[0].Bound.Bottom;
            for (int i = 1; i < RectObjects.Count; i++)
            {
                RectangleD rd = RectObjects[i].Bound;
                OffsetDict[i] = new PointD(0, topY - rd.Top);
                topY -= rd.Height;
            }
        }

        protected virtual void CalcXOffsetByFar()
        {
            // Lines up every child's right edge with child 0's: a right edge of 40 against 50
            // gives an X offset of 10.
            double right = RectObjects[0].Bound.Right;
            for (int i = 1; i < RectObjects.Count; i++)
            {
                RectangleD rd = RectObjects[i].Bound;
                OffsetDict[i].X = right - rd.Right;
            }
        }
        protected virtual void CalcXOffsetByNear()
        {
            // Lines up every child's left edge with child 0's, keeping the Y shift set earlier.
            double left = RectObjects[0].Bound.Left;
            for (int i = 1; i < RectObjects.Count; i++)
            {
                RectangleD rd = RectObjects[i].Bound;
                OffsetDict[i].X = left - rd.Left;
            }
        }
        protected virtual void CalcXOffsetByCenter()
        {
            // Lines up every child's horizontal centre with child 0's.
            double center = RectObjects[0].Bound.CenterX;
            for (int i = 1; i < RectObjects.Count; i++)
            {
                RectangleD rd = RectObjects[i].Bound;
                OffsetDict[i].X = center - rd.CenterX;
            }
        }
    } //ColumData

    /// <summary>
    /// 行形状数据
    /// </summary>
    public class RectRowData : RectObject
    {
        public int Count { get { return RectObjects?.Count ?? 0; } }
        public StringAlignment Aligment
        {
            get;
            set;
        }
        public List<RectObject> RectObjects
        {
            get;
            set;
        }
        /// <summary>
        /// Maps each child index to its shift within the row. CollectInfo fills it and Translate
        /// reads it, so CollectInfo must run first.
        /// </summary>
        protected Dictionary<int, PointD> OffsetDict
        {
            get;
            set;
        }

        public RectRowData(StringAlignment aligment) : this(new List<RectObject>(), aligment)
        {
        }

        public RectRowData(List<RectObject> rectObjects, StringAlignment aligment) : this(rectObjects, aligment, new Padding())
        {
        }

        public RectRowData(List<RectObject> rectObjects, StringAlignment aligment, Padding padding)
        {
            RectObjects = rectObjects;
            Aligment = aligment;
            Padding = padding;
        }

        public void Add(RectObject rectObj)
        {
            RectObjects.Add(rectObj);
        }

        public override void VisitAll(Action<RectObject> visitor)
        {
            visitor(this);
            for (int i = 0; i < RectObjects.Count; i++)
            {
                RectObjects[i].VisitAll(visitor);
            }
        }

        public override void SetRectDrawOpt(BorderVisibilities visibilities, SurfaceDrawOption bgDrawOpt)
        {
            base.SetRectDrawOpt(visibilities, bgDrawOpt);
            for (int i = 0; i < RectObjects.Count; i++)
            {
                RectObjects[i].SetRectDrawOpt(visibilities, bgDrawOpt);
            }
        }

        public override void Translate(double offsetX, double offsetY)
        {
            for (int i = 0; i < RectObjects.Count; i++)
            {
                PointD offset = OffsetDict[i];
                RectObjects[i].Translate(offset.X + offsetX, offset.Y + offsetY);
            }
            Bound = CalcBound(RectObjects);
        }

        public override void CollectInfo()
        {
            for (int i = 0; i < RectObjects.Count; i++)
            {
                RectObjects[i].CollectInfo();
            }

            OffsetDict = new Dictionary<int, PointD>();
            // X runs first here because it creates the entries that the Y pass adjusts. That is
            // the reverse of RectColData's order, for the same reason.
            CalcOffsetX();
            CalcOffsetY();
            Bound = CalcBound(RectObjects, OffsetDict);
        }

        protected virtual void CalcOffsetY()
        {
            switch (Aligment)
            {
                // Far and any value not listed both take the Far branch.
                case StringAlignment.Center:
                    CalcYOffsetByCenter();
                    break;
                case StringAlignment.Near:
                    CalcYOffsetByNear();
                    break;
                case StringAlignment.Far:
                default:
                    CalcYOffsetByFar();
                    break;
            }
        }
        protected virtual void CalcOffsetX()
        {
            // Entry 0 is written even when the list is empty, before the guard returns.
            OffsetDict[0] = new PointD(0, 0);
            if (RectObjects.Count == 0)
            {
                return;
            }
            // Children are laid out left to right from child 0's right edge: if child 0 ends at
            // 30, child 1 at 5..15 shifts by 25 to 30..40, and the running edge becomes 40.
            double left = RectObjects[0].Bound.Right;
            for (int i = 1; i < RectObjects.Count; i++)
            {
                RectangleD rd = RectObjects[i].Bound;
                OffsetDict[i] = new PointD(left - rd.Left, 0);
                left += rd.Width;
            }
        }

        protected virtual void CalcYOffsetByFar()
        {
            if (RectObjects.Count == 0)
            {
                return;
            }
            // Lines up every child's bottom with child 0's: a bottom of 4 against 0 gives a Y
            // offset of -4.
            double bottom = RectObjects[0].Bound.Bottom;
            for (int i = 1; i < RectObjects.Count; i++)
            {
                RectangleD rd = RectObjects[i].Bound;
                OffsetDict[i].Y = bottom - rd.Bottom;
            }
        }
        protected virtual void CalcYOffsetByNear()
        {
            if (RectObjects.Count == 0)
            {
                return;
            }
            // Lines up every child's top with child 0's.
            double top = RectObjects[0].Bound.Top;
            for (int i = 1; i < RectObjects.Count; i++)
            {
                RectangleD rd = RectObjects[i].Bound;
                OffsetDict[i].Y = top - rd.Top;
            }
        }
        protected virtual void CalcYOffsetByCenter()
        {
            if (RectObjects.Count == 0)
            {
                return;
            }
            // Lines up every child's vertical centre with child 0's.
            double center = RectObjects[0].Bound.CenterY;
            for (int i = 1; i < RectObjects.Count; i++)
            {
                RectangleD rd = RectObjects[i].Bound;
                OffsetDict[i].Y = center - rd.CenterY;
            }
        }
    } //RowData
}
