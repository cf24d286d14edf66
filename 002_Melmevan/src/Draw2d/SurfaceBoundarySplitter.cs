/*
 * Divides a polygon surface into the closed regions formed by its outline, its holes and a set of
 * split lines. Exetute cuts each outline and hole edge at the split lines, adds the split lines
 * themselves, and stores all of these as kind-tagged segments in AllSegs; FindCutPolygons then
 * walks that shared list. Each walk starts at a boundary segment and follows connected segments
 * until it returns to its start point, choosing among branches by angle according to whether the
 * outline runs clockwise. Boundary segments are removed from AllSegs as they are used, while split
 * lines stay, so both regions beside a split line can include it.
 */
using System;
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 面の枠線分割分
    /// </summary>
    public class SurfaceBoundarySplitter
    {
        /// <summary>
        /// 面オブジェクト
        /// </summary>
        protected PolygonSurface Surface { get; set; }

        /// <summary>
        /// 分割線
        /// </summary>
        protected List<Line> SplitLines { get; set; }

        /// <summary>
        /// すべての弧区間
        /// </summary>
        protected List<Seg> AllSegs { get; set; }

        /// <summary>
        /// 外周線の向きが時計回りか 2023/08/13
        /// </summary>
        protected bool IsClockwise { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="splitLines"></param>
        public SurfaceBoundarySplitter(GeomCalc geomCalc, PolygonSurface surface, List<Line> splitLines)
        {
            // IsClockwise is read once here, so the turn rule used by every walk follows the
            // outline's orientation at construction time.
            GeomCalc = geomCalc;
            this.Surface = surface;
            this.SplitLines = splitLines;

            // 20230813
            IsClockwise = surface.OutFrame.IsClockwise;
            
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <returns></returns>
        public List<Polygon> Exetute()
        {
            // AllSegs is rebuilt on each call, so Exetute can run again on the same surface and
            // split lines.
            AllSegs = new List<Seg>();

            //1. 面の外周線を分割線で分割
            //2. 面の穴を分割戦で分割（NOTE: 現時点では2つ以上に分割される想定はしていません）
            //3. 各分割線を全弧区間に組み込む
            //4. 全弧区間の中から分割線を使って閉じられる線を見つける
            //5. 4の線が閉じられなくなるまで実行を繰り返す

            SplitOutFrameBySplitLine();
            SplitInnerHolesBySplitLine();
            SplitLines.ForEach(l => AllSegs.Add(new Seg(SegKind.SplitLine, l)));

            return FindCutPolygons();
        }

        /// <summary>
        /// 分割すべき領域のを見つける
        /// </summary>
        /// <returns></returns>
        protected virtual List<Polygon> FindCutPolygons()
        {
            var ret = new List<Polygon>();

            // Each pass takes the first boundary segment still in AllSegs as the start of a new
            // region. The loop stops when none remain or when a walk cannot close, and the regions
            // found up to then are returned.
            while (true)
            {
                int i = AllSegs.FindIndex(s => s.Kind != SegKind.SplitLine);

                if (i == -1)
                {
                    break;
                }

                var seg = AllSegs[i];
                AllSegs.RemoveAt(i);

                var poly = FindBoundaryFrom(seg);
                if (poly == null)
                {
                    break;
                }

                ret.Add(poly);
            }

            return ret;
        }

        /// <summary>
        /// １弧区間から閉じたポリゴンを見つける
        /// </summary>
        /// <param name="seg0"></param>
        /// <returns></returns>
        protected virtual Polygon FindBoundaryFrom(Seg seg0)
        {
            // Points collect the start of each segment walked: a square walked A→B, B→C, C→D, D→A
            // gives A, B, C, D. The walk ends when a segment's end coincides with seg0's start, so
            // the closing point is not repeated. A dead end returns null.
            var points = new List<PointD>();
            points.Add(seg0.P1);

            var preSeg = seg0;
            while (true)
            {
                var seg = GetNextSeg(preSeg);
                if (seg == null)
                {
                    return null;
                }

                points.Add(seg.P1);

                if (GeomCalc.IsSamePoint(seg0.P1, seg.P2))
                {
                    return new Polygon(points);
                }

                preSeg = seg;
            }
        }

        /// <summary>
        /// preSegから領域境界を辿る
        /// </summary>
        /// <param name="preSeg"></param>
        /// <returns></returns>
        protected virtual Seg GetNextSeg(Seg preSeg)
        {
           
            var indexes = new List<int>();
            var foundSegs = FindAllConnectWith(preSeg, indexes);
            if (indexes.Count == 0)
            {
                //見つからない
                return null;
            }

            // A single candidate is taken without an angle test. When it is a boundary segment, it
            // is removed at its AllSegs index so no later walk reuses it.
            if (indexes.Count == 1)
            {
                //一箇所しか見つからない
                var ret = foundSegs[0];
                if (ret.Kind != SegKind.SplitLine)
                {
                    AllSegs.RemoveAt(indexes[0]);
                }

                return ret;
            }

            // 外周線の向きにより処理を変える 20230813

            if (!IsClockwise)
            {
                // With two or more candidates, the orientation picks the rule: the
                // counterclockwise rule takes the smallest angle and the clockwise rule takes the
                // largest.
                return GetNextSegByCounterClockwise(preSeg, foundSegs, indexes);
            }
            else
            {                
                return GetNextSegByClockwise(preSeg, foundSegs, indexes);
            }
        }

        /// <summary>
        /// preSegから領域境界を辿る 20230813
        /// 外周線の向きが下記のいずれかと仮定
        ///  時計回り
        /// </summary>
        /// <param name="preSeg"></param>
        /// <returns></returns>
        protected virtual Seg GetNextSegByClockwise(Seg preSeg, List<Seg> foundSegs, List<int> indexes)
        {
            // The incoming direction is reversed, and the candidate with the largest angle from
            // its own direction round to the reversed one is taken: the sharpest right turn, which
            // keeps the region on the right of a clockwise outline.
            var q = preSeg.P2P1;
            int maxIdx = -1;
            Seg ret1 = null;
            var maxRad = double.MinValue;
            for (int k = 0; k < foundSegs.Count; k++)
            {
                var seg = foundSegs[k];
                var p = seg.P1P2;

                var rad = GeomCalc.CalcVectorRadium2PI(p, q);
                // A zero angle, which means running back along preSeg, is raised to 2π.
                if (Melmevan.Draw2d.GeomCalc.Compare(rad, 0, this.GeomCalc.RadiumTolerance) == 0)
                {
                    rad = 2 * Math.PI;
                }

                // Because the comparison uses the tolerance, a later candidate replaces the pick
                // only when its angle is larger by more than RadiumTolerance; on near-ties the
                // candidate found earlier in AllSegs wins.
                if (Melmevan.Draw2d.GeomCalc.Compare(rad, maxRad, this.GeomCalc.RadiumTolerance) > 0)
                {
                    maxIdx = indexes[k];
                    ret1 = seg;
                    maxRad = rad;
                }
            }

            if (maxIdx == -1)
            {
                return null;
            }

            // maxIdx is an AllSegs index taken before any removal in this call, so it still points
            // at the chosen segment.
            if (ret1.Kind != SegKind.SplitLine)
            {
                AllSegs.RemoveAt(maxIdx);
            }
          
            return ret1;            
        }

        /// <summary>
        ///  preSegから領域境界を辿る（逆） 20230813
        /// 外周線の向きが下記のいずれかと仮定
        ///  反時計回り
        /// </summary>
        /// <param name="preSeg"></param>
        /// <returns></returns>
        protected virtual Seg GetNextSegByCounterClockwise(Seg preSeg, List<Seg> foundSegs, List<int> indexes)
        {
            // Mirror of the clockwise rule: the candidate with the smallest angle from its own
            // direction round to the reversed incoming one is taken, and angles within tolerance
            // of zero count as exactly zero.
            var q = preSeg.P2P1;
            int minIdx = -1;
            Seg ret = null;
            var minRad = double.MaxValue;
            for (int i = 0; i < foundSegs.Count; i++)
            {
                var seg = foundSegs[i];
                var p = seg.P1P2;

                var rad = GeomCalc.CalcVectorRadium2PI(p, q);
                if (Melmevan.Draw2d.GeomCalc.Compare(rad, 0, this.GeomCalc.RadiumTolerance) == 0)
                {
                    rad = 0;
                }

                // As in the clockwise case, near-equal angles keep the earlier candidate.
                if (Melmevan.Draw2d.GeomCalc.Compare(rad, minRad, this.GeomCalc.RadiumTolerance) < 0)
                {
                    minRad = rad;
                    ret = seg;
                    minIdx = indexes[i];
                }
            }

            if (minIdx == -1)
            {
                return null;
            }

            if (ret.Kind != SegKind.SplitLine)
            {
                AllSegs.RemoveAt(minIdx);
            }

            return ret;
        }


        /// <summary>
        /// Pに繋がる弧を見つける
        /// </summary>
        /// <param name="P"></param>
        /// <returns></returns>
        protected virtual List<Seg> FindAllConnectWith(Seg preSeg, List<int> indexes = null)
        {
            // Returns a fresh Seg for each segment touching preSeg.P2, oriented to start there. It
            // fills indexes with the matching AllSegs positions in the same order; passing null
            // for indexes skips that list.
            var ret = new List<Seg>();

            indexes?.Clear();

            var P = preSeg.P2;

            for (int i = 0; i < AllSegs.Count; i++)
            {
                var seg = AllSegs[i];

                if (GeomCalc.IsSamePoint(seg.P1, P))
                {
                    // A segment whose far end is preSeg.P1 is preSeg itself or lies on top of it,
                    // so it is skipped to keep the walk from reversing.
                    if (GeomCalc.IsSamePoint(seg.P2, preSeg.P1))
                    {
                        //同一弧区間
                        continue;
                    }

                    if (indexes != null)
                    {
                        indexes.Add(i);
                    }

                    ret.Add(new Seg(seg.Kind, seg.P1, seg.P2));
                }
                else if (GeomCalc.IsSamePoint(seg.P2, P))
                {
                    if (GeomCalc.IsSamePoint(seg.P1, preSeg.P1))
                    {
                        //同一弧区間
                        continue;
                    }

                    if (indexes != null)
                    {
                        indexes.Add(i);
                    }

                    // A segment stored the other way round, say as (Q, P), is returned as (P, Q),
                    // so every candidate points away from the junction.
                    ret.Add(new Seg(seg.Kind, seg.P2, seg.P1));
                }
            }

            return ret;
        }

        /// <summary>
        /// 穴も分割する
        /// </summary>
        protected virtual void SplitInnerHolesBySplitLine()
        {
            var innerHoles = this.Surface.InnerHoles;

            foreach (var hole in innerHoles)
            {
                var lines = hole.Edges;
                foreach (var line in lines)
                {
                    // Each piece of a hole edge is tagged InnerHole and, like an outline piece, is
                    // consumed by the first walk that uses it.
                    GeomCalc.CutSegBySplitSegs(line, SplitLines).ForEach(l => AllSegs.Add(new Seg(SegKind.InnerHole, l)));
                }
            }
        }

        /// <summary>
        /// 外周線を分割する
        /// </summary>
        protected virtual void SplitOutFrameBySplitLine()
        {
            var lines = this.Surface.OutFrame.Edges;

            for (int i = 0; i < lines.Count; i++)
            {
                // Outline pieces are added to AllSegs before hole pieces, and removal keeps the
                // list order, so walks start from outline segments while any remain.
                GeomCalc.CutSegBySplitSegs(lines[i], SplitLines).ForEach(l => AllSegs.Add(new Seg(SegKind.OutFrame, l)));
            }
        }

        /// <summary>
        /// 弧区間
        /// </summary>
        protected enum SegKind
        {
            OutFrame,
            SplitLine,
            InnerHole
        }

        /// <summary>
        /// 線分種別
        /// </summary>
        protected class Seg : Line
        {
            public SegKind Kind { get; set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="kind"></param>
            public Seg(SegKind kind) : base(0, 0, 0, 0)
            {
                // This constructor leaves a zero-length segment at the origin.
                this.Kind = kind;
            }

            public Seg(SegKind kind, PointD p1, PointD p2) : base(p1.X, p1.Y, p2.X, p2.Y)
            {
                this.Kind = kind;
            }

            public Seg(SegKind kind, Line l) : this(kind, l.P1, l.P2) { }

            public override string ToString()
            {
                return $"[{ this.Kind}]"  + base.ToString();
            }
        }

        protected GeomCalc GeomCalc { get; set; }
    }
}
