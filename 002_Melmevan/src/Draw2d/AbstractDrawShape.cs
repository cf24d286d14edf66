/*
 * Base class for 2D CAD shapes that draw themselves into GDI+, answer hit and snap queries, and
 * export to DXF and SFC. Subclasses supply the geometry through the abstract members. The
 * protected helpers here turn that geometry into pens, brushes and file records. Each drawing
 * helper resolves the shape's own overrides (LineArgb, LineWidth, SurfaceArgb, TextArgb,
 * SpecifiedFontStyle) against the option passed in, then gets pens from PenManager or the shared
 * DefaultPenManager. Dashed lines are drawn by cutting segments into solid pieces. Each export
 * helper first maps coordinates through the writer info, then builds and writes one or more
 * entities.
 */
using System;
using DXFLib;
using DXFLib.Entity;
using System.Drawing;
using System.Collections.Generic;
using SfcLib.Model;
using System.Drawing.Drawing2D;
using DXFLib.Table;
using System.Diagnostics;
using System.Linq;
using DxfStyleGetter = System.Func<System.Drawing.Font, DXFLib.Table.DxfStyle>;

namespace Melmevan.Draw2d {
	/// <summary>
	/// Abstract shape base; Bound, drawing, hit testing, snapping and export all rest on the
	/// abstract members that subclasses implement.
	/// </summary>
	public abstract class AbstractDrawShape : ICloneable {
		/// <summary>
		/// Shared fallback used by CreatePen and the dashed-line helpers whenever the instance
		/// PenManager is null.
		/// </summary>
		public static readonly PenManager DefaultPenManager = new PenManager();

		/// <summary>
		/// -1 is the "not specified" sentinel tested by LineWidthSpecified; any other value
		/// replaces the draw option's width when drawing lines.
		/// </summary>
		public float LineWidth { get; set; } = -1;
		public float PaintedLineWidth { get; set; } = 1;
		public bool LineWidthSpecified { get { return LineWidth != -1; } }
		public Argb LineArgb { get; set; }
		/// <summary>
		/// A null Argb means "use the colour from the draw option"; the same null convention holds
		/// for SurfaceArgb and TextArgb below.
		/// </summary>
		public bool LineColorSpecified { get { return LineArgb != null; } }
		public Argb SurfaceArgb { get; set; }
		public bool SurfaceColorSpecified { get { return SurfaceArgb != null; } }
		public Argb TextArgb { get; set; }
		public bool TextColorSpecified { get { return TextArgb != null; } }

		/// <summary>
		/// Recomputed through CalcBound on every read, so the sorters and ScaleToBePoint pay that
		/// cost on each access.
		/// </summary>
		public virtual RectangleD Bound { get { return CalcBound(); } }

		public bool Hidden { get; set; }
		public bool Selectable { get; set; }
		public bool VertexVisible { get; set; }
		public bool Snappable { get; set; }
		public bool Moveable { get; set; }
		/// <summary>
		/// Stored in Flags under the ShapeFlags.Decoration key, where presence of the key means
		/// true.
		/// </summary>
		public bool IsDecoration {
			get { return GetFlag(ShapeFlags.Decoration); }
			set { SetFlag(ShapeFlags.Decoration, value); }
		}

		public bool IsRectSelectUnable {
			get { return GetFlag(ShapeFlags.RectSelectUnable); }
			set { SetFlag(ShapeFlags.RectSelectUnable, value); }
		}

		/// <summary>
		/// Null keeps the draw option's own font style; when set, DrawString builds a new Font with
		/// this style.
		/// </summary>
		protected Nullable<System.Drawing.FontStyle> specifiedFontStyle = null;
		public virtual Nullable<FontStyle> SpecifiedFontStyle {
			get {
				return specifiedFontStyle;
			}
			set {
				specifiedFontStyle = value;
			}
		}
		public bool IsFontStyleSpecified { get { return SpecifiedFontStyle.HasValue; } }
		public int ExportLayerKind { get; set; } = 0;
		public PenManager PenManager { get; set;  }
		public Func<LineDrawOption> LineDrawOptGetter { get; set; }
		public Func<TextDrawOption> TextDrawOptGetter { get; set; }
		public Func<SurfaceDrawOption> SurfaceDrawOptGetter { get; set; }
		public object Owner { get; set; }
		public int SelPriority { get; set; }

		/// <summary>
		/// The flag is the presence of the key: SetFlag removes the key instead of storing false,
		/// so every stored value is true.
		/// </summary>
		protected Dictionary<object, bool> Flags { get; private set; } = new Dictionary<object, bool>();
		/// <summary>
		/// One brush shared by every shape. CreateColorBrush and DrawString overwrite its Color, so
		/// a brush returned earlier paints with whatever colour was set last.
		/// </summary>
		protected static SolidBrush ComSolidBrush { get; set; } = new SolidBrush(Color.Black);

		/// <summary>
		/// The four bound sorters order shapes ascending by one edge of Bound. Each comparison
		/// recomputes Bound for both shapes. Use the static Instance instead of allocating a new
		/// sorter.
		/// </summary>
		public class BoundLeftSorter : IComparer<AbstractDrawShape> {
			public static readonly BoundLeftSorter Instance = new BoundLeftSorter();
			public virtual int Compare(AbstractDrawShape s1, AbstractDrawShape s2) {
				return s1.Bound.Left.CompareTo(s2.Bound.Left);
			}			
		}

		public class BoundRightSorter : IComparer<AbstractDrawShape> { 
			public static readonly BoundRightSorter Instance = new BoundRightSorter();
			public virtual int Compare(AbstractDrawShape s1, AbstractDrawShape s2) {
				return s1.Bound.Right.CompareTo(s2.Bound.Right);
			}
		}

		public class BoundBotSorter : IComparer<AbstractDrawShape> { 
			public static readonly BoundBotSorter Instance = new BoundBotSorter();
			public virtual int Compare(AbstractDrawShape s1, AbstractDrawShape s2) {
				return s1.Bound.Bottom.CompareTo(s2.Bound.Bottom);
			}
		}
		
