/*
 * Offsets every edge of a polygon by a fixed amount and rebuilds the vertex ring from the offset
 * lines. Calculate works on a counter-clockwise version of the input. It shifts each edge with
 * GeomCalc.OffsetLine and re-joins neighbours where they intersect. For a positive offset on more
 * than three edges, the nested Adjuster then pulls offset edges back where they come within Offset
 * of other source vertices or end up running against their source edge. The Adjuster edits the
 * endpoints of the shared offset Line objects in place, so its step order matters. The output
 * vertex order is reversed back for clockwise input.
 */
using Melmevan.Draw2d;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Draw2d
{
        /// <summary>
        ///     多边形膨胀构造器.
        /// </summary>
        public class PolygonInflector
    {
        /// <summary>
        ///     <see cref="GeomCalc"/>.
        /// </summary>
        protected GeomCalc GeomCalc { get; set; }

        /// <summary>
        ///     扩张的多边形.
        /// </summary>
        protected Polygon Polygon { get; set; }

        /// <summary>
        ///     膨胀量.
        /// </summary>
        protected double Offset { get; set; }

        /// <summary>
        ///     构造函数.
        /// </summary>
        /// <param name="geomCalc"><see cref="GeomCalc"/>.</param>
        /// <param name="polygon">膨胀的多边形.</param>
        /// <param name="offset">膨胀量.</param>
        public PolygonInflector(GeomCalc geomCalc, Polygon polygon, double offset)
        {
            GeomCalc = geomCalc;
            Polygon = polygon;
            Offset = offset;
        }

        /// <summary>
        ///     计算.
        /// </summary>
        /// <returns>膨胀后的多边形.</returns>
        public Polygon Calculate()
        {
            // The rest assumes counter-clockwise input; a clockwise polygon is first reversed on a
            // new Polygon built from it, and the flag restores the order at the end.
            var isClockwise = Polygon.IsClockwise;
            var temp = Polygon;
            if (isClockwise)
            {
                temp = new Polygon(Polygon);
                temp.ReverseVertex();
            }

            var edges = temp.Edges;

            var offsetEdges = InflectEdges(edges);

            // The adjuster runs only for a positive offset, and only for more than three edges. A
            // triangle is never adjusted.
            if (Offset.CompareTo(0d) > 0 && edges.Count > 3)
            {
                //用顶点是否在膨胀后的边产生的多边形内, 且有重叠部分, 来判断是否继续调整. 
                var calculator = new Adjuster(this, edges, offsetEdges);
                calculator.Execute();
                // Result can hold more edges than the input, since the Adjuster inserts connecting
                // lines where adjusted neighbours no longer meet.
                offsetEdges = calculator.Result;
            }

            return newPolygon(isClockwise, offsetEdges);
        }

        #region Inflect

        private List<Line> InflectEdges(List<Line> edges)
        {
            var rlt = new List<Line>();

            // 按边进行膨胀.
            for (var i = 0; i < edges.Count; i++)
            {
                var edge = edges[i];
                // Each edge is shifted on its own, so neighbouring offset lines generally stop
                // sharing an endpoint.
                var offsetEdge = GeomCalc.OffsetLine(edge, Offset);
                rlt.Add(offsetEdge);
            }

            // 求边和边交点构成新的顶点, 设置到边的两边.
            var pInts = new List<PointD>();
            // Pairing starts with the last edge, so pInts[i] is the corner between edge i - 1 and
            // edge i; for 4 edges, pInts[0] joins edge 3 and edge 0.
            var prvOffsetEdge = rlt.Last();
            for (var i = 0; i < rlt.Count; i++)
            {
                var offsetEdge = rlt[i];

                if (GeomCalc.IsSamePoint(prvOffsetEdge.P2, offsetEdge.P1))
                {
                    pInts.Add(new PointD(prvOffsetEdge.P2));
                    prvOffsetEdge = offsetEdge;
                    continue;
                }

                var pIntersect = GeomCalc.IntersectLine(prvOffsetEdge, offsetEdge);
                // If IntersectLine yields null, the previous edge's own end point stands in as the
                // corner.
                pInts.Add(pIntersect == null ? new PointD(prvOffsetEdge.P2) : pIntersect);
                prvOffsetEdge = offsetEdge;
            }

            for (var i = 0; i < rlt.Count; i++)
            {
                var offsetEdge = rlt[i];
                // Afterwards edge i runs from pInts[i] to pInts[i + 1], the last edge wrapping to
                // pInts[0], so each edge ends where the next begins.
                offsetEdge.P1.Set(pInts[i]);
                offsetEdge.P2.Set(pInts[(i + 1) % pInts.Count]);
            }

            return rlt;
        }

        #endregion

            #region Make

            /// <summary>
            /// Takes each edge's start point as a vertex, which is enough because consecutive edges
            /// meet. Edges the Adjuster collapsed to a point still add a vertex, so repeated points
            /// can appear.
            /// </summary>
            private static Polygon newPolygon(bool isClockwise, List<Line> edges)
            {
                var result = new List<PointD>();

                for (var i = 0; i < edges.Count; i++)
                {
                    var edge = edges[i];
                    result.Add(edge.P1);
                }

                if (isClockwise)
                {
                    result.Reverse();
                }

                return new Polygon(result);
            }

            #endregion

            /// <summary>
            ///     格式调整.
            /// </summary>
            protected class Adjuster
            {
            /// <summary>
            ///     构造函数.
            /// </summary>
            public Adjuster(PolygonInflector outer, List<Line> edges, List<Line> offsetEdges)
            {
                // Edges are the source edges of the counter-clockwise working polygon, and
                // OffsetEdges the lines from InflectEdges. Both lists share indexes, and
                // OffsetEdges is changed in place.
                Outer = outer;
                Edges = edges;
                OffsetEdges = offsetEdges;
            }

            /// <summary>
            ///     外部 <see cref="PolygonInflector"/>.
            /// </summary>
            protected PolygonInflector Outer { get; set; }

            /// <summary>
            ///     调整后的边.
            /// </summary>
            protected List<Line> OffsetEdges { get; set; }

            /// <summary>
            ///     源边.
            /// </summary>
            protected List<Line> Edges { get; set; }

            /// <summary>
            ///     最近的顶点.
            /// </summary>
            protected Dictionary<int, NearestVertexInfo> NearestVertexInfoDict { get; set; }

            /// <summary>
            ///     <see cref="GeomCalc"/>.
            /// </summary>
            protected GeomCalc GeomCalc { get { return Outer.GeomCalc; } }

            /// <summary>
            ///     膨胀量.
            /// </summary>
            protected double Offset { get { return Outer.Offset; } }

            /// <summary>
            ///     获取调整后的边.
            /// </summary>
            public List<Line> Result { get; protected set; }

            /// <summary>
            ///     计算.
            /// </summary>
            public void Execute()
            {
                // Nearest vertices are found on the unadjusted offset edges before Adjust starts
                // moving endpoints.
                CalcNearestVertexInfo();
                Adjust();
            }

            private void CalcNearestVertexInfo()
            {
                NearestVertexInfoDict = new Dictionary<int, NearestVertexInfo>();

                for (var i = 0; i < OffsetEdges.Count; i++)
                {
                    CalcNearestVertexInfo(i);
                }
            }

            private void CalcNearestVertexInfo(int offsetEdgeIdx)
            {
                var offsetEdge = OffsetEdges[offsetEdgeIdx];
                // Excludes the source edge and both its neighbours, with wrap; with 5 edges and
                // index 0, the indexes 4, 0 and 1 are removed.
                var exIdxes = new List<int> { (offsetEdgeIdx - 1 + Edges.Count) % Edges.Count, offsetEdgeIdx, (offsetEdgeIdx + 1) % Edges.Count };

                //除了offsetEdge所对应的原边及其相邻边之外的边.
                var edges = MakeTargetEdgesExcept(exIdxes);

                PointD nearestVertex = null;
                int nearestVertexIdx = -1;
                // Only vertices closer than Offset count, and the bound shrinks as closer ones are
                // found.
                var dist = Offset;

                for (var i = 0; i < edges.Count; i++)
                {
                    // Each remaining source edge stands for its start point.
                    var pt = edges[i].P1;
                    var offsetPt = GeomCalc.CalcVerticalPointTo(offsetEdge, pt);

                    // The perpendicular foot on the offset edge must fall on that edge for the
                    // vertex to count.
                    if (!GeomCalc.IsOnEdge(offsetEdge, offsetPt, true)) continue;

                    var ptDist = GeomCalc.CalcLength(offsetPt, pt);

                    if (GeomCalc.Compare(ptDist, dist) >= 0) continue;

                    // Accepted when GetOverlapSegment reports an overlap with the source edge, or
                    // when the vertex lies exactly on the offset edge away from both its ends. &&
                    // binds tighter than ||, so the end checks apply only to the zero-distance
                    // case.
                    if (GeomCalc.GetOverlapSegment(offsetEdge, edges[i]) != null || ptDist.CompareTo(0d) == 0
                            && !GeomCalc.IsSamePoint(offsetPt, offsetEdge.P1) && !GeomCalc.IsSamePoint(offsetPt, offsetEdge.P2))
                    {
                        dist = ptDist;
                        nearestVertex = pt;
                        nearestVertexIdx = Edges.IndexOf(edges[i]);
                    }
                }

                // Offset edges with no qualifying vertex get no entry and are left to the later
                // steps.
                if (nearestVertex == null) return;

                NearestVertexInfoDict[offsetEdgeIdx] = new NearestVertexInfo
                {
                    OffsetEdgeIndex = offsetEdgeIdx,
                    OffsetEdge = offsetEdge,
                    NearestVertexIndex = nearestVertexIdx,
                    NearestVertex = nearestVertex,
                    Distance = dist
                };
            }

            private void Adjust()
            {
                // Corrections run in the dictionary's enumeration order. Each one moves endpoints
                // shared with neighbouring edges, so later corrections see the results of earlier
                // ones.
                foreach (var idx in NearestVertexInfoDict.Keys)
                {
                    var nearestVertexInfo = NearestVertexInfoDict[idx];
                    AdjustByNearestVertex(nearestVertexInfo);
                }

                // The direction check sees the edges as the vertex corrections left them.
                AdjustDiffDirectEdges();

                CalcResult();
            }

            private void AdjustDiffDirectEdges()
            {
                for (var i = 0; i < OffsetEdges.Count; i++)
                {
                    var offsetEdge = OffsetEdges[i];
                    // An edge already collapsed to a point has no direction to compare.
                    if (GeomCalc.IsSamePoint(offsetEdge.P1, offsetEdge.P2)) continue;

                    var p1p2 = Edges[i].P1P2;
                    var offsetP1P2 = offsetEdge.P1P2;
                    var radium = GeomCalc.CalcVectorRadium(p1p2, offsetP1P2);
                    // A nonzero angle between the source and offset directions, as IsZeroRadium
                    // judges it, means the edge is removed by joining its nearest non-zero-length
                    // neighbours.
                    if (GeomCalc.IsZeroRadium(radium)) continue;

                    var beforeEdgeIdx = FindNotZeroLenEdgeIdxBefore(i);
                    var beforeEdge = OffsetEdges[beforeEdgeIdx];
                    var afterEdgeIdx = FindNotZeroLenEdgeIdxAfter(i);
                    var afterEdge = OffsetEdges[afterEdgeIdx];

                    var pIntersect = GeomCalc.IntersectLine(beforeEdge, afterEdge);

                    // For non-intersecting neighbours, both are moved onto a line halfway between
                    // them that runs in the before edge's direction.
                    if (pIntersect == null)
                    {
                        var pv = GeomCalc.CalcVerticalPointTo(beforeEdge, afterEdge.P1);
                        var center = GeomCalc.CalcCenter(pv, afterEdge.P1);
                        var cLine = new Line(center, center + beforeEdge.P1P2);

                        AdjustByCenterLine(cLine, beforeEdgeIdx);
                        AdjustByCenterLine(cLine, afterEdgeIdx);
                    }
                    else
                    {
                        // An intersection outside the source polygon is skipped, and this edge is
                        // left as it is.
                        if (!GeomCalc.IsContainedBy(Outer.Polygon, pIntersect, true, false)) continue;

                        // Otherwise both neighbours are cut at the intersection, and every edge
                        // between them shrinks to that point.
                        beforeEdge.P2.Set(pIntersect);
                        afterEdge.P1.Set(pIntersect);
                        AdjustMid(beforeEdgeIdx, afterEdgeIdx, pIntersect);
                    }
                }
            }

            /// <summary>
            /// Walks forward with wrap, from idx1 to idx2 with both excluded; with 6 edges, idx1 4
            /// and idx2 1 collapse edges 5 and 0.
            /// </summary>
            private void AdjustMid(int idx1, int idx2, PointD intP)
            {
                var idx = idx1;
                while (true)
                {
                    idx = (idx + 1) % OffsetEdges.Count;
                    if (idx == idx2) break;

                    var temp = OffsetEdges[idx];
                    temp.P1.Set(intP);
                    temp.P2.Set(intP);
                }
            }

            /// <summary>
            /// Steps back with wrap to the first edge whose length GeomCalc.Compare finds above
            /// zero; returns -1 after a full loop finds none.
            /// </summary>
            private int FindNotZeroLenEdgeIdxBefore(int idx)
            {
                var temp = idx;
                while (true)
                {
                    temp = (temp - 1 + OffsetEdges.Count) % OffsetEdges.Count;

                    if (temp == idx) return -1;

                    var edge = OffsetEdges[temp];
                    if (GeomCalc.Compare(edge.Length, 0d) > 0)
                    {
                        return temp;
                    }
                }
            }

            /// <summary>
            /// Same search as the backward version, stepping forward.
            /// </summary>
            private int FindNotZeroLenEdgeIdxAfter(int idx)
            {
                var temp = idx;
                while (true)
                {
                    temp = (temp + 1) % OffsetEdges.Count;

                    if (temp == idx) return -1;

                    var edge = OffsetEdges[temp];
                    if (GeomCalc.Compare(edge.Length, 0d) > 0)
                    {
                        return temp;
                    }
                }
            }

            /// <summary>
            /// Starts with the last edge as predecessor, so the wrap from the last edge to the
            /// first is checked too. Any gap between an edge's end and the next edge's start is
            /// closed by a new Line.
            /// </summary>
            private void CalcResult()
            {
                Result = new List<Line>();

                var prv = OffsetEdges[OffsetEdges.Count - 1];
                for (var i = 0; i < OffsetEdges.Count; i++)
                {
                    var temp = OffsetEdges[i];
                    if (!GeomCalc.IsSamePoint(prv.P2, temp.P1))
                    {
                        Result.Add(new Line(prv.P2, temp.P1));
                    }
                    Result.Add(temp);

                    prv = temp;
                }
            }

            /// <summary>
            /// Moves the offset edge onto a line parallel to its source edge, halfway between that
            /// edge and the intruding vertex. The offset edges meeting at that vertex are then made
            /// to end on the same line.
            /// </summary>
            private void AdjustByNearestVertex(NearestVertexInfo nearestVertexInfo)
            {
                var vertexPt = nearestVertexInfo.NearestVertex;
                var edge = Edges[nearestVertexInfo.OffsetEdgeIndex];
                var pVer = GeomCalc.CalcVerticalPointTo(edge, vertexPt);
                var pCenter = GeomCalc.CalcCenter(vertexPt, pVer);
                // Example: a source edge along y = 0 and a vertex at (3, 4) give the foot (3, 0)
                // and the centre (3, 2), and cLine runs through (3, 2) along the edge.
                var cLine = new Line(pCenter, pCenter + edge.P1P2);

                var idx = nearestVertexInfo.OffsetEdgeIndex;
                AdjustByCenterLine(cLine, idx);

                // The offset edge before the vertex's source edge ends near the vertex. If it is
                // parallel to the source edge it is shifted like the main edge; otherwise only its
                // end moves to where it crosses cLine.
                var idxPrv = (nearestVertexInfo.NearestVertexIndex - 1 + OffsetEdges.Count) % OffsetEdges.Count;
                var prvOffsetEdge = OffsetEdges[idxPrv];
                if (GeomCalc.IsParallel(prvOffsetEdge, edge))
                {
                    AdjustByCenterLine(cLine, idxPrv);
                }
                else
                {
                    var pIntersect = GeomCalc.IntersectLine(cLine, prvOffsetEdge);
                    prvOffsetEdge.P2.Set(pIntersect);
                }

                // The offset edge starting at the vertex is handled the same way, at its start
                // point.
                var thisOffsetEdgeIdx = nearestVertexInfo.NearestVertexIndex;
                var thisOffsetEdge = OffsetEdges[thisOffsetEdgeIdx];
                if (GeomCalc.IsParallel(thisOffsetEdge, edge))
                {
                    AdjustByCenterLine(cLine, nearestVertexInfo.NearestVertexIndex);
                }
                else
                {
                    var pIntersect = GeomCalc.IntersectLine(cLine, thisOffsetEdge);
                    thisOffsetEdge.P1.Set(pIntersect);
                }
            }

            /// <summary>
            /// Re-joins edge edgeIdx with each neighbour where cLine crosses that neighbour,
            /// updating both sides of the shared corner. A missing crossing, or one outside the
            /// source polygon, leaves that corner as it was.
            /// </summary>
            private void AdjustByCenterLine(Line cLine, int edgeIdx)
            {
                var curEdge = OffsetEdges[edgeIdx];

                var prvOffsetIdx = (edgeIdx - 1 + OffsetEdges.Count) % OffsetEdges.Count;
                var prvOffsetEdge = OffsetEdges[prvOffsetIdx];
                var pIntersect = GeomCalc.IntersectLine(cLine, prvOffsetEdge);
                if (pIntersect != null && GeomCalc.IsContainedBy(Outer.Polygon, pIntersect, true, false))
                {
                    prvOffsetEdge.P2.Set(pIntersect);
                    curEdge.P1.Set(pIntersect);
                }

                var nextOffsetIdx = (edgeIdx + 1) % OffsetEdges.Count;
                var nextOffsetEdge = OffsetEdges[nextOffsetIdx];
                var pIntersect2 = GeomCalc.IntersectLine(cLine, nextOffsetEdge);
                if (pIntersect2 != null && GeomCalc.IsContainedBy(Outer.Polygon, pIntersect2, true, false))
                {
                    curEdge.P2.Set(pIntersect2);
                    nextOffsetEdge.P1.Set(pIntersect2);
                }
            }

            private List<Line> MakeTargetEdgesExcept(List<int> exIndexes)
            {
                // The copy holds the same Line objects, so IndexOf can map candidates back to
                // Edges. Removal goes from the highest sorted index down, so indexes still to be
                // removed do not shift. The Adjuster runs only with more than three edges, so the
                // three indexes are always distinct.
                var rlt = new List<Line>(Edges);

                exIndexes.Sort();
                for (var i = exIndexes.Count - 1; i >= 0; i--)
                {
                    rlt.RemoveAt(exIndexes[i]);
                }

                return rlt;
            }
        }

            /// <summary>
            ///     顶点调整的信息.
            /// </summary>
            protected class NearestVertexInfo
            {
                /// <summary>
                ///     偏移边的索引.
                /// </summary>
                public int OffsetEdgeIndex { get; set; }

                /// <summary>
                ///     偏移边.
                /// </summary>
                public Line OffsetEdge { get; set; }

                /// <summary>
                ///     最近顶点的索引.
                /// </summary>
                public int NearestVertexIndex { get; set; }

                /// <summary>
                ///     最近的顶点.
                /// </summary>
                public PointD NearestVertex { get; set; }

                /// <summary>
                ///     最近顶点的距离.
                /// </summary>
                public double Distance { get; set; }
            }
    }
}
