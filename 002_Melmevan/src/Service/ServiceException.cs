using System;

namespace Melmevan.Service {
    /// <summary>
    /// サービスに関する例外クラス
    /// </summary>
    public class ServiceException : Exception {

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ServiceException() { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="msg">メッセージ</param>
        public ServiceException(string msg) : base(msg) { }
        #endregion

    }
}