		public class BoundTopSorter : IComparer<AbstractDrawShape> { 
			public static readonly BoundTopSorter Instance = new BoundTopSorter();
			public virtual int Compare(AbstractDrawShape s1, AbstractDrawShape s2) {
				return s1.Bound.Top.CompareTo(s2.Bound.Top);
			}
		}
		/// <summary>
		/// Nulls sort before every non-null shape and two nulls compare equal; otherwise the order
		/// is ascending SelPriority, so priorities 3 and 1 put the priority-1 shape first.
		/// </summary>
		public class PrioritySorter : IComparer<AbstractDrawShape> {
			public virtual int Compare(AbstractDrawShape s1, AbstractDrawShape s2) {
				if (s1 == null) {
					if (s2 == null) {
						return 0;
					} else {
						return -1;
					}
				}

				if (s2 == null) {
					return 1;
				}

				return s1.SelPriority.CompareTo(s2.SelPriority);

			}
		}

		/// <summary>
		/// Size threshold that ScaleToBePoint compares against the bound's width and height
		/// multiplied by scale.
		/// </summary>
		protected const int DrawMinLen = 2;

		/// <summary>
		/// Owner becomes null and all boolean options keep their default false.
		/// </summary>
		protected AbstractDrawShape() : this(null) {
		}

		protected AbstractDrawShape(object owner) {
			Owner = owner;
		}

		/// <summary>
		/// Only this constructor turns on Moveable and VertexVisible; the other two leave them
		/// false.
		/// </summary>
		protected AbstractDrawShape(object owner, bool selectable, bool snappable) {
			Owner = owner;
			Selectable = selectable;
			Snappable = snappable;
			Moveable = true;
			VertexVisible = true;
		}

		/// <summary>
		/// True only when both scaled sides are at most DrawMinLen. A 10 x 3 bound gives 5 x 1.5 at
		/// scale 0.5, so the result is false; at scale 0.1 it gives 1 x 0.3, so the result is true.
		/// </summary>
		public virtual bool ScaleToBePoint(float scale) {
			if ((Bound.Height * scale).CompareTo(DrawMinLen) <= 0 && (Bound.Width * scale).CompareTo(DrawMinLen) <= 0) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Clears the line width, line colour and surface colour overrides so the draw options
		/// apply again; TextArgb and the font style are left as they are.
		/// </summary>
		public virtual void ClearSpecifiedLineDrawOpt() {
			LineWidth = -1;
			LineArgb = null;
			SurfaceArgb = null;
		}

		public abstract void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc);
		public abstract bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc);
		public abstract bool IsOverlappedWith(RectangleD rectD, bool onLine, GeomCalc geomCalc);
		public abstract void Transform(System.Drawing.Drawing2D.Matrix matrix);

		public virtual AbstractDrawShape SetFlag(object flag) {
			return SetFlag(flag, true);
		}

		/// <summary>
		/// Passing true stores the key and passing false removes it; removing an absent key is a
		/// no-op. Returns this so calls can be chained.
		/// </summary>
		public virtual AbstractDrawShape SetFlag(object flag, bool on) {
			if (on) {
				Flags[flag] = on;
			} else {
				if (Flags.ContainsKey(flag)) {
					Flags.Remove(flag);
				}
			}

			return this;
		}

		public virtual bool GetFlag(object flag) {
			return Flags.ContainsKey(flag);
		}

		/// <summary>
		/// True when at least one key in the list is currently set; an empty list gives false.
		/// </summary>
		public virtual bool ExistAnyFlag(List<object> flags) {
			return null != flags.Find(i => GetFlag(i));
		}

		/// <summary>
		/// Returns the first stored key the predicate accepts, in dictionary enumeration order.
		/// Enumerable.First throws InvalidOperationException when no key matches.
		/// </summary>
		public virtual object FindFlagKey(Predicate<object> m) {
			return Flags.Keys.First<object>(k => m(k));
		}

		protected abstract RectangleD CalcBound();
		public abstract object Clone();

		public abstract void GetSpecialSnapplePoints(List<PointD> points);
		public abstract void GetSnappleLines(List<Line> lines);
		public abstract void GetSnappleArcs(List<Arc> arcs);
		public abstract double CalcDistanceTo(PointD p, GeomCalc geomCalc);
		public abstract List<PointD> GetVertexes();

		public abstract void ToDxf(DxfWriterInfo writerInfo, DxfLayer dxfLayer);
		public abstract void ToSfc(SfcWriterInfo writerInfo, int layerCode);

		/// <summary>
		/// A null clip counts as overlapping, so an unclipped draw treats every shape as visible.
		/// </summary>
		protected virtual bool IsOverlap(RectangleD clip, GeomCalc geomCalc) {
			return null == clip || geomCalc.IsOverlapped(clip, Bound, true);
		}

		protected virtual PointF[] ToPointFs(List<PointD> points) {
			PointF[] ret = new PointF[points.Count];
			for (int i = 0; i < ret.Length; i++) {
				ret[i] = points[i].ToPointF();
			}

			return ret;
		}

		/// <summary>
		/// Shape-level LineArgb and LineWidth take precedence over the option's colour and width;
		/// the style always comes from the option.
		/// </summary>
		protected virtual Pen CreatePen(LineDrawOption drawOpt, float scale) {
			Color color = LineColorSpecified ? LineArgb.Color : drawOpt.Color;
			float width = LineWidthSpecified ? LineWidth : drawOpt.Width;
			return CreatePen(color, width, drawOpt.Style, scale);
		}

		/// <summary>
		/// When LineStyleEnabled is false every style collapses to Solid before the manager builds
		/// the pen.
		/// </summary>
		protected virtual Pen CreatePen(Color color, float width, LineStyle style, float scale) {
			LineStyle s = LineStyleEnabled ? style : LineStyle.Solid;
			PenManager penM =  PenManager == null ? DefaultPenManager : PenManager;
			return penM.Make(scale, color, s, width);
		}

		/// <summary>
		/// Setting this to false makes every line helper draw solid, whatever style the draw option
		/// carries.
		/// </summary>
		public bool LineStyleEnabled { get; set; } = true;

		public virtual void SaveDrawInfo(DrawInfoStatistics statistics) {
			statistics.UpdateExtRange(this, Bound);
		}

		/// <summary>
		/// Resolves the colour and width overrides the same way CreatePen does, then hands off to
		/// the explicit overload with the option's style.
		/// </summary>
		protected virtual void DrawLine(Graphics g, Line l, LineDrawOption drawOpt, float scale) {
			Color color = LineColorSpecified ? LineArgb.Color : drawOpt.Color;
			float width = LineWidthSpecified ? LineWidth : drawOpt.Width;
			DrawLine(g, l, color, width, drawOpt.Style, scale);
		}

