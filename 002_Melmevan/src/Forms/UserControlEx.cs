using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// ユーザーコントロールの基底クラス
    /// </summary>
    public class UserControlEx : UserControl
    {
    }
}
