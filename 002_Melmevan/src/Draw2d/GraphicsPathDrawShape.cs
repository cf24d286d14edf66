/*
 * Wraps a System.Drawing GraphicsPath as a drawable surface shape. The bound comes from the path's
 * own GetBounds, and drawing fills and/or frames the path only when that bound overlaps the clip.
 * The base is given false for the two flags that LineDrawShape uses as selectable and snappable.
 * Hit and snap queries here are inert: IntersectWith is always false, the distance is always 0,
 * and no vertexes or snap geometry are reported. DXF and SFC export write nothing. Transform
 * changes the path in place, so Clone gives the copy its own path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DXFLib.Table;
namespace Melmevan.Draw2d
{
    public class GraphicsPathDrawShape : AbstractSurfaceDrawShape 
    {
        #region properties
        public System.Drawing.Drawing2D.GraphicsPath Shape { get; set; }
        public SurfaceDrawOption DrawOption { get; set; }
        #endregion

        #region constructor
        public GraphicsPathDrawShape(object owner, System.Drawing.Drawing2D.GraphicsPath shape, SurfaceDrawOption drawOption)
            : this(owner, shape, drawOption, 0)
        { }

        /// <param name="selPriority">0为最低</param>
        public GraphicsPathDrawShape(object owner, System.Drawing.Drawing2D.GraphicsPath shape, SurfaceDrawOption drawOption, int selPriority)
            : base(owner, false, false) 
        {
            Shape = shape;
            DrawOption = drawOption;
            SelPriority = selPriority;
        }
        #endregion

        #region implement abstract method
        public override bool ScaleToBePoint(float scale)
        {
            // True only when both bound dimensions, multiplied by the scale, are at most 2. For
            // example, a 10 x 3 bound at scale 0.5 becomes 5 x 1.5, and the width of 5 makes the
            // result false.
            return (Bound.Height * scale).CompareTo(2d) <= 0
                && (Bound.Width * scale).CompareTo(2d) <= 0;
        }

        public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            if (IsOverlap(clip, geomCalc))
            {
                // The fill is painted before the frame, so the outline stays visible on top of it.
                if (FillEnabled)
                {
                    FillPath(g, Shape, DrawOption, scale);
                }

                if (FrameEnabled)
                {
                    DrawPath(g, Shape, DrawOption.LineDrawOption, scale);
                }
            }
        }

        public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
           return false;
        }

        /// <summary>
        /// Tests containment in both directions, so the result is true only when one rectangle lies
        /// inside the other; bounds that merely cross give false.
        /// </summary>
        public override bool IsOverlappedWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            if (geomCalc.IsContainedBy(rect, Bound, onLine))
            {
                return true;
            }

            if (geomCalc.IsContainedBy(Bound, rect, onLine))
            {
                return true;
            }

            return false;
        }

        public override void GetSpecialSnapplePoints(List<PointD> points)
        { }

        public override void GetSnappleLines(List<Line> lines)
        { }

        public override void GetSnappleArcs(List<Arc> arcs)
        { }

        public override double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            return 0;
        }

        public override List<PointD> GetVertexes()
        {
            return new List<PointD>();
        }

        public override void Transform(System.Drawing.Drawing2D.Matrix matrix)
        {
            Shape.Transform(matrix);
        }
        
        public override object Clone()
        {
            // MemberwiseClone leaves DrawOption shared with the original. Only the path is cloned,
            // because Transform mutates it in place.
            GraphicsPathDrawShape rlt = (GraphicsPathDrawShape)this.MemberwiseClone();
            rlt.Shape = (System.Drawing.Drawing2D.GraphicsPath)this.Shape.Clone();
            return rlt;
        }
        
        protected override RectangleD CalcBound()
        {
            return RectangleD.From(Shape.GetBounds());
        }

        public override void SaveDrawInfo(DrawInfoStatistics statistics)
        {
            base.SaveDrawInfo(statistics);
            // Runs after the base recording and adds the fill/line option this shape paints with.
            statistics.SavePaintInfo(this, DrawOption);
        }

        public override void ToDxf(DxfWriterInfo writerInfo, DxfLayer dxfLayer)
        { }

        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode)
        { }
        #endregion
    }
}
