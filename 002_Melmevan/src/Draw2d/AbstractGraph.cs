/*
 * Base for a chart drawn on a WinForms control: it holds the canvas, GeomCalc, padding and
 * CoordInfo, builds the shape list and paints it. InitDrawList creates a fresh list and stops
 * there if ExistValidData is false. Otherwise it has CoordInfo compute its canvas matrix and add
 * both axes' shapes. Draw paints whatever the last InitDrawList produced, so InitDrawList must run
 * before Draw. CoordInfo must be set, by InitCoordInfo in subclasses, before InitDrawList, since
 * it is used there without a check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Melmevan.Draw2d
{
    public abstract class AbstractGraph
    {
        #region member
        /// <summary>
        /// 画布
        /// </summary>
        protected Control _canvas;
        /// <summary>
        /// 几何算子
        /// </summary>
        protected GeomCalc _geomCalc;
        /// <summary>
        /// 要绘制列表
        /// </summary>
        protected AbstractDrawShapeList _drawList = null;
        #endregion

        #region constructor
        /// <summary>
        /// Padding defaults to 50 left, 30 top, 30 right and 30 bottom, in pixels.
        /// </summary>
        protected AbstractGraph(Control canvas, GeomCalc geomCalc, int left = 50, int top = 30, int right = 30, int bottom = 30)
        {
            _canvas = canvas;
            _geomCalc = geomCalc;
            Padding = new Padding(left, top, right, bottom);
        }
        #endregion

        #region property
        /// <summary>
        /// 边距
        /// </summary>
        public Padding Padding { get; set; }
        /// <summary>
        /// 坐标系统
        /// </summary>
        public CoordInfo CoordInfo { get; protected set; }
        #endregion

        #region virtual method
        /// <summary>
        /// 计算画布大小（按照指定固定比例）
        /// </summary>
        /// <param name="fixScaleX">x方向固定比例</param>
        /// <param name="fixScaleY">y方向固定比例</param>
        /// <returns>画布大小</returns>
        public virtual Size CalcFixScaleCanvasSize(float fixScaleX, float fixScaleY)
        {
            // Subclass ranges are two-element arrays of the form [min, max].
            double[] xValueRange = GetXValueRange();
            // Example: an x range of 0 to 100 with fixScaleX 0.5 gives 200; with default padding
            // Padding.Size.Width adds 80, for a width of 280. The int cast drops any fraction.
            double xValue = (xValueRange[1] - xValueRange[0]) / fixScaleX;
            double[] yValueRange = GetYValueRange();
            double yValue = (yValueRange[1] - yValueRange[0]) / fixScaleY;
            return new Size((int)xValue + Padding.Size.Width, (int)yValue + Padding.Size.Height);
        }
        public virtual Brush BackgroundBrush
        {
            get { return Brushes.White; }
        }
        /// <summary>
        /// 初始化要绘制内容
        /// </summary>
        public virtual void InitDrawList()
        {
            // A new list is made on every call, so old shapes disappear even when there is no
            // valid data.
            _drawList = new AbstractDrawShapeList(_geomCalc);
            if (!ExistValidData())
            {
                return;
            }
            CoordInfo.CalcCoordTransform(_canvas, this.Padding);
            CoordInfo.InitDrawShapeList(CoordInfo.CrossPos, _geomCalc, _drawList);
        }
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g">画笔</param>
        public virtual void Draw(Graphics g)
        {
            _drawList.ForEach(shape => shape.DrawInClip(g, null, 1, _geomCalc));
        }
        /// <summary>
        /// 是否存在有效数据
        /// </summary>
        public virtual bool ExistValidData()
        {
            return true;
        }
        #endregion

        #region interface abstract methods
        /// <summary>
        /// 获取x轴值范围
        /// </summary>
        public abstract double[] GetXValueRange();
        /// <summary>
        /// 获取y轴值范围
        /// </summary>
        public abstract double[] GetYValueRange();
        /// <summary>
        /// 初始话坐标信息
        /// </summary>
        public abstract void InitCoordInfo();
        #endregion

        #region protected method
        /// <summary>
        /// 生成step倍数中间均匀的数
        /// </summary>
        protected static List<double> MakeValues(double step, double minVal, double maxVal)
        {
            // With an infinite end the stepping loop could not finish, so only the two ends are
            // returned.
            if (Double.IsInfinity(minVal) || Double.IsInfinity(maxVal))
            {
                return new List<double>() { minVal, maxVal };
            }
            List<double> valuesList = new List<double>();
            // Example: step 2 over 1 to 6 yields 1, 3 and 5, and 6 is then appended below. minVal
            // must not exceed maxVal: the loop would add nothing and Last would throw.
            for (double val = minVal; val.CompareTo(maxVal) <= 0; val += step)
            {
                if (val.CompareTo(minVal) >= 0)
                {
                    valuesList.Add(val);
                }
            }
            // Appends maxVal when the steps do not land exactly on it.
            if (valuesList.Last().CompareTo(maxVal) < 0)
            {
                valuesList.Add(maxVal);
            }
            return valuesList;
        }
        #endregion
    }
}
