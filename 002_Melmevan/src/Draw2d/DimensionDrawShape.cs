/*
 * Renders a Dimension as its line, optional end markers and a length label placed off the line's
 * midpoint. The pieces are built anew on each draw as LineDrawShape, CircleDrawShape and
 * TextDrawShape objects from the current line and DimensionDrawOption. Hit testing, distance and
 * snapping use the bare dimension line. DXF export writes one DxfDimension entity, while SFC
 * export writes a separate line and text.
 */
using System.Collections.Generic;
using System.Drawing;

using DXFLib;
using DXFLib.Entity;

namespace Melmevan.Draw2d {
	public class DimensionDrawShape: AbstractDrawShape{
		
		public Dimension Dimension { get; set; }
        public GeomCalc GeomCalc { get; set; }
        /// <summary>
        /// Reads through to the dimension each time, so a new Dimension.DrawOption takes effect on
        /// the next draw.
        /// </summary>
        protected DimensionDrawOption DrawOption {
            get => Dimension.DrawOption;
        }

        public DimensionDrawShape(Dimension shape) : this(shape, shape) { }
        public DimensionDrawShape(object owner, Dimension shape) : this(owner, shape, true, true) { }

		/// <summary>
		/// Centres label text on its anchor in both directions; it is assigned to the text draw
		/// option whenever a label is built.
		/// </summary>
		StringFormat StrFmt = new StringFormat() {
			Alignment = StringAlignment.Center, 
			LineAlignment = StringAlignment.Center 
		};

		public DimensionDrawShape(object owner, Dimension shape, bool selectable, bool snappable) : base(owner, selectable, snappable) {
			this.Dimension = shape;
		}

		/// <summary>
		/// For example, a 100-unit line at scale 0.01 spans 1 and counts as a point.
		/// </summary>
		public override bool ScaleToBePoint(float scale) {
			return (Dimension.Line.Length * scale).CompareTo(2) <= 0;
		}

        /// <summary>
        /// After one overlap test on the dimension's bound, the pieces get a null clip and are
        /// drawn with LineArgb and TextArgb.
        /// </summary>
        public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc) {
            if (!IsOverlap(clip, geomCalc)){
                return;
            }
            foreach (var i in GetLineDrawShape(LineArgb, true, true)) {
                i.DrawInClip(g, null, scale, geomCalc);
            }
            var text = GetLengthDrawShape(TextArgb, true, true);
            text.IsRectSelectUnable = true;
            text.DrawInClip(g, null, scale, geomCalc);
        }

        /// <summary>
        /// The first shape is the measured line, carrying the caller's selectable and snappable
        /// flags. Marker shapes are owned by the Dimension and are never selectable or snappable.
        /// Kinds other than Arrow and FillPoint get the line alone.
        /// </summary>
        public virtual List<AbstractDrawShape> GetLineDrawShape(Argb lineArgb, bool selectable, bool snappable) {
			var line = Dimension.Line;
            var shapes = new List<AbstractDrawShape>();
            var lineDrawOpt = DrawOption.LineDrawOption;
            shapes.Add(new LineDrawShape(new LineShape(line, lineDrawOpt), selectable, snappable) { LineArgb = lineArgb });
            switch (DrawOption.Kind) {
                case DimensionKind.Arrow:
                    // Arrow heads need both a positive length and a positive angle.
                    // CreateArrowLine is called once per end with the points swapped, and each
                    // call's two lines are added.
                    if (DrawOption.ArrowLen.CompareTo(0f) > 0) {
                        if (DrawOption.ArrowDegree.CompareTo(0f) > 0) {
                            Line[] lines1 = GeomCalc.CreateArrowLine(
                                line.P1, line.P2, DrawOption.ArrowLen, DrawOption.ArrowDegree
                            );
                            shapes.Add(new LineDrawShape(Dimension, new LineShape(lines1[0], lineDrawOpt), false, false) { LineArgb = lineArgb });
                            shapes.Add(new LineDrawShape(Dimension, new LineShape(lines1[1], lineDrawOpt), false, false) { LineArgb = lineArgb });
                            Line[] lines2 = GeomCalc.CreateArrowLine(
                                line.P2, line.P1, DrawOption.ArrowLen, DrawOption.ArrowDegree
                            );
                            shapes.Add(new LineDrawShape(Dimension, new LineShape(lines2[0], lineDrawOpt), false, false) { LineArgb = lineArgb });
                            shapes.Add(new LineDrawShape(Dimension, new LineShape(lines2[1], lineDrawOpt), false, false) { LineArgb = lineArgb });
                        }
                    }
                    break;
                case DimensionKind.FillPoint:
                    // A non-positive PointSize draws no dots. Otherwise an Arc built from each
                    // endpoint and PointSize is filled in the line colour with no frame.
                    if (DrawOption.PointSize.CompareTo(0f) > 0) {
                        var arc1 = new Arc(line.P1, DrawOption.PointSize);
                        shapes.Add(new CircleDrawShape(Dimension, new CircleShape(arc1, lineDrawOpt), false, false) { 
                            LineArgb = lineArgb,
                            SurfaceArgb = lineArgb,
                            FrameEnabled = false,
                            FillEnabled = true,
                        });
                        var arc2 = new Arc(line.P2, DrawOption.PointSize);
                        shapes.Add(new CircleDrawShape(Dimension, new CircleShape(arc2, lineDrawOpt), false, false) { 
                            LineArgb = lineArgb,
                            SurfaceArgb = lineArgb,
                            FrameEnabled = false,
                            FillEnabled = true
                        });
                    }
                    break;
            }
			return shapes;
		}

