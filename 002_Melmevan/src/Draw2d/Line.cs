/*
 * Represents a line segment whose two end points are mutable PointD objects. The P1 and P2 setters
 * subscribe to each point's Changed event, so a coordinate change made through X1..Y2, Inverse,
 * Scale or the point itself reaches OnChanged. OnChanged drops the lazily built CacheInfo and
 * raises the line's own Changed event. Length, Bound and Center are rebuilt on the first read
 * after a change. Nested comparers order lines by their extreme coordinates, and Polyline uses the
 * MinX and MinY comparers to sort its edges.
 */
namespace Melmevan.Draw2d
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;
    using Melmevan.Undo;

    /// <summary>
    /// ２次元の線分を表す線成分です。
    /// </summary>
    [Serializable]
    public class Line : ICloneable
    {
        #region constructor

        /// <summary>
        /// すべての成分がゼロで初期化します。
        /// </summary>
        public Line()
            : this(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// 始点の座標と終点の座標で線分を初期化します。
        /// </summary>
        /// <param name="p1">始点の座標</param>
        /// <param name="p2">終点の座標</param>
        public Line(PointD p1, PointD p2)
            : this(p1.X, p1.Y, p2.X, p2.Y)
        {
        }

        /// <summary>
        /// 始点の座標と終点の座標で線分を初期化します。
        /// </summary>
        /// <param name="p1">始点の座標</param>
        /// <param name="p2">終点の座標</param>
        public Line(PointF p1, PointF p2)
            : this((double)p1.X, p1.Y, p2.X, p2.Y)
        {
        }

        /// <summary>
        /// 始点の座標と終点の座標で線分を初期化します。
        /// </summary>
        /// <param name="x1">始点のX座標</param>
        /// <param name="y1">始点のY座標</param>
        /// <param name="x2">終点のX座標</param>
        /// <param name="y2">終点のY座標</param>
        public Line(double x1, double y1, double x2, double y2)
        {
            // Every constructor chains to this one, so the line builds its own PointD objects from
            // the coordinates and later edits to points passed in do not move it. Assigning
            // through P1 and P2 rather than the fields sets up the Changed subscriptions.
            P1 = new PointD(x1, y1);
            P2 = new PointD(x2, y2);
        }

        #endregion constructor

        #region property

        /// <summary>
        /// キャッシュを管理するオブジェクトを取得します。
        /// </summary>
        private CacheInfo Cache
        {
            // Builds the derived values on the first access after a change and keeps them until
            // OnChanged or a coordinate setter sets cache back to null. For (0,0)-(3,4) it stores
            // MinX 0, MaxX 3, MinY 0, MaxY 4, Bound (0,0,3,4), Length 5 and Center (1.5,2).
            get
            {
                if (cache == null)
                {
                    cache = new CacheInfo();

                    // The comparison is strict, so when X1 equals X2 the else branch runs and both
                    // limits get the same value, which needs no special case.
                    if (X1 > X2)
                    {
                        cache.MaxX = X1;
                        cache.MinX = X2;
                    }
                    else
                    {
                        cache.MaxX = X2;
                        cache.MinX = X1;
                    }

                    if (Y1 > Y2)
                    {
                        cache.MaxY = Y1;
                        cache.MinY = Y2;
                    }
                    else
                    {
                        cache.MaxY = Y2;
                        cache.MinY = Y1;
                    }

                    // Bound reads the MinX/MaxX/MinY/MaxY properties, which compute from the
                    // points directly rather than from the cache fields just set; both sources
                    // give the same numbers.
                    cache.Bound = new RectangleD(MinX, MinY, MaxX - MinX, MaxY - MinY);

                    var xd = X1 - X2;
                    var yd = Y1 - Y2;
                    cache.Length = Math.Sqrt((xd * xd) + (yd * yd));
                    cache.P1P2 = p2 - p1;
                    cache.P2P1 = p1 - p2;
                    cache.Center = new PointD((X1 + X2) / 2, (Y1 + Y2) / 2);
                }

                return cache;
            }
        }

        /// <summary>
        /// 始点を取得または設定します。
        /// </summary>
        [XmlElement("P1")]
        public PointD P1
        {
            get
            {
                return p1;
            }

            // Moves the Changed subscription from the old point to the new one, so edits made
            // directly on the assigned PointD still reach OnChanged. A null value leaves no
            // subscription. OnChanged runs even when the same point is assigned again, so the
            // cache is dropped and Changed is raised on every assignment.
            set
            {
                if (p1 != null)
                {
                    p1.Changed -= OnChanged;
                }

                this.p1 = value;

                if (p1 != null)
                {
                    p1.Changed += OnChanged;
                }

                OnChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 終点を取得または設定します。
        /// </summary>
        [XmlElement("P2")]
        public PointD P2
        {
            get
            {
                return p2;
            }

            // Mirrors the P1 setter for the end point.
            set
            {
                if (p2 != null)
                {
                    p2.Changed -= OnChanged;
                }

                this.p2 = value;
                if (p2 != null)
                {
                    p2.Changed += OnChanged;
                }

                OnChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 始点のX座標を取得または設定します。
        /// </summary>
        [XmlIgnore, NotMememto]
        public double X1
        {
            get
            {
                return P1.X;
            }

            // A real change reaches OnChanged through the point's Changed event, which clears the
            // cache and raises Changed. Writing the same value raises no event, and the reset
            // below then only forces a rebuild on the next read.
            set
            {
                P1.X = value;
                cache = null;
            }
        }

        /// <summary>
        /// 始点のY座標を取得または設定します。
        /// </summary>
        [XmlIgnore, NotMememto]
        public double Y1
        {
            get
            {
                return P1.Y;
            }

            set
            {
                P1.Y = value;
                cache = null;
            }
        }

        /// <summary>
        /// 終点のX座標を取得または設定します。
        /// </summary>
        [XmlIgnore, NotMememto]
        public double X2
        {
            get
            {
                return P2.X;
            }

            set
            {
                P2.X = value;
                cache = null;
            }
        }

        /// <summary>
        /// 終点のY座標を取得または設定します。
        /// </summary>
        [XmlIgnore, NotMememto]
        public double Y2
        {
            get
            {
                return P2.Y;
            }

            set
            {
                P2.Y = value;
                cache = null;
            }
        }

        /// <summary>
        /// 最大X座標を取得します。
        /// </summary> 
        public double MaxX
        {
            // Computed from the points on every read, not from CacheInfo. When p1.X <= p2.X it
            // returns p2.X, otherwise p1.X, so 3 and 1 give 3. double.CompareTo ranks NaN below
            // every number, so a NaN coordinate is never returned here while the other coordinate
            // is a number.
            get
            {
                if (p1.X.CompareTo(p2.X) <= 0)
                {
                    return p2.X;
                }

                return p1.X;
            }
        }

        /// <summary>
        /// 最小X座標を取得します。
        /// </summary>
        public double MinX
        {
            get
            {
                // Same selection with the test reversed. Equal values return p2.X, which is the
                // same number.
                if (p1.X.CompareTo(p2.X) >= 0)
                {
                    return p2.X;
                }

                return p1.X;
            }
        }

        /// <summary>
        /// 最大Y座標を取得します。
        /// </summary>
        public double MaxY
        {
            get
            {
                if (p1.Y.CompareTo(p2.Y) <= 0)
                {
                    return p2.Y;
                }

                return p1.Y;
            }
        }

        /// <summary>
        /// 最小Y座標を取得します。
        /// </summary>
        public double MinY
        {
            get
            {
                if (p1.Y.CompareTo(p2.Y) >= 0)
                {
                    return p2.Y;
                }

                return p1.Y;
            }
        }

        /// <summary>
        /// 始点から終点への方向ベクトルを取得します。
        /// </summary>
        public PointD P1P2
        {
            get
            {
                // A new vector is created on every read, so callers may change it without
                // affecting the line. For example, (1,1)-(4,5) gives (3,4).
                return new PointD(p2.X - p1.X, p2.Y - p1.Y);
            }
        }

        /// <summary>
        /// 終点から始点への方向ベクトルを取得します。
        /// </summary>
        public PointD P2P1
        {
            get
            {
                return new PointD(p1.X - p2.X, p1.Y - p2.Y);
            }
        }

        /// <summary>
        /// 線分の外周を囲む矩形を取得します。
        /// </summary>
        public RectangleD Bound
        {
            get
            {
                return Cache.Bound;
            }
        }

        /// <summary>
        /// 線分の長さを取得します。
        /// </summary>
        public double Length
        {
            get
            {
                return Cache.Length;
            }
        }

        /// <summary>
        /// 線分の重心（２点の中点）を取得します。
        /// </summary>
        public PointD Center
        {
            get
            {
                return Cache.Center;
            }
        }

        /// <summary>
        /// 反時計回りの垂直単位ベクトルを取得します。
        /// </summary>
        public PointD CounterClockwiseV
        {
            get
            {
                // Computes (-dy, dx) for the direction P1→P2, which is a +90 degree turn in
                // x-right, y-up axes, and divides by Length to make it unit length. For example,
                // (0,0)-(2,0) has length 2 and gives (0,1). A zero-length line divides 0 by 0, so
                // both components become NaN.
                var len = Length;
                return new PointD((Y1 - Y2) / len, (X2 - X1) / len);
            }
        }

        /// <summary>
        /// 時計回りの垂直単位ベクトルを取得します。
        /// </summary>
        public PointD ClockwiseV
        {
            get
            {
                // Negates the counter-clockwise normal, so (0,0)-(2,0) gives (0,-1). The vector
                // from CounterClockwiseV is a new object, so flipping it in place touches nothing
                // else.
                var p = CounterClockwiseV;
                p.X = -p.X;
                p.Y = -p.Y;
                return p;
            }
        }

        #endregion property

        #region member

        /// <summary>
        /// 本インスタンスのプロパティが変更された場合にコールされます。
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Holds the names of this class's own coordinate properties as strings for
        /// PropertiesMememto. Because they are strings, the compiler does not check them when
        /// X1..Y2 are renamed.
        /// </summary>
        private static readonly List<string> UndoPropNames = new List<string>() { "X1", "Y1", "X2", "Y2" };

        /// <summary>
        /// このインスタンスを反転します。
        /// </summary>
        public virtual void Inverse()
        {
            // The start coordinates are saved before X1 and Y1 are overwritten. Each of the four
            // setters may raise Changed, so subscribers can see up to four notifications and
            // intermediate states in which both ends are equal.
            var tmpx = X1;
            var tmpy = Y1;

            this.X1 = X2;
            this.Y1 = Y2;

            this.X2 = tmpx;
            this.Y2 = tmpy;
        }

        /// <summary>
        /// Orders lines by their smaller X through the shared Instance, and Polyline.XSortedEdges
        /// sorts with it. MinX is recomputed from the points on each comparison.
        /// </summary>
        public class MinXSorter : System.Collections.Generic.IComparer<Line>
        {
            public static MinXSorter Instance = new MinXSorter();

            public int Compare(Line l1, Line l2)
            {
                return l1.MinX.CompareTo(l2.MinX);
            }
        }

        /// <summary>
        /// Same as MinXSorter on the Y axis; Polyline.YSortedEdges sorts with it.
        /// </summary>
        public class MinYSorter : System.Collections.Generic.IComparer<Line>
        {
            public static MinYSorter Instance = new MinYSorter();

            public int Compare(Line l1, Line l2)
            {
                return l1.MinY.CompareTo(l2.MinY);
            }
        }

        public class MaxXSorter : System.Collections.Generic.IComparer<Line>
        {
            public static MaxXSorter Instance = new MaxXSorter();

            public int Compare(Line l1, Line l2)
            {
                return l1.MaxX.CompareTo(l2.MaxX);
            }
        }

        public class MaxYSorter : System.Collections.Generic.IComparer<Line>
        {
            public static MaxYSorter Instance = new MaxYSorter();

            public int Compare(Line l1, Line l2)
            {
                return l1.MaxY.CompareTo(l2.MaxY);
            }
        }

        #endregion member

        #region override

        /// <summary>
        /// 文字列化します。
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            return string.Format("Line:({0},{1}) - ({2},{3})", P1.X, P1.Y, P2.X, P2.Y);
        }

        /// <summary>
        /// クローンを作成します。
        /// </summary>
        /// <returns>クローン</returns>
        public virtual object Clone()
        {
            // The Line(PointD, PointD) constructor copies the coordinates into new PointD objects,
            // so the clone shares no points with the original. The initializer leaves it with no
            // subscribers and no cache.
            return new Line(P1, P2) { cache = null, Changed = null };
        }

        /// <summary>
        /// 座標の値を変更する行列で座標を変換します。
        /// </summary>
        /// <param name="matrix">座標の値を変更する行列</param>
        public virtual void Transform(Matrix matrix)
        {
            // GeomCalc.Transform rewrites this line's coordinates. OnChanged is then called with
            // null EventArgs, so Changed handlers receive a null e.
            GeomCalc.Transform(matrix, this);
            OnChanged(this, null);
        }

        /// <summary>
        /// 変更内容を取り消し可能な形式で座標の値を変更する行列で座標を変換します。
        /// </summary>
        /// <param name="matrix">座標の値を変更する行列</param>
        public virtual IMememto TransformUndoable(Matrix matrix)
        {
            // The memento is created before Transform runs, while the coordinates still hold their
            // old values. Transform already calls OnChanged, so the call after it raises Changed a
            // second time.
            var ret = new PropertiesMememto(this, UndoPropNames);
            Transform(matrix);
            OnChanged(this, null);
            return ret;
        }

        /// <summary>
        /// スケールを変更します。
        /// </summary>
        /// <param name="scale">スケール</param>
        public virtual void Scale(double scale)
        {
            // Each point's Scale goes through its X and Y setters and reaches OnChanged for every
            // coordinate that changes. The final call raises Changed once more, even for a scale
            // of 1.
            P1.Scale(scale);
            P2.Scale(scale);
            OnChanged(this, null);
        }

        /// <summary>
        /// 本インスタンスのプロパティが変更された時に、<see cref="Changed"/>イベントを呼び出します。
        /// </summary>
        /// <param name="sender">本インスタンスのプロパティが変更されたオブジェクト</param>
        /// <param name="e">変更時引数</param>
        protected virtual void OnChanged(object sender, EventArgs e)
        {
            // Clearing the cache first means Changed handlers that read Length, Bound or Center
            // get values rebuilt from the new coordinates. The sender passed on is this line, even
            // when the change came from one of its points.
            cache = null;
            if (Changed != null)
            {
                Changed(this, e);
            }
        }

        #endregion override

        #region private member

        /// <summary>
        /// 始点
        /// </summary>
        private PointD p1;

        /// <summary>
        /// 終点
        /// </summary>
        private PointD p2;

        /// <summary>
        /// 計算結果のキャッシュ
        /// </summary>
        private CacheInfo cache;

        /// <summary>
        /// 図形のキャッシュ機能を提供します。
        /// </summary>
        protected class CacheInfo
        {
            #region constructor

            /// <summary>
            /// 新しいインスタンスを初期化します。
            /// </summary>
            public CacheInfo()
            {
            }

            #endregion constructor

            #region property

            /// <summary>
            /// 最大X座標を取得または設定します。
            /// </summary>
            public double MaxX { get; set; }

            /// <summary>
            /// 最小X座標を取得または設定します。
            /// </summary>
            public double MinX { get; set; }

            /// <summary>
            /// 最大Y座標を取得または設定します。
            /// </summary>
            public double MaxY { get; set; }

            /// <summary>
            /// 最小Y座標を取得または設定します。
            /// </summary>
            public double MinY { get; set; }

            /// <summary>
            /// 線分長さを取得または設定します。
            /// </summary>
            public double Length { get; set; }

            /// <summary>
            /// 線分の外周を包む矩形を取得または設定します。
            /// </summary>
            public RectangleD Bound { get; set; }

            /// <summary>
            /// P2-P1を取得または設定します。
            /// </summary>
            public PointD P1P2 { get; set; }

            /// <summary>
            /// P1-P2を取得または設定します。
            /// </summary>
            public PointD P2P1 { get; set; }

            /// <summary>
            /// 重心を取得または設定します。
            /// </summary>
            public PointD Center { get; set; }

            #endregion property
        }

        #endregion private member

        /// <summary>
        /// 結線点の反対側のＰ１もしくはＰ２を返す。
        /// </summary>
        /// <param name="cnnP">結線点</param>
        /// <returns>反対側のＰ１もしくはＰ２</returns>
        public PointD GetOtherSide(PointD cnnP)
        {
            // Returns P2 only when cnnP has the same coordinates as P1 under PointD.CompareTo; any
            // other point, including one matching neither end, yields P1. For (0,0)-(5,0), passing
            // (0,0) returns (5,0) and passing (5,0) returns (0,0). The result is the line's own
            // point, not a copy.
            if (cnnP.CompareTo(P1) != 0)
            {
                return P1;
            }

            return P2;
        }
    }
}
