/*
 * Groups child draw shapes into a Body list and a Decoration list, forwarding drawing, hit-test,
 * snap, transform and export calls to them, Body first and then Decoration. Results are combined
 * per call: any child for intersection and overlap, every child for ScaleToBePoint, the smallest
 * distance, and a merged bound. Children added through AddToBody or AddToDecoration take this
 * shape's owner when it has one and are flagged by which list they joined. Clone copies both lists
 * child by child.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Melmevan.Draw2d {
	public class CompositeDrawShape: AbstractDrawShape{

        protected Boolean BoundMerged { get; set; }

        /// <summary>
        /// Setting the style pushes it to the children present at that moment; children added
        /// afterwards are not updated.
        /// </summary>
        public override FontStyle? SpecifiedFontStyle {
            get => base.SpecifiedFontStyle;
            set {
				base.SpecifiedFontStyle = value;
				Decoration.ForEach(i => i.SpecifiedFontStyle = value);
				Body.ForEach(i => i.SpecifiedFontStyle = value);
			}
        }

        public CompositeDrawShape() : this(null) { }
        public CompositeDrawShape(Object owner) : this(owner, true, true) { }
		public List<AbstractDrawShape> Body { get; protected set; } = new List<AbstractDrawShape>();
		public List<AbstractDrawShape> Decoration { get; protected set; } = new List<AbstractDrawShape>();
		public CompositeDrawShape(Object owner, Boolean selectable, Boolean snappable) : base(owner, selectable, snappable) {}

		/// <summary>
		/// Every child must collapse to a point for the group to do so; with no children the result
		/// is true.
		/// </summary>
		public override Boolean ScaleToBePoint(float scale) {
			foreach (AbstractDrawShape shape in Body) {
				if (!shape.ScaleToBePoint(scale)) {
					return false;
				}
			}
			foreach (AbstractDrawShape shape in Decoration) {
				if (!shape.ScaleToBePoint(scale)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The group's bound is tested once, and each child then receives the same clip.
		/// </summary>
		public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc) {
			if (!IsOverlap(clip, geomCalc)){
				return;
			}
			foreach(AbstractDrawShape shape in Body){
				shape.DrawInClip(g, clip, scale, geomCalc);
			}
			foreach(AbstractDrawShape shape in Decoration){
				shape.DrawInClip(g, clip, scale, geomCalc);
			}
		}

		/// <summary>
		/// The owner is copied only when this shape has one, so a child keeps its own owner when
		/// this one is null.
		/// </summary>
		public void AddToBody(AbstractDrawShape drawShape) {
			if (this.Owner != null) {
				drawShape.Owner = this.Owner;
			}
			drawShape.IsDecoration = false;
			Body.Add(drawShape);
		}
		
		public void AddToDecoration(AbstractDrawShape drawShape) {
			if (this.Owner != null) {
				drawShape.Owner = this.Owner;
			}
			drawShape.IsDecoration = true;
			Decoration.Add(drawShape);
		}
		
		public override Boolean IntersectWith(RectangleD rect, Boolean onLine, GeomCalc geomCalc) {
			if (null != Body.Find(i => i.IntersectWith(rect, onLine, geomCalc))) {
				return true;
			}
			if (null != Decoration.Find(i => i.IntersectWith(rect, onLine, geomCalc))) {
				return true;
			}
			return false;
		}
		
		public override Boolean IsOverlappedWith(RectangleD rect, Boolean onLine, GeomCalc geomCalc) {
			if (null != Body.Find(i => i.IsOverlappedWith(rect, onLine, geomCalc))) {
				return true;
			}
			if (null != Decoration.Find(i => i.IsOverlappedWith(rect, onLine, geomCalc))) {
				return true;
			}
			return false;
		}


		/// <summary>
		/// Point snapping checks only this shape's Snappable flag. The line and arc collectors
		/// below also skip children that are not snappable.
		/// </summary>
		public override void GetSpecialSnapplePoints(List<PointD> points) {
			if (!Snappable) {
				return;
			}
			foreach(AbstractDrawShape shape in Body){
				shape.GetSpecialSnapplePoints(points);
			}
			foreach(AbstractDrawShape shape in Decoration){
				shape.GetSpecialSnapplePoints(points);
			}
		}

		public override void GetSnappleLines(List<Line> lines) {
			if (!Snappable) {
				return;
			}
			foreach(AbstractDrawShape shape in Body){
				if (shape.Snappable) {
					shape.GetSnappleLines(lines);
				}
			}
			foreach(AbstractDrawShape shape in Decoration){
				if (shape.Snappable) {
					shape.GetSnappleLines(lines);
				}
			}
		}

		public override void GetSnappleArcs(List<Arc> arcs) {
			if (!Snappable) {
				return;
			}
			foreach(AbstractDrawShape shape in Body){
				if (shape.Snappable) {
					shape.GetSnappleArcs(arcs);
				}
			}
			foreach(AbstractDrawShape shape in Decoration){
				if (shape.Snappable) {
					shape.GetSnappleArcs(arcs);
				}
			}
		}

		/// <summary>
		/// Returns the smallest child distance, so children at 3.5 and 1.2 give 1.2. With no
		/// children, Double.MaxValue is returned.
		/// </summary>
		public override Double CalcDistanceTo(PointD p, GeomCalc geomCalc) {
			Double d = Double.MaxValue;
			foreach(AbstractDrawShape shape in Body){
				Double x = shape.CalcDistanceTo(p, geomCalc);
				if (x.CompareTo(d) < 0) {d = x;}
			}
			foreach(AbstractDrawShape shape in Decoration){
				Double x = shape.CalcDistanceTo(p, geomCalc);
				if (x.CompareTo(d) < 0) {d = x;}
			}
			return d;
		}

		/// <summary>
		/// Only Body children contribute vertices; Decoration is left out.
		/// </summary>
		public override List<PointD> GetVertexes(){
			List<PointD> ps = new List<PointD>();
			foreach(AbstractDrawShape shape in Body){
				ps.AddRange(shape.GetVertexes());
			}
			return ps;
		}

		public override void Transform(System.Drawing.Drawing2D.Matrix matrix) {
			foreach(AbstractDrawShape shape in Body){
				shape.Transform(matrix);
			}
			foreach(AbstractDrawShape shape in Decoration){
				shape.Transform(matrix);
			}
		}
		
		/// <summary>
		/// MemberwiseClone alone would share the child lists, so new lists are built from cloned
		/// children. Other fields, such as Owner, stay shared with the original.
		/// </summary>
		public override Object Clone() {
			CompositeDrawShape clone = (CompositeDrawShape)MemberwiseClone();
			clone.Body = new List<AbstractDrawShape>();
			foreach(AbstractDrawShape shape in Body){
				clone.Body.Add((AbstractDrawShape)shape.Clone());
			}
			clone.Decoration = new List<AbstractDrawShape>();
			foreach(AbstractDrawShape shape in Decoration){
				clone.Decoration.Add((AbstractDrawShape)shape.Clone());
			}
			return clone;
		}
		
		/// <summary>
		/// Merges each child's Bound into an initially default RectangleD, Body first and then
		/// Decoration.
		/// </summary>
		protected override RectangleD CalcBound() {
			RectangleD rect = new RectangleD();
			foreach(AbstractDrawShape shape in Body){
				rect = GeomCalc.Merge(rect, shape.Bound);
			}
			foreach(AbstractDrawShape shape in Decoration){
				rect = GeomCalc.Merge(rect, shape.Bound);
			}
			return rect;
		}

        /// <summary>
        /// Unlike ArcDrawShape and DimensionDrawShape, base.SaveDrawInfo is not called here; only
        /// the children record their paint info.
        /// </summary>
        public override void SaveDrawInfo(DrawInfoStatistics statistics) {
            foreach (AbstractDrawShape shape in Body) {
                shape.SaveDrawInfo(statistics);
            }
            foreach (AbstractDrawShape shape in Decoration) {
                shape.SaveDrawInfo(statistics);
            }
        }

        /// <summary>
        /// Children are written in Body-then-Decoration order into the same layer.
        /// </summary>
        public override void ToDxf(DxfWriterInfo writerInfo, DXFLib.Table.DxfLayer dxfLayer) {
            foreach (AbstractDrawShape shape in Body) {
                shape.ToDxf(writerInfo, dxfLayer);
            }
            foreach (AbstractDrawShape shape in Decoration) {
                shape.ToDxf(writerInfo, dxfLayer);
            }
        }

        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode) {
            foreach (AbstractDrawShape shape in Body) {
                shape.ToSfc(writerInfo, layerCode);
            }
            foreach (AbstractDrawShape shape in Decoration) {
                shape.ToSfc(writerInfo, layerCode);
            }
        }
    }
}
