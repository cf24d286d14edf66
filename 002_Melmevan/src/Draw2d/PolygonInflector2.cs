/*
 * Offsets a polygon by a distance and returns a new polygon. Calculate works on a
 * counter-clockwise version and moves each edge with GeomCalc.OffsetLine, then rejoins
 * neighbouring edges at their intersections. When Offset is positive and there are more than three
 * edges, the nested Adjuster corrects offset edges that come closer than Offset to non-adjacent
 * original vertices or that end up reversed. The vertices are then read from the edges' start
 * points, and the original winding is restored. Adjuster changes the points of the offset Line
 * objects in place, so each step sees the changes made by the earlier ones.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Draw2d
{
    public class PolygonInflector2
    {
        #region Properties
        protected GeomCalc GeomCalc { get; set; }
        protected Polygon Polygon { get; set; }
        protected double Offset { get; set; }
        #endregion

        public PolygonInflector2(GeomCalc geomCalc, Polygon polygon, double offset)
        {
            this.GeomCalc = geomCalc;
            this.Polygon = polygon;
            this.Offset = offset;
        }
        #region 計算

        public Polygon Calculate()
        {
            // A clockwise polygon is reversed on a copy so that the sign of Offset means the same
            // thing for both windings. newPolygon reverses the points back at the end.
            bool isReverse = Polygon.IsClockwise;
            Polygon tmpPoly = Polygon;
            if (isReverse)
            {
                tmpPoly = new Polygon(Polygon);
                tmpPoly.ReverseVertex();
            }
            var edges = tmpPoly.Edges;
            var offsetEdges = InflectEdges(edges);
            // The copy is counter-clockwise, so whether the offset turns into concave corners
            // depends on the sign of Offset only. Polygons with three edges or fewer skip correction.
            bool isInflection = Offset.CompareTo(0d) > 0;
            if (isInflection && edges.Count > 3)
            {
                //凹箇所有りの場合の補正計算
                var adjuster = new Adjuster(this, edges, offsetEdges);
                adjuster.Execute();
                offsetEdges = adjuster.Result;
            }
            //逆回り補正
            return newPolygon(isReverse, offsetEdges);
        }

        private List<Line> InflectEdges(List<Line> edges)
        {
            // Each edge is first offset on its own, so neighbouring offset edges no longer meet at
            // the corners.
            var offsetEdges = new List<Line>();
            for (int i = 0; i < edges.Count; i++)
            {
                var e = edges[i];
                var ofsEdge = GeomCalc.OffsetLine(e, Offset);
                offsetEdges.Add(ofsEdge);
            }
            // crossPoints[i] becomes the new start of edge i, joining it with the previous edge,
            // starting from the last edge to wrap around. If the two already touch, the shared
            // point is kept. If IntersectLine returns null, the previous edge's end is used.
            var crossPoints = new List<PointD>();
            var lastLine = offsetEdges.Last();
            for (int i = 0; i < offsetEdges.Count; i++)
            {
                var nextLine = offsetEdges[i];
                if (GeomCalc.IsSamePoint(lastLine.P2, nextLine.P1))
                {
                    crossPoints.Add(new PointD(lastLine.P2));
                }
                else
                {
                    var intP = GeomCalc.IntersectLine(lastLine, nextLine);
                    if (intP == null)
                    {
                        crossPoints.Add(new PointD(lastLine.P2));
                    }
                    else
                    {
                        crossPoints.Add(intP);
                    }
                }
                lastLine = nextLine;
            }
            // Edge i runs from crossPoints[i] to crossPoints[i+1]. With four edges, edge 3 ends at
            // crossPoints[0]. Set updates the existing point objects, so consecutive edges then
            // meet at equal coordinates.
            for (int i = 0; i < offsetEdges.Count; i++)
            {
                var ofsEdge = offsetEdges[i];
                ofsEdge.P1.Set(crossPoints[i]);
                ofsEdge.P2.Set(crossPoints[(i + 1) % crossPoints.Count]);
            }
            return offsetEdges;
        }

        #endregion

        /// <summary>
        /// Only P1 of each edge is taken, because after rejoining each edge's end equals the next
        /// edge's start. For clockwise input, reversing the list restores the original winding.
        /// </summary>
        private static Polygon newPolygon(bool isClockwise, List<Line> edges)
        {
            List<PointD> points = new List<PointD>();
            for (int i = 0; i < edges.Count; i++)
            {
                Line e = edges[i];
                points.Add(e.P1);
            }
            if (isClockwise)
            {
                points.Reverse();
            }
            return new Polygon(points);
        }

        #region Class Adjuster
        /// <summary>
        /// Works on the same Line objects as the offset edges. Index i in Edges and OffsetEdges
        /// refers to the same side until CalcResult builds its own list.
        /// </summary>
        protected class Adjuster
        {
            #region Properties

            protected PolygonInflector2 Outer { get; set; }
            protected List<Line> OffsetEdges { get; set; }
            protected List<Line> Edges { get; set; }
            protected Dictionary<int, NearestVertexInfo> NearestVertexInfoDict { get; set; }

            protected GeomCalc GeomCalc { get { return Outer.GeomCalc; } }
            protected double Offset { get { return Outer.Offset; } }

            public List<Line> Result { get; protected set; }
            #endregion

            #region Constructor

            public Adjuster(PolygonInflector2 outer, List<Line> edges, List<Line> offsetEdges)
            {
                this.Outer = outer;
                Edges = edges;
                OffsetEdges = offsetEdges;
            }
            #endregion

            #region Call

            public void Execute()
            {
                // Every near-vertex record is computed from the edges before any of them is
                // adjusted.
                CalcNearestVertexInfo();
                Adjust();
            }

            #endregion

            #region 一番近い頂点情報クラス
            private void CalcNearestVertexInfo()
            {
                NearestVertexInfoDict = new Dictionary<int, NearestVertexInfo>();
                for (int i = 0; i < OffsetEdges.Count; i++)
                {
                    CalcNearestVertexInfo(i);
                }
            }

            private void CalcNearestVertexInfo(int offsetEdgeIdx)
            {
                var offsetEdge = OffsetEdges[offsetEdgeIdx];
                // The edge itself and its two neighbours are excluded because they share vertices
                // with it. With five edges and index 0, the set is {4, 0, 1}. Calculate requires
                // more than three edges, so the three indices are always distinct.
                var exIndexes = new List<int> { (offsetEdgeIdx - 1 + Edges.Count) % Edges.Count
                    , offsetEdgeIdx, (offsetEdgeIdx + 1) % Edges.Count, };
                var targetEdges = MakeTargetEdgesExcept(exIndexes);
                PointD nearestVertex = null;
                int nearestVertexIndex = -1;
                // Starting at Offset means only vertices closer than the offset distance are
                // recorded. A vertex must also have its perpendicular foot on the offset edge, and
                // its edge must overlap the offset edge.
                double nearestDist = Offset;
                for (int i = 0; i < targetEdges.Count; i++)
                {
                    // Every original vertex is the P1 of exactly one edge, so scanning P1s visits
                    // each vertex of the remaining edges once.
                    var tgtVertex = targetEdges[i].P1;
                    var verticalVertex = GeomCalc.CalcVerticalPointTo(offsetEdge, tgtVertex);
                    if (GeomCalc.IsOnEdge(offsetEdge, verticalVertex, true))
                    {
                        //offsetEdgeの方に垂線を下ろしたら、offsetEdge上にあった
                        var verticalDist = GeomCalc.CalcLength(verticalVertex, tgtVertex);
                        if (GeomCalc.Compare(verticalDist, nearestDist) < 0
                            && GeomCalc.GetOverlapSegment(offsetEdge, targetEdges[i]) != null)
                        {
                            nearestDist = verticalDist;
                            nearestVertex = tgtVertex;
                            // IndexOf maps the hit back from the filtered list to its index in
                            // Edges.
                            nearestVertexIndex = Edges.IndexOf(targetEdges[i]);
                        }
                    }
                }
                // If no vertex is closer than Offset, no entry is made, and Adjust leaves this
                // edge to the direction check.
                if (nearestVertex == null) return;
                NearestVertexInfoDict[offsetEdgeIdx] = new NearestVertexInfo()
                {
                    OffsetEdgeIndex = offsetEdgeIdx
                            ,
                    OffsetEdge = offsetEdge
                            ,
                    NearestVertexIndex = nearestVertexIndex
                            ,
                    NearestVertex = nearestVertex
                            ,
                    Distance = nearestDist
                };
            }

            #endregion

            #region 補正

            private void Adjust()
            {
                foreach (var key in NearestVertexInfoDict.Keys)
                {
                    NearestVertexInfo nearestVertexInfo = NearestVertexInfoDict[key];
                    AdjustByNearestVertex(nearestVertexInfo);
                }
                // The per-vertex corrections run first, then the check for reversed edges, and the
                // final lines are built last.
                AdjustDiffDirectEdges();
                CalcResult();
            }

            private void AdjustDiffDirectEdges()
            {
                //方向が裏返ってる場合
                for (int i = 0; i < OffsetEdges.Count; i++)
                {
                    var ofsEdge = OffsetEdges[i];
                    // Edges already collapsed to a point have no direction to check.
                    if (GeomCalc.IsSamePoint(ofsEdge.P1, ofsEdge.P2)) continue;
                    var orgEdge = Edges[i];
                    var orgVct = orgEdge.P1P2;
                    var ofsVct = ofsEdge.P1P2;
                    double vctRad = GeomCalc.CalcVectorRadium(orgVct, ofsVct);
                    // A non-zero angle between the original direction and the offset direction
                    // means the offset edge has flipped. It is removed by joining the nearest
                    // non-zero-length edges before and after it at their intersection.
                    if (GeomCalc.IsZeroRadium(vctRad)) continue;
                    int bfIdx = FindNotZeroLenEdgeIdxBefore(i), afIdx = FindNotZeroLenEdgeIdxAfter(i);
                    Line bfLine = OffsetEdges[bfIdx];
                    Line afLine = OffsetEdges[afIdx];
                    var intP = GeomCalc.IntersectLine(bfLine, afLine);
                    // If the two neighbours do not intersect, a centre line is built halfway
                    // between them, parallel to bfLine, and both neighbours are moved onto it.
                    if (intP == null)
                    {
                        var vertical = GeomCalc.CalcVerticalPointTo(bfLine, afLine.P1);
                        var center = GeomCalc.CalcCenter(vertical, afLine.P1);
                        var cLine = new Line(center, center + bfLine.P1P2);
                        AdjustByCenterLine(cLine, bfIdx);
                        AdjustByCenterLine(cLine, afIdx);
                        continue;
                    }
                    // An intersection outside the original polygon is not applied.
                    if (!GeomCalc.IsContainedBy(Outer.Polygon, intP, true, false))
                    {
                        continue;
                    }
                    bfLine.P2.Set(intP);
                    afLine.P1.Set(intP);
                    AdjustMid(bfIdx, afIdx, intP);
                }
            }

            /// <summary>
            /// Walks forward from idx1 to idx2, excluding both ends, and wraps around. Each edge in
            /// between collapses to intP. With idx1 2 and idx2 5, edges 3 and 4 collapse.
            /// </summary>
            private void AdjustMid(int idx1, int idx2, PointD intP)
            {
                int curIdx = idx1;
                while(true)
                {
                    curIdx = (curIdx+1) % OffsetEdges.Count;
                    if (curIdx == idx2) break;
                    var line = OffsetEdges[curIdx];
                    line.P1.Set(intP);
                    line.P2.Set(intP);
                }
            }

            /// <summary>
            /// The search steps backwards with wrap-around and stops after a full circle, returning
            /// -1 when every other edge has zero length.
            /// </summary>
            private int FindNotZeroLenEdgeIdxBefore(int idx)
            {
                int curIdx = idx;
                while (true)
                {
                    curIdx = (curIdx - 1 + OffsetEdges.Count) % OffsetEdges.Count;
                    if (curIdx == idx) break;
                    var curLine = OffsetEdges[curIdx];
                    if (GeomCalc.Compare(curLine.Length, 0d) > 0) return curIdx;
                }
                return -1;
            }

            /// <summary>
            /// Mirrors the backward search, stepping forward from idx.
            /// </summary>
            private int FindNotZeroLenEdgeIdxAfter(int idx)
            {
                int curIdx = idx;
                while (true)
                {
                    curIdx = (curIdx + 1) % OffsetEdges.Count;
                    if (curIdx == idx) break;
                    var curLine = OffsetEdges[curIdx];
                    if (GeomCalc.Compare(curLine.Length, 0d) > 0) return curIdx;
                }
                return -1;
            }

            /// <summary>
            /// Where adjusted neighbours no longer meet, a joining line is inserted, so Result can
            /// hold more lines than OffsetEdges. Starting from the last edge also checks the gap
            /// before edge 0.
            /// </summary>
            private void CalcResult()
            {
                Result = new List<Line>();
                Line lastLine = OffsetEdges[OffsetEdges.Count - 1];
                for (int i = 0; i < OffsetEdges.Count; i++)
                {
                    Line thisLine = OffsetEdges[i];
                    if (!GeomCalc.IsSamePoint(lastLine.P2, thisLine.P1))
                    {
                        Result.Add(new Line(lastLine.P2, thisLine.P1));
                    }
                    Result.Add(thisLine);
                    lastLine = thisLine;
                }
            }

            #region 個別オフセット検知失敗補正

            private void AdjustByNearestVertex(NearestVertexInfo nearestVertexInfo)
            {
                var nearestVertex = nearestVertexInfo.NearestVertex;
                var edge = Edges[nearestVertexInfo.OffsetEdgeIndex];
                var verticalVertex = GeomCalc.CalcVerticalPointTo(edge, nearestVertex);

                var center = GeomCalc.CalcCenter(nearestVertex, verticalVertex);
                var cLine = new Line(center, center + edge.P1P2);
                int curEdgeIndex = nearestVertexInfo.OffsetEdgeIndex;
                AdjustByCenterLine(cLine, curEdgeIndex);
                //左隣への修正
                int lftIndex = (nearestVertexInfo.NearestVertexIndex - 1 + OffsetEdges.Count) % OffsetEdges.Count;
                Line lftLine = OffsetEdges[lftIndex];
                if (GeomCalc.IsParallel(lftLine, edge))
                {
                    AdjustByCenterLine(cLine, lftIndex);
                }
                else
                {
                    var tmpCrossP = GeomCalc.IntersectLine(cLine, lftLine);
                    lftLine.P2.Set(tmpCrossP);
                }
                //右隣への修正
                var rgtLine = OffsetEdges[nearestVertexInfo.NearestVertexIndex];
                if (GeomCalc.IsParallel(rgtLine, edge))
                {
                    AdjustByCenterLine(cLine, nearestVertexInfo.NearestVertexIndex);
                    return;
                }
                var crossP = GeomCalc.IntersectLine(cLine, rgtLine);
                rgtLine.P1.Set(crossP);
            }

            /// <summary>
            /// Moves an edge onto cLine by setting its ends to where cLine crosses its neighbours.
            /// The neighbour's endpoint is set too, so they stay joined. Each end changes only when
            /// an intersection exists and lies within the original polygon.
            /// </summary>
            private void AdjustByCenterLine(Line cLine, int edgeIdx)
            {
                //交点を法線に修正
                var edge = OffsetEdges[edgeIdx];
                var lftLine = OffsetEdges[(edgeIdx - 1 + OffsetEdges.Count) % OffsetEdges.Count];
                var rgtLine = OffsetEdges[(edgeIdx + 1) % OffsetEdges.Count];
                var lftP = GeomCalc.IntersectLine(cLine, lftLine);
                if (lftP != null && GeomCalc.IsContainedBy(Outer.Polygon, lftP, true, false))
                {
                    lftLine.P2.Set(lftP);
                    edge.P1.Set(lftP);
                }
                var rgtP = GeomCalc.IntersectLine(cLine, rgtLine);
                if (rgtP != null && GeomCalc.IsContainedBy(Outer.Polygon, rgtP, true, false))
                {
                    edge.P2.Set(rgtP);
                    rgtLine.P1.Set(rgtP);
                }
            }

            private List<Line> MakeTargetEdgesExcept(List<int> exIndexes)
            {
                List<Line> ret = new List<Line>(Edges);
                // The indices are sorted and then removed from the highest down, so each removal
                // does not shift the positions still to be removed.
                exIndexes.Sort();
                for (int i = exIndexes.Count - 1; i >= 0; i--)
                {
                    ret.RemoveAt(exIndexes[i]);
                }
                return ret;
            }

            #endregion
            #endregion
        }
        #endregion

        #region 一番近い頂点情報クラス

        /// <summary>
        /// Records a vertex closer than Offset to an offset edge, keyed by that edge's index.
        /// NearestVertexIndex is the index in Edges of the edge that starts at the vertex.
        /// </summary>
        protected class NearestVertexInfo
        {
            public int OffsetEdgeIndex { get; set; }
            public Line OffsetEdge { get; set; }
            public int NearestVertexIndex { get; set; }
            public PointD NearestVertex { get; set; }
            public double Distance { get; set; }
            public NearestVertexInfo()
            {
            }
        }

        #endregion
    }
}
