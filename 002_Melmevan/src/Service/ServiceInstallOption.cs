/*
 * Holds the settings for registering a Windows service and turns them into the argument text that
 * follows "create" on the sc.exe command line. Name and BinPath are always written. Each optional
 * setting is written as key= "value" only when it is non-empty. Every value is wrapped in double
 * quotes with inner quotes escaped by EscapeArg, which ServiceController also uses to quote the
 * service name.
 */
using System;

namespace Melmevan.Service {
    /// <summary>
    /// サービス登録オプションクラス
    /// </summary>
    public class ServiceInstallOption {

        #region プロパティ

        /// <summary>サービス名</summary>
        public string Name { get; set; }

        /// <summary>登録するサービスの実体</summary>
        public string BinPath { get; set; }

        /// <summary>サービスの種類</summary>
        public string Type { get; set; }

        /// <summary>サービスの開始時間</summary>
        public string Start { get; set; }

        /// <summary>エラーレベル</summary>
        public string Error { get; set; }

        /// <summary>サービスグループ名</summary>
        public string Group { get; set; }

        /// <summary>Tag</summary>
        public string Tag { get; set; }

        /// <summary>依存サービス</summary>
        public string Depend { get; set; }

        /// <summary>サービスを実行してるアカウント名</summary>
        public string Obj { get; set; }

        /// <summary>サービスの表示名</summary>
        public string DisplayName { get; set; }

        /// <summary>パスワード</summary>
        public string Password { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// サービスを登録するための Argumentを作成する。
        /// </summary>
        /// <returns>サービスを登録するための Argument</returns>
        public string MakeArgs() {
            // Name and BinPath are emitted even when null or empty, as "". For Name svc and
            // BinPath C:\x.exe this gives "svc" binPath= "C:\x.exe". The space after each "=" is
            // part of the sc.exe option syntax.
            string arg = "\"" + EscapeArg(this.Name) + "\" binPath= \"" + EscapeArg(this.BinPath) + "\"";
            // Null or empty options are left off entirely, so sc.exe uses its own default for that
            // setting.
            if (!string.IsNullOrEmpty(Type)) {
                arg = arg + " type= " + QuoteArg(Type);
            }
            if (!string.IsNullOrEmpty(Start)) {
                arg = arg + " start= " + QuoteArg(Start);
            }
            if (!string.IsNullOrEmpty(Type)) {
                arg = arg + " type= " + QuoteArg(Type);
            }
            if (!string.IsNullOrEmpty(Error)) {
                arg = arg + " error= " + QuoteArg(Error);
            }
            if (!string.IsNullOrEmpty(Group)) {
                arg = arg + " group= " + QuoteArg(Group);
            }
            if (!string.IsNullOrEmpty(Tag)) {
                arg = arg + " tag= " + QuoteArg(Tag);
            }
            if (!string.IsNullOrEmpty(Depend)) {
                arg = arg + " depend= " + QuoteArg(Depend);
            }
            if (!string.IsNullOrEmpty(Obj)) {
                arg = arg + " obj= " + QuoteArg(Obj);
            }
            if (!string.IsNullOrEmpty(DisplayName)) {
                arg = arg + " displayName= " + QuoteArg(DisplayName);
            }
            if (!string.IsNullOrEmpty(Password)) {
                arg = arg + " password= " + QuoteArg(Password);
            }
            return arg;
        } 

        /// <summary>
        /// 引数内のダブルクォートをエスケープする。
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>エスケープした値</returns>
        internal static string EscapeArg(string value) {
            // Null becomes an empty string and each double quote gets a backslash before it, so
            // a"b becomes a\"b. Other characters, backslashes included, pass through unchanged.
            return (value ?? "").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Escapes the value and then wraps it in quotes, so a value with spaces stays one
        /// argument: my group becomes "my group".
        /// </summary>
        private static string QuoteArg(string value) {
            return "\"" + EscapeArg(value) + "\"";
        }

        #endregion

    }
}
