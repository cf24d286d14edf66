using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// ラベルの基底クラス
    /// </summary>
    public class LabelEx : Label
    {
    }
}
