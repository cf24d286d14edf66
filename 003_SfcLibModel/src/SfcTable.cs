/*
 * Declares the abstract base for table entries, each reporting its table kind, and the line width
 * entry. A width entry reads one double after the base parameters and writes it back as
 * width_feature. Static helpers map the nine predefined widths to codes 1 to 9 and can write all
 * of them.
 */
using SfcLib.Parser;
using System;
using System.Collections.Generic;

namespace SfcLib.Model
{
    public abstract class SfcTable : SfcObject
    {
        public abstract SfcTableKind TableKind { get; }

        protected SfcTable()
        {
        }
    }

    public class SfcWidth : SfcTable
    {
        public override SfcTableKind TableKind => SfcTableKind.LineWidth;

        /// <summary>
        /// Set to 11, above the predefined codes 1 to 9.
        /// </summary>
        public static readonly int UserCodeStart = 11;

        public static readonly List<KeyValuePair<int, double>> PreDefindCodeWidthPairs =
            new List<KeyValuePair<int, double>>
            {
                new KeyValuePair<int, double>(1, 0.13),
                new KeyValuePair<int, double>(2, 0.18),
                new KeyValuePair<int, double>(3, 0.25),
                new KeyValuePair<int, double>(4, 0.35),
                new KeyValuePair<int, double>(5, 0.50),
                new KeyValuePair<int, double>(6, 0.70),
                new KeyValuePair<int, double>(7, 1.00),
                new KeyValuePair<int, double>(8, 1.40),
                new KeyValuePair<int, double>(9, 2.00)
            };

        public double LineWidth { get; set; }

        public SfcWidth()
        {

        }

        public int CodeFromPredefined(double w)
        {
            // Exact double comparison: 0.35 gives 4, but a computed 0.349999 gives -1.
            var index = PreDefindCodeWidthPairs.FindIndex(p => p.Value.CompareTo(w) == 0);
            if (index == -1)
                return -1;

            return PreDefindCodeWidthPairs[index].Key;
        }

        public override int ParamCount() => base.ParamCount() + 1;

        public override void Init()
        {
            base.Init();
            var paramIndex = base.ParamCount();
            this.LineWidth = ParseHelper.Parse<double>(this.Data[paramIndex++]);
        }

        public static SfcWriter WriteAllPredefined(SfcWriter writer)
        {
            // Emits the nine predefined widths in list order, one feature each, numbered from
            // parameter 0.
            PreDefindCodeWidthPairs.ForEach(p =>
            {
                var paramIndex = 0;

                writer.BeginFeature("width_feature")
                    .WriteNumValue<double>(paramIndex++, p.Value)
                    .EndFeature();
            });

            return writer;
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            var paramIndex = 0;

            writer.BeginFeature("width_feature")
                .WriteNumValue(paramIndex++, LineWidth)
                .EndFeature();

            return writer;
        }
    }
}
