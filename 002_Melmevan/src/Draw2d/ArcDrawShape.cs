/*
 * Wraps an ArcShape as a drawable, selectable and snappable item. Drawing, hit testing, distance,
 * snapping, bounds and DXF/SFC export all read ArcShape.Arc and ArcShape.DrawOption, so transforms
 * act on that model object. A full circle offers no endpoints as snap points or vertices, and the
 * arc itself is offered as a snap curve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Melmevan.Draw2d {

	public class ArcDrawShape: AbstractDrawShape {

		public  ArcShape ArcShape { get; set; }

		/// <summary>
		/// With no owner given, the arc model itself becomes the owner. Selectable and snappable
		/// default to true, and SelPriority and ExportLayerKind default to 0.
		/// </summary>
		public ArcDrawShape(ArcShape shape): this(shape, shape, true, true) {}

		public ArcDrawShape(Object owner, ArcShape shape): this(owner, shape, true, true) {}

		public ArcDrawShape(ArcShape shape, Boolean selectable, Boolean snappable): this(shape, shape, selectable, snappable) {}

		public ArcDrawShape(Object owner, ArcShape shape, Boolean selectable, Boolean snappable) : this(owner, shape, selectable, snappable, 0, 0) {}

		public ArcDrawShape(Object owner, ArcShape shape, Boolean selectable, Boolean snappable, int selPriority, int exportLayerKind): base(owner, selectable, snappable) {
			ArcShape = shape;
            SelPriority = selPriority;
            ExportLayerKind = exportLayerKind;
        }

		/// <summary>
		/// True when the radius is at most 2 after scaling. For example, radius 5 at scale 0.3
		/// gives 1.5, so the arc counts as a point.
		/// </summary>
		public override Boolean ScaleToBePoint(float scale) {
			return (ArcShape.Arc.Radius * scale).CompareTo(2) <= 0;
		}
		
		public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc) {
			if (!IsOverlap(clip, geomCalc)){
				return;
			}
			DrawArc(g, scale, ArcShape.DrawOption);
		}
		
		public override Boolean IntersectWith(RectangleD rect, Boolean onLine, GeomCalc geomCalc) {
			return geomCalc.IsIntersectWith(rect, ArcShape.Arc);
		}
		
		/// <summary>
		/// The overlap test is always asked with true, whatever onLine is.
		/// </summary>
		public override Boolean IsOverlappedWith(RectangleD rect, Boolean onLine, GeomCalc geomCalc) {
			return geomCalc.IsOverlapped(rect, ArcShape.Arc, true);
		}

		public override void GetSpecialSnapplePoints(List<PointD> points) {
			if (ArcShape.Arc.IsCircle) {
				return;
			}
			points.Add(ArcShape.Arc.StartPoint);
			points.Add(ArcShape.Arc.EndPoint);
		}

		/// <summary>
		/// Distance is the gap between the point's distance to the centre and the radius,
		/// regardless of where the arc's span starts and ends. For example, centre (0,0), radius 10
		/// and point (3,4) give |5 - 10| = 5.
		/// </summary>
		public override Double CalcDistanceTo(PointD p, GeomCalc geomCalc) {
			return Math.Abs(geomCalc.CalcLength(p, ArcShape.Arc.Center) - ArcShape.Arc.Radius);
		}

		public override List<PointD> GetVertexes() {
			List<PointD> ps = new List<PointD>();
			if (ArcShape.Arc.IsCircle){
				return ps;
			}
			ps.Add(ArcShape.Arc.StartPoint);
			ps.Add(ArcShape.Arc.EndPoint);
			return ps;
		}
		
		public override void Transform(System.Drawing.Drawing2D.Matrix matrix) {
			ArcShape.Transform(matrix);
		}
		
		/// <summary>
		/// The copy gets its own ArcShape clone, so transforming the copy leaves the original's arc
		/// untouched.
		/// </summary>
		public override Object Clone() {
			ArcDrawShape clone = (ArcDrawShape)MemberwiseClone();
			clone.ArcShape = (ArcShape)clone.ArcShape.Clone();
			return clone;
		}

		private void DrawArc(Graphics g, float scale, LineDrawOption drawOPt) {
            DrawArc(g, ArcShape.Arc, drawOPt, scale);
		}

		public override void GetSnappleLines(List<Line> lines) {
		}

		public override void GetSnappleArcs(List<Arc> arcs) {
			arcs.Add(ArcShape.Arc);
		}
		
		protected override RectangleD CalcBound() {
            return ArcShape?.Arc?.Bound;
        }

        public override void SaveDrawInfo(DrawInfoStatistics statistics) {
            base.SaveDrawInfo(statistics);
            statistics.SavePaintInfo(this, ArcShape.DrawOption);
        }

        public override void ToDxf(DxfWriterInfo writerInfo, DXFLib.Table.DxfLayer dxfLayer) {
            ToDxfArc(writerInfo, ArcShape, ArcShape.DrawOption, dxfLayer);
        }

        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode) {
            ToSfcArc(writerInfo, layerCode, ArcShape.Arc, ArcShape.DrawOption);
        }
    }
	
}
