/*
 * Builds Voronoi edges for a set of points and clips them to a surface with holes. Execute
 * generates the diagram over the surface's bounding rectangle. SplitBySurface then cuts each edge
 * against the area, keeps only the pieces that stay inside it, and puts those pieces in place of
 * the original edge in the same result list.
 */
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 带面的全泰森多边形切分器
    /// </summary>
    public class PolygonVoronoiSplitter
    {
        #region 属性
        /// <summary>
        /// 面
        /// </summary>
        public PolygonSurface Surface { get; protected set; }
        /// <summary>
        /// 用于生成的点
        /// </summary>
        public List<PointD> DstPts { get; protected set; }
        protected PolygonSurface OuterShape { get; set; }
        protected GeomCalc GeomCalc { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonVoronoiSplitter(PolygonSurface surface, List<PointD> dstPts, GeomCalc geomCalc)
        {
            Surface = surface;
            // A second PolygonSurface over the same outer frame and hole objects, so its cached
            // path and segment lookups are separate from Surface's.
            OuterShape = new PolygonSurface(Surface.OutFrame, Surface.InnerHoles);
            DstPts = dstPts;
            this.GeomCalc = geomCalc;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 执行
        /// </summary>
        public virtual List<Voronoi.VorGraphEdge> Execute()
        {
            List<Voronoi.VorGraphEdge> rlt = new List<Voronoi.VorGraphEdge>();
            // With fewer than two points there is no edge between sites, so an empty list is
            // returned.
            if (DstPts.Count < 2)
            {
                return rlt;
            }

            Voronoi vor = new Voronoi(this.GeomCalc.Tolerance);
            RectangleD bound = Surface.Bound;
            rlt = vor.Generate(DstPts, bound.Left, bound.Right, bound.Bottom, bound.Top);

            SplitBySurface(rlt);
            return rlt;
        }

        /// <summary>
        /// 根据面域切分
        /// </summary>
        /// <param name="vorEdges"></param>
        void SplitBySurface(List<Voronoi.VorGraphEdge> vorEdges)
        {
            //逆序，后面的切分是在集合末尾添加线段
            for (int i = vorEdges.Count - 1; i >= 0; i--)
            {
                // For example, with edges a, b and c, index 2 removes c and appends its pieces
                // after b, then index 1 removes b. The appended pieces sit above the current index
                // and are never visited again.
                Voronoi.VorGraphEdge edge = vorEdges[i];
                // The geometry tolerance is lowered only around the cut and put back right after
                // it.
                double oldTol = this.GeomCalc.Tolerance;
                //执行切分时的容差，不宜过大，否则容易把道路切没了
                this.GeomCalc.Tolerance = 0.05;
                List<Line> newSegs = this.GeomCalc.CutLineSegByOverlap(edge, OuterShape);
                this.GeomCalc.Tolerance = oldTol;
                RemoveInvalidSplitLines(newSegs, edge);
                SplitVorEdge(vorEdges, i, newSegs);
            }
        }

        /// <summary>
        /// 移除不在面内的线
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="orgEdge"></param>
        void RemoveInvalidSplitLines(List<Line> lines, Voronoi.VorGraphEdge orgEdge)
        {
            // A cut that produced zero or one piece is kept as returned.
            if (lines.Count < 2)
            {
                return;
            }
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                Line newSeg = lines[i];
                // Each piece is checked as two halves, each running from an endpoint to the
                // midpoint, with the boundary counted as inside.
                PointD cen = newSeg.Center;
                if (!GeomCalc.IsContainedBy(OuterShape, new Line(newSeg.P1, cen), true) ||
                    !GeomCalc.IsContainedBy(OuterShape, new Line(newSeg.P2, cen), true))
                {
                    lines.RemoveAt(i);//参与计算的两段都必须在面内
                }
            }
        }

        private void SplitVorEdge(List<Voronoi.VorGraphEdge> vorEdges, int edgeIdx, List<Line> newSegs)
        {
            Voronoi.VorGraphEdge edge = vorEdges[edgeIdx];
            vorEdges.RemoveAt(edgeIdx);
            foreach (var line in newSegs)
            {
                // Each piece keeps the two site coordinates of the edge it came from. With no
                // pieces, the edge is simply dropped.
                vorEdges.Add(new Voronoi.VorGraphEdge(line.X1, line.Y1, line.X2, line.Y2, edge.LeftSiteCoord, edge.RightSiteCoord));
            }
        }

        #endregion
    }
}
