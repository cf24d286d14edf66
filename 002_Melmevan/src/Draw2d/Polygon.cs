/*
 * Extends Polyline into a closed polygon whose last vertex joins back to the first, which changes
 * how edges are counted and built. The signed shoelace area from CalcArea feeds AreaM2,
 * IsClockwise and SetClockwise. A user-entered area can replace the computed one in AreaM2. A
 * GraphicsPath for display and two point-containment dictionaries are built lazily and discarded
 * by the ClearCache override, which Polyline calls from OnVertexChanged.
 */
namespace Melmevan.Draw2d
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;
    using Melmevan.Undo;

    /// <summary>
    /// ２次元の多角形を表現します。
    /// </summary>
    [Serializable]
    public class Polygon : Polyline
    {
        #region constructor

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public Polygon()
        {
        }

        /// <summary>
        /// 指定されたポリゴンで新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="polygon">Vertex属性を元に初期化を行います。</param>
        public Polygon(Polygon polygon)
            : this(polygon.Vertexes)
        {
        }

        /// <summary>
        /// 指定された頂点リストで新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="vertexes">頂点リスト</param>
        public Polygon(List<PointD> vertexes)
            : base(vertexes)
        {
        }

        #endregion constructor

        #region property

        /// <summary>
        /// With three or more vertices there is one edge per vertex, so a square has 4 edges,
        /// including the one from the last vertex back to the first. Two vertices give a single
        /// edge, and Math.Max keeps one vertex or none at 0.
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public override int EdgeCount
        {
            get
            {
                // 線分にくわえて、終点から始点への線分がある
                if (VertexCount >= 3)
                {
                    return this.Vertexes.Count;
                }
                else
                {
                    return Math.Max(0, VertexCount - 1);
                }
            }
        }

        /// <summary>
        /// ユーザの編集で面積が入力されたかどうかを取得または設定します。
        /// trueの場合は入力された面積、falseの場合は計算された面積を返します。
        /// </summary>
        [XmlAttribute("AreaUserEdited")]
        public bool AreaUserEdited { get; set; }

        /// <summary>
        /// ユーザが編集で入力した面積を取得または設定します。
        /// </summary>
        [XmlAttribute("InputedAreaM2")]
        public double InputedAreaM2 { get; set; }

        /// <summary>
        /// このポリゴンが囲む面積[m^2]を取得します。周長と面積はセットで入力必須であり、片方から片方を計算で求めることはできません。
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public double AreaM2
        {
            get
            {
                // Math.Abs drops the sign that CalcArea derives from vertex order, so both
                // windings report the same value. A user-entered value is also reported as
                // non-negative.
                return Math.Abs(AreaUserEdited ? InputedAreaM2 : CalcAreaM2(6));
            }
        }

        /// <summary>
        /// 多角形が時計回りならtrueを、反時計回りならfalseを返します。
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public bool IsClockwise
        {
            get
            {
                // Reads the sign of the signed area. Vertices (0,0),(1,0),(1,1),(0,1) give a
                // negative area and report false, and the reverse order reports true. A zero area,
                // which every polygon with fewer than three vertices has, counts as clockwise.
                return CalcAreaM2(6).CompareTo(0d) >= 0 ? true : false;
            }
        }

        /// <summary>
        /// 表示に使用するGraphicsPath
        /// </summary>
        [NotMememto]
        [XmlIgnore]
        public GraphicsPath GraphicsPath
        {
            get
            {
                // Built from the float vertex array on first use and kept until ClearCache drops
                // it; all callers share this one instance.
                if (graphicsPath == null)
                {
                    this.graphicsPath = new GraphicsPath();
                    this.graphicsPath.AddPolygon(ToPointF());
                }

                return graphicsPath;
            }
        }

        /// <summary>
        /// 凸多角形などの形を取得または設定します。
        /// </summary>
        [XmlAttribute("ConvexType")]
        public ConvexType ConvexType { get; set; }

        #endregion property

        #region member

        /// <summary>
        /// キャッシュされた図形
        /// </summary>
        private GraphicsPath graphicsPath;

        /// <summary>
        /// 指定したIndexのエッジを返します。
        /// 最大値は多角形の頂点の値+1を指定することで、終点から始点に向かうエッジになります。
        /// </summary>
        /// <param name="idx">エッジを返すIndex</param>
        /// <returns>idx番目のエッジ</returns>
        public override Line GetEdge(int idx)
        {
            if (EdgeCount < 1)
            {
                throw new InvalidOperationException("セグメントがありません。");
            }

            if ((idx < 0) || (idx >= EdgeCount))
            {
                throw new InvalidOperationException(string.Format("{0}番目のセグメントが存在しません。", idx));
            }

            // The last index closes the ring, so in a square V0..V3 edge 3 runs from V3 back to
            // V0. The Line holds copies of the coordinates, so editing it does not move the
            // polygon.
            var isN1toP0 = idx == EdgeCount - 1;
            var p1 = this[idx];
            var p2 = isN1toP0 ? this[0] : this[idx + 1];

            return new Line(p1, p2);
        }

        /// <summary>
        /// 多角形が時計回りで無ければ、多角形の点番号を逆順(時計回り)に入れ替えます。
        /// </summary>
        public void SetClockwise(bool value)
        {
            // The XOR is true only when the current winding differs from the requested one, so
            // asking for the current orientation does nothing.
            if (IsClockwise ^ value)
            {
                ReverseVertex();
            }
        }

        /// <summary>
        /// 多角形の点番号を逆順(時計回り)に入れ替えます。なんの処理もしていないので、凸の部分と凹の部分が入れ替えがうまくいくとは限りません。
        /// </summary>
        public void ReverseVertex()
        {
            // OnVertexChanged is called after the reversal so that the cached edges, bound and
            // path are discarded and VertexChanged is raised.
            this.Vertexes.Reverse();
            OnVertexChanged();
        }

        /// <summary>
        /// クローンを作成します。
        /// </summary>
        /// <returns>クローン</returns>
        public override object Clone()
        {
            // Polyline.Clone uses MemberwiseClone, so the result is already a Polygon with
            // AreaUserEdited, InputedAreaM2 and ConvexType copied. Its virtual ClearCache call
            // also drops the copied path and containment caches.
            return (Polygon)base.Clone();
        }

        /// <summary>
        /// エッジを描くために頂点もつなげたリストを返します。
        /// </summary>
        /// <returns>頂点つなげたリスト</returns>
        public override List<PointD> GetAllEdgeVertexex()
        {
            // Appends the first vertex again so that drawing the list closes the outline. The
            // points are the polygon's own objects, and at least one vertex is needed.
            var vx = new List<PointD>(Vertexes);
            vx.Add(Vertexes[0]);
            return vx;
        }

        /// <summary>
        /// 四角形の面積を計算します。
        /// </summary>
        /// <param name="digits">平米に変換するときに小数点以下切り下げを行う桁数</param>
        /// <returns>平米単位の面積</returns>
        public virtual double CalcAreaM2(int digits = 6)
        {
            // CalcArea yields square millimetres, and dividing by 1e6 gives square metres, so a
            // 1000 by 1000 square gives 1. The sign from CalcArea is kept.
            return CalcArea(digits) / 1e6;
        }

        /// <summary>
        /// 四角形の面積を計算します。
        /// </summary>
        /// <param name="digits">小数点以下切り下げを行う桁数</param>
        /// <returns>ミリ㎡単位の面積</returns>
        public virtual double CalcArea(int digits = 6)
        {
            if (VertexCount < 3)
            {
                return 0; // 面積なし
            }

            var area = 0D;

            // Starting with last at the final vertex makes the first step cover the closing edge,
            // so every edge is summed once. Each term is the negated cross product, so the sum is
            // negative for vertices ordered counter-clockwise in x-right, y-up axes.
            var last = this[VertexCount - 1];
            for (int i = 0; i < VertexCount; ++i)
            {
                PointD current = this[i];
                area += last.Y * current.X - last.X * current.Y;
                last = current;
            }

            // Halving gives the signed area; (0,0),(1,0),(1,1),(0,1) sums to -2 and gives -1.
            area /= 2;

            // 桁数のゴミを切りすてる
            area = Util.ExcludeFraction(area, digits);

            return area;
        }
        #endregion member

        #region private member
        /// <summary>
        /// 点が含まれるかどうかのキャッシュ辞書(オンラインを含むパターン)
        /// </summary>
        Dictionary<double, Dictionary<double, bool>> withOnlinePointContainedCache;

        /// <summary>
        /// 点が含まれるかどうかのキャッシュ辞書(オンラインを含まないパターン)
        /// </summary>
        Dictionary<double, Dictionary<double, bool>> withoutOnlinePointContainedCache;

        /// <summary>
        /// 点が含まれるかどうかのキャッシュ辞書を返す(オンラインの面の上に点がある場合を含まないと、どこからか線を引っ張ってきて、奇数回交差する位置になって内部になった場合に、面の上だけど、外部判定になってしまう。)
        /// </summary>
        /// <param name="online">true:オンラインを含む false:オンラインを除外する</param>
        public Dictionary<double, Dictionary<double, bool>> GetPointContainedDict(bool online)
        {
            // Each flag has its own dictionary, created on first request. ClearCache sets both
            // back to null, so anything stored in them lasts only until the next change passes
            // through OnVertexChanged.
            if (online)
            {
                if (withOnlinePointContainedCache == null)
                {
                    withOnlinePointContainedCache = new Dictionary<double, Dictionary<double, bool>>();
                }

                return withOnlinePointContainedCache;
            }
            else
            {
                if (withoutOnlinePointContainedCache == null)
                {
                    withoutOnlinePointContainedCache = new Dictionary<double, Dictionary<double, bool>>();
                }

                return withoutOnlinePointContainedCache;
            }
        }

        /// <summary>
        /// 図形に変更が加えられた時に、キャッシュをクリアします。
        /// </summary>
        protected override void ClearCache()
        {
            // Clears the polygon-only caches and then the base ones, so one call resets every
            // cached value.
            graphicsPath = null;
            withOnlinePointContainedCache = null;
            withoutOnlinePointContainedCache = null;
            base.ClearCache();
        }
        #endregion
    }
}
