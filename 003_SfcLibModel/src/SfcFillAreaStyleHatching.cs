/*
 * Parses hatching data after SfcFeature's layer code. Hatch_Number comes first, then seven
 * per-hatch lists of colour, type, line width, start X and Y, spacing and angle, then Out_Id,
 * Number and the In_Id list.
 */
using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    public class SfcFillAreaStyleHatching : SfcFeature
    {
        public int Hatch_Number;

        /// <summary>
        /// Each hatch list starts empty and is replaced in Init by the list parsed from its own
        /// single Data entry.
        /// </summary>
        public IList<int> Hatch_color = new List<int>();

        public IList<int> Hatch_Type = new List<int>();

        public IList<int> Hatch_LineWidth = new List<int>();

        public IList<double> Hatch_Start_X = new List<double>();

        public IList<double> Hatch_Start_Y = new List<double>();

        public IList<double> Hatch_Spacing = new List<double>();

        public IList<double> Hatch_Angle = new List<double>();

        public int Out_Id;

        public int Number;

        public IList<int> In_Id = new List<int>();

        public SfcFillAreaStyleHatching() : base()
        {
        }

        /// <summary>
        /// Eleven is 1 count plus 7 lists plus Out_Id, Number and In_Id, matching the reads in
        /// Init.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 11;

        public override void Init()
        {
            base.Init();

            var f = base.ParamCount();
            // Hatch_Number is read as a plain value, and nothing here checks it against the sizes
            // of the seven lists.
            Hatch_Number = ParseHelper.Parse<int>(this.Data[f++]);
            Hatch_color = ParseHelper.ParseList<int>(this.Data[f++]);
            Hatch_Type = ParseHelper.ParseList<int>(this.Data[f++]);
            Hatch_LineWidth = ParseHelper.ParseList<int>(this.Data[f++]);
            Hatch_Start_X = ParseHelper.ParseList<double>(this.Data[f++]);
            Hatch_Start_Y = ParseHelper.ParseList<double>(this.Data[f++]);
            Hatch_Spacing = ParseHelper.ParseList<double>(this.Data[f++]);
            Hatch_Angle = ParseHelper.ParseList<double>(this.Data[f++]);
            Out_Id = ParseHelper.Parse<int>(this.Data[f++]);
            Number = ParseHelper.Parse<int>(this.Data[f++]);
            In_Id = ParseHelper.ParseList<int>(this.Data[f++]);
        }
    }
}
