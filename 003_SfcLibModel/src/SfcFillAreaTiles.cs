/*
 * Reads a tiled fill record from the entries after SfcFeature's layer code. Name and Hatch_Color
 * come first, then nine double pattern values, then Out_Id, Number and the In_Id list. All fields
 * are public fields filled only by Init, so before Init runs they hold default values and In_Id
 * holds an empty list.
 */
using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    public class SfcFillAreaTiles : SfcFeature
    {
        public string Name;

        public int Hatch_Color;

        public double Hatch_Pattern_X;

        public double Hatch_Pattern_Y;

        public double Hatch_Pattern_Vector1;

        public double Hatch_Pattern_Vector1_Angle;

        public double Hatch_Pattern_Vector2;

        public double Hatch_Pattern_Vector2_Angle;

        public double Hatch_Pattern_Scale_X;

        public double Hatch_Pattern_Scale_Y;

        public double Hatch_Pattern_Angle;

        public int Out_Id;

        public int Number;

        public IList<int> In_Id = new List<int>();

        public SfcFillAreaTiles() : base()
        {
        }

        /// <summary>
        /// Fourteen is Name plus Hatch_Color plus 9 pattern values plus 3 trailing entries; with
        /// base count k, In_Id is read from Data[k+13].
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 14;

        public override void Init()
        {
            base.Init();

            var f = base.ParamCount();
            // base.ParamCount() is the index just past LayerCode, so Name is the first entry
            // belonging to this class.
            Name = ParseHelper.Parse<string>(this.Data[f++]);
            Hatch_Color = ParseHelper.Parse<int>(this.Data[f++]);
            Hatch_Pattern_X = ParseHelper.Parse<double>(this.Data[f++]);
            Hatch_Pattern_Y = ParseHelper.Parse<double>(this.Data[f++]);
            Hatch_Pattern_Vector1 = ParseHelper.Parse<double>(this.Data[f++]);
            Hatch_Pattern_Vector1_Angle = ParseHelper.Parse<double>(this.Data[f++]);
            Hatch_Pattern_Vector2 = ParseHelper.Parse<double>(this.Data[f++]);
            Hatch_Pattern_Vector2_Angle = ParseHelper.Parse<double>(this.Data[f++]);
            Hatch_Pattern_Scale_X = ParseHelper.Parse<double>(this.Data[f++]);
            Hatch_Pattern_Scale_Y = ParseHelper.Parse<double>(this.Data[f++]);
            Hatch_Pattern_Angle = ParseHelper.Parse<double>(this.Data[f++]);
            // Out_Id, Number and In_Id close the record in the same order as the other fill and
            // hatch classes in this model.
            Out_Id = ParseHelper.Parse<int>(this.Data[f++]);
            Number = ParseHelper.Parse<int>(this.Data[f++]);
            In_Id = ParseHelper.ParseList<int>(this.Data[f++]);
        }
    }
}
