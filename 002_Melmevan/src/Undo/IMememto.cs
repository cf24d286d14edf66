using Melmevan.Events;
using System;

namespace Melmevan.Undo
{
    /// <summary>
    /// アンドゥ／リドゥの一手
    /// </summary>
    public interface IMememto
    {
        string Name { get; set; }

        event EventHandler<TagEventArgs<IMememto>> Restored;

        /// <summary>
        /// 状態を戻し、逆の操作を行う<see cref="IMememto"/>を返す
        /// </summary>
        IMememto Restore();
    }
}
