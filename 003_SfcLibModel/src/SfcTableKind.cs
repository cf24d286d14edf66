namespace SfcLib.Model
{
    /// <summary>
    /// テーブル名
    /// </summary>
    public enum SfcTableKind
    {
        /// <summary>
        /// レイヤテーブル
        /// </summary>
        Layer = 1,

        /// <summary>
        /// 定義色テーブル
        /// </summary>
        PreDefineColor = 2,

        /// <summary>
        /// ユーザ定義色テーブル
        /// </summary>
        UserDefineColor = 3,

        /// <summary>
        /// 定義線タイプテーブル
        /// </summary>
        PreDefineLineType = 4,

        /// <summary>
        /// ユーザ定義線タイプテーブル
        /// </summary>
        UserDefineLineType = 5,

        /// <summary>
        /// 線幅テーブル
        /// </summary>
        LineWidth = 6,

        /// <summary>
        /// 文字列フォントテーブル
        /// </summary>
        TextFont = 7
    }
}
