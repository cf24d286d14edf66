/*
 * Event data carrying two ClosedXML worksheets, OldSheet and NewSheet, which are set once in the
 * constructor and are read-only to handlers afterward.
 */
using ClosedXML.Excel;
using System;

namespace Melmevan.Excel
{
    public class TplSheetSplittedEventArgs : EventArgs
    {
        public IXLWorksheet OldSheet { get; private set; }

        public IXLWorksheet NewSheet { get; private set; }

        public TplSheetSplittedEventArgs(IXLWorksheet oldSheet, IXLWorksheet newSheet)
        {
            this.OldSheet = oldSheet;
            this.NewSheet = newSheet;
        }
    }
}