		protected virtual void DrawLine_del(Graphics g, Line l, Color color, float width, LineStyle style, float scale) {
			var pen = CreatePen(color, width, style, scale);
			g.DrawLine(pen, l.P1.ToPointF(), l.P2.ToPointF());
		}

		/// <summary>
		/// The pen is always solid; dashes are produced by cutting the segment with the manager's
		/// pattern. The pattern weight is 1/scale for widths below 1 and width/scale otherwise, so
		/// width 3 at scale 2 gives 1.5. The cut points are consumed in start/end pairs and any odd
		/// trailing point is dropped. With 5 points, i = 0 and 2 draw two dashes and pts[4] is
		/// unused.
		/// </summary>
		protected virtual void DrawLine(Graphics g, Line l, Color color, float width, LineStyle style, float scale) {
			var pen = CreatePen(color, width, LineStyle.Solid, scale);
			if (LineStyle.Solid == style || !LineStyleEnabled) {
				g.DrawLine(pen, l.P1.ToPointF(), l.P2.ToPointF());
			} else {
				var boldTemp = width.CompareTo(1) < 0 ? 1 / scale : width / scale;
				var pattern = (PenManager == null ? DefaultPenManager : PenManager).GetDashPattern(scale, style, boldTemp);
				RectangleF rectFClip = g.ClipBounds;
				var pts = GeomCalc.Instance.CutLineSegByDashPattern(l, pattern, rectFClip);
				for (int i = 0, len = pts.Count - 1; i < len; i += 2) {
					g.DrawLine(pen, pts[i].ToPointF(), pts[i + 1].ToPointF());
				}
			}
		}

		/// <summary>
		/// Expands the polyline to its edge vertices and draws them as one open chain.
		/// </summary>
		protected virtual void DrawLines(Graphics g, Polyline polyline, LineDrawOption drawOpt, float scale) {
			DrawLines(g, polyline.GetAllEdgeVertexex(), drawOpt, scale);
		}

		/// <summary>
		/// In the solid case one DrawLines call joins all vertices. In the dashed case each
		/// consecutive pair is cut on its own and no dash position is carried from one segment to
		/// the next. Fewer than two vertices give no dashed segments.
		/// </summary>
		protected virtual void DrawLines(Graphics g, List<PointD> vertexes, LineDrawOption drawOpt, float scale) {
			Color color = LineColorSpecified ? LineArgb.Color : drawOpt.Color;
			var width = LineWidthSpecified ? LineWidth : drawOpt.Width;
			var pen = CreatePen(color, width, LineStyle.Solid, scale);

			PointF[] pts;
			if (LineStyle.Solid == drawOpt.Style || !LineStyleEnabled) {
				pts = ToPointFs(vertexes);
				g.DrawLines(pen, pts);
			} else {
				var boldTemp = width.CompareTo(1) < 0 ? 1 / scale : width / scale;
				var pattern =
					(PenManager == null ? DefaultPenManager : PenManager).GetDashPattern(scale, drawOpt.Style, boldTemp);
				RectangleF rectFClip = g.ClipBounds;

				for (int i = 0; i < vertexes.Count - 1; i++) {
					var line = new Line(vertexes[i], vertexes[i + 1]);
					var pts_ = GeomCalc.Instance.CutLineSegByDashPattern(line, pattern, rectFClip);
					for (int j = 0, len = pts_.Count - 1; j < len; j += 2) {
						g.DrawLine(pen, pts_[j].ToPointF(), pts_[j + 1].ToPointF());
					}
				}
			}
		}

		/// <summary>
		/// Same override resolution as DrawLine, but here the style goes into the pen, so dashing
		/// on arcs comes from the pen itself.
		/// </summary>
		protected virtual void DrawArc(Graphics g, Arc arc, LineDrawOption drawOpt, float scale) {
			Color color = LineColorSpecified ? LineArgb.Color : drawOpt.Color;
			float width = LineWidthSpecified ? LineWidth : drawOpt.Width;
			DrawArc(g, arc, color, width, drawOpt.Style, scale);
		}

		/// <summary>
		/// Drawn as 30-degree pieces. Start 350 and sweep 100 give pieces at 350, 20, 50 and 80
		/// degrees of 30, 30, 30 and 10 degrees. A sweep of zero or less draws nothing. Any
		/// exception leaves the arc partly drawn and is not rethrown.
		/// </summary>
		protected virtual void DrawArc(Graphics g, Arc arc, Color color, float width, LineStyle style, float scale) {
			try {
				var pen = CreatePen(color, width, style, scale);
				RectangleF rect = arc.CircleBound.ToRectangleF();
				float startDegree = (float)arc.StartDegree;
				float sweepDegree = (float)arc.SweepDegree;

				//GDIPLUSのDrawArcでは180°以上で右回り(-180°)以下で左回り(+180°)になってしまい
				//REDRAWなどで再描画すると180°を超えたものに関しては表示が欠ける不具合を発見した
				//この度の仕様変更により-360°以下、360°以上が可能となったアークがクワッドメモリーで描画される
				//SweepDegreeを内部で30度分割しながら描画することで回避する
				while (sweepDegree.CompareTo(0f) > 0) {
					var adjustDegree = Math.Min(sweepDegree, 30f);
					g.DrawArc(pen, rect, startDegree, adjustDegree);
					sweepDegree -= adjustDegree;
					startDegree += adjustDegree;

					// こいつの値は360度を超えてはならない
					if (startDegree > 360f) {
						startDegree -= 360f;
					}
				}
			} catch {/* 画面に表示するだけなので終了コードを出して終了させない　*/}
		}

		/// <summary>
		/// Does nothing unless Fill is set. Fills an ellipse over arc.Bound rather than a sector,
		/// and skips the fill when the fill option type has no brush.
		/// </summary>
		protected virtual void FillArc(Graphics g, Arc arc, SurfaceDrawOption drawOpt, float scale) {
			if (!drawOpt.Fill) {
				return;
			}

			var brush = CreateFillBrush(arc.Bound, (FillOption)drawOpt.FillOption);
			if (null != brush) {
				g.FillEllipse(brush, arc.Bound.ToRectangleF());
			}
		}

		/// <summary>
		/// The pen comes from CreatePen(drawOpt, ...), so overrides apply and the dash style is
		/// rendered by the pen.
		/// </summary>
		protected virtual void DrawPath(Graphics g, GraphicsPath path, LineDrawOption drawOpt, float scale) {
			var pen = CreatePen(drawOpt, scale);
			g.DrawPath(pen, path);
		}

