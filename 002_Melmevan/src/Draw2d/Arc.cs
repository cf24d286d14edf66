/*
 * An arc or full circle, held as center, radius, start angle and signed sweep in degrees, with the
 * edge points and bounding box derived from those values. The bounding box is built from the four
 * axis-extreme points of the full circle: each one is used if GeomCalc reports it inside the
 * sweep, and otherwise the nearer arc endpoint is used. The bound is cached, and each setter
 * clears the cache. Transform records an undo snapshot before GeomCalc changes the arc.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Text;
using System.Xml.Serialization;
using Melmevan.Undo;

namespace Melmevan.Draw2d {
	[Serializable]
	public class Arc : ICloneable {
		/// <summary>
		/// Orders arcs by their left edge, reading the cached bound when it exists.
		/// </summary>
		public class MinXSorter : IComparer<Arc> {
			public static Arc.MinXSorter Instance = new Arc.MinXSorter();
			public int Compare(Arc o1, Arc o2) {
				return o1.MinX.CompareTo(o2.MinX);
			}
		}
		[XmlAttribute("Radius")]
		public double Radius { get { return radius; } set { radius = value; BoundCache = null; } }
		private double radius;
		[XmlAttribute("StartDegree")]
		public double StartDegree { get { return startDegree; } set { startDegree = value; BoundCache = null; } }
		private double startDegree;
		public double StartRadiam { get { return Math.PI * StartDegree / 180; } }
		[XmlAttribute("SweepDegree")]
		public double SweepDegree { get { return sweepDegree; } set { sweepDegree = value; BoundCache = null; } }
		private double sweepDegree;
		public double SweepRadiam { get { return Math.PI * SweepDegree / 180; } }
		/// <summary>
		/// Wraps at most once, so the result stays between -360 and 360: start 300 and sweep 90
		/// give 390, which becomes 30; start -200 and sweep -200 give -400, which becomes -40.
		/// </summary>
		[XmlAttribute("EndAngle")]
		public double EndDegree {
			get {
				double value = StartDegree + SweepDegree;
				if (value.CompareTo(360) >= 0) {
					value = value - 360;
				} else if (value.CompareTo(-360) <= 0) {
					value = value + 360;
				}
				return value;
			}
		}
		public double EndRadiam { get { return Math.PI * EndDegree / 180; } }
		[XmlElement("Center")]
		public PointD Center { get { return center; } set { center = value; BoundCache = null; } }
		private PointD center = new PointD();
		/// <summary>
		/// Only a positive sweep of 360 or more counts as a circle, so a sweep of -360 is still
		/// treated as an arc.
		/// </summary>
		public bool IsCircle { get { return SweepDegree.CompareTo(360) >= 0; } }
		public double Diameter { get { return Radius * 2; } }
		public PointD StartPoint { get { return CalcEdgePoint(StartRadiam); } }

		public PointD EndPoint { get { return CalcEdgePoint(EndRadiam); } }
		public PointD EdgeCenter { get { return CalcEdgePoint(StartRadiam + SweepRadiam / 2); } }
		/// <summary>
		/// While the cache is null, these recompute on every call; CalcBound relies on that,
		/// because it reads them before the cache is filled.
		/// </summary>
		public double MinX { get { return BoundCache != null ? BoundCache.Left : CalcMinX(); } }
		public double MaxX { get { return BoundCache != null ? BoundCache.Right : CalcMaxX(); } }
		/// <summary>
		/// Bottom is read as the minimum Y and Top as the maximum, so the rectangle's Y axis points
		/// up.
		/// </summary>
		public double MinY { get { return BoundCache != null ? BoundCache.Bottom : CalcMinY(); } }
		public double MaxY { get { return BoundCache != null ? BoundCache.Top : CalcMaxY(); } }
		public RectangleD CircleBound { get { return CalcCircleBound(); } }
		protected RectangleD BoundCache { get; set; }
		/// <summary>
		/// The bound is computed on first use and cached. Setting Center, Radius, StartDegree or
		/// SweepDegree clears the cache, so Transform, Scale and undo do too.
		/// </summary>
		public RectangleD Bound { get {
				if(BoundCache == null) {
					BoundCache = CalcBound();
				}
				return BoundCache;
			}
		}
		public Arc() {
		}
		/// <summary>
		/// A full circle, starting at 0 degrees and sweeping 360.
		/// </summary>
		public Arc(PointD center, double radius) : this(center, radius, 0, 360) {
		}
		public Arc(PointD center, double radius, double startDegree, double sweepDegree) {
			Set(center, radius, startDegree, sweepDegree);
		}
		public void Set(PointD center, double radius, double startDegree, double sweepDegree) {
			// Copies the point so the caller's PointD is not shared with this arc.
			Center = new PointD(center);
			Radius = radius;
			StartDegree = startDegree;
			SweepDegree = sweepDegree;
		}
		private double CalcMaxY() {
			// Example with center (0,0), radius 1, start 0 and sweep 90: (0,1) lies in the sweep,
			// so the result is 1.
			if (!InSweepRange(Center.X, Center.Y + Radius)) {
				return Math.Max(StartPoint.Y, EndPoint.Y);
			}
			return Center.Y + Radius;
		}
		private double CalcMinX() {
			// In the same 0 to 90 degree example, (-1,0) lies outside the sweep, so the result is
			// the smaller of the endpoint X values 1 and cos 90°, which is about 0.
			if (!InSweepRange(Center.X - Radius, Center.Y)) {
				return Math.Min(StartPoint.X, EndPoint.X);
			}
			return Center.X - Radius;
		}
		private double CalcMaxX() {
			if (!InSweepRange(Center.X + Radius, Center.Y)) {
				return Math.Max(StartPoint.X, EndPoint.X);
			}
			return Center.X + Radius;
		}
		private double CalcMinY() {
			if (!InSweepRange(Center.X, Center.Y - Radius)) {
				return Math.Min(StartPoint.Y, EndPoint.Y);
			}
			return Center.Y - Radius;
		}
		private PointD CalcEdgePoint(double radiam) {
			return new PointD(Center.X + Math.Cos(radiam) * Radius,
				Center.Y + Math.Sin(radiam) * Radius);
		}
		private RectangleD CalcCircleBound() {
			return new RectangleD(Center.X - Radius, Center.Y - Radius, Diameter, Diameter);
		}
		private RectangleD CalcBound() {
			// A circle skips the sweep tests, which would otherwise compare start and end points
			// that coincide.
			if (IsCircle) {
				return CalcCircleBound();
			}
			return new RectangleD(MinX, MinY, MaxX - MinX, MaxY - MinY);
		}
		public virtual bool InSweepRange(double x, double y) {
			return GeomCalc.Instance.InSweepRange(Center, StartPoint, SweepRadiam, x, y);
		}
		public virtual object Clone() {
			// MemberwiseClone shares the Center reference, so it is replaced; assigning it through
			// the setter also clears the copied cached bound.
			Arc ret = (Arc)MemberwiseClone();
			ret.Center = (PointD)Center.Clone();
			return ret;
		}
		public virtual IMememto Transform(Matrix matrix) {
			// The cache is cleared before the snapshot is taken and before GeomCalc changes the
			// arc.
			BoundCache = null;
			EditedMememto undo = MememtoUtil.TakeShot(this, "", true);
			GeomCalc.Transform(matrix, this);
			return undo;
		}
		public virtual void Scale(double scale) {
			Center.Scale(scale);
			StartPoint.Scale(scale);
			EndPoint.Scale(scale);
			Radius = Radius * scale;
		}
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("C:").Append(Center.X).Append(",")
				.Append(Center.Y).Append(" R=").Append(Radius)
				.Append(" D=").Append(SweepDegree);
			// Start and end are printed only for a partial arc.
			if (SweepDegree.CompareTo(360) < 0) {
				sb.Append(" Start=").Append(StartDegree)
					.Append(" End=").Append(EndDegree);
			}
			return sb.ToString();
		}
	}
}
