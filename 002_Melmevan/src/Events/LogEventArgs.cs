/*
 * Event data pairing a LogType with a message text; the constructor sets both, and only this class
 * or derived classes can change them afterwards.
 */
namespace Melmevan.Events
{
    using System;

    public class LogEventArgs : EventArgs
    {
        #region PropertyMembers

        public LogType LogType { get; protected set; }
        public String Message { get; protected set; }
        #endregion

        #region Constructors
        public LogEventArgs(LogType logType, String message)
        {
            this.LogType = logType;
            this.Message = message;
        }
        #endregion
    }
}