		/// <summary>
		/// The gradient rectangle comes from the path's own GDI+ bounds rather than from the
		/// shape's Bound.
		/// </summary>
		protected virtual void FillPath(Graphics g, GraphicsPath path, SurfaceDrawOption drawOpt, float scale) {
			if (!drawOpt.Fill) {
				return;
			}

			var brush = CreateFillBrush(RectangleD.From(path.GetBounds()), (FillOption)drawOpt.FillOption);
			if (null != brush) {
				g.FillPath(brush, path);
			}
		}

		/// <summary>
		/// A solid style draws the closed outline in one call. A dashed style cuts each edge from
		/// polygon.Edges separately with the same weight rule as DrawLine.
		/// </summary>
		protected virtual void DrawPolygon(Graphics g, Polygon polygon, LineDrawOption drawOpt, float scale) {
			if (LineStyle.Solid == drawOpt.Style || !LineStyleEnabled) {
				var pts = ToPointFs(polygon.Vertexes);
				g.DrawPolygon(CreatePen(drawOpt, scale), pts);
			} else { 
				Color color = LineColorSpecified ? LineArgb.Color : drawOpt.Color;
				float width = LineWidthSpecified ? LineWidth : drawOpt.Width;
				var pen = CreatePen(color, width, LineStyle.Solid, scale);
				var boldTemp = width.CompareTo(1) < 0 ? 1 / scale : width / scale;
				var pattern =
					(PenManager == null ? DefaultPenManager : PenManager).GetDashPattern(scale, drawOpt.Style, boldTemp);
				RectangleF rectFClip = g.ClipBounds;
				foreach (var edge in polygon.Edges) {
					var pts = GeomCalc.Instance.CutLineSegByDashPattern(edge, pattern, rectFClip);
					for (int i = 0, len = pts.Count - 1; i < len; i += 2) {
						g.DrawLine(pen, pts[i].ToPointF(), pts[i + 1].ToPointF());
					}
				}
			}
		}

		/// <summary>
		/// Fill is skipped when Fill is off or when CreateFillBrush returns null for an unknown
		/// fill option type.
		/// </summary>
		protected virtual void FillPolygon(Graphics g, Polygon polygon, SurfaceDrawOption drawOpt, float scale) {
			if (!drawOpt.Fill) {
				return;
			}
			var pts = ToPointFs(polygon.Vertexes);
			var brush = CreateFillBrush(polygon.Bound, (FillOption)drawOpt.FillOption);
			if (null != brush) {
				g.FillPolygon(brush, pts);
			}
		}

		/// <summary>
		/// The background stays transparent unless EnableBackGround is set. SurfaceArgb replaces
		/// only the hatch foreground colour.
		/// </summary>
		protected virtual Brush CreateHatchStyleBrush(HatchFillOption fillOpt) {
			Color bgColor = fillOpt.EnableBackGround ? fillOpt.BgArgb.Color : Color.Transparent;
			Argb argb = fillOpt.Argb;
			if (SurfaceColorSpecified) {
				argb = SurfaceArgb;
			}

			return new HatchBrush(fillOpt.Style, argb.Color, bgColor);
		}

		/// <summary>
		/// With SurfaceArgb set, both ends take that colour, so the gradient renders as a uniform
		/// fill. The rectangle is in integer units after RectangleD.ToRectangle.
		/// </summary>
		protected virtual Brush CreateLinearGradientBrush(Rectangle rect, LinearGradientFillOption fillOpt) {
			Argb argb1 = fillOpt.StartArgb;
			Argb argb2 = fillOpt.EndArgb;
			if (SurfaceColorSpecified) {
				argb1 = SurfaceArgb;
				argb2 = SurfaceArgb;
			}

			var brush = new LinearGradientBrush(rect, argb1.Color, argb2.Color, fillOpt.Angle);
			return brush;
		}

		/// <summary>
		/// Returns the shared static brush with its colour replaced, not a new brush. Disposing it
		/// would affect every later colour fill and text draw.
		/// </summary>
		protected virtual Brush CreateColorBrush(ColorFillOption fillOpt) {
			Argb argb = fillOpt.Argb;
			if (SurfaceColorSpecified) {
				argb = SurfaceArgb;
			}

			if (ComSolidBrush == null) {
				ComSolidBrush = new SolidBrush(argb.Color);
			} else {
				ComSolidBrush.Color = argb.Color;
			}

			return ComSolidBrush;
		}

		/// <summary>
		/// Rounds the double-precision bound to an integer Rectangle before dispatching on the fill
		/// type.
		/// </summary>
		protected virtual Brush CreateFillBrush(RectangleD bound, FillOption fillOpt) {
			return CreateFillBrush(bound.ToRectangle(), fillOpt);
		}

		/// <summary>
		/// Picks the brush by the runtime type of the fill option. Colour fills reuse
		/// ComSolidBrush, while gradient and hatch fills create a new brush per call. Any other
		/// type yields null, which every fill helper treats as "draw no fill".
		/// </summary>
		protected virtual Brush CreateFillBrush(Rectangle bound, FillOption fillOpt) {
			if (fillOpt is ColorFillOption) {
				return CreateColorBrush((ColorFillOption)fillOpt);
			} else if (fillOpt is LinearGradientFillOption) {
				return CreateLinearGradientBrush(bound, (LinearGradientFillOption)fillOpt);
			} else if (fillOpt is HatchFillOption) {
				return CreateHatchStyleBrush((HatchFillOption)fillOpt);
			}

			return null;
		}

		/// <summary>
		/// The same solid-or-dashed split as DrawPolygon, applied to the four edges of rect.
		/// </summary>
		protected virtual void DrawRect(Graphics g, RectangleD rect, LineDrawOption drawOpt, float scale) {
			RectangleF rectF = rect.ToRectangleF();

			if (LineStyle.Solid == drawOpt.Style || !LineStyleEnabled) {
				g.DrawRectangle(CreatePen(drawOpt, scale), rectF.X, rectF.Y, rectF.Width, rectF.Height);
			} else {
				Color color = LineColorSpecified ? LineArgb.Color : drawOpt.Color;
				float width = LineWidthSpecified ? LineWidth : drawOpt.Width;
				var pen = CreatePen(color, width, LineStyle.Solid, scale);
				var boldTemp = width.CompareTo(1) < 0 ? 1 / scale : width / scale;
				var pattern =
					(PenManager == null ? DefaultPenManager : PenManager).GetDashPattern(scale, drawOpt.Style, boldTemp);
				RectangleF rectFClip = g.ClipBounds;
				foreach (var edge in rect.Edges) {
					var pts = GeomCalc.Instance.CutLineSegByDashPattern(edge, pattern, rectFClip);
					for (int i = 0, len = pts.Count - 1; i < len; i += 2) {
						g.DrawLine(pen, pts[i].ToPointF(), pts[i + 1].ToPointF());
					}
				}
			}
		}

