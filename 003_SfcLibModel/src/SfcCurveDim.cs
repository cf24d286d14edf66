/*
 * Adds no fields of its own, so both the parsing and the parameter count are SfcAngularDim's.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcCurveDim : SfcAngularDim
    {
        public SfcCurveDim() : base()
        {
        }

        public override int ParamCount() => base.ParamCount();

        public override void Init()
        {
            base.Init();
        }
    }
}
