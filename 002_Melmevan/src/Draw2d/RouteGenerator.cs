/*
 * Builds a route from one of several start positions to a goal through a surface with holes and
 * obstacles, and keeps the longest of the routes found from the reachable starts. Run clones the
 * position info into a frame with the goal at the origin. RouteNet then precomputes routes from
 * the surface and obstacle vertices to the goal, SearchMinRoute is asked for each start position,
 * and PassPointAdjuster reshapes the chosen PassPoints before they are transformed back. A leg is
 * first checked against the inflated geometry; a leg that is blocked there but clear of the
 * original geometry is counted as a narrow passage. All blocking tests go through the StopInfo
 * methods, which scan X-sorted edge lists and share one lazy containment checker, so those calls
 * must not be interleaved.
 */
namespace Melmevan.Draw2d
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.Linq;

    /// <summary>
    /// 障害物を迂回してrootを製造するクラス
    /// </summary>
    public class RouteGenerator
    {
        /// <summary>
        /// 幾何計算クラス
        /// </summary>
        protected GeomCalc _geomCalc;

        /// <summary>
        /// Caches the result of one containment test for one segment, so the test runs at most once
        /// between two Init calls and only when a caller actually needs it. Init must be called
        /// before IsContained; otherwise there is no checker to run.
        /// </summary>
        protected class RouteSegContainedLazyChecker
        {
            /// <summary>
            /// The checker, the segment and the cached result are all replaced or reset by Init.
            /// _checked marks whether _rlt is valid for the current segment.
            /// </summary>
            private Func<Line, bool> _checker;
            private bool _checked;
            private bool _rlt;
            private Line _seg;

            /// <summary>
            /// Resetting _checked discards the answer cached for the previous segment. The
            /// generator reuses a single instance, so every edge-crossing query re-initialises it
            /// here before scanning.
            /// </summary>
            public void Init(Line seg, Func<Line, bool> checker)
            {
                _seg = seg;
                _checker = checker;
                _checked = false;
            }

            /// <summary>
            /// The first call runs the checker on the stored segment and keeps the answer. Later
            /// calls return that answer until the next Init.
            /// </summary>
            public bool IsContained()
            {
                if (!_checked)
                {
                    _rlt = _checker(_seg);
                    _checked = true;
                }

                return _rlt;
            }
        }

        /// <summary>
        /// Holds precomputed routes from candidate vertices to the goal, built once per search in
        /// the goal-origin frame, and answers SearchMinRoute queries by reusing or extending them.
        /// It reads the generator's _tmpPosInfo, so it must be created after Run has cloned and
        /// transformed the position info.
        /// </summary>
        protected class RouteNet
        {
            private RouteGenerator _outer;

            private GeomCalc _geomCalc;

            private RouteGeneratePosInfo _posInfo;

            private bool _goalInInflactedSurface;

            /// <summary>
            /// Every route found from a candidate vertex to the goal. Each route's PassPoints begin
            /// at its StartPos and end at the goal, and Distance is the summed polyline length.
            /// Lookups and extensions search this list by StartPos.
            /// </summary>
            private List<RouteInfo> _passPointRouteInfoes;

            /// <summary>
            /// The constructor does all the route building, so constructing the net is the
            /// expensive step of a search.
            /// </summary>
            public RouteNet(RouteGenerator outer)
            {
                _outer = outer;
                _geomCalc = outer._geomCalc;
                _posInfo = outer._tmpPosInfo;
                InitRouteNetInfo();
            }

            /// <summary>
            /// Builds routes in stages. First come direct routes to the goal, using inflated routes
            /// if the goal lies in inflated free space and narrow routes otherwise. Next, the
            /// remaining vertices are chained through those routes with inflected legs. Last, each
            /// vertex still unconnected gets a narrow route of its own.
            /// </summary>
            protected virtual void InitRouteNetInfo()
            {
                _goalInInflactedSurface = _outer.IsContainedByInflateSurface(_posInfo.Goal);
                _passPointRouteInfoes = new List<RouteInfo>();

                // The stage methods remove each vertex they connect from this list, so after each
                // stage it holds only the vertices still without a route.
                var allPassPoints = _outer.MakeAllPassPointInfoesExceptGoal();
                var proceedRouteInfoes = new List<RouteInfo>();
                if (_goalInInflactedSurface)
                {
                    InitInflatedRouteToGoal(allPassPoints, proceedRouteInfoes);
                }
                else
                {
                    InitNarrowRouteToGoal(allPassPoints, proceedRouteInfoes);
                }

                // Only the routes created in the first stage serve as destinations here; routes
                // added later are chained from them layer by layer.
                InitRouteNet(allPassPoints, proceedRouteInfoes);

                //繋がっていない点を解決するためのナロー回避
                for (int i = allPassPoints.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards, but nothing is removed here; a vertex that gets no
                    // narrow route is simply left without an entry.
                    var routeInfo = SearchNarrowMinRoute(allPassPoints[i]);
                    if (routeInfo != null)
                    {
                        _passPointRouteInfoes.Add(routeInfo);
                    }
                }
            }

            /// <summary>
            /// Tries an inflated-geometry route from each vertex straight to the goal. A vertex
            /// that succeeds gets a route that is recorded both in the net and in dstRouteInfoes,
            /// and it is removed from srcPoints.
            /// </summary>
            private void InitInflatedRouteToGoal(List<PointD> srcPoints, List<RouteInfo> dstRouteInfoes)
            {
                for (int i = srcPoints.Count - 1; i >= 0; i--)
                {
                    var wk = srcPoints[i];
                    var route = CalcInflectedRoute(wk, _posInfo.Goal);
                    if (route.Count == 0)
                    {
                        continue;
                    }

                    var routeInfo = new RouteInfo(wk)
                    {
                        PassPoints = route,
                        Distance = _geomCalc.CalcLength(route)
                    };
                    _passPointRouteInfoes.Add(routeInfo);
                    dstRouteInfoes.Add(routeInfo);
                    // The loop walks backwards so that this removal does not shift the indexes
                    // still to be visited.
                    srcPoints.RemoveAt(i);
                }
            }

            /// <summary>
            /// Tries a narrow route from each vertex straight to the goal. Then, in repeated
            /// passes, it joins each remaining vertex to a neighbouring vertex that already has a
            /// route along a shared inflated surface edge.
            /// </summary>
            private void InitNarrowRouteToGoal(List<PointD> srcPoints, List<RouteInfo> dstRouteInfoes)
            {
                for (int i = srcPoints.Count - 1; i >= 0; i--)
                {
                    var wk = srcPoints[i];
                    var nppInfo = CalcNarrowRoute(wk, _posInfo.Goal);
                    if (nppInfo == null)
                    {
                        continue;
                    }

                    var routeInfo = new RouteInfo(wk)
                    {
                        PassPoints = nppInfo.PassPoints,
                        Distance = _geomCalc.CalcLength(nppInfo.PassPoints),
                        PassNarrowCnt = nppInfo.PassNarrowCnt
                    };
                    _passPointRouteInfoes.Add(routeInfo);
                    dstRouteInfoes.Add(routeInfo);
                    srcPoints.RemoveAt(i);
                }

                bool met;
                // A pass can connect vertices that only became reachable through routes added in
                // the previous pass. The passes stop when a pass adds nothing or no vertex is
                // left. Routes added earlier in the same pass are already in
                // _passPointRouteInfoes, so later vertices in that pass can use them as well.
                do
                {
                    met = false;
                    for (int i = srcPoints.Count - 1; i >= 0; i--)
                    {
                        var wk = srcPoints[i];
                        var routeInfo = FindNearestRouteInfoCnnBySeg(wk);
                        if (routeInfo == null)
                        {
                            continue;
                        }

                        // The new route is the vertex followed by the neighbour's whole route, and
                        // the neighbour's narrow count is carried over unchanged. Example: vertex
                        // (0,5) joined to a route [(0,2),(0,0)] gives [(0,5),(0,2),(0,0)].
                        var passPoints = new List<PointD> { wk };
                        passPoints.AddRange(routeInfo.PassPoints);
                        var newRouteInfo = new RouteInfo(wk)
                        {
                            PassPoints = passPoints,
                            Distance = _geomCalc.CalcLength(passPoints),
                            PassNarrowCnt = routeInfo.PassNarrowCnt
                        };
                        _passPointRouteInfoes.Add(newRouteInfo);
                        dstRouteInfoes.Add(newRouteInfo);
                        srcPoints.RemoveAt(i);
                        met = true;
                    }
                } while (met && srcPoints.Count > 0);
            }

            /// <summary>
            /// Finds the existing route whose start is joined to srcPoint by an inflated surface
            /// edge and gives the smallest total, that is the route's Distance plus the straight
            /// length to its start. It returns null when srcPoint is not an endpoint of at least
            /// two inflated edges or when no neighbour qualifies.
            /// </summary>
            private RouteInfo FindNearestRouteInfoCnnBySeg(PointD srcPoint)
            {
                var edges = _posInfo.XSortedInflactedSurfaceEdges.FindAll(l => _geomCalc.IsSamePoint(srcPoint, l.P1)
                            || _geomCalc.IsSamePoint(srcPoint, l.P2));
                // Fewer than two incident edges means srcPoint is not a vertex of the inflated
                // outline, so no neighbour along an edge is looked for.
                if (edges.Count < 2)
                {
                    return null;
                }

                RouteInfo rlt = null;
                double nearestLan = double.MaxValue;
                for (int i = 0; i < _passPointRouteInfoes.Count; i++)
                {
                    var routeInfo = _passPointRouteInfoes[i];
                    Line routeSeg = new Line(srcPoint, routeInfo.StartPos);
                    // At least two of the incident edges must overlap the connecting segment for
                    // the neighbour to be considered.
                    var edges2 = edges.FindAll(l => _geomCalc.IsOverlappedSeg(routeSeg, l));
                    if (edges2.Count < 2)
                    {
                        continue;
                    }

                    // The connecting segment must also be clear of the original surface and
                    // obstacle edges, with srcPoint as the start position.
                    var stopInfo = _outer.CalcStopInfo(srcPoint, new List<PointD> { srcPoint, routeInfo.StartPos });
                    if (stopInfo != null)
                    {
                        continue;
                    }

                    //隣接
                    var sameEdges = edges2.FindAll(l => (_geomCalc.IsSamePoint(routeInfo.StartPos, l.P1)
                        || _geomCalc.IsSamePoint(routeInfo.StartPos, l.P2)));
                    // Any incident edge that ends at the neighbour's start qualifies it; the
                    // length compared is the same for each such edge, so the neighbour is either
                    // kept or not.
                    for (int j = 0; j < sameEdges.Count; j++)
                    {
                        var len = routeInfo.Distance + _geomCalc.CalcLength(srcPoint, routeInfo.StartPos);
                        if (_geomCalc.Compare(len, nearestLan) < 0)
                        {
                            rlt = routeInfo;
                            nearestLan = len;
                        }
                    }
                }

                return rlt;
            }

            #region 狭いスペースの取得

            /// <summary>
            /// Classifies a candidate route. If it is clear of the inflated geometry, it gets a
            /// narrow count of 0. If it is blocked there but clear of the original geometry, it
            /// gets a count of 1. Otherwise the method returns false and nppInfo is null. A start
            /// outside the inflated surface always fails the first test, so the best it can get is
            /// 1.
            /// </summary>
            protected bool CalcNarrowPassPointInfo(PointD p1, List<PointD> route, out NarrowPassPointInfo nppInfo)
            {
                nppInfo = null;
                var stopInfo = _outer.CalcInflactedStopInfo(p1, route);
                if (stopInfo == null)
                {
                    nppInfo = new NarrowPassPointInfo(route, 0);
                    return true;
                }

                // This second test reaches a route that would clip the inflated outline yet fits
                // the uninflated space; such a route is recorded as passing one narrow spot.
                stopInfo = _outer.CalcStopInfo(p1, route);
                if (stopInfo == null)
                {
                    nppInfo = new NarrowPassPointInfo(route, 1);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Tries fixed shapes from p1 to p2 in order and returns the first one
            /// CalcNarrowPassPointInfo accepts, even when that one has a narrow count of 1 and a
            /// later shape would have 0. The shapes are a straight axis-aligned leg, two L shapes
            /// and two Z shapes. It returns null if none is accepted.
            /// </summary>
            protected virtual NarrowPassPointInfo CalcNarrowRoute(PointD p1, PointD p2)
            {
                NarrowPassPointInfo nppInfo = null;
                List<PointD> route = null;

                // A straight leg is tried only when the two points share an X or a Y value.
                if (_geomCalc.Compare(p1.X, p2.X) == 0 || _geomCalc.Compare(p1.Y, p2.Y) == 0)
                {
                    route = new List<PointD> { p1, p2 };
                    if (CalcNarrowPassPointInfo(p1, route, out nppInfo))
                    {
                        return nppInfo;
                    }
                }

                // The two L shapes turn once, at (p1.X, p2.Y) or at (p2.X, p1.Y). For p1=(0,0) and
                // p2=(4,2) they are [(0,0),(0,2),(4,2)] and [(0,0),(4,0),(4,2)].
                var sames = new List<List<PointD>>
                {
                    new List<PointD> { p1, new PointD(p1.X, p2.Y), p2 },
                    new List<PointD> { p1, new PointD(p2.X, p1.Y), p2 }
                };
                // When p1 is not left of p2, the order is swapped, so the shape that runs
                // horizontally from p1 first is tried first.
                if (_geomCalc.Compare(p1.X, p2.X) >= 0)
                {
                    sames.Reverse();
                }

                foreach (var item in sames)
                {
                    if (CalcNarrowPassPointInfo(p1, item, out nppInfo))
                    {
                        return nppInfo;
                    }
                }

                // The Z shapes turn twice, through the X or the Y of CalcCenter(p1, p2); the
                // vertical-middle variant is tried first.
                var center = _geomCalc.CalcCenter(p1, p2);
                route = new List<PointD> { p1, new PointD(center.X, p1.Y), new PointD(center.X, p2.Y), p2 };
                if (CalcNarrowPassPointInfo(p1, route, out nppInfo))
                {
                    return nppInfo;
                }

                route = new List<PointD> { p1, new PointD(p1.X, center.Y), new PointD(p2.X, center.Y), p2 };
                if (CalcNarrowPassPointInfo(p1, route, out nppInfo))
                {
                    return nppInfo;
                }

                return null;
            }
            #endregion

            /// <summary>
            /// スタート位置からの最小距離ルートを取得する　ナローも通れる
            /// </summary>
            /// <param name="startPos"></param>
            /// <returns></returns>
            private RouteInfo SearchNarrowMinRoute(PointD startPos)
            {
                // A direct narrow route to the goal is preferred. Only when none exists is the
                // vertex joined to an existing route, skipping a route that starts at this same
                // vertex.
                var nppInfo = CalcNarrowRoute(startPos, _posInfo.Goal);
                if (nppInfo != null)
                {
                    return new RouteInfo(startPos)
                    {
                        PassPoints = nppInfo.PassPoints,
                        Distance = _geomCalc.CalcLength(nppInfo.PassPoints),
                        PassNarrowCnt = nppInfo.PassNarrowCnt
                    };
                }

                return MakeNarrowRouteInfo(startPos, _passPointRouteInfoes, true);
            }

            /// <summary>
            /// Joins srcPoint to the best existing route with a narrow leg. Destinations are
            /// visited in list order. A destination whose own Distance already reaches the best
            /// total is skipped, because the leg can only add to it. A leg with more narrow passes
            /// than the current best leg is also skipped. The remaining candidates compete on leg
            /// length plus destination Distance. It returns null when no leg is found.
            /// </summary>
            private RouteInfo MakeNarrowRouteInfo(PointD srcPoint, List<RouteInfo> dstRouteInfoes, bool exSameAsSrcPoint, bool checkSamePoint = true)
            {
                double minDist = double.MaxValue;
                NarrowPassPointInfo nppInfo = null;
                RouteInfo bestDestInfo = null;

                for (int i = 0; i < dstRouteInfoes.Count; i++)
                {
                    var wkDestInfo = dstRouteInfoes[i];
                    // A destination starting at srcPoint itself is either returned as it is, when
                    // exSameAsSrcPoint is false, or skipped.
                    if (_geomCalc.IsSamePoint(srcPoint, wkDestInfo.StartPos))
                    {
                        if (!exSameAsSrcPoint)
                        {
                            return wkDestInfo;
                        }

                        continue;
                    }

                    if (wkDestInfo.Distance.CompareTo(minDist) >= 0)
                    {
                        continue;
                    }

                    NarrowPassPointInfo wk = CalcNarrowRoute(srcPoint, wkDestInfo.StartPos);
                    if (wk == null)
                    {
                        continue;
                    }

                    // Only legs with no more narrow passes than the current best can replace it. A
                    // leg with fewer passes but a longer total still loses on distance.
                    if (nppInfo != null && wk.PassNarrowCnt > nppInfo.PassNarrowCnt)
                    {
                        continue;
                    }

                    // The total is the new leg's length plus the destination's stored Distance;
                    // ties keep the earlier destination.
                    double dist = _geomCalc.CalcLength(wk.PassPoints) + wkDestInfo.Distance;
                    if (dist.CompareTo(minDist) < 0)
                    {
                        minDist = dist;
                        nppInfo = wk;
                        bestDestInfo = wkDestInfo;
                    }
                }

                if (bestDestInfo == null)
                {
                    return null;
                }

                var rlt = new RouteInfo(srcPoint)
                {
                    PassPoints = new List<PointD>(nppInfo.PassPoints),
                    Distance = minDist,
                    PassNarrowCnt = nppInfo.PassNarrowCnt + bestDestInfo.PassNarrowCnt
                };
                // The leg's last point equals the destination's first pass point, so it is dropped
                // before the two are joined. Example: leg [(5,0),(5,3),(0,3)] plus destination
                // [(0,3),(0,0)] gives [(5,0),(5,3),(0,3),(0,0)]. The narrow counts of the leg and
                // the destination are added together.
                rlt.PassPoints.RemoveAt(rlt.PassPoints.Count - 1);
                rlt.PassPoints.AddRange(bestDestInfo.PassPoints);
                return rlt;
            }

            /// <summary>
            /// ルート作成
            /// </summary>
            /// <param name="srcPoints"></param>
            /// <param name="dstRouteInfoes"></param>
            private void InitRouteNet(List<PointD> srcPoints, List<RouteInfo> dstRouteInfoes)
            {
                // Connects the remaining vertices to the current layer of routes with inflected
                // legs and shortens the new routes against each other. It then calls itself with
                // the vertices still unconnected and the new layer as destinations. It ends when
                // no vertex is left or a layer connects nothing, because that layer is empty.
                if (srcPoints.Count == 0 || dstRouteInfoes.Count == 0)
                {
                    return;
                }

                //最も近いpointから求めて行く
                var proceedRouteInfoes = new List<RouteInfo>();
                for (int i = srcPoints.Count - 1; i >= 0; i--)
                {
                    var wk = srcPoints[i];
                    // With exSameAsSrcPoint false, a vertex that is already the start of a
                    // destination route gets that same RouteInfo object back, so the object is
                    // added to the net again.
                    var routeInfo = MakeInflectedRouteInfo(wk, dstRouteInfoes, false);
                    if (routeInfo != null)
                    {
                        _passPointRouteInfoes.Add(routeInfo);
                        proceedRouteInfoes.Add(routeInfo);
                        srcPoints.RemoveAt(i);
                    }
                }

                // Relaxation pass. Each new route tries to reroute through another new route, and
                // the passes repeat until none of them gets shorter.
                bool met = true;
                while (met)
                {
                    met = false;
                    for (int i = 0; i < proceedRouteInfoes.Count; i++)
                    {
                        var wk = proceedRouteInfoes[i];
                        var temp = new List<RouteInfo>();
                        for (int j = 0; j < proceedRouteInfoes.Count; j++)
                        {
                            if (j == i)
                            {
                                continue;
                            }
                            var wk2 = proceedRouteInfoes[j];
                            // A route wk2 is a candidate only if its Distance plus the Manhattan
                            // gap between the two starts is below wk's current Distance. Example:
                            // wk.Distance 10, wk2.Distance 4, gap |3|+|2| = 5 gives 9, so wk2 is
                            // kept.
                            var len = wk2.Distance + Math.Abs(wk.StartPos.X - wk2.StartPos.X) + Math.Abs(wk.StartPos.Y - wk2.StartPos.Y);
                            if (len.CompareTo(wk.Distance) >= 0)
                            {
                                continue;
                            }
                            temp.Add(wk2);
                        }

                        // checkSamePoint is false here, so the same-start test is skipped.
                        var bestRouteInfo = MakeInflectedRouteInfo(wk.StartPos, temp, true, false);
                        if (bestRouteInfo == null)
                        {
                            continue;
                        }

                        // Only PassPoints and Distance are replaced. A route already built by
                        // copying wk's old points keeps its own copy and its own Distance.
                        if (bestRouteInfo.Distance.CompareTo(wk.Distance) < 0)
                        {
                            wk.PassPoints = bestRouteInfo.PassPoints;
                            wk.Distance = bestRouteInfo.Distance;
                            met = true;
                        }
                    }
                }

                //だめだった分は再度チャレンジ
                InitRouteNet(srcPoints, proceedRouteInfoes);
            }

            /// <summary>
            /// 経路確認
            /// </summary>
            /// <param name="startPos">ルート始点</param>
            /// <param name="route">チェックするルート</param>
            /// <param name="indexesInSurfaceToCheck">表面内であることを確認する頂点位置index</param>
            /// <returns>確認成功ならTrue、中断ポイントがあるならFalse</returns>
            protected virtual bool ValidateInflectedRoute(PointD startPos, List<PointD> route, int[] indexesInSurfaceToCheck)
            {
                // Each listed index names an inner corner of the route that must lie inside the
                // inflated surface. After that, the whole route must be clear of inflated edges as
                // seen from startPos.
                if (indexesInSurfaceToCheck != null)
                {
                    foreach (var idx in indexesInSurfaceToCheck)
                    {
                        if (!_geomCalc.IsContainedBy(_posInfo.InflatedSurface, route[idx], true))
                        {
                            return false;
                        }
                    }
                }

                var stopInfo = _outer.CalcInflactedStopInfo(startPos, route);
                return stopInfo == null;
            }

            /// <summary>
            /// 膨張サーフェス法で経路を計算する
            /// </summary>
            /// <param name="p1"></param>
            /// <param name="p2"></param>
            /// <returns></returns>
            protected virtual List<PointD> CalcInflectedRoute(PointD p1, PointD p2)
            {
                // Like CalcNarrowRoute, this tries a straight leg, two L shapes and two Z shapes,
                // but every shape is checked against the inflated geometry only. The L shape
                // turning at (p1.X, p2.Y) is always tried first. Failure returns an empty list
                // rather than null.
                List<PointD> rlt = null;

                //インフレート幅を1辺に含むパターンを試す
                if (IsSameXOrSameYOrSameEdge(p1, p2))
                {
                    // The straight leg is also tried for a diagonal pair that lies on one inflated
                    // surface edge, so the route can follow a slanted edge.
                    rlt = new List<PointD> { p1, p2 };
                    if (ValidateInflectedRoute(p1, rlt, null))
                    {
                        return rlt;
                    }
                }

                //directのナナメ座標を試す
                rlt = new List<PointD> { p1, new PointD(p1.X, p2.Y), p2 };
                // Index 1 is the L corner, which must itself lie inside the inflated surface.
                if (ValidateInflectedRoute(p1, rlt, new int[] { 1 }))
                {
                    return rlt;
                }
                rlt = new List<PointD> { p1, new PointD(p2.X, p1.Y), p2 };
                if (ValidateInflectedRoute(p1, rlt, new int[] { 1 }))
                {
                    return rlt;
                }

                var center = _geomCalc.CalcCenter(p1, p2);
                rlt = new List<PointD> { p1, new PointD(center.X, p1.Y), new PointD(center.X, p2.Y), p2 };
                // Both inner corners, at indexes 1 and 2, must lie inside the inflated surface.
                if (ValidateInflectedRoute(p1, rlt, new int[] { 1, 2 }))
                {
                    return rlt;
                }
                rlt = new List<PointD> { p1, new PointD(p1.X, center.Y), new PointD(p2.X, center.Y), p2 };
                if (ValidateInflectedRoute(p1, rlt, new int[] { 1, 2 }))
                {
                    return rlt;
                }

                //ルートが作れない
                return new List<PointD>();
            }

            /// <summary>
            /// Returns true when the points share an X or a Y value, or when both lie on one
            /// inflated surface edge.
            /// </summary>
            private bool IsSameXOrSameYOrSameEdge(PointD p1, PointD p2)
            {
                if (_geomCalc.Compare(p1.X, p2.X) == 0 || _geomCalc.Compare(p1.Y, p2.Y) == 0)
                {
                    return true;
                }

                // The scan relies on the edges being ordered by ascending MinX.
                for (int i = 0; i < _posInfo.XSortedInflactedSurfaceEdges.Count; i++)
                {
                    var wk = _posInfo.XSortedInflactedSurfaceEdges[i];
                    // An edge ending left of either point cannot contain both points.
                    if (_geomCalc.Compare(wk.MaxX, p1.X) < 0 || _geomCalc.Compare(wk.MaxX, p2.X) < 0)
                    {
                        continue;
                    }

                    // Once an edge starts right of either point, no later edge can contain that
                    // point, so the scan gives up.
                    if (_geomCalc.Compare(wk.MinX, p1.X) > 0)
                    {
                        return false;
                    }
                    if (_geomCalc.Compare(wk.MinX, p2.X) > 0)
                    {
                        return false;
                    }

                    if (_geomCalc.IsOnEdge(wk, p1, true) && _geomCalc.IsOnEdge(wk, p2, true))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Joins srcPoint to the cheapest destination route with a leg built by
            /// CalcInflectedRoute. The cost is the leg length plus the destination's Distance.
            /// Destinations that pass a narrow spot are ignored. The result's PassNarrowCnt stays
            /// 0. It returns null when no leg is found.
            /// </summary>
            private RouteInfo MakeInflectedRouteInfo(PointD srcPoint, List<RouteInfo> dstRouteInfoes, bool exSameAsSrcPoint, bool checkSamePoint = true)
            {
                double minDist = double.MaxValue;
                List<PointD> bestRoute = null;
                RouteInfo bestDestInfo = null;

                for (int i = 0; i < dstRouteInfoes.Count; i++)
                {
                    var wkDestInfo = dstRouteInfoes[i];
                    // Inflated routes are only extended from routes that use no narrow passage, so
                    // the whole result stays free of narrow spots.
                    if (wkDestInfo.IsPassNarrow)
                    {
                        continue;
                    }

                    if (checkSamePoint && _geomCalc.IsSamePoint(srcPoint, wkDestInfo.StartPos))
                    {
                        if (!exSameAsSrcPoint)
                        {
                            return dstRouteInfoes[i];
                        }

                        continue;
                    }

                    //直線距離より長くなった場合は即終了
                    if (bestDestInfo != null)
                    {
                        // The skip test uses the destination's Distance plus the Manhattan gap
                        // from srcPoint. Example: minDist 12, destination Distance 8, gap 5 gives
                        // 13, which is not below 12, so the destination is skipped.
                        double wk = wkDestInfo.Distance + Math.Abs(wkDestInfo.StartPos.X - srcPoint.X)
                             + Math.Abs(wkDestInfo.StartPos.Y - srcPoint.Y);
                        if (minDist.CompareTo(wk) <= 0)
                        {
                            continue;
                        }
                    }

                    var route = CalcInflectedRoute(srcPoint, wkDestInfo.StartPos);
                    if (route.Count == 0)
                    {
                        continue;
                    }

                    var dist = _geomCalc.CalcLength(route) + wkDestInfo.Distance;
                    if (dist.CompareTo(minDist) < 0)
                    {
                        minDist = dist;
                        bestRoute = route;
                        bestDestInfo = wkDestInfo;
                    }
                }

                if (bestDestInfo == null)
                {
                    return null;
                }

                // The leg ends where the destination route begins, so its last point is removed
                // before the destination's points are appended.
                bestRoute.RemoveAt(bestRoute.Count - 1);
                bestRoute.AddRange(bestDestInfo.PassPoints);
                return new RouteInfo(srcPoint)
                {
                    PassPoints = bestRoute,
                    Distance = minDist
                };

            }

            /// <summary>
            /// スタート位置からの最小距離ルートを取得する
            /// </summary>
            /// <param name="startPos"></param>
            /// <returns></returns>
            public virtual RouteInfo SearchMinRoute(PointD startPos)
            {
                //最初から登録済み
                var rlt = _passPointRouteInfoes.Find(i => _geomCalc.IsSamePoint(i.StartPos, startPos));
                // A stored route is returned as the same object, so later edits to its PassPoints
                // also change the stored entry.
                if (rlt != null)
                {
                    return rlt;
                }

                // Inflated routing to the goal is used only when the goal and this start both lie
                // in inflated free space; in every other case a narrow route is tried.
                bool pointInInflatedSurface = _goalInInflactedSurface && _outer.IsContainedByInflateSurface(startPos);

                //ゴールが膨張サーフェス内の場合
                List<PointD> route = null;
                var passNarrowCount = 0;
                if (pointInInflatedSurface)
                {
                    route = CalcInflectedRoute(startPos, _posInfo.Goal);
                }
                else
                {
                    var nppInfo = CalcNarrowRoute(startPos, _posInfo.Goal);
                    if (nppInfo != null)
                    {
                        route = nppInfo.PassPoints;
                        passNarrowCount = nppInfo.PassNarrowCnt;
                    }
                }

                //ゴールへ行けた場合
                if (route != null && route.Count > 0)
                {
                    return new RouteInfo(startPos)
                    {
                        PassPoints = route,
                        Distance = _geomCalc.CalcLength(route),
                        PassNarrowCnt = passNarrowCount
                    };
                }

                // Only a start inside the inflated surface is joined to the net with an inflected
                // leg. Every other start, or a start for which that joining fails, falls back to a
                // narrow leg. A null result means the start cannot reach the goal.
                if (_geomCalc.IsContainedBy(_posInfo.InflatedSurface, startPos, true))
                {
                    rlt = MakeInflectedRouteInfo(startPos, _passPointRouteInfoes, false, false);
                }

                if (rlt == null)
                {
                    rlt = MakeNarrowRouteInfo(startPos, _passPointRouteInfoes, false, false);
                }

                return rlt;
            }

        }

        /// <summary>
        /// One candidate route. PassPoints run from StartPos to the goal, Distance is its length,
        /// and PassNarrowCnt counts the legs that fit only the uninflated space.
        /// </summary>
        protected class RouteInfo
        {
            public override string ToString()
            {
                // Joins the points' own string forms with "->".
                return string.Join("->", this.PassPoints);
            }

            public RouteInfo(PointD startPos)
            {
                StartPos = startPos;
            }

            /// <summary>
            /// 通過順に並んだ点
            /// </summary>
            public List<PointD> PassPoints { get; set; } = new List<PointD>();

            /// <summary>
            /// スタート地点
            /// </summary>
            public PointD StartPos { get; protected set; }
            /// <summary>
            /// 距離
            /// </summary>
            public double Distance { get; set; }
            /// <summary>
            /// ナロー場所を通る数
            /// </summary>
            public int PassNarrowCnt { get; set; }

            /// <summary>
            /// True when at least one leg of the route passes a narrow spot.
            /// </summary>
            public bool IsPassNarrow
            {
                get { return this.PassNarrowCnt > 0; }
            }
        }
        /// <summary>
        /// Result of a narrow-route attempt. It holds the given point list itself, not a copy. The
        /// count is 0 when the route is clear of the inflated geometry and 1 when it is clear only
        /// of the original geometry.
        /// </summary>
        protected class NarrowPassPointInfo
        {
            /// <summary>
            /// 通過順に並んだ点
            /// </summary>
            public List<PointD> PassPoints { get; protected set; }
            /// <summary>
            /// ナロー場所を通る数
            /// </summary>
            public int PassNarrowCnt { get; protected set; }

            public bool IsPassNarrow
            {
                get { return this.PassNarrowCnt > 0; }
            }

            public NarrowPassPointInfo(List<PointD> passPoints, int passNarrowCnt)
            {
                PassPoints = passPoints;
                PassNarrowCnt = passNarrowCnt;
            }
        }
        /// <summary>
        /// Describes what stops a route. It holds the segment that was tried, the edge it crossed,
        /// where it crossed, and whether that edge belongs to the surface outline (ByEdge) or to an
        /// obstacle. A non-null StopInfo means blocked.
        /// </summary>
        protected class StopInfo
        {
            /// <summary>
            /// 通んとしたルートセグメント
            /// </summary>
            public Line RouteSeg { get; set; }
            /// <summary>
            /// 交差したセグメント
            /// </summary>
            public Line CrossSeg { get; set; }
            /// <summary>
            /// 交差位置
            /// </summary>
            public PointD CrossPos { get; set; }
            /// <summary>
            /// エッジか？
            /// </summary>
            public bool ByEdge { get; set; }

            /// <summary>
            /// |スタート位置が膨張サーフェス外のため
            /// </summary>
            public bool StartPosOutofRange { get; set; }

            /// <summary>
            /// Used for the StartPosOutofRange marker and for the crossings collected by
            /// CalcAllCrossEdges.
            /// </summary>
            public StopInfo()
            {
            }

            public StopInfo(Line routeSeg, Line crossSeg, PointD crossPos, bool byEdge)
            {
                RouteSeg = routeSeg;
                CrossSeg = crossSeg;
                CrossPos = crossPos;
                ByEdge = byEdge;
            }
        }
        /// <summary>
        /// Reshapes the chosen route in place after the search. It works on the generator's
        /// PassPoints list itself, in the goal-origin frame, and checks its edits against the
        /// position that produced the route.
        /// </summary>
        protected class PassPointAdjuster
        {
            protected GeomCalc _geomCalc;
            protected RouteGeneratePosInfo _tmpPosInfo;
            protected List<PointD> _passPoints;
            protected PointD _startPos;

            protected RouteGenerator _outer { get; set; }

            public PassPointAdjuster(RouteGenerator outer)
            {
                _outer = outer;
                _geomCalc = outer._geomCalc;
                _tmpPosInfo = outer._tmpPosInfo;
                // The same list object as the generator's PassPoints, so every edit here changes
                // the result directly.
                _passPoints = outer.PassPoints;
                _startPos = _tmpPosInfo.MaxLenRouteStartPos;
            }

            /// <summary>
            /// The order matters. Folds are removed before the narrow-center shift and the boundary
            /// detour look at segments, and the first-segment detour and the overlay removal see
            /// the already adjusted list. The last step drops the middle vertex of any three points
            /// that lie on one line.
            /// </summary>
            public virtual void Execute()
            {
                TryToAdjustFolded();
                TryToAdjustPassthroughNarrowCenter();
                TryToAdjustPassthroughBoundary();
                TryToAvoidOverlapFirstSeg();
                TryToDeleteOverlaySeg();

                _geomCalc.RemoveMidVertexInSameLine(_passPoints);
            }

            /// <summary>
            /// Removes a vertex where the path runs out and back. When point i lies on the segment
            /// from point i+1 to point i+2, point i+1 is dropped. Example: A,B,C,D,E with B on C–D
            /// becomes A,B,D,E. The list size is read again on every step, and the last point is
            /// never removed.
            /// </summary>
            private void TryToDeleteOverlaySeg()
            {
                for (int i = 1; i < _passPoints.Count - 3; i++)
                {
                    var p1 = _passPoints[i];
                    var p2 = _passPoints[i + 1];
                    var p3 = _passPoints[i + 2];

                    if (!_geomCalc.IsOnEdge(new Line(p2, p3), p1, true))
                    {
                        continue;
                    }

                    _passPoints.RemoveAt(i + 1);
                }
            }

            /// <summary>
            /// 折り返しているPassPointを調整する
            /// </summary>
            protected void TryToAdjustFolded()
            {
                Action<int, PointD, PointD> deleteAction = (removeIdx, p1, p2) =>
                {
                    this._passPoints.RemoveAt(removeIdx - 1);
                };

                // Walks backwards so that removals do not shift the triples still to be checked.
                // Index 0 is never removed, and the last point is never p3.
                for (int i = _passPoints.Count - 2; i > 1; i--)
                {
                    var p3 = _passPoints[i];
                    var p2 = _passPoints[i - 1];
                    var p1 = _passPoints[i - 2];
                    // If p3 lies on the segment from p2 back to p1, the path overshoots to p2 and
                    // returns, so p2 is deleted. Example: (0,0),(0,5),(0,3),(4,3) becomes
                    // (0,0),(0,3),(4,3).
                    if (_geomCalc.IsOnEdge(p2.X, p2.Y, p1.X, p1.Y, p3))
                    {
                        deleteAction(i, p3, p2);
                        continue;
                    }
                }
            }

            /// <summary>
            /// ルートを選んだ時の最初のルートセグメントが障害物とオーバーラップしている場合は、障害物の角を回避した経路を追加する
            /// </summary>
            protected virtual void TryToAvoidOverlapFirstSeg()
            {
                // The detour is applied only when the first segment runs along the single split
                // line that ends at the first point.
                if (_passPoints.Count < 3)
                {
                    return;
                }
                if (_tmpPosInfo.SplitLines.Count == 0)
                {
                    return;
                }

                // Exactly one split line must have the first point as an endpoint; zero or several
                // such lines leave the route unchanged.
                var rootSeg = FindSplitLinesCnnWith(_passPoints[0]);
                if (rootSeg.Count != 1)
                {
                    return;
                }

                var p2 = _passPoints[1];
                if (!_geomCalc.IsOnEdge(rootSeg[0], p2))
                {
                    return;
                }

                var p1 = _passPoints[0];
                var p3 = _passPoints[2];
                // The corner at p2 is replaced by a Z shape through the Y of CalcCenter(p1, p3):
                // p1, (p1.X, c.Y), (p3.X, c.Y), p3.
                var center = _geomCalc.CalcCenter(p1, p3);
                var np2 = new PointD(p1.X, center.Y);
                var np3 = new PointD(p3.X, center.Y);

                var newRoot = new List<PointD> { p1, np2, np3, p3 };
                // The detour is kept only if it is clear of inflated edges, as seen from the
                // route's start position.
                var stopInfo = _outer.CalcInflactedStopInfo(_startPos, newRoot);
                if (stopInfo != null)
                {
                    return;
                }

                // Index 1 is overwritten and the second new corner is inserted before the old p3,
                // so the list grows by one.
                _passPoints[1] = np2;
                _passPoints.Insert(2, np3);
            }

            /// <summary>
            /// Collects the split lines that have p as either endpoint.
            /// </summary>
            private List<Line> FindSplitLinesCnnWith(PointD p)
            {
                var rlt = new List<Line>();
                for (int i = 0; i < _tmpPosInfo.SplitLines.Count; i++)
                {
                    var wk = _tmpPosInfo.SplitLines[i];
                    if (_geomCalc.IsSamePoint(p, wk.P1) || _geomCalc.IsSamePoint(p, wk.P2))
                    {
                        rlt.Add(wk);
                    }
                }

                return rlt;
            }


            /// <summary>
            /// 外形サーフェスを通るような経路になった場合に調整を行う
            /// </summary>
            private void TryToAdjustPassthroughNarrowCenter()
            {
                // Each call returns the index to continue from, and that index may skip inserted
                // points. The bound is read again each time, so the final segment is never
                // examined.
                for (int i = 0; i < _passPoints.Count - 2; i = TryToAdjustPassthroughNarrowCenter(i))
                {
                }
            }

            /// <summary>
            /// Shifts a segment that is squeezed between outline vertices on both sides, moving it
            /// toward the roomier side. A segment with both ends inside the inflated surface is
            /// left alone. So is one where a side has no vertex, where both sides already have at
            /// least the inflated distance, or where both sides are equal.
            /// </summary>
            private int TryToAdjustPassthroughNarrowCenter(int segIdx)
            {

                //山が無いならスルー
                var p1 = _passPoints[segIdx];
                var p2 = _passPoints[segIdx + 1];
                if (_geomCalc.IsContainedBy(this._tmpPosInfo.InflatedSurface, p1, true)
                    && _geomCalc.IsContainedBy(this._tmpPosInfo.InflatedSurface, p2, true))
                {
                    return segIdx + 1;
                }

                //２つの pointの山の中心を求める
                var seg = new Line(p1, p2);
                PointD[] nearestPoints;
                // lens[0] and nearestPoints[0] belong to the positive-Y side of the segment's own
                // frame, and lens[1] and nearestPoints[1] to the negative side.
                var lens = CalcNearestPointsInSegTwoSide(seg, out nearestPoints);
                if (nearestPoints[0] == null || nearestPoints[1] == null)
                {
                    return segIdx + 1;
                }

                var distance = _tmpPosInfo.ShapeInfo.InflatedDistance;
                // The segment is already far enough from both sides when each clearance reaches
                // the inflated distance.
                if (_geomCalc.Compare(lens[0], distance) >= 0 && _geomCalc.Compare(lens[1], distance) >= 0)
                {
                    return segIdx + 1;
                }

                int compALen = _geomCalc.Compare(lens[0], lens[1]);
                if (compALen == 0)
                {
                    return segIdx + 1;
                }
                else if (compALen > 0)
                {
                    // The shift is the smaller of two values: the shortfall of the tight side
                    // against the inflated distance, and the amount that would center the segment.
                    // Example: lens 5 and 1 with distance 2 gives min(|2−1|, 3−1) = 1.
                    double adj = Math.Min(Math.Abs(distance - lens[1]), (lens[0] + lens[1]) / 2 - lens[1]);
                    return TryToAdjustPassthroughCenterToPreVertex(segIdx, seg, adj);
                }

                // The same rule is applied when the negative-Y side is the roomier one, and the
                // shift goes along the next segment's direction instead.
                double adj2 = Math.Min(Math.Abs(distance - lens[0]), (lens[0] + lens[1]) / 2 - lens[0]);
                return TryToAdjustPassthroughCenterToNextVertex(segIdx, seg, adj2);
            }

            /// <summary>
            /// セグメントから比較的近い位置にある遠い頂点を求める
            /// ・セグメントに影響する範囲に含まれる頂点を対象にする
            /// ・セグメント両端のナナメ前後の最も遠い頂点を返す。
            /// (セグメントに被る頂点が多い場合、その中から同じ角度にない距離の遠い頂点を探す)
            /// </summary>
            /// <param name="seg">対象セグメント</param>
            /// <returns>[0]は左側ナナメ、[1]は右側ナナメのセグメントに近い頂点</returns>
            private double[] CalcNearestPointsInSegTwoSide(Line seg, out PointD[] nearestPoints)
            {
                // The transform puts seg.P1 at the origin with the segment along the positive X
                // axis, so the segment covers 0 ≤ X ≤ segLen and the sign of Y tells the side.
                var m1 = _geomCalc.CreateCoordTransMatrix(seg.P1, seg.P1P2);
                double segLen = seg.Length;
                nearestPoints = new PointD[2];
                double[] lens = new double[] { double.MaxValue, double.MaxValue };
                // Only the original surface's outer frame and its inner holes are measured;
                // obstacles are not part of this scan.
                var obs = new List<Polygon> { this._tmpPosInfo.Surface.OutFrame };
                obs.AddRange(this._tmpPosInfo.Surface.InnerHoles);
                foreach (var obsItem in obs)
                {
                    var surfaceVertexes = obsItem.Vertexes;
                    var wkVertexes = new List<PointD>();
                    // The vertices are copied before they are transformed, so the surface polygons
                    // themselves are not moved.
                    surfaceVertexes.ForEach(i => wkVertexes.Add(new PointD(i)));
                    wkVertexes.ForEach(i => GeomCalc.Transform(m1, i));
                    for (int i = 0; i < wkVertexes.Count; i++)
                    {
                        List<PointD> four = new List<PointD>();
                        var p = wkVertexes[i];

                        Line ln = null;
                        // A vertex left of the segment's span counts only through its edge to the
                        // next vertex, and only when that edge reaches X ≥ 0. Vertices right of
                        // the span are handled the same way against segLen.
                        if (p.X.CompareTo(0) < 0)
                        {
                            var p1 = wkVertexes[(i + 1) % wkVertexes.Count];
                            if (p1.X.CompareTo(0) < 0)
                            {
                                continue;
                            }

                            ln = new Line(p, p1);
                        }
                        else if (p.X.CompareTo(segLen) > 0)
                        {
                            var p1 = wkVertexes[(i + 1) % wkVertexes.Count];
                            if (p1.X.CompareTo(segLen) > 0)
                            {
                                continue;
                            }

                            ln = new Line(p, p1);
                        }

                        if (ln != null)
                        {
                            // The feet of the perpendiculars from the segment's two ends onto the
                            // edge are used when they fall on the edge. They stand for the closest
                            // point of the edge to the segment's ends.
                            var lp = _geomCalc.CalcVerticalPointTo(ln, new PointD(0, 0));
                            if (_geomCalc.IsOnEdge(ln, lp))
                            {
                                four.Add(lp);
                            }

                            var lp2 = _geomCalc.CalcVerticalPointTo(ln, new PointD(segLen, 0));
                            if (_geomCalc.IsOnEdge(ln, lp2))
                            {
                                four.Add(lp2);
                            }

                            if (p.X.CompareTo(segLen) <= 0 && p.X >= 0)
                            {
                                four.Add(p);
                            }
                        }
                        else
                        {
                            // A vertex whose X lies within the segment's span is used as it is.
                            four.Add(p);
                        }

                        foreach (var item in four)
                        {
                            // Points exactly on the segment's line are ignored. The others update
                            // the nearest Y on their own side, and negative Y values are stored as
                            // distances. A side with no candidate keeps double.MaxValue and a null
                            // point.
                            int plusAndMinus = item.Y.CompareTo(0);
                            if (plusAndMinus == 0)
                            {
                                continue;
                            }

                            if (plusAndMinus > 0)
                            {
                                if (item.Y.CompareTo(lens[0]) < 0)
                                {
                                    lens[0] = item.Y;
                                    nearestPoints[0] = item;
                                }
                            }
                            else if ((-item.Y).CompareTo(lens[1]) < 0)
                            {
                                lens[1] = -item.Y;
                                nearestPoints[1] = item;
                            }
                        }
                    }
                }

                // The transform object is released once all vertices have been measured.
                m1.Dispose();

                return lens;
            }


            /// <summary>
            /// 山の中心に通る場合の経路変更
            /// </summary>
            /// <param name="segIdx">セグメントの始点index</param>
            /// <param name="seg">対象セグメント</param>
            /// <param name="adjustDistance">移動距離</param>
            /// <returns></returns>
            private int TryToAdjustPassthroughCenterToPreVertex(int segIdx, Line seg, double adjustDistance)
            {
                //始点からの傾き
                var p3 = this._passPoints[segIdx + 2];
                // The direction runs from the next pass point back to seg.P2. Both segment ends
                // are moved by adjustDistance along it.
                var lp = seg.P2 - p3;

                // Both moved points must stay inside the inflated surface, or the segment is left
                // unchanged.
                var p1New = _geomCalc.MovePoint(seg.P1, lp, adjustDistance);
                if (!_geomCalc.IsContainedBy(this._tmpPosInfo.InflatedSurface, p1New, true))
                {
                    return segIdx + 1;
                }

                var p2New = _geomCalc.MovePoint(seg.P2, lp, adjustDistance);
                if (!_geomCalc.IsContainedBy(this._tmpPosInfo.InflatedSurface, p2New, true))
                {
                    return segIdx + 1;
                }

                List<PointD> tmpRoute = new List<PointD> { seg.P1, p1New, p2New };
                // The path from the old first point through the two moved points must be clear of
                // the original edges.
                var stopInfo = _outer.CalcStopInfo(_startPos, tmpRoute);
                if (stopInfo != null)
                {
                    return segIdx + 1;
                }

                this._passPoints[segIdx] = p1New;
                this._passPoints[segIdx + 1] = p2New;
                // For the first segment, the original start point is put back in front so that the
                // route still begins where it did. The return skips past it, to the moved second
                // point.
                if (segIdx == 0)
                {
                    this._passPoints.Insert(segIdx, seg.P1);
                    return segIdx + 2;
                }

                return segIdx + 1;
            }

            /// <summary>
            /// 山の中心に通る場合の経路変更
            /// </summary>
            /// <param name="segIdx">セグメントの始点index</param>
            /// <param name="seg">対象セグメント</param>
            /// <param name="adjustDistance">移動距離</param>
            private int TryToAdjustPassthroughCenterToNextVertex(int segIdx, Line seg, double adjustDistance)
            {
                //終点からの傾き
                var p3 = this._passPoints[segIdx + 2];
                // This variant moves the segment along the direction from seg.P2 to the next pass
                // point; everything else matches the previous-vertex variant.
                var lp = p3 - seg.P2;

                var p1New = _geomCalc.MovePoint(seg.P1, lp, adjustDistance);
                if (!_geomCalc.IsContainedBy(this._tmpPosInfo.InflatedSurface, p1New, true))
                {
                    return segIdx + 1;
                }

                var p2New = _geomCalc.MovePoint(seg.P2, lp, adjustDistance);
                if (!_geomCalc.IsContainedBy(this._tmpPosInfo.InflatedSurface, p2New, true))
                {
                    return segIdx + 1;
                }

                var tmpRoute = new List<PointD> { seg.P1, p1New, p2New };
                var stopInfo = _outer.CalcStopInfo(_startPos, tmpRoute);
                if (stopInfo != null)
                {
                    return segIdx + 1;
                }

                this._passPoints[segIdx] = p1New;
                this._passPoints[segIdx + 1] = p2New;
                if (segIdx == 0)
                {
                    this._passPoints.Insert(segIdx, seg.P1);
                    return segIdx + 2;
                }

                return segIdx + 1;
            }

            /// <summary>
            /// 境界的な地点を通る場合の経路変更
            /// </summary>
            private void TryToAdjustPassthroughBoundary()
            {
                // Each call returns the next index to check, skipping the two corners inserted by
                // a successful detour. The bound is read again each time.
                for (int i = 0; i < _passPoints.Count - 2; i = TryToAdjustPassthroughBoundary(i))
                {
                }
            }

            /// <summary>
            /// Where segment p2–p3 crosses a split line, it replaces the corner p2 with a detour
            /// through two new corners that comes from TryToAdjustP2.
            /// </summary>
            private int TryToAdjustPassthroughBoundary(int segIdx)
            {
                var p1 = _passPoints[segIdx];
                var p2 = _passPoints[segIdx + 1];
                var p3 = _passPoints[segIdx + 2];

                var wkSeg = new Line(p2, p3);
                var p4 = IntersectSplitLines(wkSeg);
                if (p4 == null)
                {
                    return segIdx + 1;
                }

                var newRoot = TryToAdjustP2(p1, p2, p3);
                // A detour is rejected if it is empty or if its ends coincide with p1 or p3, since
                // that would give a zero-length segment.
                if (newRoot.Count == 0 || _geomCalc.IsSamePoint(p1, newRoot.First()) || _geomCalc.IsSamePoint(newRoot.Last(), p3))
                {
                    return segIdx + 1;
                }

                List<PointD> tmp = new List<PointD>();
                tmp.Add(p1);
                tmp.AddRange(newRoot);
                tmp.Add(p3);

                // The detour must be clear of the inflated geometry, seen from the route's start
                // position.
                var stopInfo0 = _outer.CalcInflactedStopInfo(_startPos, tmp);
                if (stopInfo0 != null)
                {
                    return segIdx + 1;
                }
                //開始位置が膨らませた外か、そうでなければstopInfoがnullの時
                if (!_outer.IsContainedByInflateSurface(p1) && _outer.CalcStopInfo(_startPos, tmp) != null)
                {
                    return segIdx + 1;
                }

                // p2 is replaced by the first new corner and the second is inserted after it. The
                // returned index skips both, so checking resumes at p3.
                _passPoints[segIdx + 1] = tmp[1];
                _passPoints.Insert(segIdx + 2, tmp[2]);
                return segIdx + 3;
            }

            /// <summary>
            /// p2を調整してp1からp3に通じるルートを求めて返す
            /// </summary>
            /// <param name="p1"></param>
            /// <param name="p2"></param>
            /// <param name="p3"></param>
            /// <returns></returns>
            private List<PointD> TryToAdjustP2(PointD p1, PointD p2, PointD p3)
            {
                // If the segment p1–p2 overlaps more than one inflated surface edge, no detour is
                // attempted and an empty list is returned.
                var edges = new List<Line>();
                Line seg = new Line(p1, p2);
                foreach (var item in _outer._tmpPosInfo.XSortedInflactedSurfaceEdges)
                {
                    if (_geomCalc.IsOverlappedSeg(seg, item))
                    {
                        edges.Add(item);
                        if (edges.Count > 1)
                        {
                            //２本に被ったらスルー
                            return new List<PointD>();
                        }
                    }
                }

                // The vertical connector is placed at the X of the center between p3 and the
                // split-line crossing, or between p1 and p3 when there is no crossing.
                var p = IntersectSplitLines(new Line(p2, p3));
                var center = (p == null ? _geomCalc.CalcCenter(p1, p3) : _geomCalc.CalcCenter(p, p3));
                // The two corners keep p1's and p3's Y values and share one X, so the detour runs
                // horizontal, vertical, horizontal.
                var np2 = new PointD(center.X, p1.Y);
                var np3 = new PointD(center.X, p3.Y);
                // When the connector crosses inflated edges, its X is moved to an endpoint of a
                // crossed edge. Only endpoints whose X lies between p1.X and p3.X count, and the
                // one closest to p3 wins.
                var stopInfo = _outer.CalcInflatedCrossStopInfoNearestTo(new Line(np2, np3));
                if (stopInfo.Count > 0)
                {
                    var np = np2;
                    var minX = Math.Min(p1.X, p3.X);
                    var maxX = Math.Max(p1.X, p3.X);
                    foreach (var item in stopInfo)
                    {
                        var wkPoints = new List<PointD> { np };
                        if (_geomCalc.InRange(minX, maxX, item.CrossSeg.P1.X, true))
                        {
                            wkPoints.Add(item.CrossSeg.P1);
                        }

                        if (_geomCalc.InRange(minX, maxX, item.CrossSeg.P2.X, true))
                        {
                            wkPoints.Add(item.CrossSeg.P2);
                        }

                        // The choice is chained: each crossed edge competes with the point chosen
                        // so far, in the order the crossings were listed.
                        np = _geomCalc.SelectNearestPointTo(p3, wkPoints);
                    }

                    // Both corners take the chosen X, so the connector stays vertical.
                    np2.X = np.X;
                    np3.X = np.X;
                }

                return new List<PointD> { np2, np3 };
            }

            /// <summary>
            /// Returns the first split-line crossing of routeSeg ordered from P1, passing over one
            /// at P1. A second crossing is not returned when it is at P2. It returns null when no
            /// such crossing exists.
            /// </summary>
            private PointD IntersectSplitLines(Line routeSeg)
            {
                List<PointD> ps = _geomCalc.CalcAllSegCrossPoints(routeSeg, _tmpPosInfo.SplitLines, null);
                if (ps.Count == 0)
                {
                    return null;
                }

                ps = _geomCalc.SortPointsByDistTo(routeSeg.P1, ps, true);
                // A crossing at P1 only means the segment starts on a split line, so the next
                // crossing is used instead.
                if (!_geomCalc.IsSamePoint(routeSeg.P1, ps[0]))
                {
                    return ps[0];
                }

                if (ps.Count == 1)
                {
                    return null;
                }

                if (!_geomCalc.IsSamePoint(routeSeg.P2, ps[1]))
                {
                    return ps[1];
                }

                return null;
            }
        }

        /// <summary>
        /// Working copy of PosInfo in the goal-origin frame; every search and adjustment reads this
        /// copy, not PosInfo.
        /// </summary>
        protected RouteGeneratePosInfo _tmpPosInfo;

        /// <summary>
        /// Input in the caller's coordinates; Run does not transform it.
        /// </summary>
        public RouteGeneratePosInfo PosInfo { get; set; }

        /// <summary>
        /// 通過する点
        /// </summary>
        public List<PointD> PassPoints { get; protected set; }

        /// <summary>
        /// 通行不可能なスタート地点が存在したかどうか
        /// </summary>
        public bool ExistUnpassableStartPoint { get; protected set; }

        /// <summary>
        /// The inflated obstacles of the working copy.
        /// </summary>
        protected List<Polygon> _Obstacles
        {
            get { return _tmpPosInfo.InflactedObstacles; }
        }

        /// <summary>
        /// Shared by every crossing query, which is why each query calls Init before scanning.
        /// </summary>
        protected RouteSegContainedLazyChecker _routeSegContainedLazyChecker = new RouteSegContainedLazyChecker();

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="geomCalc">計算クラス</param>
        public RouteGenerator(GeomCalc geomCalc)
        {
            _geomCalc = geomCalc;
        }

        /// <summary>
        /// ルートを生成する
        /// </summary>
        public void Run()
        {
            //ゴールを原点にして座標変換
            var m = _geomCalc.CreateCoordTransMatrix(PosInfo.Goal, PosInfo.GoalV);

            // Cloning before the transform leaves PosInfo in the caller's frame.
            _tmpPosInfo = (RouteGeneratePosInfo)PosInfo.Clone();
            _tmpPosInfo.Transform(m);

            // The search fills PassPoints and records the start position of the chosen route,
            // which the adjuster needs.
            SearchMaxLenRoute();

            //経路最大長さ調整
            AdjustPassPoints();

            //座標を元に戻す
            m.Invert();
            // The inverted transform brings the adjusted points back to the caller's coordinates;
            // an empty result stays empty.
            PassPoints.ForEach(i => i.Transform(m));
        }

        /// <summary>
        /// 経路最大長さ調整
        /// </summary>
        protected virtual void AdjustPassPoints()
        {
            // Routes with fewer than three points have no corner to adjust.
            if (PassPoints.Count < 3)
            {
                return;
            }

            var adjuster = new PassPointAdjuster(this);
            adjuster.Execute();
        }

        /// <summary>
        /// Cache for IsPointInInflactedRange, keyed by a point's ToString and filled on first use.
        /// </summary>
        protected Dictionary<string, bool> _pointInInflactedRangeDict = new Dictionary<string, bool>();



        /// <summary>
        /// 始点から、描いたラインの最大長ルートを取得するメソッド
        /// </summary>
        private void SearchMaxLenRoute()
        {
            // The result starts empty, so a goal that is out of range leaves an empty route.
            PassPoints = new List<PointD>();
            // The goal is out of range when it lies inside an original obstacle or outside the
            // original surface.
            if (IsOutOfRange(_tmpPosInfo.Goal))
            {
                return;
            }

            // Building the net computes all vertex routes once; it is then shared by every start
            // position.
            var routeNet = new RouteNet(this);

            RouteInfo maxLenRouteInfo = null;
            var startPoses = GetStartPoses();
            for (int i = 0; i < startPoses.Count; i++)
            {
                var wkSatrtPos = startPoses[i];
                var wk = routeNet.SearchMinRoute(wkSatrtPos);
                // A start with no route sets the flag, but the other starts are still searched.
                if (wk == null)
                {
                    ExistUnpassableStartPoint = true;
                }
                else if (maxLenRouteInfo == null || _geomCalc.Compare(maxLenRouteInfo.Distance, wk.Distance) < 0)
                {
                    // The longest route wins, and ties keep the earlier start. Example: distances
                    // 7, 9 and 9 keep the second start.
                    maxLenRouteInfo = wk;
                    _tmpPosInfo.MaxLenRouteStartPos = wkSatrtPos;
                }
            }

            if (maxLenRouteInfo != null)
            {
                // The result is the winning route's own list, so the adjuster edits the entry held
                // by the net.
                PassPoints = maxLenRouteInfo.PassPoints;
            }
        }

        /// <summary>
        /// スタート置の候補を取得する
        /// </summary>
        /// <returns></returns>
        protected virtual List<PointD> GetStartPoses()
        {
            // With no obstacles, several candidates and a convex surface, only the candidate
            // farthest from the goal by |X|+|Y| is searched. The goal sits at the origin of the
            // working frame.
            if (PosInfo.Obstacles.Count == 0 && _tmpPosInfo.TestStartPoses.Count > 1
                && PosInfo.ConvexType == ConvexType.Yes)
            {
                //足し算で大きい方
                var ps = FindMaxProjectLenStartPos(_tmpPosInfo.TestStartPoses);
                return new List<PointD> { ps };
            }
            else
            {
                return _tmpPosInfo.TestStartPoses;
            }
        }

        /// <summary>
        /// スタート位置の候補からゴールへの距離と位置が最も長い座標を取得する
        /// </summary>
        /// <param name="startPoses">スタート位置取候補</param>
        /// <returns>スタート位置</returns>
        protected virtual PointD FindMaxProjectLenStartPos(List<PointD> startPoses)
        {
            // Keeps the first candidate with the largest |X|+|Y|. Example: (3,−4) gives 7 and
            // (5,1) gives 6, so (3,−4) is chosen.
            double maxLen = double.MinValue;
            PointD rlt = null;
            for (int i = 0; i < startPoses.Count; i++)
            {
                PointD wkMaxPos = startPoses[i];
                double wkMaxLen = Math.Abs(wkMaxPos.X) + Math.Abs(wkMaxPos.Y);
                if (wkMaxLen.CompareTo(maxLen) > 0)
                {
                    maxLen = wkMaxLen;
                    rlt = wkMaxPos;
                }
            }

            return rlt;
        }

        /// <summary>
        /// Collects the candidate vertices. These are the inflated outer frame and holes, which are
        /// filtered by Boundary, and the inflated obstacles, which are not.
        /// </summary>
        private List<PointD> MakeAllPassPointInfoesExceptGoal()
        {
            var rlt = new List<PointD>();

            //外枠
            MakePassPointInfoes(_tmpPosInfo.InflatedSurface.OutFrame.Vertexes, rlt, true);

            //内枠
            for (int i = 0; i < _tmpPosInfo.InflatedSurface.InnerHoles.Count; i++)
            {
                MakePassPointInfoes(_tmpPosInfo.InflatedSurface.InnerHoles[i].Vertexes, rlt, true);
            }

            //障害物
            for (int i = 0; i < _tmpPosInfo.InflactedObstacles.Count; i++)
            {
                MakePassPointInfoes(_tmpPosInfo.InflactedObstacles[i].Vertexes, rlt, false);
            }
            return rlt;
        }

        /// <summary>
        /// Adds copies of the vertices that are not the goal and not out of range. When requested,
        /// they must also lie within Boundary if one is set. Vertices shared by several polygons
        /// can be added more than once.
        /// </summary>
        private void MakePassPointInfoes(List<PointD> vertexes, List<PointD> rlt, bool checkInBoundary)
        {
            for (int i = 0; i < vertexes.Count; i++)
            {
                var vertex = vertexes[i];
                if (_geomCalc.IsSamePoint(vertex, _tmpPosInfo.Goal))
                {
                    continue;
                }

                if (IsOutOfRange(vertex))
                {
                    continue;
                }

                if (checkInBoundary && _tmpPosInfo.Boundary != null)
                {
                    if (!_geomCalc.IsContainedBy(_tmpPosInfo.Boundary, vertex, true, false))
                    {
                        continue;
                    }
                }

                // A copy is stored so that the net's points are separate objects from the polygon
                // vertices.
                rlt.Add(new PointD(vertex));
            }
        }

        /// <summary>
        /// A point is out of range when it lies inside an original obstacle or is not contained by
        /// the original surface.
        /// </summary>
        private bool IsOutOfRange(PointD pt)
        {
            if (IsContainedByObstacle(pt))
            {
                return true;
            }

            return !_geomCalc.IsContainedBy(_tmpPosInfo.Surface, pt, true);
        }


        /// <summary>
        /// サプライ空間の空白または障害物に含まれている点かどうか
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool IsContainedByObstacle(PointD p)
        {
            // Only the original, uninflated obstacles are tested.
            for (int i = 0; i < _tmpPosInfo.Obstacles.Count; i++)
            {
                var ob = _tmpPosInfo.Obstacles[i];
                if (_geomCalc.IsContainedBy(ob, p, false, false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the route segment by segment against the original geometry and returns the stop
        /// on the first blocked segment. A route with fewer than two points returns null.
        /// </summary>
        protected virtual StopInfo CalcStopInfo(PointD startPos, List<PointD> route)
        {
            for (int i = 0; i < route.Count - 1; i++)
            {
                Line seg = new Line(route[i], route[i + 1]);
                var wkRlt = CalcStopInfoNearestTo(startPos, seg);
                if (wkRlt != null)
                {
                    return wkRlt;
                }
            }

            return null;
        }

        /// <summary>
        /// 2点間のセグメントに近い障害物のストップセグメントを求める
        /// 点が重なっている場合と、１/2部分と交差している場合がある
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="routeSeg"></param>
        /// <returns></returns>
        protected virtual StopInfo CalcStopInfoNearestTo(PointD startPos, Line routeSeg)
        {
            // Both the surface outline and the obstacle edges are checked. When both are hit, the
            // crossing nearer routeSeg.P1 wins, and a tie goes to the outline.
            var rlt1 = CalcEdgeCrossInfoNearestTo(startPos, routeSeg);
            if (rlt1 == null)
            {
                return CalcObstacleCrossStopInfoNearestTo(startPos, routeSeg);
            }

            var rlt2 = CalcObstacleCrossStopInfoNearestTo(startPos, routeSeg);
            if (rlt2 == null)
            {
                return rlt1;
            }

            var dist1 = _geomCalc.CalcLength(routeSeg.P1, rlt1.CrossPos);
            var dist2 = _geomCalc.CalcLength(routeSeg.P1, rlt2.CrossPos);
            if (_geomCalc.Compare(dist2, dist1) < 0)
            {
                return rlt2;
            }

            return rlt1;
        }

        /// <summary>
        /// The nearest crossing with the original surface outline. Whether the segment lies inside
        /// the surface is only computed when a crossing at the start point needs it.
        /// </summary>
        protected virtual StopInfo CalcEdgeCrossInfoNearestTo(PointD startPos, Line routeSeg)
        {
            _routeSegContainedLazyChecker.Init(routeSeg, IsContainedBySurface);
            Line retSeg = CalcCrossEdgeNearestTo(startPos, routeSeg,
                _tmpPosInfo.XSortedSurfaceEdges, _routeSegContainedLazyChecker, out PointD crossPos);
            if (retSeg == null)
            {
                return null;
            }

            return new StopInfo(routeSeg, retSeg, crossPos, true);
        }

        /// <summary>
        /// The same query against the original obstacle edges. Its containment check also uses the
        /// original surface and obstacles.
        /// </summary>
        protected virtual StopInfo CalcObstacleCrossStopInfoNearestTo(PointD startPos, Line routeSeg)
        {
            _routeSegContainedLazyChecker.Init(routeSeg, IsContainedBySurface);
            Line retSeg = CalcCrossEdgeNearestTo(startPos, routeSeg,
                _tmpPosInfo.XSortedObstacleEdges, _routeSegContainedLazyChecker, out PointD crossPos);
            if (retSeg == null)
            {
                return null;
            }

            return new StopInfo(routeSeg, retSeg, crossPos, false);
        }

        /// <summary>
        /// 与えられたセグメントと交差する最も近いセグメントを求める
        /// エッジの端点の回避につかう。
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="routeSeg"></param>
        /// <param name="sortedEdges">Xでソート済みのセグメント</param>
        /// <param name="routeSegContainedLazyChecker"></param>
        /// <param name="crossPos">交差位置</param>
        /// <returns></returns>
        protected virtual Line CalcCrossEdgeNearestTo(PointD startPos, Line routeSeg, List<Line> sortedEdges,
            RouteSegContainedLazyChecker routeSegContainedLazyChecker, out PointD crossPos)
        {
            // Scans the candidate edges and returns the one whose intersection is nearest
            // routeSeg.P1, with that intersection in crossPos. It returns null when nothing is
            // crossed. Ties keep the edge met first.
            crossPos = null;
            Line rlt = null;
            double coordinateDistMin = double.MaxValue;
            double[] PminsPmaxsX = new double[] { routeSeg.MinX, routeSeg.MaxX };
            double[] PminsPmaxsY = new double[] { routeSeg.MinY, routeSeg.MaxY };

            //エッジと被っている場合はストップする
            bool runSame = _geomCalc.IsSamePoint(startPos, routeSeg.P1);

            // The scan relies on the edges being ordered by ascending MinX. Once an edge starts
            // right of the segment, the loop stops, and edges that end left of it are skipped.
            for (int i = 0; i < sortedEdges.Count; i++)
            {
                Line wkEdge = sortedEdges[i];
                //早期終了判定
                if (_geomCalc.Compare(PminsPmaxsX[1], wkEdge.MinX) < 0)
                {
                    break;
                }

                if (_geomCalc.Compare(PminsPmaxsX[0], wkEdge.MaxX) > 0)
                {
                    continue;
                }

                //Yの接触判定
                if (_geomCalc.Compare(PminsPmaxsY[0], wkEdge.MaxY) > 0 || _geomCalc.Compare(PminsPmaxsY[1], wkEdge.MinY) < 0)
                {
                    continue;
                }

                //外形線とラインの交差点検索
                var intersect = _geomCalc.IntersectSeg(routeSeg, wkEdge);
                if (intersect == null)
                {
                    continue;
                }

                // A touch at the segment's own start is ignored when that start is the route's
                // start position and the segment lies inside the free region. It must also be on
                // fewer than two overlapping edges. This lets a route leave from a point on the
                // outline. The containment test runs only when the cheaper conditions before it
                // hold.
                if (runSame
                    && _geomCalc.IsSamePoint(intersect, routeSeg.P1)
                    && routeSegContainedLazyChecker.IsContained()
                    && _geomCalc.FindOverlapSegs(wkEdge, sortedEdges).FindAll(l => _geomCalc.IsOnEdge(l, intersect)).Count < 2)
                {
                    continue;
                }

                // Distance is measured from routeSeg.P1.
                var dist = _geomCalc.CalcLength(routeSeg.P1, intersect);
                if (_geomCalc.Compare(dist, coordinateDistMin) < 0)
                {
                    coordinateDistMin = dist;
                    rlt = wkEdge;
                    crossPos = intersect;
                }
            }

            return rlt;
        }

        /// <summary>
        /// Memoises containment in the inflated surface by p.ToString(); the cache is never
        /// cleared.
        /// </summary>
        protected virtual bool IsPointInInflactedRange(PointD p)
        {
            var key = p.ToString();
            bool rlt = false;
            if (!_pointInInflactedRangeDict.TryGetValue(key, out rlt))
            {
                rlt = _geomCalc.IsContainedBy(_tmpPosInfo.InflatedSurface, p, true);
                _pointInInflactedRangeDict[key] = rlt;
            }
            return rlt;
        }

        /// <summary>
        /// Like CalcStopInfo but against the inflated geometry. A start position outside the
        /// inflated surface returns a marker stop at once, so every route from it counts as
        /// blocked.
        /// </summary>
        protected virtual StopInfo CalcInflactedStopInfo(PointD startPos, List<PointD> route)
        {
            if (!IsPointInInflactedRange(startPos))
            {
                return new StopInfo { StartPosOutofRange = true };
            }

            for (int i = 0; i < route.Count - 1; i++)
            {
                Line seg = new Line(route[i], route[i + 1]);
                var wkRlt = CalcInflatedStopInfoNearestTo(startPos, seg);
                if (wkRlt != null)
                {
                    return wkRlt;
                }
            }

            return null;
        }

        /// <summary>
        /// Both queries always run. The crossing nearer routeSeg.P1 wins, and a tie goes to the
        /// outline.
        /// </summary>
        protected virtual StopInfo CalcInflatedStopInfoNearestTo(PointD startPos, Line routeSeg)
        {
            var rlt1 = CalcInflatedEdgeCrossInfoNearestTo(startPos, routeSeg);
            var rlt2 = CalcInflatedObstacleCrossStopInfoNearestTo(startPos, routeSeg);
            if (rlt1 == null)
            {
                if (rlt2 == null)
                {
                    return null;
                }

                return rlt2;
            }

            if (rlt2 == null)
            {
                return rlt1;
            }

            var dist1 = _geomCalc.CalcLength(routeSeg.P1, rlt1.CrossPos);
            var dist2 = _geomCalc.CalcLength(routeSeg.P1, rlt2.CrossPos);
            if (_geomCalc.Compare(dist2, dist1) < 0)
            {
                return rlt2;
            }

            return rlt1;
        }

        /// <summary>
        /// Uses CalcCrossInfo against the inflated surface and the inflated obstacle edges. It
        /// gives no stop when that reports nothing or when the segment overlaps any inflated
        /// obstacle.
        /// </summary>
        protected virtual StopInfo CalcInflatedEdgeCrossInfoNearestTo_(PointD startPos, Line routeSeg)
        {
            //外枠は、内部にあるのが承認条件
            Line wkCrossSeg;
            PointD wkCrossPos;
            if (!_geomCalc.CalcCrossInfo(routeSeg, _tmpPosInfo.InflatedSurface, _tmpPosInfo.XSortedInflatedObstacleEdges,
                out wkCrossSeg, out wkCrossPos))
            {
                return null;
            }
            foreach (var item in _tmpPosInfo.InflactedObstacles)
            {
                if (_geomCalc.IsOverlapped(item, routeSeg, false))
                {
                    return null;
                }
            }

            return new StopInfo(routeSeg, wkCrossSeg, wkCrossPos, true);
        }

        /// <summary>
        /// A crossing with the inflated outline is dismissed when the whole segment lies in
        /// inflated free space, so a segment that touches the outline from inside is not stopped.
        /// </summary>
        protected virtual StopInfo CalcInflatedEdgeCrossInfoNearestTo(PointD startPos, Line routeSeg)
        {
            _routeSegContainedLazyChecker.Init(routeSeg, IsContainedByInflateSurface);
            Line retSeg = CalcCrossEdgeNearestTo(startPos, routeSeg,
                _tmpPosInfo.XSortedInflactedSurfaceEdges, _routeSegContainedLazyChecker, out PointD crossPos);
            if (retSeg == null)
            {
                return null;
            }

            // The cached answer from the scan is reused here when the scan already needed it.
            if (_routeSegContainedLazyChecker.IsContained())
            {
                return null;
            }

            return new StopInfo(routeSeg, retSeg, crossPos, true);
        }

        /// <summary>
        /// Same as the outline query but against the inflated obstacle edges; a segment lying
        /// wholly in inflated free space is again not stopped.
        /// </summary>
        protected virtual StopInfo CalcInflatedObstacleCrossStopInfoNearestTo(PointD startPos, Line routeSeg)
        {
            _routeSegContainedLazyChecker.Init(routeSeg, IsContainedByInflateSurface);
            Line retSeg = CalcCrossEdgeNearestTo(startPos, routeSeg,
                _tmpPosInfo.XSortedInflatedObstacleEdges, _routeSegContainedLazyChecker, out PointD crossPos);
            if (retSeg == null)
            {
                return null;
            }

            if (_routeSegContainedLazyChecker.IsContained())
            {
                return null;
            }

            return new StopInfo(routeSeg, retSeg, crossPos, false);
        }

        /// <summary>
        /// 膨張サーフェスに含まれるかどうか
        /// </summary>
        /// <param name="routeSeg"></param>
        /// <returns></returns>
        protected virtual bool IsContainedByInflateSurface(Line routeSeg)
        {
            // A segment counts as inside only if the inflated surface contains it and it overlaps
            // no inflated obstacle.
            if (!_geomCalc.IsContainedBy(_tmpPosInfo.InflatedSurface, routeSeg, true))
            {
                return false;
            }

            foreach (var item in _tmpPosInfo.InflactedObstacles)
            {
                if (_geomCalc.IsOverlapped(item, routeSeg, false))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A point counts as inside only if the inflated surface contains it and no inflated
        /// obstacle contains it.
        /// </summary>
        protected virtual bool IsContainedByInflateSurface(PointD pt)
        {
            if (!_geomCalc.IsContainedBy(_tmpPosInfo.InflatedSurface, pt, true))
            {
                return false;
            }

            foreach (var item in _tmpPosInfo.InflactedObstacles)
            {
                if (_geomCalc.IsContainedBy(item, pt, false, false))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The same segment test against the original surface and original obstacles.
        /// </summary>
        protected virtual bool IsContainedBySurface(Line routeSeg)
        {
            if (!_geomCalc.IsContainedBy(_tmpPosInfo.Surface, routeSeg, true))
            {
                return false;
            }

            foreach (var item in _tmpPosInfo.Obstacles)
            {
                if (_geomCalc.IsOverlapped(item, routeSeg, false))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// 2点間のセグメントにクロスしているかもしれない障害物のストップセグメントを求める
        /// </summary>
        /// <param name="routeSeg"></param>
        /// <returns></returns>
        protected virtual List<StopInfo> CalcInflatedCrossStopInfoNearestTo(Line routeSeg)
        {
            // A segment lying wholly in inflated free space has no stops.
            if (IsContainedByInflateSurface(routeSeg))
            {
                return new List<StopInfo>();
            }

            // All crossings are returned unsorted. Obstacle crossings (ByEdge false) come before
            // outline crossings (ByEdge true).
            var rlt = CalcAllCrossEdges(routeSeg, _tmpPosInfo.XSortedInflatedObstacleEdges, false);
            rlt.AddRange(CalcAllCrossEdges(routeSeg, _tmpPosInfo.XSortedInflactedSurfaceEdges, true));
            return rlt;
        }

        /// <summary>
        /// 与えられたセグメントと交差する全てのセグメントを求める
        /// エッジの端点の回避につかう。
        /// </summary>
        /// <param name="routeSeg"></param>
        /// <param name="sortedEdges">Xでソート済みのセグメント</param>
        /// <param name="byEdge">エッジかどうか</param>
        /// <returns></returns>
        protected virtual List<StopInfo> CalcAllCrossEdges(Line routeSeg, List<Line> sortedEdges, bool byEdge)
        {
            // Uses the same bounding-box pruning as CalcCrossEdgeNearestTo but keeps every
            // intersection, with no special case for the start point.
            List<StopInfo> rlt = new List<StopInfo>();
            {
                double[] PminsPmaxsX = new double[] { routeSeg.MinX, routeSeg.MaxX };
                double[] PminsPmaxsY = new double[] { routeSeg.MinY, routeSeg.MaxY };

                for (int i = 0; i < sortedEdges.Count; i++)
                {
                    Line wkLine = sortedEdges[i];
                    //早期終了判定
                    if (_geomCalc.Compare(PminsPmaxsX[1], wkLine.MinX) < 0)
                    {
                        // As before, this stop relies on the edges being ordered by ascending
                        // MinX.
                        break;
                    }

                    if (_geomCalc.Compare(PminsPmaxsX[0], wkLine.MaxX) > 0)
                    {
                        continue;
                    }

                    //Yの接触判定
                    if (_geomCalc.Compare(PminsPmaxsY[0], wkLine.MaxY) > 0 || _geomCalc.Compare(PminsPmaxsY[1], wkLine.MinY) < 0)
                    {
                        continue;
                    }

                    //外形線とラインの交差点検索
                    PointD intersect = _geomCalc.IntersectSeg(routeSeg, wkLine);
                    if (intersect != null)
                    {
                        rlt.Add(new StopInfo { CrossPos = intersect, CrossSeg = wkLine, RouteSeg = routeSeg, ByEdge = byEdge });
                    }
                }
            }

            return rlt;
        }


    }
}
