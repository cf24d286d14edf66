using System;
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 泰森多边形（Voronoi图）生成器。各点的区域由范围矩形按与其它各点的垂直平分线依次裁剪而得，
    /// 区域上由平分线构成的边即为Voronoi图的边。
    /// </summary>
    public class Voronoi
    {
        /// <summary>
        /// 点间最小距离，小于此距离的点视为同一点
        /// </summary>
        protected double MinDistanceBetweenSites { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="minDistanceBetweenSites">点间最小距离</param>
        public Voronoi(double minDistanceBetweenSites)
        {
            MinDistanceBetweenSites = minDistanceBetweenSites;
        }

        /// <summary>
        /// 生成范围内的Voronoi图的边，每条边只返回一次
        /// </summary>
        public List<VorGraphEdge> Generate(List<PointD> sites, double minX, double maxX, double minY, double maxY)
        {
            var rlt = new List<VorGraphEdge>();
            var wkSites = new List<PointD>();
            foreach (var s in sites)
            {
                if (!wkSites.Exists(i => (i - s).Length < MinDistanceBetweenSites))
                {
                    wkSites.Add(s);
                }
            }

            for (int i = 0; i < wkSites.Count; i++)
            {
                // 区域的顶点及以该顶点为起点的边由哪个点的平分线构成（-1为范围矩形的边）
                var cell = new List<PointD> { new PointD(minX, minY), new PointD(maxX, minY), new PointD(maxX, maxY), new PointD(minX, maxY) };
                var owners = new List<int> { -1, -1, -1, -1 };
                for (int j = 0; j < wkSites.Count && cell.Count > 0; j++)
                {
                    if (j != i)
                    {
                        ClipByBisector(cell, owners, wkSites[i], wkSites[j], j);
                    }
                }

                for (int k = 0; k < cell.Count; k++)
                {
                    var j = owners[k];
                    var p1 = cell[k];
                    var p2 = cell[(k + 1) % cell.Count];
                    if (j > i && (p2 - p1).Length > 0)
                    {
                        rlt.Add(new VorGraphEdge(p1.X, p1.Y, p2.X, p2.Y, wkSites[i], wkSites[j]));
                    }
                }
            }

            return rlt;
        }

        /// <summary>
        /// 保留凸多边形cell中离site比离other近的部分，新产生的边记为other的平分线
        /// </summary>
        private static void ClipByBisector(List<PointD> cell, List<int> owners, PointD site, PointD other, int otherIdx)
        {
            // f(p) <= 0 的一侧离site更近
            var dx = other.X - site.X;
            var dy = other.Y - site.Y;
            var c = (other.X * other.X + other.Y * other.Y - site.X * site.X - site.Y * site.Y) / 2;
            Func<PointD, double> f = p => p.X * dx + p.Y * dy - c;

            var newCell = new List<PointD>();
            var newOwners = new List<int>();
            for (int k = 0; k < cell.Count; k++)
            {
                var p1 = cell[k];
                var p2 = cell[(k + 1) % cell.Count];
                var f1 = f(p1);
                var f2 = f(p2);
                if (f1 <= 0)
                {
                    newCell.Add(p1);
                    newOwners.Add(owners[k]);
                }

                if ((f1 < 0 && f2 > 0) || (f1 > 0 && f2 < 0))
                {
                    var t = f1 / (f1 - f2);
                    newCell.Add(new PointD(p1.X + (p2.X - p1.X) * t, p1.Y + (p2.Y - p1.Y) * t));
                    // 进入保留侧的交点之后沿原来的边，离开保留侧的交点之后沿平分线
                    newOwners.Add(f1 < 0 ? otherIdx : owners[k]);
                }
                else if (f1 == 0 && f2 > 0)
                {
                    newOwners[newOwners.Count - 1] = otherIdx;
                }
            }

            cell.Clear();
            cell.AddRange(newCell);
            owners.Clear();
            owners.AddRange(newOwners);
        }

        /// <summary>
        /// Voronoi图的边，带有边两侧的点
        /// </summary>
        public class VorGraphEdge : Line
        {
            /// <summary>
            /// 边左侧的点
            /// </summary>
            public PointD LeftSiteCoord { get; set; }

            /// <summary>
            /// 边右侧的点
            /// </summary>
            public PointD RightSiteCoord { get; set; }

            /// <summary>
            /// 构造函数
            /// </summary>
            public VorGraphEdge(double x1, double y1, double x2, double y2, PointD leftSiteCoord, PointD rightSiteCoord)
                : base(x1, y1, x2, y2)
            {
                LeftSiteCoord = leftSiteCoord;
                RightSiteCoord = rightSiteCoord;
            }
        }
    }
}
