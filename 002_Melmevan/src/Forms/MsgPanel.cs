/*
 * Message panel whose properties expose the message text, whether the bottom strip holding the "do
 * not show next time" checkbox is shown, and that checkbox's state.
 */
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public partial class MsgPanel : UserControl
    {
        #region プロパティ
        public string Msg
        {
            get => lblMsg.Text;
            set => lblMsg.Text = value;
        }

        public bool HideNextTimeVisible
        {
            get => pnlBtn.Visible;
            // pnlBtn is docked to the bottom, so hiding it lets the message area fill the freed
            // space.
            set => pnlBtn.Visible = value;
        }

        public bool HideNextTime
        {
            get => chkHide.Checked;
            set => chkHide.Checked = value;
        }
        #endregion

        #region コンストラクタ
        public MsgPanel()
        {
            InitializeComponent();
        }
        #endregion
    }
}
