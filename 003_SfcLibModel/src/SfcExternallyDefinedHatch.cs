/*
 * Reads a name, Out_Id, Number and an int list from the four Data entries after SfcFeature's layer
 * code.
 */
using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    public class SfcExternallyDefinedHatch : SfcFeature
    {
        public string Name;

        public int Out_Id;

        public int Number;

        public IList<int> In_Id = new List<int>();

        public SfcExternallyDefinedHatch() : base()
        {
        }

        public override int ParamCount() => base.ParamCount() + 4;

        public override void Init()
        {
            base.Init();

            var f = base.ParamCount();
            Name = ParseHelper.Parse<string>(this.Data[f++]);
            Out_Id = ParseHelper.Parse<int>(this.Data[f++]);
            Number = ParseHelper.Parse<int>(this.Data[f++]);
            // In_Id is parsed from one entry as a whole list, and Number is stored separately
            // without being compared to its length.
            In_Id = ParseHelper.ParseList<int>(this.Data[f++]);
        }
    }
}
