namespace Melmevan
{
    /// <summary>
    /// 処理メッセージの種類
    /// </summary>
    public enum ProcessMsgKind
    {
        Info,
        Error
    }
}
