namespace DXFLib.Entity
{
    /// <summary>
    /// ライン図形
    /// </summary>
    public class DxfLine : DxfEntity
    {
        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbLine"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "LINE"; } }

        /// <summary>
        /// 始点
        /// </summary>
        public DxfPoint3D P1 { get; set; } = new DxfPoint3D();
        /// <summary>
        /// 終点
        /// </summary>
        public DxfPoint3D P2 { get; set; } = new DxfPoint3D();

        /// <summary>
        /// DxfWriter への出力用
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DxfWriter writer)
        {
            // The common attributes are written first, then the line type, the width records and
            // the scale.
            WriteCommonAttribs(writer);

            writer.WriteLine(100, SubClsName, false);
            writer.WriteEntityLType(6, this, Layer);
            writer.WriteLine(370, LineWidth);
            writer.WriteLine(39, 0.0);
            writer.WriteLine(48, LTypeScale);
            // The start point goes under 10/20/30 and the end point under 11/21/31.
            writer.WriteXyz(10, 20, 30, P1);
            writer.WriteXyz(11, 21, 31, P2);
        }

        /// <summary>
        /// 文字列化
        /// - test 用 put off
        /// </summary>
        /// <returns>テスト用にP1,P2を（）で囲んで示す</returns>
        public override string ToString()
        {
            // For example, with P1 = A and P2 = B the text is "(A,B)".
            return string.Format("({0},{1})", P1, P2);
        }
    }
}
