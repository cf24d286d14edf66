using System;

namespace Melmevan.Forms
{
    /// <summary>
    /// 無効セルに代わりの文字を表示できる列
    /// </summary>
    public interface IDisabledTextEnabledColumn
    {
        /// <summary>無効セルに表示する文字</summary>
        string DisabledText { get; set; }
        /// <summary>セル（行, 列）が無効か</summary>
        Func<int, int, bool> IsCellDisabled { get; set; }
        /// <summary>無効セルに代わりの文字を表示するか</summary>
        Func<int, int, bool> IsCellEnableDisabledText { get; set; }
        /// <summary>常に代わりの文字を表示するか</summary>
        Func<int, int, bool> IsCellForceDisaledText { get; set; }
    }
}
