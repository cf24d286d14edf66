/*
 * Event arguments that carry an Exception, which can be passed to the constructor or set later.
 */
using System;

namespace Melmevan
{
    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; set; }

        public ExceptionEventArgs() { }

        public ExceptionEventArgs(System.Exception exception)
        {
            Exception = exception;
        }
    }
}
