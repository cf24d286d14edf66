/*
 * Writes a circular arc as a DXF ARC entity. Write emits the shared entity attributes through the
 * base class, then the circle-level data under an AcDbCircle marker, and finally the angles under
 * an AcDbArc marker.
 */
namespace DXFLib.Entity
{
    /// <summary>
    /// 円弧図形
    /// </summary>
    public class DxfArc : DxfEntity
    {
        /// <summary>
        /// 円図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public string CircleSubClsName { get { return "AcDbCircle"; } }
        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbArc"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "ARC"; } }

        /// <summary>
        /// 中心位置
        /// </summary>
        public DxfPoint3D Center { get; set; } = new DxfPoint3D();
        /// <summary>
        /// 半径
        /// </summary>
        public double Radius { get; set; }
        /// <summary>
        /// 開始角度
        /// </summary>
        public double StartAngle { get; set; }
        /// <summary>
        /// 終了角度
        /// </summary>
        public double EndAngle { get; set; }

        /// <summary>
        /// DxfWriter への出力用
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DxfWriter writer)
        {
            // Emits the entity type, layer and colour codes first, and everything below follows
            // them.
            WriteCommonAttribs(writer);
            
            // Centre and radius belong to the circle subclass, so its marker has to come before
            // them, and the arc marker comes only after the radius.
            writer.WriteLine(100, CircleSubClsName, false);
            writer.WriteEntityLType(6, this, Layer);
            writer.WriteLine(370, LineWidth);
            writer.WriteLine(48, LTypeScale);
            writer.WriteXyz(10, 20, 30, Center);
            writer.WriteLine(40, Radius);
            writer.WriteLine(100, SubClsName, false);
            // Angles are written as stored, with no conversion: group 50 is the start and 51 the
            // end.
            writer.WriteLine(50, StartAngle);
            writer.WriteLine(51, EndAngle);
        }
    }
}
