/*
 * Splits a polygon, or a polygon surface with holes, into pieces of three or four vertices. Split
 * works on a counter-clockwise clone. SplitByReentrant repeatedly cuts pieces along a diagonal
 * from a reflex vertex until no piece can be cut further. SplitByRectOrTriangle then fans each
 * piece with more than four vertices from its first vertex; a fan of a reflex-free piece gives
 * convex parts. For a surface, ConnectHoles first merges holes into the outer frame through
 * quadrilateral bridges, and the bridges themselves become extra pieces. All geometric tests go
 * through the injected GeomCalc.
 */
using Melmevan.Draw2d;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Draw2d
{
    /// <summary>
    ///     多边形凸四边形拆分器.
    /// </summary>
    public class PolygonConvexQuadSplitter
    {
        /// <summary>
        ///     <see cref="GeomCalc"/>.
        /// </summary>
        protected GeomCalc GeomCalc { get; set; }

        /// <summary>
        ///     构造函数.
        /// </summary>
        /// <param name="geomCalc"><see cref="GeomCalc"/>.</param>
        public PolygonConvexQuadSplitter(GeomCalc geomCalc)
        {
            GeomCalc = geomCalc;
        }

        #region Polygon

        /// <summary>
        ///     拆分多边形.
        /// </summary>
        /// <param name="polygon">多边形.</param>
        /// <returns>拆分后的多边形集合.</returns>
        public virtual List<Polygon> Split(Polygon polygon)
        {
            // 工作副本为逆时针.
            var wkPolygon = (Polygon)polygon.Clone();
            // FindReentrantIdx compares a directed angle with π, so it depends on a consistent
            // winding; counter-clockwise is the one used throughout.
            wkPolygon.SetClockwise(false);
            var splitByReentrant = SplitByReentrant(wkPolygon);

            // Second stage: each piece left by the reflex cuts is fanned into quads and triangles.
            return Split(splitByReentrant);
        }

        /// <summary>
        /// Concatenates the fan results of every piece in input order.
        /// </summary>
        private List<Polygon> Split(List<Polygon> wkPolygons)
        {
            var rlts = new List<Polygon>();
            foreach (var tmpPt in wkPolygons)
            {
                rlts.AddRange(SplitByRectOrTriangle(tmpPt));
            }

            return rlts;
        }

        #endregion

        #region Surface

        /// <summary>
        ///     拆分多边形面.
        /// </summary>
        /// <param name="surface">多边形面.</param>
        /// <returns>拆分后的多边形集合.</returns>
        public virtual List<Polygon> Split(PolygonSurface surface)
        {
            // Without holes the surface is handled as its outer frame alone.
            if (surface.InnerHoles.Count == 0)
            {
                return Split(surface.OutFrame);
            }

            var rlts = new List<Polygon>();
            // The list holds the bridge quadrilaterals first and the merged frame last; each is
            // cut at its reflex vertices before the fan step.
            var wkPolygons = ConnectHoles(surface);

            foreach (var wkPolygon in wkPolygons)
            {
                var splitByReentrant = SplitByReentrant(wkPolygon);
                rlts.AddRange(splitByReentrant);
            }

            return Split(rlts);
        }

        /// <summary>
        ///     拆分面.
        /// </summary>
        public virtual List<Polygon> ConnectHoles(PolygonSurface surface)
        {
            var rlt = new List<Polygon>();
            // Everything below reads and edits wkSurface, whose frame ring and hole list are
            // replaced as holes are merged.
            var wkSurface = surface.Clone() as PolygonSurface;
            // 轮廓为逆时针, 孔为顺时针.
            wkSurface.OutFrame.SetClockwise(false);
            // Opposite windings let a hole's ring be spliced into the frame's ring while the
            // result still runs in one direction.
            wkSurface.InnerHoles.ForEach(i => i.SetClockwise(true));

            // True if any vertex whose index is not in exIndexes lies in subPolygon, as
            // GeomCalc.IsContainedBy decides with both flags false.
            Func<List<PointD>, List<int>, Polygon, bool> containsBySubPolygon = (vertexes, exIndexes, subPolygon) =>
            {
                for (int i = 0; i < vertexes.Count; i++)
                {
                    if (exIndexes.Contains(i)) continue;

                    if (GeomCalc.IsContainedBy(subPolygon, vertexes[i], false, false))
                        return true;
                }
                return false;
            };

            // True if any given edge overlaps subPolygon according to GeomCalc.IsOverlapped.
            Func<List<Line>, Polygon, bool> overlapWithSubPolygon = (edges, subPolygon) =>
            {
                for (int i = 0; i < edges.Count; i++)
                {
                    if (GeomCalc.IsOverlapped(subPolygon, edges[i], false)) return true;
                }
                return false;
            };

            // Tries each edge of one hole in turn. The first edge whose bridge passes every check
            // is merged, and the method returns true. If none passes, it returns false and the
            // surface is left as it was.
            Func<int, bool> connectByHoleIdx = (holeIdx) =>
            {
                var hole = wkSurface.InnerHoles[holeIdx];
                var frame = wkSurface.OutFrame;

                for (var i = 0; i < hole.VertexCount; i++)
                {
                    // Wraps so the last hole edge joins the final vertex to vertex 0; with 4
                    // vertices, i = 3 gives idxA = 0.
                    var idxA = (i + 1) % hole.VertexCount;
                    var ptA = hole.Vertexes[i];
                    var ptB = hole.Vertexes[idxA];

                    // 计算孔两点的边中点，入分割线与这些边中点形成的线段必须完全在轮廓内.
                    var cPt = GeomCalc.CalcCenter(ptA, ptB);
                    var nearestEdgeIdx = 0;
                    var nearestDist = 0d;
                    // Only the frame edge nearest the midpoint of this hole edge is tried;
                    // nearestDist is not read afterwards.
                    GeomCalc.SelectNearestEdgeTo(cPt, frame.Edges, out nearestDist, out nearestEdgeIdx);

                    var frame_Idx1 = nearestEdgeIdx;
                    var frame_Idx2 = (frame_Idx1 + 1) % frame.VertexCount;
                    var frame_v1 = frame.Vertexes[frame_Idx1];
                    var frame_v2 = frame.Vertexes[frame_Idx2];
                    // Bridge order: frame edge v1 to v2, then hole edge A to B.
                    var wkPolygon = new Polygon(new List<PointD>{
                        frame_v1,
                        frame_v2,
                        ptA,
                        ptB
                    });

                    // A bridge is rejected when it encloses other frame or hole vertices or crosses
                    // other frame or hole edges. Then the next hole edge is tried.
                    if (containsBySubPolygon(frame.Vertexes, new List<int> { frame_Idx1, frame_Idx2 }, wkPolygon))
                        continue;

                    var hasVertexContained = false;
                    // Unlike the frame check, no vertex of another hole is exempt.
                    for (int j = 0; j < wkSurface.InnerHoles.Count; j++)
                    {
                        if (j == holeIdx) continue;

                        if (containsBySubPolygon(wkSurface.InnerHoles[j].Vertexes, new List<int> { }, wkPolygon))
                        {
                            hasVertexContained = true;
                            break;
                        }
                    }

                    if (hasVertexContained) continue;

                    // The copy keeps the list returned by frame.Edges untouched. The bridge's own
                    // frame edge is removed because the bridge lies on it.
                    var frameEdges = new List<Line>(frame.Edges);
                    frameEdges.RemoveAt(nearestEdgeIdx);
                    if (overlapWithSubPolygon(frameEdges, wkPolygon))
                        continue;

                    var havaLineOverlapped = false;
                    for (int j = 0; j < wkSurface.InnerHoles.Count; j++)
                    {
                        if (j == holeIdx) continue;

                        if (overlapWithSubPolygon(wkSurface.InnerHoles[j].Edges, wkPolygon))
                        {
                            havaLineOverlapped = true;
                            break;
                        }
                    }

                    if (havaLineOverlapped) continue;

                    // The bridge becomes an output piece of its own, separate from the merged
                    // frame.
                    rlt.Add(wkPolygon);
                    //合并一个孔之后，会将这个孔的顶点从idxA起插入到 wkSurface.OutFrame.Vertexes 中.
                    var vertexes = new ListEx<PointD>();
                    // New ring: frame_v1, then every hole vertex from idxA on with wrap, then the
                    // frame from frame_Idx2 on. The frame loop takes VertexCount - 1 vertices, so
                    // frame_v1 is not repeated. The chosen frame edge and hole edge drop out and
                    // are replaced by the bridge's two sides. Example: frame 0..3, edge 1 chosen,
                    // hole a, b, c with i = 2 (idxA = 0) gives 1, a, b, c, 2, 3, 0.
                    vertexes.Add(frame.Vertexes[frame_Idx1]);
                    for (var j = 0; j < hole.Vertexes.Count; j++)
                    {
                        var ptIdx = (idxA + j) % hole.Vertexes.Count;
                        vertexes.Add(hole.Vertexes[ptIdx]);
                    }
                    for (var j = 0; j < frame.Vertexes.Count - 1; j++)
                    {
                        var ptIdx = (frame_Idx2 + j) % frame.Vertexes.Count;
                        vertexes.Add(frame.Vertexes[ptIdx]);
                    }
                    wkSurface.OutFrame.Vertexes = vertexes;
                    // Removing the hole shifts the indexes of later holes, which is why the caller
                    // walks holes from the end.
                    wkSurface.InnerHoles.RemoveAt(holeIdx);
                    return true;
                }

                return false;
            };

            // The loop runs until every hole has been merged, or until a pass merges none.
            while (wkSurface.InnerHoles.Count > 0)
            {
                // A hole that cannot be bridged in one pass may succeed in a later pass, after
                // other merges have reshaped the frame.
                var hasConnected = false;
                for (int i = wkSurface.InnerHoles.Count - 1; i >= 0; i--)
                {
                    if (connectByHoleIdx(i)) hasConnected = true;
                }
                if (!hasConnected) break;
            }

            // Holes that never found a bridge stay in wkSurface.InnerHoles and do not reach the
            // result; the merged frame is always the last element.
            rlt.Add(wkSurface.OutFrame);
            return rlt;
        }

        #endregion

        #region Utils

        /// <summary>
        ///     使用反射点分割多边形.
        /// </summary>
        /// <param name="polygon">多边形.</param>
        /// <returns>拆分后的多边形集合.</returns>
        public virtual List<Polygon> SplitByReentrant(Polygon polygon)
        {
            // rlt collects finished pieces; dstPolygons is the work queue, seeded with the input.
            var rlt = new List<Polygon>();

            //1. 求多边形的反射点集合.
            var dstPolygons = new List<Polygon> { polygon };
            int reentrantIdx = 0;
            // Looks for the first reflex vertex at or after startIdx. Returns true when the piece
            // is finished, because it has no reflex vertex and is added to rlt, or when it was cut
            // in two and both halves were queued. Returns false when the found vertex has no
            // usable diagonal. It writes the shared reentrantIdx, which the outer loop then
            // advances.
            Func<Polygon, int, bool> splitByPointIdx = (wkPolygon, startIdx) =>
            {
                // 求反射点.
                reentrantIdx = FindReentrantIdx(wkPolygon, startIdx);

                // 没有反射点, 返回.
                if (reentrantIdx == -1)
                {
                    rlt.Add(wkPolygon);
                    return true;
                }

                var diagonalIdx = FindDiagonalIdx(wkPolygon, reentrantIdx);
                if (diagonalIdx != -1)
                {
                    // 从反射点(反射角顶点)和对角点拆分多边形.
                    dstPolygons.AddRange(SplitByDiagonal(wkPolygon, reentrantIdx, diagonalIdx));
                    return true;
                }

                return false;
            };

            //2. 根据反射点拆分多边形.
            var hasFound = true;
            // New halves are appended to dstPolygons during a pass and need a pass of their own.
            while (hasFound)
            {
                // A finished piece also sets hasFound, so the loop ends only after a pass that
                // finds the queue empty or cuts nothing.
                hasFound = false;
                // Walking down keeps indexes valid: halves are appended past i, and the current
                // piece is removed at i.
                for (int i = dstPolygons.Count - 1; i >= 0; i--)
                {
                    var wkPolygon = dstPolygons[i];
                    reentrantIdx = 0;
                    var isSplit = false;
                    // reentrantIdx is also the loop cursor. After a reflex vertex without a
                    // diagonal it is moved one past that vertex, so the search resumes at the next
                    // vertex.
                    while (reentrantIdx < wkPolygon.VertexCount)
                    {
                        isSplit = splitByPointIdx(wkPolygon, reentrantIdx);
                        if (isSplit) { hasFound = true; break; }

                        reentrantIdx++;
                    }
                    // Here every reflex vertex lacked a diagonal, so the piece is kept uncut.
                    // Pieces with no reflex vertex were already added inside the lambda.
                    if (!isSplit) rlt.Add(wkPolygon);
                    dstPolygons.RemoveAt(i);
                }
            }

            return rlt;
        }

        /// <summary>
        ///     查找反射点.
        /// </summary>
        /// <param name="polygon">多边形.</param>
        /// <param name="startIdx">起始顶点索引.</param>
        /// <returns>反射点索引.</returns>
        private int FindReentrantIdx(Polygon polygon, int startIdx)
        {
            // A triangle has no reflex vertex, so no search is needed.
            if (polygon.VertexCount == 3) { return -1; //三角形无反射
            }

            var vertexes = polygon.Vertexes;
            var prvIdx = polygon.VertexCount - 1;
            for (var i = startIdx; i < vertexes.Count; i++)
            {
                var nextIdx = (i + 1) % vertexes.Count;

                var prvVertex = vertexes[prvIdx] - vertexes[i];
                var nextVertex = vertexes[nextIdx] - vertexes[i];

                // 连接反射点的两条边之间的夹角大于Π.
                if (GeomCalc.Compare(GeomCalc.CalcVectorRadium2PI(nextVertex, prvVertex), Math.PI, GeomCalc.RadiumTolerance) > 0)
                {
                    return i;
                }

                prvIdx = i;
            }

            // -1 means no reflex vertex was found from startIdx to the end; indexes before
            // startIdx are not searched.
            return -1;
        }

        /// <summary>
        ///     查找对角点.
        /// </summary>
        /// <param name="polygon">多边形.</param>
        /// <param name="reentrantIdx">反射点.</param>
        /// <returns>取得对角点.</returns>
        private int FindDiagonalIdx(Polygon polygon, int reentrantIdx)
        {
            var vertexes = polygon.Vertexes;

            //跳过反射点及其前后相邻的点.
            var maxIdx = vertexes.Count - 3;
            // Candidates run forward from reentrantIdx + 2, VertexCount - 3 of them, so the vertex
            // and both its neighbours are skipped. With 6 vertices and reentrantIdx 4, idx takes
            // 0, 1, 2.
            for (var i = 0; i < maxIdx; i++)
            {
                var idx = (reentrantIdx + i + 2) % vertexes.Count;
                var diagonalLine = new Line(vertexes[idx], vertexes[reentrantIdx]);
                // 对角线不能经过其他顶点.
                if (GeomCalc.IsContainedBy(polygon, diagonalLine, true) && !vertexes.Exists(v => GeomCalc.IsOnEdge(diagonalLine, v, false)))
                {
                    return idx;
                }
            }

            // -1 leaves this reflex vertex unsplit, and the caller moves on to the next one.
            return -1;
        }

        /// <summary>
        ///     按对角线拆分多边形.
        /// </summary>
        /// <param name="polygon">多边形.</param>
        /// <param name="reentrantIdx">反射点索引.</param>
        /// <param name="diagonalIdx">对角点索引.</param>
        /// <returns>拆分后的两个多边形.</returns>
        private List<Polygon> SplitByDiagonal(Polygon polygon, int reentrantIdx, int diagonalIdx)
        {
            var vertexes = polygon.Vertexes;

            // minIdx holds the larger of the two indexes and maxIdx the smaller.
            var minIdx = Math.Max(reentrantIdx, diagonalIdx);
            var maxIdx = Math.Min(reentrantIdx, diagonalIdx);

            var subPolygon = new Polygon();
            // First piece: the vertices from the smaller index to the larger, both included; for 6
            // vertices with indexes 1 and 4 this is 1, 2, 3, 4.
            for (var i = maxIdx; i <= minIdx; i++)
            {
                subPolygon.Add(vertexes[i]);
            }

            var rltPolygon = new Polygon();
            // Second piece: the smaller index, then from the larger index onward with wrap until
            // the smaller one comes up again, giving 1, 4, 5, 0 in the same example, so both
            // pieces share the diagonal.
            rltPolygon.Add(vertexes[maxIdx]);
            for (var i = minIdx; i != maxIdx; i = (i + 1) % vertexes.Count)
            {
                rltPolygon.Add(vertexes[i]);
            }

            return new List<Polygon> { subPolygon, rltPolygon };
        }

        /// <summary>
        ///     多边形拆分为四边形和三角形.
        /// </summary>
        /// <param name="polygon">多边形.</param>
        /// <returns>拆分的集合.</returns>
        private List<Polygon> SplitByRectOrTriangle(Polygon polygon)
        {
            var rlts = new List<Polygon>();
            // Triangles and quads pass through unchanged, as do pieces with fewer than three
            // vertices.
            if (polygon.VertexCount <= 4)
            {
                rlts.Add(polygon);
                return rlts;
            }

            // Fans from vertex 0: each piece is vertex 0 plus up to three consecutive vertices,
            // and neighbouring pieces share an edge. Seven vertices give 0,1,2,3, then 0,3,4,5,
            // then 0,5,6.
            var tmpPolygon = new Polygon();
            tmpPolygon.Add(polygon.Vertexes[0]);
            for (var i = 1; i < polygon.VertexCount; i++)
            {
                tmpPolygon.Add(polygon.Vertexes[i]);

                var isLastIdx = i == polygon.VertexCount - 1;
                // 拆分： 保证每个多边形的顶点为3或4.
                if (tmpPolygon.VertexCount == 4 || isLastIdx)
                {
                    rlts.Add(tmpPolygon);

                    if (isLastIdx)
                    {
                        tmpPolygon = null;
                    }
                    else
                    {
                        //下一个多边形从首顶点和前一个多边形的末顶点开始.
                        tmpPolygon = new Polygon();
                        tmpPolygon.Add(polygon.Vertexes[0]);
                        tmpPolygon.Add(polygon.Vertexes[i]);
                    }
                }
            }

            return rlts;
        }

        #endregion
    }
}
