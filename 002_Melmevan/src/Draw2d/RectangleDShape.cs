/*
 * Defines a rectangle shape with a surface draw style, and a drawable wrapper around it.
 * RectangleDShape ties its style to the shared draw-option dictionary the same way the polygon
 * shapes do, and changes its rectangle in place when transformed or scaled. RectangleDDrawShape
 * reads the rectangle and style from RectShape for drawing, hit tests, snapping, distance and
 * DXF/SFC export. Its constructors chain like PolygonDrawShape's, with the owner defaulting to the
 * shape.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 矩形
    /// </summary>
    [System.Serializable]
    public class RectangleDShape : AbstractShape
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public RectangleDShape() : this(null, null) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RectangleDShape(RectangleD Rect, SurfaceDrawOption drawOption)
        {
            this.Rect = Rect;
            DrawOption = drawOption;
        }

        #region 属性

        /// <summary>
        /// 矩形
        /// </summary>
        [XmlElement("Rect")]
        public RectangleD Rect { get; set; }
        /// <summary>
        /// 绘制信息
        /// </summary>
        [XmlElement("DrawOption")]
        public virtual SurfaceDrawOption DrawOption
        {
            get { return _drawOption; }
            set
            {
                long id = 0L;
                // A dictionary may swap in an equivalent shared option and supply its id. With no
                // dictionary the value is stored as given and the id is 0.
                _drawOption = DrawOptionDict?.GetSurfaceDrawOption(value, out id) ?? value;
                DrawOptionId= id;
            }
        }

        SurfaceDrawOption _drawOption;
        #endregion

        #region 方法
        /// <summary>
        /// 变换
        /// </summary>
        public override IMememto TransformUndoable(Matrix matrix)
        {
            // Taken before Transform, so the memento keeps the rectangle as it was before the
            // change.
            EditedMememto rlt = MememtoUtil.TakeShot(Rect, "", true);

            Transform(matrix);
            return rlt;
        }

        /// <summary>
        /// 深拷贝
        /// </summary>
        public override object Clone()
        {
            RectangleDShape rlt = (RectangleDShape)MemberwiseClone();
            rlt.Rect = (RectangleD)Rect.Clone();
            // Going through the setter lets the copied dictionary replace the cloned option with a
            // shared one.
            rlt.DrawOption = (SurfaceDrawOption)DrawOption.Clone();
            return rlt;
        }

        public override void Transform(Matrix matrix)
        {
            GeomCalc.Transform(matrix, Rect);
        }

        public override void Scale(double scale)
        {
            Rect.Scale(scale);
        }

        public override void SyncSameDrawOptionFromDict()
        {
            // Requires DrawOptionDict to be set. It replaces the current option with the
            // dictionary's match and records its id.
            _drawOption = this.DrawOptionDict.GetSurfaceDrawOption(_drawOption, out long id);
            DrawOptionId = id;
        }

        public override void InitDrawOptionById()
        {
            // Looks the option up by the stored DrawOptionId.
            _drawOption = this.DrawOptionDict.GetSurfaceDrawOption(DrawOptionId);
        }
        #endregion
    }

    /// <summary>
    /// 附带所属和绘制信息的矩形-可视
    /// </summary>
    public class RectangleDDrawShape : AbstractSurfaceDrawShape
    {
        public RectangleDShape RectShape { get; set; }
        /// <summary>
        /// Shortcut to the wrapped rectangle; it reflects any later change to RectShape.
        /// </summary>
        public RectangleD Rect { get { return RectShape.Rect; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RectangleDDrawShape(RectangleDShape shape) : this(shape, shape) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public RectangleDDrawShape(object owner, RectangleDShape shape) : this(owner, shape, true, true) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public RectangleDDrawShape(RectangleDShape shape, bool selectable, bool snappable) : this(shape, shape, selectable, snappable) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public RectangleDDrawShape(object owner, RectangleDShape shape, bool selectable, bool snappable) : this(owner, shape, selectable, snappable, 0) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public RectangleDDrawShape(object owner, RectangleDShape shape, bool selectable, bool snappable, int selPriority) : base(owner, selectable, snappable)
        {
            RectShape = shape;
            SelPriority = selPriority;
        }

        public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            if (!IsOverlap(clip, geomCalc))
            {
                return;
            }

            // Fills only when both FillEnabled and the option's Fill flag are on, then strokes the
            // outline on top.
            if (FillEnabled && RectShape.DrawOption.Fill)
            {
                FillRect(g, RectShape.Rect, RectShape.DrawOption, scale);
            }
            if (FrameEnabled)
            {
                DrawRect(g, RectShape.Rect, RectShape.DrawOption.LineDrawOption, scale);
            }
        }

        /// <summary>
        /// Intersection and overlap are answered by the same rectangle overlap test, always with
        /// true as the last argument; onLine is not passed on.
        /// </summary>
        public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IsOverlapped(rect, RectShape.Rect, true);
        }

        public override bool IsOverlappedWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IsOverlapped(rect, RectShape.Rect, true);
        }

        public override void GetSpecialSnapplePoints(List<PointD> points)
        {
            // Corners go in the order left-bottom, left-top, right-top, right-bottom, matching
            // GetVertexes.
            points.Add(new PointD(Rect.Left, Rect.Bottom));
            points.Add(new PointD(Rect.Left, Rect.Top));
            points.Add(new PointD(Rect.Right, Rect.Top));
            points.Add(new PointD(Rect.Right, Rect.Bottom));

        }

        public override void GetSnappleLines(List<Line> lines)
        {
            // Adds the four edges in the order left, top, right, bottom.
            lines.Add(Rect.LeftEdge);
            lines.Add(Rect.TopEdge);
            lines.Add(Rect.RightEdge);
            lines.Add(Rect.BottomEdge);
        }

        public override void GetSnappleArcs(List<Arc> arcs)
        {
        }

        public override double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            // Takes the smallest distance to any edge with no inside test, so a point inside gets
            // the distance to the nearest side. For example, with Left 0, Right 10, Bottom 0, Top
            // 10 and point (3,5), the edge distances are 3, 5, 7 and 5, giving 3.
            return System.Linq.Enumerable.Min(Rect.Edges, e => geomCalc.CalcDistanceToLine(e, p));
        }

        public override System.Collections.Generic.List<PointD> GetVertexes()
        {
            System.Collections.Generic.List<PointD> rlt = new System.Collections.Generic.List<PointD>();
            RectangleD rect = RectShape.Rect;

            rlt.Add(new PointD(rect.Left, rect.Bottom));
            rlt.Add(new PointD(rect.Left, rect.Top));
            rlt.Add(new PointD(rect.Right, rect.Top));
            rlt.Add(new PointD(rect.Right, rect.Bottom));
            return rlt;
        }

        public override void Transform(Matrix matrix)
        {
            RectShape.Transform(matrix);
        }

        public override object Clone()
        {
            // Deep-copies RectShape so transforming the clone leaves the original rectangle
            // unchanged.
            RectangleDDrawShape rlt = (RectangleDDrawShape)MemberwiseClone();
            rlt.RectShape = (RectangleDShape)RectShape.Clone();
            return rlt;
        }
        protected override RectangleD CalcBound()
        {
            // Null when there is no wrapped shape.
            return RectShape?.Rect;
        }
        /// <summary>
        /// 保存绘图相关信息
        /// </summary>
        public override void SaveDrawInfo(DrawInfoStatistics statistics)
        {
            // Base information is recorded before this shape's paint style.
            base.SaveDrawInfo(statistics);
            statistics.SavePaintInfo(this, RectShape.DrawOption);
        }

        public override void ToDxf(DxfWriterInfo writerInfo, DXFLib.Table.DxfLayer dxfLayer)
        {
            // Only the outline is exported, whatever FillEnabled or the fill flag is set to.
            ToDxfLine(writerInfo, dxfLayer, RectShape.Rect.GetVertexes(false), RectShape.DrawOption.LineDrawOption, true);
        }

        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode)
        {
            ToSfcPolyLine(writerInfo, layerCode, RectShape.Rect.GetVertexes(false), RectShape.DrawOption.LineDrawOption, true);
        }

        public override int ToSfcCurveOrgFeatures(SfcWriterInfo writerInfo, int layerCode)
        {
            // Returns 0 without writing unless both FillEnabled and the option's Fill flag are on.
            // Otherwise it writes the outline and the curve-org features and returns 1.
            if (!FillEnabled || !RectShape.DrawOption.Fill)
            {
                return 0;
            }
            ToSfcPolyLine(writerInfo, layerCode, RectShape.Rect.GetVertexes(false), RectShape.DrawOption.LineDrawOption, true);
            ToSfcCurveOrgFeatures(writerInfo, layerCode, RectShape.DrawOption.LineDrawOption);
            return 1;
        }
    }
}
