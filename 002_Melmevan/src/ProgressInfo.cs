namespace Melmevan
{
    public class ProgressInfo
    {
        /// <summary>
        /// 最大値
        /// </summary>
        public int Maximum { get; set; }
        /// <summary>
        /// 最小値
        /// </summary>
        public int Minimum { get; set; }
        /// <summary>
        /// 値
        /// </summary>
        public int Value { get; set; }
        /// <summary>
        /// 処理内容（概要）
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 処理内容（詳細）
        /// </summary>
        public string Detail { get; set; }
        /// <summary>
        /// メッセージ（概要：詳細）
        /// </summary>
        public string Message
        {
            get
            {
                // When both are empty, Detail is returned as it is, so the result may be null.
                if (string.IsNullOrEmpty(Title)) { return Detail; }
                if (string.IsNullOrEmpty(Detail)) { return Title; }
                return Title + " : " + Detail;
            }
        }
        /// <summary>
        /// Value + 1 == Maximum になったら true
        /// </summary>
        public bool IsDone
        {
            get
            {
                // True one step before Value reaches Maximum: with Maximum 100 it is done at 99
                // but not at 100.
                return Maximum == Value + 1;
            }
        }

        /// <summary>
        /// フィールドをリセット
        /// </summary>
        public ProgressInfo()
        {
            Reset();
        }
        /// <summary>
        /// Minimum is left as it was.
        /// </summary>
        public virtual void Reset()
        {
            Value = 0;
            Maximum = 100;
            Title = "";
            Detail = "";
        }
    }
}
