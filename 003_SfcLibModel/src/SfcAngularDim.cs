/*
 * Holds one angular dimension element's attributes, parsed from a flat list of text fields. Init
 * first lets the base class read its own leading fields, then parses the next 41 entries of Data
 * in a fixed order. Those entries fill the arc, the two extension lines, the two arrows and the
 * dimension text. ParamCount reports the base count plus those 41, so it and the read order in
 * Init must stay in step. Adding or removing a property means changing both, or every later field
 * lands in the wrong property.
 */
using System.Drawing;

namespace SfcLib.Model
{
    /// <summary>
    /// 角度寸法要素
    /// </summary>
    /// <remarks>
    /// 寸法線の終点が、寸法補助線と寸法補助線に挟まれる
    /// </remarks>
    public class SfcAngularDim : SfcLineBase
    {
        /// <summary>コンストラクタ</summary>
        public SfcAngularDim()
            : base()
        {
        }

        #region プロパティ

        /// <summary>円弧の中心点X</summary>
        public double Sun_X { get; set; }

        /// <summary>円弧の中心点Y</summary>
        public double Sun_Y { get; set; }

        /// <summary>円弧の半径</summary>
        public double Sun_Radius { get; set; }

        /// <summary>始点の角度</summary>
        public double Sun_Angle0 { get; set; }

        /// <summary>終点の角度</summary>
        public double Sun_Angle1 { get; set; }

        /// <summary>寸法補助線フラグ</summary>
        public int Flg2 { get; set; }

        /// <summary>寸法補助線１始点X</summary>
        public double Ho1_X0 { get; set; }

        /// <summary>寸法補助線１始点Y</summary>
        public double Ho1_Y0 { get; set; }

        /// <summary>寸法補助線１終点X</summary>
        public double Ho1_X1 { get; set; }

        /// <summary>寸法補助線１終点Y</summary>
        public double Ho1_Y1 { get; set; }

        /// <summary>寸法補助線１中心X</summary>
        public double Ho1_X2 { get; set; }

        /// <summary>寸法補助線１中心Y</summary>
        public double Ho1_Y2 { get; set; }

        /// <summary>寸法補助線フラグ</summary>
        public int Flg3 { get; set; }

        /// <summary>寸法補助線２始点X</summary>
        public double Ho2_X0 { get; set; }

        /// <summary>寸法補助線２始点Y</summary>
        public double Ho2_Y0 { get; set; }

        /// <summary>寸法補助線２終点X</summary>
        public double Ho2_X1 { get; set; }

        /// <summary>寸法補助線２終点Y</summary>
        public double Ho2_Y1 { get; set; }

        /// <summary>寸法補助線２中心X</summary>
        public double Ho2_X2 { get; set; }

        /// <summary>寸法補助線２中心Y</summary>
        public double Ho2_Y2 { get; set; }

        /// <summary>矢印１コード(0:２本 1:黒 2:白)</summary>
        public int Arr1_Code1 { get; set; }

        /// <summary>矢印１コード(0:実線 1:破線)</summary>
        public int Arr1_Code2 { get; set; }

        /// <summary>矢印１先端X</summary>
        public double Arr1_X { get; set; }

        /// <summary>矢印１先端Y</summary>
        public double Arr1_Y { get; set; }

        /// <summary>矢印１角度</summary>
        public double Arr1_R { get; set; }

        /// <summary>矢印２コード(0:２本 1:黒 2:白)</summary>
        public int Arr2_Code1 { get; set; }

        /// <summary>矢印２コード(0:実線 1:破線)</summary>
        public int Arr2_Code2 { get; set; }

        /// <summary>矢印２先端X</summary>
        public double Arr2_X { get; set; }

        /// <summary>矢印２先端Y</summary>
        public double Arr2_Y { get; set; }

        /// <summary>矢印２角度</summary>
        public double Arr2_R { get; set; }

        /// <summary>寸法値フラグ</summary>
        public int Flg4 { get; set; }

        /// <summary>フォント番号</summary>
        public int Font { get; set; }

        /// <summary>寸法値文字列</summary>
        public string Str { get; set; }

        /// <summary>文字列基準位置X座標</summary>
        public double Text_X { get; set; }

        /// <summary>文字列基準位置Y座標</summary>
        public double Text_Y { get; set; }

        /// <summary>文字サイズ高さ</summary>
        public double Height { get; set; }

        /// <summary>文字サイズ幅</summary>
        public double Width { get; set; }

        /// <summary>字間スペース</summary>
        public double Spc { get; set; }

        /// <summary>文字角度</summary>
        public double Angle { get; set; }

        /// <summary>傾斜角度</summary>
        public double Slant { get; set; }

