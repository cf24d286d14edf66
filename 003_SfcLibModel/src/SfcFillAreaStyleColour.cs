/*
 * Maps a colour fill record in both directions. Init reads Color, Out_Id, Number and the In_Id
 * list from the entries after the layer code. Write emits LayerCode and the same four fields in
 * the same order, so the two methods must be changed together.
 */
using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    public class SfcFillAreaStyleColour : SfcFeature
    {
        public int Color;

        public int Out_Id;

        public int Number;

        public IList<int> In_Id = new List<int>();

        public SfcFillAreaStyleColour() : base()
        {
        }

        public override int ParamCount() => base.ParamCount() + 4;

        public override void Init()
        {
            base.Init();

            var f = base.ParamCount();
            Color = ParseHelper.Parse<int>(this.Data[f++]);
            Out_Id = ParseHelper.Parse<int>(this.Data[f++]);
            Number = ParseHelper.Parse<int>(this.Data[f++]);
            In_Id = ParseHelper.ParseList<int>(this.Data[f++]);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            // Unlike Init, which starts after the base slots, Write numbers its values from 0 and
            // writes LayerCode itself at index 0, so Color is index 1 and In_Id is index 4.
            var f = 0;
            writer.BeginFeature("fill_area_style_colour_feature")
             .WriteNumValue<int>(f++, LayerCode)
             .WriteNumValue<int>(f++, Color)
             .WriteNumValue<int>(f++, Out_Id)
             .WriteNumValue<int>(f++, Number)
             .WriteNumListValue<int>(f++, In_Id)
             .EndFeature();

            return writer;
        }
    }
}
