/*
 * Holds a text_string_feature and converts its numeric base point to and from pairs of
 * StringAlignment values. Init reads eleven entries after the color and turns a direction value of
 * 2 into Vertical and any other value into Horizontal. Transform moves the anchor, turns the angle
 * and scales the width and height. Write emits thirteen values in Init's order, starting with the
 * layer code. GetBasePoint and the LineAlignment and Alignment properties are inverse mappings for
 * base points 1 to 9.
 */
using SfcLib.Parser;
using System.Drawing;
using System.Drawing.Drawing2D;
using SfcLib.Model;

namespace SfcLib.Model
{
    /// <summary>
    /// #107 = 文字図形要素 ( レイヤ , 色指定 , フォント指定 , 文字列 , 文字列位置[x , y] ,  
    /// 文字高 , 文字幅 , 文字列先端要素間隔 , 文字角度 , 文字スラント角度 , 基準点 , 表記方向[1：水平系,2：垂直系] )
    /// </summary>
    public class SfcText : SfcNormalFeature
    {
        /// <summary>
        /// Values 1 to 9 are the file's base point codes, in rows bottom, middle and top, each read
        /// left to right.
        /// </summary>
        public enum BasePointType
        {
            unknown = 0,

            /// <summary>
            /// 左下
            /// </summary>
            LeftBottom = 1,

            /// <summary>
            /// 中下
            /// </summary>
            CenterBottom = 2,

            /// <summary>
            /// 右下
            /// </summary>
            RightBottom = 3,

            /// <summary>
            /// 左中
            /// </summary>
            LeftCenter = 4,

            /// <summary>
            /// 中中
            /// </summary>
            CenterCenter = 5,

            /// <summary>
            /// 右中
            /// </summary>
            RightCenter = 6,

            /// <summary>
            /// 左上
            /// </summary>
            LeftTop = 7,

            /// <summary>
            /// 中上
            /// </summary>
            CenterTop = 8,

            /// <summary>
            /// 右上
            /// </summary>
            RightTop = 9,
        }

        /// <summary>
        /// hAlign picks the column (Near left, Center middle, Far right) and vAlign picks the row
        /// (Near bottom, Center middle, Far top). Any other value falls back to left or bottom. For
        /// example, (Far, Center) gives RightCenter, 6.
        /// </summary>
        public static BasePointType GetBasePoint(StringAlignment hAlign, StringAlignment vAlign)
        {
            switch (hAlign)
            {
                case StringAlignment.Center:
                    return GetCenterBasePoint(vAlign);
                case StringAlignment.Far:
                    return GetRightBasePoint(vAlign);
                case StringAlignment.Near:
                default:
                    return GetLeftBasePoint(vAlign);
            }
        }
        /// <summary>
        /// Left column: a vertical Center gives 4, Far gives 7, and anything else gives 1.
        /// </summary>
        private static BasePointType GetLeftBasePoint(StringAlignment vAlign)
        {
            switch (vAlign)
            {
                case StringAlignment.Center:
                    return BasePointType.LeftCenter;
                case StringAlignment.Far:
                    return BasePointType.LeftTop;
                case StringAlignment.Near:
                default:
                    return BasePointType.LeftBottom;
            }
        }
        /// <summary>
        /// Right column: Center gives 6, Far gives 9, and anything else gives 3.
        /// </summary>
        private static BasePointType GetRightBasePoint(StringAlignment vAlign)
        {
            switch (vAlign)
            {
                case StringAlignment.Center:
                    return BasePointType.RightCenter;
                case StringAlignment.Far:
                    return BasePointType.RightTop;
                case StringAlignment.Near:
                default:
                    return BasePointType.RightBottom;
            }
        }
        /// <summary>
        /// Middle column: Center gives 5, Far gives 8, and anything else gives 2.
        /// </summary>
        private static BasePointType GetCenterBasePoint(StringAlignment vAlign)
        {
            switch (vAlign)
            {
                case StringAlignment.Center:
                    return BasePointType.CenterCenter;
                case StringAlignment.Far:
                    return BasePointType.CenterTop;
                case StringAlignment.Near:
                default:
                    return BasePointType.CenterBottom;
            }
        }

        /// <summary>
        /// Stays Horizontal unless Init reads a direction of 2.
        /// </summary>
        public SfcTextDirect Direct { get; set; } = SfcTextDirect.Horizontal;

        public SfcText()
        {
        }

