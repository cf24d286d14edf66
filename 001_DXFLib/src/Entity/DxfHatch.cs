using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace DXFLib.Entity
{
    /// <summary>
    /// ハッチ
    /// HATCHエンティティは、１つ以上の閉じたループによって定義される領域を示す。
    /// </summary>
    public abstract class DxfHatch : DxfEntity
    {
        /// <summary>
        /// 色の塗りつぶしのタイプ
        /// </summary>
        public enum ColorHatchTypeType
        {
            /// <summary>
            /// 単色塗りつぶし
            /// </summary>
            Fill = 0,
            /// <summary>
            /// 2色のグラデーション
            /// </summary>
            Gradation = 1
        }

        /// <summary>
        /// ハッチのパターンスタイル
        /// </summary>
        public enum HatchStyleType
        {
            /// <summary>
            /// 内側のみ
            /// - outer-most のみハッチング中
            /// </summary>
            OnlyInner = 0,
            /// <summary>
            /// 外側のみ
            /// - 最初のものだけハッチング中
            /// </summary>
            OuterArea = 1,
            /// <summary>
            /// 内外ともに
            /// - 交互にハッチング中
            /// </summary>
            All = 2
        }
        /// <summary>
        /// ハッチ塗りのフラグ
        /// </summary>
        public enum FillFlagType
        {
            /// <summary>
            /// パターンによるソリッドフィル 
            /// </summary>
            ByPattern = 0,
            /// <summary>
            /// カラーによるソリッドフィル
            /// </summary>
            ByColor = 1,
        };
        /// <summary>
        /// ハッチパターンタイプ
        /// </summary>
        public enum HatchPatternTypeType
        {
            /// <summary>
            /// ユーザーが定義したパターン
            /// </summary>
            User = 0,
            /// <summary>
            /// CADが標準意パターン
            /// </summary>
            PreDefined = 1,
            /// <summary>
            /// ユーザーが独自に定義したパターン
            /// </summary>
            Custom = 2
        }

        /// <summary>
        /// ハッチの境界設定の調整タイプ
        /// </summary>
        public enum AutoAdjustType
        {
            /// <summary>
            /// 自動
            /// </summary>
            Auto = 0,
            /// <summary>
            /// ユーザー調整
            /// </summary>
            Manual = 1
        }
        /// <summary>
        /// ダブルハッチのフラグ
        /// </summary>
        public enum DoubleHatchType
        {
            /// <summary>
            /// 単一ハッチ
            /// </summary>
            No = 0,
            /// <summary>
            /// ダブル交差ハッチ
            /// </summary>
            Yes = 1
        }

        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public override string SubClsName { get { return "AcDbHatch"; } }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public override string CodeName { get { return "HATCH"; } }

        /// <summary>
        /// ハッチ名
        /// </summary>
        public abstract string HatchName { get; set; }
        /// <summary>
        /// ハッチ位置
        /// </summary>
        public DxfPoint3D HeightPos { get; set; } = new DxfPoint3D();
        /// <summary>
        /// 拡張方向
        /// </summary>
        public DxfPoint3D ExtrudedDirection { get; set; } = new DxfPoint3D(0, 0, 1);
        /// <summary>
        /// ハッチ塗りブラシスタイル
        /// - ディスプレイリストの付随情報
        /// </summary>
        public abstract FillFlagType FillFlag { get; }
        /// <summary>
        /// ハッチの境界設定のオートフィット
        /// </summary>
        public AutoAdjustType AutoAdjust { get; set; }
        /// <summary>
        /// 境界数
        /// </summary>
        public int BoundaryCount { get { return Boundaries.Count; } }
        /// <summary>
        /// 境界線配列
        /// </summary>
        public List<DxfHatchBoundary> Boundaries { get; set; } = new List<DxfHatchBoundary>();
        /// <summary>
        /// ハッチのパターンスタイル
        /// </summary>
        public HatchStyleType HatchStyle { get; set; }
        /// <summary>
        /// ハッチパターンタイプ
        /// </summary>
        public HatchPatternTypeType HatchPatternType { get; set; }
        /// <summary>
        /// シード数
        /// </summary>
        public int SeedCount { get { return Seeds.Count; } }
        /// <summary>
        /// シード配列
        /// </summary>
        public List<DxfPoint2D> Seeds { get; set; } = new List<DxfPoint2D>();
        /// <summary>
        /// ハッチの透明度
        /// </summary>
        public double Transparancy { get; set; }
    }
}
