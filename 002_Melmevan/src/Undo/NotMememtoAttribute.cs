using System;

namespace Melmevan.Undo {
    /// <summary>
    /// プロパティにつけた場合、Mememto対象から除外する
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NotMememtoAttribute : Attribute {

        #region メソッド

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public NotMememtoAttribute() {
        }

        #endregion

    }
}
