/*
 * Reads seven clothoid values from the Data entries that follow SfcLineBase's parameters. Init
 * runs the base parse first and then takes the fields in the order shown, so the order of the
 * assignments is the record layout.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcClothoid : SfcLineBase
    {
        public SfcClothoid() : base()
        {
        }

        public double BaseX { get; set; }

        public double BaseY { get; set; }

        public double Parameter { get; set; }

        public int Direction { get; set; }

        public double Angle { get; set; }

        public double StartLength { get; set; }

        public double EndLength { get; set; }

        /// <summary>
        /// Seven is the number of reads in Init, and it must change whenever a field is added or
        /// removed there.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 7;

        public override void Init()
        {
            base.Init();

            // Reading starts where the base class stops, so BaseX is at Data[k] and EndLength at
            // Data[k+6] when the base count is k.
            var f = base.ParamCount();
            BaseX = ParseHelper.Parse<double>(this.Data[f++]);
            BaseY = ParseHelper.Parse<double>(this.Data[f++]);
            Parameter = ParseHelper.Parse<double>(this.Data[f++]);
            Direction = ParseHelper.Parse<int>(this.Data[f++]);
            Angle = ParseHelper.Parse<double>(this.Data[f++]);
            StartLength = ParseHelper.Parse<double>(this.Data[f++]);
            EndLength = ParseHelper.Parse<double>(this.Data[f++]);
        }
    }
}
