namespace Melmevan
{
    /// <summary>
    /// ログの種類（LogTypeXxx リソースがそれぞれの表示名）
    /// </summary>
    public enum LogType
    {
        Debug,
        Info,
        Warnning,
        Error
    }
}
