using System.Drawing;


namespace DXFLib.Entity
{
    /// <summary>
    /// テキスト図形
    /// - 改行付きの場合MTEXT 
    /// </summary>
    public class DxfText : DxfEntity
    {
        /// <summary>
        /// 配置のタイプ
        /// </summary>
        public enum AlignmentType
        {
            /// <summary>
            /// 左縦上
            /// </summary>
            TopLeft = 0,
            /// <summary>
            /// 中央水平上
            /// </summary>
            TopCenter = 1,
            /// <summary>
            /// 右縦上
            /// </summary>
            TopRight = 2,
            /// <summary>
            /// 左縦中央
            /// </summary>
            MiddleLeft = 3,

            /// <summary>
            /// 中央
            /// </summary>
            MiddleCenter = 4,
            /// <summary>
            /// 右縦中央
            /// </summary>
            MiddleRight = 5,
            /// <summary>
            /// 左縦下
            /// </summary>
            BottomLeft = 6,
            /// <summary>
            /// 中央水平下
            /// </summary>
            BottomCenter = 7,
            /// <summary>
            /// 右縦下
            /// </summary>
            BottomRight = 8,

            /// <summary>
            /// 左下
            /// </summary>
            BaselineLeft = 9,
            /// <summary>
            /// 中央水平下
            /// </summary>
            BaselineCenter = 10,
            /// <summary>
            /// 右下
            /// </summary>
            BaselineRight = 11,

            /// <summary>
            /// 変化あり
            /// </summary>
            Aligned = 12,
            /// <summary>
            /// 変化なし
            /// </summary>
            Middle = 13,
            /// <summary>
            /// 変化なし
            /// </summary>
            Fit = 14
        }

        /// <summary>
        /// TEXTの生成のフラグ
        /// </summary>
        public enum CreateFlagType
        {
            /// <summary>
            /// 通常
            /// </summary>
            Normal = 0,
            /// <summary>
            /// X方向に反転
            /// </summary>
            InverseX = 2,
            /// <summary>
            /// Y方向に反転
            /// </summary>
            InverseY = 4
        };

        /// <summary>
        /// 配置に関する設定値をStringAlignmentに変換
        /// </summary>
        /// <param name="alignType"></param>
        /// <returns></returns>
        private static StringAlignment ConvertToStringAligment(AlignmentType alignType)
        {
            // This maps the alignment to a vertical StringAlignment: a top row gives Far, a middle
            // row or Middle gives Center, and anything else gives Near.
            switch (alignType)
            {
                case AlignmentType.TopLeft:
                case AlignmentType.TopCenter:
                case AlignmentType.TopRight:
                    return StringAlignment.Far;
                case AlignmentType.MiddleLeft:
                case AlignmentType.MiddleCenter:
                case AlignmentType.MiddleRight:
                case AlignmentType.Middle:
                    return StringAlignment.Center;
                // Bottom, Baseline, Aligned and Fit all fall through to Near.
                default:
                    return StringAlignment.Near;
            }
        }

        /// <summary>
        /// 段落に関する配置設定をStringAligmentに変換
        /// </summary>
        /// <param name="alignType"></param>
        /// <returns></returns>
        private static StringAlignment ConvertToLineStringAligment(AlignmentType alignType)
        {
            // This maps the alignment to a horizontal StringAlignment: a right column gives Far,
            // a center column or Middle gives Center, and a left column gives Near.
            switch (alignType)
            {
                case AlignmentType.TopLeft:
                case AlignmentType.MiddleLeft:
                case AlignmentType.BottomLeft:
                case AlignmentType.BaselineLeft:
                    return StringAlignment.Near;
                case AlignmentType.TopRight:
                case AlignmentType.MiddleRight:
                case AlignmentType.BottomRight:
                case AlignmentType.BaselineRight:
                    return StringAlignment.Far;
                case AlignmentType.TopCenter:
                case AlignmentType.MiddleCenter:
                case AlignmentType.BottomCenter:
                case AlignmentType.BaselineCenter:
                case AlignmentType.Middle:
                    return StringAlignment.Center;
                // Aligned, Fit and any other value fall through to Near.
                default:
                    return StringAlignment.Near;
            }
        }

