/*
 * Wraps a PolylineShape so it can be drawn, hit-tested, snapped to, measured, transformed and
 * exported as a drawing element. Every operation reads LineShape.Polyline at the moment it is
 * called, so replacing or transforming LineShape shows up in the next draw or query. Drawing uses
 * the option returned by LineDrawOptGetter when it returns one, and otherwise the shape's own
 * DrawOption. Statistics and DXF/SFC export always use the shape's own option.
 */
using DXFLib.Table;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    public class PolylineDrawShape : AbstractDrawShape
    {
        public PolylineShape LineShape
        {
            get;
            set;
        }

        /// <summary>
        /// The shape is also its own owner, and the constructor chain ends with selectable and
        /// snappable set to true and selection priority 0.
        /// </summary>
        public PolylineDrawShape(PolylineShape shape) : this(shape, shape)
        { }

        public PolylineDrawShape(object owner, PolylineShape shape) : this(owner, shape, true, true)
        { }

        public PolylineDrawShape(PolylineShape shape, bool selectable, bool snappable) : this(shape, shape, selectable, snappable)
        { }

        public PolylineDrawShape(object owner, PolylineShape shape, bool selectable, bool snappable) : this(owner, shape, selectable, snappable, 0)
        { }


        public PolylineDrawShape(object owner, PolylineShape shape, bool selectable, bool snappable, int selPriority) : base(owner, selectable, snappable)
        {
            LineShape = shape;
            SelPriority = selPriority;
        }

        #region 绘图操作

        public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            // Nothing is drawn unless the shape overlaps the clip rectangle. A null getter, or a
            // getter that returns null, falls back to LineShape.DrawOption.
            if (!IsOverlap(clip, geomCalc))
            {
                return;
            }
            LineDrawOption opt = LineDrawOptGetter?.Invoke() ?? LineShape.DrawOption;
            DrawLines(g, LineShape.Polyline, opt, scale);
        }

        #endregion

        #region 和其它形状求交操作

        /// <summary>
        /// Returns true as soon as any one edge meets the rectangle, so a polyline with no edges
        /// gives false.
        /// </summary>
        public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            for (int i = 0; i < LineShape.Polyline.EdgeCount; i++)
            {
                if (geomCalc.IsIntersectWith(rect, LineShape.Polyline.GetEdge(i), onLine))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The whole polyline is tested at once through geomCalc, and onLine is not used here.
        /// </summary>
        public override bool IsOverlappedWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            if (geomCalc.IsOverlapped(rect, LineShape.Polyline))
            {
                return true;
            }

            return false;
        }

        #endregion


        #region 吸附效果

        /// <summary>
        /// Appends every vertex to the caller's list without clearing it, and adds nothing when
        /// snapping is off.
        /// </summary>
        public override void GetSpecialSnapplePoints(List<PointD> points)
        {
            if (!Snappable)
            {
                return;
            }
            Polyline polyline = LineShape.Polyline;
            for (int i = 0; i < polyline.VertexCount; i++)
            {
                points.Add(polyline[i]);
            }
        }
        /// <summary>
        /// Like the point version, appends each edge as a Line and adds nothing when snapping is
        /// off.
        /// </summary>
        public override void GetSnappleLines(List<Line> lines)
        {
            if (!Snappable)
            {
                return;
            }
            Polyline polyline = LineShape.Polyline;
            for (int i = 0; i < polyline.EdgeCount; i++)
            {
                lines.Add(polyline.GetEdge(i));
            }
        }

        /// <summary>
        /// A polyline has only straight edges, so it contributes no arcs.
        /// </summary>
        public override void GetSnappleArcs(List<Arc> arcs)
        {
        }

        #endregion

        #region 距离计算相关操作

        public override double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            // Keeps the smallest distance over all edges: edges at 3.0 and 1.5 give 1.5. With no
            // edges the result stays double.MaxValue.
            double distance = double.MaxValue;
            Polyline polyline = LineShape.Polyline;
            for (int i = 0; i < polyline.EdgeCount; i++)
            {
                double curDis = geomCalc.CalcDistanceToLine(polyline.GetEdge(i), p);
                if (curDis.CompareTo(distance) < 0)
                {
                    distance = curDis;
                }
            }
            return distance;
        }

        public override List<PointD> GetVertexes()
        {
            // The list is new, so adding or removing items leaves the polyline unchanged, but its
            // entries are the same PointD objects the polyline holds.
            List<PointD> rlt = new List<PointD>();
            rlt.AddRange(LineShape.Polyline.Vertexes);
            return rlt;
        }

        #endregion

        public override void Transform(Matrix matrix)
        {
            LineShape.Transform(matrix);
        }

        public override object Clone()
        {
            // MemberwiseClone alone would leave both objects sharing one PolylineShape, so
            // LineShape is cloned too, and transforming the copy then leaves the original where it
            // is.
            PolylineDrawShape clone = (PolylineDrawShape)MemberwiseClone();
            clone.LineShape = (PolylineShape)LineShape.Clone();
            return clone;
        }

        protected override RectangleD CalcBound() => LineShape.Polyline.Bound;

        public override void SaveDrawInfo(DrawInfoStatistics statistics)
        {
            base.SaveDrawInfo(statistics);
            // Records LineShape.DrawOption, not the LineDrawOptGetter override that DrawInClip may
            // use.
            statistics.SavePaintInfo(this, LineShape.DrawOption);
        }

        public override void ToDxf(DxfWriterInfo writerInfo, DxfLayer dxfLayer)
        {
            ToDxfLine(writerInfo, dxfLayer, LineShape.Polyline.Vertexes, LineShape.DrawOption, false);
        }

        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode)
        {
            ToSfcPolyLine(writerInfo, layerCode, LineShape.Polyline.Vertexes, LineShape.DrawOption, false);
        }
    }
}
