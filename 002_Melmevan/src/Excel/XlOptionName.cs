namespace Melmevan.Excel {
    /// <summary>
    /// 出力設定の設定項目のキーに使用する文字定数
    /// </summary>
    public class XlOptionName {
        /// <summary>
        /// Header text of the options sheet column that holds item names; the item value is read
        /// from the column to its right.
        /// </summary>
        public const string OptionItemName = "設定項目";

        #region 共通出力設定キー

        /// <summary>
        /// オプション共通設定 ※サブキー
        /// </summary>
        public const string CommonOption = "共通設定";

        /// <summary>
        /// ワークブック出力プロパティ - タイトル
        /// </summary>
        public const string WbPropTitle = "タイトル" ;

        /// <summary>
        /// ワークブック出力プロパティ - サブタイトル
        /// </summary>
        public const string WbPropSubtitle = "サブタイトル" ;

        /// <summary>
        /// ワークブック出力プロパティ - 作成者
        /// </summary>
        public const string WbPropAuthor = "作成者" ;

        /// <summary>
        /// ワークブック出力プロパティ - 更新者
        /// </summary>
        public const string WbPropModifier = "更新者";

        /// <summary>
        /// ワークブック出力プロパティ - 管理者
        /// </summary>
        public const string WbPropManager = "管理者" ;

        /// <summary>
        /// ワークブック出力プロパティ - 会社名
        /// </summary>
        public const string WbPropCompany = "会社名" ;

        /// <summary>
        /// ワークブック出力プロパティ - 分類
        /// </summary>
        public const string WbPropCatogary = "分類" ;

        /// <summary>
        /// ワークブック出力プロパティ - キーワード
        /// </summary>
        public const string WbPropKeyword = "キーワード";

        /// <summary>
        /// ワークブック出力プロパティ - コメント
        /// </summary>
        public const string WbPropComments = "コメント";

        /// <summary>
        /// シート設定キー ※サブキー
        /// </summary>
        public const string SheetOpt = "シート設定";

        /// <summary>
        /// シート出力設定(既定) ※サブキー
        /// </summary>
        public const string SheetOptOutputOpt = "出力(既定)";

        /// <summary>
        /// 用紙サイズ
        /// </summary>
        public const string SheetOptPaperSize = "用紙サイズ";

        /// <summary>
        /// 対象の出力先シートを特定
        /// </summary>
        public const string OutputSheet= "シート";

        /// <summary>
        /// 対象の出力範囲を特定
        /// </summary>
        public const string OutputRange = "出力範囲";

        /// <summary>
        /// 出力範囲に対する改ページオプションを設定
        /// </summary>
        public const string PageBreak = "改ページ";

        /// <summary>
        /// 改ページに伴い挿入する行の行高(pt)
        /// </summary>
        public const string PageBreakPaddingRowHeight = "改ページ余白行高";

        /// <summary>
        /// 改ページされた次ページの上部に繰り返し出力する行
        /// </summary>
        public const string PageBreakTitleRow = "改ページタイトル行";


        /// <summary>
        /// ページ接続ブロック※ メインのブロックが複数ページにわたる際のみ出力される接続用ブロック
        /// </summary>
        public const string PageGlue = "PageGlue";

        /// <summary>
        /// ページ接続ブロックに出力する調整行の行番号(1～)
        /// </summary>
        public const string PageGlueAdjustRow = "調整行";

        /// <summary>
        /// ヘッダー行
        /// </summary>
        public const string TblHeader = "ヘッダー";

        /// <summary>
        /// データ行
        /// </summary>
        public const string TblDataRow = "データ行";

        /// <summary>
        /// Table-layout key that is compared as plain text, like every other key in this class.
        /// </summary>
        public const string TblOneDataOneTable = "一データ一表";

        /// <summary>
        /// データ行に対する条件付き背景色
        /// </summary>
        public const string TargetBgColor = "対象背景色";

        /// <summary>
        /// データ行に対する条件付き文字色
        /// </summary>
        public const string TargetTxtColor = "対象文字色";

        /// <summary>
        /// データ行に対する条件付き背景色
        /// </summary>
        public const string NotTargetBgColor = "非対象背景色";

        /// <summary>
        /// データ行に対する条件付き文字色
        /// </summary>
        public const string NotTargetTxtColor = "非対象文字色";

        #endregion

        #region 画像出力設定キー

        /// <summary>
        /// 画像埋め込み設定キー ※サブキー
        /// </summary>
        public const string Img = "Img";

        /// <summary>
        /// 画像埋め込み設定 ※サブキー - 余白
        /// </summary>
        public const string ImgItemPadding = "余白";

        /// <summary>
        /// 画像埋め込み設定 ※サブキー - 回転
        /// </summary>
        public const string ImgItemRotation = "回転";

        /// <summary>
        /// 画像埋め込み設定 ※サブキー - 枠幅
        /// </summary>
        public const string ImgItemBorderWidth = "枠幅";

        /// <summary>
        /// 画像埋め込み設定 ※サブキー - 枠色
        /// </summary>
        public const string ImgItemBorderColor = "枠色";

        /// <summary>
        /// 画像埋め込み設定 ※サブキー - サイズ
        /// </summary>
        public const string ImgItemSize = "サイズ";

        /// <summary>
        /// 画像埋め込み設定 ※サブキー - 最大サイズ
        /// </summary>
        public const string ImgItemMaxSize= "最大サイズ";

        /// <summary>
        /// Placement key for an embedded image; its values are the Near, Center and Far constants
        /// below.
        /// </summary>
        public const string ImgPlacement = "配置";

        public const string ImgPlacementNear = "Near";

        public const string ImgPlacementCenter = "Center";

        public const string ImgPlacementFar= "Far";

        #endregion



        /// <summary>
        /// Only constants live here, so the constructor is protected to block direct instances.
        /// </summary>
        protected XlOptionName() { }

    }
}
