/*
 * Tracks the progress of a multi-step job in one shared ProgressInfo and reports changes through
 * events. Update and step methods change the title, detail or current step and set a pending flag.
 * The first time the flag is set, a background thread starts and polls it, raising ProgressUpdated
 * once per pass however many changes came in between. Every event passes the same args object that
 * wraps the live ProgressInfo. Finish sends a last update on the caller's thread and then closes,
 * which stops the loop and raises ProgressClosed.
 */
using Melmevan.Events;
using System;
using System.Linq;
using System.Threading;

namespace Melmevan
{
    public class ProgressStepMng
    {
        /// <summary>
        /// Created once and reused by every event, so handlers read current values, not a snapshot
        /// taken when the change was made.
        /// </summary>
        TagEventArgs<ProgressInfo> _updatedEvent;

        bool _firingEvt = false;
        /// <summary>
        /// Set by callers and cleared by the loop, so several changes between passes collapse into
        /// one event.
        /// </summary>
        bool _evtUpdated = false;

        /// <summary>
        /// Ends the loop when set; it also makes a repeated Finish do nothing until a new loop
        /// resets it.
        /// </summary>
        bool _closed = false;

        Thread _fireThread = null;

        // True for a call that a handler makes back on the loop thread.
        bool InHandler => _firingEvt && Thread.CurrentThread == _fireThread;

        public event EventHandler<TagEventArgs<ProgressInfo>> ProgressUpdated;
        public event EventHandler<TagEventArgs<ProgressInfo>> ProgressClosed;

        public ProgressInfo ProgressInfo { get; protected set; }

        /// <summary>
        /// The total number of steps; current step moves are clamped below it.
        /// </summary>
        public int StepCount
        {
            get { return this.ProgressInfo.Maximum; }
            set { this.ProgressInfo.Maximum = value; }
        }

        protected int CurrentStep
        {
            get { return this.ProgressInfo.Value; }
            set { this.ProgressInfo.Value = value; }
        }

        public string CurrentStepTitle
        {
            get { return this.ProgressInfo.Title; }
            set { this.ProgressInfo.Title = value; }
        }

        public string CurrentStepDetail
        {
            get { return this.ProgressInfo.Detail; }
            set { this.ProgressInfo.Detail = value; }
        }

        public ProgressStepMng()
        {
            this.ProgressInfo = new ProgressInfo();

            _updatedEvent = new TagEventArgs<ProgressInfo>(this.ProgressInfo);
        }

        public virtual void UpdateProgress()
        {
            // Only calls from the loop thread while it is inside a handler are dropped, so a
            // handler that calls back here cannot recurse.
            if (InHandler) return;

            FireProgressUpdated();
        }

        public virtual void Reset()
        {
            this.ProgressInfo.Reset();
        }

        /// <summary>
        /// Raises the total step count, not the current step, and raises no event.
        /// </summary>
        public virtual ProgressStepMng IncrementStep()
        {
            StepCount++;

            return this;
        }

        public virtual ProgressStepMng IncrementStep(int addCount)
        {
            StepCount += addCount;

            return this;
        }

        public virtual void UpdateDetail(string detail)
        {
            if (InHandler) return;

            this.ProgressInfo.Detail = detail;
            FireProgressUpdated();
        }

        public virtual void UpdateDetail(string fmt, object obj)
        {
            if (InHandler) return;

            UpdateDetail(string.Format(fmt, obj));
        }

        public virtual void UpdateDetail(string fmt, object obj1, object obj2)
        {
            if (InHandler) return;

            UpdateDetail(string.Format(fmt, obj1, obj2));
        }

        public virtual void UpdateDetail(string fmt, params object[] objs)
        {
            if (InHandler) return;

            UpdateDetail(string.Format(fmt, objs));
        }


        public virtual void UpdateStep(string stepTitle, string detail = "")
        {
            if (InHandler) return;

            this.ProgressInfo.Title = stepTitle;
            this.ProgressInfo.Detail = detail;
            FireProgressUpdated();
        }

