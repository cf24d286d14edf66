/*
 * Holds two serializable settings objects: a rounding rule for doubles, and a font description
 * that yields System.Drawing fonts and a comma-separated text form. Round picks one of four static
 * rounding functions by Kind, applies it with DecimalPlaces, and caches each result until Kind or
 * DecimalPlaces changes. FontAttrib builds its Font objects lazily, and the family, style and size
 * setters dispose those cached fonts. Parse and MakeNameWithDetail share StyleNameDict and
 * DisplaySizeRate, so text written by NameWithDetail reads back to the same size, style and color.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Melmevan {
    [Serializable]
    public class Round : IComparable<Round>, ICloneable {
        /// <summary>
        /// Maps an input value to its result under the current Kind and DecimalPlaces. TryAsInt
        /// plays no part in either the key or the result.
        /// </summary>
        private Dictionary<double, double> ConvertResultCache { get; set; } = new();

        [XmlAttribute(nameof(Kind))]
        public RoundKind Kind { get => _kind; set { _kind = value; ResetCache(); } }

        [XmlAttribute(nameof(DecimalPlaces))]
        public int DecimalPlaces { get => _decimalPlaces; set { _decimalPlaces = value; ResetCache(); } }

        private RoundKind _kind;

        private int _decimalPlaces;

        [XmlAttribute(nameof(TryAsInt))]
        public bool TryAsInt { get; set; }

        /// <summary>
        /// A Kind that is missing from Names finds the default pair, so its name is null.
        /// </summary>
        public string Name => Names.Find(i => i.Key == Kind).Value;

        public Round() { }

        public Round(RoundKind kind, int decimals, bool tryAsInt = false) {
            Kind = kind;
            DecimalPlaces = decimals;
            TryAsInt = tryAsInt;
        }

        /// <summary>
        /// The rate is a fraction that Convert.ToUInt32 turns into whole percent, rounding to the
        /// nearest integer, so any digits past two decimal places are lost. A rate that rounds
        /// below zero throws OverflowException. For example, sum 1000 and rate 0.08 give irate 8,
        /// and 1000 * 0.01 * 8 = 80 is rounded by Calc and then truncated to long.
        /// </summary>
        public long CalcByPersent(long sum, float rate) {
            uint irate = Convert.ToUInt32(rate * 100);
            return (long)Calc(sum * 0.01 * irate);
        }

        public int CalcByPersent(int sum, float rate) => (int)CalcByPersent((long)sum, rate);

        /// <summary>
        /// Orders by DecimalPlaces, then Kind, then TryAsInt, and ranks any instance after null;
        /// Equals uses this order, so all three must match.
        /// </summary>
        public int CompareTo(Round other) {
            if (other is null) return 1;
            int rt;
            rt = DecimalPlaces - other.DecimalPlaces;
            if (rt != 0) return rt;
            rt = Kind.CompareTo(other.Kind);
            if (rt != 0) return rt;
            rt = TryAsInt.CompareTo(other.TryAsInt);
            return rt;
        }

        /// <summary>
        /// The cache key is only the input value; the Kind and DecimalPlaces setters clear the
        /// cache.
        /// </summary>
        public double Calc(double value) {
            // Dictionary compares double keys with double.Equals, which treats NaN as equal to
            // NaN, so a NaN input is cached like any other value.
            if (ConvertResultCache.ContainsKey(value)) return ConvertResultCache[value];
            var cvt = RoundFuncs[Kind];
            double rslt = cvt(value, DecimalPlaces);
            ConvertResultCache[value] = rslt;
            return rslt;
        }

        public static readonly List<KeyValuePair<RoundKind, string>> Names = new() {
            new(RoundKind.None, "なし"),
            new(RoundKind.Round, "四捨五入"),
            new(RoundKind.RoundUp, "切り上げ"),
            new(RoundKind.RoundDown, "切り捨て")
        };

        private static readonly Dictionary<RoundKind, Func<double, int, double>> RoundFuncs = new() {
            { RoundKind.None, RoundNone },
            { RoundKind.Round, Round45 },
            { RoundKind.RoundUp, RoundUp },
            { RoundKind.RoundDown, RoundDown }
        };

        public static double RoundNone(double value, int decimals) => value;

        /// <summary>
        /// Rounds half away from zero by adding a signed 0.5 at the scaled position and then
        /// truncating with the long cast. For 2.345 with decimals 2, 234.5 becomes 235, giving
        /// 2.35; for -2.345, -234.5 - 0.5 gives -235, so -2.35. A scaled value outside the long
        /// range throws OverflowException.
        /// </summary>
        public static double Round45(double value, int decimals) {
            // Infinity and NaN cannot be converted to decimal, so they are returned unchanged.
            if (double.IsInfinity(value) || double.IsNaN(value)) return value;
            decimal rate = (decimal)Math.Pow(10, decimals);
            double rslt = (double)((long)((decimal)value * rate + Math.Sign(value) * 0.5m) / rate);
            return rslt;
        }

        /// <summary>
        /// Rounds toward positive infinity, but only the first digit past the kept places decides.
        /// The value is scaled one extra place, floored, divided by ten and ceiled. For 1.234 with
        /// decimals 2, 1234 / 10 = 123.4 ceils to 124, giving 1.24; for 1.2301 the floored 1230 /
        /// 10 = 123 stays, giving 1.23.
        /// </summary>
        public static double RoundUp(double value, int decimals) {
            if (double.IsInfinity(value) || double.IsNaN(value)) return value;
            decimal rate = (decimal)Math.Pow(10, decimals + 1);
            double rslt = (double)((Math.Ceiling(Math.Floor((decimal)value * rate) / 10) / rate) * 10);
            return rslt;
        }

        /// <summary>
        /// Works like RoundUp with Floor in place of Ceiling, so negative values move away from
        /// zero. For -1.231 with decimals 2, -1231 / 10 = -123.1 floors to -124, giving -1.24.
        /// </summary>
        public static double RoundDown(double value, int decimals) {
            if (double.IsInfinity(value) || double.IsNaN(value)) return value;
            decimal rate = (decimal)Math.Pow(10, decimals + 1);
            double rslt = (double)((Math.Floor(Math.Floor((decimal)value * rate) / 10) / rate) * 10);
            return rslt;
        }

        /// <summary>
        /// MemberwiseClone would share the cache dictionary, so the copy gets its own empty one.
        /// </summary>
        public virtual object Clone() {
            Round rslt = (Round)this.MemberwiseClone();
            rslt.ResetCache();
            return rslt;
        }

        public void ResetCache() => ConvertResultCache = new();

        public override bool Equals(object obj) => CompareTo(obj as Round) == 0;

        public override int GetHashCode() => Kind.GetHashCode() ^ DecimalPlaces.GetHashCode();

        public override string ToString() => $"{Name} {Kind} 小数{DecimalPlaces}桁 tryAsInt={TryAsInt}";
    }

    [Serializable]
    public class FontAttrib : ICloneable, IComparable {
        [XmlAttribute("FontFamily")]
        public string FontFamily {
            get => _fontFamily;
            set {
                _fontFamily = value;
                // Each change disposes the fonts cached by Font and CreateFont, so they are
                // rebuilt with the new values.
                OnAttribChanged();
            }
        }

        [XmlAttribute("Style")]
        public System.Drawing.FontStyle Style {
            get => _style;
            set {
                _style = value;
                OnAttribChanged();
            }
        }

        [XmlAttribute("Size")]
        public float Size {
            get => _size;
            set {
                _size = value;
                OnAttribChanged();
            }
        }

        /// <summary>
        /// The display size is Size divided by DisplaySizeRate, and the setter multiplies back.
        /// With rate 0.75, Size 9 displays as 12, and setting 12 stores 9.
        /// </summary>
        [XmlIgnore()]
        public float DisplaySize {
            get => (DisplaySizeRate == 0 || DisplaySizeRate != 1) ? Size / DisplaySizeRate : Size;
            set {
                if (DisplaySizeRate != 0 && DisplaySizeRate == 1) Size = value;
                else Size = value * DisplaySizeRate;
            }
        }

        /// <summary>
        /// Color is serialized through Rgb as one ARGB integer. Changing it keeps the cached fonts,
        /// since a Font carries no color.
        /// </summary>
        [XmlIgnore()]
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;

        [XmlAttribute("rgb")]
        public int Rgb { get => Color.ToArgb(); set => Color = System.Drawing.Color.FromArgb(value); }

        [XmlIgnore()]
        public System.Drawing.GraphicsUnit GraphicsUnit => System.Drawing.GraphicsUnit.Point;

        [XmlIgnore()]
        public System.Drawing.Font Font {
            get {
                // The font is built on first read and kept until an attribute setter disposes it;
                // without a family name this returns null.
                if (_font is null && !string.IsNullOrEmpty(FontFamily)) {
                    float size = Size <= 0 ? 0.000001f : Size; // <= 0 だと例外になる
                    _font = new System.Drawing.Font(FontFamily, size, Style, GraphicsUnit);
                }
                return _font;
            }
            set {
                if (value is null) return;
                FontFamily = value.FontFamily.Name;
                Size = value.Size;
                Style = value.Style;
                // The incoming font is not kept, so the next read builds an instance owned by this
                // object, which OnAttribChanged can dispose.
                _font = null;
            }
        }

        public static float DisplaySizeRate { get; set; } = 1;

        private System.Drawing.Font _font;

        private Dictionary<float, System.Drawing.Font> _dispsizeFontDict = new();

        private string _fontFamily;

        private System.Drawing.FontStyle _style;

        private float _size;

        /// <summary>
        /// Each size is built once, and fonts handed out here stay owned by this object, which
        /// disposes them on the next attribute change.
        /// </summary>
        public System.Drawing.Font CreateFont(float size) {
            if (_dispsizeFontDict.TryGetValue(size, out var fnt)) return fnt;
            fnt = new(FontFamily, size, Style, GraphicsUnit);
            _dispsizeFontDict[size] = fnt;
            return fnt;
        }

        public FontAttrib() { }

        public FontAttrib(System.Drawing.Font font) => Font = font;

        /// <summary>
        /// Reads family,size followed by optional style names and RGB(r,g,b), the form
        /// NameWithDetail writes. The size ends at the second comma or at the end of the text, is
        /// parsed with the current culture and is multiplied by DisplaySizeRate, so with rate 0.75
        /// the text family,12 gives Size 9. Text with no comma makes Substring throw.
        /// </summary>
        public static FontAttrib Parse(string txt) {
            if (string.IsNullOrEmpty(txt)) return null;
            int idx1 = txt.IndexOf(',');
            string fontfamily = txt.Substring(0, idx1);
            int idx2 = txt.IndexOf(',', idx1 + 1);
            int size1Len = (idx2 == -1 ? txt.Length : idx2) - idx1 - 1;
            string size1 = txt.Substring(idx1 + 1, size1Len);
            return new() {
                Size = float.Parse(size1) * DisplaySizeRate,
                FontFamily = fontfamily,
                Style = ParseStyle(txt),
                Color = ParseColor(txt)
            };
        }

        private static System.Drawing.Color ParseColor(string txt) {
            // Matches an RGB entry in any letter case; a component above 255 makes FromArgb throw,
            // and text with no match gives black.
            var reg = new System.Text.RegularExpressions.Regex(@",RGB\((\d+),(\d+),(\d+)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var m = reg.Match(txt);
            if (m.Success) {
                int index = 1;
                return System.Drawing.Color.FromArgb(
                    int.Parse(m.Groups[index++].Value),
                    int.Parse(m.Groups[index++].Value),
                    int.Parse(m.Groups[index++].Value)
                );
            }
            else {
                return System.Drawing.Color.Black;
            }
        }

        private static System.Drawing.FontStyle ParseStyle(string txt) {
            System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
            if (txt.Contains(StyleNameDict[System.Drawing.FontStyle.Bold])) style |= System.Drawing.FontStyle.Bold;
            if (txt.Contains(StyleNameDict[System.Drawing.FontStyle.Italic])) style |= System.Drawing.FontStyle.Italic;
            if (txt.Contains(StyleNameDict[System.Drawing.FontStyle.Strikeout])) style |= System.Drawing.FontStyle.Strikeout;
            if (txt.Contains(StyleNameDict[System.Drawing.FontStyle.Underline])) style |= System.Drawing.FontStyle.Underline;
            return style;
        }

        /// <summary>
        /// Disposes the lazily built font and every per-size font, then drops them so the next
        /// reads build new ones from the current attributes.
        /// </summary>
        protected virtual void OnAttribChanged() {
            _font?.Dispose();
            _font = null;
            foreach (var f in _dispsizeFontDict.Values) {
                f.Dispose();
            }
            _dispsizeFontDict?.Clear();
        }

        /// <summary>
        /// Sharing the cached fonts would let disposal through one copy break the other, so the
        /// clone starts with none cached.
        /// </summary>
        public virtual object Clone() {
            FontAttrib rslt = (FontAttrib)this.MemberwiseClone();
            rslt._font = null;
            rslt._dispsizeFontDict = new();
            return rslt;
        }

        public virtual void Scale(double scale) => Size *= (float)scale;

        /// <summary>
        /// Copies family, size and style through the Font setter, which builds o's Font on demand.
        /// If o has no family, its Font is null and only Color is copied.
        /// </summary>
        public virtual void CopyFrom(FontAttrib o) {
            Font = o.Font;
            Color = o.Color;
        }

        public virtual int CompareTo(object obj) {
            if (obj is null) return 1;
            var rhs = (obj as FontAttrib);
            var vall = new List<IComparable>() { Name, Style, Size, Rgb };
            var valr = new List<IComparable>() { rhs.Name, rhs.Style, rhs.Size, rhs.Rgb };
            return Util.Compare(vall, valr);
        }

        public string Name => _fontFamily;

        public string NameWithSize => $"{_fontFamily},{DisplaySize}";

        public string NameWithDetail => MakeNameWithDetail(DisplaySize);

        public static Dictionary<System.Drawing.FontStyle, string> StyleNameDict { get; set; } = new() {
            { System.Drawing.FontStyle.Bold, Resource.FontStyleBold },
            { System.Drawing.FontStyle.Italic, Resource.FontStyleItalic },
            { System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, Resource.FontStyleBlodItalic },
            { System.Drawing.FontStyle.Regular, Resource.FontStyleRegular },
            { System.Drawing.FontStyle.Strikeout, Resource.FontStyleStrikeout },
            { System.Drawing.FontStyle.Underline, Resource.FontStyleUnderline },
        };

        /// <summary>
        /// Writes the name, the display size, then either the regular name or the bold, italic,
        /// strikeout and underline names in that order, and finally RGB(r,g,b) unless the color is
        /// black, which is ParseColor's default. For example, Size 9 at rate 0.75, bold and red
        /// gives family,12,&lt;bold name&gt;,RGB(255,0,0).
        /// </summary>
        private string MakeNameWithDetail(float displaySize) {
            if (Font is null) return "";
            System.Text.StringBuilder sb = new();
            sb.Append(Font.Name).Append(",").Append(displaySize);
            if (Font.Style == System.Drawing.FontStyle.Regular) sb.Append(",").Append(StyleNameDict[System.Drawing.FontStyle.Regular]);
            else {
                if ((Font.Style & System.Drawing.FontStyle.Bold) != 0) sb.Append(",").Append(StyleNameDict[System.Drawing.FontStyle.Bold]);
                if ((Font.Style & System.Drawing.FontStyle.Italic) != 0) sb.Append(",").Append(StyleNameDict[System.Drawing.FontStyle.Italic]);
                if ((Font.Style & System.Drawing.FontStyle.Strikeout) != 0) sb.Append(",").Append(StyleNameDict[System.Drawing.FontStyle.Strikeout]);
                if ((Font.Style & System.Drawing.FontStyle.Underline) != 0) sb.Append(",").Append(StyleNameDict[System.Drawing.FontStyle.Underline]);
            }
            if (Color.R != 0 || Color.G != 0 || Color.B != 0) {
                sb.Append(",").Append("RGB(").Append(Color.R).Append(",").Append(Color.G).Append(",").Append(Color.B).Append(")");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Orders by family, then Size, then Rgb; Style is ignored, so fonts differing only in
        /// style compare as equal.
        /// </summary>
        public class FontSizeAscSorter : IComparer<FontAttrib> {
            /// <summary>
            /// ２つのフォント属性を比較します。
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns></returns>
            public int Compare(FontAttrib x, FontAttrib y) {
                int rt;
                rt = x.FontFamily.CompareTo(y.FontFamily);
                if (rt != 0) return rt;
                rt = x.Size.CompareTo(y.Size);
                if (rt != 0) return rt;
                rt = x.Rgb.CompareTo(y.Rgb);
                return rt;
            }
            public static readonly FontSizeAscSorter Instance = new();
        }
    }
}
