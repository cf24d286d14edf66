/*
 * Parses a label from the Data entries after SfcLineBase's. It has the same layout as SfcBalloon,
 * a vertex count, two vertex lists, Arr values and the text group, but without Center_X, Center_Y
 * and Radius, so it reads 17 entries instead of 20.
 */
using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    public class SfcLabel : SfcLineBase
    {
        public double Arr_R;

        /// <summary>
        /// The vertex lists start empty, and Init replaces each with the list parsed from a single
        /// entry.
        /// </summary>
        public IList<double> NVertex_X = new List<double>();

        public IList<double> NVertex_Y = new List<double>();

        public SfcLabel() : base()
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
        /// Seventeen matches the reads in Init: 3 vertex entries, 2 Arr entries and 12 text
        /// entries.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 17;

        public override void Init()
        {
            base.Init();

            // base.ParamCount() is used so reading begins after the parent's slots and not after
            // this class's own.
            var f = base.ParamCount();
            Vertex_Number = ParseHelper.Parse<int>(this.Data[f++]);
            NVertex_X = ParseHelper.ParseList<double>(this.Data[f++]);
            NVertex_Y = ParseHelper.ParseList<double>(this.Data[f++]);
            // Arr_Code directly follows the vertex lists here, at offset 3, where SfcBalloon has
            // Center_X.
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
