/*
 * Text font table entry holding one font name, read from the first parameter after the base ones
 * and written back as text_font_feature.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    public class SfcTextFont : SfcTable
    {
        public override SfcTableKind TableKind => SfcTableKind.TextFont;

        public string FontName { get; set; }

        public SfcTextFont()
        {
        }

        public override int ParamCount()
        {
            return base.ParamCount() + 1;
        }

        public override void Init()
        {
            base.Init();
            var paramIndex = base.ParamCount();
            this.FontName = ParseHelper.ParseString(this.Data[paramIndex++]);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            // The written index starts at zero, independent of the base offset Init reads from.
            var paramIndex = 0;

            writer.BeginFeature("text_font_feature")
                .WriteTextValue(paramIndex++, this.FontName)
                .EndFeature();

            return writer;
        }

    }
}
