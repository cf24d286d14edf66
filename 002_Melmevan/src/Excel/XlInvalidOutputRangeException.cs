/*
 * An exception type that only passes its message on to Exception.
 */
using System;

namespace Melmevan.Excel {
    public class XlInvalidOutputRangeException:Exception {
        public XlInvalidOutputRangeException(string msg) : base(msg) { }
    }
}
