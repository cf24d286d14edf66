/*
 * Carries the inputs for route generation: a shape description with its surface, obstacles and
 * inflated variants, plus goal points, a boundary polygon, split lines and candidate start
 * positions. A dedicated exception type reports a failed generation. Most geometry is read through
 * ShapeInfo, and four properties build sorted edge lists from it on first read and then keep them.
 * Clone and Transform both end by dropping those lists, because copied cache references or moved
 * coordinates would otherwise leave them out of step with the geometry.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    public class RouteGenerateFailedException : Exception
    {
        public RouteGenerateFailedException()
        {
        }

        public RouteGenerateFailedException(string msg) : base(msg)
        {
        }
    }

    /// <summary>
    /// 拉线生成的位置信息
    /// </summary>
    public class RouteGeneratePosInfo : ICloneable
    {
        public RouteGenerateShapeInfo ShapeInfo
        {
            get;
            set;
        }
        /// <summary>
        /// These pass-through properties read ShapeInfo on every call. The sorted edge lists below
        /// are built once from whatever ShapeInfo holds at their first read, and only Clone and
        /// Transform clear them.
        /// </summary>
        public PolygonSurface Surface
        {
            get { return ShapeInfo.Surface; }
        }
        public List<Polygon> Obstacles
        {
            get { return ShapeInfo.Obstacles; }
        }
        public PolygonSurface InflatedSurface
        {
            get { return ShapeInfo.InflatedSurface; }
        }
        public List<Polygon> InflactedObstacles
        {
            // Reads ShapeInfo.AdjustedInflatedObstacles.
            get { return ShapeInfo.AdjustedInflatedObstacles; }
        }
        public PointD MaxLenRouteStartPos
        {
            get;
            set;
        }
        public PointD Goal
        {
            get;
            set;
        }
        public PointD GoalV
        {
            get;
            set;
        }

        public Polygon Boundary
        {
            get;
            set;
        }

        public List<Line> SplitLines { get; set; } = new List<Line>();
        public List<PointD> TestStartPoses { get; set; } = new List<PointD>();

        private List<Line> _xSortedSurfaceEdges;
        public virtual List<Line> XSortedSurfaceEdges
        {
            get
            {
                // Built on first read from the outer frame's edges followed by every hole's edges,
                // then sorted with Line.MinXSorter. Later reads return the same list object, so a
                // caller that edits it changes the cache.
                if (_xSortedSurfaceEdges == null)
                {
                    _xSortedSurfaceEdges = new List<Line>(Surface.OutFrame.Edges);
                    for (int i = 0; i < Surface.InnerHoles.Count; i++)
                    {
                        _xSortedSurfaceEdges.AddRange(Surface.InnerHoles[i].Edges);
                    }
                    _xSortedSurfaceEdges.Sort(Line.MinXSorter.Instance);
                }
                return _xSortedSurfaceEdges;
            }
        }
        private List<Line> _xSortedObstacleEdges;
        public virtual List<Line> XSortedObstacleEdges
        {
            get
            {
                // Collects the edges of all obstacles into one list, sorted the same way.
                if (_xSortedObstacleEdges == null)
                {
                    _xSortedObstacleEdges = new List<Line>();
                    for (int i = 0; i < Obstacles.Count; i++)
                    {
                        _xSortedObstacleEdges.AddRange(Obstacles[i].Edges);
                    }
                    _xSortedObstacleEdges.Sort(Line.MinXSorter.Instance);
                }
                return _xSortedObstacleEdges;
            }
        }
        private List<Line> _xSortedInflactedSurfaceEdges;
        public virtual List<Line> XSortedInflactedSurfaceEdges
        {
            get
            {
                if (_xSortedInflactedSurfaceEdges == null)
                {
                    _xSortedInflactedSurfaceEdges = new List<Line>(InflatedSurface.OutFrame.Edges);
                    for (int i = 0; i < InflatedSurface.InnerHoles.Count; i++)
                    {
                        _xSortedInflactedSurfaceEdges.AddRange(InflatedSurface.InnerHoles[i].Edges);
                    }
                    _xSortedInflactedSurfaceEdges.Sort(Line.MinXSorter.Instance);
                }
                return _xSortedInflactedSurfaceEdges;
            }
            // Lets a subclass supply its own list. Assigning null makes the next read rebuild it.
            protected set
            {
                _xSortedInflactedSurfaceEdges = value;
            }
        }

        private List<Line> _xSortedInflactedObstacleEdges;
        public virtual List<Line> XSortedInflatedObstacleEdges
        {
            get
            {
                // Built from the adjusted inflated obstacles returned by InflactedObstacles.
                if (_xSortedInflactedObstacleEdges == null)
                {
                    _xSortedInflactedObstacleEdges = new List<Line>();
                    for (int i = 0; i < InflactedObstacles.Count; i++)
                    {
                        _xSortedInflactedObstacleEdges.AddRange(InflactedObstacles[i].Edges);
                    }
                    _xSortedInflactedObstacleEdges.Sort(Line.MinXSorter.Instance);
                }
                return _xSortedInflactedObstacleEdges;
            }
        }

        public ConvexType ConvexType { get; set; }


        public RouteGeneratePosInfo()
        {
        }
        public object Clone()
        {
            // MemberwiseClone also copies the cache references, so ResetCache at the end keeps the
            // copy from sharing the original's sorted lists. Every geometric member is copied
            // separately, so transforming the copy leaves the original unchanged.
            RouteGeneratePosInfo rlt = (RouteGeneratePosInfo)MemberwiseClone();
            rlt.ShapeInfo = (RouteGenerateShapeInfo)ShapeInfo.Clone();
            rlt.SplitLines = new List<Line>();
            SplitLines.ForEach(i => rlt.SplitLines.Add((Line)i.Clone()));
            rlt.TestStartPoses = new List<PointD>();
            TestStartPoses.ForEach(i => rlt.TestStartPoses.Add((PointD)i.Clone()));
            // A null start position stays null. Boundary is copied only when it is set, and
            // otherwise the memberwise null remains.
            rlt.MaxLenRouteStartPos = (PointD)MaxLenRouteStartPos?.Clone();
            rlt.Goal = new PointD(Goal);
            rlt.GoalV = new PointD(GoalV);
            if (Boundary != null)
            {
                rlt.Boundary = new Polygon(Boundary);
            }
            rlt.ResetCache();
            return rlt;
        }

        public void Transform(Matrix m)
        {
            ShapeInfo.Transform(m);
            // Points and lines are moved in place, and the mementos returned by TransformUndoable
            // are not kept.
            SplitLines.ForEach(i => i.TransformUndoable(m));
            TestStartPoses.ForEach(i => i.TransformUndoable(m));
            MaxLenRouteStartPos?.TransformUndoable(m);
            Goal.TransformUndoable(m);
            GoalV.TransformUndoable(m);
            Boundary?.TransformUndoable(m);
            // The sorted order depends on coordinates, so the caches are cleared here and rebuilt
            // on their next read.
            ResetCache();
        }

        private void ResetCache()
        {
            _xSortedSurfaceEdges = null;
            _xSortedObstacleEdges = null;
            _xSortedInflactedSurfaceEdges = null;
            _xSortedInflactedObstacleEdges = null;
        }
    }
}