        /// <summary>
        /// 垂直、水平配置をAlignmentTypeに変換
        /// </summary>
        /// <param name="hAlign"></param>
        /// <param name="vAlign"></param>
        /// <returns></returns>
        public static AlignmentType GetAligment(int hAlign, int vAlign)
        {
            // The result starts as BaselineLeft, so any pair that matches no branch, such as (7,
            // 7), returns BaselineLeft.
            AlignmentType align = AlignmentType.BaselineLeft;
            // vAlign 3, 2 and 1 select the top, middle and bottom rows, and hAlign 0, 1 and 2
            // select left, center and right; for example, (2, 1) gives BottomRight.
            if (hAlign == 0 && vAlign == 3)
            {
                align = AlignmentType.TopLeft;
            }
            else if (hAlign == 1 && vAlign == 3)
            {
                align = AlignmentType.TopCenter;
            }
            else if (hAlign == 2 && vAlign == 3)
            {
                align = AlignmentType.TopRight;
            }
            else if (hAlign == 0 && vAlign == 2)
            {
                align = AlignmentType.MiddleLeft;
            }
            else if (hAlign == 1 && vAlign == 2)
            {
                align = AlignmentType.MiddleCenter;
            }
            else if (hAlign == 2 && vAlign == 2)
            {
                align = AlignmentType.MiddleRight;
            }
            else if (hAlign == 0 && vAlign == 1)
            {
                align = AlignmentType.BottomLeft;
            }
            else if (hAlign == 1 && vAlign == 1)
            {
                align = AlignmentType.BottomCenter;
            }
            else if (hAlign == 2 && vAlign == 1)
            {
                align = AlignmentType.BottomRight;
            }
            else if (hAlign == 0 && vAlign == 0)
            {
                align = AlignmentType.BaselineLeft;
            }
            // When vAlign is 0, hAlign 1 to 5 gives BaselineCenter, BaselineRight, Aligned, Middle
            // and Fit; for example, (4, 0) gives Middle.
            if (hAlign == 1 && vAlign == 0)
            {
                align = AlignmentType.BaselineCenter;
            }
            else if (hAlign == 2 && vAlign == 0)
            {
                align = AlignmentType.BaselineRight;
            }
            else if (hAlign == 3 && vAlign == 0)
            {
                align = AlignmentType.Aligned;
            }
            else if (hAlign == 4 && vAlign == 0)
            {
                align = AlignmentType.Middle;
            }
            else if (hAlign == 5 && vAlign == 0)
            {
                align = AlignmentType.Fit;
            }
            // Only the value held in align is returned.
            return align;
        }

        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbText"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "TEXT"; } }

        /// <summary>
        /// 1つ目の配置点
        /// </summary>
        public DxfPoint3D FirstAlignmentPos { get; set; }
        /// <summary>
        /// 2つ目の配置点
        /// </summary>
        public DxfPoint3D SecondAlignmentPos { get; set; }
        /// <summary>
        /// テキスト位置
        /// </summary>
        public DxfPoint3D Pos { get { return FirstAlignmentPos; } }
        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public DxfPoint3D Normal { get; set; }
        /// <summary>
        /// テキスト文字列
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// テキストの高さ
        /// </summary>
        public double Height { get; set; }
        /// <summary>
        /// x方向のスケール係数
        /// </summary>
        public double XScale { get; set; } = 1;
        /// <summary>
        /// 回転角度
        /// </summary>
        public double Angle { get; set; }
        /// <summary>
        /// 文字列
        /// </summary>
        public string Style { get; set; }
        /// <summary>
        /// 水平配置位置
        /// </summary>
        public int HAlign { get; set; }
        /// <summary>
        /// WinForm.Drawingで扱われる配置方法
        /// </summary>
        public StringAlignment Aligment { get { return ConvertToStringAligment(GetAligment(HAlign, VAlign)); } }
        /// <summary>
        /// 垂直配置位置
        /// </summary>
        public int VAlign { get; set; }
        /// <summary>
        /// 段落読み台名ベトの場合のWinForm.Drawingで扱われる配置方法
        /// </summary>
        public StringAlignment LineAligment { get { return ConvertToLineStringAligment(GetAligment(HAlign, VAlign)); } }
        /// <summary>
        /// 生成のフラグ
        /// </summary>
        public CreateFlagType CreateFlag { get; set; }

        /// <summary>
        /// DXFファイルへの出力
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DxfWriter writer)
        {
            // The common attributes are written first, then the position, height, scale, angle and
            // style.
            WriteCommonAttribs(writer);

            // This overload writes FirstAlignmentPos without explicit group codes, so
            // FirstAlignmentPos must be set before Write is called.
            writer.WriteXy(Pos);
            writer.WriteLine(40, Height);
            writer.WriteLine(41, XScale);
            writer.WriteLine(50, Angle);
            writer.WriteLine(7, Style, true);
            // The generation flag is 2 for a mirror in X and 4 for a mirror in Y.
            writer.WriteLine(71, (int)CreateFlag);
            // HAlign and VAlign are written as they are stored; GetAligment uses the same pair to
            // derive the alignment.
            writer.WriteLine(72, HAlign);
            // Any alignment but baseline-left places the text at the second alignment point, which
            // is the position itself unless it was set.
            if (HAlign != 0 || VAlign != 0)
                writer.WriteXy(11, 21, SecondAlignmentPos ?? Pos);
            writer.WriteLine(73, VAlign);
            // The text content is written last.
            writer.WriteLine(1, Content, true);
        }

    }
}
