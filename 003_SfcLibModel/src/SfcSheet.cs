/*
 * Models a drawing sheet assembly with a name, a numeric paper type, an orientation and a size.
 * PaperTypeName converts between the numeric SheetType and the names A0 to A4, and any other value
 * is treated as the free type 9. OrientType exposes the orientation as an enum. Init reads five
 * values after the base parameters, and Write emits them in the same order as
 * drawing_sheet_feature.
 */
using SfcLib.Parser;
using System;
using System.Collections.Generic;

namespace SfcLib.Model
{
    public class SfcSheet : SfcAssembly
    {
        public override SfcAssemblyKind AssemblyKind => SfcAssemblyKind.Sheet;

        public SfcSheet()
        {

        }

        /// <summary>
        /// Name of sheet
        /// </summary>
        public string SheetName { get; set; }

        /// <summary>
        /// SFC Sheet Type (0=A0, 1=A1, 2=A2, 3=A3, 4=A4, 9=Free)
        /// </summary>
        public int SheetType { get; set; }

        /// <summary>
        /// Sheet orientation (0=Landscape,1=Portrait)
        /// </summary>
        public int Orient { get; set; }

        /// <summary>
        /// Width of sheet (mm)
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        ///  Height of sheet (mm)
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Type code given to any paper name not found in TypeSizePairs.
        /// </summary>
        private const int SheetTypeFree = 9;

        private const string SheetTypeFreeName = "FREE";

        public static readonly List<KeyValuePair<int, string>> TypeSizePairs =
            new List<KeyValuePair<int, string>>()
            {
                new KeyValuePair<int, string>(0, "A0"),
                new KeyValuePair<int, string>(1, "A1"),
                new KeyValuePair<int, string>(2, "A2"),
                new KeyValuePair<int, string>(3, "A3"),
                new KeyValuePair<int, string>(4, "A4")
            };

        public string PaperTypeName
        {
            get
            {
                // A SheetType without a pair, such as 9 or 7, reads back as FREE.
                var index = TypeSizePairs.FindIndex(p => p.Key.Equals(SheetType));
                if (index != -1)
                    return TypeSizePairs[index].Value;

                return SheetTypeFreeName;
            }

            set
            {
                // Upper-casing makes the match case-insensitive: "a3" sets SheetType 3, while
                // "letter" or "free" sets 9.
                var name_ = value.ToUpper();
                var index = TypeSizePairs.FindIndex(p => p.Value.Equals(name_));
                this.SheetType = index == -1 ? SheetTypeFree : TypeSizePairs[index].Key;
            }
        }

        public SfcSheetOrientType OrientType
        {
            // Plain casts with no range check, so an Orient outside the enum's defined values
            // passes through unchanged.
            get { return (SfcSheetOrientType)this.Orient; }
            set { this.Orient = (int)value; }
        }

        /// <summary>
        /// Five own parameters: name, type, orient, width, height.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 5;

        public override void Init()
        {
            base.Init();
            // Own parameters start where the base block ends: with N base parameters the name is
            // Data[N] and the height is Data[N+4].
            var paramIndex = base.ParamCount();

            this.SheetName = ParseHelper.ParseString(Data[paramIndex++]);
            this.SheetType = ParseHelper.Parse<int>(this.Data[paramIndex++]);
            this.Orient = ParseHelper.Parse<int>(this.Data[paramIndex++]);
            this.Width = ParseHelper.Parse<int>(this.Data[paramIndex++]);
            this.Height = ParseHelper.Parse<int>(this.Data[paramIndex++]);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            // Written indices restart at zero for the feature's own five parameters.
            var paramIndex = 0;

            writer.BeginFeature("drawing_sheet_feature")
                .WriteTextValue(paramIndex++, this.SheetName)
                .WriteNumValue(paramIndex++, SheetType)
                .WriteNumValue(paramIndex++, Orient)
                .WriteNumValue(paramIndex++, Width)
                .WriteNumValue(paramIndex++, Height)
                .EndFeature();

            return writer;
        }
    }
}
