namespace DXFLib.Entity
{
    /// <summary>
    /// ２Dソリッド
    /// 2-D SOLID図形はFILLOFF変数（SOLIDFILLを参照）に従って、ソリッドフィルされた三角形または四辺形になる。
    /// </summary>
    public class DxfSolid2D : DxfEntity
    {
        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbTrace"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "SOLID"; } }

        /// <summary>
        /// 1番目のヴェルテックス８２）。x and y値は標準単位。
        /// </summary>
        public DxfPoint2D P0 { get; set; } = new DxfPoint2D();
        /// <summary>
        /// ２番目のポイント
        /// </summary>
        public DxfPoint2D P1 { get; set; } = new DxfPoint2D();
        /// <summary>
        /// ３番目のポイント
        /// </summary>
        public DxfPoint2D P2 { get; set; } = new DxfPoint2D();
        /// <summary>
        /// ４番目のポイント
        /// </summary>
        public DxfPoint2D P3 { get; set; } = new DxfPoint2D();

        /// <summary>
        /// DXFファイルへの出力
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DxfWriter writer)
        {
            // The common attributes are written first, then the subclass marker and the four
            // vertices.
            WriteCommonAttribs(writer);
            writer.WriteLine(100, SubClsName, false);
            // The corners go under 10 to 13 with matching 20 to 23 Y codes; for a triangle, P3 can
            // be set equal to P2.
            writer.WriteXy(10, 20, P0);
            writer.WriteXy(11, 21, P1);
            writer.WriteXy(12, 22, P2);
            writer.WriteXy(13, 23, P3);
        }
    }
}
