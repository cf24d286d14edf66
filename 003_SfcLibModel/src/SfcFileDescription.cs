/*
 * Models the FILE_DESCRIPTION header entry. Init takes a list of description strings and an
 * implementation level from the two Data entries after the base ones. Write prints them back as
 * one FILE_DESCRIPTION(...); line without the feature wrapper.
 */
using System.Collections.Generic;
using SfcLib.Parser;
using System.Drawing.Text;

namespace SfcLib.Model
{
    /// <summary>
    /// FILE_DESCRIPTION (('SIMA Standard for CADDATA Exchange, version 2.0'),'2;1');
    /// </summary>
    public class SfcFileDescription : SfcHeaderBase
    {
        /// <summary>
        /// These defaults let Write run on an instance that never received Data or ran Init.
        /// </summary>
        public SfcFileDescription()
        {
            Description = new List<string>();
            ImplementationLevel = "";
        }

        public IList<string> Description { get; set; }

        public string ImplementationLevel { get; set; }

        public override int ParamCount()
        {
            return base.ParamCount() + 2;
        }

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            // The whole description list comes from a single Data entry.
            Description = ParseHelper.ParseList<string>(Data[i++]);
            ImplementationLevel = ParseHelper.ParseString(Data[i++]);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            int i = 0;
            writer
                .Write("FILE_DESCRIPTION(", false)
                .WriteTextListValueWithoutSlash(i++, Description)
                .WriteTextValueWithoutSlash(i++, ImplementationLevel)                
                .WriteLine(");", false);
            return writer;
        }
    }
}