		/// <summary>
		/// The rectangle is filled with float precision, while a gradient brush gets the
		/// integer-rounded bound.
		/// </summary>
		protected virtual void FillRect(Graphics g, RectangleD rect, SurfaceDrawOption drawOpt, float scale) {
			if (!drawOpt.Fill) {
				return;
			}
			RectangleF rectF = rect.ToRectangleF();
			var brush = CreateFillBrush(rect, (FillOption)drawOpt.FillOption);
			if (null != brush) {
				g.FillRectangle(brush, rectF);
			}
		}

		/// <summary>
		/// Convenience overload with zero rotation; note the argument order differs from the
		/// overload it calls.
		/// </summary>
		protected virtual void DrawString(Graphics g, string txt, PointD pos, TextDrawOption drawOpt, float scale) {
			DrawString(g, txt, drawOpt, pos, 0, scale);
		}

		/// <summary>
		/// Text is turned into a GraphicsPath at the given scale and angle and filled, not drawn
		/// with DrawString. TextArgb overrides the option colour through the shared brush. The path
		/// is disposed right after filling; the Font built for a specified style is not.
		/// </summary>
		protected virtual void DrawString(Graphics g, string txt, TextDrawOption txtOpt, PointD pos, float degree, float scale) {
			var font = txtOpt.Font;
			if (IsFontStyleSpecified) {
				font = new Font(txtOpt.Font, SpecifiedFontStyle.Value);
			}

			var textPath = TextShape.CreateTextShape(txt, font, pos, degree, txtOpt.StringFormat, scale);
			var color = TextColorSpecified ? TextArgb.Color : txtOpt.Color;
			ComSolidBrush.Color = color;
			g.FillPath(ComSolidBrush, textPath);
			textPath.Dispose();
		}

		/// <summary>
		/// Both endpoints pass through writerInfo.Transform first. Colour and width come only from
		/// lineOpt, so LineArgb and LineWidth overrides do not reach the file. The colour is
		/// written both as an index and as a true colour.
		/// </summary>
		protected virtual void ToDxfLine(DxfWriterInfo writerInfo, DxfLayer dxfLayer, PointD p1, PointD p2, LineDrawOption lineOpt) {
			PointD aP1 = writerInfo.Transform(p1);
			PointD aP2 = writerInfo.Transform(p2);
			DxfLine line = new DxfLine() {
				Layer = dxfLayer,
				LType = writerInfo.DxfLTypeGetter.Invoke(lineOpt.Style),
				LTypeScale = writerInfo.Scale,
				LineWidth = lineOpt.Width,
				ColorIndex = DxfColor.FromColor(lineOpt.Color),
				TrueColor = DxfColor.ToTrueColor(lineOpt.Color),
				P1 = aP1.ToDxfPoint3D(),
				P2 = aP2.ToDxfPoint3D(),
			};

			line.Write(writerInfo.Writer);
		}

		/// <summary>
		/// Lines are stacked downward from the transformed bound's top, stepping one line height
		/// before each line. With top 100, height 5 and lines "A", "", "B", A lands at 95, the
		/// blank line is skipped but uses a step, and B lands at 85. Colour and style come from
		/// txtShape.DrawOption; drawOpt is used only for the line-height font.
		/// </summary>
		protected virtual void ToDxfText(DxfWriterInfo writerInfo, TextShape txtShape, TextDrawOption drawOpt, DxfLayer dxfLayer) {
			string line = Util.TrimNewLine(txtShape.Content), str;
			string[] lines = Util.SplitLine(line);
			var lineSpace = Util.CalcTextLineHeight(line, drawOpt.Font);
			var aBound = writerInfo.Transform(txtShape.Bound);
			double y = aBound.Top;
			for (int i = 0; i < lines.Length; i++) {
				str = lines[i];
				y -= lineSpace;
				if (str.Trim() == "") {
					continue;
				}

				DxfText text = new DxfText() {
					Layer = dxfLayer,
					Style = writerInfo.DxfStyleGetter.Invoke(txtShape.DrawOption.Font)?.Name,
					ColorIndex = DxfColor.FromColor(txtShape.DrawOption.Color),
					TrueColor = DxfColor.ToTrueColor(txtShape.DrawOption.Color),
					Content = str,
					Angle = txtShape.Degree,
					Height = lineSpace,
					FirstAlignmentPos = new PointD(aBound.Left, y).ToDxfPoint3D(),
				};

				text.Write(writerInfo.Writer);
			}
		}

		/// <summary>
		/// Writes one DXF LINE per consecutive pair plus a closing line when closed, so 4 closed
		/// points give 4 lines.
		/// </summary>
		protected virtual void ToDxfLine(DxfWriterInfo writerInfo, DxfLayer dxfLayer, List<PointD> pts, LineDrawOption drawOpt, bool closed) {
			for (int i = 0; i < pts.Count - 1; i++) {
				ToDxfLine(writerInfo, dxfLayer, pts[i], pts[i + 1], drawOpt);
			}

			if (closed) {
				ToDxfLine(writerInfo, dxfLayer, pts[pts.Count - 1], pts[0], drawOpt);
			}
		}

