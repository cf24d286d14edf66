/*
 * Holds a line_feature with a start point and an end point. Init reads the four coordinates after
 * the inherited line attributes, and Transform sends both points through the placement matrix in
 * one call. Write emits eight values in Init's order, starting with the layer code.
 */
using System.Drawing.Drawing2D;
using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// line_feature		直線 #106 = line_feature ( ﾚｲﾔ , 色指定 , 線種指定, 線幅指定 , 始点座標[x ,y] , 終点座標[x ,y] )
    /// </summary>
    public class SfcLine : SfcLineBase
    {
        public SfcLine()
        {
        }
        public double Start_x { get; set; }
        public double Start_y { get; set; }
        public double End_x { get; set; }
        public double End_y { get; set; }

        public override int ParamCount()
        {
            // Four entries: start x, start y, end x and end y.
            return base.ParamCount() + 4;
        }

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            Start_x = ParseHelper.Parse<double>(Data[i++]);
            Start_y = ParseHelper.Parse<double>(Data[i++]);
            End_x = ParseHelper.Parse<double>(Data[i++]);
            End_y = ParseHelper.Parse<double>(Data[i++]);
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);
            // The values are packed as x,y pairs because the helper maps coords[0..1] and
            // coords[2..3] as two points. The read-back below must keep the same order.
            var coords = new double[] { Start_x, Start_y, End_x, End_y };
            Transform(m, coords);
            int i = 0;
            Start_x = coords[i++];
            Start_y = coords[i++];
            End_x = coords[i++];
            End_y = coords[i++];
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            int i = 0;
            // The running index goes up by one for each value, in file order.
            writer
                .BeginFeature("line_feature")
                    .WriteNumValue(i++, LayerCode)
                    .WriteNumValue(i++, ColorId)
                    .WriteNumValue(i++, LineTypeId)
                    .WriteNumValue(i++, LineWidthId)
                    .WriteNumValue(i++, Start_x)
                    .WriteNumValue(i++, Start_y)
                    .WriteNumValue(i++, End_x)
                    .WriteNumValue(i++, End_y)
                .EndFeature();

            return writer;
        }
    }
}
