/*
 * Holds one arc_feature record. Init reads the radius, direction flag and start and end angles
 * from the parameters after those the curve base reads. Transform places the arc for a symbol
 * placement, and Write emits all ten values in the order Init reads them.
 */
using SfcLib.Parser;
using System.Drawing.Drawing2D;

namespace SfcLib.Model
{
    /// <summary>
    /// arc_feature		円弧図形 #108 = arc_feature (ﾚｲﾔ , 色指定 ,線種指定 , 線幅指定 , 円中心座標[x ,y] ,半径値 ,
    /// 向きフラグ[0:反時計,1:時計] , 始角 , 終角 )
    /// </summary>
    public class SfcArc : SfcCurveBase
    {
        public SfcArc()
        {
        }
        public double Radius { get; set; }
        public bool IsClockwise { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }

        /// <summary>
        /// The reader compares this with the number of split parameters and throws on a mismatch,
        /// so it must count the four values Init reads after the base's.
        /// </summary>
        public override int ParamCount()
        {
            return base.ParamCount() + 4;
        }
        public override void Init()
        {
            base.Init();
            // i starts just past the base's parameters; for sample record #290
            // ('1','1','1','1','5','5','2','0','0','90') Radius reads '2' and EndAngle '90'.
            int i = base.ParamCount();
            Radius = ParseHelper.Parse<double>(Data[i++]);
            // Only 1 means clockwise; 0 or any other integer gives counter-clockwise, and Write
            // turns it back into 1 or 0.
            IsClockwise = ParseHelper.Parse<int>(Data[i++]) == 1;
            StartAngle = ParseHelper.Parse<double>(Data[i++]);
            EndAngle = ParseHelper.Parse<double>(Data[i++]);
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);
            // The radius is scaled like the circle's; the angles turn with the placement.
            Radius = Transform(m, loc, Radius);
            // A placement turned 90 moves an arc running 0 to 90 onto 90 to 180.
            StartAngle += loc.Angle;
            EndAngle += loc.Angle;
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            // i numbers the ten parameters so that only the first is written without a leading
            // comma.
            int i = 0;
            writer
                .BeginFeature("arc_feature")
                    .WriteNumValue(i++, LayerCode)
                    .WriteNumValue(i++, ColorId)
                    .WriteNumValue(i++, LineTypeId)
                    .WriteNumValue(i++, LineWidthId)
                    .WriteNumValue(i++, CenterX)
                    .WriteNumValue(i++, CenterY)
                    .WriteNumValue(i++, Radius)
                    .WriteNumValue(i++, IsClockwise ? 1 : 0)
                    .WriteNumValue(i++, StartAngle)
                    .WriteNumValue(i++, EndAngle)
                .EndFeature();
            return writer;
        }
    }
}