		/// <summary>
		/// Without Round the text is Length.ToString(); with Round it goes through Util.Format to
		/// Round.DecimalPlaces. The label is placed by CalcStringPos, rotated to the line's degree,
		/// never snappable, and excluded from rectangle selection.
		/// </summary>
		public virtual TextDrawShape GetLengthDrawShape(Argb textArgb, bool selectable, bool snappable) {
            var str = Dimension.Round == null ? 
                Dimension.Length.ToString() :
                Util.Format(Dimension.Length, Dimension.Round.DecimalPlaces, true, 1);
            var pos = CalcStringPos(DrawOption.TextOffset);
            var textDrawOpt = DrawOption.TextDrawOption;
            textDrawOpt.StringFormat = StrFmt;
            var textShape = new TextShape(pos, Dimension.Line.P1P2.Degree, str, textDrawOpt);
            return new TextDrawShape(Dimension, textShape, selectable, false) { 
                TextArgb = textArgb,
                IsRectSelectUnable = true,
            };
        }

		/// <summary>
		/// Moves from the line's midpoint along CounterClockwiseV by offset. For example, for a
		/// line from (0,0) to (10,0), if CounterClockwiseV is (0,1), offset 3 gives (5,3).
		/// </summary>
		private PointD CalcStringPos(double offset) {
			var line = Dimension.Line;
			var center = line.Center;
            var v = line.CounterClockwiseV;
            var offy = v.Y * offset;
            return new PointD(center.X + v.X * offset, center.Y + offy);
        }

		/// <summary>
		/// The intersection test always passes true, whatever onLine is, while the overlap test
		/// forwards onLine.
		/// </summary>
		public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc) {
			return geomCalc.IsIntersectWith(rect, Dimension.Line, true);
		}

		public override bool IsOverlappedWith(RectangleD rect, bool onLine, GeomCalc geomCalc) {
			return geomCalc.IsOverlapped(rect, Dimension.Line, onLine);
		}

		public override void GetSpecialSnapplePoints(List<PointD> points) {
			if (Snappable){
				points.Add(Dimension.Line.P1);
				points.Add(Dimension.Line.P2);
			}
		}

		public override void GetSnappleLines(List<Line> lines) {
			if (Snappable){
				lines.Add(Dimension.Line);
			}
		}

		public override void GetSnappleArcs(List<Arc> arcs) {
		}

		public override double CalcDistanceTo(PointD p, GeomCalc geomCalc) {
			return geomCalc.CalcDistanceToLine(Dimension.Line, p);
		}

		public override List<PointD> GetVertexes() {
			return new List<PointD>() {Dimension.Line.P1, Dimension.Line.P2};
		}
		
		public override void Transform(System.Drawing.Drawing2D.Matrix matrix) {
			Dimension.Transform(matrix);
		}

		/// <summary>
		/// Only the Dimension is cloned; StrFmt and GeomCalc stay shared with the original.
		/// </summary>
		public override object Clone() {
			DimensionDrawShape clone = (DimensionDrawShape)MemberwiseClone();
			clone.Dimension = (Dimension)this.Dimension.Clone();
			return clone;
		}

		/// <summary>
		/// Yields null when either the dimension or its line is null.
		/// </summary>
		protected override RectangleD CalcBound() {
			return Dimension?.Line?.Bound;
		}

        public override void SaveDrawInfo(DrawInfoStatistics statistics) {
            base.SaveDrawInfo(statistics);
            statistics.SavePaintInfo(this, Dimension.DrawOption.LineDrawOption);
            statistics.SavePaintInfo(this, Dimension.DrawOption.TextDrawOption);
        }

        /// <summary>
        /// The definition point is the label position converted by writerInfo.Transform, and the
        /// value written is Length. Line type, width and colour come from the line draw option.
        /// </summary>
        public override void ToDxf(DxfWriterInfo writerInfo, DXFLib.Table.DxfLayer dxfLayer) {
            DxfDimension dxfShape = new DxfDimension() {
                Layer = dxfLayer,
                LType = writerInfo.DxfLTypeGetter(Dimension.DrawOption.LineDrawOption.Style),
                LineWidth = Dimension.DrawOption.LineDrawOption.Width,
                TrueColor = DxfColor.ToTrueColor(Dimension.DrawOption.LineDrawOption.Color),
                DefPos = writerInfo.Transform(
                    CalcStringPos(Dimension.DrawOption.TextOffset)
                ).ToDxfPoint3D(),
                DimValue = Dimension.Length,
            };
            dxfShape.Write(writerInfo.Writer);
        }

        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode) {
            ToSfcLine(writerInfo, layerCode, Dimension.Line.P1, Dimension.Line.P2, Dimension.DrawOption.LineDrawOption);
            ToSfcText(writerInfo, layerCode, CreateDimTextShape(), Dimension.DrawOption.TextDrawOption);
        }

        /// <summary>
        /// The SFC label uses Length.ToString() rather than the Round formatting used on screen,
        /// and takes its angle from CalcDegree on P1P2.
        /// </summary>
        private TextShape CreateDimTextShape() {
            return new TextShape() {
                Content = Dimension.Length.ToString(),
                Pos = CalcStringPos(Dimension.DrawOption.TextOffset),
                DrawOption = Dimension.DrawOption.TextDrawOption,
                Degree = GeomCalc.CalcDegree(Dimension.Line.P1P2),
            };
        }
    }
}
