/*
 * Stores a filled area as one outer polygon with any number of hole polygons, and wraps it for
 * drawing, hit testing, snapping and DXF/SFC export. PolygonSurface builds derived data lazily
 * from the polygons: a GraphicsPath, a sorted list of all edges and two segment-lookup
 * dictionaries. ClearCache drops these whenever the polygons are replaced, transformed or scaled,
 * or an undo memento is restored. PolygonSurfaceDrawShape reads geometry and style from its
 * Surface. Its HoleFrameEnabled flag decides whether holes take part in outline drawing, snapping
 * and vertex lists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    #region 2D数据结构

    /// <summary>
    /// 多边形面-纯几何数据
    /// </summary>
    [System.Serializable]
    public class PolygonSurface : AbstractShape, ITransformable
    {
        #region 属性
        /// <summary>
        /// 外框
        /// </summary>
        [XmlElement("OutFrame")]
        public Polygon OutFrame
        {
            get { return outFrame; }
            set
            {
                // Replacing the outer frame invalidates every cache, since each one is built from
                // it.
                outFrame = value;
                ClearCache();
            }
        }
        private Polygon outFrame;
        /// <summary>
        /// 洞
        /// </summary>
        [XmlArray("InnerHoles")]
        [XmlArrayItem("InnerHole")]
        public List<Polygon> InnerHoles
        {
            get { return innerHoles; }
            set
            {
                innerHoles = value;
                ClearCache();
            }
        }

        /// <summary>
        /// Built on first use from the outer frame's edges followed by every hole's edges, then
        /// sorted with Line.MinXSorter. The same list instance is returned until ClearCache runs,
        /// so callers share it and should not change it.
        /// </summary>
        [XmlIgnore]
        public List<Line> AllSortedEdges
        {
            get
            {
                if (allSortedEdges == null)
                {
                    allSortedEdges = new List<Line>();
                    allSortedEdges.AddRange(OutFrame.Edges);
                    for (int i = 0; i < InnerHoles.Count; i++)
                    {
                        allSortedEdges.AddRange(InnerHoles[i].Edges);
                    }
                    allSortedEdges.Sort(Line.MinXSorter.Instance);
                }
                return allSortedEdges;
            }
        }
        /// <summary>
        /// 绘制属性
        /// </summary>
        [XmlElement("DrawOption")]
        public virtual SurfaceDrawOption DrawOption
        {
            get { return _drawOption; }
            // A non-null DrawOptionDict may substitute a shared option and set DrawOptionId.
            // Without a dictionary the value is stored as given and the id is 0.
            set { long id = 0L; _drawOption = DrawOptionDict?.GetSurfaceDrawOption(value, out id) ?? value; DrawOptionId = id; }
        }
        SurfaceDrawOption _drawOption;
        /// <summary>
        /// 形状路径
        /// </summary>
        [XmlIgnore]
        public GraphicsPath GPath
        {
            // Created once by CreateSurface and reused until ClearCache; only then is the path
            // rebuilt from the current polygons.
            get
            {
                if (gpath == null)
                {
                    gpath = CreateSurface();
                }
                return gpath;
            }
        }

        /// <summary>
        /// 范围
        /// </summary>
        public virtual RectangleD Bound { get { return OutFrame?.Bound; } }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonSurface() : this(null)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonSurface(Polygon outFrame) : this(outFrame, new List<Polygon>())
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PolygonSurface(Polygon outerFrame, List<Polygon> innerHoles)
        {
            // Both setters already clear the caches; ClearCache runs once more after both are
            // assigned.
            OutFrame = outerFrame;
            InnerHoles = innerHoles;
            ClearCache();
        }
        #endregion

        #region 方法

        /// <summary>
        /// MemberwiseClone copies the cache fields too, so they point at the original's objects
        /// until the setters and the ClearCache call below drop them. The copy then builds its own
        /// path and edge list from its own polygons.
        /// </summary>
        public override object Clone()
        {
            PolygonSurface newSurface = (PolygonSurface)MemberwiseClone();
            newSurface.OutFrame = (Polygon)OutFrame.Clone();
            // A new list of cloned holes, so editing the copy's holes never touches the
            // original's.
            newSurface.InnerHoles = new List<Polygon>();

            for (int i = 0; i < InnerHoles.Count; i++)
            {
                newSurface.InnerHoles.Add((Polygon)InnerHoles[i].Clone());
            }

            newSurface.ClearCache();
            // A null draw option stays null. Otherwise the cloned option goes through the setter
            // and the dictionary that MemberwiseClone copied.
            newSurface.DrawOption = (SurfaceDrawOption)DrawOption?.Clone();
            return newSurface;
        }

        /// <summary>
        /// 变换
        /// </summary>
        public override void Transform(Matrix matrix)
        {
            // Each polygon is transformed in place, then the caches built from the old coordinates
            // are dropped.
            OutFrame.Transform(matrix);
            InnerHoles.ForEach(i => i.Transform(matrix));
            ClearCache();
        }

        /// <summary>
        /// 变换（可撤销）
        /// </summary>
        public override IMememto TransformUndoable(Matrix matrix)
        {
            // Groups all polygon mementos into one batch, so a single undo restores the outer
            // frame and every hole together.
            MememtoBatch rlt = new MememtoBatch();
            rlt.Add(OutFrame.TransformUndoable(matrix));
            innerHoles.ForEach(i => rlt.Add(i.TransformUndoable(matrix)));

            // The cache is cleared after the transform, and again whenever the returned memento (or
            // the redo it gives) is restored.
            ClearCache();
            rlt.Restored += (s, e) => ClearCache();
            return rlt;
        }
        /// <summary>
        /// 缩放
        /// </summary>
        public override void Scale(double scale)
        {
            // Scales the outer frame and every hole, then clears the caches for the same reason as
            // Transform.
            OutFrame.Scale(scale);
            innerHoles.ForEach(i => i.Scale(scale));
            ClearCache();
        }
        /// <summary>
        /// Requires DrawOptionDict to be set. It stores the dictionary's matching option and its
        /// id.
        /// </summary>
        public override void SyncSameDrawOptionFromDict()
        {
            _drawOption = this.DrawOptionDict.GetSurfaceDrawOption(_drawOption, out long id);
            DrawOptionId = id;
        }

        public override void InitDrawOptionById()
        {
            // Restores the option from the stored DrawOptionId alone.
            _drawOption = this.DrawOptionDict.GetSurfaceDrawOption(DrawOptionId);
        }

        /// <summary>
        /// 生成区域
        /// </summary>
        protected virtual GraphicsPath CreateSurface()
        {
            // Alternate is the even-odd fill rule: a point inside a hole lies inside two
            // sub-paths, so it is left unfilled. For example, with a 10 by 10 outer square and a 2
            // by 2 hole at its centre, only the ring between them is painted.
            GraphicsPath rlt = new GraphicsPath(FillMode.Alternate);
            rlt.AddPolygon(OutFrame.ToPointF());
            innerHoles.ForEach(i => rlt.AddPolygon(i.ToPointF()));
            return rlt;
        }

        /// <summary>
        /// Returns a new list with the outer frame's vertices first, then each hole's vertices in
        /// hole order.
        /// </summary>
        public virtual List<PointD> GetAllVertexes()
        {
            List<PointD> allPts = new List<PointD>(OutFrame.Vertexes);
            foreach (var hole in InnerHoles)
            {
                allPts.AddRange(hole.Vertexes);
            }
            return allPts;
        }

        /// <summary>
        /// Every cache is derived from the polygons, so this must run after any change to them.
        /// Each cache is rebuilt on its next request.
        /// </summary>
        protected virtual void ClearCache()
        {
            gpath = null;
            withOnLineSegContainedDict = null;
            withoutOnLineSegContainedDict = null;
            allSortedEdges = null;
        }

        /// <summary>
        /// Builds one text key per undirected segment by putting the endpoint with the smaller X
        /// first. For example, (3,1)-(1,2) and (1,2)-(3,1) both give "1,2,3,1". When X1 equals X2
        /// the given order is kept, so the two directions of a vertical segment give different
        /// keys.
        /// </summary>
        public static string GetSegContainedKey(Line seg)
        {
            if (seg.X1.CompareTo(seg.X2) <= 0)
            {
                return string.Format("{0},{1},{2},{3}", seg.X1, seg.Y1, seg.X2, seg.Y2);
            }
            else
            {
                return string.Format("{0},{1},{2},{3}", seg.X2, seg.Y2, seg.X1, seg.Y1);
            }
        }

        /// <summary>
        /// Returns one of two lazily created caches, chosen by the online flag and keyed by
        /// GetSegContainedKey. Nothing in this class adds entries; it only creates the dictionaries
        /// here and discards both in ClearCache.
        /// </summary>
        public Dictionary<string, bool> GetSegContainedDict(bool online)
        {
            if (online)
            {
                if (withOnLineSegContainedDict == null)
                {
                    withOnLineSegContainedDict = new Dictionary<string, bool>();
                }
                return withOnLineSegContainedDict;
            }
            else
            {
                if (withoutOnLineSegContainedDict == null)
                {
                    withoutOnLineSegContainedDict = new Dictionary<string, bool>();
                }
                return withoutOnLineSegContainedDict;
            }
        }

        /// <summary>
        /// Unlike AllSortedEdges, this builds a fresh, unsorted list on each call, with the outer
        /// frame's edges first.
        /// </summary>
        public virtual List<Line> GetAllEdges()
        {
            List<Line> allLines = new List<Line>(OutFrame.Edges);
            foreach (var hole in InnerHoles)
            {
                allLines.AddRange(hole.Edges);
            }
            return allLines;
        }
        #endregion

        #region 变量
        /// <summary>
        /// 洞路径
        /// </summary>
        List<Polygon> innerHoles = new List<Polygon>();

        /// <summary>
        /// Lazily built fill path; null means it must be rebuilt.
        /// </summary>
        private GraphicsPath gpath;

        /// <summary>
        /// Segment-lookup caches for the two modes of GetSegContainedDict; each stays null until
        /// first requested.
        /// </summary>
        private Dictionary<string, bool> withOnLineSegContainedDict;
        private Dictionary<string, bool> withoutOnLineSegContainedDict;
        private List<Line> allSortedEdges;
        #endregion
    }

    /// <summary>
    /// 多边形面-带属性包装
    /// </summary>
    [System.Serializable]
    public class PolygonSurfaceDrawShape : AbstractSurfaceDrawShape
    {
        /// <summary>
        /// Holds geometry and draw style; drawing and export read it on every call.
        /// </summary>
        public PolygonSurface Surface { get; set; }
        /// <summary>
        /// Off unless set. It controls hole outlines in DrawInClip and the holes' part in snapping
        /// and GetVertexes. The DXF and SFC exports write hole outlines whenever FrameEnabled is
        /// on, whatever this flag is.
        /// </summary>
        public bool HoleFrameEnabled { get; set; }
        #region 构造函数
        /// <summary>
        /// Chains to the one-polygon constructor with a null outer frame, so Surface exists but has
        /// no outline and a null Bound.
        /// </summary>
        public PolygonSurfaceDrawShape() : this(null)
        {
        }

        /// <summary>
        /// 无洞
        /// </summary>
        public PolygonSurfaceDrawShape(Polygon outFrame) : this(null, outFrame, new List<Polygon>())
        {
        }

        /// <summary>
        /// 带洞
        /// </summary>
        public PolygonSurfaceDrawShape(object owner, Polygon outerFrame, List<Polygon> innerHoles) : base(owner, true, true)
        {
            // The owner is passed on as given, which is null from the shorter constructors;
            // selection and snapping are always on.
            Surface = new PolygonSurface(outerFrame, innerHoles);
        }
        #endregion

        /// <summary>
        /// 形状范围
        /// </summary>
        public override RectangleD Bound { get { return Surface.Bound; } }

        #region 方法
        /// <summary>
        /// 深拷贝
        /// </summary>
        public override object Clone()
        {
            PolygonSurfaceDrawShape ro = (PolygonSurfaceDrawShape)MemberwiseClone();
            // Deep-copies the surface so the clone's geometry and caches are independent of the
            // original.
            ro.Surface = (PolygonSurface)Surface.Clone();
            return ro;
        }

        /// <summary>
        /// The fill uses the cached path, so holes stay empty. The outer frame and, when enabled,
        /// each hole are then stroked over it.
        /// </summary>
        public override void DrawInClip(System.Drawing.Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            if (!IsOverlap(clip, geomCalc)) return;
            if (FillEnabled)
            {
                FillPath(g, Surface.GPath, Surface.DrawOption, scale);
            }
            if (FrameEnabled)
            {
                DrawPolygon(g, Surface.OutFrame, Surface.DrawOption.LineDrawOption, scale);
            }
            if (HoleFrameEnabled)
            {
                foreach (var hole in Surface.InnerHoles)
                {
                    DrawPolygon(g, hole, Surface.DrawOption.LineDrawOption, scale);
                }
            }
        }

        public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IntersectWith(Surface, rect, onLine);
        }

        public override bool IsOverlappedWith(RectangleD rectD, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IsOverlapped(Surface, rectD, onLine);
        }

        public override void Transform(Matrix matrix)
        {
            Surface.Transform(matrix);
        }

        /// <summary>
        /// Adds to the caller's list without checking Snappable.
        /// </summary>
        public override void GetSpecialSnapplePoints(List<PointD> points)
        {
            points.AddRange(this.Surface.OutFrame.Vertexes);
            if (HoleFrameEnabled)
            {
                this.Surface.InnerHoles.ForEach(i => points.AddRange(i.Vertexes));
            }
        }

        public override void GetSnappleLines(List<Line> lines)
        {
            lines.AddRange(this.Surface.OutFrame.Edges);
            if (HoleFrameEnabled)
            {
                this.Surface.InnerHoles.ForEach(i => lines.AddRange(i.Edges));
            }
        }

        public override void GetSnappleArcs(List<Arc> arcs) { }

        /// <summary>
        /// Returns 0 for points inside the surface, with the boundary counted as inside. Otherwise
        /// it returns the smallest distance to the outer frame or any hole. For example, a point
        /// inside a hole, 2 from that hole's edge and 10 from the outer frame, gives 2.
        /// </summary>
        public override double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            if (geomCalc.IsContainedBy(Surface, p, true))
            {
                return 0;
            }
            double rlt = Surface.OutFrame.CalcDistanceTo(p, geomCalc);
            Surface.InnerHoles.ForEach(i => rlt = System.Math.Min(rlt, i.CalcDistanceTo(p, geomCalc)));
            return rlt;
        }

        /// <summary>
        /// A new list that includes hole vertices only when HoleFrameEnabled is on.
        /// </summary>
        public override List<PointD> GetVertexes()
        {
            List<PointD> rlt = new List<PointD>();
            rlt.AddRange(Surface.OutFrame.Vertexes);
            if (HoleFrameEnabled)
            {
                Surface.InnerHoles.ForEach(i => rlt.AddRange(i.Vertexes));
            }
            return rlt;
        }

        /// <summary>
        /// Null when there is no Surface or no outer frame.
        /// </summary>
        protected override RectangleD CalcBound()
        {
            return Surface?.Bound;
        }
        /// <summary>
        /// 保存绘图相关信息
        /// </summary>
        public override void SaveDrawInfo(DrawInfoStatistics statistics)
        {
            base.SaveDrawInfo(statistics);
            statistics.SavePaintInfo(this, Surface.DrawOption);
        }

        /// <summary>
        /// Outlines of the outer frame and then every hole come before the hatch. The hatch is
        /// given the whole Surface, not only the outer frame.
        /// </summary>
        public override void ToDxf(DxfWriterInfo writerInfo, DXFLib.Table.DxfLayer dxfLayer)
        {
            if (FrameEnabled)
            {
                ToDxfLine(writerInfo, dxfLayer, Surface.OutFrame.Vertexes, Surface.DrawOption.LineDrawOption, true);
                foreach (Polygon hole in Surface.InnerHoles)
                {
                    ToDxfLine(writerInfo, dxfLayer, hole.Vertexes, Surface.DrawOption.LineDrawOption, true);
                }
            }
            if (FillEnabled && Surface.DrawOption.Fill)
            {
                ToDxfHatch(writerInfo, dxfLayer, Surface, Surface.DrawOption.FillOption);
            }
        }

        /// <summary>
        /// Same order and conditions as ToDxf, using SFC poly-lines and hatches.
        /// </summary>
        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode)
        {
            if (FrameEnabled)
            {
                ToSfcPolyLine(writerInfo, layerCode, Surface.OutFrame.Vertexes, Surface.DrawOption.LineDrawOption, true);
                foreach (Polygon hole in Surface.InnerHoles)
                {
                    ToSfcPolyLine(writerInfo, layerCode, hole.Vertexes, Surface.DrawOption.LineDrawOption, true);
                }
            }
            if (FillEnabled && Surface.DrawOption.Fill)
            {
                ToSfcHatch(writerInfo, layerCode, Surface, Surface.DrawOption.FillOption);
            }
        }

        /// <summary>
        /// Returns 0 without writing unless filling is enabled with a ColorFillOption. Otherwise it
        /// writes every outline, then the curve-org features once, and returns 1.
        /// </summary>
        public override int ToSfcCurveOrgFeatures(SfcWriterInfo writerInfo, int layerCode)
        {
            if (!FillEnabled || !(Surface.DrawOption.FillOption is ColorFillOption))
            {
                return 0;
            }
            ToSfcPolyLine(writerInfo, layerCode, Surface.OutFrame.Vertexes, Surface.DrawOption.LineDrawOption, true);
            foreach (Polygon hole in Surface.InnerHoles)
            {
                ToSfcPolyLine(writerInfo, layerCode, hole.Vertexes, Surface.DrawOption.LineDrawOption, true);
            }
            ToSfcCurveOrgFeatures(writerInfo, layerCode, Surface.DrawOption.LineDrawOption);
            return 1;
        }
        #endregion
    }
    #endregion
}
