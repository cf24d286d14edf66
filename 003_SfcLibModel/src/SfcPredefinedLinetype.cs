/*
 * Maps the sixteen predefined line-type codes to names, and translates between those names, the
 * codes and GDI+ DashStyle values through three static tables. Init reads only the name after the
 * base fields. Write and WriteAllPredefined both emit pre_defined_font_feature records that carry
 * just the name.
 */
using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Sxf図面の事前定義線タイプコードと名前の対
    /// </summary>
    public class SfcPredefinedLinetype : SfcDefinedLinetype
    {
        /// <summary>
        /// Codes 1 to 16 in ascending order, so code 7 gives "dotted". The list order is also the
        /// order in which WriteAllPredefined writes them.
        /// </summary>
        public static readonly List<KeyValuePair<int, string>> CodeNamePairs =
            new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>(1, "continuous"),
            new KeyValuePair<int, string>(2, "dashed"),
            new KeyValuePair<int, string>(3, "dashed spaced"),
            new KeyValuePair<int, string>(4, "long dashed dotted"),
            new KeyValuePair<int, string>(5, "long dashed double-dotted"),
            new KeyValuePair<int, string>(6, "long dashed triplicate-dotted"),
            new KeyValuePair<int, string>(7, "dotted"),
            new KeyValuePair<int, string>(8, "chain"),
            new KeyValuePair<int, string>(9, "chain double dash"),
            new KeyValuePair<int, string>(10, "dashed dotted"),
            new KeyValuePair<int, string>(11, "double-dashed dotted"),
            new KeyValuePair<int, string>(12, "dashed double-dotted"),
            new KeyValuePair<int, string>(13, "double-dashed double-dotted"),
            new KeyValuePair<int, string>(14, "dashed triplicate-dotted"),
            new KeyValuePair<int, string>(15, "double-dashed triplicate-dotted"),
            new KeyValuePair<int, string>(16, "unused")
        };

        /// <summary>
        /// Linear search by code. A code without a pair, such as 0 or 17, yields an empty string
        /// rather than an exception.
        /// </summary>
        public static string GetNameFrom(int code)
        {
            var index = CodeNamePairs.FindIndex(p => p.Key == code);
            return index == -1 ? "" : CodeNamePairs[index].Value;
        }

        /// <summary>
        /// Only five styles have a code here. Other DashStyle values, such as Custom, make
        /// GetCodeFrom return -1.
        /// </summary>
        public static readonly Dictionary<DashStyle, int> DotNetStyleCodeDict = new Dictionary<DashStyle, int>
        {
            {DashStyle.Solid,       1 },
            {DashStyle.Dash,        2 },
            {DashStyle.Dot,         7 },
            {DashStyle.DashDot,     10 },
            {DashStyle.DashDotDot,  12 }
        };

        /// <summary>
        /// Several names share one style: "chain" and "dashed dotted" both map to DashDot, so going
        /// from name to style and back to a name can give a different name. "unused" has no entry.
        /// </summary>
        public static readonly IDictionary<string, DashStyle> NameToDotNetStyleDict =
            new Dictionary<string, DashStyle>
        {
            { "continuous", DashStyle.Solid },
            { "dashed", DashStyle.Dash },
            { "dashed spaced", DashStyle.Dash },
            { "long dashed dotted", DashStyle.DashDot },
            { "long dashed double-dotted", DashStyle.DashDotDot },
            { "long dashed triplicate-dotted", DashStyle.DashDot },
            { "dotted", DashStyle.Dot },
            { "chain", DashStyle.DashDot },
            { "chain double dash", DashStyle.Dash },
            { "dashed dotted", DashStyle.DashDot },
            { "double-dashed dotted", DashStyle.DashDot },
            { "dashed double-dotted", DashStyle.DashDotDot },
            { "double-dashed double-dotted", DashStyle.DashDotDot },
            { "dashed triplicate-dotted", DashStyle.DashDot },
            { "double-dashed triplicate-dotted", DashStyle.DashDot }
        };

        /// <summary>
        /// Returns the first name met while enumerating the dictionary whose style matches, or an
        /// empty string when none matches, as for DashStyle.Custom.
        /// </summary>
        public static string GetNameFrom(DashStyle dashStyle)
        {
            foreach (var name in NameToDotNetStyleDict.Keys)
                if (NameToDotNetStyleDict[name] == dashStyle)
                    return name;

            return "";
        }

        public static int GetCodeFrom(DashStyle dashStyle) =>
            !DotNetStyleCodeDict.ContainsKey(dashStyle) ? -1 : DotNetStyleCodeDict[dashStyle];

        /// <summary>
        /// A null or empty name returns -1 at once. Otherwise the match is exact and
        /// case-sensitive, so "Dotted" also gives -1.
        /// </summary>
        public static int GetCodeFrom(string name)
        {
            if (string.IsNullOrEmpty(name))
                return -1;

            var index = CodeNamePairs.FindIndex(p => p.Value == name);
            return index != -1 ? CodeNamePairs[index].Key : -1;
        }

        public override SfcTableKind TableKind => SfcTableKind.PreDefineLineType;

        public void SetNameByCode(int code)
        {
            Name = GetNameFrom(code);
        }

        public void SetNameByDotNetDashStyle(DashStyle dashStyle)
        {
            Name = GetNameFrom(dashStyle);
        }

        public override int ParamCount() => base.ParamCount() + 1;

        /// <summary>
        /// Unknown names fall back to Solid, including "unused" and the empty string left by an
        /// unmatched code. A null Name would make ContainsKey throw.
        /// </summary>
        public override DashStyle ToDashStyle()
        {
            return NameToDotNetStyleDict.ContainsKey(Name) ? NameToDotNetStyleDict[Name] : DashStyle.Solid;
        }

        public override void Init()
        {
            base.Init();
            // One extra field after the base ones holds the name, matching the +1 in ParamCount.
            int i = base.ParamCount();
            Name = ParseHelper.ParseString(Data[i++]);
        }

        /// <summary>
        /// Writes one record per pair, all sixteen including "unused", in list order, without
        /// needing an instance.
        /// </summary>
        public static SfcWriter WriteAllPredefined(SfcWriter writer)
        {
            CodeNamePairs.ForEach(p => 
                writer.BeginFeature("pre_defined_font_feature").WriteTextValue(0, p.Value).EndFeature());
            return writer;
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            writer.BeginFeature("pre_defined_font_feature").WriteTextValue(0, Name).EndFeature();
            return writer;
        }
    }
}
