/*
 * Widens passages between inflated obstacles by clipping pairs of them back to the midline of the
 * gap between the original obstacles. Execute compares every pair in AdjustedInflatedObstacles.
 * For a pair whose bounds overlap on both axes, it first tries an up-down split and, only if that
 * moves nothing, a left-right one. Each split needs the gap between the matching Obstacles bounds
 * to be at least _passableMinDist. Vertices past the midline move onto it in place, and passes
 * repeat until one changes nothing. Obstacles and AdjustedInflatedObstacles are read with the same
 * index.
 */
using System;
using System.Linq;

namespace Melmevan.Draw2d
{
    /// <summary>
    ///     路径生成图形信息调整器.
    /// </summary>
    public class RouteGenerateShapeInfoAdjuster
    {
        /// <summary>
        ///     <see cref="GeomCalc"/>.
        /// </summary>
        protected GeomCalc _geomCalc;

        /// <summary>
        ///     <see cref="RouteGenerateShapeInfo"/>.
        /// </summary>
        protected RouteGenerateShapeInfo _shapeInfo;

        /// <summary>
        ///     可通行最小距离.
        /// </summary>
        protected double _passableMinDist;

        /// <summary>
        ///     构造函数.
        /// </summary>
        /// <param name="geomCalc"><see cref="GeomCalc"/>.</param>
        /// <param name="shapeInfo"><see cref="RouteGenerateShapeInfo"/>.</param>
        /// <param name="passableMinDist">可通行最小距离.</param>
        public RouteGenerateShapeInfoAdjuster(GeomCalc geomCalc, RouteGenerateShapeInfo shapeInfo, double passableMinDist)
        {
            _geomCalc = geomCalc;
            _shapeInfo = shapeInfo;
            _passableMinDist = passableMinDist;
        }

        /// <summary>
        ///     调整.
        /// </summary>
        public virtual void Execute()
        {
            var pdPolygons = _shapeInfo.AdjustedInflatedObstacles;
            // With fewer than two polygons there is no pair to check.
            if (pdPolygons.Count < 2) return;
            var isAdjusted = true;
            // Moving one polygon can create or remove overlaps with others, so every pair is
            // checked again until a full pass adjusts nothing.
            while (isAdjusted)
            {
                isAdjusted = false;
                // Visits each unordered pair once per pass; with 3 polygons this is (2,1), (2,0),
                // (1,0).
                for (var i = pdPolygons.Count - 1; i > 0; i--)
                {
                    for (var j = i - 1; j >= 0; j--)
                    {
                        var temp = AdjustToPassthroughCenter(i, j);
                        isAdjusted = temp || isAdjusted;
                    }
                }
            }
        }

        /// <summary>
        ///     将左侧或上侧的与右侧或下侧的多边形中心路线调整.
        /// </summary>
        /// <param name="idx1">边缘多边形索引1.</param>
        /// <param name="idx2">边缘多边形索引2.</param>
        /// <returns>False: 未调整, True: 顺利完成调整.</returns>
        private bool AdjustToPassthroughCenter(int idx1, int idx2)
        {
            var poly1 = _shapeInfo.AdjustedInflatedObstacles[idx1];
            var poly2 = _shapeInfo.AdjustedInflatedObstacles[idx2];

            var r1 = poly1.Bound;
            var r2 = poly2.Bound;

            if (_geomCalc.Compare(r1.Bottom, r2.Top) >= 0) { return false; //多边形1的下侧大于多边形2的上侧, 因此无法左右调整
            }

            if (_geomCalc.Compare(r1.Top, r2.Bottom) <= 0) { return false; //多边形1的上侧小于多边形2的下侧, 因此无法左右调整
            }

            if (_geomCalc.Compare(r1.Left, r2.Right) >= 0) { return false; //多边形1的左侧大于多边形2的右侧, 因此无法上下调整
            }

            if (_geomCalc.Compare(r1.Right, r2.Left) <= 0) { return false; //多边形1的右侧小于多边形2的左侧, 因此无法上下调整
            }

            // Reaching here, the inflated bounds overlap in both x and y; the comparisons treat
            // Top as the larger y value.
            var isAdjusted = false;

            // The polygon with the higher top is passed as the upper one.
            if (_geomCalc.Compare(r1.Top, r2.Top) >= 0)
                isAdjusted = AdjustInflatedObstacleByUpDown(idx1, idx2) || isAdjusted;
            else
                isAdjusted = AdjustInflatedObstacleByUpDown(idx2, idx1) || isAdjusted;

            if (isAdjusted)
                return true;

            // The polygon with the smaller left edge is passed as the left one.
            if (_geomCalc.Compare(r1.Left, r2.Left) <= 0)
                isAdjusted = AdjustByLeftRigth(idx1, idx2) || isAdjusted;
            else
                isAdjusted = AdjustByLeftRigth(idx2, idx1) || isAdjusted;

            return isAdjusted;
        }

