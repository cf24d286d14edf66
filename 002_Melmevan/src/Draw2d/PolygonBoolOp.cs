/*
 * Computes union, difference and intersection of two polygons by classifying edge pieces.
 * PrunePolygon splits each polygon's edges wherever they cross or overlap the other polygon's
 * edges. It then labels each piece Out, In, ShareIn or ShareOut relative to the other polygon, and
 * drops polygon1's shared pieces so each overlap appears once. Each AbstractCalc subclass removes
 * the labels its operation does not want. Execute then walks connected pieces from a start piece,
 * turning at each junction toward the closest clockwise or counter-clockwise neighbour according
 * to the start owner's orientation, and emits each loop that closes. PrunePolygonMutually instead
 * rebuilds each input's outline from the labelled pieces.
 */
using System;
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    public class PolygonBoolOp
    {
        #region properties
        /// <summary>
        /// The constructor always replaces this default with its argument.
        /// </summary>
        protected GeomCalc GeomCalc { get; set; } = new GeomCalc();

        #endregion

        #region constructors
        public PolygonBoolOp(GeomCalc geomCalc)
        {
            GeomCalc = geomCalc;
        }
        #endregion

        #region 公开操作
        /// <summary>合并；polygon1, polygon2不对自身造成影响</summary>
        /// <param name="polygon1"></param>
        /// <param name="polygon2"></param>
        /// <returns></returns>
        public List<Polygon> Add(Polygon polygon1, Polygon polygon2)
        {
            return new AddCalc(this, polygon1, polygon2).Execute();
        }

        /// <summary>多边形差运算; 从polygon1中减去polygon2 polygon1, polygon2不对自身造成影响</summary>
        /// <param name="polygon1"></param>
        /// <param name="polygon2"></param>
        /// <returns></returns>
        public List<Polygon> Subtract(Polygon polygon1, Polygon polygon2)
        {
            return new SubtractCalc(this, polygon1, polygon2).Execute();
        }

        /// <summary>多边形交运算 polygon1, polygon2不对自身造成影响</summary>
        /// <param name="polygon1"></param>
        /// <param name="polygon2"></param>
        /// <returns></returns>
        public List<Polygon> Intersect(Polygon polygon1, Polygon polygon2)
        {
            return new IntersectCalc(this, polygon1, polygon2).Execute();
        }

        /// <summary>修剪并互相插入重叠的直线，删除穿透的直线 polygon1, polygon2会相互影响</summary>
        /// <param name="polygon1"></param>
        /// <param name="polygon2"></param>
        /// <returns></returns>
        public List<Polygon> PrunePolygonMutually(Polygon polygon1, Polygon polygon2)
        {
            // Pieces of both polygons share one list; FindNewShapeOf picks out each owner's pieces
            // together with the shared ones.
            List<SegInfo> prunedList = PrunePolygon(polygon1, polygon2);

            // An entry is null when that owner yields no closed ring of at least three vertices.
            return new List<Polygon>() {
                FindNewShapeOf(polygon1, prunedList),
                FindNewShapeOf(polygon2, prunedList)
            };
        }
        #endregion

        #region 保护方法
        /// <summary>任选一个线段</summary>
        /// <returns></returns>
        protected SegInfo FindFirstSegInfo(object owner, List<SegInfo> segInfoes)
        {
            // Because PrunePolygon sorts by MinX, this returns the leftmost piece that qualifies,
            // or null when none does.
            return segInfoes.Find(i => i.Owner == owner || i.SegType == SegType.ShareIn || i.SegType == SegType.ShareOut);
        }

        /// <summary>
        /// This finds a piece of owner, or a shared piece, that touches the end of the previous
        /// piece. The piece is flipped when needed, so it starts at preSegInfo.Seg.P2.
        /// </summary>
        protected SegInfo SearchNextSegInfoFor(object owner, SegInfo preSegInfo, List<SegInfo> segInfoes)
        {
            foreach (var i in segInfoes)
            {
                // A shared piece is kept only once, so either owner may follow it.
                if (i.Owner != owner && i.SegType != SegType.ShareIn && i.SegType != SegType.ShareOut) continue;

                // In each pair of tests, the second condition rejects the previous piece itself
                // and its exact reverse, so the walk never turns straight back. Pieces are not
                // removed from the list here.
                if (GeomCalc.IsSamePoint(preSegInfo.Seg.P2, i.Seg.P1)
                    && !GeomCalc.IsSamePoint(preSegInfo.Seg.P1, i.Seg.P2))
                {
                    return new SegInfo(owner, new Line(preSegInfo.Seg.P2, i.Seg.P2), i.SegType);
                }

                if (GeomCalc.IsSamePoint(preSegInfo.Seg.P2, i.Seg.P2)
                    && !GeomCalc.IsSamePoint(preSegInfo.Seg.P1, i.Seg.P1))
                {
                    return new SegInfo(owner, new Line(preSegInfo.Seg.P2, i.Seg.P1), i.SegType);
                }
            }

            return null;
        }

        protected Polygon FindNewShapeOf(object owner, List<SegInfo> segInfoes)
        {
            SegInfo segInfo1 = FindFirstSegInfo(owner, segInfoes);
            if (segInfo1 == null) return null;

            Polygon rlt = new Polygon();
            // Each step appends the next piece's start point, which equals the previous piece's
            // end point.
            rlt.Add(segInfo1.Seg.P1);
            SegInfo lastSegInfo = segInfo1;
            do
            {
                lastSegInfo = SearchNextSegInfoFor(owner, lastSegInfo, segInfoes);
                if (lastSegInfo == null) return null;

                rlt.Add(lastSegInfo.Seg.P1);
            } while (!GeomCalc.IsSamePoint(lastSegInfo.Seg.P2, segInfo1.Seg.P1));


            if (rlt.VertexCount >= 3) return rlt;

            return null;
        }

        /// <summary>
        /// Requires segs sorted by MinX, as every caller ensures. The lower bound is always 0; only
        /// the right end is cut off. With MinX values [0, 3, 8] and l.MaxX = 5, the loop stops at
        /// index 2, giving [0, 2]. With l.MaxX = 10 it runs to 3, which is clamped to 2. The extra
        /// seg this may include still goes through the overlap and crossing tests.
        /// </summary>
        protected int[] CalcPruneableRange(List<Line> segs, Line l)
        {
            if (GeomCalc.Compare(segs[0].MinX, l.MaxX) > 0)
            {
                return new int[] { 0, -1 };// -1 indicate no prunable seg
            }

            int endIndex = 0;
            for (; endIndex < segs.Count; endIndex++)
            {
                Line seg = segs[endIndex];
                if (GeomCalc.Compare(seg.MinX, l.MaxX) > 0)
                {
                    break;
                }
            }

            return new int[] { 0, Math.Min(endIndex, segs.Count - 1) };
        }

        /// <summary>
        /// True when any candidate seg has a non-null overlap segment with l, that is, a collinear
        /// shared part.
        /// </summary>
        protected bool ExistOverlapSeg(Line l, List<Line> segs)
        {
            int[] range = CalcPruneableRange(segs, l);
            if (range[1] < range[0]) return false;

            for (int i = range[0]; i <= range[1]; i++)
            {
                if (GeomCalc.GetOverlapSegment(l, segs[i]) != null) return true;
            }

            return false;
        }

        /// <summary>
        /// Pruning guarantees a piece never crosses the other boundary in its interior, so one
        /// midpoint test can classify a non-shared piece as In or Out. For a shared piece, a probe
        /// point is moved off the midpoint along CounterClockwiseV, and then the other way. If
        /// either probe lies in both polygons, their interiors sit on the same side of the edge and
        /// the piece is ShareIn. Otherwise it is ShareOut, as for two squares touching along one
        /// edge.
        /// </summary>
        protected SegType CalcSegType(Polygon targetPolygon, Line targetSeg, Polygon polygon2, List<Line> segs2)
        {
            PointD seg1Center = targetSeg.Center;
            if (!ExistOverlapSeg(targetSeg, segs2))
            {
                if (GeomCalc.IsContainedBy(polygon2, seg1Center, true, false))
                {
                    return SegType.In;
                }
                else
                {
                    return SegType.Out;
                }
            }
            else
            {
                PointD v = targetSeg.CounterClockwiseV;
                // The offset of Tolerance + 0.5 keeps the probe off the shared edge itself.
                PointD pTest = GeomCalc.MovePoint(seg1Center, v, GeomCalc.Tolerance + 0.5);
                if (GeomCalc.IsContainedBy(polygon2, pTest, true, false) && GeomCalc.IsContainedBy(targetPolygon, pTest, true, false))
                {
                    return SegType.ShareIn;
                }

                else
                {
                    PointD v2 = new PointD(-v.X, -v.Y);
                    PointD pTest2 = GeomCalc.MovePoint(seg1Center, v2, GeomCalc.Tolerance + 0.5);
                    if (GeomCalc.IsContainedBy(polygon2, pTest2, true, false) && GeomCalc.IsContainedBy(targetPolygon, pTest2, true, false))
                    {
                        return SegType.ShareIn;
                    }
                    else
                    {
                        return SegType.ShareOut;
                    }
                }
            }
        }

        protected List<SegInfo> GetTargetPolygonSegInfoes(Polygon targetPolygon, List<Line> targetPolygonSegs, Polygon polygon2, List<Line> segs2)
        {
            List<SegInfo> rlt = new List<SegInfo>();

            // ExistOverlapSeg relies on MinX order. The caller's list is sorted in place.
            segs2.Sort(Line.MinXSorter.Instance);
            targetPolygonSegs.ForEach(i => 
            {
                SegType segType = CalcSegType(targetPolygon, i, polygon2, segs2);
                rlt.Add(new SegInfo(targetPolygon, i, segType));
            });

            return rlt;
        }

        protected List<SegInfo> PrunePolygon(Polygon polygon1, Polygon polygon2)
        {
            //cut seg list by comparing each other
            List<Line> seg1s = new List<Line>(polygon1.Edges);
            // PruneSegList's range relies on MinX order, and it re-sorts after every cut.
            seg1s.Sort(Line.MinXSorter.Instance);
            List<Line> seg2s;

            // Pieces produced by one edge go back into the list, so later edges of polygon2 can
            // cut them further.
            for (int i = 0; i < polygon2.EdgeCount; i++)
            {
                seg1s = PruneSegList(seg1s, polygon2.GetEdge(i));
            }

            // Cutting by polygon1's original edges is enough, since every piece of polygon1 lies
            // on one of them.
            seg2s = new List<Line>(polygon2.Edges);
            seg2s.Sort(Line.MinXSorter.Instance);
            for (int i = 0; i < polygon1.EdgeCount; i++)
            {
                seg2s = PruneSegList(seg2s, polygon1.GetEdge(i));
            }

            //determine segment belongings
            List<SegInfo> segInfoes = new List<SegInfo>();

            segInfoes.AddRange(GetTargetPolygonSegInfoes(polygon1, seg1s, polygon2, seg2s));
            // Each overlap is then represented only by polygon2's piece. Iterating backward keeps
            // RemoveAt from skipping entries.
            for (int i = segInfoes.Count - 1; i >= 0; i--)
            {
                if(segInfoes[i].SegType == SegType.ShareIn || segInfoes[i].SegType == SegType.ShareOut)
                {
                    segInfoes.RemoveAt(i);
                }
            }

            // Polygon2's pieces are classified against the already pruned pieces of polygon1.
            segInfoes.AddRange(GetTargetPolygonSegInfoes(polygon2, seg2s, polygon1, seg1s));

            // Uses SegInfo.CompareTo (the MinX of Seg), so index 0 holds the leftmost piece, which
            // Execute's default start relies on.
            segInfoes.Sort();

            return segInfoes;
        }

        /// <summary>
        /// Mutates and returns segs. Every seg in range is either kept, replaced by its overlap
        /// pieces, or split at a crossing point.
        /// </summary>
        protected List<Line> PruneSegList(List<Line> segs, Line l)
        {
            int[] range = CalcPruneableRange(segs, l);
            if (range[1] < range[0])
            {
                return segs;
            }

            // The segs in range are taken out of segs and replaced by their pieces.
            List<Line> pruneList = Util.SubList(segs, range[0], range[1]);
            segs.RemoveRange(range[0], range[1] - range[0] + 1);

            List<Line> newSegs = new List<Line>();
            pruneList.ForEach(l2 =>
            {
                List<Line> segList1 = GeomCalc.CutLineByOverlap(l2, l);
                if(segList1.Count > 0)
                {
                    newSegs.AddRange(segList1);
                }
                else
                {
                    // Only reached when l2 has no collinear overlap with l.
                    PointD p = GeomCalc.IntersectSeg(l, l2);
                    if (p == null)
                    {
                        newSegs.Add(l2);
                    }
                    else
                    {
                        // A crossing at an endpoint of l2 needs no split. For an interior
                        // crossing, l2 (0,0)-(4,0) with l vertical at x = 1 becomes (0,0)-(1,0)
                        // and (1,0)-(4,0).
                        if (GeomCalc.IsSamePoint(p, l2.P1) || GeomCalc.IsSamePoint(p, l2.P2))
                        {
                            newSegs.Add(l2);
                        }
                        else
                        {
                            newSegs.Add(new Line(l2.P1, p));
                            newSegs.Add(new Line(p, l2.P2));
                        }
                    }
                }
            });

            segs.AddRange(newSegs);
            // Restores the MinX order that the next call's range relies on.
            segs.Sort(Line.MinXSorter.Instance);

            return segs;
        }

        protected double CalcRadiumFromXPlusTo(Line l)
        {
            return GeomCalc.CalcRadium(l.P1, l.P2);
        }

        /// <summary>
        /// Candidates are all remaining pieces touching the current end point. The chosen piece is
        /// removed from segInfoes, so it cannot be reused. It is returned oriented to start at the
        /// junction, and unlike SearchNextSegInfoFor it keeps its own owner.
        /// </summary>
        protected SegInfo SearchNextSegInfo(SegInfo segInfo, List<SegInfo> segInfoes, bool clockWise)
        {
            var nextSegInfoes = SearchConnectTo(segInfo.Seg.P2, segInfoes);

            var nextSegInfo = clockWise
                    ? FindSegInfoClockWiseClosestTo(segInfo, nextSegInfoes)
                    : FindSegInfoCounterClockWiseClosestTo(segInfo, nextSegInfoes);

            if (nextSegInfo == null) return null;

            segInfoes.Remove(nextSegInfo);

            Line newSeg = GeomCalc.IsSamePoint(segInfo.Seg.P2, nextSegInfo.Seg.P1)
                ? new Line(nextSegInfo.Seg.P1, nextSegInfo.Seg.P2)
                : new Line(nextSegInfo.Seg.P2, nextSegInfo.Seg.P1);

            return new SegInfo(nextSegInfo.Owner, newSeg, nextSegInfo.SegType);
        }

        /// <summary>返回逆时针方向最靠近目标的线段</summary>
        /// <param name="baseSegInfo"></param>
        /// <param name="nextSegInfoes"></param>
        /// <returns></returns>
        protected virtual SegInfo FindSegInfoCounterClockWiseClosestTo(SegInfo baseSegInfo, List<SegInfo> nextSegInfoes)
        {
            // A single candidate is returned without any angle test.
            if (nextSegInfoes.Count == 0) return null;

            if (nextSegInfoes.Count == 1) return nextSegInfoes[0];

            // The base vector points back along the current piece, from its end toward its start.
            PointD baseVector = baseSegInfo.Seg.P2P1;
            SegInfo closestSegInfo = null;
            double minRadium = double.MaxValue;

            for (int i = 0; i < nextSegInfoes.Count; i++)
            {
                Line l = nextSegInfoes[i].Seg;

                //变成以baseSegInfo.p2为起点的向量
                if (GeomCalc.IsSamePoint(l.P2, baseSegInfo.Seg.P2))
                {
                    l = new Line(l.P2, l.P1);
                }

                PointD p1p2 = l.P1P2;
                double r = GeomCalc.CalcVectorRadium2PI(baseVector, p1p2);
                // Keeps the smallest CalcVectorRadium2PI angle from the base vector. Because the
                // comparison is <= with RadiumTolerance, a later candidate wins a tie.
                if (GeomCalc.Compare(r, minRadium, GeomCalc.RadiumTolerance) <= 0)
                {
                    closestSegInfo = nextSegInfoes[i];
                    minRadium = r;
                }
            }

            return closestSegInfo;
        }

        /// <summary>返回顺时针方向最靠近目标的线段</summary>
        /// <param name="baseSegInfo"></param>
        /// <param name="nextSegInfoes"></param>
        /// <returns></returns>
        protected virtual SegInfo FindSegInfoClockWiseClosestTo(SegInfo baseSegInfo, List<SegInfo> nextSegInfoes)
        {
            if (nextSegInfoes.Count == 0) return null;

            if (nextSegInfoes.Count == 1) return nextSegInfoes[0];

            PointD baseVector = baseSegInfo.Seg.P2P1;
            SegInfo closestSegInfo = null;
            double maxRadium = double.MinValue;

            for (int i = 0; i < nextSegInfoes.Count; i++)
            {
                Line l = nextSegInfoes[i].Seg;

                //变成以baseSegInfo.p2为起点的向量
                if (GeomCalc.IsSamePoint(l.P2, baseSegInfo.Seg.P2))
                {
                    l = new Line(l.P2, l.P1);
                }

                PointD p1p2 = l.P1P2;
                double r = GeomCalc.CalcVectorRadium2PI(baseVector, p1p2);
                // Mirror of the counter-clockwise search: keeps the largest angle, and a later
                // candidate also wins a tie here.
                if (GeomCalc.Compare(r, maxRadium, GeomCalc.RadiumTolerance) >= 0)
                {
                    closestSegInfo = nextSegInfoes[i];
                    maxRadium = r;
                }
            }

            return closestSegInfo;
        }

        /// <summary>
        /// Matches either endpoint, so direction is ignored; the caller re-orients the chosen
        /// piece.
        /// </summary>
        private List<SegInfo> SearchConnectTo(PointD p, List<SegInfo> segInfoes)
        {
            List<SegInfo> rlt = new List<SegInfo>();

            segInfoes.ForEach(i =>
            {
                if(GeomCalc.IsSamePoint(p, i.Seg.P1)
                    || GeomCalc.IsSamePoint(p, i.Seg.P2))
                {
                    rlt.Add(i);
                }
            });

            return rlt;
        }
        #endregion

        #region 内部类

        /// <summary>
        /// Out and In tell whether a non-shared piece lies outside or inside the other polygon.
        /// ShareIn marks an overlapping piece with both interiors on one side, and ShareOut one
        /// with the interiors on opposite sides.
        /// </summary>
        protected enum SegType
        {
            Out,
            In,
            ShareIn,
            ShareOut,
        }


        /// <summary>
        /// A pruned piece together with the polygon it came from (or the ring owner while tracing)
        /// and its label. Clone copies Seg deeply but shares Owner.
        /// </summary>
        protected class SegInfo : ICloneable, IComparable<SegInfo>
        {
            #region properties
            public object Owner { get; set; }
            public Line Seg { get; set; }
            public SegType SegType { get; set; }
            #endregion

            #region constructor
            public SegInfo(object owner, Line seg, SegType segType)
            {
                Owner = owner;
                Seg = seg;
                SegType = segType;
            }
            #endregion

            #region implement interface
            public object Clone()
            {
                SegInfo rlt = (SegInfo)MemberwiseClone();
                rlt.Seg = (Line)Seg.Clone();
                return rlt;
            }

            /// <summary>
            /// Orders by the MinX of Seg. List.Sort in PrunePolygon uses this.
            /// </summary>
            public int CompareTo(SegInfo o)
            {
                return Line.MinXSorter.Instance.Compare(Seg, o.Seg);
            }
            #endregion

            #region override 
            public override string ToString()
            {
                return string.Format("[{0}]{1}",SegType, Seg.ToString());
            }
            #endregion
        }

        protected class SegMinXSorter : IComparer<SegInfo>
        {
            public static readonly SegMinXSorter Instance = new SegMinXSorter();

            public int Compare(SegInfo x, SegInfo y)
            {
                return Line.MinXSorter.Instance.Compare(x.Seg, y.Seg);
            }
        }

        /// <summary>
        /// Shared tracing for the three operations: subclasses choose which labels to drop, and may
        /// choose which piece starts each loop.
        /// </summary>
        protected abstract class AbstractCalc
        {
            protected PolygonBoolOp Outer { get; set; }
            protected Polygon Polygon1 { get; set; }
            protected Polygon Polygon2 { get; set; }

            public AbstractCalc(PolygonBoolOp outer, Polygon polygon1, Polygon polygon2)
            {
                Outer = outer;
                Polygon1 = polygon1;
                Polygon2 = polygon2;
            }

            public virtual List<Polygon> Execute()
            {
                List<Polygon> rlt = new List<Polygon>();

                List<SegInfo> segInfoes = Outer.PrunePolygon(Polygon1, Polygon2);
                RemoveNouseableSeg(segInfoes);
                while (segInfoes.Count > 0)
                {
                    int oldCount = segInfoes.Count;
                    Polygon polygon = new Polygon();

                    SegInfo startSegInfo = FindAndRemoveStartSegInfo(segInfoes);
                    // The start piece's owner fixes the turn direction for the whole loop, so the
                    // output follows that polygon's winding.
                    bool clockWise = startSegInfo.Owner == Polygon1 ? Polygon1.IsClockwise : Polygon2.IsClockwise;

                    SegInfo seg = startSegInfo;
                    while (segInfoes.Count > 0)
                    {
                        // Each piece contributes its start point. When the loop closes, the
                        // closing piece's start is the last vertex, and the first vertex is not
                        // repeated.
                        polygon.Add(seg.Seg.P1);

                        seg = Outer.SearchNextSegInfo(seg, segInfoes, clockWise);
                        // A dead end discards this partial polygon; the pieces it already consumed
                        // are not returned to the list.
                        if (seg == null) break;


                        if (Outer.GeomCalc.IsSamePoint(seg.Seg.P2, startSegInfo.Seg.P1))
                        {
                            polygon.Add(seg.Seg.P1);
                            // Drops collinear vertices left behind where edges were split during
                            // pruning.
                            Outer.GeomCalc.RemoveVertexInSameLine(polygon);
                            rlt.Add(polygon);

                            break;
                        }
                    }

                    if (oldCount == segInfoes.Count)
                        break;
                }

                return rlt;
            }

            protected virtual SegInfo FindAndRemoveStartSegInfo(List<SegInfo> segInfoes)
            {
                // After the sort in PrunePolygon, index 0 is the leftmost remaining piece.
                SegInfo segInfo1 = segInfoes[0];
                segInfoes.RemoveAt(0);

                return segInfo1;
            }

            protected virtual void RemoveNouseableSeg(List<SegInfo> list)
            { }
        }

        protected class AddCalc : AbstractCalc
        {
            public AddCalc(PolygonBoolOp outer, Polygon polygon, Polygon polygon2)
                : base(outer, polygon, polygon2)
            { }

            /// <summary>
            /// Union keeps Out pieces of both polygons and ShareIn edges, which lie on the outer
            /// boundary. It drops In pieces and ShareOut edges, which are interior once two
            /// touching polygons are merged.
            /// </summary>
            protected override void RemoveNouseableSeg(List<SegInfo> segInfoes)
            {
                for (int i = segInfoes.Count - 1; i >= 0; i--)
                {
                    SegInfo segInfo = segInfoes[i];
                    if (SegType.In == segInfo.SegType || SegType.ShareOut == segInfo.SegType)
                    {
                        segInfoes.RemoveAt(i);
                    }
                }
            }
        }

        protected class IntersectCalc : AbstractCalc
        {
            public IntersectCalc(PolygonBoolOp outer, Polygon polygon, Polygon polygon2)
                : base(outer, polygon, polygon2)
            { }

            /// <summary>
            /// Intersection keeps In pieces and ShareIn edges, both of which bound the common
            /// region.
            /// </summary>
            protected override void RemoveNouseableSeg(List<SegInfo> segInfoes)
            {
                for (int i = segInfoes.Count - 1; i >= 0; i--)
                {
                    SegInfo segInfo = segInfoes[i];
                    if (SegType.Out == segInfo.SegType || SegType.ShareOut == segInfo.SegType)
                    {
                        segInfoes.RemoveAt(i);
                    }
                }
            }
        }

        protected class SubtractCalc : AbstractCalc
        {
            public SubtractCalc(PolygonBoolOp outer, Polygon polygon, Polygon polygon2)
                : base(outer, polygon, polygon2)
            { }

            /// <summary>
            /// Polygon2's Out pieces are removed beforehand, so any Out piece here belongs to
            /// polygon1. Starting there puts the walk on polygon1's boundary and uses its
            /// orientation.
            /// </summary>
            protected override SegInfo FindAndRemoveStartSegInfo(List<SegInfo> segInfoes)
            {
                for (int i = 0; i < segInfoes.Count; i++)
                {
                    SegInfo s = segInfoes[i];
                    if (s.SegType == SegType.Out)
                    {
                        segInfoes.RemoveAt(i);
                        return s;
                    }
                }

                return base.FindAndRemoveStartSegInfo(segInfoes);
            }

            /// <summary>
            /// Difference keeps polygon1's outside pieces, polygon2's inside pieces (which become
            /// the cut edges) and ShareOut edges, which stay on polygon1's outline. It drops
            /// ShareIn edges.
            /// </summary>
            protected override void RemoveNouseableSeg(List<SegInfo> segInfoes)
            {
                for (int i = segInfoes.Count - 1; i >= 0; i--)
                {
                    SegInfo segInfo = segInfoes[i];
                    if (SegType.ShareIn == segInfo.SegType)
                    {
                        segInfoes.RemoveAt(i);
                    }
                    else if (segInfo.Owner == Polygon1)
                    {
                        if (SegType.In == segInfo.SegType)
                        {
                            segInfoes.RemoveAt(i);
                        }
                    }
                    else if (segInfo.Owner == Polygon2)
                    {
                        if (SegType.Out == segInfo.SegType)
                        {
                            segInfoes.RemoveAt(i);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
