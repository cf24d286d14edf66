/*
 * Reads three ellipse values from the Data entries after SfcCurveBase's parameters, in the order
 * RadiusX, RadiusY, RotationAngle, and adds three to the parameter count.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcEllipse : SfcCurveBase
    {
        public SfcEllipse() : base()
        {
        }

        public double RadiusX { get; set; }

        public double RadiusY { get; set; }

        public double RotationAngle { get; set; }

        public override int ParamCount() => base.ParamCount() + 3;

        public override void Init()
        {
            base.Init();

            // RadiusX is at the index where the base parameters end, and the next two fields
            // follow in order.
            var f = base.ParamCount();
            RadiusX = ParseHelper.Parse<double>(this.Data[f++]);
            RadiusY = ParseHelper.Parse<double>(this.Data[f++]);
            RotationAngle = ParseHelper.Parse<double>(this.Data[f++]);
        }
    }
}
