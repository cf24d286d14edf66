/*
 * Adds line type and line width ids, read as integers from the two Data entries after ColorId.
 * SfcLine, SfcPolyline, SfcSpline, SfcLinearDim and SfcCurveBase build on it.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    // その他の図形属性
    public class SfcLineBase : SfcNormalFeature
    {
        public SfcLineBase()
        {
        }

        public int LineTypeId { get; set; }
        public int LineWidthId { get; set; }

        public override int ParamCount()
        {
            return base.ParamCount() + 2;
        }

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            LineTypeId = ParseHelper.Parse<int>(Data[i++]);
            LineWidthId = ParseHelper.Parse<int>(Data[i++]);
        }
    }
}
