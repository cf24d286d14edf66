namespace Melmevan.Draw2d
{
    /// <summary>
    /// タグ情報付きポイント
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TagPointD<T> : PointD
    {
        /// <summary>
        /// タグ情報
        /// </summary>
        public T Tag { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TagPointD()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="tag"></param>
        public TagPointD(double x, double y, T tag) : base(x, y)
        {
            Tag = tag;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p"></param>
        /// <param name="tag"></param>
        public TagPointD(PointD p, T tag) : base(p)
        {
            Tag = tag;
        }

    }
}
