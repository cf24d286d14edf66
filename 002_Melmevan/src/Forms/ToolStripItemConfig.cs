/*
 * Abstract description of a tool strip item, holding its name, shortcut keys, image and enabled
 * state, from which subclasses build the real item in Create. Subclasses can route the created
 * item's click to Item_Clicked, which raises Clicked with the item as sender.
 */
using Melmevan;
using System.Windows.Forms;
using System.Drawing;

namespace Melmevan.Forms {
    public abstract class ToolStripItemConfig : IToolStripItemConfig {
        public string Name { get; set; }
        public Keys ShortcutKeys { get; set; }
        public Image Image { get; set; }
        /// <summary>
        /// The parameterless constructor leaves Name, ShortcutKeys and Image unset but keeps
        /// Enabled true.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public ToolStripItemConfig() {
        }
        public ToolStripItemConfig(string name)
            : this(name, true) {
        }
        public ToolStripItemConfig(string name, bool enabled)
            : this(name, enabled, Keys.None) {
        }
        public ToolStripItemConfig(string name, Keys shortcutKeys)
            : this(name, true, shortcutKeys) {
        }
        public ToolStripItemConfig(string name, bool enabled, Keys shortcutKeys)
            : this(name, enabled, shortcutKeys, null) {
        }
        /// <summary>
        /// Every other named constructor chains here, filling Enabled with true, ShortcutKeys with
        /// Keys.None and Image with null when not given.
        /// </summary>
        public ToolStripItemConfig(string name, bool enabled, Keys shortcutKeys, Image image) {
            Name = name;
            Enabled = enabled;
            ShortcutKeys = shortcutKeys;
            Image = image;
        }
        /// <summary>
        /// 作成したアイテムがクリックされた時に発生するイベント
        /// </summary>
        public event System.EventHandler Clicked;
        public abstract ToolStripItem Create();
        /// <summary>
        /// 作成したアイテムのクリックをClickedイベントに渡す
        /// </summary>
        protected virtual void Item_Clicked(object sender, System.EventArgs e) {
            Clicked?.Invoke(sender, e);
        }
    }
}
