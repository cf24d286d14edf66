/*
 * Holds the geometry a route generator works on: a surface with obstacles, inflated versions of
 * both for a given distance, adjusted inflated obstacles and a list of start points. Clone builds
 * a copy in which each surface, polygon and point is replaced by its own Clone result. Transform
 * applies one matrix to every geometry member, so the original and inflated shapes stay in the
 * same coordinate space. Surface must be set before either method is called, while InflatedSurface
 * may be null.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// ルート生成用形状情報
    /// </summary>
    public class RouteGenerateShapeInfo : ICloneable
    {
        public PolygonSurface Surface { get; set; }

        public List<Polygon> Obstacles { get; set; } = new List<Polygon>();

        public double InflatedDistance { get; set; }

        public PolygonSurface InflatedSurface { get; set; }

        public List<Polygon> InflatedObstacles { get; set; } = new List<Polygon>();

        public List<Polygon> AdjustedInflatedObstacles { get; set; } = new List<Polygon>();

        public List<PointD> AllStartPoses { get; set; } = new List<PointD>();

        public RouteGenerateShapeInfo() { }

        public virtual object Clone()
        {
            // MemberwiseClone copies InflatedDistance. Every reference member is then replaced
            // below, so the copy's lists and shapes are not the same objects as the source's.
            RouteGenerateShapeInfo ret = (RouteGenerateShapeInfo)this.MemberwiseClone();

            ret.Surface = (PolygonSurface)this.Surface.Clone();

            ret.Obstacles = new List<Polygon>();
            for (int i = 0; i < this.Obstacles.Count; i++)
            {
                ret.Obstacles.Add((Polygon)this.Obstacles[i].Clone());
            }

            // The null-conditional keeps a missing inflated surface null in the copy instead of
            // throwing.
            ret.InflatedSurface = (PolygonSurface)this.InflatedSurface?.Clone();

            ret.InflatedObstacles = new List<Polygon>();
            for (int i = 0; i < this.InflatedObstacles.Count; i++)
            {
                ret.InflatedObstacles.Add((Polygon)this.InflatedObstacles[i].Clone());
            }

            ret.AdjustedInflatedObstacles = new List<Polygon>();
            for (int i = 0; i < this.AdjustedInflatedObstacles.Count; i++)
            {
                ret.AdjustedInflatedObstacles.Add((Polygon)this.AdjustedInflatedObstacles[i].Clone());
            }

            ret.AllStartPoses = new List<PointD>();
            for (int i = 0; i < this.AllStartPoses.Count; i++)
            {
                ret.AllStartPoses.Add((PointD)this.AllStartPoses[i].Clone());
            }

            return ret;
        }

        public virtual void Transform(Matrix m)
        {
            this.Surface.Transform(m);

            for (int i = 0; i < this.Obstacles.Count; i++)
            {
                this.Obstacles[i].Transform(m);
            }

            // InflatedSurface is skipped when null, and an empty list simply does nothing in its
            // loop.
            this.InflatedSurface?.Transform(m);

            for (int i = 0; i < this.InflatedObstacles.Count; i++)
            {
                this.InflatedObstacles[i].Transform(m);
            }

            for (int i = 0; i < this.AdjustedInflatedObstacles.Count; i++)
            {
                this.AdjustedInflatedObstacles[i].Transform(m);
            }

            for (int i = 0; i < this.AllStartPoses.Count; i++)
            {
                this.AllStartPoses[i].Transform(m);
            }

        }

    }
}
