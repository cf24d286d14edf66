namespace Melmevan.Draw2d
{
    /// <summary>
    /// 凸多角形かどうか
    /// </summary>
    public enum ConvexType
    {
        /// <summary>凸多角形ではない</summary>
        No,
        /// <summary>凸多角形</summary>
        Yes,
    }
}
