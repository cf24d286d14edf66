/*
 * Represents a lightweight 2D polyline and writes it as a DXF LWPOLYLINE entity, while ToString
 * gives a readable form of its vertices. Write emits the common attributes, subclass marker, line
 * settings, a zero thickness, the flag, the elevation and the vertex count, then each vertex under
 * 10 and 20.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DXFLib.Entity
{
    /// <summary>
    /// ２Dポリライン
    /// </summary>
    public class DxfLWPolyline : DxfEntity
    {
        /// <summary>
        /// LWPolyline用のフラグ
        /// </summary>
        public enum FlagType
        {
            /// <summary>
            /// none of the below.
            /// </summary>
            Default = 0,

            /// <summary>
            /// 閉じた形
            /// </summary>
            Closed = 1,

            /// <summary>
            /// 線種パターンの連続生成
            /// </summary>
            PlineGen = 128
        }

        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbPolyline"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "LWPOLYLINE"; } }

        /// <summary>
        /// フラグ
        /// </summary>
        public FlagType Flag { get; set; }
        /// <summary>
        /// 高さ
        /// </summary>
        public double Elevation { get; set; }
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
            WriteCommonAttribs(writer);
            writer.WriteLine(100, SubClsName, false);
            writer.WriteEntityLType(6, this, Layer);
            writer.WriteLine(48, LTypeScale);
            writer.WriteLine(370, LineWidth);
            // Thickness is always written as 0, and there is no property for it.
            writer.WriteLine(39, 0.0);
            writer.WriteLine(70, (int)Flag);
            // Vertices carry Z values but each one goes out under 10 and 20 only, so the height of
            // the whole polyline comes from Elevation under 38.
            writer.WriteLine(38, Elevation);
            // The count under 90 is taken from the list itself, so it matches the vertex lines
            // that follow.
            writer.WriteLine(90, Vertexes.Count);
            foreach (DxfPoint3D point in Vertexes)
            {
                writer.WriteXy(10, 20, point);
            }
        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Vertices are joined with a dash between neighbours, using each point's own ToString:
            // three points give "a-b-c", and an empty list gives an empty string.
            for (int i = 0; i < Vertexes.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append("-");
                }
                sb.Append(Vertexes[i]);
            }
            return sb.ToString();
        }
    }
}