        /// <summary>
        ///     左右调整.
        /// </summary>
        /// <param name="leftIdx">左侧多边形索引.</param>
        /// <param name="rightIdx">右侧多边形索引.</param>
        /// <returns>False: 调整失败, True: 成功调整.</returns>
        private bool AdjustByLeftRigth(int leftIdx, int rightIdx)
        {
            // The gap is measured on the original obstacles, not on the inflated polygons being
            // clipped.
            var poly1 = _shapeInfo.Obstacles[leftIdx];
            var poly2 = _shapeInfo.Obstacles[rightIdx];
            var thisRight = poly1.Bound.Right;
            var nextLeft = poly2.Bound.Left;

            var dist = nextLeft - thisRight;
            // A gap narrower than _passableMinDist is left closed; an equal gap is used.
            if (_geomCalc.Compare(dist, _passableMinDist) < 0) { return false;
            }

            //以两障碍物间隙的中线调整膨胀后的多边形.
            var centerX = (thisRight + nextLeft) / 2;
            var isAdjusted = false;
            // Example: obstacles ending at x = 10 and starting at x = 16 give centerX 13.
            // Left-polygon vertices past 13 and right-polygon vertices before 13 move to 13.
            isAdjusted = AdjustInflatedObstacleXBiggerThan(centerX, leftIdx) || isAdjusted;
            isAdjusted = AdjustInflatedObstacleXSmallerThan(centerX, rightIdx) || isAdjusted;
            return isAdjusted;
        }

        /// <summary>
        ///     将多边形X大于cx的值调整为cx.
        /// </summary>
        /// <param name="cx">期望的X值.</param>
        /// <param name="idx">多边形索引.</param>
        /// <returns>True：调整成功, False： 调整失败.</returns>
        private bool AdjustInflatedObstacleXBiggerThan(double cx, int idx)
        {
            // Only x changes. Each clipped vertex is replaced by a new PointD with the same y, and
            // true means at least one vertex moved.
            var isAdjusted = false;
            var poly = _shapeInfo.AdjustedInflatedObstacles[idx];
            for (var i = 0; i < poly.VertexCount; i++)
            {
                if (_geomCalc.Compare(poly.Vertexes[i].X, cx) > 0)
                {
                    poly.Vertexes[i] = new PointD(cx, poly.Vertexes[i].Y);
                    isAdjusted = true;
                }
            }

            return isAdjusted;
        }

        /// <summary>
        ///     将多边形X小于cx的值调整为cx.
        /// </summary>
        /// <param name="cx">期望的X值.</param>
        /// <param name="idx">多边形索引.</param>
        /// <returns>True：调整成功, False： 调整失败.</returns>
        private bool AdjustInflatedObstacleXSmallerThan(double cx, int idx)
        {
            // Mirror of the clip above, for vertices left of cx.
            var isAdjusted = false;
            var poly = _shapeInfo.AdjustedInflatedObstacles[idx];
            for (var i = 0; i < poly.VertexCount; i++)
            {
                if (_geomCalc.Compare(poly.Vertexes[i].X, cx) < 0)
                {
                    poly.Vertexes[i] = new PointD(cx, poly.Vertexes[i].Y);
                    isAdjusted = true;
                }
            }

            return isAdjusted;
        }

        /// <summary>
        ///     上下调整.
        /// </summary>
        /// <param name="upIdx">上测多边形索引.</param>
        /// <param name="downIdx">下测多边形索引.</param>
        /// <returns>False: 调整失败, True: 成功调整.</returns>
        private bool AdjustInflatedObstacleByUpDown(int upIdx, int downIdx)
        {
            // The gap is thisBottom - nextTop, which is positive only when the upper obstacle's
            // bottom lies above the lower one's top.
            var poly1 = _shapeInfo.Obstacles[upIdx];
            var poly2 = _shapeInfo.Obstacles[downIdx];
            var thisBottom = poly1.Bound.Bottom;
            var nextTop = poly2.Bound.Top;

            var dist = thisBottom - nextTop;
            if (_geomCalc.Compare(dist, _passableMinDist) < 0) { return false;
            }

            //以两障碍物间隙的中线调整膨胀后的多边形.
            var centerY = (thisBottom + nextTop) / 2;
            var isAdjusted = false;
            // Example: upper bottom 20, lower top 12 and a minimum of 5 give a gap of 8 and
            // centerY 16. Upper vertices below 16 and lower vertices above 16 move to 16.
            isAdjusted = AdjustInflatedObstacleYSmallerThan(centerY, upIdx) || isAdjusted;
            isAdjusted = AdjustInflatedObstacleYBiggerThan(centerY, downIdx) || isAdjusted;
            return isAdjusted;
        }

        /// <summary>
        ///     将多边形Y大于cy的值调整为cy.
        /// </summary>
        /// <param name="cy">期望的Y值.</param>
        /// <param name="idx">多边形索引.</param>
        /// <returns>True：调整成功, False： 调整失败.</returns>
        private bool AdjustInflatedObstacleYBiggerThan(double cy, int idx)
        {
            // Only y changes, with x kept; true means at least one vertex moved.
            var isAdjusted = false;
            var poly = _shapeInfo.AdjustedInflatedObstacles[idx];
            for (var i = 0; i < poly.VertexCount; i++)
            {
                if (_geomCalc.Compare(poly.Vertexes[i].Y, cy) > 0)
                {
                    poly.Vertexes[i] = new PointD(poly.Vertexes[i].X, cy);
                    isAdjusted = true;
                }
            }

            return isAdjusted;
        }

        /// <summary>
        ///     将多边形Y小于cy的值调整为cy.
        /// </summary>
        /// <param name="cy">期望的Y值.</param>
        /// <param name="idx">多边形索引.</param>
        /// <returns>True：调整成功, False： 调整失败.</returns>
        private bool AdjustInflatedObstacleYSmallerThan(double cy, int idx)
        {
            var isAdjusted = false;
            var poly = _shapeInfo.AdjustedInflatedObstacles[idx];
            for (var i = 0; i < poly.VertexCount; i++)
            {
                if (_geomCalc.Compare(poly.Vertexes[i].Y, cy) < 0)
                {
                    poly.Vertexes[i] = new PointD(poly.Vertexes[i].X, cy);
                    isAdjusted = true;
                }
            }

            return isAdjusted;
        }
    }
}