		/// <summary>
		/// The outline is always written first. A fill adds a hatch bounded by a single
		/// counterclockwise full-circle arc edge built from the already transformed arc.
		/// </summary>
		protected virtual void ToDxfCircle(DxfWriterInfo writerInfo, CircleShape circleShape, SurfaceDrawOption drawOpt, DxfLayer dxfLayer) {
			CircleShape aShape = writerInfo.Transform(circleShape);
			Arc arc = aShape.Arc;
			DxfCircle aCircle = new DxfCircle() {
				Layer = dxfLayer,
				LType = writerInfo.DxfLTypeGetter.Invoke(drawOpt.LineDrawOption.Style),
				LineWidth = drawOpt.LineDrawOption.Width,
				Center = arc.Center.ToDxfPoint3D(),
				Radius = arc.Radius,
				TrueColor = DxfColor.ToTrueColor(drawOpt.LineDrawOption.Color),
			};

			aCircle.Write(writerInfo.Writer);
			if (!drawOpt.Fill) {
				return;
			}
			var boundary = new DxfHatchBoundaryEdgeArc() {
				PathTypeFlag = DxfHatchBoundary.PathTypeFlagType.Outer,
				Center = arc.Center.ToDxfPoint2D(),
				Radius = arc.Radius,
				EndAngle = 360,
				AntiClockwise = true,
			};
			ToDxfHatch(writerInfo, dxfLayer, new List<DxfHatchBoundary> { boundary }, drawOpt.FillOption);
		}

		/// <summary>
		/// Style, width and colour come from the transformed shape's own DrawOption, not from the
		/// drawOpt parameter. Sweeps of 360 or more are forced to 0 to 360 so the result is a
		/// closed ring.
		/// </summary>
		protected virtual void ToDxfArc(DxfWriterInfo writerInfo, ArcShape arcShape, LineDrawOption drawOpt, DxfLayer dxfLayer) {
			ArcShape aArcShape = writerInfo.Transform(arcShape);
			DxfArc arc = new DxfArc() {
				Layer = dxfLayer,
				LType = writerInfo.DxfLTypeGetter.Invoke(aArcShape.DrawOption.Style),
				LineWidth = aArcShape.DrawOption.Width,
				Center = aArcShape.Arc.Center.ToDxfPoint3D(),
				Radius = aArcShape.Arc.Radius,
				StartAngle = aArcShape.Arc.StartDegree,
				EndAngle = aArcShape.Arc.EndDegree,
				TrueColor = DxfColor.ToTrueColor(aArcShape.DrawOption.Color),
			};

			//LWpolyline中の円弧オブジェクトなら360が記録される
			if (aArcShape.Arc.SweepDegree.CompareTo(360) >= 0) {
				arc.StartAngle = 0;
				arc.EndAngle = 360;
			}

			arc.Write(writerInfo.Writer);
		}

		/// <summary>
		/// Transparent colour fills and gradient fills produce no output here. Hatch lines are
		/// computed in shape coordinates and transformed one by one inside ToDxfLine.
		/// </summary>
		protected virtual void ToDxfHatch(DxfWriterInfo writerInfo, DxfLayer dxfLayer, PolygonSurface surface, FillOption fillOpt) {
			//塗りつぶし部分は三角形分割してソリッドにして書き込みます。ハッチングは線分で書き込みます
			if (fillOpt is ColorFillOption) {
				var colorFillOpt = fillOpt as ColorFillOption;
				if (!colorFillOpt.Argb.IsTransparent) {
					var triangles = writerInfo.GeomCalc.SplitSurfaceToRectOrTriangle(surface);
					foreach (var p in triangles) {
						ToDxfSolid(p, colorFillOpt, writerInfo, dxfLayer);
					}
				}
			} else if (fillOpt is HatchFillOption) {
				var hatchOpt = fillOpt as HatchFillOption;
				var drawOpt = new LineDrawOption() {
					Color = hatchOpt.Argb.Color,
					Style = LineStyle.Solid,
				};
				var lines = writerInfo.GeomCalc.CalcHatchLines(surface, hatchOpt.Style, writerInfo.HatchLinePeriod);
				foreach (var l in lines) {
					ToDxfLine(writerInfo, dxfLayer, l.P1, l.P2, drawOpt);
				}
			}
		}

		/// <summary>
		/// Same as the surface overload, but for a single polygon.
		/// </summary>
		protected virtual void ToDxfHatch(DxfWriterInfo writerInfo, DxfLayer dxfLayer, Polygon polygon, FillOption fillOpt) {
			//塗りつぶし部分は三角形分割してソリッドにして書き込みます。ハッチングは線分で書き込みます
			if (fillOpt is ColorFillOption) {
				if (!(fillOpt as ColorFillOption).Argb.IsTransparent) {
					var triangles = writerInfo.GeomCalc.SplitSurfaceToRectOrTriangle(polygon);
					foreach (var p in triangles) {
						ToDxfSolid(p, fillOpt as ColorFillOption, writerInfo, dxfLayer);
					}
				}
			} else if (fillOpt is HatchFillOption) {
				var hatchOpt = fillOpt as HatchFillOption;
				var drawOpt = new LineDrawOption() {
					Color = hatchOpt.Argb.Color,
					Style = LineStyle.Solid,
				};
				var lines = writerInfo.GeomCalc.CalcHatchLines(polygon, hatchOpt.Style, writerInfo.HatchLinePeriod);
				foreach (var l in lines) {
					ToDxfLine(writerInfo, dxfLayer, l.P1, l.P2, drawOpt);
				}
			}
		}

		/// <summary>
		/// DXF SOLID expects its third and fourth corners crosswise, so a quad v0..v3 is written as
		/// v0, v1, v3, v2. The square (0,0),(1,0),(1,1),(0,1) becomes P2 (0,1) and P3 (1,1). A
		/// triangle repeats its third vertex.
		/// </summary>
		protected virtual void ToDxfSolid(Polygon solidPolygon, ColorFillOption fillOpt, DxfWriterInfo writerInfo, DxfLayer dxfLayer) {
			if (fillOpt.Argb.IsTransparent) {
				return;
			}

			Polygon polygon = writerInfo.Transform(solidPolygon);

			DxfSolid2D solid2D = new DxfSolid2D() {
				Layer = dxfLayer,
				ColorIndex = DxfColor.FromColor(fillOpt.Argb.Color),
				TrueColor = DxfColor.ToTrueColor(fillOpt.Argb.Color),
				P0 = polygon.Vertexes[0].ToDxfPoint2D(),
				P1 = polygon.Vertexes[1].ToDxfPoint2D(),
			};

			if (polygon.VertexCount == 3) {
				solid2D.P2 = polygon.Vertexes[2].ToDxfPoint2D();
				solid2D.P3 = polygon.Vertexes[2].ToDxfPoint2D();
			} else {
				solid2D.P2 = polygon.Vertexes[3].ToDxfPoint2D();
				solid2D.P3 = polygon.Vertexes[2].ToDxfPoint2D();
			}
			solid2D.Write(writerInfo.Writer);
		}

