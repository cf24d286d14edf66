/*
 * Base for work that runs on its own thread and reports to listeners through events. Run clears
 * the cancel flag and starts a thread that raises Started, runs the derived RunImpl, and then
 * raises Finished, Cancled or Errored depending on how RunImpl ends. Cancellation is cooperative:
 * Cancle only sets a flag, and RunImpl must call CheckCancledFlag, whose exception ends the run as
 * cancelled. Every event is raised on the worker thread, not on the thread that called Run.
 */
using System;
using System.Windows.Forms;

namespace Melmevan {
    /// <summary>
    /// 別スレッドで処理を実行するクラスのベースクラス
    /// </summary>
    public abstract class ThreadTask {
        #region "イベント関係"
        public class ProcsMsgUpdatedEvent : EventArgs {

            public bool NewLine { get; private set; }

            public string Message { get; private set; }

            public ProcsMsgUpdatedEvent(bool newLine, string msg) {
                NewLine = newLine;
                Message = msg;
            }
        }

        /// <summary>
        /// Carries progress as a maximum and a current value, such as 3 of 10.
        /// </summary>
        public class ProcUpdatedEvent : EventArgs {
            public bool NewLine { get; private set; }

            public string Message { get; private set; }

            public int MaxValue { get; private set; }

            public int CurrentValue { get; private set; }

            public ProcUpdatedEvent(int maxValue, int currentValue) {
                this.MaxValue = maxValue;
                this.CurrentValue = currentValue;
            }
        }
        /// <summary>
        /// エラー発生のイベント
        /// </summary>
        public event EventHandler<ExceptionEventArgs> Errored;
        /// <summary>
        /// 開始のイベント
        /// </summary>
        public event EventHandler Started;
        /// <summary>
        /// 終了のイベント
        /// </summary>
        public event EventHandler Finished;
        /// <summary>
        /// 中止のイベント
        /// </summary>
        public event EventHandler Cancled;
        /// <summary>
        /// 進捗情報の更新
        /// </summary>
        public event EventHandler<ProcUpdatedEvent> ProcessUpdated;

        public event EventHandler<ProcsMsgUpdatedEvent> ProcessMsgUpdated;

        #endregion

        /// <summary>
        /// タスクを開始します。
        /// </summary>
        public virtual void Run() {
            this.CancledFlag = false;
            // Each call makes a new thread, so a finished task can be run again.
            this.ExecThread = new System.Threading.Thread(new System.Threading.ThreadStart(this._RunImpl));
            this.ExecThread.Start();
        }

        /// <summary>
        /// An exception thrown by a Started or Finished handler also reaches the general catch and
        /// raises Errored.
        /// </summary>
        private void _RunImpl() {
            try {
                this.FireStarted();
                this.RunImpl();
                this.FireStopped();
                return;
            }
            catch (ProcCancledException) {
                this.FireCancled();
                return;
            }
            catch (System.Threading.ThreadAbortException) {
                this.FireCancled();
                return;
            }
            catch (Exception exp) {
                this.FireErrored(exp);
                return;
            }
            finally {
                // Clearing it here covers every exit path, after the closing event has been
                // raised.
                this.ExecThread = null;
            }
        }

        public delegate bool SleepBreaker();
        /// <summary>
        /// period 分停止します。
        /// 停止中もDoEventは処理されます。
        /// breaker がnull以外で、true が戻った場合は停止を中断できます。
        /// </summary>
        /// <param name="period"></param>
        /// <param name="breaker"></param>
        public static void SleepWithDoEvent(int period, SleepBreaker breaker) {
            // Sleeps in slices of at most 100 ms and pumps messages after each one, so a period of
            // 250 sleeps 100, 100 and 50. The breaker is checked before each slice, and a period
            // of zero or less returns at once.
            int totalSpan = 0;
            while (totalSpan < period) {
                if (breaker != null && breaker()) return;
                int remain = Math.Min(100, period - totalSpan);
                System.Threading.Thread.Sleep(remain);
                Application.DoEvents();
                totalSpan += remain;
            }
        }

        protected abstract void RunImpl();

        protected ThreadTask() {
        }

        /// <summary>
        /// タスクを中止させます。
        /// 中止フラグを立て、中止のメッセージを通知します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void Cancle(object sender, EventArgs e) {
            // Does not stop the thread itself; the run ends only when RunImpl next calls
            // CheckCancledFlag. Its (sender, EventArgs) signature lets it be attached directly as
            // an EventHandler.
            this.CancledFlag = true;
            this.FireMsgUpdated(true, string.IsNullOrEmpty(TaskCancledMsg) ? "タスクを中止します。" : TaskCancledMsg);
        }

        /// <summary>
        /// 中止フラグを確認し、中止の要求があれば処理中止用例外を投げます。
        /// </summary>
        protected virtual void CheckCancledFlag() {
            // The exception thrown here reaches _RunImpl's catch, which raises Cancled instead of
            // Errored.
            Application.DoEvents();
            if (CancledFlag) {
                throw new ProcCancledException();
            }
        }

        /// <summary>
        /// タスク中止時に通知するメッセージ
        /// </summary>
        public string TaskCancledMsg { get; set; }

        /// <summary>
        /// 実行を中止する要求を受けた場合にtrue
        /// </summary>
        protected bool CancledFlag { get; set; } = false;

        protected System.Threading.Thread ExecThread { get; set; }

        #region FireEvents
        /// <summary>
        /// Each Fire method does nothing when there are no subscribers; Started, Finished and
        /// Cancled pass null as their EventArgs.
        /// </summary>
        protected void FireErrored(Exception exp) {
            if (Errored is null) return;
            Errored(this, new ExceptionEventArgs(exp));
        }

        protected void FireStarted() {
            if (Started is null) return;
            Started(this, null);
        }

        protected void FireStopped() {
            if (Finished is null) return;
            Finished(this, null);
        }

        protected void FireCancled() {
            if (Cancled is null) return;
            Cancled(this, null);
        }

        protected void FireProcessUpdated(int max, int val) {
            if (ProcessUpdated is null) return;
            ProcessUpdated(this, new ProcUpdatedEvent(max, val));
        }

        protected void FireMsgUpdated(bool newLine, string msg) {
            if (ProcessMsgUpdated is null) return;
            ProcessMsgUpdated(this, new ProcsMsgUpdatedEvent(newLine, msg));
        }

        #endregion

        /// <summary>
        /// 処理中止用例外
        /// </summary>
        public class ProcCancledException : Exception {

            public ProcCancledException() : base("実行を中止しました。") { }
        }
    }
}
