using SfcLib.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SfcLib.Parser
{
    /// <summary>
    /// Turns the raw parameter text of a record into values, and maps record names to the model
    /// classes that hold them.
    /// </summary>
    public static class ParseHelper
    {
        /// <summary>
        /// Table and assembly records, filed by SfcData under their class.
        /// </summary>
        public static IDictionary<string, Type> TableEntityTypes { get; } = new Dictionary<string, Type>
        {
            { "layer_feature", typeof(SfcLayer) },
            { "pre_defined_colour_feature", typeof(SfcPredefinedColour) },
            { "user_defined_colour_feature", typeof(SfcUserdefinedColour) },
            { "pre_defined_font_feature", typeof(SfcPredefinedLinetype) },
            { "user_defined_font_feature", typeof(SfcUserdefinedLinetype) },
            { "width_feature", typeof(SfcWidth) },
            { "text_font_feature", typeof(SfcTextFont) },
            { "sfig_org_feature", typeof(SfcSfigOrg) },
            { "composite_curve_org_feature", typeof(SfcCcurveOrg) },
            { "drawing_sheet_feature", typeof(SfcSheet) },
            { "drawing_attribute_feature", typeof(SfcDrawingAttribute) },
        };

        /// <summary>
        /// Feature records, filed by SfcData under their layer code.
        /// </summary>
        public static IDictionary<string, Type> EntityTypes { get; } = new Dictionary<string, Type>
        {
            { "line_feature", typeof(SfcLine) },
            { "polyline_feature", typeof(SfcPolyline) },
            { "circle_feature", typeof(SfcCircle) },
            { "arc_feature", typeof(SfcArc) },
            { "ellipse_feature", typeof(SfcEllipse) },
            { "ellipse_arc_feature", typeof(SfcEllipseArc) },
            { "text_string_feature", typeof(SfcText) },
            { "spline_feature", typeof(SfcSpline) },
            { "clothoid_feature", typeof(SfcClothoid) },
            { "point_marker_feature", typeof(SfcPointMarker) },
            { "linear_dim_feature", typeof(SfcLinearDim) },
            { "curve_dim_feature", typeof(SfcCurveDim) },
            { "angular_dim_feature", typeof(SfcAngularDim) },
            { "radius_dim_feature", typeof(SfcRadiusDim) },
            { "diameter_dim_feature", typeof(SfcDiameterDim) },
            { "label_feature", typeof(SfcLabel) },
            { "balloon_feature", typeof(SfcBalloon) },
            { "externally_defined_symbol_feature", typeof(SfcDefinedSymbol) },
            { "externally_defined_hatch_feature", typeof(SfcExternallyDefinedHatch) },
            { "fill_area_style_colour_feature", typeof(SfcFillAreaStyleColour) },
            { "fill_area_style_hatching_feature", typeof(SfcFillAreaStyleHatching) },
            { "fill_area_style_tiles_feature", typeof(SfcFillAreaTiles) },
            { "sfig_locate_feature", typeof(SfcSfigLocate) },
        };

        /// <summary>
        /// A value written as '12.5' or 12.5; strings go through ParseString.
        /// </summary>
        public static T Parse<T>(string value)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)ParseString(value);

            return (T)Convert.ChangeType(Unquote(value.Trim()), typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A list written as '(1,2,3)' in a feature or ('a','b') in the header.
        /// </summary>
        public static IList<T> ParseList<T>(string value)
        {
            var s = value.Trim();
            if (s.StartsWith("'"))
                s = Unquote(s).Trim();
            if (s.StartsWith("(") && s.EndsWith(")"))
                s = s.Substring(1, s.Length - 2);

            return Split(s, ',').Select(p => Parse<T>(p)).ToList();
        }

        /// <summary>
        /// 'text' in the header, '\'text\'' in a feature: both give text.
        /// </summary>
        public static string ParseString(string value)
        {
            var s = Unquote(value.Trim());
            if (s.Length >= 4 && s.StartsWith("\\'") && s.EndsWith("\\'"))
                s = s.Substring(2, s.Length - 4);
            return s;
        }

        private static string Unquote(string s)
        {
            if (s.Length >= 2 && s.StartsWith("'") && s.EndsWith("'"))
                return s.Substring(1, s.Length - 2);
            return s;
        }

        /// <summary>
        /// Splits text at each separator that stands outside quotes and brackets. Inside quotes a
        /// backslash keeps the next character, so '\'a,b\'' stays one part. Parts are trimmed;
        /// blank text gives no parts.
        /// </summary>
        internal static IList<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            if (text.Trim() == "")
                return parts;

            var part = new StringBuilder();
            bool inQuote = false;
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (inQuote && c == '\\' && i + 1 < text.Length)
                {
                    part.Append(c).Append(text[++i]);
                    continue;
                }
                if (c == '\'')
                    inQuote = !inQuote;
                else if (!inQuote && c == '(')
                    depth++;
                else if (!inQuote && c == ')')
                    depth--;
                else if (!inQuote && depth == 0 && c == separator)
                {
                    parts.Add(part.ToString().Trim());
                    part.Clear();
                    continue;
                }
                part.Append(c);
            }
            if (part.ToString().Trim() != "")
                parts.Add(part.ToString().Trim());
            return parts;
        }
    }
}
