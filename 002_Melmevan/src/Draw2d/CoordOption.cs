using System;
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 坐标选项抽象类，作为折线图坐标轴及其刻度的控制器
    /// </summary>
    public abstract class CoordOption
    {
        /// <summary>
        /// 坐标系名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 文本绘制属性
        /// </summary>
        public TextDrawOption TextDrawOpt { get; set; }
        /// <summary>
        /// 线段绘制属性
        /// </summary>
        public LineDrawOption LineDrawOpt { get; set; }
        /// <summary>
        /// 分割数目
        /// </summary>
        public virtual int SplitCount { get; protected set; } = 2;
        /// <summary>
        /// 最小步长
        /// </summary>
        public virtual double MinStep { get; protected set; } = 1;
        /// <summary>
        /// 用于调整最小值的方法，指定则尝试将两端点位置适当做调整
        /// </summary>
        public Func<double, double> MinCoordAdjuster { get; set; } = coord => Math.Min(0, coord);
        /// <summary>
        /// 坐标轴名称是否可视
        /// </summary>
        public bool NameVisible { get; set; } = true;
        /// <summary>
        /// 坐标轴刻度描述格式
        /// </summary>
        public Func<double, string> CoordFormatter { get; set; } = coord => coord.ToString();
        /// <summary>
        /// 两端点坐标位置
        /// </summary>
        public double MinCoord { get; protected set; }
        /// <summary>
        /// 两端点坐标位置
        /// </summary>
        public double MaxCoord { get; protected set; }
        /// <summary>
        /// 中点坐标位置
        /// </summary>
        public double Center { get; protected set; }
        /// <summary>
        /// 步距
        /// </summary>
        public double Step { get; protected set; }
        /// <summary>
        /// 无参构造函数
        /// </summary>
        protected CoordOption() { }
        /// <summary>
        /// 根据指定条件生成坐标
        /// </summary>
        /// <param name="splitCnt">分割段数</param>
        /// <param name="minStep">最小步长</param>
        /// <param name="minCoord">最小横坐标</param>
        /// <param name="maxCoord">最大横坐标</param>
        public virtual void Update(int splitCnt, double minStep, double minCoord, double maxCoord)
        {
            minCoord = MinCoordAdjuster(minCoord);
            // Limits the split count so each step is at least minStep and at least 1. A zero
            // minStep divides by zero.
            int minSplitCnt = (int)Math.Ceiling((maxCoord - minCoord) / minStep);
            SplitCount = Math.Max(1, Math.Min(splitCnt, minSplitCnt));
            MinCoord = Math.Floor(minCoord / minStep) * minStep;
            // Max forces the range to span at least SplitCount steps of minStep.
            MaxCoord = Math.Max(SplitCount, Math.Ceiling(maxCoord / minStep)) * minStep;
            Step = (MaxCoord - MinCoord) / SplitCount;
            // Rounds the step up to a multiple of minStep and snaps the ends to it. Example: 0..7,
            // 3 splits, minStep 1 gives a step of 7/3, rounded to 3, so the ends become 0..9; the
            // split count follows the new ends.
            double newStep = Math.Ceiling(Step / minStep) * minStep;
            if (newStep.CompareTo(Step) != 0)
            {
                Step = newStep;
                MinCoord = Math.Floor(minCoord / Step) * Step;
                MaxCoord = Math.Ceiling(maxCoord / Step) * Step;
                SplitCount = (int)Math.Round((MaxCoord - MinCoord) / Step);
            }
            Center = (MinCoord + MaxCoord) / 2;
        }
        /// <summary>
        /// 生成序列
        /// </summary>
        public virtual List<ChartCoord> GenerateCoords()
        {
            List<ChartCoord> rlt = new List<ChartCoord>();
            for (int i = 0; i <= SplitCount; i++)
            {
                rlt.Add(new ChartCoord());
            }
            return rlt;
        }
    }

    /// <summary>
    /// x轴方向上的坐标选项
    /// </summary>
    public class XCoordOption : CoordOption
    {
        /// <summary>
        /// y位置
        /// </summary>
        public double YLocation { get; set; }
        /// <summary>
        /// 生成序列
        /// </summary>
        public override List<ChartCoord> GenerateCoords()
        {
            List<ChartCoord> rlt = new List<ChartCoord>();
            double currVal = MinCoord;
            // The step is recomputed from the ends and accumulated with +=, so the last value can
            // differ slightly from MaxCoord.
            double step = (MaxCoord - MinCoord) / SplitCount;
            for (int i = 0; i <= SplitCount; i++)
            {
                rlt.Add(new ChartCoord(currVal, YLocation, CoordFormatter(currVal)));
                currVal += step;
            }
            return rlt;
        }

        public override string ToString()
        {
            return string.Format("{0}({1},{2})-({3},{4})", Name, MinCoord, YLocation, MaxCoord, YLocation);
        }
    }

    /// <summary>
    /// y轴方向上的坐标选项
    /// </summary>
    public class YCoordOption : CoordOption
    {
        /// <summary>
        /// x位置
        /// </summary>
        public double XLocation { get; set; }
        /// <summary>
        /// 生成序列
        /// </summary>
        public override List<ChartCoord> GenerateCoords()
        {
            List<ChartCoord> rlt = new List<ChartCoord>();
            double currVal = MinCoord;
            double step = (MaxCoord - MinCoord) / SplitCount;
            for (int i = 0; i <= SplitCount; i++)
            {
                rlt.Add(new ChartCoord(XLocation, currVal, CoordFormatter(currVal)));
                currVal += step;
            }
            return rlt;
        }

        public override string ToString()
        {
            return string.Format("{0}({1},{2})-({3},{4})", Name, XLocation, MinCoord, XLocation, MaxCoord);
        }
    }
}
