/*
 * Manages a Windows service by running sc.exe. Each public method builds an sc.exe argument string
 * from InstallOption ("create", "delete", "start" or "stop"), runs the tool without a window, and
 * waits for it to exit. Any nonzero exit code becomes a ServiceException. One Process object is
 * created on first use and reused by every later call, and each call overwrites its Arguments
 * before starting it. InstallOption must be set before any method is called, because every method
 * reads it.
 */
using System;
using System.IO;

namespace Melmevan.Service {
    /// <summary>
    /// サービスを操作するためのクラス
    /// </summary>
    public class ServiceController {

        /// <summary>サービスを扱うための情報</summary>
        protected ServiceInstallOption installOption;

        #region プロパティ

        /// <summary>サービスを扱うための情報</summary>
        public ServiceInstallOption InstallOption { get { return installOption; } set { this.installOption = value; } }

        /// <summary>コマンドを実行するための <see cref="System.Diagnostics.Process"/></summary>
        protected System.Diagnostics.Process Proc {
            get {
                // The cached process is returned unchanged, so the file name and window settings
                // below are applied only once per controller.
                if (proc != null) {
                    return proc;
                }
                proc = new System.Diagnostics.Process();
                // The full path under the system directory is used, so sc.exe is not looked up
                // through the search path.
                proc.StartInfo.FileName = Path.Combine(Environment.SystemDirectory, "sc.exe");
                // Shell execution is turned off because CreateNoWindow only takes effect when
                // UseShellExecute is false.
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                return proc;
            }
        }

        private System.Diagnostics.Process proc;

        #endregion

        #region メソッド

        /// <summary>
        /// サービスをインストール（登録）します。
        /// </summary>
        /// <exception cref="ServiceException">何かしらのエラーが発生した場合</exception>
        public void Install() {
            // For Name svc and BinPath C:\a.exe with no other options set, the arguments become:
            // create "svc" binPath= "C:\a.exe".
            Proc.StartInfo.Arguments = "create " + InstallOption.MakeArgs();
            Proc.Start();
            // ExitCode can only be read once the process has exited, so the call blocks here.
            Proc.WaitForExit();

            // Only the exit code decides success, and sc.exe output is not captured, so the
            // exception carries just the resource message.
            if (proc.ExitCode != 0) {
                throw new ServiceException(Resource.ErrorFailedToRegisterService);
            }
        }

        /// <summary>
        /// サービスをアンインストール（削除）します。
        /// </summary>
        /// <exception cref="ServiceException">何かしらのエラーが発生した場合</exception>
        public void Uninstall() {
            string args = "delete \"" + ServiceInstallOption.EscapeArg(InstallOption.Name) + "\"";
            Proc.StartInfo.Arguments = args;
            Proc.Start();
            Proc.WaitForExit();

            if (proc.ExitCode != 0) {
                throw new ServiceException(Resource.ErrorFailedToDeleteService);
            }
        }

        /// <summary>
        /// サービスを開始します。
        /// </summary>
        /// <exception cref="ServiceException">何かしらのエラーが発生した場合</exception>
        public void Start() {
            string args = "start \"" + ServiceInstallOption.EscapeArg(InstallOption.Name) + "\"";
            Proc.StartInfo.Arguments = args;
            Proc.Start();
            Proc.WaitForExit();

            if (proc.ExitCode != 0) {
                throw new ServiceException(Resource.ErrorFailedToStartService);
            }
        }

        /// <summary>
        /// サービスを停止します。
        /// </summary>
        /// <exception cref="ServiceException">何かしらのエラーが発生した場合</exception>
        public void Stop() {
            string args = "stop \"" + ServiceInstallOption.EscapeArg(InstallOption.Name) + "\"";
            Proc.StartInfo.Arguments = args;
            Proc.Start();
            Proc.WaitForExit();

            if (proc.ExitCode != 0) {
                throw new ServiceException(Resource.ErrorFailedToStopService);
            }
        }

        #endregion

    }
}