        public virtual void MoveToNextStep(int moveCnt, bool fireUpdated = false)
        {
            if (InHandler) return;

            // Clamps to the last step: with StepCount 5, CurrentStep 3 and moveCnt 4 the result is
            // Min(7, 4) = 4, and with no steps it stays 0.
            CurrentStep = StepCount == 0 ? 0 : Math.Min(CurrentStep + moveCnt, StepCount - 1);
            if (fireUpdated)
                FireProgressUpdated();
        }

        public virtual void MoveToNextStep(string title, string detail = "")
        {
            if (InHandler) return;

            CurrentStepTitle = title;
            CurrentStepDetail = detail;

            CurrentStep = StepCount == 0 ? 0 : Math.Min(CurrentStep + 1, StepCount - 1);

            FireProgressUpdated();
        }

        public virtual void MoveToNextStep(string fmt, object obj)
        {
            if (InHandler) return;

            // The formatted text becomes the title and the detail is cleared.
            MoveToNextStep(string.Format(fmt, obj), "");
        }

        public virtual void MoveToNextStep(string fmt, object obj1, object obj2)
        {
            if (InHandler) return;

            MoveToNextStep(string.Format(fmt, obj1, obj2), "");
        }

        public virtual void MoveToNextStep(string fmt, params object[] objs)
        {
            if (InHandler) return;

            MoveToNextStep(string.Format(fmt, objs), "");
        }

        public virtual void Finish(string title, string detail = "")
        {
            if (_closed) return;

            // Jumps to the last step index, for example 4 when StepCount is 5.
            CurrentStep = StepCount - 1;

            this.ProgressInfo.Title = title;
            this.ProgressInfo.Detail = detail;

            // Raised directly on the caller's thread rather than through the loop, so handlers get
            // the final state before ProgressClosed; unlike the update methods, it does not check
            // InHandler.
            ProgressUpdated?.Invoke(this, _updatedEvent);

            FireProgressClosed();
        }

        /// <summary>
        /// Raises ProgressUpdated synchronously on the calling thread, without using the loop.
        /// </summary>
        protected virtual void FireProgressUpdated_()
        {
            ProgressUpdated?.Invoke(this, _updatedEvent);
        }

        protected virtual void FireProgressUpdated()
        {
            _evtUpdated = true;

            // Only one loop thread runs at a time; as a background thread it does not keep the
            // process alive on exit.
            if (_fireThread == null)
            {
                _fireThread = new Thread(FireEventLoop) { IsBackground = true };
                _fireThread.Start();
            }
        }

        void FireEventLoop()
        {
            // Any exception ends the loop silently, whether it is thrown by a handler or is the
            // ThreadInterruptedException that Interrupt raises during Sleep.
            try
            {
                // Starting a loop reopens the manager, so a closed manager reports again after its
                // next update.
                _closed = false;

                while (!_closed)
                {
                    // Polls every 100 ms, so three UpdateDetail calls within 50 ms produce a
                    // single ProgressUpdated that shows the last detail.
                    if (_evtUpdated == false) //没有更新
                        Thread.Sleep(100);
                    else
                    {
                        _firingEvt = true;
                        // The flag is cleared before the handler runs, so a change made during
                        // the handler is fired again on the next pass.
                        _evtUpdated = false;

                        ProgressUpdated?.Invoke(this, _updatedEvent);

                        _firingEvt = false;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Clearing the reference lets the next FireProgressUpdated start a fresh loop
                // thread. The closed state is left as it is, so a loop ended by a failing
                // handler still lets Finish close.
                _fireThread = null;

                _firingEvt = false;
                _evtUpdated = false;
            }
        }


        protected virtual void FireProgressClosed()
        {
            // Set before the interrupt, so the loop exits whether it was sleeping or between
            // passes.
            _closed = true;
            _firingEvt = false;
            _evtUpdated = false;

            // Interrupt wakes a sleeping loop at once; a loop busy in a handler gets the exception
            // at its next blocking call.
            _fireThread?.Interrupt();

            // Raised on the caller's thread, with the same args as the updates.
            ProgressClosed?.Invoke(this, _updatedEvent);
        }
    }
}
