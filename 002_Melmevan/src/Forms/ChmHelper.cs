/*
 * Opens a compiled HTML help file for a control at a specific topic.
 */
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public class ChmHelper : AbstractHelper
    {
        public ChmHelper(string filename) : base(filename) { }
        public override void Show(Control control)
        {
            if (Filename == null) return;
            int id = FindHelpId(control, searchUp: true);
            // A topic ID found on the control or its ancestors is used when positive; otherwise
            // the file's default page opens.
            if (id <= 0) { Help.ShowHelp(control, Filename); return; }

            Help.ShowHelp(control, Filename, HelpNavigator.TopicId, id.ToString());
        }
    }
}