        public int FontId { get; set; }
        public string Str { get; set; }
        public double TextX { get; set; }
        public double TextY { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double Spc { get; set; }
        public double Angle { get; set; }
        public double Slant { get; set; }
        /// <summary>
        /// Kept as the raw integer, so codes outside 1 to 9 pass through Init and Write unchanged.
        /// The alignment properties treat such codes as left-bottom.
        /// </summary>
        public int BasePoint { get; set; }

        /// <summary>
        /// Returns the horizontal component, the value GetBasePoint takes as hAlign: Center for the
        /// middle column, Far for the right column, and Near for the left column and unknown codes.
        /// </summary>
        public StringAlignment LineAlignment
        {
            get
            {
                switch ((BasePointType)BasePoint)
                {
                    case BasePointType.CenterBottom:
                    case BasePointType.CenterCenter:
                    case BasePointType.CenterTop:
                        return StringAlignment.Center;
                    case BasePointType.RightBottom:
                    case BasePointType.RightCenter:
                    case BasePointType.RightTop:
                        return StringAlignment.Far;
                    case BasePointType.LeftBottom:
                    case BasePointType.LeftCenter:
                    case BasePointType.LeftTop:
                    default:
                        return StringAlignment.Near;
                }
            }
        }
        /// <summary>
        /// Returns the vertical component, GetBasePoint's vAlign: Center for the middle row, Far
        /// for the top row, and Near otherwise. So GetBasePoint(LineAlignment, Alignment) gives
        /// back codes 1 to 9 unchanged; for example, 9 yields (Far, Far) and maps back to RightTop,
        /// while 0 comes back as LeftBottom.
        /// </summary>
        public StringAlignment Alignment
        {
            get
            {
                switch ((BasePointType)BasePoint)
                {
                    case BasePointType.LeftCenter:
                    case BasePointType.CenterCenter:
                    case BasePointType.RightCenter:
                        return StringAlignment.Center;
                    case BasePointType.LeftTop:
                    case BasePointType.CenterTop:
                    case BasePointType.RightTop:
                        return StringAlignment.Far;
                    default:
                        return StringAlignment.Near;
                }
            }
        }

        public override int ParamCount()
        {
            // Eleven entries: font, string, x, y, height, width, spacing, angle, slant, base point
            // and direction.
            return base.ParamCount() + 11;
        }

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            FontId = ParseHelper.Parse<int>(Data[i++]);
            Str = ParseHelper.ParseString(Data[i++]);
            TextX = ParseHelper.Parse<double>(Data[i++]);
            TextY = ParseHelper.Parse<double>(Data[i++]);
            Height = ParseHelper.Parse<double>(Data[i++]);
            Width = ParseHelper.Parse<double>(Data[i++]);
            Spc = ParseHelper.Parse<double>(Data[i++]);
            Angle = ParseHelper.Parse<double>(Data[i++]);
            Slant = ParseHelper.Parse<double>(Data[i++]);
            BasePoint = ParseHelper.Parse<int>(Data[i++]);
            // Only 2 means vertical; 1, 0 or any other number reads as horizontal.
            Direct = (ParseHelper.Parse<int>(Data[i++]) == 2) ? SfcTextDirect.Vertical : SfcTextDirect.Horizontal;
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);


            // The anchor point goes through the matrix and the angle turns with the placement;
            // the slant is relative to the text and stays.
            var p = new[] { (double)TextX, (double)TextY };
            // A one-point array goes through the pair helper, so the anchor has float precision.
            Transform(m, p);
            TextX = p[0];
            TextY = p[1];
            // The addition treats Angle in the same unit as loc.Angle, which CreateMatrix passes
            // to Rotate as degrees.
            Angle += loc.Angle;
            // Width and height use Ratio_X only; for example, a height of 3.5 with Ratio_X 2 and
            // Ratio_Y 1 becomes 7.
            Width = Transform(m, loc, Width);
            Height = Transform(m, loc, Height);
        }

        public override SfcWriter Write(SfcWriter writer)
        {

            int i = 0;
            // (int)Direct is written, so the file gets whatever numbers SfcTextDirect assigns to
            // its members.
            writer
                .BeginFeature("text_string_feature")
                    .WriteNumValue(i++, LayerCode)
                    .WriteNumValue(i++, ColorId)
                    .WriteNumValue(i++, FontId)
                    .WriteTextValue(i++, Str)
                    .WriteNumValue(i++, TextX)
                    .WriteNumValue(i++, TextY)
                    .WriteNumValue(i++, Height)
                    .WriteNumValue(i++, Width)
                    .WriteNumValue(i++, Spc)
                    .WriteNumValue(i++, Angle)
                    .WriteNumValue(i++, Slant)
                    .WriteNumValue(i++, BasePoint)
                    .WriteNumValue(i++, (int)Direct)
                .EndFeature();
            return writer;
        }
    }
}
