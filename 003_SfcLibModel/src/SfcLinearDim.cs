/*
 * Holds a linear dimension: two measured points, two extension lines, two arrows and a text label,
 * all parsed from Data after the inherited line attributes. Init reads its 40 entries strictly in
 * sequence, so adding or moving a field means changing Init, ParamCount and the Transform packing
 * together. Transform maps eleven points through the placement matrix and scales the text width
 * and height by the placement's X ratio. The flags, codes, arrow values, angles and spacing keep
 * their parsed values.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// #123 = リニア寸法図形 ( レイヤ , 色指定 , 線種指定 , 線幅指定 , 始点座標[x,y] ,終点座標[x,y] , 
    /// 寸法補助線[有無(1:有,0：無)],始点座標[x,y] , 位置指示線数[1(固定)] , 
    /// 位置指示点数[1(固定)] , 終点座標[x,y] , 位置指示線数[1(固定)] ,位置指示点数[1(固定)] , 
    /// 始点引出矢[有無(1:有,0：無)] , 端点コード1[1,11,21(固定)] , 端点コード2[3(固定)] , 
    /// 始点座標[x,y] , 角度(radian) , 終点引出矢[有無(1:有,0：無)] , 端点コード1[1,11,21(固定)] , 
    /// 端点コード2[3(固定)] , 始点座標[x,y] , 角度(radian) , 文字列指示線[有無(1:有,0：無)] , 
    /// フォント指定[1:ゴシック,2:明朝] , 文字列 , 文字列位置[x,y] ,文字高, 文字幅 , 文字列先端要素間隔 , 
    /// 文字角度 , 文字スラント角度 , 基準点[1:左下、2:中下、3:右下、4:左中、5:中中、6:右中、7:左上、8:
    /// 中上、9:右上] ,表記方向[1:水平系、2:垂直系] )
    /// </summary>
    public class SfcLinearDim : SfcLineBase
    {
        public SfcLinearDim()
        {
        }
        public double Sun_X1 { get; set; }
        public double Sun_Y1 { get; set; }
        public double Sun_X2 { get; set; }
        public double Sun_Y2 { get; set; }

        /// <summary>
        /// Flg2, Flg3 and Flg4 are read as integers, and Transform leaves them unchanged.
        /// </summary>
        public int Flg2 { get; set; }

        public double Ho1_X0 { get; set; }
        public double Ho1_Y0 { get; set; }
        public double Ho1_X1 { get; set; }
        public double Ho1_Y1 { get; set; }
        public double Ho1_X2 { get; set; }
        public double Ho1_Y2 { get; set; }

        public int Flg3 { get; set; }

        public double Ho2_X0 { get; set; }
        public double Ho2_Y0 { get; set; }
        public double Ho2_X1 { get; set; }
        public double Ho2_Y1 { get; set; }
        public double Ho2_X2 { get; set; }
        public double Ho2_Y2 { get; set; }

        /// <summary>
        /// Each arrow group holds two integer codes, a point and one more value. Only the point
        /// (Arr1_X, Arr1_Y or Arr2_X, Arr2_Y) goes through the matrix; Arr1_R and Arr2_R stay as
        /// read.
        /// </summary>
        public int Arr1_Code1 { get; set; }
        public int Arr1_Code2 { get; set; }
        public double Arr1_X { get; set; }
        public double Arr1_Y { get; set; }
        public double Arr1_R { get; set; }

        public int Arr2_Code1 { get; set; }
        public int Arr2_Code2 { get; set; }
        public double Arr2_X { get; set; }
        public double Arr2_Y { get; set; }
        public double Arr2_R { get; set; }

        /// <summary>
        /// 文字列指示線
        /// </summary>
        public int Flg4 { get; set; }
        /// <summary>
        /// These text fields come in the same order as SfcText's fields but keep their raw parsed
        /// forms; for example, Direct stays an int here.
        /// </summary>
        public int Font { get; set; }
        public string Str { get; set; }
        public double Text_X { get; set; }
        public double Text_Y { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double Spc { get; set; }
        public double Angle { get; set; }
        public double Slant { get; set; }
        public int B_Pnt { get; set; }
        public int Direct { get; set; }

        public override int ParamCount()
        {
            // 40 = 4 coordinates, 1 flag, 6 coordinates, 1 flag, 6 coordinates, 5 for each of the
            // two arrows, then 12 for the text group (flag, font, string, x, y, Height, Width,
            // Spc, Angle, Slant, base point and direction).
            return base.ParamCount() + 40;
        }

        public override void Init()
        {
            base.Init();
            // Reading starts right after the SfcLineBase entries, and each line moves i on by one,
            // so the order of these lines is the file order.
            int i = base.ParamCount();
            Sun_X1 = ParseHelper.Parse<double>(Data[i++]);
            Sun_Y1 = ParseHelper.Parse<double>(Data[i++]);
            Sun_X2 = ParseHelper.Parse<double>(Data[i++]);
            Sun_Y2 = ParseHelper.Parse<double>(Data[i++]);

            Flg2 = ParseHelper.Parse<int>(Data[i++]);

            Ho1_X0 = ParseHelper.Parse<double>(Data[i++]);
            Ho1_Y0 = ParseHelper.Parse<double>(Data[i++]);
            Ho1_X1 = ParseHelper.Parse<double>(Data[i++]);
            Ho1_Y1 = ParseHelper.Parse<double>(Data[i++]);
            Ho1_X2 = ParseHelper.Parse<double>(Data[i++]);
            Ho1_Y2 = ParseHelper.Parse<double>(Data[i++]);

            Flg3 = ParseHelper.Parse<int>(Data[i++]);

            Ho2_X0 = ParseHelper.Parse<double>(Data[i++]);
            Ho2_Y0 = ParseHelper.Parse<double>(Data[i++]);
            Ho2_X1 = ParseHelper.Parse<double>(Data[i++]);
            Ho2_Y1 = ParseHelper.Parse<double>(Data[i++]);
            Ho2_X2 = ParseHelper.Parse<double>(Data[i++]);
            Ho2_Y2 = ParseHelper.Parse<double>(Data[i++]);

            Arr1_Code1 = ParseHelper.Parse<int>(Data[i++]);
            Arr1_Code2 = ParseHelper.Parse<int>(Data[i++]);
            Arr1_X = ParseHelper.Parse<double>(Data[i++]);
            Arr1_Y = ParseHelper.Parse<double>(Data[i++]);
            Arr1_R = ParseHelper.Parse<double>(Data[i++]);
            Arr2_Code1 = ParseHelper.Parse<int>(Data[i++]);
            Arr2_Code2 = ParseHelper.Parse<int>(Data[i++]);
            Arr2_X = ParseHelper.Parse<double>(Data[i++]);
            Arr2_Y = ParseHelper.Parse<double>(Data[i++]);
            Arr2_R = ParseHelper.Parse<double>(Data[i++]);

            Flg4 = ParseHelper.Parse<int>(Data[i++]);
            Font = ParseHelper.Parse<int>(Data[i++]);
            // The label string goes through Parse<string>, whereas SfcText uses ParseString.
            Str = ParseHelper.Parse<string>(Data[i++]);
            Text_X = ParseHelper.Parse<double>(Data[i++]);
            Text_Y = ParseHelper.Parse<double>(Data[i++]);
            Height = ParseHelper.Parse<double>(Data[i++]);
            Width = ParseHelper.Parse<double>(Data[i++]);
            Spc = ParseHelper.Parse<double>(Data[i++]);
            Angle = ParseHelper.Parse<double>(Data[i++]);
            Slant = ParseHelper.Parse<double>(Data[i++]);
            B_Pnt = ParseHelper.Parse<int>(Data[i++]);
            Direct = ParseHelper.Parse<int>(Data[i++]);
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);

            // Eleven x,y pairs in a fixed order, read back below by the same positions. For
            // example, coords[20] and coords[21] become Text_X and Text_Y.
            var coords = new double[] 
            { 
                Sun_X1,Sun_Y1,
                Sun_X2,Sun_Y2,
                Ho1_X0,Ho1_Y0,
                Ho1_X1,Ho1_Y1,
                Ho1_X2,Ho1_Y2,
                Ho2_X0,Ho2_Y0,
                Ho2_X1,Ho2_Y1,
                Ho2_X2,Ho2_Y2,
                Arr1_X,Arr1_Y,
                Arr2_X,Arr2_Y,
                Text_X,Text_Y
            };
            // The helper overwrites coords in place, which is why every field is reassigned from
            // the array afterwards.
            Transform(m, coords);
            int i = 0;
            Sun_X1 = coords[i++];
            Sun_Y1 = coords[i++];
            Sun_X2 = coords[i++];
            Sun_Y2 = coords[i++];
            Ho1_X0 = coords[i++];
            Ho1_Y0 = coords[i++];
            Ho1_X1 = coords[i++];
            Ho1_Y1 = coords[i++];
            Ho1_X2 = coords[i++];
            Ho1_Y2 = coords[i++];
            Ho2_X0 = coords[i++];
            Ho2_Y0 = coords[i++];
            Ho2_X1 = coords[i++];
            Ho2_Y1 = coords[i++];
            Ho2_X2 = coords[i++];
            Ho2_Y2 = coords[i++];
            Arr1_X = coords[i++];
            Arr1_Y = coords[i++];
            Arr2_X = coords[i++];
            Arr2_Y = coords[i++];
            Text_X = coords[i++];
            Text_Y = coords[i++];
            // Text sizes are lengths, not points: they are scaled as SfcText does.
            Width = Transform(m, loc, Width);
            Height = Transform(m, loc, Height);
        }
    }
}
