/*
 * Reads seven symbol values from the Data slots that follow SfcFeature's layer code. Because
 * SfcFeature adds one slot, ColorFlag is the first entry after LayerCode, and Scale is the last.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcDefinedSymbol : SfcFeature
    {
        public SfcDefinedSymbol() : base()
        {
        }

        public int ColorFlag { get; set; }

        public int Color { get; set; }

        public string Name { get; set; }

        public double Start_X { get; set; }

        public double Start_Y { get; set; }

        public double RotateAngle { get; set; }

        public double Scale { get; set; }

        /// <summary>
        /// The added seven equals the reads in Init, so a class that derives from this one would
        /// start reading right after Scale.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 7;

        public override void Init()
        {
            base.Init();

            // The start index comes from base.ParamCount(), which is the index just past
            // LayerCode.
            var f = base.ParamCount();
            ColorFlag = ParseHelper.Parse<int>(this.Data[f++]);
            Color = ParseHelper.Parse<int>(this.Data[f++]);
            Name = ParseHelper.Parse<string>(this.Data[f++]);
            Start_X = ParseHelper.Parse<double>(this.Data[f++]);
            Start_Y = ParseHelper.Parse<double>(this.Data[f++]);
            RotateAngle = ParseHelper.Parse<double>(this.Data[f++]);
            Scale = ParseHelper.Parse<double>(this.Data[f++]);
        }
    }
}
