using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// ComboBoxを内包するコントロール
    /// </summary>
    public interface IComboBoxWrapper
    {
        /// <summary>内包するComboBox</summary>
        ComboBox ComboBox { get; }
    }
}
