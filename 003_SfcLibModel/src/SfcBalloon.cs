/*
 * Turns one positional record, already split into the inherited Data entries, into typed balloon
 * values. Init first lets SfcLineBase fill its own fields, then reads this class's twenty values
 * in a fixed order starting at the slot where the base's parameters end. ParamCount reports the
 * total the next subclass would start from, so the added count and the reads in Init must stay in
 * step.
 */
using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    public class SfcBalloon : SfcLineBase
    {
        public double Center_X;

        public double Center_Y;

        public double Radius;

        public double Arr_R;

        /// <summary>
        /// Both vertex lists start empty so they are not null before Init runs, and Init then
        /// replaces each with the list parsed from a single Data entry.
        /// </summary>
        public IList<double> NVertex_X = new List<double>();

        public IList<double> NVertex_Y = new List<double>();

        public SfcBalloon() : base()
        {
        }

        public int Vertex_Number { get; set; }

        public int Arr_Code { get; set; }

        public int Flg { get; set; }

        public int Font { get; set; }

        public string Str { get; set; }

        public double Text_X { get; set; }

        public double Text_Y { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public double Spc { get; set; }

        public double Angle { get; set; }

        public double Slant { get; set; }

        public int B_Pnt { get; set; }

        public int Direct { get; set; }

        /// <summary>
        /// Twenty matches the twenty reads in Init: if base.ParamCount() returns k, Vertex_Number
        /// comes from Data[k] and Direct from Data[k+19], so this returns k+20.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 20;

        public override void Init()
        {
            base.Init();

            // The call is base.ParamCount() and not ParamCount(), because the virtual override
            // would return k+20 and every read would shift past the end of this class's slots.
            var f = base.ParamCount();
            // The count and the two coordinate lists are separate entries parsed on their own, and
            // nothing here compares the count with the list lengths.
            Vertex_Number = ParseHelper.Parse<int>(this.Data[f++]);
            NVertex_X = ParseHelper.ParseList<double>(this.Data[f++]);
            NVertex_Y = ParseHelper.ParseList<double>(this.Data[f++]);
            Center_X = ParseHelper.Parse<double>(this.Data[f++]);
            Center_Y = ParseHelper.Parse<double>(this.Data[f++]);
            Radius = ParseHelper.Parse<double>(this.Data[f++]);
            Arr_Code = ParseHelper.Parse<int>(this.Data[f++]);
            Arr_R = ParseHelper.Parse<double>(this.Data[f++]);
            Flg = ParseHelper.Parse<int>(this.Data[f++]);
            Font = ParseHelper.Parse<int>(this.Data[f++]);
            Str = ParseHelper.Parse<string>(this.Data[f++]);
            Text_X = ParseHelper.Parse<double>(this.Data[f++]);
            Text_Y = ParseHelper.Parse<double>(this.Data[f++]);
            Height = ParseHelper.Parse<double>(this.Data[f++]);
            Width = ParseHelper.Parse<double>(this.Data[f++]);
            Spc = ParseHelper.Parse<double>(this.Data[f++]);
            Angle = ParseHelper.Parse<double>(this.Data[f++]);
            Slant = ParseHelper.Parse<double>(this.Data[f++]);
            B_Pnt = ParseHelper.Parse<int>(this.Data[f++]);
            Direct = ParseHelper.Parse<int>(this.Data[f++]);
        }
    }
}
