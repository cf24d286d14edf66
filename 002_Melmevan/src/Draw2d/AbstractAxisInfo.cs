/*
 * Builds the drawable parts of one chart axis: a line from MinValue to MaxValue, a grid line and a
 * formatted label for each entry in Values, and a title. InitDrawShapeList adds the axis line
 * first and then the labels, and the label pass ends by adding the title. Positions are worked out
 * in chart units by the subclass's MakeAxisPos and MakeTitlePos, then mapped through
 * CoordInfo.ToCanva before shapes are made. Each axis asks the shared CoordInfo for the other axis
 * to find where its grid lines end, so both axes must hang off the same CoordInfo.
 */
using System;
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 坐标轴信息抽象类
    /// </summary>
    public abstract class AbstractAxisInfo
    {
        public LineTextDrawOption DrawOpt { get; set; }
        public LineDrawOption AuxLineDrawOpt { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public CoordInfo CoordInfo { get; protected set; }
        /// <summary>
        /// Multiplier from chart units to canvas units along this axis; CoordInfo.ToCanva and
        /// CoordInfo.CalcCoordTransform read it.
        /// </summary>
        public double Scale { get; set; } = 1;
        public string Name { get; set; } = "untitle";
        public List<double> Values { get; set; } = new List<double>();
        public Func<double, string> Formatter { get; set; } = v => v.ToString();
        /// <summary>
        /// Both offsets are added after conversion, so they are in canvas units.
        /// </summary>
        public virtual Func<PointD> TitleTextOffsetFunc { get; set; } = () => new PointD();
        public virtual Func<PointD> AxisTextOffsetFunc { get; set; } = () => new PointD();
        #region constructor
        protected AbstractAxisInfo(CoordInfo coordInfo)
        {
            CoordInfo = coordInfo;
        }
        #endregion
        public virtual void InitDrawShapeList(PointD crossPos, GeomCalc geomCalc, AbstractDrawShapeList drawList)
        {
            MakeAxisLine(crossPos, geomCalc, drawList);
            MakeAxisText(crossPos, geomCalc, drawList);
        }
        /// <summary>
        /// Chooses the counterpart by reference comparison with CoordInfo.XaxisInfo, so any axis
        /// that is not the X axis gets the X axis back; null without a CoordInfo, and MakeAxisText
        /// uses the result unchecked.
        /// </summary>
        protected virtual AbstractAxisInfo OtherAxisInfo
        {
            get
            {
                if (CoordInfo == null)
                {
                    return null;
                }
                if (this == CoordInfo.XaxisInfo)
                {
                    return CoordInfo.YaxisInfo;
                }
                else
                {
                    return CoordInfo.XaxisInfo;
                }
            }
        }
        protected abstract PointD MakeTitlePos(PointD crossPos);
        protected abstract PointD MakeAxisPos(PointD crossPos, double value);
        protected virtual void MakeAxisText(PointD crossPos, GeomCalc geomCalc, AbstractDrawShapeList drawList)
        {
            PointD offset = AxisTextOffsetFunc();
            // Holds the last label actually added, so each new label is tested against the
            // previous visible one; if labels 2 and 3 both overlap label 1, both are dropped and
            // label 4 is compared with label 1.
            TextDrawShape lastAxisText = null;
            for (int i = 0; i < Values.Count; i++)
            {
                PointD pos = MakeAxisPos(crossPos, Values[i]);
                // The grid line ends where the other axis, using pos as its cross point, places
                // its MaxValue.
                PointD auxPos2 = OtherAxisInfo.MakeAxisPos(pos, OtherAxisInfo.MaxValue);
                PointD canvaTextPos = CoordInfo.ToCanva(pos);
                PointD canvaAuxPos = CoordInfo.ToCanva(auxPos2);
                LineDrawShape auxLineDs = new LineDrawShape(new LineShape(new Line(canvaTextPos, canvaAuxPos), AuxLineDrawOpt));
                drawList.Add(auxLineDs);
                string text = Formatter(Values[i]);
                TextDrawShape textDs = new TextDrawShape(new TextShape(canvaTextPos + offset, text, DrawOpt.TextDrawOption));
                // The grid line for this value is already in the list, so a label dropped for
                // overlap still leaves its grid line.
                if (lastAxisText != null && geomCalc.IsOverlapped(lastAxisText.Bound, textDs.Bound, true))
                {
                    continue;
                }
                drawList.Add(textDs);
                lastAxisText = textDs;
            }
            MakeTitle(crossPos, geomCalc, drawList);
        }
        protected virtual void MakeTitle(PointD crossPos, GeomCalc geomCalc, AbstractDrawShapeList drawList)
        {
            TextDrawShape titleDs = new TextDrawShape(new TextShape(CoordInfo.ToCanva(MakeTitlePos(crossPos)) + TitleTextOffsetFunc(), Name, DrawOpt.TextDrawOption));
            drawList.Add(titleDs);
        }
        protected virtual void MakeAxisLine(PointD crossPos, GeomCalc geomCalc, AbstractDrawShapeList drawList)
        {
            // The axis line spans MinValue to MaxValue, both placed relative to crossPos.
            PointD min = CoordInfo.ToCanva(MakeAxisPos(crossPos, MinValue));
            PointD max = CoordInfo.ToCanva(MakeAxisPos(crossPos, MaxValue));
            LineDrawShape lineDs = new LineDrawShape(new LineShape() { Line = new Line(min, max), DrawOption = DrawOpt.LineDrawOption });
            drawList.Add(lineDs);
        }
    }
}
