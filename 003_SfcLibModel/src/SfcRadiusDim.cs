/*
 * Parses a radius dimension from the entries after SfcLineBase's. It follows SfcDiameterDim's
 * layout but has a single Arr group of five values instead of two, so it adds 21 entries where
 * that class adds 26. Init must read exactly as many entries as ParamCount adds.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcRadiusDim : SfcLineBase
    {
        public SfcRadiusDim() : base()
        {
        }

        public double Sun_X1 { get; set; }

        public double Sun_Y1 { get; set; }

        public double Sun_X2 { get; set; }

        public double Sun_Y2 { get; set; }

        /// <summary>
        /// The Arr group is five consecutive slots, two int codes then X, Y and R, starting at
        /// offset 4.
        /// </summary>
        public int Arr_Code1 { get; set; }

        public int Arr_Code2 { get; set; }

        public double Arr_X { get; set; }

        public double Arr_Y { get; set; }

        public double Arr_R { get; set; }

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
        /// 21 is 4 Sun values plus 5 Arr values plus 12 text values; with base count k, Direct is
        /// read from Data[k+20].
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 21;

        public override void Init()
        {
            base.Init();

            // The start is base.ParamCount(), because calling the override would add these 21
            // entries and shift every read.
            var f = base.ParamCount();
            Sun_X1 = ParseHelper.Parse<double>(this.Data[f++]);
            Sun_Y1 = ParseHelper.Parse<double>(this.Data[f++]);
            Sun_X2 = ParseHelper.Parse<double>(this.Data[f++]);
            Sun_Y2 = ParseHelper.Parse<double>(this.Data[f++]);
            Arr_Code1 = ParseHelper.Parse<int>(this.Data[f++]);
            Arr_Code2 = ParseHelper.Parse<int>(this.Data[f++]);
            Arr_X = ParseHelper.Parse<double>(this.Data[f++]);
            Arr_Y = ParseHelper.Parse<double>(this.Data[f++]);
            Arr_R = ParseHelper.Parse<double>(this.Data[f++]);
            // The text group begins at offset 9 here, five slots earlier than in SfcDiameterDim
            // because only one Arr group comes before it.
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
