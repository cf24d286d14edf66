/*
 * Reads six elliptical-arc values, two radii, Direction, RotationAngle and the start and end
 * angles, from the Data entries after SfcCurveBase's. Unlike SfcEllipse, Direction comes between
 * the radii and RotationAngle.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcEllipseArc : SfcCurveBase
    {
        public SfcEllipseArc() : base()
        {
        }

        public double RadiusX { get; set; }

        public double RadiusY { get; set; }

        public int Direction { get; set; }

        public double RotationAngle { get; set; }

        public double StartAngle { get; set; }

        public double EndAngle { get; set; }

        /// <summary>
        /// Six matches the reads in Init; with base count k, StartAngle is at Data[k+4] and
        /// EndAngle at Data[k+5].
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 6;

        public override void Init()
        {
            base.Init();

            var f = base.ParamCount();
            RadiusX = ParseHelper.Parse<double>(this.Data[f++]);
            RadiusY = ParseHelper.Parse<double>(this.Data[f++]);
            Direction = ParseHelper.Parse<int>(this.Data[f++]);
            RotationAngle = ParseHelper.Parse<double>(this.Data[f++]);
            StartAngle = ParseHelper.Parse<double>(this.Data[f++]);
            EndAngle = ParseHelper.Parse<double>(this.Data[f++]);
        }
    }
}
