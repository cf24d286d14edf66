/*
 * Holds one line-chart series: its name, the text style for that name, a marker style derived from
 * that style, and a list of ChartCoord points. The min and max properties scan every point on each
 * read. The int indexer finds a point by exact X match and adds one when setting an X that is
 * missing. ChartCoord is a plain point carrying X and Y plus a text for each, and its ToString
 * prints the texts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 图形序列，作为折线图中的一条轨迹
    /// </summary>
    public class Chart
    {
        /// <summary>
        /// 序列名称
        /// </summary>
        public string Name { get; set; } = "";
        /// <summary>
        /// 文本绘制属性
        /// </summary>
        private TextDrawOption nameDrawOpt;
        /// <summary>
        /// Every set rebuilds the marker option from the new text colour, so marker fill and
        /// outline follow the name colour; the value must not be null, since its Color is read.
        /// </summary>
        public TextDrawOption NameDrawOpt
        {
            get { return nameDrawOpt; }
            set
            {
                nameDrawOpt = value;
                symbleDrawOpt = new SurfaceDrawOption()
                {
                    FillOption = new ColorFillOption(value.Color),
                    LineDrawOption = new LineDrawOption(value.Color, 0, LineStyle.Solid)
                };
            }
        }
        /// <summary>
        /// 轨迹的符号（坐标点）属性
        /// </summary>
        private SurfaceDrawOption symbleDrawOpt;
        /// <summary>
        /// Has no setter; it changes only through NameDrawOpt.
        /// </summary>
        public SurfaceDrawOption SymbleDrawOpt
        {
            get
            {
                return symbleDrawOpt;
            }
        }
        /// <summary>
        /// 坐标序列
        /// </summary>
        public List<ChartCoord> ChartCoords { get; set; }
        /// <summary>
        /// 所有坐标的最大横坐标
        /// </summary>
        public double MaxX
        {
            get
            {
                // Starts at Double.MinValue, so an empty series reports Double.MinValue here, and
                // MinX reports Double.MaxValue; for points with X 1, 4 and 2 this gives 4.
                double rlt = Double.MinValue;
                ChartCoords.ForEach(i => rlt = Math.Max(rlt, i.X));
                return rlt;
            }
        }
        /// <summary>
        /// 所有坐标的最小横坐标
        /// </summary>
        public double MinX
        {
            get
            {
                double rlt = Double.MaxValue;
                ChartCoords.ForEach(i => rlt = Math.Min(rlt, i.X));
                return rlt;
            }
        }
        /// <summary>
        /// 所有坐标的最大纵坐标
        /// </summary>
        public double MaxY
        {
            get
            {
                double rlt = Double.MinValue;
                ChartCoords.ForEach(i => rlt = Math.Max(rlt, i.Y));
                return rlt;
            }
        }
        /// <summary>
        /// 所有坐标的最小纵坐标
        /// </summary>
        public double MinY
        {
            get
            {
                double rlt = Double.MaxValue;
                ChartCoords.ForEach(i => rlt = Math.Min(rlt, i.Y));
                return rlt;
            }
        }
        /// <summary>
        /// 指定月份的坐标，如果未指定则生成默认坐标
        /// </summary>
        public ChartCoord this[int mon]
        {
            get
            {
                // Compares a double X with the int key exactly, and the first match wins.
                ChartCoord rlt = ChartCoords.Find(i => i.X == mon);
                if (rlt != null)
                {
                    return rlt;
                }
                // A missing month yields a new point (mon, 0) that is not added, so changing it
                // leaves the series as it was.
                return new ChartCoord(mon, 0);
            }
            set
            {
                // Replaces the first point whose X equals mon, or else appends; the value's own X
                // is not checked, so setting key 3 to a point with X 5 when no X 3 exists appends
                // a point at 5.
                int idx = ChartCoords.FindIndex(i => i.X == mon);
                if (idx != -1)
                {
                    ChartCoords[idx] = value;
                }
                else
                {
                    ChartCoords.Add(value);
                }
            }
        }
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public Chart()
        {
            ChartCoords = new List<ChartCoord>();
            // Assigned through the property so SymbleDrawOpt is set from construction on.
            NameDrawOpt = new TextDrawOption()
            {
                Color = Color.Black,
                Font = new Font("Arial", 9f, FontStyle.Regular)
            };
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// 坐标
    /// </summary>
    public class ChartCoord
    {
        /// <summary>
        /// 横坐标
        /// </summary>
        public virtual double X { get; set; }
        /// <summary>
        /// 横坐标描述
        /// </summary>
        public virtual string XDescription { get; set; }
        /// <summary>
        /// 纵坐标
        /// </summary>
        public virtual double Y { get; set; }
        /// <summary>
        /// 纵坐标描述
        /// </summary>
        public virtual string YDescription { get; set; }
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public ChartCoord()
        {

        }
        /// <summary>
        /// 构造函数，指定坐标，横坐标描述默认为x，纵坐标描述默认为y
        /// </summary>
        public ChartCoord(double x, double y) : this(x, y, x.ToString(), y.ToString())
        {
        }
        /// <summary>
        /// 构造函数，指定坐标，指定横坐标描述，纵坐标描述为y
        /// </summary>
        public ChartCoord(double x, double y, string xName) : this(x, y, xName, y.ToString())
        {
        }
        /// <summary>
        /// 构造函数，全参构造
        /// </summary>
        public ChartCoord(double x, double y, string xName, string yName)
        {
            // The description texts are stored as given and are what ToString prints, not X and Y.
            this.X = x;
            this.Y = y;
            this.XDescription = xName;
            this.YDescription = yName;
        }

        public override string ToString()
        {
            return "(" + XDescription + "," + YDescription + ")";
        }
    }
}
