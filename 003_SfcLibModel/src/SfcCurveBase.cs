/*
 * Adds a center point to the line attributes. Init reads CenterX and CenterY from the two Data
 * entries that follow those SfcLineBase consumes, and Transform maps that point through the
 * placement matrix.
 */
using SfcLib.Parser;
using SfcLib.Model;
using System.Drawing.Drawing2D;

namespace SfcLib.Model
{
    public class SfcCurveBase : SfcLineBase
    {
        public SfcCurveBase()
        {
        }

        public double CenterX { get; set; }
        public double CenterY { get; set; }

        public override int ParamCount()
        {
            return base.ParamCount() + 2;
        }

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            CenterX = ParseHelper.Parse<double>(Data[i++]);
            CenterY = ParseHelper.Parse<double>(Data[i++]);
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);

            // The point passes through PointF, so the new center has float precision.
            var point = Transform(m, CenterX, CenterY);
            CenterX = point.X;
            CenterY = point.Y;
        }
    }
}
