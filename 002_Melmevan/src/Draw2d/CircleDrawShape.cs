/*
 * Draw shape wrapping a CircleShape whose Arc may be a full circle or a partial arc. It paints
 * fill and outline according to the two surface flags and answers hit tests through GeomCalc. It
 * offers the arc for snapping, plus its end points when the arc is partial. It writes itself to
 * DXF and SFC through base helpers, and its bound is the arc's bound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 圆绘图的形状
    /// </summary>
    public class CircleDrawShape : AbstractSurfaceDrawShape
    {
        /// <summary>
        /// 圆形状
        /// </summary>
        public CircleShape CircleShape { get; set; }
        #region constructor
        /// <summary>
        /// The shape serves as its own owner and is made selectable and snappable.
        /// </summary>
        public CircleDrawShape(CircleShape shape) : this(shape, shape, true, true)
        { }
        public CircleDrawShape(object owner, CircleShape shape) : this(owner, shape, true, true)
        { }
        public CircleDrawShape(object owner, CircleShape shape, bool selectable, bool snappable) : base(owner, selectable, snappable)
        {
            CircleShape = shape;
        }
        #endregion
        /// <summary>
        /// Counts as a point when the scaled radius is at most 2: radius 5 at scale 0.4 gives 2, so
        /// it counts.
        /// </summary>
        public override bool ScaleToBePoint(float scale)
        {
            return (CircleShape.Arc.Radius * scale).CompareTo(2d) <= 0;
        }
        public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            if (!IsOverlap(clip, geomCalc))
            {
                return;
            }
            // Fill is painted first, so the outline drawn next sits on top of it.
            if (FillEnabled)
            {
                FillArc(g, CircleShape.Arc, CircleShape.DrawOption, scale);
            }
            if (FrameEnabled)
            {
                DrawArc(g, CircleShape.Arc, CircleShape.DrawOption.LineDrawOption, scale);
            }
        }
        /// <summary>
        /// onLine is not used; the test depends only on the rectangle and the arc.
        /// </summary>
        public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IsIntersectWith(rect, CircleShape.Arc);
        }
        /// <summary>
        /// Passes true to GeomCalc.IsOverlapped whatever onLine is.
        /// </summary>
        public override bool IsOverlappedWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IsOverlapped(rect, CircleShape.Arc, true);
        }
        /// <summary>
        /// A full circle has no end points, so nothing is added for it.
        /// </summary>
        public override void GetSpecialSnapplePoints(List<PointD> points)
        {
            if (CircleShape.Arc.IsCircle)
            {
                return;
            }
            points.Add(CircleShape.Arc.StartPoint);
            points.Add(CircleShape.Arc.EndPoint);
        }
        public override double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            // Distance to the outline is the distance to the centre minus the radius, taken
            // absolute, and it measures to the whole circle through the arc. With centre (0,0) and
            // radius 5, point (3,4) gives 0 and the centre gives 5.
            return Math.Abs(geomCalc.CalcLength(p, CircleShape.Arc.Center) - CircleShape.Arc.Radius);
        }
        public override List<PointD> GetVertexes()
        {
            List<PointD> vertexes = new List<PointD>();
            if (CircleShape.Arc.IsCircle)
            {
                return vertexes;
            }
            vertexes.Add(CircleShape.Arc.StartPoint);
            vertexes.Add(CircleShape.Arc.EndPoint);
            return vertexes;
        }
        public override void Transform(Matrix matrix)
        {
            CircleShape.Transform(matrix);
        }
        public override object Clone()
        {
            // MemberwiseClone shares references, so the CircleShape is cloned to give the copy its
            // own geometry and option.
            CircleDrawShape rlt = (CircleDrawShape)MemberwiseClone();
            rlt.CircleShape = (CircleShape)rlt.CircleShape.Clone();
            return rlt;
        }
        public override void GetSnappleLines(List<Line> lines)
        {
        }
        public override void GetSnappleArcs(List<Arc> arcs)
        {
            arcs.Add(CircleShape.Arc);
        }
        protected override RectangleD CalcBound()
        {
            // Null when either the shape or its arc is missing.
            return CircleShape?.Arc?.Bound;
        }
        public override void SaveDrawInfo(DrawInfoStatistics statistics)
        {
            base.SaveDrawInfo(statistics);
            statistics.SavePaintInfo(this, CircleShape.DrawOption);
        }
        public override void ToDxf(DxfWriterInfo writerInfo, DXFLib.Table.DxfLayer dxfLayer)
        {
            ToDxfCircle(writerInfo, CircleShape, CircleShape.DrawOption, dxfLayer);
        }
        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode)
        {
            ToSfcCircle(writerInfo, layerCode, CircleShape, CircleShape.DrawOption);
        }
        public override int ToSfcCurveOrgFeatures(SfcWriterInfo writerInfo, int layerCode)
        {
            // Only a filled circle with a plain colour fill is written as a curve-org feature; the
            // return is the count written, 0 or 1.
            if (!FillEnabled || !(CircleShape.DrawOption.FillOption is ColorFillOption))
            {
                return 0;
            }
            ToSfcCircle(writerInfo, layerCode, CircleShape, CircleShape.DrawOption);
            ToSfcCurveOrgFeatures(writerInfo, layerCode, CircleShape.DrawOption.LineDrawOption);
            return 1;
        }
    }
}
