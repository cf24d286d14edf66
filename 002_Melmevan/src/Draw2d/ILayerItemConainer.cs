namespace Melmevan.Draw2d
{
    /// <summary>
    /// 图层项的容器.
    /// </summary>
    public interface ILayerItemConainer
    {
        /// <summary>
        /// 添加.
        /// </summary>
        void Add(ILayerItem item);

        /// <summary>
        /// 删除.
        /// </summary>
        void Remove(ILayerItem item);
    }
}
