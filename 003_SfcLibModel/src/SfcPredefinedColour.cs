/*
 * Represents a predefined colour entry, linking codes 1 to 16 with a name and an RGB value through
 * two static tables. Init reads the name and resolves Code from it, replacing the Id-based code
 * the base computed, and ToColor looks that code up. The static CodeFrom and NameFromCode methods
 * convert between names, ARGB values and codes, returning -1 or an empty string when nothing
 * matches. WriteAllPredefined emits all sixteen entries whatever was parsed.
 */
using SfcLib.Parser;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SfcLib.Model
{
    public class SfcPredefinedColour : SfcDefinedColour
    {
        /// <summary>
        /// Ordered code-to-name pairs; this order is the order WriteAllPredefined emits entries.
        /// </summary>
        private static readonly List<KeyValuePair<int, string>> CodeNamePairs =
            new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(1,"black"),
                new KeyValuePair<int, string>(2,"red"),
                new KeyValuePair<int, string>(3,"green"),
                new KeyValuePair<int, string>(4,"blue"),
                new KeyValuePair<int, string>(5,"yellow"),
                new KeyValuePair<int, string>(6,"magenta"),
                new KeyValuePair<int, string>(7,"cyan"),
                new KeyValuePair<int, string>(8,"white"),
                new KeyValuePair<int, string>(9,"deeppink"),
                new KeyValuePair<int, string>(10,"brown"),
                new KeyValuePair<int, string>(11,"orange"),
                new KeyValuePair<int, string>(12,"lightgreen"),
                new KeyValuePair<int, string>(13,"lightblue"),
                new KeyValuePair<int, string>(14,"lavender"),
                new KeyValuePair<int, string>(15,"lightgray"),
                new KeyValuePair<int, string>(16,"darkgray"),
            };

        /// <summary>
        /// Code-to-RGB table using the same codes as CodeNamePairs; three-argument Color.FromArgb
        /// gives full alpha.
        /// </summary>
        private static readonly Dictionary<long, Color> CodeColorDict =
            new Dictionary<long, Color>
            {
                {1, Color.FromArgb(0, 0, 0) },
                {2, Color.FromArgb(255, 0, 0) },
                {3, Color.FromArgb(0, 255, 0) },
                {4, Color.FromArgb(0, 0, 255) },
                {5, Color.FromArgb(255, 255, 0) },
                {6, Color.FromArgb(255, 0, 255) },
                {7, Color.FromArgb(0, 255, 255) },
                {8, Color.FromArgb(255, 255, 255) },
                {9, Color.FromArgb(192, 0, 128) },
                {10, Color.FromArgb(192, 128, 64) },
                {11, Color.FromArgb(255, 128, 0) },
                {12, Color.FromArgb(128, 192, 128) },
                {13, Color.FromArgb(0, 128, 255) },
                {14, Color.FromArgb(128, 64, 255) },
                {15, Color.FromArgb(192, 192, 192) },
                {16, Color.FromArgb(128, 128, 128) },
            };

        public static int CodeFrom(string name)
        {
            // Matching ignores case, so "RED" and "red" both give 2.
            var index = CodeNamePairs.FindIndex(p =>
                p.Value.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (index != -1)
                return CodeNamePairs[index].Key;

            return -1;
        }

        public static int CodeFrom(System.Drawing.Color color)
        {
            // ToArgb includes alpha, so only fully opaque colours match: Color.Red gives 2, while
            // the same red at half alpha gives -1.
            return CodeFrom(color.ToArgb());
        }

        // Code from Color
        public static int CodeFrom(int argb)
        {
            // Linear search over the sixteen entries; the first code whose ARGB equals the
            // argument is returned.
            foreach (var codeKV in CodeColorDict)
            {
                var code = (int)codeKV.Key;
                if (CodeColorDict[code].ToArgb() == argb)
                    return code;
            }
            return -1;
        }

        public static string NameFromCode(int code)
        {
            var index = CodeNamePairs.FindIndex(p => p.Key == code);
            if (index != -1)
                return CodeNamePairs[index].Value;

            return "";
        }

        public override SfcTableKind TableKind => SfcTableKind.PreDefineColor;

        /// <summary>
        /// ULW Predefined colour name
        /// </summary>
        public string Name { get; set; }

        public SfcPredefinedColour()
        {
        }

        public override int ParamCount()
        {
            return base.ParamCount() + 1;
        }

        public override Color ToColor()
        {
            // An unknown code, including -1 from an unmatched name, falls back to code 1, black.
            if (!CodeColorDict.ContainsKey(this.Code))
                return CodeColorDict[1];

            return CodeColorDict[this.Code];
        }

        public override void Init()
        {
            base.Init();
            var paramIndex = base.ParamCount();

            this.Name = ParseHelper.ParseString(this.Data[paramIndex++]);
            // A name missing from the table sets Code to -1.
            this.Code = CodeFrom(this.Name);
        }

        public static SfcWriter WriteAllPredefined(SfcWriter writer)
        {
            // One feature per pair, sixteen in all, each numbered from parameter 0.
            CodeNamePairs.ForEach(p =>
            {
                var paramIndex = 0;

                writer.BeginFeature("pre_defined_colour_feature")
                    .WriteTextValue(paramIndex++, p.Value)
                    .EndFeature();
            });

            return writer;
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            var paramIndex = 0;

            writer.BeginFeature("pre_defined_colour_feature")
                .WriteTextValue(paramIndex++, this.Name)
                .EndFeature();

            return writer;
        }
    }
}