		/// <summary>
		/// Calls are dropped unless the DEBUG symbol is defined. Accepts exactly the 3- or 4-vertex
		/// polygons that ToDxfSolid handles.
		/// </summary>
		[Conditional("DEBUG")]
		protected virtual void CheckSolidPolygonVertexCount(Polygon triangle) {
			if (triangle.VertexCount != 3 && triangle.VertexCount != 4) {
				throw new Exception($"Triangle vertex count({triangle.VertexCount}) less than 3");
			}
		}

		/// <summary>
		/// Emits a real DXF HATCH entity chosen by fill type; an unrecognised type writes nothing.
		/// </summary>
		protected virtual void ToDxfHatch(DxfWriterInfo writerInfo, DxfLayer dxfLayer, List<DxfHatchBoundary> boundaries, FillOption fillOpt) {
			if (fillOpt is ColorFillOption) {
				ToDxfHatchFillColor(boundaries, fillOpt as ColorFillOption, writerInfo, dxfLayer);
			} else if (fillOpt is HatchFillOption) {
				ToDxfHatchPatter(boundaries, fillOpt as HatchFillOption, writerInfo, dxfLayer);
			} else if (fillOpt is LinearGradientFillOption) {
				ToDxfHatchGradation(boundaries, fillOpt as LinearGradientFillOption, writerInfo, dxfLayer);
			}
		}

		/// <summary>
		/// Transparent colours write nothing, as in ToDxfSolid.
		/// </summary>
		protected virtual void ToDxfHatchFillColor(List<DxfHatchBoundary> boundaries, ColorFillOption fillOpt, DxfWriterInfo writerInfo, DxfLayer dxfLayer) {
			if (fillOpt.Argb.IsTransparent) {
				return;
			}
			DxfHatchFillColor hatchFill = new DxfHatchFillColor() {
				Boundaries = boundaries,
				Layer = dxfLayer,
				ColorIndex = DxfColor.FromColor(fillOpt.Argb.Color),
				TrueColor = DxfColor.ToTrueColor(fillOpt.Argb.Color),
				Transparancy = fillOpt.Transparency / 255,
			};
			hatchFill.Write(writerInfo.Writer);
		}

		/// <summary>
		/// Uses the predefined pattern data looked up for the hatch style, and names the hatch
		/// after the enum value.
		/// </summary>
		protected virtual void ToDxfHatchPatter(List<DxfHatchBoundary> boundaries, HatchFillOption fillOpt, DxfWriterInfo writerInfo, DxfLayer dxfLayer) {
			List<DxfHatchPatternData> patternDatas = DxfHatchStylePatternDict.Get(fillOpt.Style);
			DxfHatchFillPattern hatch = new DxfHatchFillPattern() {
				Boundaries = boundaries,
				Layer = dxfLayer,
				TrueColor = DxfColor.ToTrueColor(fillOpt.Argb.Color),
				ColorIndex = DxfColor.FromColor(fillOpt.Argb.Color),
				HatchPatternType = DxfHatch.HatchPatternTypeType.PreDefined,
				HatchName = fillOpt.Style.ToString(),
				PatternDataes = patternDatas,
				HatchStyle = DxfHatch.HatchStyleType.OuterArea,
				Transparancy = fillOpt.Transparency / 255
			};

			hatch.Write(writerInfo.Writer);
		}

		/// <summary>
		/// The start and end colours are written as given; the on-screen SurfaceArgb override does
		/// not apply.
		/// </summary>
		protected virtual void ToDxfHatchGradation(List<DxfHatchBoundary> boundaries, LinearGradientFillOption fillOpt, DxfWriterInfo writerInfo, DxfLayer dxfLayer) {
			DxfHatchFillGradation hatch = new DxfHatchFillGradation() {
				Boundaries = boundaries,
				Layer = dxfLayer,
				Color1 = fillOpt.StartArgb.Color,
				Color2 = fillOpt.EndArgb.Color,
				Rotation = fillOpt.Radium,	//Angle ではない
				Transparancy = fillOpt.Transparency / 255
			};
			hatch.Write(writerInfo.Writer);
		}

		/// <summary>
		/// The base writes nothing and reports 0; shapes that emit curve-organisation records
		/// override it.
		/// </summary>
		public virtual int ToSfcCurveOrgFeatures(SfcWriterInfo writerInfo, int layerCode) {
			return 0;
		}

		protected virtual void ToSfcCurveOrgFeatures(SfcWriterInfo writerInfo, int layerCode, LineDrawOption drawOpt) {
			var curveOrg = new SfcCcurveOrg() {
				Color = writerInfo.GetColorCode(drawOpt.Color),
				LineType = writerInfo.GetLineTypeCode(drawOpt.Style),
				LineWidth = writerInfo.GetLineWidthCode(drawOpt.Width),
				Flag = 1, //0は交点計算
			};

			curveOrg.Write(writerInfo.Writer);
		}

		/// <summary>
		/// Endpoints are transformed first. Colour, line type and width are mapped to SFC code
		/// numbers by writerInfo.
		/// </summary>
		protected virtual void ToSfcLine(SfcWriterInfo writerInfo, int layerCode, PointD p1, PointD p2, LineDrawOption drawOpt) {
			PointD aP1 = writerInfo.Transform(p1);
			PointD aP2 = writerInfo.Transform(p2);
			SfcLine line = new SfcLine() {
				LayerCode = layerCode,
				ColorId = writerInfo.GetColorCode(drawOpt.Argb.Value),
				LineTypeId = writerInfo.GetLineTypeCode(drawOpt.Style),
				LineWidthId = writerInfo.GetLineWidthCode(drawOpt.Width),
				Start_x = aP1.X,
				Start_y = aP1.Y,
				End_x = aP2.X,
				End_y = aP2.Y,
			};

			line.Write(writerInfo.Writer);
		}

		/// <summary>
		/// Fewer than two points write nothing. Closing appends the first transformed point again,
		/// so 4 closed points give 5 coordinates in one polyline record.
		/// </summary>
		protected virtual void ToSfcPolyLine(SfcWriterInfo writerInfo, int layerCode, List<PointD> pts, LineDrawOption drawOpt, bool closed) {
			if (pts.Count < 2) {
				return;
			}

			List<PointD> transPts = writerInfo.Transform(pts);
			var xs = new List<double>();
			var ys = new List<double>();
			transPts.ForEach(p => { xs.Add(p.X); ys.Add(p.Y); });
			if (closed) {
				xs.Add(transPts[0].X);
				ys.Add(transPts[0].Y);
			}

			SfcPolyline poly = new SfcPolyline() {
				LayerCode = layerCode,
				ColorId = writerInfo.GetColorCode(drawOpt.Argb.Value),
				LineTypeId = writerInfo.GetLineTypeCode(drawOpt.Style),
				LineWidthId = writerInfo.GetLineWidthCode(drawOpt.Width),
				X = xs,
				Y = ys
			};

			poly.Write(writerInfo.Writer);
		}

