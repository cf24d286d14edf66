namespace Melmevan
{
    /// <summary>
    /// 丸め方
    /// </summary>
    public enum RoundKind
    {
        None,
        Round,
        RoundUp,
        RoundDown
    }
}
