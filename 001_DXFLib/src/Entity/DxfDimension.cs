namespace DXFLib.Entity
{
    /// <summary>
    /// 寸法線の実装クラス
    /// </summary>
    public class DxfDimension : DxfEntity
    {
        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbDimension"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "DIMENSION"; } }

        /// <summary>
        /// 寸法線のバージョン
        /// </summary>
        public string Ver { get; set; } = "2010";

        /// <summary>
        /// ブロック名
        /// </summary>
        public string BlockName { get; set; }
        /// <summary>
        /// 定義点
        /// </summary>
        public DxfPoint3D DefPos { get; set; } = new DxfPoint3D();
        /// <summary>
        /// 寸法線のタイプ
        /// </summary>
        public DxfDimType DimType { get; set; }
        /// <summary>
        /// 測定値
        /// - system variables DIMLFAC and DIMLUNIT, DIMDEC, DIMDSEP, DIMRND, DIMZIN。
        /// </summary>
        public double DimValue { get; set; }
        /// <summary>
        /// ユーザーが入力した寸法文字列
        /// - ブランク:デフォルト値を表示 
        /// - '<>' :デフォルト値を表示
        /// - <>以外の文字列:デフォルト値の代わりに表示
        ///</summary>
        public string UserInputed { get; set; }

        /// <summary>
        /// DxfEntityへの出力
        /// </summary>
        /// <param name="writer">DXF図形情報のライタ</param>
        public override void Write(DxfWriter writer)
        {
            // The common attributes, including the layer name, are written first, so Layer must be
            // set before Write is called.
            WriteCommonAttribs(writer);

            writer.WriteLine(100, SubClsName, false);
            // The line type, line weight and line type scale are written before the definition
            // point.
            writer.WriteEntityLType(6, this, Layer);
            writer.WriteLine(370, LineWidth);
            writer.WriteLine(48, LTypeScale);
            // The definition point is written as 10/20/30 and the dimension type as an integer
            // under 70.
            writer.WriteXyz(10, 20, 30, DefPos);
            writer.WriteLine(70, (int)DimType);
            writer.WriteLine(42, DimValue);
            // Per the property notes, a blank or "<>" string shows the measured value and any
            // other text replaces it.
            writer.WriteLine(1, UserInputed, false);
        }
    }
}
