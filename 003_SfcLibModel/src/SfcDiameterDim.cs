/*
 * Parses a diameter dimension from Data, following SfcLineBase's entries. Init reads four
 * coordinates, then two groups of five values each prefixed Arr1 and Arr2, then the text values:
 * Flg, Font, Str, position, size, spacing, angles, B_Pnt and Direct. The order of the assignments
 * is the record layout, and ParamCount adds exactly the number of entries read.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcDiameterDim : SfcLineBase
    {
        public SfcDiameterDim() : base()
        {
        }

        /// <summary>
        /// The four Sun values take the first four slots after the base parameters, in the order
        /// X1, Y1, X2, Y2.
        /// </summary>
        public double Sun_X1 { get; set; }

        public double Sun_Y1 { get; set; }

        public double Sun_X2 { get; set; }

        public double Sun_Y2 { get; set; }

        /// <summary>
        /// Arr1 holds five consecutive slots of two int codes followed by X, Y and R; Arr2 repeats
        /// the same layout in the next five.
        /// </summary>
        public int Arr1_Code1 { get; set; }

        public int Arr1_Code2 { get; set; }

        public double Arr1_X { get; set; }

        public double Arr1_Y { get; set; }

        public double Arr1_R { get; set; }

        public int Arr2_Code1 { get; set; }

        public int Arr2_Code2 { get; set; }

        public double Arr2_X { get; set; }

        public double Arr2_Y { get; set; }

        public double Arr2_R { get; set; }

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
        /// 26 is 4 Sun values plus 5 per Arr group times 2 plus 12 text values; with a base count
        /// of k, Direct is read from Data[k+25].
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 26;

        public override void Init()
        {
            base.Init();

            // The start is base.ParamCount(), because the overridden ParamCount() would already
            // include these 26 entries.
            var f = base.ParamCount();
            Sun_X1 = ParseHelper.Parse<double>(this.Data[f++]);
            Sun_Y1 = ParseHelper.Parse<double>(this.Data[f++]);
            Sun_X2 = ParseHelper.Parse<double>(this.Data[f++]);
            Sun_Y2 = ParseHelper.Parse<double>(this.Data[f++]);
            Arr1_Code1 = ParseHelper.Parse<int>(this.Data[f++]);
            Arr1_Code2 = ParseHelper.Parse<int>(this.Data[f++]);
            Arr1_X = ParseHelper.Parse<double>(this.Data[f++]);
            Arr1_Y = ParseHelper.Parse<double>(this.Data[f++]);
            Arr1_R = ParseHelper.Parse<double>(this.Data[f++]);
            Arr2_Code1 = ParseHelper.Parse<int>(this.Data[f++]);
            Arr2_Code2 = ParseHelper.Parse<int>(this.Data[f++]);
            Arr2_X = ParseHelper.Parse<double>(this.Data[f++]);
            Arr2_Y = ParseHelper.Parse<double>(this.Data[f++]);
            Arr2_R = ParseHelper.Parse<double>(this.Data[f++]);
            // The text group starts here, at offset 14 from the first slot of this class.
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
