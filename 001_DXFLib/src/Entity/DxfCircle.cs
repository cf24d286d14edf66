/*
 * Writes a full circle as a DXF CIRCLE entity: the base class writes type, layer and colour, then
 * Write adds the AcDbCircle marker, line type, line weight, line-type scale, centre and radius.
 */
namespace DXFLib.Entity
{
    /// <summary>
    /// 円図形
    /// </summary>
    public class DxfCircle : DxfEntity
    {
        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbCircle"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "CIRCLE"; } }

        /// <summary>
        /// 中心位置
        /// </summary>
        public DxfPoint3D Center { get; set; } = new DxfPoint3D();
        /// <summary>
        /// 半径
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// DxfWriter への出力用
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DxfWriter writer)
        {
            WriteCommonAttribs(writer);
            
            writer.WriteLine(100, SubClsName, false);
            writer.WriteEntityLType(6, this, Layer);
            writer.WriteLine(370, LineWidth);
            writer.WriteLine(48, LTypeScale);
            // The centre goes out as X, Y and Z under groups 10, 20 and 30, followed by the radius
            // under 40.
            writer.WriteXyz(10, 20, 30, Center);
            writer.WriteLine(40, Radius);
        }
    }
}
