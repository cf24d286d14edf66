using System.Drawing;

namespace DXFLib.Entity
{
    /// <summary>
    /// 改行付きテキスト
    /// </summary>
    public class DxfMText : DxfEntity
    {
        /// <summary>
        /// 挿入点のタイプ
        /// </summary>
        public enum AttachPointType
        {
            /// <summary>
            /// 左縦上
            /// </summary>
            LeftTop = 1,
            /// <summary>
            /// 中央水平上
            /// </summary>
            TopCenter = 2,
            /// <summary>
            /// 右縦上
            /// </summary>
            RightTop = 3,
            /// <summary>
            /// 左縦中央
            /// </summary>
            LeftCenter = 4,

            /// <summary>
            /// 中央
            /// </summary>
            Center = 5,
            /// <summary>
            /// 右縦中央
            /// </summary>
            RightCenter = 6,
            /// <summary>
            /// 左縦下
            /// </summary>
            LeftBottom = 7,
            /// <summary>
            /// 中央水平下
            /// </summary>
            CenterBottom = 8,
            /// <summary>
            /// 右縦下
            /// </summary>
            RightBottom = 9
        }
        /// <summary>
        /// 背景塗りつぶしのタイプ
        /// </summary>
        public enum BgFlagType
        {
            /// <summary>
            /// 背景塗りつぶしなし
            /// </summary>
            Off = 0,
            /// <summary>
            /// Background fill with drawing background color
            /// </summary>
            ByColor = 1,
            /// <summary>
            /// Background fill with drawing background or window background color. Can be used to fill the whole line to the end of the window.
            /// </summary>
            ByWindow = 2
        }


        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbMText"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "MTEXT"; } }

        /// <summary>
        /// 挿入点
        /// </summary>
        public DxfPoint3D Pos { get; set; } = new DxfPoint3D();
        /// <summary>
        /// 法線
        /// </summary>
        public DxfPoint3D Normal { get; set; } = new DxfPoint3D(0, 0, 1);
        /// <summary>
        /// テキストの高さ
        /// </summary>
        public double Height { get; set; } 
        /// <summary>
        /// 参照矩形幅
        /// </summary>
        public double RefRectWidth { get; set; }
        /// <summary>
        /// 段落間の間隔
        /// </summary>
        public double LineSpacingFactor { get; set; }
        /// <summary>
        /// 挿入点のタイプ
        /// </summary>
        public AttachPointType AttachPoint { get; set; }
        /// <summary>
        /// テキスト文字列の前半部
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 前半部に続く残りのテキスト。読み込みでは、GroupCode 3の一連のチャンクが前半部に、その後のGroupCode 1がここに入る。
        /// </summary>
        public string SubContent { get; set; }
        /// <summary>
        /// 前半部と補助テキストを連結した全文字列
        /// </summary>
        public string FullContent { get { if (string.IsNullOrEmpty(SubContent)) return Content; else return Content + SubContent; } }
        /// <summary>
        /// TEXTのStyle
        /// </summary>
        public string Style { get; set; }
        /// <summary>
        /// 回転角度（TEXTでは"Angle"）
        /// </summary>
        public double Angle { get; set; }
        /// <summary>
        /// 背景塗りつぶしフラグ
        /// </summary>
        public BgFlagType BgFlag { get; set; }
        /// <summary>
        /// バックグラウンドフィルを使う場合の色
        /// </summary>
        public int BgColorIndex { get; set; }
        /// <summary>
        /// バックグラウンドの透明度
        /// - 値0x02000000 - 0x020000FF
        /// </summary>
        public int Transparency { get; set; }

        /// <summary>
        /// 垂直方向の寄せ揃え
        /// </summary>
        public System.Drawing.StringAlignment Aligment
        {
            // The vertical alignment follows the row of the attachment point: a top row gives Far,
            // a middle row gives Center, and a bottom row gives Near.
            get
            {
                switch (AttachPoint)
                {
                    case AttachPointType.LeftTop:
                    case AttachPointType.TopCenter:
                    case AttachPointType.RightTop:
                        return StringAlignment.Far;
                    case AttachPointType.LeftCenter:
                    case AttachPointType.Center:
                    case AttachPointType.RightCenter:
                        return StringAlignment.Center;
                    // The bottom row, and any value outside 1 to 9, falls through to Near.
                    default:
                        return StringAlignment.Near;
                }
            }
        }

        /// <summary>
        /// 段落の水平方向寄せ揃え
        /// </summary>
        public System.Drawing.StringAlignment LineAligment
        {
            // The horizontal alignment follows the column of the attachment point: a center column
            // gives Center, a right column gives Far, and a left column gives Near.
            get
            {
                switch (AttachPoint)
                {
                    case AttachPointType.TopCenter:
                    case AttachPointType.Center:
                    case AttachPointType.CenterBottom:
                        return StringAlignment.Center;
                    case AttachPointType.RightTop:
                    case AttachPointType.RightCenter:
                    case AttachPointType.RightBottom:
                        return StringAlignment.Far;
                    // The left column, and any value outside 1 to 9, falls through to Near.
                    default:
                        return StringAlignment.Near;
                }
            }
        }

        /// <summary>
        /// DXFファイルへの出力
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DxfWriter writer)
        {
            // The common attributes are written first, then the insertion point, normal, height,
            // width, spacing, angle and attachment point.
            WriteCommonAttribs(writer);
            writer.WriteLine(100, SubClsName, false);
            // This overload writes the insertion point without explicit group codes, while the
            // normal gets 210/220 and only its X and Y are written.
            writer.WriteXy(Pos);
            writer.WriteXy(210, 220, Normal);
            writer.WriteLine(40, Height);
            writer.WriteLine(41, RefRectWidth);
            writer.WriteLine(44, LineSpacingFactor);
            writer.WriteLine(50, Angle);
            writer.WriteLine(71, (int)AttachPoint);
            // Group 72 is always written as the fixed short value 5, whatever the other settings
            // are.
            writer.WriteLine(72, (short)5);
            writer.WriteLine(7, Style, true);
            // The text chunks must come after the style and before the background color and
            // transparency.
            WriteText(writer);
            writer.WriteLine(63, BgColorIndex);
            writer.WriteLine(441, Transparency);
        }

        /// <summary>
        /// ファイルへのContentの出力
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        protected virtual void WriteText(DxfWriter writer)
        {
            // FullContent appends SubContent only when it is non-empty; a null Content with an
            // empty SubContent gives null, and the Length call would then throw.
            string s = FullContent;
            // The text is split into 250-character chunks written as group 3, and the remainder
            // goes in group 1, which is written last.
            while (s.Length > 250)
            {
                // For example, a 600-character text gives two group 3 chunks of 250 characters and
                // a group 1 remainder of 100.
                string sub = s.Substring(0, 250);
                writer.WriteLine(3, sub, true);
                s = s.Substring(250);
            }
            // A text of exactly 250 characters, or fewer, produces no group 3 chunk at all.
            writer.WriteLine(1, s, false);
        }

    }
}
