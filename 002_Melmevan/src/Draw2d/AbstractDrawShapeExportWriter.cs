/*
 * Holds the transform matrix, scale and GeomCalc that an exporter works with, and gives Transform
 * overloads for points, point lists and several shape types. Each overload returns its input
 * unchanged when Matrix is null. Otherwise it builds a copy, either a new PointD or a Clone,
 * transforms the copy, and leaves the caller's object as it was. Subclasses may override any
 * overload.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 绘图形状导出writer抽象类
    /// </summary>
    public class AbstractDrawShapeExportWriter
    {
        /// <summary>
        /// 标尺
        /// </summary>
        public GeomCalc GeomCalc { get; protected set; }
        /// <summary>
        /// 转换矩阵
        /// </summary>
        public Matrix Matrix { get; set; }
        /// <summary>
        /// 比例因子
        /// </summary>
        public double Scale { get; set; } = 1.0;

        /// <summary>
        /// 以下为坐标点转换，处理场景为仅变换矩阵时，相关点、弧在转换后底图仍相同的缺陷（具体体现为多段线转换时）
        /// </summary>
        #region transform
        public virtual PointD Transform(PointD shape)
        {
            // A null Matrix acts as identity, and the same instance comes back, so callers cannot
            // count on getting a fresh object.
            if (Matrix == null)
            {
                return shape;
            }
            // Copies before transforming so the source point keeps its coordinates.
            PointD pts = new PointD(shape);
            pts.Transform(Matrix);
            return pts;
        }
        public virtual List<PointD> Transform(List<PointD> pts)
        {
            if (Matrix == null)
            {
                // The same list is returned here, not a copy.
                return pts;
            }
            // Builds a new list of new points; the input list and its points are not touched.
            List<PointD> rlt = new List<PointD>();
            pts.ForEach(p =>
            {
                PointD newP = new PointD(p);
                newP.Transform(Matrix);
                rlt.Add(newP);
            });
            return rlt;
        }
        public virtual Polygon Transform(Polygon shape)
        {
            if (Matrix == null)
            {
                return shape;
            }
            // Clones first, so only the copy is moved by the matrix.
            Polygon ply = shape.Clone() as Polygon;
            ply.Transform(Matrix);
            return ply;
        }
        public virtual RectangleD Transform(RectangleD shape)
        {
            if (Matrix == null)
            {
                return shape;
            }
            RectangleD rect = shape.Clone() as RectangleD;
            rect.Transform(Matrix);
            return rect;
        }
        public virtual Arc Transform(Arc shape)
        {
            if (Matrix == null)
            {
                return shape;
            }
            Arc newShape = shape.Clone() as Arc;
            newShape.Transform(Matrix);
            return newShape;
        }
        public virtual ArcShape Transform(ArcShape shape)
        {
            if (Matrix == null)
            {
                return shape;
            }
            ArcShape newShape = shape.Clone() as ArcShape;
            newShape.Transform(Matrix);
            return newShape;
        }
        public virtual CircleShape Transform(CircleShape shape)
        {
            if (Matrix == null)
            {
                return shape;
            }
            CircleShape newShape = shape.Clone() as CircleShape;
            newShape.Transform(Matrix);
            return newShape;
        }
        public virtual PolygonSurface Transform(PolygonSurface shape)
        {
            if (Matrix == null)
            {
                return shape;
            }
            PolygonSurface newShape = shape.Clone() as PolygonSurface;
            newShape.Transform(Matrix);
            return newShape;
        }
        #endregion
    }
}
