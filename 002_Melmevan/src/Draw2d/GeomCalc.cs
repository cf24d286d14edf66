/*
 * Provides 2D geometry that treats near values as equal: coordinates and lengths go through
 * Compare with this instance's Tolerance, and angles go through RadiumTolerance. Static members
 * handle tolerance-free work and matrix transforms, which change the objects passed in.
 * Point-in-shape tests rest on Locate, which returns 1, 0 or -1 for inside, on the boundary or
 * outside; IsIn turns that code into a bool for a given onLine. Segment tests cut the segment at
 * each boundary crossing (CalcCutPoints), locate each piece by its midpoint (LocatePieces), and
 * then require all pieces, any piece or only the inner pieces. The only instance state is
 * Tolerance, and Instance is one shared object, so setting Tolerance on it affects every caller
 * that uses it.
 */
namespace Melmevan.Draw2d
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// ２次元の幾何計算を提供します。座標の比較は<see cref="Tolerance"/>、角度の比較は
    /// <see cref="RadiumTolerance"/>の誤差を許容します。
    /// </summary>
    public class GeomCalc
    {
        #region property

        /// <summary>
        /// 既定の許容誤差で計算するインスタンスを取得します。
        /// </summary>
        public static GeomCalc Instance { get; } = new GeomCalc();

        /// <summary>
        /// 座標（長さ）の許容誤差を取得または設定します。
        /// </summary>
        public double Tolerance { get; set; } = 0.1;

        /// <summary>
        /// 角度（ラジアン）の許容誤差を取得します。
        /// </summary>
        public double RadiumTolerance { get; } = 1e-6;

        #endregion property

        #region static

        /// <summary>
        /// 許容誤差内で２つの値を比較します。
        /// </summary>
        /// <returns>差が許容誤差以内なら0、v1が小さければ-1、大きければ1</returns>
        public static int Compare(double v1, double v2, double tolerance)
        {
            // A difference exactly equal to the tolerance counts as equal. With tolerance 0.1,
            // Compare(2.0, 2.05) gives 0 and Compare(2.0, 2.5) gives -1.
            if (Math.Abs(v1 - v2) <= tolerance)
            {
                return 0;
            }

            return v1 < v2 ? -1 : 1;
        }

        /// <summary>
        /// ２つの矩形を囲む矩形を返します。幅と高さがともに0の矩形は空として扱います。
        /// </summary>
        public static RectangleD Merge(RectangleD r1, RectangleD r2)
        {
            // A rectangle is empty only when both width and height are at most 0, so a zero-width
            // but tall rectangle still counts. If r1 is empty the result is a clone of r2, or null
            // when r2 is null.
            if (r1 == null || (r1.Width <= 0 && r1.Height <= 0))
            {
                return (RectangleD)r2?.Clone();
            }

            // UnionWith is called on a clone rather than on r1 itself.
            var rlt = (RectangleD)r1.Clone();
            if (r2 != null && (r2.Width > 0 || r2.Height > 0))
            {
                rlt.UnionWith(r2);
            }

            return rlt;
        }

        /// <summary>
        /// 点を行列で変換します。
        /// </summary>
        public static void Transform(Matrix matrix, PointD p)
        {
            // Elements holds m11, m12, m21, m22, dx, dy, and points are row vectors. A translation
            // by (5,0) has elements {1,0,0,1,5,0}, so (2,3) becomes (7,3). x and y are saved first
            // because both new values need the old ones.
            var e = matrix.Elements;
            var x = p.X;
            var y = p.Y;
            p.Set(e[0] * x + e[2] * y + e[4], e[1] * x + e[3] * y + e[5]);
        }

        /// <summary>
        /// 点の配列を行列で変換します。
        /// </summary>
        public static void Transform(Matrix matrix, PointD[] points)
        {
            // Each element is changed in place, so a PointD object that appears twice in the array
            // is transformed twice.
            foreach (var p in points)
            {
                Transform(matrix, p);
            }
        }

        /// <summary>
        /// 線分の始点と終点を行列で変換します。
        /// </summary>
        public static void Transform(Matrix matrix, Line line)
        {
            // Transforms whatever objects P1 and P2 return, through the single-point overload.
            Transform(matrix, line.P1);
            Transform(matrix, line.P2);
        }

        /// <summary>
        /// 矩形を行列で変換します。
        /// </summary>
        public static void Transform(Matrix matrix, RectangleD rect)
        {
            rect.Transform(matrix);
        }

        /// <summary>
        /// 多角形を行列で変換します。変換した頂点の新しいリストに置き換えるので、元の頂点リストを持つ
        /// スナップショットで元に戻せます。
        /// </summary>
        public static void Transform(Matrix matrix, Polygon polygon)
        {
            // Each vertex is copied before it is transformed, so the original vertex objects are
            // left unchanged when the new list replaces the old one.
            var vertexes = new ListEx<PointD>();
            foreach (var v in polygon.Vertexes)
            {
                var p = new PointD(v);
                Transform(matrix, p);
                vertexes.Add(p);
            }

            polygon.Vertexes = vertexes;
        }

        /// <summary>
        /// 円弧を行列で変換します。半径は変換後の中心と始点の距離、開始角は変換後の始点の角度になります。
        /// 鏡映する行列では向きが逆になるので、変換後の終点を開始角にします。
        /// </summary>
        public static void Transform(Matrix matrix, Arc arc)
        {
            var e = matrix.Elements;
            var start = arc.StartPoint;
            var end = arc.EndPoint;
            var center = new PointD(arc.Center);
            Transform(matrix, center);
            Transform(matrix, start);
            Transform(matrix, end);

            // A negative determinant means the matrix mirrors. Mirroring across the X axis turns
            // an arc from 0° to 90° into one from 270° to 360°, so the transformed end (0,-r) at
            // -90° gives the new start angle of 270.
            var v = (e[0] * e[3] - e[1] * e[2]) < 0 ? end - center : start - center;
            var degree = Math.Atan2(v.Y, v.X) * 180 / Math.PI;
            arc.Center = center;
            // Only the distance to the transformed start is used, so a non-uniform scale still
            // gives a circular arc through that start point.
            arc.Radius = (start - center).Length;
            // Atan2 gives degrees in (-180, 180]. Adding 360 to negative values maps the start
            // angle into [0, 360).
            arc.StartDegree = degree < 0 ? degree + 360 : degree;
        }

        #endregion static

        #region 計測

        /// <summary>
        /// 許容誤差内で２つの値を比較します。
        /// </summary>
        public int Compare(double v1, double v2)
        {
            // Uses this instance's current Tolerance.
            return Compare(v1, v2, Tolerance);
        }

        /// <summary>
        /// ２点が許容誤差内で同じ位置かどうか。
        /// </summary>
        public bool IsSamePoint(PointD p1, PointD p2)
        {
            // Each axis is compared on its own, so at tolerance 0.1 the points (0,0) and (0.1,0.1)
            // count as the same even though they are about 0.141 apart.
            return Compare(p1.X, p2.X) == 0 && Compare(p1.Y, p2.Y) == 0;
        }

        /// <summary>
        /// ２点間の距離を返します。
        /// </summary>
        public double CalcLength(PointD p1, PointD p2)
        {
            return (p2 - p1).Length;
        }

        /// <summary>
        /// 点を順に結んだ折れ線の長さを返します。
        /// </summary>
        public double CalcLength(List<PointD> points)
        {
            var rlt = 0d;
            // A list with fewer than two points gives 0.
            for (int i = 0; i < points.Count - 1; i++)
            {
                rlt += CalcLength(points[i], points[i + 1]);
            }

            return rlt;
        }

        /// <summary>
        /// ２点の中点を返します。
        /// </summary>
        public PointD CalcCenter(PointD p1, PointD p2)
        {
            return new PointD((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
        }

        /// <summary>
        /// p1からp2へのベクトルのX軸正方向からの角度（0～2π）を返します。
        /// </summary>
        public double CalcRadium(PointD p1, PointD p2)
        {
            // Measured from the unit X vector. For p1 (0,0) and p2 (0,-1) the result is 3π/2, not
            // -π/2.
            return CalcVectorRadium2PI(new PointD(1, 0), p2 - p1);
        }

        /// <summary>
        /// ２つのベクトルのなす角（0～π）を返します。
        /// </summary>
        public double CalcVectorRadium(PointD v1, PointD v2)
        {
            // Atan2 of the cross and dot products is the signed angle between the vectors, and its
            // absolute value is the unsigned angle. A zero vector gives 0.
            return Math.Abs(Math.Atan2(Cross(v1, v2), Dot(v1, v2)));
        }

        /// <summary>
        /// v1からv2へ反時計回りに測った角度（0～2π未満）を返します。
        /// </summary>
        public double CalcVectorRadium2PI(PointD v1, PointD v2)
        {
            var r = Math.Atan2(Cross(v1, v2), Dot(v1, v2));
            // Negative signed angles are shifted by 2π, so clockwise turns come out as large
            // counterclockwise ones.
            return r < 0 ? r + 2 * Math.PI : r;
        }

        /// <summary>
        /// ベクトルのX軸からの角度（度）を返します。
        /// </summary>
        public double CalcDegree(PointD v)
        {
            // The result is in (-180, 180] and is not normalised.
            return Math.Atan2(v.Y, v.X) * 180 / Math.PI;
        }

        /// <summary>
        /// 点から線分までの最短距離を返します。
        /// </summary>
        public double CalcDistanceToLine(Line line, PointD p)
        {
            // A degenerate line with zero squared length falls back to the distance from P1.
            var len2 = Dot(line.P1P2, line.P1P2);
            if (len2 == 0)
            {
                return CalcLength(line.P1, p);
            }

            // The projection parameter is clamped to [0,1], so points beyond the ends measure to
            // the nearer endpoint. For line (0,0)-(10,0) and p (15,3), t is 1.5, clamped to 1, and
            // the distance to (10,0) is √34 ≈ 5.83.
            var t = Math.Max(0, Math.Min(1, Dot(p - line.P1, line.P1P2) / len2));
            return CalcLength(PointAt(line, t), p);
        }

        /// <summary>
        /// 点から直線（線分を延長した線）に下ろした垂線の足を返します。
        /// </summary>
        public PointD CalcVerticalPointTo(Line line, PointD p)
        {
            var len2 = Dot(line.P1P2, line.P1P2);
            if (len2 == 0)
            {
                return new PointD(line.P1);
            }

            // The parameter is not clamped, so for (0,0)-(10,0) and p (15,3) the foot is (15,0),
            // outside the segment.
            return PointAt(line, Dot(p - line.P1, line.P1P2) / len2);
        }

        /// <summary>
        /// 角度が許容誤差内で0かどうか。
        /// </summary>
        public bool IsZeroRadium(double radium)
        {
            // Uses the angle tolerance, not the coordinate Tolerance.
            return Compare(radium, 0, RadiumTolerance) == 0;
        }

        /// <summary>
        /// 値が範囲内にあるかどうか。
        /// </summary>
        /// <param name="includeEdge">範囲の両端を含むかどうか</param>
        public bool InRange(double min, double max, double v, bool includeEdge)
        {
            // Both ends are compared with Tolerance. With min 0, max 10 and Tolerance 0.1, the
            // value 0.05 is in range when includeEdge is true and out of range when it is false.
            if (includeEdge)
            {
                return Compare(v, min) >= 0 && Compare(v, max) <= 0;
            }

            return Compare(v, min) > 0 && Compare(v, max) < 0;
        }

        /// <summary>
        /// 点(x,y)の中心からの向きが、始点から掃引角の範囲にあるかどうか。掃引角が負なら時計回りに測ります。
        /// </summary>
        public bool InSweepRange(PointD center, PointD startPoint, double sweepRadiam, double x, double y)
        {
            // A sweep of a full turn or more covers every direction.
            if (Math.Abs(sweepRadiam) >= 2 * Math.PI)
            {
                return true;
            }

            // r is the counterclockwise angle from the start direction to the point's direction.
            var r = CalcVectorRadium2PI(startPoint - center, new PointD(x - center.X, y - center.Y));
            if (sweepRadiam < 0)
            {
                // For a clockwise sweep the angle is measured the other way round. A point exactly
                // at the start stays 0 instead of becoming 2π. With the start at 0° and a sweep of
                // -π/2, a point at -90° has r = 3π/2, which becomes π/2, so it is inside the
                // sweep.
                r = IsZeroRadium(r) ? 0 : 2 * Math.PI - r;
            }

            // The sweep's end boundary is included, within RadiumTolerance.
            return Compare(r, Math.Abs(sweepRadiam), RadiumTolerance) <= 0;
        }

        /// <summary>
        /// 点をベクトルの向きに指定した距離だけ移動した点を返します。
        /// </summary>
        public PointD MovePoint(PointD p, PointD v, double distance)
        {
            // A zero-length direction returns an unmoved copy of p. A negative distance moves
            // backwards along v.
            var len = v.Length;
            if (len == 0)
            {
                return new PointD(p);
            }

            return new PointD(p.X + v.X / len * distance, p.Y + v.Y / len * distance);
        }

        /// <summary>
        /// 線分を反時計回りの垂直方向（進行方向の左）に平行移動した線分を返します。
        /// </summary>
        public Line OffsetLine(Line line, double offset)
        {
            // Both ends move by the same multiple of CounterClockwiseV, so a negative offset moves
            // the line to the other side.
            var v = line.CounterClockwiseV;
            return new Line(line.X1 + v.X * offset, line.Y1 + v.Y * offset, line.X2 + v.X * offset, line.Y2 + v.Y * offset);
        }

        /// <summary>
        /// ２つの線分が平行（同じ向きまたは逆向き）かどうか。
        /// </summary>
        public bool IsParallel(Line l1, Line l2)
        {
            // Parallel means the angle is 0 or π within RadiumTolerance. A zero-length line gives
            // angle 0 and so counts as parallel to any line.
            var r = CalcVectorRadium(l1.P1P2, l2.P1P2);
            return IsZeroRadium(r) || IsZeroRadium(Math.PI - r);
        }

        /// <summary>
        /// p1を先端とし、p2の方向へ開く矢印の２本の線を返します。
        /// </summary>
        /// <param name="len">矢印の線の長さ</param>
        /// <param name="degree">矢印の線と軸のなす角（度）</param>
        public Line[] CreateArrowLine(PointD p1, PointD p2, float len, float degree)
        {
            // Each arrow line is the axis direction turned by ±degree. For p1 (0,0), p2 (10,0),
            // len 2 and degree 30, the lines end near (1.73,1) and (1.73,-1).
            var baseRad = CalcRadium(p1, p2);
            var rad = degree * Math.PI / 180;
            var rlt = new Line[2];
            for (int i = 0; i < 2; i++)
            {
                var r = i == 0 ? baseRad + rad : baseRad - rad;
                rlt[i] = new Line(p1, new PointD(p1.X + Math.Cos(r) * len, p1.Y + Math.Sin(r) * len));
            }

            return rlt;
        }

        /// <summary>
        /// originを原点、vの向きをX軸正方向とする座標系へ変換する行列を作ります。
        /// </summary>
        public Matrix CreateCoordTransMatrix(PointD origin, PointD v)
        {
            // Matrix calls prepend by default, so the translation is applied before the rotation.
            // With origin (1,1) and v (0,1), the point (1,3) goes to (0,2) and then, rotated by
            // -90°, to (2,0).
            var m = new Matrix();
            m.Rotate((float)-CalcDegree(v));
            m.Translate((float)-origin.X, (float)-origin.Y);
            return m;
        }

        #endregion 計測

        #region 交差

        /// <summary>
        /// ２本の線分を延長した直線の交点を返します。平行の場合はnull。
        /// </summary>
        public PointD IntersectLine(Line l1, Line l2)
        {
            // Parallel lines, including collinear and overlapping ones, give null.
            if (IsParallel(l1, l2))
            {
                return null;
            }

            // t is where the crossing falls along l1 on PointAt's 0-to-1 scale. It can lie outside
            // that range because both lines are treated as unbounded.
            var t = Cross(l2.P1 - l1.P1, l2.P1P2) / Cross(l1.P1P2, l2.P1P2);
            return PointAt(l1, t);
        }

        /// <summary>
        /// ２本の線分の交点（端点での接触を含む）を返します。交わらない場合と平行の場合はnull。
        /// </summary>
        public PointD IntersectSeg(Line l1, Line l2)
        {
            // Zero-length segments never intersect.
            if (l1.Length == 0 || l2.Length == 0)
            {
                return null;
            }

            var p = IntersectLine(l1, l2);
            // The point only has to be within Tolerance of each segment, so a near miss at an end
            // counts as a crossing.
            if (p == null || !IsOnEdge(l1, p) || !IsOnEdge(l2, p))
            {
                return null;
            }

            return p;
        }

        /// <summary>
        /// 点が線分上にあるかどうか。
        /// </summary>
        /// <param name="withEndPoint">線分の端点を含むかどうか</param>
        public bool IsOnEdge(Line line, PointD p, bool withEndPoint = true)
        {
            // A point within Tolerance of the segment counts as on it.
            if (Compare(CalcDistanceToLine(line, p), 0) != 0)
            {
                return false;
            }

            // With withEndPoint false, points within Tolerance of either end are rejected.
            return withEndPoint || (!IsSamePoint(line.P1, p) && !IsSamePoint(line.P2, p));
        }

        /// <summary>
        /// 点が(x1,y1)-(x2,y2)の線分上（端点を含む）にあるかどうか。
        /// </summary>
        public bool IsOnEdge(double x1, double y1, double x2, double y2, PointD p)
        {
            return IsOnEdge(new Line(x1, y1, x2, y2), p);
        }

        #endregion 交差

        #region 包含・重なり

        /// <summary>
        /// 点が多角形に含まれるかどうか。
        /// </summary>
        /// <param name="onLine">境界線上の点を含むかどうか</param>
        /// <param name="useCache">多角形の判定キャッシュを使うかどうか</param>
        public bool IsContainedBy(Polygon polygon, PointD p, bool onLine, bool useCache)
        {
            // Without the cache, the location is computed every time.
            if (!useCache)
            {
                return IsIn(Locate(polygon, p), onLine);
            }

            // The cache is split by onLine and keyed by the exact X and then Y values, so points
            // that differ only slightly are computed and stored separately.
            var dict = polygon.GetPointContainedDict(onLine);
            if (!dict.TryGetValue(p.X, out var yDict))
            {
                dict[p.X] = yDict = new Dictionary<double, bool>();
            }

            if (!yDict.TryGetValue(p.Y, out var rlt))
            {
                yDict[p.Y] = rlt = IsIn(Locate(polygon, p), onLine);
            }

            return rlt;
        }

        /// <summary>
        /// 点が面（外枠の内側かつ穴の外側）に含まれるかどうか。
        /// </summary>
        public bool IsContainedBy(PolygonSurface surface, PointD p, bool onLine)
        {
            return IsIn(Locate(surface, p), onLine);
        }

        /// <summary>
        /// 線分全体が多角形に含まれるかどうか。
        /// </summary>
        public bool IsContainedBy(Polygon polygon, Line seg, bool onLine)
        {
            return IsSegContained(seg, polygon.Edges, p => Locate(polygon, p), onLine);
        }

        /// <summary>
        /// 線分全体が面に含まれるかどうか。結果は面のキャッシュに保存されます。
        /// </summary>
        public bool IsContainedBy(PolygonSurface surface, Line seg, bool onLine)
        {
            // The result is stored per onLine under the key that GetSegContainedKey builds for the
            // segment.
            var dict = surface.GetSegContainedDict(onLine);
            var key = PolygonSurface.GetSegContainedKey(seg);
            if (!dict.TryGetValue(key, out var rlt))
            {
                dict[key] = rlt = IsSegContained(seg, surface.AllSortedEdges, p => Locate(surface, p), onLine);
            }

            return rlt;
        }

        /// <summary>
        /// 矩形全体が多角形に含まれるかどうか。
        /// </summary>
        public bool IsContainedBy(Polygon polygon, RectangleD rect, bool onLine)
        {
            // Only the four edges are tested, each as a segment against the polygon.
            return rect.Edges.TrueForAll(e => IsContainedBy(polygon, e, onLine));
        }

        /// <summary>
        /// 矩形innerが矩形outerに含まれるかどうか。
        /// </summary>
        public bool IsContainedBy(RectangleD outer, RectangleD inner, bool onLine)
        {
            // Every side of inner must lie within outer's X range and Y range, with the edges
            // allowed or not as onLine says.
            return InRange(outer.Left, outer.Right, inner.Left, onLine) && InRange(outer.Left, outer.Right, inner.Right, onLine)
                && InRange(outer.Bottom, outer.Top, inner.Bottom, onLine) && InRange(outer.Bottom, outer.Top, inner.Top, onLine);
        }

        /// <summary>
        /// 点が矩形に含まれるかどうか。
        /// </summary>
        public bool IsContainedBy(RectangleD rect, PointD p, bool onLine)
        {
            return InRange(rect.Left, rect.Right, p.X, onLine) && InRange(rect.Bottom, rect.Top, p.Y, onLine);
        }

        /// <summary>
        /// 線分が矩形と交わる（一部でも矩形内にある）かどうか。
        /// </summary>
        /// <param name="onLine">矩形の辺に触れるだけの場合も含むかどうか</param>
        public bool IsIntersectWith(RectangleD rect, Line line, bool onLine)
        {
            // The rectangle becomes a polygon so that the general segment-overlap test can run
            // against its edges.
            var polygon = rect.ToPolygon(false);
            return IsSegOverlapped(line, polygon.Edges, p => Locate(polygon, p), onLine);
        }

        /// <summary>
        /// 多角形の辺が矩形と交わるかどうか。
        /// </summary>
        public bool IsIntersectWith(RectangleD rect, Polygon polygon)
        {
            // Passes onLine true, so an edge that only touches the rectangle counts.
            return polygon.Edges.Exists(e => IsIntersectWith(rect, e, true));
        }

        /// <summary>
        /// 円弧が矩形と交わる（円弧上の点が矩形内にある）かどうか。
        /// </summary>
        public bool IsIntersectWith(RectangleD rect, Arc arc)
        {
            // Quick rejection: if the arc's bounding box misses the rectangle, no point of the arc
            // can be inside it.
            if (!IsOverlapped(rect, arc.Bound, true))
            {
                return false;
            }

            // If either end of the arc lies inside the rectangle or on its edges, the arc meets
            // it.
            if (IsContainedBy(rect, arc.StartPoint, true) || IsContainedBy(rect, arc.EndPoint, true))
            {
                return true;
            }

            // 円と矩形の各辺との交点が円弧の範囲にあるかどうか
            foreach (var e in rect.Edges)
            {
                // The foot of the perpendicular from the centre onto the edge's line gives d. If d
                // exceeds the radius beyond Tolerance, the circle misses that edge's line.
                var foot = CalcVerticalPointTo(e, arc.Center);
                var d = CalcLength(foot, arc.Center);
                if (Compare(d, arc.Radius) > 0)
                {
                    continue;
                }

                // The half-chord is √(r² − d²), clamped at 0 because d may exceed r by up to
                // Tolerance. With r 5 and d 3, the two candidates lie 4 either way from the foot
                // along the edge.
                var h = Math.Sqrt(Math.Max(0, arc.Radius * arc.Radius - d * d));
                foreach (var p in new[] { MovePoint(foot, e.P1P2, h), MovePoint(foot, e.P2P1, h) })
                {
                    // A candidate counts only if it lies on the finite edge and inside the arc's
                    // sweep.
                    if (IsOnEdge(e, p) && arc.InSweepRange(p.X, p.Y))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// ２つの矩形が重なるかどうか。
        /// </summary>
        /// <param name="onLine">辺が接するだけの場合も含むかどうか</param>
        public bool IsOverlapped(RectangleD r1, RectangleD r2, bool onLine)
        {
            // The rectangles overlap when their intervals overlap on both axes. With onLine, sides
            // equal within Tolerance also count, so rectangles that only touch overlap.
            var cl = Compare(r1.Left, r2.Right);
            var cr = Compare(r1.Right, r2.Left);
            var cb = Compare(r1.Bottom, r2.Top);
            var ct = Compare(r1.Top, r2.Bottom);
            if (onLine)
            {
                return cl <= 0 && cr >= 0 && cb <= 0 && ct >= 0;
            }

            return cl < 0 && cr > 0 && cb < 0 && ct > 0;
        }

        /// <summary>
        /// 線分が矩形と重なるかどうか。
        /// </summary>
        public bool IsOverlapped(RectangleD rect, Line line, bool onLine)
        {
            return IsIntersectWith(rect, line, onLine);
        }

        /// <summary>
        /// 円弧が矩形と重なるかどうか。全円の場合は矩形が円の内側にある場合も含みます。
        /// </summary>
        public bool IsOverlapped(RectangleD rect, Arc arc, bool onLine)
        {
            if (IsIntersectWith(rect, arc))
            {
                return true;
            }

            // A full circle can surround the rectangle without crossing it, so the rectangle's
            // centre is tested against the radius. Only the centre is tested.
            return arc.IsCircle && Compare(CalcLength(rect.CenterD, arc.Center), arc.Radius) < 0;
        }

        /// <summary>
        /// 折れ線（多角形）が矩形と重なるかどうか。多角形の場合は矩形が多角形の内側にある場合も含みます。
        /// </summary>
        public bool IsOverlapped(RectangleD rect, Polyline polyline)
        {
            // An edge that only touches the rectangle counts.
            if (polyline.Edges.Exists(e => IsIntersectWith(rect, e, true)))
            {
                return true;
            }

            // Only a Polygon can enclose the rectangle, and that is tested with the rectangle's
            // centre without using the cache.
            return polyline is Polygon polygon && IsContainedBy(polygon, rect.CenterD, true, false);
        }

        /// <summary>
        /// 線分の一部が多角形の内側を通るかどうか。
        /// </summary>
        /// <param name="onLine">境界線に触れるだけの場合も含むかどうか</param>
        public bool IsOverlapped(Polygon polygon, Line seg, bool onLine)
        {
            return IsSegOverlapped(seg, polygon.Edges, p => Locate(polygon, p), onLine);
        }

        /// <summary>
        /// 面と矩形が重なるかどうか。
        /// </summary>
        public bool IsOverlapped(PolygonSurface surface, RectangleD rect, bool onLine)
        {
            // When no boundary meets the rectangle, the surface can still lie wholly inside it,
            // which is tested with the first outer vertex. OutFrame must therefore have at least
            // one vertex.
            if (IntersectWith(surface, rect, onLine))
            {
                return true;
            }

            return IsContainedBy(rect, surface.OutFrame.Vertexes[0], onLine);
        }

        /// <summary>
        /// 面の境界線が矩形と交わるか、矩形が面の内側にあるかどうか。
        /// </summary>
        public bool IntersectWith(PolygonSurface surface, RectangleD rect, bool onLine)
        {
            // A boundary crossing is enough. If there is none, the rectangle is either wholly
            // inside or wholly outside, so its centre decides.
            if (surface.GetAllEdges().Exists(e => IsIntersectWith(rect, e, onLine)))
            {
                return true;
            }

            return IsContainedBy(surface, rect.CenterD, onLine);
        }

        /// <summary>
        /// ２本の線分が同一直線上で重なる部分を持つかどうか。
        /// </summary>
        public bool IsOverlappedSeg(Line l1, Line l2)
        {
            return GetOverlapSegment(l1, l2) != null;
        }

        /// <summary>
        /// ２本の線分が同一直線上で重なる部分を、l1の向きで返します。重ならない場合（点で接するだけの場合を含む）はnull。
        /// </summary>
        public Line GetOverlapSegment(Line l1, Line l2)
        {
            var len = l1.Length;
            // The lines must be parallel, and l2.P1 must lie on l1's unbounded line within
            // Tolerance, so that the segments are collinear.
            if (len == 0 || !IsParallel(l1, l2) || Compare(DistanceToInfiniteLine(l1, l2.P1), 0) != 0)
            {
                return null;
            }

            // t1 and t2 are the distances of l2's ends along l1 from l1.P1. For l1 (0,0)-(10,0)
            // and l2 (12,0)-(4,0) they are 12 and 4, which clamp to the range 4..10 and give
            // (4,0)-(10,0).
            var t1 = Dot(l2.P1 - l1.P1, l1.P1P2) / len;
            var t2 = Dot(l2.P2 - l1.P1, l1.P1P2) / len;
            var start = Math.Max(0, Math.Min(t1, t2));
            var end = Math.Min(len, Math.Max(t1, t2));
            // An overlap no longer than Tolerance, including a touch at a single point, gives
            // null.
            if (Compare(end, start) <= 0)
            {
                return null;
            }

            return new Line(PointAt(l1, start / len), PointAt(l1, end / len));
        }

        #endregion 包含・重なり

        #region 切断・検索

        /// <summary>
        /// l1がl2と重なる場合に、重なりの両端でl1を切った線分（l1の向き順）を返します。重ならない場合は空。
        /// </summary>
        public List<Line> CutLineByOverlap(Line l1, Line l2)
        {
            var overlap = GetOverlapSegment(l1, l2);
            if (overlap == null)
            {
                return new List<Line>();
            }

            // The four points are de-duplicated, sorted from l1.P1 and joined. For l1 (0,0)-(10,0)
            // with overlap (4,0)-(10,0), the points 0, 10, 4, 10 reduce to 0, 4, 10 and give two
            // pieces.
            return MakeSegs(l1.P1, new List<PointD> { l1.P1, l1.P2, overlap.P1, overlap.P2 });
        }

        /// <summary>
        /// 線分のうち面の内側にある部分を返します。
        /// </summary>
        public List<Line> CutLineSegByOverlap(Line seg, PolygonSurface surface)
        {
            // Only pieces whose midpoint is strictly inside are returned, so pieces running along
            // the boundary are dropped.
            return CutInner(seg, surface.AllSortedEdges, p => Locate(surface, p));
        }

        /// <summary>
        /// 線分のうち多角形の内側にある部分を返します。
        /// </summary>
        /// <param name="isCut2Inner">呼び出し側が渡す多角形の向きの指定（内外は点の包含で判定するため参照しません）</param>
        public List<Line> CutSegOutOf(Polygon polygon, bool isCut2Inner, Line seg)
        {
            return CutInner(seg, polygon.Edges, p => Locate(polygon, p));
        }

        /// <summary>
        /// 線分を分割線との交点で切った線分（始点から順）を返します。
        /// </summary>
        public List<Line> CutSegBySplitSegs(Line seg, List<Line> splitSegs)
        {
            // Without touch points the segment is split only where IntersectSeg finds crossings,
            // so splitters collinear with the segment do not cut it.
            return MakeSegs(seg.P1, CalcCutPoints(seg, splitSegs, false));
        }

        /// <summary>
        /// 線分を破線のパターン（線、間隔の長さの繰り返し）で切り、矩形内にある線の部分を始点・終点の組で返します。
        /// </summary>
        public List<PointD> CutLineSegByDashPattern(Line line, float[] pattern, RectangleF clip)
        {
            var rlt = new List<PointD>();
            var len = line.Length;
            // 線分のうち矩形内にある範囲[t0, t1]（始点からの長さ）を求める
            double t0 = 0, t1 = len;
            // The clipping works axis by axis: t0 and t1 are lengths along the line, narrowed to
            // the part inside each slab of the clip rectangle.
            var d = new[] { line.X2 - line.X1, line.Y2 - line.Y1 };
            var s = new[] { line.X1, line.Y1 };
            // Min and Max of Top and Bottom make the Y slab correct whichever of the two is
            // larger.
            var min = new[] { (double)clip.Left, Math.Min(clip.Top, clip.Bottom) };
            var max = new[] { (double)clip.Right, Math.Max(clip.Top, clip.Bottom) };
            for (int i = 0; i < 2; i++)
            {
                // A line that does not move along this axis is either wholly inside this slab or
                // wholly outside it.
                if (d[i] == 0)
                {
                    if (s[i] < min[i] || s[i] > max[i]) return rlt;
                    continue;
                }

                // a and b are where the line enters and leaves the slab, as lengths from the
                // start. For (0,0)-(10,0) clipped to X 2..8, a is 2 and b is 8.
                var a = (min[i] - s[i]) / d[i] * len;
                var b = (max[i] - s[i]) / d[i] * len;
                t0 = Math.Max(t0, Math.Min(a, b));
                t1 = Math.Min(t1, Math.Max(a, b));
            }

            // A zero-length line or an empty clipped range gives no pairs.
            if (len == 0 || t0 >= t1)
            {
                return rlt;
            }

            double period = 0;
            Array.ForEach(pattern, i => period += i);
            // A pattern whose total is not positive is treated as one solid dash over the whole
            // clipped range.
            if (period <= 0)
            {
                rlt.Add(PointAt(line, t0 / len));
                rlt.Add(PointAt(line, t1 / len));
                return rlt;
            }

            // Starting at the period boundary at or before t0 keeps the pattern's phase tied to
            // the line's start. With pattern {3,2} and t0 7, pos starts at 5, so the first dash
            // 5..8 yields 7..8.
            var pos = Math.Floor(t0 / period) * period;
            // Entries at even indices are drawn and those at odd indices are gaps. The index wraps
            // around the pattern until pos passes t1.
            for (int i = 0; pos < t1; i = (i + 1) % pattern.Length)
            {
                var next = pos + pattern[i];
                // Dashes that end before t0 are skipped, and each drawn dash is clamped to [t0,
                // t1].
                if (i % 2 == 0 && next > t0)
                {
                    rlt.Add(PointAt(line, Math.Max(pos, t0) / len));
                    rlt.Add(PointAt(line, Math.Min(next, t1) / len));
                }

                pos = next;
            }

            return rlt;
        }

        /// <summary>
        /// 線分と同一直線上で重なる部分を持つ線分（自身を含む）を返します。
        /// </summary>
        public List<Line> FindOverlapSegs(Line seg, List<Line> segs)
        {
            // Any segment in the list that overlaps seg by more than Tolerance is included, so seg
            // itself is found too if it is in the list.
            return segs.FindAll(l => IsOverlappedSeg(seg, l));
        }

        /// <summary>
        /// preSegの終点につながる線分を、その点を始点とする向きにして返します。preSeg自身は除きます。
        /// </summary>
        public List<Line> FindSegsCnnWithSegP2(Line preSeg, List<Line> segs)
        {
            var rlt = new List<Line>();
            foreach (var l in segs)
            {
                // The second test rejects any segment with the same two endpoints as preSeg,
                // whether it runs the same way or reversed.
                if (IsSamePoint(l.P1, preSeg.P2) && !IsSamePoint(l.P2, preSeg.P1))
                {
                    rlt.Add(l);
                }
                else if (IsSamePoint(l.P2, preSeg.P2) && !IsSamePoint(l.P1, preSeg.P1))
                {
                    // Reversed so that the returned segment starts at the joining point.
                    rlt.Add(new Line(l.P2, l.P1));
                }
            }

            return rlt;
        }

        /// <summary>
        /// 線分とほかの線分との交点をすべて返します。
        /// </summary>
        /// <param name="crossSegs">nullでなければ、交わった線分を追加します</param>
        public List<PointD> CalcAllSegCrossPoints(Line seg, List<Line> segs, List<Line> crossSegs)
        {
            var rlt = new List<PointD>();
            foreach (var l in segs)
            {
                var p = IntersectSeg(seg, l);
                if (p != null)
                {
                    rlt.Add(p);
                    // crossSegs receives one entry for each point added, in the same order, which
                    // CalcCrossInfo relies on to pair them.
                    crossSegs?.Add(l);
                }
            }

            return rlt;
        }

        /// <summary>
        /// 線分が面の境界線またはほかの線分と交わる点のうち、始点に最も近いものを求めます。
        /// </summary>
        /// <returns>交わる場合はtrue</returns>
        public bool CalcCrossInfo(Line seg, PolygonSurface surface, List<Line> segs, out Line crossSeg, out PointD crossPos)
        {
            crossSeg = null;
            crossPos = null;
            // Surface edges come before the extra segments, so when two crossings are equally
            // near, the surface edge is kept.
            var all = new List<Line>(surface.AllSortedEdges);
            all.AddRange(segs);
            var crossSegs = new List<Line>();
            var points = CalcAllSegCrossPoints(seg, all, crossSegs);
            for (int i = 0; i < points.Count; i++)
            {
                // Crossings are ranked by distance from seg.P1. A crossing at seg.P1 itself, such
                // as a start on the boundary, has distance 0 and wins.
                if (crossPos == null || CalcLength(seg.P1, points[i]) < CalcLength(seg.P1, crossPos))
                {
                    crossPos = points[i];
                    crossSeg = crossSegs[i];
                }
            }

            return crossPos != null;
        }

        /// <summary>
        /// 許容誤差内で同じ位置の点を、最初の１つを残して取り除きます。
        /// </summary>
        public void RemoveSamePoints(List<PointD> points)
        {
            // Runs backwards so that a removal never shifts an index still to be visited. The
            // earliest of any matching points survives.
            for (int i = points.Count - 1; i > 0; i--)
            {
                for (int j = 0; j < i; j++)
                {
                    if (IsSamePoint(points[i], points[j]))
                    {
                        points.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 折れ線の中間の頂点のうち、前後の頂点を結ぶ線分上にあるもの（重複点を含む）を取り除きます。両端は残します。
        /// </summary>
        public void RemoveMidVertexInSameLine(List<PointD> points)
        {
            // Each middle point is checked against its current neighbours after earlier removals.
            // In (0,0),(5,0),(10,0),(10,5), only (5,0) is removed.
            for (int i = points.Count - 2; i > 0; i--)
            {
                if (IsOnEdge(new Line(points[i - 1], points[i + 1]), points[i]))
                {
                    points.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 多角形の頂点のうち、前後の頂点を結ぶ線分上にあるもの（重複点を含む）を取り除きます。
        /// </summary>
        public void RemoveVertexInSameLine(Polygon polygon)
        {
            // The neighbours wrap around the ends of the polygon, and removal stops once only
            // three vertices are left.
            for (int i = polygon.VertexCount - 1; i >= 0 && polygon.VertexCount > 3; i--)
            {
                var prv = polygon[(i - 1 + polygon.VertexCount) % polygon.VertexCount];
                var next = polygon[(i + 1) % polygon.VertexCount];
                if (IsOnEdge(new Line(prv, next), polygon[i]))
                {
                    polygon.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 点に最も近い線分を返します。
        /// </summary>
        public Line SelectNearestEdgeTo(PointD p, List<Line> edges, out double distance, out int index)
        {
            // An empty list returns null with index -1 and distance double.MaxValue. With equal
            // distances, the first edge is kept.
            distance = double.MaxValue;
            index = -1;
            for (int i = 0; i < edges.Count; i++)
            {
                var d = CalcDistanceToLine(edges[i], p);
                if (d < distance)
                {
                    distance = d;
                    index = i;
                }
            }

            return index < 0 ? null : edges[index];
        }

        /// <summary>
        /// 点に最も近い点（同じ距離なら先のもの）を返します。
        /// </summary>
        public PointD SelectNearestPointTo(PointD p, List<PointD> points)
        {
            // An empty list returns null.
            PointD rlt = null;
            foreach (var i in points)
            {
                if (rlt == null || CalcLength(p, i) < CalcLength(p, rlt))
                {
                    rlt = i;
                }
            }

            return rlt;
        }

        /// <summary>
        /// 点を基準点からの距離で並べ替えた新しいリストを返します。
        /// </summary>
        /// <param name="asc">近い順ならtrue</param>
        public List<PointD> SortPointsByDistTo(PointD p, List<PointD> points, bool asc)
        {
            var rlt = new List<PointD>(points);
            // asc picks the comparison direction. List.Sort is not stable, so points at equal
            // distances may come out in any order.
            rlt.Sort((a, b) => asc ? CalcLength(p, a).CompareTo(CalcLength(p, b)) : CalcLength(p, b).CompareTo(CalcLength(p, a)));
            return rlt;
        }

        /// <summary>
        /// 面を凸の四角形と三角形に分割します（<see cref="PolygonConvexQuadSplitter"/>）。
        /// </summary>
        public List<Polygon> SplitSurfaceToRectOrTriangle(PolygonSurface surface)
        {
            // The splitter receives this instance, so it works with the same Tolerance.
            return new PolygonConvexQuadSplitter(this).Split(surface);
        }

        /// <summary>
        /// 多角形を凸の四角形と三角形に分割します（<see cref="PolygonConvexQuadSplitter"/>）。
        /// </summary>
        public List<Polygon> SplitSurfaceToRectOrTriangle(Polygon polygon)
        {
            return new PolygonConvexQuadSplitter(this).Split(polygon);
        }

        /// <summary>
        /// 面のハッチング線を求めます（<see cref="HatchLineCalculator"/>）。
        /// </summary>
        public List<Line> CalcHatchLines(PolygonSurface surface, HatchStyle style, double period)
        {
            return new HatchLineCalculator(this).Calc(surface, style, period);
        }

        /// <summary>
        /// 多角形のハッチング線を求めます（<see cref="HatchLineCalculator"/>）。
        /// </summary>
        public List<Line> CalcHatchLines(Polygon polygon, HatchStyle style, double period)
        {
            return new HatchLineCalculator(this).Calc(polygon, style, period);
        }

        #endregion 切断・検索

        #region private

        private static double Cross(PointD v1, PointD v2)
        {
            // The z component of the cross product is positive when v2 lies counterclockwise of
            // v1.
            return v1.X * v2.Y - v1.Y * v2.X;
        }

        private static double Dot(PointD v1, PointD v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }

        /// <summary>
        /// 線分の始点からt（0で始点、1で終点）の位置の点
        /// </summary>
        private static PointD PointAt(Line line, double t)
        {
            // t is not clamped, so values outside 0..1 extend the line past its ends.
            return new PointD(line.X1 + (line.X2 - line.X1) * t, line.Y1 + (line.Y2 - line.Y1) * t);
        }

        private double DistanceToInfiniteLine(Line line, PointD p)
        {
            // The distance is taken to the unbounded line, not the segment.
            return CalcLength(CalcVerticalPointTo(line, p), p);
        }

        private static bool IsIn(int location, bool onLine)
        {
            // With onLine, a boundary location (0) counts as inside.
            return onLine ? location >= 0 : location > 0;
        }

        /// <summary>
        /// 点の多角形に対する位置（1:内側、0:境界線上、-1:外側）
        /// </summary>
        private int Locate(Polygon polygon, PointD p)
        {
            var inside = false;
            foreach (var e in polygon.Edges)
            {
                // A boundary hit returns at once, before the crossing count is finished.
                if (IsOnEdge(e, p))
                {
                    return 0;
                }

                // A ray cast towards +X: an edge counts when it straddles p.Y, with one end above
                // and the other at or below, and crosses to the right of p. The straddle rules out
                // horizontal edges, so the division never has Y1 equal to Y2. For square
                // (0,0)-(10,10) and p (5,5), only the edge x = 10 counts, so p is inside.
                if ((e.Y1 > p.Y) != (e.Y2 > p.Y) && p.X < e.X1 + (p.Y - e.Y1) * (e.X2 - e.X1) / (e.Y2 - e.Y1))
                {
                    inside = !inside;
                }
            }

            return inside ? 1 : -1;
        }

        /// <summary>
        /// 点の面に対する位置（1:内側、0:境界線上、-1:外側または穴の中）
        /// </summary>
        private int Locate(PolygonSurface surface, PointD p)
        {
            // A point outside the outer frame or on it is returned as it is.
            var rlt = Locate(surface.OutFrame, p);
            if (rlt <= 0)
            {
                return rlt;
            }

            foreach (var hole in surface.InnerHoles)
            {
                // Inside a hole gives -1 and on a hole's boundary gives 0, so hole outlines count
                // as boundary of the surface.
                var h = Locate(hole, p);
                if (h >= 0)
                {
                    return -h;
                }
            }

            return 1;
        }

        /// <summary>
        /// 線分の端点と、境界線との交点・接点を、始点からの距離順に返します。
        /// </summary>
        /// <param name="withTouch">境界線の端点が線分上にある点も含めるかどうか</param>
        private List<PointD> CalcCutPoints(Line seg, IEnumerable<Line> edges, bool withTouch)
        {
            // The segment's own ends are included so that the pieces cover the whole segment.
            var points = new List<PointD> { seg.P1, seg.P2 };
            foreach (var e in edges)
            {
                var p = IntersectSeg(seg, e);
                if (p != null)
                {
                    points.Add(p);
                }

                if (withTouch)
                {
                    // Edge ends lying on the segment are added because IntersectSeg returns null
                    // for parallel edges, so boundary edges collinear with the segment would
                    // otherwise leave no cut.
                    if (IsOnEdge(seg, e.P1)) points.Add(e.P1);
                    if (IsOnEdge(seg, e.P2)) points.Add(e.P2);
                }
            }

            RemoveSamePoints(points);
            // After de-duplication the points are ordered along the segment from P1.
            return SortPointsByDistTo(seg.P1, points, true);
        }

        /// <summary>
        /// 点を順に結んだ線分のリストを作ります（点は始点からの距離順に並べ、重複は除きます）。
        /// </summary>
        private List<Line> MakeSegs(PointD start, List<PointD> points)
        {
            RemoveSamePoints(points);
            points = SortPointsByDistTo(start, points, true);
            var rlt = new List<Line>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                rlt.Add(new Line(points[i], points[i + 1]));
            }

            return rlt;
        }

        /// <summary>
        /// 線分を境界線で区切った各部分の中点と区切り点の位置（1:内側、0:境界線上、-1:外側）を順に返します。
        /// </summary>
        private List<KeyValuePair<Line, int>> LocatePieces(Line seg, IEnumerable<Line> edges, Func<PointD, int> locate, out List<PointD> points)
        {
            points = CalcCutPoints(seg, edges, true);
            var rlt = new List<KeyValuePair<Line, int>>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                // A piece between consecutive cut points crosses no boundary, so its midpoint
                // stands for the whole piece.
                rlt.Add(new KeyValuePair<Line, int>(new Line(points[i], points[i + 1]), locate(CalcCenter(points[i], points[i + 1]))));
            }

            return rlt;
        }

        private bool IsSegContained(Line seg, IEnumerable<Line> edges, Func<PointD, int> locate, bool onLine)
        {
            var pieces = LocatePieces(seg, edges, locate, out var points);
            // All pieces and all cut points must be inside. With onLine false, a piece lying along
            // the boundary locates as 0 and fails.
            return pieces.TrueForAll(i => IsIn(i.Value, onLine)) && points.TrueForAll(p => IsIn(locate(p), onLine));
        }

        private bool IsSegOverlapped(Line seg, IEnumerable<Line> edges, Func<PointD, int> locate, bool onLine)
        {
            var pieces = LocatePieces(seg, edges, locate, out var points);
            // A cut point alone can satisfy the test, so with onLine a segment that only touches
            // the boundary counts.
            return pieces.Exists(i => IsIn(i.Value, onLine)) || points.Exists(p => IsIn(locate(p), onLine));
        }

        private List<Line> CutInner(Line seg, IEnumerable<Line> edges, Func<PointD, int> locate)
        {
            var pieces = LocatePieces(seg, edges, locate, out _);
            // Only pieces strictly inside are kept.
            return pieces.FindAll(i => i.Value > 0).ConvertAll(i => i.Key);
        }

        #endregion private
    }
}