        /// <summary>基準点位置(0:中・中 1:左上 2:左下 3:右上 4:右下)</summary>
        public int B_Pnt { get; set; }

        /// <summary>方向性(0:横書き 1:縦書き)</summary>
        public int Direct { get; set; }

        #endregion

        /// <summary>
        /// 属性項目数を返す
        /// </summary>
        public override int ParamCount()
        {
            // The 41 counts every Parse call in Init: 5 for the arc, 7 for each extension line
            // with its flag, 5 for each arrow, and 12 for the value flag, font and text
            // attributes. For example, a base count of 10 gives 51 expected entries.
            return base.ParamCount() + 41;
        }

        /// <summary>
        /// Reads the element's own fields from Data. Data must already hold at least ParamCount()
        /// entries, with this class's fields directly after the base class's.
        /// </summary>
        public override void Init()
        {
            // 基底側の読み込み
            base.Init();

            // The base ParamCount, not this override, gives the index of the first entry owned by
            // this class. Calling the override here would start reading 41 entries too far along.
            int n = base.ParamCount();

            // Arc center, radius and the start and end angles come first. Each Parse call consumes
            // one entry and advances n, so the line order here is the field order in the data.
            Sun_X = Parser.ParseHelper.Parse<double>(Data[n++]);
            Sun_Y = Parser.ParseHelper.Parse<double>(Data[n++]);
            Sun_Radius = Parser.ParseHelper.Parse<double>(Data[n++]);
            Sun_Angle0 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Sun_Angle1 = Parser.ParseHelper.Parse<double>(Data[n++]);
            // Each extension line is read as its flag followed by three points (start, end,
            // center), as six coordinates in X then Y order.
            Flg2 = Parser.ParseHelper.Parse<int>(Data[n++]);
            Ho1_X0 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho1_Y0 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho1_X1 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho1_Y1 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho1_X2 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho1_Y2 = Parser.ParseHelper.Parse<double>(Data[n++]);
            // The second extension line uses the same seven-entry layout as the first.
            Flg3 = Parser.ParseHelper.Parse<int>(Data[n++]);
            Ho2_X0 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho2_Y0 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho2_X1 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho2_Y1 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho2_X2 = Parser.ParseHelper.Parse<double>(Data[n++]);
            Ho2_Y2 = Parser.ParseHelper.Parse<double>(Data[n++]);
            // Each arrow takes five entries: the two code values described on the properties, then
            // tip X, tip Y and angle.
            Arr1_Code1 = Parser.ParseHelper.Parse<int>(Data[n++]);
            Arr1_Code2 = Parser.ParseHelper.Parse<int>(Data[n++]);
            Arr1_X = Parser.ParseHelper.Parse<double>(Data[n++]);
            Arr1_Y = Parser.ParseHelper.Parse<double>(Data[n++]);
            Arr1_R = Parser.ParseHelper.Parse<double>(Data[n++]);
            Arr2_Code1 = Parser.ParseHelper.Parse<int>(Data[n++]);
            Arr2_Code2 = Parser.ParseHelper.Parse<int>(Data[n++]);
            Arr2_X = Parser.ParseHelper.Parse<double>(Data[n++]);
            Arr2_Y = Parser.ParseHelper.Parse<double>(Data[n++]);
            Arr2_R = Parser.ParseHelper.Parse<double>(Data[n++]);
            // The dimension value block starts with its flag and font number, followed by the text
            // itself.
            Flg4 = Parser.ParseHelper.Parse<int>(Data[n++]);
            Font = Parser.ParseHelper.Parse<int>(Data[n++]);
            // Str is parsed as a string, unlike its neighbours. The remaining nine entries are the
            // text position, size, spacing, angles, base point code and direction.
            Str = Parser.ParseHelper.Parse<string>(Data[n++]);
            Text_X = Parser.ParseHelper.Parse<double>(Data[n++]);
            Text_Y = Parser.ParseHelper.Parse<double>(Data[n++]);
            Height = Parser.ParseHelper.Parse<double>(Data[n++]);
            Width = Parser.ParseHelper.Parse<double>(Data[n++]);
            Spc = Parser.ParseHelper.Parse<double>(Data[n++]);
            Angle = Parser.ParseHelper.Parse<double>(Data[n++]);
            Slant = Parser.ParseHelper.Parse<double>(Data[n++]);
            B_Pnt = Parser.ParseHelper.Parse<int>(Data[n++]);
            // Direct is the last entry read. With a base count of 10 it comes from index 50, the
            // final index implied by ParamCount returning 51.
            Direct = Parser.ParseHelper.Parse<int>(Data[n++]);
        }

        public override void Transform(
            System.Drawing.Drawing2D.Matrix m,
            SfcSfigLocate loc)
        {
            // 変換は未対応
        }
    }
}
