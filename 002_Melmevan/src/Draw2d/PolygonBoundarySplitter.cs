/*
 * Splits a polygon into pieces along a list of split lines. Exetute builds a working polygon that
 * is not clockwise, clips the split lines to it and cuts them where they cross, then breaks every
 * polygon edge where those pieces meet it. MakeAllBoundaries takes the first unused edge piece and
 * walks from its end, each time taking the leftmost turn among connecting split pieces, or among
 * edge pieces when none connects, until it returns to its start. Edge pieces are consumed as they
 * are used while split pieces stay available, so one split piece can border the regions on both
 * its sides. The steps share state through properties and must run in this order.
 */
using System;
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    public class PolygonBoundarySplitter
    {
        #region 属性

        protected GeomCalc GeomCalc { get; set; }
        protected Polygon Polygon { get; set; }
        protected Polygon WkPolygon { get; set; }
        protected List<Line> WkPolygonEdges { get; set; }
        protected List<Line> SplitLines { get; set; }
        protected List<Line> CutSplitLines { get; set; }
        protected List<Line> CutPolygonEdges { get; set; }

        #endregion

        #region 构造
        /// <summary>
        /// 构造用线拆分多边形边线的对象
        /// </summary>
        /// <param name="geomCalc">几何计算对象</param>
        /// <param name="polygon">要拆分边线的多边形</param>
        /// <param name="splitLines">拆分的线</param>
        public PolygonBoundarySplitter(GeomCalc geomCalc, Polygon polygon, List<Line> splitLines)
        {
            GeomCalc = geomCalc;
            Polygon = polygon;
            SplitLines = splitLines;
        }
        #endregion

        #region 用截断线段拆分边界

        public List<Polygon> Exetute()
        {
            WkPolygon = new Polygon(Polygon);

            // After this WkPolygon is not clockwise, so all edge pieces run in one rotational
            // direction for the leftmost-turn walk.
            if (WkPolygon.IsClockwise)
            {
                WkPolygon.ReverseVertex();
            }

            // With nothing to split by, the result is the single reoriented working polygon.
            if (SplitLines.Count == 0)
            {
                return new List<Polygon>() { WkPolygon };
            }

            CutSplitLinesByPolygon();
            CutPolygonEdgesBySplitLine();

            return MakeAllBoundaries();
        }

        private List<Polygon> MakeAllBoundaries()
        {
            List<Polygon> polygons = new List<Polygon>();

            //从边线端点逆时针方向查找截断边界串成分割后的图形
            while (CutPolygonEdges.Count > 0)
            {
                var edge = CutPolygonEdges[0];
                CutPolygonEdges.RemoveAt(0);
                var polygon = MakeNewPolygon(edge);
                polygons.Add(polygon);
            }

            return polygons;
        }

        /// <summary>
        /// Matching requires the same direction, P1 to P1 and P2 to P2; the scan runs from the end
        /// and removes only the first match.
        /// </summary>
        private void ExcludeUsedCutSegs(Line cutEdge)
        {
            for (int i = CutPolygonEdges.Count - 1; i >= 0; i--)
            {
                if (GeomCalc.IsSamePoint(cutEdge.P1, CutPolygonEdges[i].P1)
                    && GeomCalc.IsSamePoint(cutEdge.P2, CutPolygonEdges[i].P2))
                {
                    CutPolygonEdges.RemoveAt(i);
                    return;
                }
            }
        }

        private void CutPolygonEdgesBySplitLine()
        {
            CutPolygonEdges = new List<Line>();
            WkPolygonEdges = WkPolygon.Edges;
            foreach (var polygonLine in WkPolygonEdges)
            {
                var cutEdges = CutPolygonEdge(polygonLine);
                CutPolygonEdges.AddRange(cutEdges);
            }
        }

        private void CutSplitLinesByPolygon()
        {
            CutSplitLines = new List<Line>();
            foreach (var splitLine in SplitLines)
            {
                // Each split line is clipped to WkPolygon first, and each clipped piece is then
                // cut against the full, unclipped SplitLines list.
                var cutSplitLines = GeomCalc.CutSegOutOf(WkPolygon, isCut2Inner: false, splitLine);
                // 分割线在彼此相交处切断
                cutSplitLines.ForEach(l => CutSplitLines.AddRange(GeomCalc.CutSegBySplitSegs(l, SplitLines)));
            }
        }

        /// <summary>
        /// Collects the edge's endpoints and every crossing with a clipped split piece, orders them
        /// by distance from P1 and joins consecutive points, so pieces keep the edge's direction.
        /// With crossings at x = 4 and x = 7 on an edge from (0,0) to (10,0), ordered outward from
        /// P1, it yields (0,0)-(4,0), (4,0)-(7,0) and (7,0)-(10,0).
        /// </summary>
        private List<Line> CutPolygonEdge(Line edge)
        {
            List<PointD> points = new List<PointD>() { edge.P1, edge.P2 };
            foreach (var splitLine in CutSplitLines)
            {
                var p = GeomCalc.IntersectSeg(edge, splitLine);
                if (p != null)
                {
                    points.Add(p);
                }
            }
            GeomCalc.RemoveSamePoints(points);
            points = GeomCalc.SortPointsByDistTo(edge.P1, points, true);

            var cuttedLines = new List<Line>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                cuttedLines.Add(new Line(points[i], points[i + 1]));
            }

            return cuttedLines;
        }

        /// <summary>
        /// 用逆时针方向法则查找直线。上条线段前提下，如果与它组成封闭多边形，多边形为顺时针方向。
        /// </summary>
        /// <param name="lastSeg"></param>
        /// <param name="cnnLines"></param>
        /// <returns></returns>
        protected virtual Line FindFirstSegByCounterClockWise(Line lastSeg, List<Line> cnnLines)
        {
            // A single candidate is returned without measuring angles. Otherwise the leftmost turn
            // wins: the candidate with the largest counter-clockwise angle from the way back along
            // the previous segment. On a tie the earlier one is kept.
            if (cnnLines.Count == 1)
            {
                return cnnLines[0];
            }
            //连续找相交，必有交点的线
            PointD pStart = lastSeg.P2P1;
            //求向量坐标
            Line firstSeg = cnnLines[0];
            double angle = GeomCalc.CalcVectorRadium2PI(pStart, cnnLines[0].P1P2);
            for (int i = 1; i < cnnLines.Count; i++)
            {
                //其它线都和第一根线相交，可能有二个以上交点。从往回方向起逆时针角最大的，就是最左转的
                double curAngle = GeomCalc.CalcVectorRadium2PI(pStart, cnnLines[i].P1P2);
                if (curAngle.CompareTo(angle) > 0)
                {
                    angle = curAngle;
                    firstSeg = cnnLines[i];
                }
            }

            return firstSeg;
        }

        /// <summary>
        /// 根据截切边开始钗突多边形
        /// </summary>
        /// <param name="cutEdge"></param>
        /// <returns></returns>
        protected virtual Polygon MakeNewPolygon(Line cutEdge)
        {
            // Starts with both ends of cutEdge, then appends each next segment's P2; the point
            // closing the loop back to firstP1 is not added, so the first vertex is not repeated
            // at the end.
            Polygon cuttedPolygon = new Polygon();
            cuttedPolygon.Add(cutEdge.P1);
            cuttedPolygon.Add(cutEdge.P2);

            PointD firstP1 = cutEdge.P1;

            //从边线端点逆时针方向查找截断边界串成分割后的图形
            Line nextCutEdge = cutEdge;
            while (true)
            {
                // Split pieces are tried first, so the walk turns inward along a split line
                // whenever one leaves the current end; edge pieces are used only when none does.
                Line curSeg = FindNextSegInSplitLines(nextCutEdge);
                if (curSeg == null)
                {
                    curSeg = FindNextSegInCutPolygonEdges(nextCutEdge);
                }

                // The walk also stops when nothing connects to the current end, returning whatever
                // vertices it gathered.
                if (curSeg == null || GeomCalc.IsSamePoint(firstP1, curSeg.P2))
                {
                    break;
                }
                cuttedPolygon.Add(curSeg.P2);
                nextCutEdge = curSeg;
            }

            return cuttedPolygon;
        }

        private Line FindNextSegInCutPolygonEdges(Line preSeg)
        {
            var sameP2Lines = GeomCalc.FindSegsCnnWithSegP2(preSeg, CutPolygonEdges);
            if (sameP2Lines.Count == 0)
            {
                return null;
            }
            Line seg = FindFirstSegByCounterClockWise(preSeg, sameP2Lines);
            // The chosen edge piece is removed so neither this walk nor MakeAllBoundaries starts
            // from it or reuses it.
            ExcludeUsedCutSegs(seg);
            return seg;
        }

        private Line FindNextSegInSplitLines(Line preSeg)
        {
            var sameP2Lines = GeomCalc.FindSegsCnnWithSegP2(preSeg, CutSplitLines);
            if (sameP2Lines.Count == 0)
            {
                return null;
            }
            return FindFirstSegByCounterClockWise(preSeg, sameP2Lines);
        }
        #endregion
    }
}
