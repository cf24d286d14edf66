/*
 * Holds a user-defined line type read from three fields after the base ones: name, segment count
 * and a list of pitch values. It is written back in that order as a user_defined_font_feature.
 */
using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Sfc図面のユーザ定義線タイプ
    /// </summary>
    public class SfcUserdefinedLinetype : SfcDefinedLinetype
    {
        public override SfcTableKind TableKind => SfcTableKind.UserDefineLineType;

        /// <summary>
        /// セグメント数
        /// </summary>
        public int Segment { get; set; }

        /// <summary>
        /// 点線列
        /// </summary>
        public IList<double> Pitch = new List<double>();

        public override int ParamCount() => base.ParamCount() + 3;

        /// <summary>
        /// Always reports Custom, whatever Pitch holds, because the dash pattern is kept in Pitch
        /// rather than as a GDI+ preset.
        /// </summary>
        public override DashStyle ToDashStyle() => DashStyle.Custom;

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            Name = ParseHelper.ParseString(Data[i++]);
            Segment = ParseHelper.Parse<int>(Data[i++]);
            // Replaces the field's initial empty list with the parsed list.
            Pitch = ParseHelper.ParseList<double>(Data[i++]);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            // Written in the order Init reads: name, segment count, pitch list.
            writer.BeginFeature("user_defined_font_feature")
                .WriteTextValue(0, Name)
                .WriteNumValue(1, Segment)
                .WriteNumListValue(2, Pitch)
                .EndFeature();
            return writer;
        }
    }
}
