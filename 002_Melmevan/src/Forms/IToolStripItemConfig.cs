using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// ToolStripItemを作成する設定
    /// </summary>
    public interface IToolStripItemConfig
    {
        /// <summary>ToolStripItem作成メソッド</summary>
        ToolStripItem Create();
    }
}