		/// <summary>
		/// Uses the same top-down line stepping as ToDxfText. Each line's width is measured at
		/// scale 1. The line height comes from txtShape's font, while the colour and font code come
		/// from drawOpt.
		/// </summary>
		protected virtual void ToSfcText(SfcWriterInfo writerInfo, int layerCode, TextShape txtShape, TextDrawOption drawOpt) {
			string line = Util.TrimNewLine(txtShape.Content);
			string[] lines = Util.SplitLine(line);
			RectangleD aBound = writerInfo.Transform(txtShape.Bound);
			double lineSpace = Util.CalcTextLineHeight(line, txtShape.DrawOption.Font);
			double posY = aBound.Top;
			for (int i = 0; i < lines.Length; i++) {
				string printLine = lines[i]?.Trim();
				posY -= lineSpace;
				if (printLine.Trim() == "") {
					continue;
				}
				SizeF strSize = TextShape.MeasureSize(printLine, txtShape.DrawOption.Font, 1);
				SfcText text = new SfcText() {
					LayerCode = layerCode,
					ColorId = writerInfo.GetColorCode(drawOpt.Argb.Value),
					FontId = writerInfo.GetTextFontCode(drawOpt.Font.Name),
					Str = printLine,
					TextX = aBound.Left,
					TextY = posY,
					Angle = txtShape.Degree,
					Height = lineSpace,
					Width = strSize.Width,
					BasePoint = 1, //基本は１　左下  1:左下 2中下 3右下 4左中 5中中 6右中 7左上 8中上 9右上
				};
				text.Write(writerInfo.Writer);
			}
		}

		/// <summary>
		/// A full circle is delegated to ToSfcCircle with an outline-only surface option; that
		/// method does its own transform. A partial arc is transformed here and always written
		/// counterclockwise with normalised angles.
		/// </summary>
		protected virtual void ToSfcArc(SfcWriterInfo writerInfo, int layerCode, Arc arc, LineDrawOption drawOpt) {
			if (arc.IsCircle) {
				ToSfcCircle(writerInfo, layerCode, new CircleShape(arc, drawOpt), new SurfaceDrawOption { LineDrawOption = drawOpt });
			} else {
				Arc aArc = writerInfo.Transform(arc);
				SfcArc sfcArc = new SfcArc() {
					LayerCode = layerCode,
					ColorId = writerInfo.GetColorCode(drawOpt.Argb.Value),
					LineTypeId = writerInfo.GetLineTypeCode(drawOpt.Style),
					LineWidthId = writerInfo.GetLineWidthCode(drawOpt.Width),
					CenterX = aArc.Center.X,
					CenterY = aArc.Center.Y,
					Radius = aArc.Radius,
					IsClockwise = false,
					StartAngle = MakeCounterClockwiseAngle(aArc.StartDegree),
					EndAngle = MakeCounterClockwiseAngle(aArc.EndDegree),
				};

				sfcArc.Write(writerInfo.Writer);
			}
		}

		/// <summary>
		/// Adds 360 once to a negative angle, so -90 becomes 270 and 45 stays 45.
		/// </summary>
		protected virtual double MakeCounterClockwiseAngle(double angle) {
			if (angle.CompareTo(0) < 0) {
				return angle + 360;
			} else {
				return angle;
			}
		}

		/// <summary>
		/// Writes only the outline; any fill in drawOpt is not exported.
		/// </summary>
		protected virtual void ToSfcCircle(SfcWriterInfo writerInfo, int layerCode, CircleShape circle, SurfaceDrawOption drawOpt) {
			CircleShape aCircle = writerInfo.Transform(circle);
			SfcCircle sfcCircle = new SfcCircle() {
				LayerCode = layerCode,
				ColorId = writerInfo.GetColorCode(drawOpt.LineDrawOption.Argb.Value),
				LineTypeId = writerInfo.GetLineTypeCode(drawOpt.LineDrawOption.Style),
				LineWidthId = writerInfo.GetLineWidthCode(drawOpt.LineDrawOption.Width),
				CenterX = aCircle.Arc.Center.X,
				CenterY = aCircle.Arc.Center.Y,
				Radius = aCircle.Arc.Radius,
			};

			sfcCircle.Write(writerInfo.Writer);
		}

		/// <summary>
		/// Only hatch fills are exported to SFC, as line segments transformed inside ToSfcLine;
		/// colour and gradient fills write nothing.
		/// </summary>
		protected virtual void ToSfcHatch(SfcWriterInfo writerInfo, int layerCode, PolygonSurface surface, FillOption fillOpt) {
			if (fillOpt is HatchFillOption) {
				var hatchOpt = fillOpt as HatchFillOption;
				var drawOpt = new LineDrawOption() {
					Color = hatchOpt.Argb.Color,
					Style = LineStyle.Solid,
				};
				var lines = writerInfo.GeomCalc.CalcHatchLines(surface, hatchOpt.Style, writerInfo.HatchLinePeriod);
				foreach (var l in lines) {
					ToSfcLine(writerInfo, layerCode, l.P1, l.P2, drawOpt);
				}
			}
		}

		/// <summary>
		/// Polygon counterpart of the surface overload, with the same hatch-only behaviour.
		/// </summary>
		protected virtual void ToSfcHatch(SfcWriterInfo writerInfo, int layerCode, Polygon polygon, FillOption fillOpt) {
			if (fillOpt is HatchFillOption) {
				var hatchOpt = fillOpt as HatchFillOption;
				var drawOpt = new LineDrawOption() {
					Color = hatchOpt.Argb.Color,
					Style = LineStyle.Solid,
				};
				var lines = writerInfo.GeomCalc.CalcHatchLines(polygon, hatchOpt.Style, writerInfo.HatchLinePeriod);
				foreach (var l in lines) {
					ToSfcLine(writerInfo, layerCode, l.P1, l.P2, drawOpt);
				}
			}
		}
	}
}
