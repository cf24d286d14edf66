/*
 * Pairs an X and a Y axis and maps chart values to canvas positions. ToCanva only multiplies by
 * each axis's Scale, while the padding, the y flip and the cross-point shift live in CanvasMatrix,
 * which CalcCoordTransform builds from the control's client size. The constructor creates both
 * axes with this instance, which lets each axis find the other.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 坐标信息
    /// </summary>
    public class CoordInfo
    {
        /// <summary>
        /// x轴
        /// </summary>
        public XaxisInfo XaxisInfo { get; protected set; }
        /// <summary>
        /// y轴
        /// </summary>
        public YaxisInfo YaxisInfo { get; protected set; }
        /// <summary>
        /// 画布矩阵
        /// </summary>
        public Matrix CanvasMatrix { get; protected set; }
        /// <summary>
        /// 图形矩阵
        /// </summary>
        public Matrix InMatrix { get; protected set; }
        /// <summary>
        /// 坐标轴交汇点
        /// </summary>
        public PointD CrossPos { get; set; } = new PointD();

        public CoordInfo()
        {
            XaxisInfo = new XaxisInfo(this);
            YaxisInfo = new YaxisInfo(this);
        }
        public virtual void InitDrawShapeList(PointD crossPos, GeomCalc geomCalc, AbstractDrawShapeList drawList)
        {
            XaxisInfo.InitDrawShapeList(crossPos, geomCalc, drawList);
            YaxisInfo.InitDrawShapeList(crossPos, geomCalc, drawList);
        }
        private void AddTestLine(AbstractDrawShapeList drawList)
        {
            PointD p1 = ToCanva(XaxisInfo.MinValue, YaxisInfo.MinValue);
            PointD p2 = ToCanva(XaxisInfo.MaxValue, YaxisInfo.MaxValue);
            drawList.Add(
                new LineDrawShape(
                    new LineShape(new Line(p1, p2), new LineDrawOption(Color.Red, 2, LineStyle.Dash))));
        }

        /// <summary>
        /// 计算画布坐标转换矩阵 
        /// </summary>
        /// <param name="Canvas">画布</param>
        /// <param name="padding">边距信息</param>
        public virtual void CalcCoordTransform(Control Canvas, Padding padding)
        {
            Rectangle canvasRectangle = Canvas.ClientRectangle;
            // 将画布原点映射到左下角
            CanvasMatrix = new Matrix();
            // Matrix calls prepend by default, so points pass through the later steps first:
            // cross-point shift, then y flip, then this padding move. With cross point (10,0), X
            // scale 2, left padding 50, height 400 and bottom padding 30, ToCanva gives (20,0),
            // which ends at (50,370).
            CanvasMatrix.Translate(padding.Left, canvasRectangle.Height - padding.Bottom);
            CanvasMatrix.Scale(1, -1);
            // The cross point is scaled the same way as ToCanva output, so it lands on the padded
            // lower-left corner.
            float xProp = -(float)(CrossPos.X * XaxisInfo.Scale);
            float yProp = -(float)(CrossPos.Y * YaxisInfo.Scale);
            CanvasMatrix.Translate(xProp, yProp);
        }

        /// <summary>
        /// 自定义坐标点转换为画布坐标点
        /// </summary>
        /// <param name="pt">自定义坐标</param>
        /// <returns>画布坐标</returns>
        public virtual PointD ToCanva(PointD pt)
        {
            return ToCanva(pt.X, pt.Y);
        }

        /// <summary>
        /// 自定义坐标序列转换为画布坐标序列
        /// </summary>
        /// <param name="pts">自定义坐标序列</param>
        public virtual List<PointD> ToCanva(List<PointD> pts)
        {
            List<PointD> rlt = new List<PointD>();
            pts.ForEach(p => rlt.Add(ToCanva(p)));
            return rlt;
        }
        /// <summary>
        /// 自定义坐标点转换为画布坐标点
        /// </summary>
        /// <param name="x">自定义坐标点的横坐标</param>
        /// <param name="y">自定义坐标点的纵坐标</param>
        /// <returns>画布坐标</returns>
        public virtual PointD ToCanva(double x, double y)
        {
            // Example: with X scale 2 and Y scale 0.5, (3,4) becomes (6,2).
            return new PointD(x * XaxisInfo.Scale, y * YaxisInfo.Scale);
        }
    }
}
