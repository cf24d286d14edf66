/*
 * A NumTextBox fixed to the Int64 range: the constructor sets the base limits, and these
 * properties hide the base ones and ignore writes.
 */
using System;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public class MoneyInputBox : NumTextBox
    {
        public decimal Maximum { get { return Int64.MaxValue; } set { } }
        public decimal Minimum { get { return Int64.MinValue; } set { } }
        public MoneyInputBox() : base()
        {
            base.Maximum = Int64.MaxValue;
            base.Minimum = Int64.MinValue;
        }
    }
}
