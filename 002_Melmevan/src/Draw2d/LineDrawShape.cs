/*
 * Draw shape for one straight segment held in a LineShape, which carries both the Line geometry
 * and its LineDrawOption. Drawing, hit tests, distance and bound all hand off to GeomCalc or to
 * the Line itself. Snapping offers the endpoints and optionally the midpoint, gated by Snappable
 * and the per-point flags. DXF and SFC export write the two endpoints with the line's draw option.
 * Every constructor funnels into the six-argument one; the shorter overloads use the shape itself
 * as owner, selection priority 0 and export layer kind 0, and selectable/snappable true when those
 * are not given.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DXFLib.Table;
namespace Melmevan.Draw2d
{
    public class LineDrawShape : AbstractDrawShape
    {
        #region properties
        /// <summary>
        /// Defaults to false, so the midpoint is offered for snapping only after this is set.
        /// </summary>
        public bool MidSnappable
        {
            get;
            set;
        }

        public LineShape LineShape
        {
            get;
            set;
        }
        #endregion

        #region constructor
        public LineDrawShape(LineShape shape)
            : this(shape, shape)
        { }

        public LineDrawShape(object owner, LineShape shape)
            : this(owner, shape, true, true)
        { }

        public LineDrawShape(LineShape shape, bool selectable, bool snappable)
            : this(shape, shape, selectable, snappable)
        { }

        public LineDrawShape(object owner, LineShape shape, bool selectable, bool snappable)
            : this(owner, shape, selectable, snappable, 0)
        { }

        public LineDrawShape(object owner, LineShape shape, bool selectable, bool snappable, int selPriority)
            : this(owner, shape, selectable, snappable, selPriority, 0)
        { }

        /// <summary>
        /// These default to true. They filter GetVertexes as well as snapping.
        /// </summary>
        public bool P1Snappable { get; set; } = true;
        public bool P2Snappable { get; set; } = true;

        public LineDrawShape(object owner, LineShape shape, bool selectable, bool snappable, int selPriority, int exportLayerKind)
            : base(owner, selectable, snappable)
        {
            LineShape = shape;
            SelPriority = selPriority;
            ExportLayerKind =  exportLayerKind;
        }
        #endregion

        #region implement abstract method
        public override bool ScaleToBePoint(float scale)
        {
            // For example, a line of length 10 at scale 0.1 spans 1, which is at most 2, so the
            // result is true.
            return (LineShape.Line.Length * scale).CompareTo(2) <= 0;
        }

        public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            if (IsOverlap(clip, geomCalc))
            {
                DrawLine(g, LineShape.Line, LineShape.DrawOption, scale);
            }
        }

        public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IsIntersectWith(rect, LineShape.Line, onLine);
        }

        public override bool IsOverlappedWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IsOverlapped(rect, LineShape.Line, onLine);
        }

        public override void GetSpecialSnapplePoints(List<PointD> points)
        {
            // Points are added in the order P1, P2, center. All of them are skipped when the shape
            // is not snappable.
            if (!Snappable) return;

            if (P1Snappable)
            {
                points.Add(LineShape.Line.P1);
            }

            if (P2Snappable)
            {
                points.Add(LineShape.Line.P2);
            }

            if (MidSnappable)
            {
                points.Add(LineShape.Line.Center);
            }
        }

        public override void GetSnappleLines(List<Line> lines)
        {
            if (!Snappable) return;

            lines.Add(LineShape.Line);
        }

        public override void GetSnappleArcs(List<Arc> arcs)
        { }

        public override double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            return geomCalc.CalcDistanceToLine(LineShape.Line, p);
        }

        public override List<PointD> GetVertexes()
        {
            List<PointD> rlt = new List<PointD>();

            // Unlike GetSpecialSnapplePoints, this does not check Snappable and never includes the
            // midpoint.
            if (P1Snappable)
            {
                rlt.Add(LineShape.Line.P1);
            }

            if (P2Snappable)
            {
                rlt.Add(LineShape.Line.P2);
            }

            return rlt;
        }

        public override void Transform(Matrix matrix)
        {
            LineShape.Transform(matrix);
        }

        public override object Clone()
        {
            // MemberwiseClone copies the flags. LineShape is cloned so that transforming the copy
            // does not move the original line.
            LineDrawShape rlt = (LineDrawShape)this.MemberwiseClone();
            rlt.LineShape = (LineShape)LineShape.Clone();

            return rlt;
        }

        protected override RectangleD CalcBound()
        {
            // The null-conditional yields a null bound when no Line is set.
            return LineShape.Line?.Bound;
        }

        public override void SaveDrawInfo(DrawInfoStatistics statistics)
        {
            base.SaveDrawInfo(statistics);
            statistics.SavePaintInfo(this, LineShape.DrawOption);
        }

        public override void ToDxf(DxfWriterInfo writerInfo, DxfLayer dxfLayer)
        {
            ToDxfLine(writerInfo, dxfLayer, LineShape.Line.P1, LineShape.Line.P2, LineShape.DrawOption);
        }

        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode)
        {
            ToSfcLine(writerInfo, layerCode, LineShape.Line.P1, LineShape.Line.P2, LineShape.DrawOption);
        }
        #endregion
    }
}
