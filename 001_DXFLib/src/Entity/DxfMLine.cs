using System;
using System.Collections.Generic;
using System.Linq;

namespace DXFLib.Entity
{
    /// <summary>
    /// マルチライン
    /// </summary>
    public class DxfMLine : DxfEntity
    {
        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbMline"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "MLINE"; } }

        /// <summary>
        /// スケール
        /// </summary>
        public double Scale { get; set; } = 1;
        /// <summary>
        /// 始点
        /// </summary>
        public DxfPoint3D StartPoint { get; set; } = new DxfPoint3D();
        /// <summary>
        /// フラグ
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        /// 頂点
        /// </summary>
        public List<DxfPoint3D> Vertexes { get; set; } = new List<DxfPoint3D>();

        /// <summary>
        /// DxfWriter への出力用
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DxfWriter writer)
        {
            // The common attributes are written first, then the line type, weight, scale, the
            // multiline scale and the flag.
            WriteCommonAttribs(writer);

            writer.WriteLine(100, SubClsName, false);
            writer.WriteEntityLType(6, this, Layer);
            writer.WriteLine(370, LineWidth);
            writer.WriteLine(48, LTypeScale);
            writer.WriteLine(40, Scale);
            writer.WriteLine(71, Flag);
            // The vertex count is written before any point, and the first point always follows it.
            writer.WriteLine(72, Vertexes.Count);
            // With no vertices, an origin point is written in its place so the first point record
            // is still present.
            if (Vertexes.Count == 0)
            {
                writer.WriteXyz(10, 20, 30, new DxfPoint3D());
            }
            else
            {
                // This overload writes the first vertex as the start point (10/20/30), and every
                // vertex, the first included, goes under 11/21/31.
                writer.WriteXyz(Vertexes[0]);
            }

            for (int i = 0; i < Vertexes.Count; i++)
            {
                writer.WriteXyz(11, 21, 31, Vertexes[i]);
            }
        }
    }
}
