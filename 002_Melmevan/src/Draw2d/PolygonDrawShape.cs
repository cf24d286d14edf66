/*
 * Puts a PolygonShape on the drawing surface as a selectable, snappable item. It draws the polygon
 * inside a clip region, answers rectangle hit tests and point distances, gives vertices and edges
 * to snapping, and writes the polygon to DXF and SFC output. Every member reads
 * PolygonShape.Polygon for geometry and PolygonShape.DrawOption for styling, so changes made to
 * the wrapped shape show up on the next draw or export without a refresh call. The constructors
 * chain down to the five-argument one, with the owner defaulting to the shape itself, selection
 * and snapping on, and selection priority 0.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 附带所属和绘制信息的多边形-可视
    /// </summary>
    public class PolygonDrawShape : AbstractSurfaceDrawShape
    {
        /// <summary>
        /// Holds both geometry and style. Clone replaces it with a deep copy, and Transform
        /// forwards to it, so the polygon is changed in place.
        /// </summary>
        public PolygonShape PolygonShape { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonDrawShape(PolygonShape shape) : this(shape, shape) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonDrawShape(object owner, PolygonShape shape) : this(owner, shape, true, true) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonDrawShape(PolygonShape shape, bool selectable, bool snappable) : this(shape, shape, selectable, snappable) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonDrawShape(object owner, PolygonShape shape, bool selectable, bool snappable) : this(owner, shape, selectable, snappable, 0) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonDrawShape(object owner, PolygonShape shape, bool selectable, bool snappable, int selPriority) : base(owner, selectable, snappable)
        {
            PolygonShape = shape;
            SelPriority = selPriority;
        }

        /// <summary>
        /// Skips all drawing when the shape does not overlap the clip rectangle. Otherwise it fills
        /// first and then strokes, so the outline is painted over the fill.
        /// </summary>
        public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            if (!IsOverlap(clip, geomCalc))
            {
                return;
            }

            // Filling here depends only on FillEnabled. FillPolygon receives the whole DrawOption,
            // while the outline uses only its LineDrawOption.
            if (FillEnabled)
            {
                FillPolygon(g, PolygonShape.Polygon, PolygonShape.DrawOption, scale);
            }
            if (FrameEnabled)
            {
                DrawPolygon(g, PolygonShape.Polygon, PolygonShape.DrawOption.LineDrawOption, scale);
            }
        }

        /// <summary>
        /// Counts as a hit when the whole polygon lies in the rectangle or when any single edge
        /// meets it. Edges are tested in order, and the loop stops at the first one that does.
        /// </summary>
        public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            if (geomCalc.IsContainedBy(PolygonShape.Polygon, rect, onLine))
            {
                return true;
            }
            for (int i = 0; i < PolygonShape.Polygon.EdgeCount; i++)
            {
                if (geomCalc.IsIntersectWith(rect, PolygonShape.Polygon.GetEdge(i), onLine))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same containment test as IntersectWith, then falls back to the
        /// rectangle-polygon overlap test instead of checking edge by edge.
        /// </summary>
        public override bool IsOverlappedWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            if (geomCalc.IsContainedBy(PolygonShape.Polygon, rect, onLine))
            {
                return true;
            }
            if (geomCalc.IsOverlapped(rect, PolygonShape.Polygon))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it, one point per vertex, and adds
        /// nothing when snapping is off.
        /// </summary>
        public override void GetSpecialSnapplePoints(List<PointD> points)
        {
            if (!Snappable)
            {
                return;
            }
            Polygon polygon = this.PolygonShape.Polygon;
            for (int i = 0; i < polygon.VertexCount; i++)
            {
                points.Add(polygon[i]);
            }
        }

        /// <summary>
        /// Adds one line per edge, as returned by GetEdge for EdgeCount edges, and again only while
        /// Snappable is true.
        /// </summary>
        public override void GetSnappleLines(List<Line> lines)
        {
            if (!Snappable)
            {
                return;
            }
            Polygon polygon = this.PolygonShape.Polygon;
            for (int i = 0; i < polygon.EdgeCount; i++)
            {
                lines.Add(polygon.GetEdge(i));
            }
        }

        /// <summary>
        /// A polygon has no arcs, so the caller's list is left as it is.
        /// </summary>
        public override void GetSnappleArcs(List<Arc> arcs)
        {
        }
        /// <summary>
        /// Points inside the polygon get distance 0. For points outside, the polygon's own boundary
        /// distance is returned.
        /// </summary>
        public override double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            if (geomCalc.IsContainedBy(PolygonShape.Polygon, p, true, false))
            {
                return 0;
            }
            return PolygonShape.Polygon.CalcDistanceTo(p, geomCalc);
        }

        public override System.Collections.Generic.List<PointD> GetVertexes()
        {
            // Builds a new list, so callers may add or remove items without changing the polygon's
            // vertex collection.
            List<PointD> rlt = new List<PointD>();
            rlt.AddRange(PolygonShape.Polygon.Vertexes);
            return rlt;
        }

        public override void Transform(Matrix matrix)
        {
            PolygonShape.Transform(matrix);
        }

        /// <summary>
        /// MemberwiseClone copies the flags. Only PolygonShape is deep-copied, so transforming the
        /// clone leaves the original geometry unchanged.
        /// </summary>
        public override object Clone()
        {
            PolygonDrawShape rlt = (PolygonDrawShape)MemberwiseClone();
            rlt.PolygonShape = (PolygonShape)PolygonShape.Clone();
            return rlt;
        }

        /// <summary>
        /// Returns null instead of throwing when the wrapped shape has no polygon.
        /// </summary>
        protected override RectangleD CalcBound()
        {
            return PolygonShape.Polygon?.Bound;
        }
        /// <summary>
        /// 保存绘图相关信息
        /// </summary>
        public override void SaveDrawInfo(DrawInfoStatistics statistics)
        {
            // The base class records its own information before the polygon's fill and line style
            // are added.
            base.SaveDrawInfo(statistics);
            statistics.SavePaintInfo(this, PolygonShape.DrawOption);
        }

        /// <summary>
        /// Writes the outline first, then a hatch. The hatch needs both FillEnabled and the draw
        /// option's own Fill flag.
        /// </summary>
        public override void ToDxf(DxfWriterInfo writerInfo, DXFLib.Table.DxfLayer dxfLayer)
        {
            if (FrameEnabled)
            {
                ToDxfLine(writerInfo, dxfLayer, PolygonShape.Polygon.Vertexes, PolygonShape.DrawOption.LineDrawOption, true);
            }
            if (FillEnabled && PolygonShape.DrawOption.Fill)
            {
                ToDxfHatch(writerInfo, dxfLayer, PolygonShape.Polygon, PolygonShape.DrawOption.FillOption);
            }
        }

        /// <summary>
        /// Same order and conditions as ToDxf, using SFC poly-lines and hatches.
        /// </summary>
        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode)
        {
            if (FrameEnabled)
            {
                ToSfcPolyLine(writerInfo, layerCode, PolygonShape.Polygon.Vertexes, PolygonShape.DrawOption.LineDrawOption, true);
            }
            if (FillEnabled && PolygonShape.DrawOption.Fill)
            {
                ToSfcHatch(writerInfo, layerCode, PolygonShape.Polygon, PolygonShape.DrawOption.FillOption);
            }
        }

        /// <summary>
        /// Returns how many features were written. It returns 0 unless filling is enabled and the
        /// fill option is a ColorFillOption; otherwise it writes the outline and its curve-org
        /// features and returns 1.
        /// </summary>
        public override int ToSfcCurveOrgFeatures(SfcWriterInfo writerInfo, int layerCode)
        {
            if (!FillEnabled || !(PolygonShape.DrawOption.FillOption is ColorFillOption))
            {
                return 0;
            }
            ToSfcPolyLine(writerInfo, layerCode, PolygonShape.Polygon.Vertexes, PolygonShape.DrawOption.LineDrawOption, true);
            ToSfcCurveOrgFeatures(writerInfo, layerCode, PolygonShape.DrawOption.LineDrawOption);
            return 1;
        }
    }
}
