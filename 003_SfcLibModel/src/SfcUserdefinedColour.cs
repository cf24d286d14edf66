/*
 * User-defined colour table entry holding red, green and blue integers, read in that order after
 * the base parameters and written back as user_defined_colour_feature. StartCode and EndCode give
 * the range 17 to 256, just past the sixteen predefined codes.
 */
using SfcLib.Parser;
using System.Drawing;

namespace SfcLib.Model
{
    public class SfcUserdefinedColour : SfcDefinedColour
    {
        public SfcUserdefinedColour()
        {
        }

        public const int StartCode = 17;

        public const int EndCode = 256;

        public override SfcTableKind TableKind => SfcTableKind.UserDefineColor;

        /// <summary>
        /// red
        /// </summary>
        public int Red { get; set; }

        /// <summary>
        /// green
        /// </summary>
        public int Green { get; set; }

        /// <summary>
        /// blue
        /// </summary>
        public int Blue { get; set; }

        public string ColorType { get; set; }

        public override int ParamCount() => base.ParamCount() + 3;

        public override Color ToColor()
        {
            // Color.FromArgb throws ArgumentException if any component is outside 0 to 255, so
            // parsed values must stay in that range.
            return Color.FromArgb(this.Red, this.Green, Blue);
        }

        public override void Init()
        {
            base.Init();
            // Code stays as the base Init computed it, Id divided by ten.
            var paramIndex = base.ParamCount();
            this.Red = ParseHelper.Parse<int>(this.Data[paramIndex++]);
            this.Green = ParseHelper.Parse<int>(this.Data[paramIndex++]);
            this.Blue = ParseHelper.Parse<int>(this.Data[paramIndex++]);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            var paramIndex = 0;
            writer.BeginFeature("user_defined_colour_feature")
                .WriteNumValue<int>(paramIndex++, this.Red)
                .WriteNumValue<int>(paramIndex++, this.Green)
                .WriteNumValue<int>(paramIndex++, this.Blue)
                .EndFeature();

            return writer;
        }

    }
}
