using SfcLib.Parser;
using System.Drawing.Drawing2D;

namespace SfcLib.Model
{
    /// <summary>
    /// point_marker		点マーカ図形 
    /// #110 = point_marker ( ﾚｲﾔ , 色指定 , 座標値[x , y] , 点マーカー種別, 角度,拡大率 )
    /// </summary>
    public class SfcPointMarker : SfcNormalFeature
    {
        public SfcPointMarker()
        {
        }
        public double Start_x { get; set; }
        public double Start_y { get; set; }
        public int Marker_code { get; set; }
        public double rotate_angle { get; set; }
        public double scale { get; set; }

        public override int ParamCount()
        {
            // Five fields: x,y, marker kind, angle and scale.
            return base.ParamCount() + 5;
        }

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            Start_x = ParseHelper.Parse<double>(Data[i++]);
            Start_y = ParseHelper.Parse<double>(Data[i++]);
            Marker_code = ParseHelper.Parse<int>(Data[i++]);
            rotate_angle = ParseHelper.Parse<double>(Data[i++]);
            scale = ParseHelper.Parse<double>(Data[i++]);
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);
            // The point moves through the matrix; the angle turns and the scale grows with the placement.
            var point = Transform(m, Start_x, Start_y);
            Start_x = point.X;
            Start_y = point.Y;
            rotate_angle += loc.Angle;
            scale = Transform(m, loc, scale);
        }
    }
}
