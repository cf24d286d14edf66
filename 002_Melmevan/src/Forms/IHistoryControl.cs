using System;
using Melmevan.Events;

namespace Melmevan.Forms
{
    /// <summary>
    /// 入力履歴を持つコントロール
    /// </summary>
    public interface IHistoryControl
    {
        /// <summary>履歴を保存するキー</summary>
        string RestoreKey { get; set; }

        /// <summary>履歴の読込中かどうか</summary>
        bool LoadingHistory { get; set; }

        /// <summary>履歴が更新された時に発生するイベント</summary>
        event EventHandler<TagEventArgs<IHistoryControl>> HistoryUpdated;
    }
}
