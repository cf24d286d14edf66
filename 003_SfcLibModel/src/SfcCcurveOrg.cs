/*
 * Models a curve-kind assembly that adds four integers after its base parameters: colour, line
 * type, line width and flag. Init reads them where the base parameters end, and Write emits them
 * in the same order as a composite_curve_org_feature.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcCcurveOrg : SfcAssembly
    {
        public override SfcAssemblyKind AssemblyKind => SfcAssemblyKind.Curve;

        public SfcCcurveOrg()
        {

        }

        public int Color { get; set; }

        public int LineType { get; set; }

        public int LineWidth { get; set; }

        public int Flag { get; set; }

        public override int ParamCount() => base.ParamCount() + 4;

        public override void Init()
        {
            base.Init();
            // Own values start right after the base block, so with N base parameters Color is
            // Data[N] and Flag is Data[N+3].
            var paramIndex = base.ParamCount();
            this.Color = ParseHelper.Parse<int>(this.Data[paramIndex++]);
            this.LineType = ParseHelper.Parse<int>(this.Data[paramIndex++]);
            this.LineWidth = ParseHelper.Parse<int>(this.Data[paramIndex++]);
            this.Flag = ParseHelper.Parse<int>(this.Data[paramIndex++]);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            // Written indices restart at zero, so the feature numbers only its own four values,
            // unlike the offset Init reads from.
            var paramIndex = 0;

            writer.BeginFeature("composite_curve_org_feature")
                .WriteNumValue(paramIndex++, Color)
                .WriteNumValue(paramIndex++, LineType)
                .WriteNumValue(paramIndex++, LineWidth)
                .WriteNumValue(paramIndex++, Flag)
                .EndFeature();

            return writer;
        }
    }
}
