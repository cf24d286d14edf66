/*
 * Represents a mutable 2D point with double coordinates that raises Changed whenever X or Y takes
 * a different value; Line subscribes to this event to invalidate its cache. Equality, ordering and
 * hashing all derive from the two coordinates, with X compared first and Y breaking ties.
 * Conversion helpers produce GDI+ PointF values and DXF points. Transform, TransformUndoable and
 * Scale move the point in place.
 */
namespace Melmevan.Draw2d
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text;
    using System.Xml.Serialization;
    using DXFLib;
    using Melmevan.Undo;

    /// <summary>
    /// ２次元の点を表すクラスです。
    /// </summary>
    [Serializable]
    public class PointD : IComparable<PointD>, ICloneable, Draw2d.ITransformable
    {
        #region property

        /// <summary>
        /// X座標を取得または設定します。
        /// </summary>
        [XmlAttribute("X")]
        public double X
        {
            get
            {
                return x;
            }

            // The equality test makes repeated writes of the same value silent, so Changed fires
            // only on a real change. NaN never equals itself, so writing NaN over NaN still fires.
            set
            {
                if (x == value)
                {
                    return;
                }

                this.x = value;
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Y座標を取得または設定します。
        /// </summary>
        [XmlAttribute("Y")]
        public double Y
        {
            get
            {
                return y;
            }

            // Same rule as the X setter.
            set
            {
                if (y == value)
                {
                    return;
                }

                this.y = value;
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 座標からのラジアン(x軸からの回転角)を取得します。
        /// </summary>
        [XmlIgnore, NotMememto]
        public double Radiam
        {
            get
            {
                // Math.Atan2(Y, X) gives the angle from the positive X axis in the range -π to π.
                // For example, (0,1) gives about 1.5708 and (0,0) gives 0.
                return (float)Math.Atan2(Y, X);
            }
        }

        /// <summary>
        /// 座標からの角度(x軸からの回転角)を取得します。
        /// </summary>
        [XmlIgnore, NotMememto]
        public double Degree
        {
            get
            {
                // Converts Radiam to degrees, so (1,1) gives about 45 and (-1,0) about 180.
                return this.Radiam * 180.0 / Math.PI;
            }
        }

        /// <summary>
        /// 座標からの直線距離を取得します。
        /// </summary>
        [XmlIgnore, NotMememto]
        public double Length
        {
            get
            {
                // Distance from the origin; (3,4) gives 5.
                return Math.Sqrt((X * X) + (Y * Y));
            }
        }

        #endregion

        #region member

        /// <summary>
        /// X座標
        /// </summary>
        private double x;

        /// <summary>
        /// Y座標
        /// </summary>
        private double y;

        /// <summary>
        /// XもしくはYが変更されたときに呼び出されます。
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Names of the X and Y properties as strings, passed to PropertiesMememto by
        /// TransformUndoable.
        /// </summary>
        private static readonly List<string> UndoPropNames = new List<string>() { "X", "Y" };

        /// <summary>
        /// 2つの点の座標を加算します。
        /// </summary>
        /// <param name="p1">被加算点</param>
        /// <param name="p2">加算点</param>
        /// <returns>2つの点を加算した点</returns>
        public static PointD operator +(PointD p1, PointD p2)
        {
            // Returns a new point with no subscribers and leaves both operands unchanged.
            return new PointD(p1.X + p2.X, p1.Y + p2.Y);
        }

        /// <summary>
        /// 2つの点の座標を減算します。
        /// </summary>
        /// <param name="p1">被減算点</param>
        /// <param name="p2">減算点</param>
        /// <returns>2つの点を減算した点</returns>
        public static PointD operator -(PointD p1, PointD p2)
        {
            // Line uses this for its direction vectors; (4,5) - (1,1) gives (3,4).
            return new PointD(p1.X - p2.X, p1.Y - p2.Y);
        }

        /// <summary>
        /// 目標の頂点とX,Yが同じかどうかを比較します。
        /// </summary>
        /// <param name="other">比較する頂点</param>
        /// <returns>X,Yともに同じである場合は０、それ以外は０以下または０以上</returns>
        public int CompareTo(PointD other)
        {
            // A null other ranks below every point. Otherwise points are ordered by X, with Y
            // breaking ties, so (1,9) sorts before (2,0) and (1,2) before (1,3). Equals and
            // Line.GetOtherSide treat 0 as both coordinates matching, and double.CompareTo counts
            // two NaNs as equal.
            if (other == null)
            {
                return 1;
            }

            var result = this.X.CompareTo(other.X);
            if (result != 0)
            {
                return result;
            }

            result = this.Y.CompareTo(other.Y);
            return result;
        }

        /// <summary>
        /// 座標を設定します。
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public void Set(double x, double y)
        {
            // Each assignment goes through its setter, so moving both coordinates raises Changed
            // twice. A handler run after the first event sees the new X with the old Y.
            X = x;
            Y = y;
        }

        /// <summary>
        /// 座標を設定します。
        /// </summary>
        /// <param name="p">設定する座標の値</param>
        public void Set(PointD p)
        {
            X = p.X;
            Y = p.Y;
        }

        /// <summary>
        /// 座標を設定します。
        /// </summary>
        /// <param name="p">設定する座標の値</param>
        public void Set(PointF p)
        {
            X = p.X;
            Y = p.Y;
        }

        /// <summary>
        /// 座標を加算します。
        /// </summary>
        /// <param name="p">加算する座標の値</param>
        public void Add(PointD p)
        {
            // Like Set, this raises Changed once per coordinate that changes, so adding (0,0)
            // raises nothing.
            X += p.X;
            Y += p.Y;
        }

        /// <summary>
        /// System.Drawing.PointFにコンバートします。
        /// </summary>
        /// <returns>変換後のSystem.Drawing.PointF</returns>
        public PointF ToPointF()
        {
            // Narrows to float, so values needing more than about seven significant digits are
            // rounded.
            return new PointF((float)X, (float)Y);
        }

        /// <summary>
        /// DXFの３次元ポイントにコンバートします。
        /// </summary>
        /// <returns>変換後の３次元ポイント</returns>
        public DxfPoint3D ToDxfPoint3D()
        {
            return new DxfPoint3D(x, y);
        }

        /// <summary>
        /// DXFの２次元ポイントにコンバートします。
        /// </summary>
        /// <returns>変換後の２次元ポイント</returns>
        public DxfPoint2D ToDxfPoint2D()
        {
            return new DxfPoint2D(x, y);
        }

        /// <summary>
        /// 頂点をX座標で比較するコンパレータを提供します。
        /// </summary>
        public class XAscSorter : IComparer<PointD>
        {
            /// <summary>
            /// ２つの頂点の座標値を比較します。
            /// </summary>
            /// <param name="p1">比較する最初の頂点</param>
            /// <param name="p2">比較する２番目の頂点</param>
            /// <returns>最初の頂点が２番目の値より小さい場合は-１、同じ場合は０、大きい場合は１</returns>
            public int Compare(PointD p1, PointD p2)
            {
                // Compares X only, so points with equal X count as equal whatever their Y.
                return p1.X.CompareTo(p2.X);
            }
        }

        /// <summary>
        /// 頂点をY座標で比較するコンパレータを提供します。
        /// </summary>
        public class YAscSorter : IComparer<PointD>
        {
            /// <summary>
            /// ２つの頂点の座標値を比較します。
            /// </summary>
            /// <param name="p1">比較する最初の頂点</param>
            /// <param name="p2">比較する２番目の頂点</param>
            /// <returns>最初の頂点が２番目の値より小さい場合は-１、同じ場合は０、大きい場合は１</returns>
            public int Compare(PointD p1, PointD p2)
            {
                return p1.Y.CompareTo(p2.Y);
            }
        }

        #endregion member

        #region override

        /// <summary>
        /// 新しいインスタンスを初期化します。（X,Y座標にともに0が設定されます）
        /// </summary>
        public PointD()
        {
        }

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public PointD(double x, double y)
        {
            // Goes through the setters, but no handler can be attached yet, so nothing is raised.
            Set(x, y);
        }

        /// <summary>
        /// 指定された頂点座標で新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="p">座標</param>
        public PointD(PointD p)
        {
            // Copies only the coordinates; subscribers of p are not carried over.
            Set(p);
        }

        /// <summary>
        /// 文字列化します。
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            return string.Format("({0},{1})", X, Y);
        }

        /// <summary>
        /// 文字列化します。
        /// </summary>
        /// <param name="decimalPlaces">座標の小数点以下の桁数</param>
        /// <returns>文字列表現</returns>
        public virtual string ToString(int decimalPlaces)
        {
            StringBuilder rlt = new StringBuilder("(");
            // Unlike ToString(), this separates the values with a comma and a space and formats
            // each through Util.Format with the given number of decimal places.
            rlt.Append(Util.Format(X, decimalPlaces, false)).Append(", ").Append(Util.Format(Y, decimalPlaces, false)).Append(")");
            return rlt.ToString();
        }

        /// <summary>
        /// 対象オブジェクトと自身の座標とが同一かどうかを判定します。
        /// </summary>
        /// <param name="obj">対象オブジェクト</param>
        /// <returns>同一の場合はtrue</returns>
        public override bool Equals(object obj)
        {
            // The as cast turns a non-PointD argument into null, which CompareTo answers with 1,
            // so such arguments are unequal.
            return CompareTo(obj as PointD) == 0;
        }

        /// <summary>
        /// ハッシュコードを取得します。
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // XOR of the coordinate hashes, so (1,2) and (2,1) collide. The hash follows X and Y,
            // so a point used as a key in a hash-based collection must not be moved while stored.
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        /// <summary>
        /// クローンを作成します。
        /// </summary>
        /// <returns>クローン</returns>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// 座標の値を変更する行列で座標を変換します。
        /// </summary>
        /// <param name="matrix">座標の値を変更する行列</param>
        public virtual void Transform(Matrix matrix)
        {
            GeomCalc.Transform(matrix, this);
        }

        /// <summary>
        /// 変更内容を取り消し可能な形式で座標の値を変更する行列で座標を変換します。
        /// </summary>
        /// <param name="matrix">座標の値を変更する行列</param>
        public virtual IMememto TransformUndoable(Matrix matrix)
        {
            // The memento is created before Transform runs, while X and Y still hold their old
            // values.
            var ret = new PropertiesMememto(this, UndoPropNames);
            Transform(matrix);
            return ret;
        }

        /// <summary>
        /// スケールを変更します。
        /// </summary>
        /// <param name="scale">スケール</param>
        public virtual void Scale(double scale)
        {
            // Multiplies both coordinates in place. A scale of 1 leaves the values equal and
            // raises no Changed, and a scale of 0 moves the point to the origin.
            X *= scale;
            Y *= scale;
        }

        #endregion override
    }
}
