/*
 * A LimitCharTextBox whose base is created with the input method editor disabled.
 */
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public class EmailTextBox : LimitCharTextBox
    {
        public EmailTextBox()
            : base(ImeMode.Disable)
        {
        }
    }
}
