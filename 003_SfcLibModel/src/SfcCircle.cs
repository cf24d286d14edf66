/*
 * Holds a circle_feature. After the inherited values, Init reads one more Data entry as the
 * radius. Transform lets SfcCurveBase move the center through the placement matrix and then scales
 * the radius by the placement's X ratio. Write emits the seven values in the same order Init reads
 * them.
 */
using SfcLib.Parser;
using System.Drawing.Drawing2D;
using SfcLib.Model;

namespace SfcLib.Model
{
    /// <summary>
    /// circle_feature		円図形 #108 = circle_feature (ﾚｲﾔ , 色指定 ,線種指定 , 線幅指定 , 円中心座標[x ,y] ,半径値 )
    /// </summary>
    public class SfcCircle : SfcCurveBase
    {
        public SfcCircle()
        {
        }
        public double Radius { get; set; }

        public override int ParamCount()
        {
            // One entry more than the base, so the radius sits at index base.ParamCount().
            return base.ParamCount() + 1;
        }
        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            Radius = ParseHelper.Parse<double>(Data[i++]);
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);
            // Radius uses Ratio_X only, so a radius of 5 with Ratio_X 2 becomes 10 even when
            // Ratio_Y is different.
            Radius = Transform(m, loc, Radius);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            int i = 0;
            // The running index goes up by one for each value, in file order.
            writer
                .BeginFeature("circle_feature")
                    .WriteNumValue(i++, LayerCode)
                    .WriteNumValue(i++, ColorId)
                    .WriteNumValue(i++, LineTypeId)
                    .WriteNumValue(i++, LineWidthId)
                    .WriteNumValue(i++, CenterX)
                    .WriteNumValue(i++, CenterY)
                    .WriteNumValue(i++, Radius)
                .EndFeature();
            return writer;
        }
    }
}
