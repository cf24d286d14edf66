/*
 * Holds an ordered list of PointD vertices joined by straight segments. Edges, the sorted edge
 * lists and the bounding box are built on demand and cached. The Vertexes setter subscribes to the
 * list's Changed event, and both that event and explicit calls lead to OnVertexChanged, which
 * clears the caches through the virtual ClearCache and then raises VertexChanged. GetEdge and
 * EdgeCount are virtual, so Polygon can add its closing edge and Edges, EdgeLengthSum,
 * CalcDistanceTo and CalcLenthCenter follow it. Nested comparers order polylines by one side of
 * their bounding box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Xml.Serialization;
using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 点が結ばれて作る２次元のリストをを提供します。
    /// </summary>
    [Serializable]
    public class Polyline : ICloneable
    {
        #region constructor

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public Polyline()
        {
            this.Vertexes = new ListEx<PointD>();
        }

        /// <summary>
        /// 指定された２次元のリストで新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="polyline">Vertex属性を元に初期化を行います。</param>
        public Polyline(Polyline polyline)
            : this(polyline.Vertexes)
        {
        }

        /// <summary>
        /// 指定された頂点リストで新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="vertexes">頂点リスト</param>
        public Polyline(List<PointD> vertexes)
        {
            this.Vertexes = new ListEx<PointD>();
            // Each point is copied, so the new polyline owns its vertices and later edits to the
            // caller's points do not reach it.
            vertexes.ForEach(i =>
            {
                this.Vertexes.Add(new PointD(i));
            });
        }

        #endregion constructor

        #region property

        /// <summary>
        /// 線を形成する全ての線分を取得または設定します。
        /// </summary>
        [XmlArray("Vertexes")]
        [XmlArrayItem("Vertex")]
        public virtual ListEx<PointD> Vertexes
        {
            get
            {
                return _vertexes;
            }

            set
            {
                // Moves the Changed subscription from the old list to the new one and then runs
                // OnVertexChanged, so replacing the whole list clears the caches and raises
                // VertexChanged once. The value must not be null, because the subscription line
                // dereferences it.
                if (_vertexes != null)
                {
                    _vertexes.Changed -= Vertexes_Changed;
                }

                this._vertexes = value;
                _vertexes.Changed += Vertexes_Changed;
                OnVertexChanged();
            }
        }

        [XmlIgnore, NotMememto]
        public virtual List<Line> Edges
        {
            get
            {
                // Built from GetEdge for each index below EdgeCount and reused until ClearCache.
                // The Lines hold copies of the coordinates, so a moved vertex shows up here only
                // after the cache is reset.
                if (this._edgesCache == null)
                {
                    this._edgesCache = new List<Line>();
                    for (int i = 0; i < EdgeCount; ++i)
                    {
                        this._edgesCache.Add(GetEdge(i));
                    }
                }

                return this._edgesCache;
            }
        }

        [XmlIgnore, NotMememto]
        public virtual List<Line> XSortedEdges
        {
            get
            {
                if (this._xSortedEdgesCache == null)
                {
                    // A separate list of the same Line objects as Edges, ordered by each line's
                    // MinX. List.Sort is not stable, so edges with equal MinX may come in any
                    // order.
                    _xSortedEdgesCache = new List<Line>(Edges);
                    _xSortedEdgesCache.Sort(Line.MinXSorter.Instance);
                }

                return this._xSortedEdgesCache;
            }
        }

        [XmlIgnore, NotMememto]
        public virtual List<Line> YSortedEdges
        {
            get
            {
                if (this._ySortedEdgesCache == null)
                {
                    // Same as XSortedEdges, ordered by MinY.
                    _ySortedEdgesCache = new List<Line>(Edges);
                    _ySortedEdgesCache.Sort(Line.MinYSorter.Instance);
                }

                return this._ySortedEdgesCache;
            }
        }

        /// <summary>
        /// 頂点の数を返します。
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public int VertexCount
        {
            get
            {
                // A missing list counts as zero vertices.
                if (Vertexes != null)
                    return Vertexes.Count;
                return 0;
            }
        }

        [NotMememto]
        [XmlIgnore]
        public PointD this[int idx]
        {
            get
            {
                // An out-of-range index raises InvalidOperationException with the index in the
                // message, instead of the list's own exception.
                if ((idx < 0) || (idx >= this.Vertexes.Count))
                {
                    throw new InvalidOperationException(string.Format("{0}番目の頂点が存在しません", idx));
                }

                return this.Vertexes[idx];
            }
        }

        [NotMememto]
        [XmlIgnore]
        public virtual int EdgeCount
        {
            get
            {
                // An open chain of n vertices has n-1 segments, so 4 vertices give 3, and one
                // vertex or none give 0.
                if (VertexCount >= 2)
                    // 線分のみ。終点から始点に向かう線分はない
                    return this.Vertexes.Count - 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// 線を囲む矩形を取得します。
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public RectangleD Bound
        {
            get
            {
                // Computed by the virtual CalcBound on first read and kept until ClearCache.
                if (_boundCache == null)
                {
                    _boundCache = CalcBound();
                }

                return _boundCache;
            }
        }

        /// <summary>
        /// 周上の長さを基準とした中心座標を返します
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public PointD LenthCenter
        {
            get
            {
                // Not cached, so every read walks the edges again.
                return CalcLenthCenter();
            }
        }

        /// <summary>
        /// 図形を構成する頂点の平均を返します
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public PointD GravityCenter
        {
            get
            {
                // Not cached, so it is recomputed on every read.
                return CalcGravityCenter();
            }
        }

        /// <summary>
        /// 全ての線分の長さの合計を返します
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public double EdgeLengthSum
        {
            get
            {
                var rlt = 0D;
                // Sums the Length of each cached edge; for a Polygon this includes the closing
                // edge.
                Edges.ForEach(i => rlt += i.Length);
                return rlt;
            }
        }

        #endregion property

        #region member

        /// <summary>
        /// 頂点に変更が加えられた時に発生します。
        /// </summary>
        public event EventHandler VertexChanged;

        /// <summary>
        /// 指定したIndexのエッジを返します。
        /// </summary>
        /// <param name="idx">エッジを返すIndex</param>
        /// <returns>idx番目のエッジ</returns>
        public virtual Line GetEdge(int idx)
        {
            if (EdgeCount < 1)
            {
                throw new InvalidOperationException("セグメントがありません。");
            }

            if ((idx < 0) || (idx >= EdgeCount))
            {
                throw new InvalidOperationException(string.Format("{0}番目のセグメントが存在しません。", idx));
            }

            // idx is below EdgeCount, which is VertexCount-1, so idx+1 is a valid vertex and edge
            // i runs from vertex i to vertex i+1.
            var p1 = this[idx];
            var p2 = this[idx + 1];

            return new Line(p1, p2);
        }

        /// <summary>
        /// 指定した座標点と、Polylineを構成する一番近いラインまでの距離を返す。
        /// </summary>
        public virtual double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            // Starting at double.MaxValue lets the first edge lower the minimum. With no edges,
            // double.MaxValue is returned. Edges come from the virtual GetEdge, so a Polygon also
            // measures its closing edge.
            double minL = double.MaxValue;
            for (int idx = 0; idx < EdgeCount; idx++)
            {
                double l = geomCalc.CalcDistanceToLine(GetEdge(idx), p);
                minL = Math.Min(minL, l);
            }

            return minL;
        }

        public class LeftSorter : VertexSorter
        {
            public readonly static LeftSorter Instance = new LeftSorter();

            protected override double GetCompareValue(Polyline r)
            {
                return r.Bound.Left;
            }
        }

        public class RightSorter : VertexSorter
        {
            public readonly static RightSorter Instance = new RightSorter();

            protected override double GetCompareValue(Polyline r)
            {
                return r.Bound.Right;
            }
        }

        public class TopSorter : VertexSorter
        {
            public readonly static TopSorter Instance = new TopSorter();

            protected override double GetCompareValue(Polyline r)
            {
                return r.Bound.Top;
            }
        }

        public class BottomSorter : VertexSorter
        {
            public readonly static BottomSorter Instance = new BottomSorter();

            protected override double GetCompareValue(Polyline r)
            {
                return r.Bound.Bottom;
            }
        }

        /// <summary>
        /// Compares two polylines by a single value read from their cached Bound. Each subclass
        /// picks the side: Left, Right, Top or Bottom.
        /// </summary>
        public abstract class VertexSorter : IComparer<Polyline>
        {
            protected abstract double GetCompareValue(Polyline r);

            public int Compare(Polyline r1, Polyline r2)
            {
                double v1 = GetCompareValue(r1);
                double v2 = GetCompareValue(r2);

                return v1.CompareTo(v2);
            }
        }

        /// <summary>
        /// 頂点を追加します。
        /// </summary>
        /// <param name="vertex">追加する頂点</param>
        public virtual void Add(PointD vertex)
        {
            // The point is stored as given, not copied. No cache is cleared here directly, so
            // invalidation depends on the list's Changed event wired in the Vertexes setter.
            Vertexes.Add(vertex);
        }

        /// <summary>
        /// 頂点を追加します。
        /// </summary>
        /// <param name="x">追加する頂点のX座標</param>
        /// <param name="y">追加する頂点のY座標</param>
        public virtual void Add(double x, double y)
        {
            this.Add(new PointD(x, y));
        }

        /// <summary>
        /// 頂点を挿入します。
        /// </summary>
        /// <param name="idx">挿入位置（直前に挿入されます）</param>
        /// <param name="vertex">挿入する頂点</param>
        public virtual void Insert(int idx, PointD vertex)
        {
            // idx may equal the current count, which appends; anything outside 0..Count raises
            // InvalidOperationException.
            if ((idx < 0) || (idx > Vertexes.Count))
            {
                throw new InvalidOperationException(string.Format("{0}目に頂点を挿入することができません。", idx));
            }

            Vertexes.Insert(idx, vertex);
        }

        /// <summary>
        /// 指定した位置の頂点を削除します。
        /// </summary>
        /// <param name="idx">削除する頂点の位置</param>
        public virtual void RemoveAt(int idx)
        {
            // Valid indexes run from 0 to Count-1; as with Add, cache invalidation depends on the
            // list's Changed event.
            if ((idx < 0) || (idx >= Vertexes.Count))
            {
                throw new InvalidOperationException(string.Format("{0}目の頂点が存在しないため、削除することができません。", idx));

            }

            Vertexes.RemoveAt(idx);
        }

        /// <summary>
        /// ２次元のリストをリセットして空のリストにします。
        /// </summary>
        public virtual void Reset()
        {
            this.Vertexes.Clear();

            // ClearCache resets the caches directly, but this method does not raise VertexChanged
            // itself.
            ClearCache();
        }

        /// <summary>
        /// リスト全体を囲む矩形情報を計算します。
        /// </summary>
        /// <returns>リスト全体を囲む矩形情報</returns>
        protected virtual RectangleD CalcBound()
        {
            if (this.Vertexes.Count == 0)
            {
                // An empty polyline gets a default RectangleD.
                return new RectangleD();
            }

            // The extremes start at the first vertex, so no sentinel values are needed; vertices
            // (1,5) and (4,2) give a rectangle at (1,2) with width 3 and height 3.
            PointD vertex = this[0];
            var minX = vertex.X;
            var minY = vertex.Y;
            var maxX = vertex.X;
            var maxY = vertex.Y;

            for (int i = 1; i < VertexCount; ++i)
            {
                vertex = this[i];
                minX = Math.Min(minX, vertex.X);
                maxX = Math.Max(maxX, vertex.X);
                minY = Math.Min(minY, vertex.Y);
                maxY = Math.Max(maxY, vertex.Y);
            }

            return new RectangleD(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// 周上の長さを基準とした中心座標を計算します。
        /// </summary>
        protected virtual PointD CalcLenthCenter()
        {
            // 線分の合計値/２まで、頂点の開始点から加算を行います。
            // 半分の値に達したら、最後に加えた線分の終点と加えた開始点距離の半分の座標を求めます。

            // 線分の長さの合計の半分のポイントを求めます
            var half = EdgeLengthSum / 2;
            // Whole edges are consumed while the running total stays below half, and the edge that
            // reaches half is entered by diff = half - sum. For edges of length 4 and 6, half is
            // 5, sum is 4 after the first edge, and MovePoint gets the second edge's start, its
            // direction and 1.
            var sum = 0D;
            for (int i = 0; i < EdgeCount; ++i)
            {
                var e = GetEdge(i);
                var e_l = e.Length;
                if (sum + e_l < half)
                {
                    sum += e_l;
                    continue;
                }

                var diff = half - sum;
                return new GeomCalc().MovePoint(e.P1, e.P1P2, diff);
            }

            // Reached only when EdgeCount is 0, giving the origin.
            return new PointD();
        }

        /// <summary>
        /// 多角形の幾何学的な重心座標(図形を構成する頂点の平均)を計算して返します
        /// </summary>
        protected virtual PointD CalcGravityCenter()
        {
            // A plain mean of the vertices, not an area centroid, so (0,0),(2,0),(2,2) gives (4/3,
            // 2/3). With no vertices both divisions are 0/0 and give NaN.
            var sumX = 0D;
            var sumY = 0D;
            for (int i = 0; i < this.VertexCount; ++i)
            {
                var p = this[i];
                sumX += p.X;
                sumY += p.Y;
            }

            return new PointD(sumX / this.VertexCount, sumY / this.VertexCount);
        }

        /// <summary>
        /// クローンを作成します。
        /// </summary>
        /// <returns>クローン</returns>
        public virtual object Clone()
        {
            // MemberwiseClone copies every field, including the list reference and the caches. A
            // new list of copied points is installed through the setter so the clone gets its own
            // vertices and subscription. ClearCache then discards caches that still refer to the
            // original's data.
            var rlt = (Polyline)MemberwiseClone();
            rlt.Vertexes = new ListEx<PointD>();
            foreach (PointD v in this.Vertexes)
            {
                rlt.Vertexes.Add(new PointD(v));
            }
            rlt.ClearCache();
            return rlt;
        }

        /// <summary>
        /// 変更内容を取り消し可能な形式で座標の値を変更する行列で座標を変換します。
        /// </summary>
        /// <param name="matrix">座標の値を変更する行列</param>
        public virtual IMememto TransformUndoable(Matrix matrix)
        {
            // The memento is created while Vertexes still refers to the old list. The vertices are
            // then copied into a new list installed through the setter, so Transform works on the
            // copies and the old list and its points keep their previous coordinates.
            var rlt = new PropertyMememto(this, "Vertexes");
            var clonedVertexes = new ListEx<PointD>();
            foreach (PointD v in Vertexes)
            {
                var clonedV = new PointD(v);
                clonedVertexes.Add(clonedV);
            }
            Vertexes = clonedVertexes;

            Transform(matrix);

            return rlt;
        }

        /// <summary>
        /// 座標の値を変更する行列で座標を変換します。
        /// </summary>
        /// <param name="matrix">座標の値を変更する行列</param>
        public virtual void Transform(Matrix matrix)
        {
            // An empty polyline returns without raising VertexChanged.
            if (VertexCount == 0)
            {
                return;
            }

            // The array goes to GeomCalc.Transform, and the single OnVertexChanged afterwards
            // clears the caches and notifies once for the whole transform.
            var points = Vertexes.ToArray();
            GeomCalc.Transform(matrix, points);
            OnVertexChanged();
        }

        /// <summary>
        /// スケールを変更します。
        /// </summary>
        /// <param name="scale">スケール</param>
        public virtual void Scale(double scale)
        {
            // Each vertex is scaled in place, then one OnVertexChanged clears the caches and
            // notifies.
            this.Vertexes.ForEach(v => v.Scale(scale));
            OnVertexChanged();
        }

        /// <summary>
        /// System.Drawing.PointF[]にコンバートします。
        /// </summary>
        /// <returns>変換後のSystem.Drawing.PointF[]</returns>
        public PointF[] ToPointF()
        {
            var rlt = new PointF[VertexCount];
            var idx = 0;
            // The lambda captures idx, so each vertex fills the next slot in list order; values
            // are narrowed to float.
            Vertexes.ForEach(i => rlt[idx++] = i.ToPointF());
            return rlt;
        }

        /// <summary>
        /// エッジを描くために頂点もつなげたリストを返します。
        /// </summary>
        /// <returns>頂点つなげたリスト</returns>
        public virtual List<PointD> GetAllEdgeVertexex()
        {
            // A new list holding the same point objects; Polygon overrides this to close the
            // outline.
            return new List<PointD>(Vertexes);
        }

        /// <summary>
        /// 頂点リストの変更がなされた時に呼び出されます。
        /// </summary>
        /// <param name="sender">変更を行ったオブジェクト</param>
        /// <param name="e">変更時引数</param>
        protected virtual void Vertexes_Changed(object sender, EventArgs e)
        {
            OnVertexChanged();
        }

        /// <summary>
        /// 頂点が変更された時に呼びだされます。
        /// </summary>
        protected virtual void OnVertexChanged()
        {
            // Caches are cleared before the event so VertexChanged handlers that read Bound or
            // Edges get values rebuilt from the new vertices.
            ClearCache();

            FireVertexChanged();
        }

        /// <summary>
        /// 図形に変更が加えられた時に、キャッシュをクリアします。
        /// </summary>
        protected virtual void ClearCache()
        {
            // Nulling the fields makes each property rebuild on its next read; Polygon's override
            // clears its own caches and then calls this.
            _boundCache = null;
            _edgesCache = null;
            _xSortedEdgesCache = null;
            _ySortedEdgesCache = null;
        }

        /// <summary>
        /// 頂点に変更が加えられたというイベントを発生させます。
        /// </summary>
        protected void FireVertexChanged()
        {
            if (VertexChanged != null)
            {
                VertexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 文字列化します。
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Writes [x,y] per vertex joined by commas, such as [0,0],[1,2]; an empty polyline
            // gives an empty string.
            var sb = new StringBuilder();
            for (int i = 0; i < Vertexes.Count; ++i)
            {
                if (i > 0)
                {
                    sb.Append(",");
                }
                sb.Append("[").Append(Vertexes[i].X).Append(",").Append(Vertexes[i].Y).Append("]");
            }
            return sb.ToString();
        }

        #endregion member

        #region private member
        /// <summary>
        /// 頂点リスト
        /// </summary>
        protected ListEx<PointD> _vertexes;

        /// <summary>
        /// 線を囲む矩形のキャッシュ
        /// </summary>
        private RectangleD _boundCache;

        /// <summary>
        /// Backing list for Edges; null means it is rebuilt on the next read.
        /// </summary>
        private List<Line> _edgesCache;

        /// <summary>
        /// MinX-sorted copy behind XSortedEdges, reset together with _edgesCache.
        /// </summary>
        private List<Line> _xSortedEdgesCache;

        /// <summary>
        /// MinY-sorted copy behind YSortedEdges, reset together with _edgesCache.
        /// </summary>
        private List<Line> _ySortedEdgesCache;
        #endregion
    }
}
