namespace Melmevan
{
    /// <summary>
    /// 名前を持つオブジェクト
    /// </summary>
    public interface INameObject
    {
        string Name { get; }
    }
}
