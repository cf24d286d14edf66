/*
 * Describes the horizontal and the vertical chart axis. Each one puts tick labels along its own
 * coordinate and takes the other coordinate from the crossing point. Each one puts its title at
 * MaxValue. The default offsets for label and title text can be replaced, because the delegates
 * are settable.
 */
using System;

namespace Melmevan.Draw2d {
	public class XaxisInfo : AbstractAxisInfo {
		public override Func<PointD> AxisTextOffsetFunc { get; set; } = () => new PointD(-10, -20);
		public override Func<PointD> TitleTextOffsetFunc { get; set; } = () => new PointD(-40, 10);
		public XaxisInfo(CoordInfo coordInfo) : base(coordInfo) {
		}
		/// <summary>
		/// The value moves along X, while Y stays on the crossing line.
		/// </summary>
		protected override PointD MakeAxisPos(PointD crossPos, double value) {
			return new PointD(value, crossPos.Y);
		}
		protected override PointD MakeTitlePos(PointD crossPos) {
			return new PointD(MaxValue, crossPos.Y);
		}
	}
	public class YaxisInfo : AbstractAxisInfo {
		public override Func<PointD> AxisTextOffsetFunc { get; set; } = () => new PointD(-30, 0);
		public override Func<PointD> TitleTextOffsetFunc { get; set; } = () => new PointD(10, 10);
		public YaxisInfo(CoordInfo coordInfo) : base(coordInfo) {
		}
		/// <summary>
		/// The value moves along Y, while X stays on the crossing line.
		/// </summary>
		protected override PointD MakeAxisPos(PointD crossPos, double value) {
			return new PointD(crossPos.X, value);
		}
		protected override PointD MakeTitlePos(PointD crossPos) {
			return new PointD(crossPos.X, MaxValue);
		}
	}
}
