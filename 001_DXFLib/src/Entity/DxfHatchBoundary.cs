namespace DXFLib.Entity
{
    /// <summary>
    /// ハッチ境界線抽象クラス
    /// </summary>
    public abstract class DxfHatchBoundary
    {
        /// <summary>
        /// エッジタイプの名前
        /// </summary>
        public enum EdgeTypeType
        {
            /// <summary>
            /// 線分
            /// </summary>
            Line = 1,
            /// <summary>
            /// 円弧
            /// </summary>
            Arc = 2,
            /// <summary>
            /// 楕円
            /// </summary>
            Elipse = 3,
            /// <summary>
            /// スプライン
            /// </summary>
            Spline = 4
        }

        /// <summary>
        /// 境界パスタイプのフラグ
        /// </summary>
        public enum PathTypeFlagType
        {
            /// <summary>
            /// デフォルトの設定
            /// - (for external boundary).
            /// </summary>
            Default = 0,
            /// <summary>
            /// 外側の境界のフラグ
            /// - (Derived, Textbox and Outermost are not set).
            /// </summary>
            Outer = 1,
            /// <summary>
            /// Polyline
            /// </summary>
            Polyline = 2,
            /// <summary>
            /// アソシエイト的に使われたらこれが付く
            /// </summary>
            Derivation = 4,
            /// <summary>
            /// パスが文字の外枠みたいに使われた場合のフラグ
            /// </summary>
            TextBox = 8,
            /// <summary>
            /// ハッチ表示法が外から見たやつ用のフラグ
            /// </summary>
            Outest = 16
        }
        /// <summary>
        /// 境界線パスタイプ
        /// </summary>
        public virtual PathTypeFlagType PathTypeFlag { get; set; }

        /// <summary>
        /// DXFファイルへ書き込むメソッド
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        public abstract void Write(DxfWriter writer);
    }
}
